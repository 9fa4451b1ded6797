/*
 * Handles moving report definitions in and out as .repx files and the stored versions of a report:
 * listing them, downloading one and restoring one. EnsureCanDesignReports throws
 * UnauthorizedAccessException when the project, the user or the design right is missing. Inside
 * DoCallExceptionWrapped that exception is left to the wrapper; Import calls it before its try, so
 * there it is not caught. Import buffers the upload and passes the bytes to storage.ImportReport.
 * Certain exception types become an error toast and a redirect to Index, and success opens the
 * editor for the new token.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiRes = SybeNix.WebMvcApplication.Localization.WebUiRes;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.ViewModels;
using SybeNix.WebMvcApplication.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Controllers;

public partial class WebReportDesignerController
{
    /// <summary>
    /// GetRequiredItem runs before the raw data is read; the file name is built from the display
    /// name, for example "report-Monthly.repx".
    /// </summary>
    [HttpGet("export")]
    public IActionResult Export(
        [FromQuery] string? report,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            EnsureCanDesignReports();
            var item = storage.GetRequiredItem(report);
            return File(storage.GetRawData(report!), "application/xml", $"report-{item.DisplayName}.repx");
        });
    }

    /// <summary>
    /// The request body is capped at 11534336 bytes (11 × 1024 × 1024).
    /// </summary>
    [HttpPost("import")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(11534336)]
    public async Task<IActionResult> Import(
        [FromForm] string? category,
        [FromForm] IFormFile? file,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        // Called outside the try, so a permission failure is not handled as a rejected import by
        // the catch below.
        EnsureCanDesignReports();
        try
        {
            // Rejects a missing or empty file and any extension other than .repx, compared
            // ignoring case, so "A.REPX" passes.
            if (file == null || file.Length <= 0 ||
                !string.Equals(Path.GetExtension(file.FileName), ".repx", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(UiRes.UiSelectValidRepxFile_Manual);
            }

            // The whole upload is held in memory; copying stops when the request is aborted.
            await using var stream = new MemoryStream();
            await file.CopyToAsync(stream, HttpContext.RequestAborted);
            // The category defaults to "ReportDesigner", and the name is the file name without its
            // extension, so "Monthly.repx" gives "Monthly".
            var token = storage.ImportReport(
                category ?? "ReportDesigner",
                Path.GetFileNameWithoutExtension(file.FileName),
                stream.ToArray());
            return RedirectToAction(nameof(Edit), new { report = token });
        }
        catch (Exception exception) when (IsReportImportValidationException(exception))
        {
            Logger.LogWarning(exception, "Ungültiger Reportdefinition-Import {FileName} wurde abgewiesen.", file?.FileName);
            // An InvalidDataException shows its own message, such as the localized text thrown
            // above; other types show the generic message instead of their own text.
            this.ToastNotification.Error(
                exception is InvalidDataException
                    ? exception.Message
                    : UiRes.UiSelectValidRepxFile_Manual);
            return RedirectToAction(nameof(Index));
        }
    }

    /// <summary>
    /// Bestimmt, ob eine Ausnahme zur eingabeseitigen Validierung des Reportdefinitions-Imports gehört.
    /// DevExpress-Deserialisierungsfehler erben von <see cref="InvalidOperationException"/>.
    /// </summary>
    /// <param name="exception">Aufgetretene Ausnahme.</param>
    /// <returns><see langword="true"/>, wenn die Anfrage abgewiesen werden darf.</returns>
    private static bool IsReportImportValidationException(Exception exception)
    {
        // XmlException covers uploads whose content is not well-formed XML.
        return exception is InvalidDataException or InvalidOperationException or XmlException;
    }

    /// <summary>
    /// A blank report token gets a 400 before any lookup, and only project reports have a version
    /// page.
    /// </summary>
    [HttpGet("versions")]
    public IActionResult Versions(
        [FromQuery] string? report,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            EnsureCanDesignReports();
            if (string.IsNullOrWhiteSpace(report)) return BadRequest();
            var item = storage.GetRequiredItem(report);
            if (!item.IsProjectReport) return HttpForbiddenResult();
            return View(
                "~/Areas/ReportDesigner/Views/WebReportDesigner/Versions.cshtml",
                new ReportDesignerVersionsViewModel
                {
                    Report = item.Token,
                    ReportName = item.DisplayName,
                    Category = item.Category,
                    Versions = storage.GetVersions(report!).Select(x => new ReportDesignerVersionViewModel
                    {
                        Id = x.Id,
                        CreatedAt = x.CreatedAt.ToLocalTime(),
                        Reason = x.Reason,
                        Length = x.Length
                    }).ToArray()
                });
        });
    }

    /// <summary>
    /// The version value is passed straight to storage and also appears in the download file name
    /// after the display name.
    /// </summary>
    [HttpGet("version-download")]
    public IActionResult VersionDownload(
        [FromQuery] string? report,
        [FromQuery] string? version,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            EnsureCanDesignReports();
            var item = storage.GetRequiredItem(report);
            return File(storage.GetVersionData(report!, version), "application/xml", $"report-{item.DisplayName}-{version}.repx");
        });
    }

    /// <summary>
    /// After storage restores the chosen version, the editor opens for the same report token.
    /// </summary>
    [HttpPost("version-restore")]
    [ValidateAntiForgeryToken]
    public IActionResult VersionRestore(
        [FromForm] string? report,
        [FromForm] string? version,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            EnsureCanDesignReports();
            storage.RestoreVersion(report!, version!);
            return RedirectToAction(nameof(Edit), new { report });
        });
    }

    /// <summary>
    /// Shared by the actions that do not need separate not-found results: every failure case ends
    /// up as the same UnauthorizedAccessException. The user lookup is skipped when there is no
    /// project.
    /// </summary>
    private void EnsureCanDesignReports()
    {
        var project = this.GetCurrentProject();
        var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
        if (project == null || user == null || !ProjectReportDesignerContext.CanDesignReports(project, user))
            throw new UnauthorizedAccessException();
    }
}
