using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Managed;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// InvalidOwnerKind means the attachment owner type is not supported.
/// </summary>
public enum PlanningAttachmentCode
{
	Succeeded,
	InvalidOwnerKind,
	TargetNotFound,
	Denied,
	AttachmentNotFound,
	InvalidInput,
	InvalidFile
}
