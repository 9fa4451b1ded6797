using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Has the same four moves as TestPlanningReorderDirection.
/// </summary>
public enum RequirementReorderDirection
{
	First,
	Up,
	Down,
	Last
}

/// <summary>
/// FolderSupportDisabled is a separate check from RequirementsDisabled.
/// </summary>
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
	ExecutionFailed
}
