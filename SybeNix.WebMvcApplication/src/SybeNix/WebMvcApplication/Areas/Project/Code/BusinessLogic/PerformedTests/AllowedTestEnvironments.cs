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

/// <summary>
/// The allowed-environment settings of one test folder or test plan: its mode, the effective
/// names, the names it can choose from and how many descendants carry their own setting.
/// </summary>
public sealed record AllowedTestEnvironmentSettingsContext(
	int ItemId,
	string ItemKind,
	string Title,
	string Path,
	AllowedTestEnvironmentMode Mode,
	bool CanInherit,
	bool CanResetDescendants,
	IReadOnlyList<string> EnvironmentNames,
	IReadOnlyList<string> AllowedEnvironmentNames,
	int ExplicitDescendantCount);
