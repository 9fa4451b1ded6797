/*
 * Result codes for requirement attachments, with a separate code for requirements being disabled.
 * Success is an alias of Succeeded.
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public enum RequirementAttachmentCode
{
	Succeeded,
	RequirementsDisabled,
	OwnerNotFound,
	AttachmentNotFound,
	Denied,
	InvalidInput,
	InvalidFile,
	Success = Succeeded
}
