
/*
 * Result codes for planned test content edits. NoChange shares value 1 with Unchanged, and
 * Conflict shares value 4 with InvalidTarget.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlannedTestContentCode
{
	Succeeded,
	Unchanged,
	TargetNotFound,
	Denied,
	InvalidTarget,
	InvalidDirection,
	TitleRequired,
	TitleTooLong,
	ExecutionFailed,
	Changed = Succeeded,
	Updated = Succeeded,
	NoChange = Unchanged,
	Conflict = InvalidTarget
}
