using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Export;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// RestrictedSubtree is separate from Forbidden and applies to a part of the tree being exported.
/// </summary>
public enum RequirementWordExportCode
{
	Succeeded,
	RequirementsDisabled,
	NotFound,
	Forbidden,
	RestrictedSubtree,
	UnsupportedFormat,
	GenerationFailed
}
