/*
 * Builds a result-feedback selection, a preview and a downloadable HTML or XLSX file from the
 * latest result items of one test run. Read, Preview and Export all pass through Resolve, which
 * clears cached user, permission and test data, reloads the user, and checks plan-root, run and
 * plan visibility before rows are filtered by planned-case visibility. Preview validates the
 * request, projects rows ordered by item ID, and hashes the serialized preview into a SHA-256
 * fingerprint. Export rebuilds the preview from current data and renders only when that
 * fingerprint equals the one the caller sends back, so any change since the preview fails with
 * StalePreview.
 */
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using DevExpress.Spreadsheet;
using HtmlAgilityPack;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

public sealed class ResultFeedbackService
{
    /// <summary>
    /// Upper bound on how many result item IDs one request may select.
    /// </summary>
    public const int MaximumResults = 100;
    public const int MaximumRecipientLength = 1000;
    public const int MaximumSubjectLength = 300;
    public const int MaximumMessageLength = 20000;
    public const int MaximumExternalReferenceLength = 1000;
    /// <summary>
    /// Equals the per-cell character limit of Excel worksheets and caps every row field, so a value
    /// that fits here also fits in an XLSX cell.
    /// </summary>
    public const int MaximumCellLength = 32767;

    /// <summary>
    /// Lists the latest result of each case and variant pair that the reloaded user may view,
    /// ordered by item ID, without result text; hidden cases are silently dropped here, whereas
    /// Preview rejects them.
    /// </summary>
    public ResultFeedbackSelection Read(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId)
    {
        var (current, testRun) = Resolve(project, user, testRunId);
        var cases = new PlannedTestCaseTreeController(project, current);
        var rows = Results(project, testRun)
            .Where(item => item.PlannedTestCase is not null && cases.CanViewPlannedTestCase(item.PlannedTestCase))
            .OrderBy(item => item.ID).Select(item => ProjectRow(item, false)).ToArray();
        return new ResultFeedbackSelection(testRunId, testRun.TitleIntelligent, rows);
    }

    public ResultFeedbackPreview Preview(Runtime.Code.BusinessLogic.Projects.Project project, User user, ResultFeedbackRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        // A selection needs 1 to 100 IDs, all positive and all distinct; a null array fails the
        // pattern, and [5, 5] fails because Distinct yields 1 against a length of 2.
        if (request.ResultItemIds is not { Length: > 0 and <= MaximumResults }
            || request.ResultItemIds.Any(x => x <= 0) || request.ResultItemIds.Distinct().Count() != request.ResultItemIds.Length)
            throw new ResultFeedbackException(ResultFeedbackError.InvalidSelection);
        // Fields are trimmed and length-checked before Resolve, so an overlong field throws
        // TooLong before any access check or cache invalidation happens.
        var recipient = Field(request.Recipient, MaximumRecipientLength);
        var subject = Field(request.Subject, MaximumSubjectLength);
        var message = Field(request.Message, MaximumMessageLength);
        var external = Field(request.ExternalReference, MaximumExternalReferenceLength);
        var (current, testRun) = Resolve(project, user, request.TestRunId);
        var cases = new PlannedTestCaseTreeController(project, current);
        var requested = request.ResultItemIds.ToHashSet();
        // Only the newest item of each case and variant pair can match, so an ID of a superseded
        // item is not found and fails the count check below.
        var selected = Results(project, testRun).Where(item => requested.Contains(item.ID)).ToArray();
        // A missing ID and a hidden case both throw UnauthorizedAccessException, so the caller
        // cannot tell a nonexistent item from one it may not see.
        if (selected.Length != requested.Count || selected.Any(item => item.PlannedTestCase is null || !cases.CanViewPlannedTestCase(item.PlannedTestCase)))
            throw new UnauthorizedAccessException();
        var rows = selected.OrderBy(item => item.ID).Select(item => ProjectRow(item, request.IncludeResultText)).ToArray();
        // The fingerprint slot is an empty string while hashing, so the hash covers every other
        // field with a fixed value there, and the real hash is then set with a record copy.
        var preview = new ResultFeedbackPreview(request.TestRunId, testRun.TitleIntelligent, recipient, subject, message,
            external, request.IncludeResultText, rows, "");
        // The JSON includes rows, result text and finish times, so any field or result change
        // after the preview produces a different uppercase hex hash.
        var fingerprint = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(preview))));
        return preview with { Fingerprint = fingerprint };
    }

    /// <summary>
    /// Order matters: caches are invalidated before the user is reloaded, so memberships,
    /// permissions and runs are read fresh; the reloaded user must still be active and have the
    /// same UniqueID, and the plan-root check is skipped only when user management is disabled.
    /// </summary>
    private static (User User, TestRun Run) Resolve(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId)
    {
        if (testRunId <= 0) throw new ResultFeedbackException(ResultFeedbackError.InvalidSelection);
        if (user.ID <= 0 || user.Project?.UniqueID != project.UniqueID) throw new UnauthorizedAccessException();
        project.DataQuerier.CacheManager.InvalidateData(["Users","UserMemberships","UserGroups","ObjectPermissions","RunnableTestCaseResultItems","RunnableTestCases","RunnableTestCaseVariants","TestRuns","TestResults","TestPlans"]);
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
        var current = project.UserManager.GetUserByID(user.ID)
            ?? throw new UnauthorizedAccessException();
        if (!current.IsActive || current.UniqueID != user.UniqueID)
            throw new UnauthorizedAccessException();
        if (!project.Settings.IsUserManagementDisabled && !new RootNodeTreeController(project, current).CanViewTestPlanRoot())
            throw new UnauthorizedAccessException();
        // An unknown run ID is reported as unauthorized rather than not found.
        var run = project.TestRunManager.GetTestRunByID(testRunId)
            ?? throw new UnauthorizedAccessException();
        if (!CanReadRun(project, current, run))
            throw new UnauthorizedAccessException();
        return (current, run);
    }

    /// <summary>
    /// A run without a test plan is never readable.
    /// </summary>
    internal static bool CanReadRun(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRun run)
        => run.TestPlan is { } plan && CanReadRun(project, user, run, plan);

    /// <summary>
    /// Both the run and its plan must be visible to the user; either check failing denies access.
    /// </summary>
    internal static bool CanReadRun(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRun run, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan)
        => new TestRunTreeController(project, user).CanViewTestRun(run, plan)
            && new TestPlanTreeController(project, user).CanViewTestPlan(plan);

    /// <summary>
    /// Builds one row, where the result falls back to the localized NoResult text when TestResultID
    /// is not positive or no title is available. DateTime.MinValue means unfinished and becomes
    /// null; other times go through ToUniversalTime, which treats Unspecified kinds as local.
    /// </summary>
    private static ResultFeedbackRow ProjectRow(PlannedTestCaseResultItem item, bool includeText)
    {
        // A title over MaximumCellLength throws TooLong and fails the whole request, not just this
        // row.
        var title = Field(item.PlannedTestCase.Title, MaximumCellLength);
        var variant = Field(item.PlannedTestCaseVariant?.TitleIntelligent, MaximumCellLength);
        var result = Field((item.TestResultID > 0 ? item.TestResult?.TitleIntelligent : null) ?? ResultFeedbackLocalization.Get("NoResult"), MaximumCellLength);
        var body = includeText ? PlainResultText(item.ResultsObtainedDescription) : "";
        DateTime? finished = item.DateFinished == DateTime.MinValue ? null : item.DateFinished.ToUniversalTime();
        return new(item.ID, title, variant, result, body, finished, item.PlannedTestCase.IsQuick);
    }

    /// <summary>
    /// Scans every result item in the project, keeps those of this run, and takes the highest ID
    /// per case and variant pair; items 7 and 12 for the same pair yield only 12. Items without a
    /// planned case never match the run ID.
    /// </summary>
    private static IEnumerable<PlannedTestCaseResultItem> Results(Runtime.Code.BusinessLogic.Projects.Project project, TestRun run)
        => project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat().Where(item => item.PlannedTestCase?.TestRunID == run.ID)
            .GroupBy(item => new { item.PlannedTestCaseID, item.PlannedTestCaseVariantID }).Select(group => group.OrderByDescending(item => item.ID).First());

    /// <summary>
    /// Null becomes empty and the length is measured after trimming, so a 301-character subject
    /// ending in a space still passes the 300 limit.
    /// </summary>
    private static string Field(string? value, int maximum)
    {
        var result = (value ?? "").Trim();
        if (result.Length > maximum) throw new ResultFeedbackException(ResultFeedbackError.TooLong);
        return result;
    }

    public ResultFeedbackExport Export(Runtime.Code.BusinessLogic.Projects.Project project, User user, ResultFeedbackRequest request,
        string format, ResultFeedbackLabels? labels = null, CultureInfo? culture = null)
    {
        // The format is checked before Preview, so a bad format fails without any cache
        // invalidation or data access.
        if (format is not ("html" or "xlsx")) throw new ResultFeedbackException(ResultFeedbackError.InvalidFormat);
        var preview = Preview(project, user, request);
        // The comparison is ordinal and case-sensitive, and a null expected fingerprint never
        // matches.
        if (!string.Equals(preview.Fingerprint, request.ExpectedFingerprint, StringComparison.Ordinal))
            throw new ResultFeedbackException(ResultFeedbackError.StalePreview);
        // The culture picks label texts and the HTML lang attribute; finish times stay in
        // invariant format regardless.
        culture ??= CultureInfo.CurrentUICulture;
        labels ??= Labels(culture);
        var bytes = format == "html" ? CreateHtml(preview, labels, culture) : CreateXlsx(preview, labels);
        return new ResultFeedbackExport("result-feedback." + format,
            format == "html" ? "text/html; charset=utf-8" : "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            Convert.ToBase64String(bytes));
    }

    /// <summary>
    /// Fills the ten localized labels in the constructor order of ResultFeedbackLabels.
    /// </summary>
    public static ResultFeedbackLabels Labels(CultureInfo culture) => new(
        Text("Title", culture), Text("Recipient", culture), Text("Subject", culture), Text("Message", culture),
        Text("ExternalReference", culture), Text("TestCase", culture), Text("Variant", culture), Text("Result", culture),
        Text("ResultText", culture), Text("FinishedUtc", culture));

    private static string Text(string key, CultureInfo culture) => ResultFeedbackLocalization.Get(key, culture);

    /// <summary>
    /// Walks the HTML iteratively with an explicit stack, pushing children in reverse so they pop
    /// in document order. Block elements push a marker first, which pops after their children and
    /// adds a line break. Entities are decoded at the end, then the text is trimmed and
    /// length-checked. For example, "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&amp;amp;c&lt;/p&gt;" gives "a",
    /// a line break, and "b&amp;c".
    /// </summary>
    private static string PlainResultText(string? value)
    {
        if (string.IsNullOrEmpty(value)) return "";
        // Input over two million characters is rejected before parsing.
        if (value.Length > 2000000) throw new ResultFeedbackException(ResultFeedbackError.TooLong);
        var document = new HtmlAgilityPack.HtmlDocument();
        document.LoadHtml(value);
        var builder = new StringBuilder();
        var stack = new Stack<(HtmlNode Node, bool AfterChildren)>();
        stack.Push((document.DocumentNode, false));
        while (stack.TryPop(out var pair))
        {
            var node = pair.Node;
            if (pair.AfterChildren) { builder.AppendLine(); continue; }
            // Comments and the listed elements are skipped along with all their descendants, so no
            // text from scripts, styles or the head reaches the output.
            if (node.NodeType == HtmlNodeType.Comment || node.Name.ToLowerInvariant() is "script" or "iframe" or "object" or "style" or "embed" or "img" or "svg" or "head")
                continue;
            if (node.NodeType == HtmlNodeType.Text) { builder.Append(node.InnerText); continue; }
            if (node.Name.ToLowerInvariant() is "br" or "p" or "div" or "li" or "tr") stack.Push((node, true));
            for (var index = node.ChildNodes.Count - 1; index >= 0; index--) stack.Push((node.ChildNodes[index], false));
        }
        return Field(WebUtility.HtmlDecode(builder.ToString()), MaximumCellLength);
    }

    /// <summary>
    /// Shared by both formats, so HTML and XLSX list metadata in the same order.
    /// </summary>
    private static (string Title, string Value)[] Metadata(ResultFeedbackPreview preview, ResultFeedbackLabels labels) =>
    [
        (labels.Recipient, preview.Recipient), (labels.Subject, preview.Subject), (labels.Message, preview.Message),
        (labels.ExternalReference, preview.ExternalReference)
    ];

    private static string[] Headers(ResultFeedbackLabels labels) =>
        [labels.TestCase, labels.Variant, labels.Result, labels.ResultText, labels.FinishedUtc];

    /// <summary>
    /// Cell order matches Headers; finish times use the invariant universal sortable pattern, and
    /// unfinished rows get an empty cell.
    /// </summary>
    private static string[] Cells(ResultFeedbackRow row) =>
        [row.TestCase, row.Variant, row.Result, row.ResultText, row.FinishedUtc?.ToString("u", CultureInfo.InvariantCulture) ?? ""];

    /// <summary>
    /// Every dynamic value, including the culture name and subject, is HTML-encoded. Cells use
    /// pre-wrap so line breaks in the message and result text stay visible.
    /// </summary>
    private static byte[] CreateHtml(ResultFeedbackPreview preview, ResultFeedbackLabels labels, CultureInfo culture)
    {
        string Encode(string value) => WebUtility.HtmlEncode(value);
        var html = new StringBuilder("<!doctype html><html lang=\"").Append(Encode(culture.Name)).Append("\"><head><meta charset=\"utf-8\">" +
            "<meta name=\"viewport\" content=\"width=device-width\"><title>").Append(Encode(preview.Subject))
            .Append("</title><style>body{font:16px/1.5 system-ui,sans-serif;color:#243447;margin:2rem auto;padding:0 1rem;max-width:1100px}" +
            "h1{font-size:1.6rem}dt{font-weight:600;margin-top:1rem}dd{margin:0;overflow-wrap:anywhere}" +
            "table{border-collapse:collapse;width:100%;margin-top:2rem;table-layout:fixed}th,td{text-align:left;padding:.6rem;border:1px solid #ccd3db;overflow-wrap:anywhere;vertical-align:top}th{background:#edf2f6}</style></head><body>")
            .Append("<h1>").Append(Encode(labels.Title)).Append("</h1><dl>");
        foreach (var pair in Metadata(preview, labels)) html.Append("<dt>").Append(Encode(pair.Title)).Append("</dt><dd style=\"white-space:pre-wrap\">").Append(Encode(pair.Value)).Append("</dd>");
        html.Append("</dl><table border=\"1\"><thead><tr>");
        foreach (var header in Headers(labels)) html.Append("<th scope=\"col\">").Append(Encode(header)).Append("</th>");
        html.Append("</tr></thead><tbody>");
        foreach (var row in preview.Results) { html.Append("<tr>"); foreach (var cell in Cells(row)) html.Append("<td style=\"white-space:pre-wrap\">").Append(Encode(cell)).Append("</td>"); html.Append("</tr>"); }
        html.Append("</tbody></table></body></html>");
        return Encoding.UTF8.GetBytes(html.ToString());
    }

    /// <summary>
    /// Metadata fills rows 0 to 3, with bold labels in column A and values in column B; row 4 stays
    /// blank, headers sit in row 5, and results start at row 6 because row is incremented before
    /// each write.
    /// </summary>
    private static byte[] CreateXlsx(ResultFeedbackPreview preview, ResultFeedbackLabels labels)
    {
        using var workbook = new Workbook();
        var sheet = workbook.Worksheets[0];
        sheet.Name = labels.Title;
        var row = 0;
        foreach (var pair in Metadata(preview, labels))
        {
            sheet.Cells[row, 0].Value = pair.Title; sheet.Cells[row, 0].Font.Bold = true; sheet.Cells[row++, 1].Value = pair.Value;
        }
        row++;
        var headers = Headers(labels);
        for (var index = 0; index < headers.Length; index++) { sheet.Cells[row, index].Value = headers[index]; sheet.Cells[row, index].Font.Bold = true; }
        foreach (var item in preview.Results)
        {
            row++;
            var cells = Cells(item);
            for (var index = 0; index < cells.Length; index++) sheet.Cells[row, index].Value = cells[index];
        }
        // Formatting is applied after all writes so the used range covers every filled cell.
        sheet.GetUsedRange().Alignment.WrapText = true;
        sheet.GetUsedRange().Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
        // Columns are autofitted and then clamped to 16 to 65 characters, so long result text
        // wraps instead of producing very wide columns.
        sheet.Columns.AutoFit(0, headers.Length - 1);
        for (var index = 0; index < headers.Length; index++) sheet.Columns[index].WidthInCharacters = Math.Clamp(sheet.Columns[index].WidthInCharacters, 16, 65);
        using var stream = new MemoryStream();
        workbook.SaveDocument(stream, DocumentFormat.Xlsx);
        return stream.ToArray();
    }
}
