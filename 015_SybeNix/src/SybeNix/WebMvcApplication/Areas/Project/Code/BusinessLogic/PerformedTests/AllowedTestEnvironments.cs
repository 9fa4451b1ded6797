namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Inherit takes the parent setting, All allows every environment, Selected allows only a chosen
/// list.
/// </summary>
public enum AllowedTestEnvironmentMode
{
	Inherit,
	All,
	Selected
}

/// <summary>
/// ParentRequired and ResetNotSupported go with the Inherit mode.
/// </summary>
public enum AllowedTestEnvironmentSettingsCode
{
	Succeeded,
	TargetNotFound,
	Denied,
	FeatureDisabled,
	ParentRequired,
	ResetNotSupported,
	SelectionRequired,
	UnknownEnvironment,
	ExecutionFailed
}
