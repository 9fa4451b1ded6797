
/*
 * Result codes for predefined test environments and policy. The first seven match
 * TestEnvironmentCode; InvalidDirection and the Success and Ok aliases are added.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public enum PredefinedTestEnvironmentCode
{
	Succeeded,
	NameRequired,
	NameTooLong,
	DescriptionTooLong,
	DuplicateName,
	TargetNotFound,
	Denied,
	InvalidDirection,
	Success = Succeeded,
	Ok = Succeeded
}

public enum TestEnvironmentPolicyCode
{
	Succeeded,
	Denied
}
