/*
 * Chooses between a PDF conversion and a JSON fallback when previewing office attachments. .docx
 * and .pptx always convert, and .xlsx converts only when the admin appearance setting selects
 * DevExpressPdf. Conversions share a global pool of two slots; when both are busy, or conversion
 * throws one of the handled exception types, the response falls back to FilePreviewResponse.Read
 * wrapped as "officeFallback". ReportExportPreviewAttribute swaps a file result for a JSON preview
 * when the query asks for one, first upgrading legacy .xls workbooks to .xlsx.
 */
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;

namespace SybeNix.WebMvcApplication.Code.Attachments;

/// <summary>Builds the opt-in PDF sibling response and its safe alternative.</summary>
public static class OfficePreviewResponse
{
    /// <summary>
    /// Checks only the extension; unlike IsEnabled it ignores the xlsx mode setting.
    /// </summary>
    public static bool Supports(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() is ".docx" or ".xlsx" or ".pptx";

    public static bool IsEnabled(string fileName, XlsxPreviewMode? xlsxMode = null)
    {
        var extension = Path.GetExtension(fileName).ToLowerInvariant();
        if (extension is ".docx" or ".pptx") return true;
        // Admin settings are loaded only when no xlsxMode is passed.
        return extension == ".xlsx" && (xlsxMode ?? new AdminSettingsManager().GetAppearance().XlsxPreviewMode) == XlsxPreviewMode.DevExpressPdf;
    }

    /// <summary>
    /// In office mode the stream is not read; only the content URL is returned.
    /// </summary>
    public static object Describe(Stream source, string fileName, string contentUrl, ILogger logger, CancellationToken cancellationToken = default) =>
        IsEnabled(fileName) ? new { mode = "office", previewUrl = contentUrl } : FilePreviewResponse.Read(source, fileName, contentUrl, logger, cancellationToken);

    /// <summary>Converts under a global budget; backpressure and failures use the alternative.</summary>
    public static IActionResult Content(Stream source, string fileName, ILogger logger, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!IsEnabled(fileName)) return Alternative(source, fileName, logger, cancellationToken);
        // Wait(0) does not block, so a third concurrent request gets the fallback at once instead
        // of queuing.
        if (!ConversionSlots.Wait(0, cancellationToken)) return Alternative(source, fileName, logger, cancellationToken);
        try
        {
            var pdf = OfficePreviewConverter.Convert(source, fileName, cancellationToken);
            return new FileContentResult(pdf, "application/pdf") { EnableRangeProcessing = true };
        }
        catch (Exception ex) when (ex is IOException or InvalidDataException or ArgumentException or NotSupportedException or FormatException or System.Security.SecurityException)
        {
            logger.LogWarning(ex, "Office attachment conversion rejected or failed."); return Alternative(source, fileName, logger, cancellationToken);
        }
        finally { ConversionSlots.Release(); }
    }

    public static IActionResult Alternative(Stream source, string fileName, ILogger logger, CancellationToken cancellationToken = default) =>
        new JsonResult(new { mode = "officeFallback", preview = FilePreviewResponse.Read(source, fileName, "", logger, cancellationToken) });

    /// <summary>
    /// Two concurrent conversions at most; the initial count and the maximum are both 2.
    /// </summary>
    private static readonly SemaphoreSlim ConversionSlots = new(2, 2);
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class ReportExportPreviewAttribute : ResultFilterAttribute
{
    public override void OnResultExecuting(ResultExecutingContext context)
    {
        // Runs only when reportPreview is exactly "1" and the result is a FileResult; otherwise
        // the result is left unchanged.
        var http = context.HttpContext; if (http.Request.Query["reportPreview"] != "1" || context.Result is not FileResult file) return;
        // In-memory contents are wrapped read-only, while a FileStreamResult's own stream is used
        // and disposed here. Other FileResult kinds give null and leave the result unchanged.
        using var source = file switch { FileContentResult content => new MemoryStream(content.FileContents, false), FileStreamResult stream => stream.FileStream, _ => default };
        if (source == null) return; if (source.CanSeek) source.Position = 0;
        var fileName = file.FileDownloadName; var logger = http.RequestServices.GetRequiredService<ILogger<ReportExportPreviewAttribute>>();
        object preview;
        // Only seekable .xls sources up to 16 MiB (16,777,216 bytes) are upgraded; larger ones go
        // to Read under their .xls name.
        if (fileName.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) && source.CanSeek && source.Length <= 16 * 1024 * 1024)
        {
            using var workbook = new Workbook(); using var upgraded = new MemoryStream();
            // If loading fails, upgraded stays empty and Read receives an empty stream named
            // .xlsx.
            if (workbook.LoadDocument(source, DevExpress.Spreadsheet.DocumentFormat.Xls)) workbook.SaveDocument(upgraded, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
            upgraded.Position = 0;
            preview = FilePreviewResponse.Read(upgraded, Path.ChangeExtension(fileName, ".xlsx"), "", logger, http.RequestAborted);
        }
        else preview = FilePreviewResponse.Read(source, fileName, "", logger, http.RequestAborted);
        FilePreviewResponse.Secure(http.Response);
        // name keeps the original download name even after an .xls upgrade.
        context.Result = new JsonResult(new { name = fileName, preview }) { ContentType = "application/json" };
    }
}
