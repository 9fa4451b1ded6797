using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

/// <summary>
/// One attachment offered for an element, with the label of where it comes from.
/// </summary>
public sealed record AttachmentSource(Attachment Attachment, string Source, bool CanDelete);
