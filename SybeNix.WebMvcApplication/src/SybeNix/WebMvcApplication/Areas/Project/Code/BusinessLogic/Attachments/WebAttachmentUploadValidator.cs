/*
 * Checks web uploads and hotfolder files against a project's attachment policy. Each public method
 * first runs the extension check, which normalizes the project's allowed-extension list and allows
 * every file when that list is empty. The two TryValidate overloads then pass the file to
 * AttachmentLimitController. They return a ValidationException as a message instead of throwing
 * it, and the file overload does the same for read failures. Messages show only the bare file name
 * from GetSafeFileName.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

/// <summary>
/// Validates normal web upload and hotfolder attachments against the project upload policy.
/// </summary>
public static class WebAttachmentUploadValidator
{
    #region Public methods

    /// <summary>
    /// Validates only the allowed extension list and returns a user-facing message.
    /// </summary>
    public static bool TryValidateFileName(Runtime.Code.BusinessLogic.Projects.Project project, string fileName, out string message)
    {
        if (IsAllowedExtension(project, fileName, out string allowedExtensions))
        {
            message = string.Empty;
            return true;
        }

        // The allowed list appears normalized with leading dots, for example ".pdf, .docx".
        message = string.Format(WebUiRes.UiTheAttachmentFileExtensionIsNotAllowed_Manual, GetSafeFileName(fileName), allowedExtensions);
        return false;
    }

    /// <summary>
    /// Validates an already materialized upload against settings and attachment size limits.
    /// </summary>
    public static bool TryValidate(Runtime.Code.BusinessLogic.Projects.Project project, string fileName, byte[] fileContent, out string message)
    {
        if (!IsAllowedExtension(project, fileName, out string _allowedExtensions))
        {
            message = string.Format(WebUiRes.UiTheAttachmentFileExtensionIsNotAllowed_Manual, GetSafeFileName(fileName), _allowedExtensions);
            return false;
        }

        try
        {
            // The limit check runs on the in-memory bytes and gets only the bare file name, so
            // client-supplied directory parts never reach the controller.
            AttachmentLimitController controller = new(project);
            controller.CheckAllowed(GetSafeFileName(fileName), fileContent);

            message = string.Empty;
            return true;
        }
        catch (ValidationException ex)
        {
            message = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Validates a Hotfolder candidate against settings and attachment limits before it is imported.
    /// </summary>
    public static bool TryValidate(Runtime.Code.BusinessLogic.Projects.Project project, FileInfo file, out string message)
    {
        if (!IsAllowedExtension(project, file.Name, out string _allowedExtensions))
        {
            message = string.Format(WebUiRes.UiTheAttachmentFileExtensionIsNotAllowed_Manual, GetSafeFileName(file.Name), _allowedExtensions);
            return false;
        }

        try
        {
            AttachmentLimitController controller = new(project);
            // Only the full path is passed here, so the controller reads the file from disk
            // itself; read failures are caught below.
            controller.CheckAllowed(new[] { file.FullName });

            message = string.Empty;
            return true;
        }
        catch (ValidationException ex)
        {
            message = ex.Message;
            return false;
        }
        catch (IOException)
        {
            // IOException and UnauthorizedAccessException both produce the same generic "could not
            // be read" message, so the caller cannot tell them apart.
            message = WebUiRes.UiTheAttachmentFileCouldNotBeRead_Manual;
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            message = WebUiRes.UiTheAttachmentFileCouldNotBeRead_Manual;
            return false;
        }
    }

    #endregion

    #region Private and protected methods

    private static bool IsAllowedExtension(Runtime.Code.BusinessLogic.Projects.Project project, string fileName, out string allowedExtensionsText)
    {
        // Blank entries are dropped and case variants are merged, so "PDF" and ".pdf" count once.
        var _allowedExtensions = project.Settings.AllowedAttachmentExtensions
            .Select(NormalizeExtension)
            .Where(@extension => @extension.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        allowedExtensionsText = FormatAllowedExtensions(_allowedExtensions);
        // When no usable extension is configured, every file passes and the out text is empty.
        if (_allowedExtensions.Count <= 0)
        {
            return true;
        }

        string _extension = NormalizeExtension(Path.GetExtension(fileName ?? string.Empty));
        // When a list is configured, a file without any extension is rejected because the
        // normalized value is empty.
        return _extension.Length > 0 && _allowedExtensions.Contains(_extension, StringComparer.OrdinalIgnoreCase);
    }

    private static string NormalizeExtension(string value)
    {
        // For example, " *.PDF " becomes "pdf", ".Docx" becomes "docx", and "*." becomes empty and
        // is filtered out by the caller.
        var _value = (value ?? string.Empty).Trim();
        if (_value.StartsWith("*.", StringComparison.Ordinal))
        {
            _value = _value.Substring(2);
        }

        return _value.TrimStart('.').Trim().ToLowerInvariant();
    }

    private static string FormatAllowedExtensions(IEnumerable<string> allowedExtensions)
    {
        return string.Join(", ", allowedExtensions.Select(@extension => $".{@extension}"));
    }

    private static string GetSafeFileName(string fileName)
    {
        // Path.GetFileName strips directory parts; a blank result falls back to a resource text,
        // so the message never shows an empty name.
        string _fileName = Path.GetFileName(fileName ?? string.Empty);
        return string.IsNullOrWhiteSpace(_fileName)
            ? WebUiRes.UiAttachments_2C7A4201
            : _fileName;
    }

    #endregion
}
