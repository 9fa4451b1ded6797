using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Describes a requirement attachment validation result.
/// </summary>
/// <param name="Code">The deterministic validation code.</param>
/// <param name="Owner">The resolved attachment owner, if available.</param>
/// <param name="Attachment">The resolved attachment, if available.</param>
/// <param name="Message">The human readable validation message.</param>
public sealed record RequirementAttachmentValidation(
    RequirementAttachmentCode Code,
    RequirementAttachmentOwner? Owner,
    Attachment? Attachment,
    string Message)
{
    /// <summary>
    /// Gets a value indicating whether the requested attachment operation can be executed.
    /// </summary>
    public bool IsSuccess =>
        Code == RequirementAttachmentCode.Succeeded;
}
