/*
 * Result codes for planning attachments; Success and Valid are aliases of Succeeded (0).
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlanningAttachmentCode
{
	Succeeded,
	InvalidOwnerKind,
	TargetNotFound,
	Denied,
	AttachmentNotFound,
	InvalidInput,
	InvalidFile,
	Success = Succeeded,
	Valid = Succeeded
}
