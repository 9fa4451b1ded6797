
/*
 * Outcome of resolving a linked attachment target; Succeeded is an alias of Success (0).
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

public enum LocalBridgeLinkedAttachmentTargetResolution
{
	Success,
	InvalidKind,
	NotFound,
	Forbidden,
	Succeeded = Success
}
