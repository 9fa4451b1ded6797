using System;
using System.Text;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.Attachments;

/// <summary>
///     Applies the project's attachment restrictions (allowed file extensions, maximum file size).
/// </summary>
public sealed class AttachmentLimitController
{
    private readonly Project _project;

    public AttachmentLimitController(Project project)
    {
        _project = project;
    }

    /// <summary>
    ///     File filter for "open" dialogs, or <c>null</c> if every file may be attached.
    /// </summary>
    public string GetOpenFilter()
    {
        var extensions = _project.Settings.AllowedAttachmentExtensions;
        if (extensions == null || extensions.Length == 0)
        {
            return null;
        }
        var filter = new StringBuilder();
        foreach (var extension in extensions)
        {
            if (filter.Length > 0)
            {
                filter.Append("|");
            }
            // Each allowed extension becomes a "LABEL|*.ext" pair, e.g. "pdf" gives "PDF|*.pdf".
            filter.AppendFormat("{0}|*.{1}", extension.ToUpperInvariant(), extension);
        }
        return filter.ToString();
    }

    /// <summary>
    ///     Throws a <see cref="ValidationException"/> if one of the given files violates the size limit.
    ///     The file extension is not checked here.
    /// </summary>
    public void CheckAllowed(params string[] filePaths)
    {
        // Megabytes turn into bytes as long values, so large limits do not overflow: 5 MB gives
        // 5242880 bytes.
        var maxMB = _project.Settings.MaxAttachmentSizeMB;
        var maxBytes = maxMB * 1024L * 1024L;
        // A limit of zero or less turns off the size check.
        if (maxBytes > 0 && filePaths is { Length: > 0 })
        {
            foreach (var filePath in filePaths)
            {
                // Stops at the first file over the limit; files checked earlier pass and later
                // ones are not checked.
                if (ZspIOHelper.GetFileLength(filePath) > maxBytes)
                {
                    throw new ValidationException(string.Format(Resources.AttachmentLimitExceeded, ZspPathHelper.GetFileNameFromFilePath(filePath), maxMB))
                    {
                        Data = { ["File path"] = filePath }
                    };
                }
            }
        }
    }

    /// <summary>
    ///     Throws a <see cref="ValidationException"/> if the given in-memory file violates the size limit.
    ///     The file extension is not checked here.
    /// </summary>
    public void CheckAllowed(string fileName, byte[] fileContent)
    {
        var maxMB = _project.Settings.MaxAttachmentSizeMB;
        var maxBytes = maxMB * 1024L * 1024L;
        if (maxBytes > 0 && fileContent != null && fileContent.Length > maxBytes)
        {
            throw new ValidationException(string.Format(Resources.AttachmentLimitExceeded, fileName, maxMB))
            {
                Data = { ["File path"] = "In-memory byte array" }
            };
        }
    }
}
