using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

/// <summary>
/// Updates attachment display metadata without changing the stored file.
/// </summary>
public static class WebAttachmentMetadataUpdater
{
    #region Public methods

    /// <summary>
    /// Persists the user-visible title and remarks of an attachment.
    /// </summary>
    public static void Update(Attachment attachment, string userReadableName, string remarks)
    {
        // Surrounding whitespace is dropped from the title; a null title throws here, before any
        // field is changed.
        attachment.UserReadableName = userReadableName.Trim();
        // A null remark is stored as an empty string.
        attachment.Remarks = remarks ?? string.Empty;
        // The title and remarks are persisted only after both fields are set.
        attachment.Store(null);
    }

    #endregion
}
