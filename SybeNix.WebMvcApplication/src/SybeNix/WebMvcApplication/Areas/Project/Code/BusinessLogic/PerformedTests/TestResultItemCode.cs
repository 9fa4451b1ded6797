/*
 * Result codes for a test result item, covering target, result definition, required result,
 * description length, duration and attributes. Success is an alias of Succeeded.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestResultItemCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	QuickResultRequiresDetailCommand,
	ResultDefinitionNotFoundOrDenied,
	ResultRequired,
	DescriptionTooLong,
	DurationOutOfRange,
	InvalidAttributes,
	Success = Succeeded
}
