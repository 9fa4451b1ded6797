/*
 * Records pairing an evidence attachment's id, name and result item with its raw bytes.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ReleaseEvidence;

internal sealed record ReleaseEvidenceAttachment(int Id, string Name, int ResultItemId);

internal sealed record ReleaseEvidenceAttachmentFile(
	ReleaseEvidenceAttachment Attachment,
	byte[] Bytes);
