/*
 * Turns a status-share projection of a release or plan into a downloadable HTML page or XLSX
 * workbook made of name/value rows.
 */
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;

using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging.Abstractions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.WebMvcApplication.Code.Services;

public static class StatusShareFiles
{
    /// <summary>
    /// Returns null, not an exception, for an unknown format or kind, or when
    /// StatusShareTargets.Read gives no projection for this user.
    /// </summary>
    public static byte[] Export(Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string kind, string id, string format, bool includeErrors, bool includeFindings)
    { if (format is not ("html" or "xlsx") || kind is not ("release" or "plan")) return null; var projection = Runtime.Code.BusinessLogic.Projects.StatusSharing.StatusShareTargets.Read(project, user, kind, id, includeErrors, includeFindings); return projection == null ? null : Render(projection, format); }
    /// <summary>
    /// Builds one list of rows first and then writes it in the chosen format, so both formats carry
    /// the same content in the same order. Unlike Export, an unsupported format throws here.
    /// </summary>
    internal static byte[] Render(Runtime.Code.BusinessLogic.Projects.StatusSharing.StatusShareProjection p, string format, bool report = false)
    {
        if (format is not ("html" or "xlsx")) throw new ArgumentOutOfRangeException(nameof(format));
        var rows = new List<(string Name, string Value)> { (StatusShareText.Get(nameof(StatusShareText.Target)), p.Title), (StatusShareText.Get(nameof(StatusShareText.Progress)), $"{p.Completed} / {p.Total}"), (StatusShareText.Get(nameof(StatusShareText.Failed)), p.Failed.ToString()) };
        // The report rows put the count into the name through StatusReportMailText and leave the
        // value empty. Open is total minus completed minus blocked, floored at zero: total 10,
        // completed 7 and blocked 4 give 0 rather than -1.
        if (report) { rows.Add((StatusReportMailText.Get("Passed", p.Passed), "")); rows.Add((StatusReportMailText.Get("Partial", p.Partial), "")); rows.Add((StatusReportMailText.Get("Blocked", p.Blocked), "")); rows.Add((StatusReportMailText.Get("Open", Math.Max(0, p.Total - p.Completed - p.Blocked)), "")); }
        // Each risk reason becomes an extra row under the same traffic-light label.
        if (p.TrafficLight != null) { rows.Add((StatusShareText.Get(nameof(StatusShareText.TrafficLight)), AcceptanceInvitationLocalization.Get("Share" + p.TrafficLight))); rows.AddRange(p.Reasons.Select(reason => (StatusShareText.Get(nameof(StatusShareText.TrafficLight)), ReleaseOverviewLocalization.RiskReason(reason.Code, reason.Count)))); }
        // Adds a heading row with an empty value, then one row per item; only the Failure and
        // Partially statuses are localized, and other statuses are shown as stored.
        void AddSection(string key, IEnumerable<Runtime.Code.BusinessLogic.Projects.StatusSharing.StatusShareItem> items) { rows.Add((StatusShareText.Get(key), "")); rows.AddRange(items.Select(item => (item.Title, item.Status is "Failure" or "Partially" ? AcceptanceInvitationLocalization.Get("Share" + item.Status) : item.Status))); }
        if (p.IncludeIssues) AddSection("Errors", p.Issues);
        if (p.IncludeFindings) AddSection("Findings", p.Findings);
        // Every title, name and value is HTML-encoded, so projection text cannot add markup to the
        // page.
        if (format == "html") { var b = new StringBuilder("<!doctype html><meta charset=utf-8><title>").Append(WebUtility.HtmlEncode(p.Title)).Append("</title><table>"); foreach (var row in rows) b.Append("<tr><th scope=row>").Append(WebUtility.HtmlEncode(row.Name)).Append("</th><td>").Append(WebUtility.HtmlEncode(row.Value)).Append("</td></tr>"); return Encoding.UTF8.GetBytes(b.Append("</table>").ToString()); }
        // Rows map to column A for the name and column B for the value on the first worksheet.
        using var workbook = new Workbook(); var sheet = workbook.Worksheets[0]; for (var index = 0; index < rows.Count; index++) { sheet.Cells[index, 0].Value = rows[index].Name; sheet.Cells[index, 1].Value = rows[index].Value; } sheet.Columns[0].WidthInCharacters = 40; sheet.Columns[1].WidthInCharacters = 40; using var output = new MemoryStream(); workbook.SaveDocument(output, DevExpress.Spreadsheet.DocumentFormat.Xlsx); return output.ToArray();
    }
}
