namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Describes attachment detail rows contained in a requirement-related AI context.
/// </summary>
/// <param name="ParentKind">The persistent object kind of the attachment owner.</param>
/// <param name="ParentId">The persistent object Id of the attachment owner.</param>
/// <param name="ParentTitle">The title of the attachment owner.</param>
/// <param name="ParentPath">The BTC object-reference path of the attachment owner.</param>
/// <param name="Attachments">The detached attachment descriptions for the owner.</param>
public sealed record RequirementAttachmentContext(
    string ParentKind,
    int ParentId,
    string ParentTitle,
    string ParentPath,
    IReadOnlyList<RequirementAttachmentContextItem> Attachments);

/// <summary>
/// Describes one attachment row in a requirement-related AI context.
/// </summary>
/// <param name="Id">The persistent attachment Id.</param>
/// <param name="DisplayName">The attachment display name.</param>
/// <param name="FileName">The sanitized attachment file name.</param>
/// <param name="Remarks">Free attachment remarks.</param>
/// <param name="FileExists">A value indicating whether the attachment file is available.</param>
/// <param name="ByteLength">The attachment file length in bytes.</param>
/// <param name="IsDynamicallyLinked">A value indicating whether the attachment is linked externally and therefore may not contain local file content.</param>
public sealed record RequirementAttachmentContextItem(
    int Id,
    string DisplayName,
    string FileName,
    string Remarks,
    bool FileExists,
    long ByteLength,
    bool IsDynamicallyLinked);
