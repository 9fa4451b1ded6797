using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Describes an attachment owner resolved from a requirement attachment path.
/// </summary>
/// <param name="Kind">The persistent object kind that owns the attachments.</param>
/// <param name="Object">The concrete BTC object targeted by the attachment path.</param>
/// <param name="AttachmentAware">The BTC attachment aware owner containing the attachments.</param>
/// <param name="Title">The user readable title of the owner object.</param>
/// <param name="Path">The BTC object-reference path of the owner relative to the project.</param>
public sealed record RequirementAttachmentOwner(
    string Kind,
    DBObjectBase? Object,
    IAttachmentAware AttachmentAware,
    string Title,
    string Path);
