
/*
 * Result codes for test environment changes; Success is an alias of Succeeded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestEnvironmentCode
{
	Succeeded,
	NameRequired,
	NameTooLong,
	DescriptionTooLong,
	DuplicateName,
	TargetNotFound,
	Denied,
	Success = Succeeded
}
