/*
 * Reorder directions and result codes for changing the test planning structure.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestPlanningReorderDirection
{
	First,
	Up,
	Down,
	Last
}

public enum TestPlanningStructureCode
{
	Succeeded,
	Unchanged,
	ContainersDisabled,
	TitleRequired,
	TitleTooLong,
	DescriptionTooLong,
	ParentNotFound,
	TargetNotFound,
	Denied,
	InvalidTarget,
	InvalidDirection,
	AlreadyArchived,
	NotArchived,
	ExecutionFailed,
	SameBranch,
	/// <summary>
	/// Success, Changed and Updated all equal Succeeded (0). A check against Succeeded therefore
	/// also matches results produced under any of these names.
	/// </summary>
	Success = Succeeded,
	Changed = Succeeded,
	Updated = Succeeded
}
