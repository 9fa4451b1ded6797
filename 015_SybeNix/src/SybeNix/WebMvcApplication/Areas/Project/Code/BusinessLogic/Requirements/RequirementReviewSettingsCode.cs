using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Conflict covers concurrent changes to the review settings.
/// </summary>
internal enum RequirementReviewSettingsCode
{
	Succeeded,
	Disabled,
	NotFound,
	Denied,
	Conflict,
	InvalidGroup
}
