/*
 * Pairs a file path with a file name as one immutable record.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed record LocalBridgeLinkedAttachmentRequest(string FilePath, string FileName);
