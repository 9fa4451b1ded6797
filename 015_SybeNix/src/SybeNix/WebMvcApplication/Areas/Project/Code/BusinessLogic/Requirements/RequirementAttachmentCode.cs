using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNix.Runtime.Code.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// RequirementsDisabled is the check for whether the requirements feature is on.
/// </summary>
public enum RequirementAttachmentCode
{
	Succeeded,
	RequirementsDisabled,
	OwnerNotFound,
	AttachmentNotFound,
	Denied,
	InvalidInput,
	InvalidFile
}
