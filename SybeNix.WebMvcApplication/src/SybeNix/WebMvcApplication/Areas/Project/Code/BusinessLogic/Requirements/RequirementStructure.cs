
/*
 * Reorder directions and result codes for the requirement tree.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public enum RequirementReorderDirection
{
	First,
	Up,
	Down,
	Last
}

public enum RequirementStructureCode
{
	Succeeded,
	Unchanged,
	RequirementsDisabled,
	FolderSupportDisabled,
	TitleRequired,
	TitleTooLong,
	DescriptionTooLong,
	ParentNotFound,
	TargetNotFound,
	Denied,
	InvalidTarget,
	ExecutionFailed,
	/// <summary>
	/// Success, Changed, Moved and Deleted all share value 0 with Succeeded.
	/// </summary>
	Success = Succeeded,
	Changed = Succeeded,
	Moved = Succeeded,
	Deleted = Succeeded
}
