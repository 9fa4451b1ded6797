/*
 * Serves a test run's guest-tester revocation, its handover to another user and its HTML-template
 * reports. The report actions (preview, inline content, download, PDF and email) all pass through
 * DoTestRunHtmlTemplateReportCall. It resolves the project, user and run, checks read access, then
 * resolves the template file before calling a per-action result factory. Every factory except the
 * preview renders through RenderTestRunHtmlTemplateReport. That method sets the host's inline
 * image converter base URL before rendering and finalizes image URLs afterwards. Handover maps the
 * service outcome and mail status to a toast, then redirects.
 */
using System.Globalization;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NToastNotify;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.GuestTesting;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Shared demo visitors and requests without secure transport are refused before any lookup.
    /// The invitation-level authorization happens inside invitations.Revoke.
    /// </summary>
    [HttpPost("guest-testers/{id:int}/{invitationId:guid}/revoke")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> RevokeGuestTester(int id, Guid invitationId, [FromServices] GuestTesterInvitations invitations, Guid? snapshotId = null)
    {
        // The shared-visitor check is awaited first; when it is true, the transport check is
        // short-circuited and not evaluated.
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext) ||
            !AcceptanceInvitationSession.IsSecureTransport(Request))
            return HttpForbiddenResult();
        var project = this.GetCurrentProject();
        if (project == null)
            return ProjectNotFound();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
            return UserNotFound();
        try
        {
            invitations.Revoke(project, user, id, invitationId);
            // snapshotId is carried into the redirect so the guest tester list returns with the
            // same snapshot value it was called with.
            return RedirectToAction(nameof(GuestTesters), new { id, snapshotId });
        }
        catch (Exception x) when (x is UnauthorizedAccessException or ProjectSchemaUpgradeRequiredException)
        {
            // Only UnauthorizedAccessException and ProjectSchemaUpgradeRequiredException become a
            // 403 and are logged at Information level; any other exception propagates out of the
            // action.
            HttpContext.RequestServices.GetRequiredService<ILogger<TestRunController>>()
                .LogInformation(x, "Guest tester invitation revocation rejected.");
            return HttpForbiddenResult();
        }
    }


    /// <summary>
    /// The dialog content is not cached, so each open reads the current handover context.
    /// RunHandoverService.ReadContext returning null is answered with 403 rather than not found.
    /// </summary>
    [HttpGet("handover/dialog")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult HandoverDialog(int id)
    {
        return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                var context = RunHandoverService.ReadContext(project, user, id);
                if (context == null)
                    return HttpForbiddenResult();
                return PartialView("Partials/HandoverDialog", context);
            });
    }



    /// <summary>
    /// The revision is required and is forwarded to RunHandoverService, whose outcomes include
    /// Conflict and AlreadyCompleted. fromList only selects the redirect target.
    /// </summary>
    [HttpPost("handover")]
    [ValidateAntiForgeryToken]
    public IActionResult Handover(int id, int recipientUserId, int? revision, bool fromList = false)
    {
        return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();
                // Validation runs after the project and user lookups, so a missing project or user
                // wins over bad input. Revision 0 passes; a null or negative revision, or a
                // non-positive run or recipient id, returns 400.
                if (!ModelState.IsValid || revision == null || revision < 0 || recipientUserId <= 0 || id <= 0)
                    return BadRequest(Resources.TestRunRes.HandoverInvalidRecipient);

                var result = RunHandoverService.Handover(project, user, id, recipientUserId, revision.Value);
                if (result.Outcome == RunHandoverOutcome.Completed)
                {
                    // The run is reloaded after the handover so the published event carries the
                    // changed run. The key joins run id and revision, e.g. run 42 at revision 7
                    // gives "handover:42:7". AlreadyCompleted does not publish again.
                    var completedRun = project.TestRunManager.GetTestRunByID(id);
                    if (completedRun != null)
                        NotificationChannelPublisher.Run("run_handed_over", completedRun, $"handover:{completedRun.ID}:{revision}");
                }
                // Forbidden returns before any toast is queued; every other outcome ends in the
                // redirect below.
                if (result.Outcome == RunHandoverOutcome.Forbidden)
                    return HttpForbiddenResult();
                if (result.Outcome is RunHandoverOutcome.Completed or RunHandoverOutcome.AlreadyCompleted)
                {
                    // A recipient that no longer resolves falls back to its numeric id in
                    // invariant culture, e.g. "15". The name is HTML-encoded before it is placed
                    // into the resource format string.
                    var recipient = project.UserManager.GetUserByID(recipientUserId);
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        result.Outcome == RunHandoverOutcome.Completed
                            ? Resources.TestRunRes.HandoverCompleted
                            : Resources.TestRunRes.HandoverAlreadyApplied,
                        HtmlEncoder.Default.Encode(recipient?.NameIntelli ?? recipientUserId.ToString(CultureInfo.InvariantCulture)));
                    // AlreadyCompleted gives an info toast without mail text. Sent gives success
                    // with the mail note, and Suppressed gives success alone. Any other mail
                    // status gives a warning with a reason, and unrecognised statuses fall back to
                    // HandoverFailed.
                    if (result.Outcome == RunHandoverOutcome.AlreadyCompleted) ToastNotification.Info(message);
                    else if (result.MailStatus == TestRunHandoverMailStatus.Sent) ToastNotification.Erfolg(message + " " + Resources.TestRunRes.HandoverMailSent);
                    else if (result.MailStatus == TestRunHandoverMailStatus.Suppressed) ToastNotification.Erfolg(message);
                    else ToastNotification.Warn(message + " " + (result.MailStatus == TestRunHandoverMailStatus.MissingRecipientAddress
                        ? Resources.TestRunRes.HandoverMissingAddress
                        : result.MailStatus == TestRunHandoverMailStatus.GlobalDisabled
                            ? Resources.TestRunRes.HandoverNotConfigured
                            : result.MailStatus == TestRunHandoverMailStatus.MissingFrontendLink
                                ? Resources.TestRunRes.HandoverMissingLink
                                : Resources.TestRunRes.HandoverFailed));
                }
                else
                    ToastNotification.Error(result.Outcome switch
                    {
                        RunHandoverOutcome.Conflict => Resources.TestRunRes.HandoverConflict,
                        RunHandoverOutcome.Closed => Resources.TestRunRes.HandoverClosed,
                        _ => Resources.TestRunRes.HandoverInvalidRecipient
                    });
                // The redirect is taken for both success and error toasts, so the message is shown
                // on the list or the details page.
                return fromList
                    ? RedirectToAction(nameof(Index), "TestRuns")
                    : RedirectToAction(nameof(Details), new { id });
            });
    }

    /// <summary>
    /// Each report endpoint takes the template file name from the query string and delegates to a
    /// private helper that shares the lookup and access check.
    /// </summary>
    [HttpGet("details/{id:int}/report/html-template/preview")]
    public Task<IActionResult> TestRunHtmlTemplateReportPreview(
        [FromRoute] int id,
        [FromQuery] string templateFileName)
    {
        return PreviewTestRunHtmlTemplateReport(id, templateFileName);
    }

    [HttpGet("details/{id:int}/report/html-template/content")]
    [Produces("text/html")]
    public Task<IActionResult> TestRunHtmlTemplateReportContent(
        [FromRoute] int id,
        [FromQuery] string templateFileName)
    {
        return RenderTestRunHtmlTemplateReportContent(id, templateFileName);
    }

    [HttpGet("details/{id:int}/report/html-template/download")]
    [Produces("text/html")]
    public Task<IActionResult> TestRunHtmlTemplateReportDownload(
        [FromRoute] int id,
        [FromQuery] string templateFileName)
    {
        return DownloadTestRunHtmlTemplateReport(id, templateFileName);
    }

    [HttpGet("details/{id:int}/report/html-template/pdf")]
    [Produces("application/pdf")]
    public Task<IActionResult> TestRunHtmlTemplateReportPdf(
        [FromRoute] int id,
        [FromQuery] string templateFileName)
    {
        return DownloadTestRunHtmlTemplateReportPdf(id, templateFileName);
    }

    /// <summary>
    /// The preview page does not render the template itself. It links to the content, download and
    /// PDF endpoints, escaping the file name with Uri.EscapeDataString, so "run summary.html"
    /// becomes "run%20summary.html". EmailUrl is empty when CanSendReportMail is false.
    /// </summary>
    private async Task<IActionResult> PreviewTestRunHtmlTemplateReport(int id, string templateFileName)
    {
        return await DoTestRunHtmlTemplateReportCall(id, templateFileName,
            (project, user, testRun, report) =>
            {
                return View("~/Areas/Project/Views/Reports/HtmlTemplatePreview.cshtml", new ReportsHtmlTemplatePreviewViewModel
                {
                    ProjectName = project.Name,
                    TemplateTitle = report.Title,
                    TemplateFileName = report.TemplateFileName,
                    BackText = WebUiRes.UiTestRun_C5EEBE89,
                    BackUrl = Url.Content($"~/project/TestRun/details/{testRun.ID}"),
                    ContentUrl = Url.Content(
                        $"~/project/TestRun/details/{testRun.ID}/report/html-template/content?templateFileName={Uri.EscapeDataString(report.TemplateFileName)}"),
                    DownloadUrl = Url.Content(
                        $"~/project/TestRun/details/{testRun.ID}/report/html-template/download?templateFileName={Uri.EscapeDataString(report.TemplateFileName)}"),
                    PdfUrl = Url.Content(
                        $"~/project/TestRun/details/{testRun.ID}/report/html-template/pdf?templateFileName={Uri.EscapeDataString(report.TemplateFileName)}"),
                    EmailUrl = HtmlTemplateReportEmailHelper.CanSendReportMail(project, user)
                        ? Url.Content($"~/project/TestRun/details/{testRun.ID}/report/html-template/email?templateFileName={Uri.EscapeDataString(report.TemplateFileName)}")
                        : string.Empty
                });
            });
    }

    /// <summary>
    /// This is the endpoint the preview's ContentUrl points to; it returns the rendered HTML as the
    /// response body.
    /// </summary>
    private async Task<IActionResult> RenderTestRunHtmlTemplateReportContent(int id, string templateFileName)
    {
        return await DoTestRunHtmlTemplateReportCall(id, templateFileName,
            (project, user, testRun, report) =>
            {
                var htmlTemplate = RenderTestRunHtmlTemplateReport(project, user, testRun, report);
                return Content(htmlTemplate, "text/html; charset=utf-8");
            });
    }

    /// <summary>
    /// The rendered HTML goes through HtmlTemplateReportDownloadHelper, and the file name comes
    /// from the project and report, so File returns it as a named download.
    /// </summary>
    private async Task<IActionResult> DownloadTestRunHtmlTemplateReport(int id, string templateFileName)
    {
        return await DoTestRunHtmlTemplateReportCall(id, templateFileName,
            (project, user, testRun, report) =>
            {
                var htmlTemplate = RenderTestRunHtmlTemplateReport(project, user, testRun, report);
                var content = HtmlTemplateReportDownloadHelper.CreateContent(htmlTemplate);
                var fileName = HtmlTemplateReportDownloadHelper.CreateFileName(project, report);

                return File(
                    content,
                    "text/html; charset=utf-8",
                    fileName);
            });
    }

    /// <summary>
    /// The PDF helper receives the rendered HTML together with the absolute application root URL,
    /// next to the project and report.
    /// </summary>
    private async Task<IActionResult> DownloadTestRunHtmlTemplateReportPdf(int id, string templateFileName)
    {
        return await DoTestRunHtmlTemplateReportCall(
            id,
            templateFileName,
            (project, user, testRun, report) =>
            {
                var htmlTemplate = RenderTestRunHtmlTemplateReport(project, user, testRun, report);
                var content = HtmlTemplateReportPdfHelper.CreateContent(
                    project,
                    report,
                    htmlTemplate,
                    HttpContext.ReplaceTildeAbsolute("~/"));
                var fileName = HtmlTemplateReportPdfHelper.CreateFileName(project, report);

                return File(
                    content,
                    "application/pdf",
                    fileName);
            });
    }

    /// <summary>
    /// The POST takes the recipient details as a JSON body and answers with JSON, including on
    /// permission failure.
    /// </summary>
    [HttpPost("details/{id:int}/report/html-template/email")]
    [Produces("application/json")]
    public Task<IActionResult> TestRunHtmlTemplateReportEmail(
        [FromRoute] int id,
        [FromQuery] string templateFileName,
        [FromBody] ReportsHtmlTemplateEmailRequest request)
    {
        return EmailTestRunHtmlTemplateReport(id, templateFileName, request);
    }

    private async Task<IActionResult> EmailTestRunHtmlTemplateReport(int id, string templateFileName, ReportsHtmlTemplateEmailRequest request)
    {
        return await DoTestRunHtmlTemplateReportCall(id, templateFileName, (project, user, testRun, report) =>
        {
            // The permission is checked again here because the preview only omits the email link.
            // A direct POST still reaches this action and gets 403 with the helper's JSON body.
            if (!HtmlTemplateReportEmailHelper.CanSendReportMail(project, user))
                return StatusCode(StatusCodes.Status403Forbidden,
                    HtmlTemplateReportEmailHelper.CreateForbiddenResult());

            // The report is rendered only after the permission check, so a refused request does no
            // rendering.
            var htmlTemplate = RenderTestRunHtmlTemplateReport(project, user, testRun, report);
            // Send failures are passed to the callback and logged as warnings. The helper's result
            // object is serialized to JSON for the client.
            var result = HtmlTemplateReportEmailHelper.Send(
                project,
                testRun,
                report,
                request,
                htmlTemplate,
                HttpContext.ReplaceTildeAbsolute("~/"),
                error => Logger.LogWarning(error, error.Message));
            return Json(result);
        });
    }

    /// <summary>
    /// Checks run in a fixed order: project, user, run, read access on the run, then template
    /// resolution. A template that does not resolve gives 404 only after access was granted. The
    /// factory runs inside both the authorization callback and the exception wrapper.
    /// </summary>
    private async Task<IActionResult> DoTestRunHtmlTemplateReportCall(
        int id,
        string templateFileName,
        Func<SybeNix.Runtime.Code.BusinessLogic.Projects.Project, User, TestRun, HtmlTemplateReportFile, IActionResult> resultFactory)
    {

        var result = await DoCallExceptionWrapped<IActionResult>(async () =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            var testRun = project.TestRunManager.GetTestRunByID(id);
            if (testRun == null)
                return TestRunNotFound(id);

            var accessResult = await this.AuthorizeTestRunAccess(testRun, Operations.Read, async _ =>
            {
                // Awaiting a completed task only satisfies the async delegate signature; the
                // callback body is synchronous.
                await Task.CompletedTask;
                // The template is resolved within the project using the "testrun" scope for both
                // scope arguments.
                var report = HtmlTemplateReportFileProvider.Resolve(project, "testrun", "testrun", templateFileName);
                if (report != null)
                    return resultFactory(project, user, testRun, report);

                return NotFound();
            });
            return accessResult;
        });

        return result;
    }

    /// <summary>
    /// The scope object is typed as DBObjectBase; the callers in this file always pass the test
    /// run.
    /// </summary>
    private string RenderTestRunHtmlTemplateReport(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        DBObjectBase scopeObject,
        HtmlTemplateReportFile report)
    {
        var host = project.Context.Host;
        // The converter's base URL is set on the host-level object before each render. Hosts with
        // another converter type skip both this step and the finalization.
        var inlineImageUrlConverter = host.InlineImageUrlConverter as FastWebApiHostInlineImageUrlConverter;
        if (inlineImageUrlConverter != null)
            inlineImageUrlConverter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");

        // Rendering receives a scope containing just the one object, plus the host's resources
        // folder and UI language.
        var htmlTemplate = RenderInterpreter.QuickRender(project, user, report.FilePath, new MyRenderScopeContextProvider(new[] { scopeObject }),
            new MyRenderAdditionalInfoProvider(
                host.FolderStorageManager.ResourcesBaseFolder,
                host.UsedUILanguage2));
        // When no FastWebApiHostInlineImageUrlConverter is present, the rendered HTML is returned
        // unchanged.
        return inlineImageUrlConverter?.FinalizeInlineImageUrls(htmlTemplate) ?? htmlTemplate;
    }

    /// <summary>
    /// The given page of imported results is read for this user and shown in the ImportedResults
    /// view.
    /// </summary>
    private IActionResult ShowImportedResultRun(TestRun run, User user, int page)
    {
        return View("ImportedResults", ImportedResultRunQuery.Read(run, user, page));
    }

}
