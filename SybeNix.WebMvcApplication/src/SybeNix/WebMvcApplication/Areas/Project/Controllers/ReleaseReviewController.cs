/*
 * Serves the project release review area under project/releases: choosing and comparing releases,
 * opening saved review copies, recording acceptance decisions, CI gate status, evidence assessment
 * editing, evidence package ZIP export, acceptance invitations, JIRA links and overview reports
 * with PDF export. Each action that reads or changes data first resolves the current project and
 * active user through Context; when manage is true, Context also requires the right to edit
 * project settings. The work itself goes to ReleaseReviewWebService,
 * ReleaseEvidencePackageService, ProjectReleaseEvidenceService and the invitation store.
 * Exceptions matched by IsExpected are logged as warnings and become 400/404 responses, error
 * toasts or re-rendered views. The Legacy* routes redirect to the current paths; GETs can rewrite
 * the tab parameter, and POSTs keep their method.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Typed boundary to releases, shared verdict projection and project-owned export.
    /// </summary>
    [AreaAttribute("Project")]
    [Route("project/releases")]
    [Authorize(Policy = "project")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class ReleaseReviewController : ProjectMvcBaseController
    {
        /// <summary>
        /// Assigned only in the constructor. Rejected requests are logged here as warnings; PDF
        /// generation failures are logged as errors.
        /// </summary>
        private ILogger<ReleaseReviewController> logger;
        /// <summary>
        /// Used only by OverviewPdf, which renders the PDF view to an HTML string before converting
        /// it.
        /// </summary>
        private IViewRenderService viewRenderService;

        public ReleaseReviewController(ILogger<ReleaseReviewController> logger, IViewRenderService viewRenderService)
        {
            this.logger = logger;
            this.viewRenderService = viewRenderService;
        }
        /// <summary>
        /// Created directly rather than injected. It carries the comparison, snapshot, decision,
        /// overview, CI gate and JIRA operations used by most actions.
        /// </summary>
        readonly ReleaseReviewWebService service = new();
        const string ViewPath = "~/Areas/Project/Views/ReleaseReview/Index.cshtml";
        const string EvidenceView = "~/Areas/Project/Views/ReleaseReview/Evidence.cshtml";
        const string EvidencePackageView = "~/Areas/Project/Views/ReleaseReview/EvidencePackage.cshtml";
        /// <summary>
        /// 16 * 1024 * 1024 = 16,777,216 bytes, passed to Export as the package ceiling. A package
        /// over it comes back as the EvidencePackageTooLarge conflict, which ExportEvidencePackage
        /// maps to HTTP 413.
        /// </summary>
        const int MaximumEvidencePackageBytes = 16 * 1024 * 1024;
        /// <summary>
        /// Checked only after the positive and distinct test, so 51 valid distinct ids give
        /// TooManyAttachments, while 51 ids with one repeat give InvalidSelection.
        /// </summary>
        const int MaximumSelectedEvidenceAttachments = 50;
        readonly ReleaseEvidencePackageService evidencePackages = new();
        const string InvitationsView = "~/Areas/Project/Views/ReleaseReview/Invitations.cshtml";
        const string OverviewPath = "~/Areas/Project/Views/ReleaseReview/Overview.cshtml";
        /// <summary>
        /// Passed as the identity argument to every ReadOverview and CaptureOverview call in this
        /// controller, so reports are captured and read back under the same identity.
        /// </summary>
        const string WebOverviewIdentity = "web";

        /// <summary>
        /// Prefix joined with Index.cshtml, Create.cshtml or Detail.cshtml for the workspace views.
        /// </summary>
        const string WorkspaceViews = "~/Areas/Project/Views/ReleaseReview/Workspace/";

        /// <summary>
        /// Reports the CI-gate state of one immutable snapshot copy.
        /// A JIRA link is offered only for the current copy when no build is selected,
        /// writes are allowed and the user may link.
        /// </summary>
        [HttpGet("reviews/{id:guid}/ci-status")]
        public async Task<IActionResult> CiStatus(Guid id)
        {
            // Needs no settings rights; any active project user may read the gate state.
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            // When the parameter is absent, buildIds is empty with Count 0. The check below
            // therefore rejects only repeated values, such as ?buildId=a&buildId=b, with 400.
            bool hasBuildId = Request.Query.TryGetValue("buildId", out var buildIds);
            if (buildIds.Count > 1)
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                // The first buildId selects a build; null reads the current copy. The out snapshot
                // supplies the name and capture time shown in the view.
                var status = service.ReadCiGate(project, user, id, hasBuildId ? buildIds[0] : null, out var snapshot);
                // A JIRA link form appears only if all hold: no buildId was given, demo and
                // shared-visitor writes are not blocked, the user may link, and no gate reason is
                // CiHistoricalCopy. The last link receipt is read only in that case; otherwise
                // null is passed.
                bool write = !hasBuildId && !await JiraWriteBlocked() &&
                    service.CanLinkInJira(project, user) &&
                    !status.Reasons.Any(reason => reason.Code == "CiHistoricalCopy");
                return View("~/Areas/Project/Views/ReleaseReview/CiStatus.cshtml",
                    new ReleaseCiStatusViewModel(status, snapshot.Name, snapshot.CapturedUtc,
                        write, write ? service.ReadLastJiraLinkReceipt(project, id) : null));
            }
            catch (ArgumentException exception)
            {
                // ArgumentException is not in IsExpected, so it is caught here first and reported
                // as a bad selection (400) rather than unavailable (404).
                logger.LogWarning(exception, "Invalid release CI status request.");
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release CI status request rejected.");
                return NotFound(ReleaseReviewLocalization.Get("Unavailable"));
            }
        }

        /// <summary>
        /// Renders nothing itself; it redirects into the workspace with tab=compare and the rest of
        /// the query kept.
        /// </summary>
        [HttpGet("compare")]
        public IActionResult Index([FromQuery] ReleaseReviewQuery query) => WorkspaceEntry(query, "compare");

        /// <summary>
        /// Opens one immutable saved review copy.
        /// </summary>
        [HttpGet("reviews/{id:guid}")]
        public IActionResult Snapshot(Guid id, string filter = null, int page = 1,
            long? historyBeforeRevision = null, string tab = null)
        {
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            try
            {
                // Loads the copy first, so an unknown or forbidden id fails with 404 before any
                // tab handling.
                var model = service.ViewSnapshot(project, user, id, historyBeforeRevision);
                model.Query.Filter = filter;
                model.Query.Page = page;
                // The overview tab goes to SnapshotOverview, which captures a report for this copy
                // and redirects to it.
                if (tab == "overview") return SnapshotOverview(id);
                // A current copy whose target release is still among the contexts opens inside the
                // workspace Detail view, with compare as the default tab. Historical copies, and
                // copies whose release is gone, use the standalone Index view.
                if (!model.IsHistoricalCopy &&
                    model.Contexts.Any(item => item.Id == model.ViewedSnapshot.TargetContextId))
                {
                    return Detail(model.ViewedSnapshot.TargetContextId, model.Query, tab ?? "compare", id);
                }
                return View(ViewPath, model);
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release snapshot request rejected.");
                return NotFound(ReleaseReviewLocalization.Get("Unavailable"));
            }
        }

        [HttpPost("reviews/save")]
        [ValidateAntiForgeryToken]
        public IActionResult Save(ReleaseReviewSaveRequest request)
        {
            // Saving a review copy requires project-settings edit rights.
            var (project, user, error) = Context(true);
            if (error != null)
                return error;
            if (!ModelState.IsValid)
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                // On success the browser is redirected to the new copy's page (post/redirect/get),
                // so refreshing does not resubmit.
                var snapshot = service.Save(project, user, request);
                ToastNotification.Erfolg(ReleaseReviewLocalization.Get("Saved"));
                return RedirectToAction(nameof(Snapshot), new { id = snapshot.Id });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release snapshot could not be saved.");
                ToastNotification.Error(ReleaseReviewLocalization.Error(exception));
                // The form is rebuilt from the same query with Compare turned off, so the
                // redisplay does not request a comparison again.
                request.Query.Compare = false;
                try
                {
                    var model = service.Create(project, user, request.Query);
                    model.Error = ReleaseReviewLocalization.Error(exception);
                    return View(ViewPath, model);
                }
                catch (Exception innerException) when (IsExpected(innerException))
                {
                    logger.LogWarning(innerException, "Release comparison sources could not be reloaded.");
                    // If rebuilding also fails, the view gets only the posted query and the second
                    // error, with no contexts.
                    return View(ViewPath, new ReleaseReviewViewModel
                    { Query = request.Query, Error = ReleaseReviewLocalization.Error(innerException) });
                }
            }
        }

        [HttpPost("reviews/decide")]
        [ValidateAntiForgeryToken]
        public IActionResult Decide(ReleaseReviewDecisionRequest request)
        {
            // Recording a decision requires settings edit rights.
            var (project, user, error) = Context(true);
            if (error != null)
                return error;
            if (!ModelState.IsValid)
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                service.Decide(project, user, request);
                ToastNotification.Erfolg(ReleaseReviewLocalization.Get("DecisionSaved"));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release acceptance request rejected.");
                ToastNotification.Error(ReleaseReviewLocalization.Error(exception));
            }
            // Runs after success and after an expected failure alike; the toast carries the
            // outcome. Via Snapshot with tab=overview, the user ends on a freshly captured
            // overview report.
            return RedirectToAction(nameof(Snapshot), new { id = request.SnapshotId, tab = "overview" });
        }

        (SybeNix.Runtime.Code.BusinessLogic.Projects.Project? Project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? User, IActionResult? Error) Context(bool manage)
        {
            // The returned tuple is checked by callers through Error first. Project and User are
            // both non-null only when Error is null, which is what the later `!` operators rely
            // on.
            var project = this.GetCurrentProject();
            if (project == null)
                return (null, null, ProjectNotFound());
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            // A deactivated user is treated the same as a missing one.
            if (user == null || !user.IsActive)
                return (project, null, UserNotFound());
            // A user who lacks settings edit rights gets a forbidden result only when the action
            // asks for manage rights.
            if (manage && !new ProjectUserActionsController(project, user).CanEditProjectSettings())
                return (project, user, HttpForbiddenResult());
            return (project, user, null);
        }

        /// <summary>
        /// These exception types count as rejections the user can cause, answered with 400/404 or a
        /// re-rendered view; any other type leaves the action unhandled (OverviewPdf alone catches
        /// the rest). ArgumentException is not listed and is caught separately where an action
        /// expects it.
        /// </summary>
        static bool IsExpected(Exception exception) => exception is ProjectReleaseEvidenceException
            or ProjectReleaseComparisonException
            or ReleaseReviewConflictException
            or UnauthorizedAccessException
            or System.Text.Json.JsonException
            or Newtonsoft.Json.JsonException
            or InvalidDataException;

        /// <summary>
        /// Opens the project-owned editor for one captured copy's advisory TMS/defect
        /// evidence assessment, including the dated policy controlling both classes' currency.
        /// </summary>
        [HttpGet("reports/{reportId:guid}/evidence")]
        public async Task<IActionResult> Evidence(Guid reportId)
        {
            // Shared demo visitors are refused before any project lookup.
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(true);
            if (error != null) return error;
            try
            {
                var overview = service.ReadOverview(project, user, reportId, WebOverviewIdentity);
                // Only a report captured from a live selection (no SnapshotId) that has an
                // evidence assessment can be edited; otherwise 400 with no message.
                if (overview.SnapshotId.HasValue || overview.Report?.EvidenceAssessment == null)
                    return BadRequest();
                // An unset policy age shows as 30 days for tests and 7 days for defects.
                var policy = new ProjectReleaseEvidenceService(project, user).GetPolicy();
                return View(EvidenceView, new ReleaseEvidenceViewModel
                {
                    ReportId = reportId,
                    Overview = overview,
                    Revision = policy.Revision,
                    TestMaximumAgeDays = policy.TestMaximumAgeDays ?? 30,
                    DefectMaximumAgeDays = policy.DefectMaximumAgeDays ?? 7
                });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release evidence editor unavailable.");
                return BadRequest(ReleaseEvidenceLocalization.Error(exception));
            }
        }

        /// <summary>
        /// Persists the evidence policy or one defect observation, then recaptures the current
        /// project-owned overview.
        /// </summary>
        [HttpPost("reports/evidence/save")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(64 * 1024)]
        public async Task<IActionResult> SaveEvidence(ReleaseEvidenceViewModel form, string operation)
        {
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(true);
            if (error != null) return error;
            // Lets the error path tell apart a failed write from a write that succeeded followed
            // by a failed recapture; the two get different messages.
            var persisted = false;
            try
            {
                // The overview is reloaded from storage instead of trusting the posted copy, and
                // gets the same snapshot and assessment guard as Evidence.
                form.Overview = service.ReadOverview(project, user, form.ReportId, WebOverviewIdentity);
                if (form.Overview.SnapshotId.HasValue || form.Overview.Report?.EvidenceAssessment == null)
                    return BadRequest();
                // Checked after the overview is loaded, so a redisplayed form still has its report
                // data.
                if (!ModelState.IsValid)
                    throw new ProjectReleaseEvidenceException("InvalidObservation");
                var evidenceService = new ProjectReleaseEvidenceService(project, user);
                if (operation == "policy")
                {
                    evidenceService.SavePolicy(form.Revision, form.TestMaximumAgeDays, form.DefectMaximumAgeDays);
                }
                else if (operation == "observation")
                {
                    // Both the reference id and the source fingerprint must match a defect in the
                    // current assessment. A defect whose fingerprint differs from the one the form
                    // was opened with is rejected as ReferenceChanged.
                    if (!form.Overview.Report.EvidenceAssessment.Defects.Any(d =>
                        d.ReferenceId == form.ReferenceId && d.SourceFingerprint == form.SourceFingerprint))
                        throw new ProjectReleaseEvidenceException("ReferenceChanged");
                    // SpecifyKind relabels ObservedUtc as UTC without shifting its clock value;
                    // form.Revision is passed to both operations.
                    evidenceService.Observe(form.Revision, new ProjectReleaseDefectUpdate(form.ReferenceId,
                        form.SourceFingerprint, form.State, form.Criticality,
                        DateTime.SpecifyKind(form.ObservedUtc, DateTimeKind.Utc), form.Comment));
                }
                else
                {
                    // Any operation value other than policy or observation is rejected the same
                    // way as an invalid model.
                    throw new ProjectReleaseEvidenceException("InvalidObservation");
                }
                persisted = true;
                // Recapture uses the report's own selection query and yields a new report id,
                // which the redirect then opens.
                var refreshed = this.service.CaptureOverview(project, user, form.Overview.Selection.Query, WebOverviewIdentity);
                ToastNotification.Erfolg(ReleaseEvidenceLocalization.Get("Saved"));
                return RedirectToAction(nameof(Evidence), new { reportId = refreshed.ReportId });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release evidence update or recapture failed; persisted: {Persisted}.", persisted);
                // If persisted is true, the data was saved and only the refresh failed, so the
                // user is told that instead of the raw error.
                form.Error = persisted ? ReleaseEvidenceLocalization.Get("SavedRefreshFailed") : ReleaseEvidenceLocalization.Error(exception);
                return View(EvidenceView, form);
            }
        }

        /// <summary>
        /// Shows the attachment selection for one review evidence package; the POST downloads
        /// the package with the selected attachments as a ZIP archive.
        /// </summary>
        [HttpGet("reviews/{id:guid}/evidence-package")]
        public async Task<IActionResult> EvidencePackage(Guid id)
        {
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(false);
            // With no error, the form is shown with nothing preselected and status 200.
            return error ?? EvidencePackageSelection(project, user, id, Array.Empty<int>());
        }

        [HttpPost("reviews/{id:guid}/evidence-package")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(8 * 1024)]
        public async Task<IActionResult> ExportEvidencePackage(
            Guid id, [FromForm] int[] attachmentIds, CancellationToken cancellationToken)
        {
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(false);
            if (error != null) return error;
            // A missing form field binds as null; it is treated as an empty selection, which
            // passes the checks below.
            var selected = attachmentIds ?? Array.Empty<int>();
            // Rejects non-positive ids and repeats. For example, [3, 3] has one distinct value
            // against a length of 2, which gives InvalidSelection with 400.
            if (!ModelState.IsValid || selected.Any(attachmentId => attachmentId <= 0) ||
                selected.Distinct().Count() != selected.Length)
            {
                return EvidencePackageSelection(project, user, id, selected, "InvalidSelection", StatusCodes.Status400BadRequest);
            }
            if (selected.Length > MaximumSelectedEvidenceAttachments)
                return EvidencePackageSelection(project, user, id, selected, "TooManyAttachments", StatusCodes.Status400BadRequest);
            try
            {
                // The request's cancellation token is passed through so an aborted download can
                // stop the export.
                var bytes = evidencePackages.Export(project, user, id, selected,
                    MaximumEvidencePackageBytes, cancellationToken);
                return File(bytes, "application/zip", "release-evidence-package.zip");
            }
            catch (ReleaseReviewConflictException exception) when (exception.Code is
                "EvidenceAttachmentUnavailable" or "EvidencePackageTooLarge" or "SourcesChanged")
            {
                logger.LogWarning(exception, "Release evidence package selection rejected.");
                return EvidencePackageSelection(project, user, id, selected,
                    exception.Code switch
                    {
                        "EvidencePackageTooLarge" => "TooLarge",
                        "SourcesChanged" => "ReviewChanged",
                        _ => "AttachmentUnavailable"
                    },
                    exception.Code switch
                    {
                        "EvidencePackageTooLarge" => StatusCodes.Status413PayloadTooLarge,
                        "SourcesChanged" => StatusCodes.Status409Conflict,
                        _ => StatusCodes.Status409Conflict
                    });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release evidence package export rejected.");
                return NotFound(ReleaseEvidencePackageUi.Get("Unavailable"));
            }
        }

        IActionResult EvidencePackageSelection(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, Guid id,
            int[] selected, string message = null, int status = StatusCodes.Status200OK)
        {
            try
            {
                // Lists the copy and its attachments again on each call; the selected ids go back
                // to the view so the form keeps the user's choices.
                var (snapshot, attachments) = evidencePackages.List(project, user, id);
                var options = attachments.Select(item => new ReleaseEvidencePackageAttachmentOption(
                    item.Id, item.Name, item.ResultItemId)).ToArray();
                // The status is set before rendering, so rejected exports show the form with 400,
                // 409 or 413 instead of 200.
                Response.StatusCode = status;
                return View(EvidencePackageView, new ReleaseEvidencePackageViewModel(id,
                    snapshot.Name, snapshot.CapturedUtc, options, selected,
                    message == null ? null : ReleaseEvidencePackageUi.Get(message)));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release evidence package options unavailable.");
                return NotFound(ReleaseEvidencePackageUi.Get("Unavailable"));
            }
        }

        /// <summary>
        /// Shows the acceptance invitations for one immutable review copy.
        /// </summary>
        [HttpGet("reviews/{id:guid}/invitations")]
        public IActionResult Invitations(Guid id)
        {
            // Viewing invitations requires settings edit rights.
            var (project, user, error) = Context(true);
            if (error != null) return error;
            try
            {
                // The `!` operators rely on Context having returned no error.
                return View(InvitationsView, InvitationModel(project!, user!, id));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Acceptance invitation management rejected.");
                return NotFound(AcceptanceInvitationLocalization.Get("Unavailable"));
            }
        }

        [HttpPost("reviews/invitations/create")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(8 * 1024)]
        public async Task<IActionResult> CreateInvitation(SybeNix.WebMvcApplication.ViewModels.AcceptanceInvitationCreateRequest request)
        {
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(true);
            if (error != null) return error;
            try
            {
                // Built before validation so invalid input can be redisplayed with the draft and
                // the current invitation list.
                var model = InvitationModel(project!, user!, request.SnapshotId);
                // Rejects the request if the model is invalid, the projection was not confirmed,
                // RequestId is empty, or the request is not over secure transport as
                // AcceptanceInvitationSession.IsSecureTransport judges it.
                if (!ModelState.IsValid || !request.ConfirmProjection || request.RequestId == Guid.Empty ||
                        !SybeNix.WebMvcApplication.Code.Services.AcceptanceInvitationSession.IsSecureTransport(Request))
                {
                    model.Draft = request;
                    model.Error = AcceptanceInvitationLocalization.Get("Invalid");
                    return View(InvitationsView, model);
                }
                // Expiry is the current UTC time plus request.Days. RequestId goes to the store
                // together with the recipient data.
                var result = new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceInvitationStore().Create(
                    project!, user!, request.SnapshotId, request.RecipientName, request.RecipientEmail,
                    DateTime.UtcNow.AddDays(request.Days), request.RequestId);
                // Reloaded after creation so the new invitation shows in the list.
                model = InvitationModel(project!, user!, request.SnapshotId);
                // Fragment-only delivery: MVC/query re-binding, server logs and Referer headers never
                // receive the secret.
                model.CreatedLink = Url.Action("Index", "AcceptanceInvitation", new
                    { area = "", projectId = project!.UniqueID, invitationId = result.Invitation.Id }) +
                    "#" + Uri.EscapeDataString(result.Secret);
                // The response that carries the link with its secret is marked not to be stored
                // and to send no Referer.
                Response.Headers.CacheControl = "no-store";
                Response.Headers["Referrer-Policy"] = "no-referrer";
                return View(InvitationsView, model);
            }
            catch (Exception exception) when (IsExpected(exception) || exception is ArgumentException)
            {
                logger.LogWarning(exception, "Acceptance invitation creation rejected.");
                return BadRequest(AcceptanceInvitationLocalization.Get("Invalid"));
            }
        }

        [HttpPost("reviews/invitations/{id:guid}/revoke")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RevokeInvitation(Guid id, Guid snapshotId)
        {
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            var (project, user, error) = Context(true);
            if (error != null) return error;
            try
            {
                // Revocation uses only the invitation id. The posted snapshotId is used only to
                // choose the page to return to.
                new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceInvitationStore().Revoke(project!, user!, id);
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Acceptance invitation revocation rejected.");
                return BadRequest(AcceptanceInvitationLocalization.Get("Unavailable"));
            }
            return RedirectToAction(nameof(Invitations), new { id = snapshotId });
        }

        static SybeNix.WebMvcApplication.ViewModels.AcceptanceInvitationViewModel InvitationModel(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, Guid id)
        {
            // A fresh store per call supplies both the projection preview and the existing
            // invitations for the copy.
            var store = new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceInvitationStore();
            return new SybeNix.WebMvcApplication.ViewModels.AcceptanceInvitationViewModel { SnapshotId = id,
                ProjectId = project.UniqueID, Projection = store.Preview(project, user, id), Invitations = store.List(project, user, id) };
        }

        [HttpPost("reviews/{id:guid}/jira-link")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> LinkInJira(Guid id, [FromForm] string issueKey,
            [FromForm] bool confirmed)
        {
            // Checked before the project lookup; a blocked caller gets Forbid from the
            // authentication scheme rather than the project's forbidden page.
            if (await JiraWriteBlocked())
                return Forbid();
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            try
            {
                // Uses the current UTC time and the user's confirmation flag; whether this user
                // may link is left to the service.
                service.AddJiraLink(project, user, id, issueKey, DateTime.UtcNow, confirmed);
                ToastNotification.Erfolg(ReleaseReviewLocalization.Get("JiraLinkSaved"));
            }
            catch (ArgumentException exception)
            {
                logger.LogWarning(exception, "Invalid release JIRA link request.");
                ToastNotification.Error(ReleaseReviewLocalization.Get("InvalidSelection"));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release JIRA link rejected.");
                ToastNotification.Error(ReleaseReviewLocalization.Error(exception));
            }
            // Runs on success and on failure alike, returning to the copy's jira tab.
            return RedirectToAction(nameof(Snapshot), new { id, tab = "jira" });
        }

        /// <summary>
        /// Blocked when the demo AI budget is enabled or the caller is a shared demo visitor.
        /// GetRequiredService throws if DemoAiBudgetOptions is not registered.
        /// </summary>
        async Task<bool> JiraWriteBlocked() =>
            HttpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled ||
                await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);

        IActionResult WorkspaceEntry(ReleaseReviewQuery query, string tab)
        {
            if (!ModelState.IsValid) return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            // An empty TargetId leads to the workspace root; otherwise to that release, formatted
            // with D as hyphenated hex.
            var path = query.TargetId == Guid.Empty ? "~/project/releases" : $"~/project/releases/{query.TargetId:D}";
            return LegacyGet(path, tab);
        }

        LocalRedirectResult LegacyGet(string path, string tab = null)
        {
            // Keeps the incoming query string. When a tab is given, every existing tab key is
            // dropped, whatever its case, and the new one appended, so ?Tab=x&baseId=b becomes
            // ?baseId=b&tab=compare.
            var query = Request.QueryString;
            if (tab != null)
                query = QueryString.Create(Request.Query.Where(pair => !pair.Key.Equals("tab", StringComparison.OrdinalIgnoreCase)))
                    .Add("tab", tab);
            // Url.Content resolves ~ against the app's path base, and LocalRedirect refuses
            // targets that are not local.
            return LocalRedirect(Url.Content(path) + query);
        }

        /// <summary>
        /// Snapshot links on this route open the review copy with the compare tab.
        /// </summary>
        [HttpGet("snapshots/{id:guid}")]
        public IActionResult LegacySnapshot(Guid id) => LegacyGet($"~/project/releases/reviews/{id:D}", "compare");

        /// <summary>
        /// Same copy path, opened on the overview tab.
        /// </summary>
        [HttpGet("snapshots/{id:guid}/overview")]
        public IActionResult LegacySnapshotOverview(Guid id) => LegacyGet($"~/project/releases/reviews/{id:D}", "overview");

        /// <summary>
        /// Report links pass through without a tab override, so any incoming tab is kept as is.
        /// </summary>
        [HttpGet("overview/reports/{reportId:guid}")]
        public IActionResult LegacyReport(Guid reportId) => LegacyGet($"~/project/releases/reports/{reportId:D}");

        [HttpGet("overview/reports/{reportId:guid}/pdf")]
        public IActionResult LegacyPdf(Guid reportId) => LegacyGet($"~/project/releases/reports/{reportId:D}/pdf");

        [HttpGet("overview/reports/{reportId:guid}/evidence")]
        public IActionResult LegacyEvidence(Guid reportId) => LegacyGet($"~/project/releases/reports/{reportId:D}/evidence");

        [HttpGet("snapshots/{id:guid}/invitations")]
        public IActionResult LegacyInvitations(Guid id) => LegacyGet($"~/project/releases/reviews/{id:D}/invitations");

        /// <summary>
        /// LocalRedirectPreserveMethod answers 307, so the browser repeats the POST with its body,
        /// including the antiforgery token, at the new path.
        /// </summary>
        LocalRedirectResult LegacyPost(string path)
            => LocalRedirectPreserveMethod(Url.Content(path) + Request.QueryString);

        /// <summary>
        /// The antiforgery token is validated here as well as at the target, because the redirected
        /// POST carries the same form.
        /// </summary>
        [HttpPost("snapshots")]
        [ValidateAntiForgeryToken]
        public IActionResult LegacySave() => LegacyPost("~/project/releases/reviews/save");

        [HttpPost("decisions")]
        [ValidateAntiForgeryToken]
        public IActionResult LegacyDecide() => LegacyPost("~/project/releases/reviews/decide");

        [HttpPost("overview/capture")]
        [ValidateAntiForgeryToken]
        public IActionResult LegacyCapture() => LegacyPost("~/project/releases/reports/capture");

        /// <summary>
        /// The size limit matches SaveEvidence, so bodies the target would refuse are refused
        /// before the redirect.
        /// </summary>
        [HttpPost("overview/evidence")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(64 * 1024)]
        public IActionResult LegacySaveEvidence() => LegacyPost("~/project/releases/reports/evidence/save");

        /// <summary>
        /// Same 8 KB limit as CreateInvitation.
        /// </summary>
        [HttpPost("invitations")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(8 * 1024)]
        public IActionResult LegacyCreateInvitation() => LegacyPost("~/project/releases/reviews/invitations/create");

        [HttpPost("invitations/{id:guid}/revoke")]
        [ValidateAntiForgeryToken]
        public IActionResult LegacyRevokeInvitation(Guid id)
            => LegacyPost($"~/project/releases/reviews/invitations/{id:D}/revoke");

        /// <summary>
        /// Redirects into the workspace with tab=overview, like Index does for compare.
        /// </summary>
        [HttpGet("overview")]
        public IActionResult Overview([FromQuery] ReleaseReviewQuery query)
            => WorkspaceEntry(query, "overview");

        [HttpPost("reports/capture")]
        [ValidateAntiForgeryToken]
        public IActionResult CaptureOverview(ReleaseReviewQuery query)
        {
            // Capturing a report needs no settings rights.
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            if (!ModelState.IsValid)
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                // Each capture produces a report id; the redirect opens it through OverviewReport.
                var report = service.CaptureOverview(project, user, query, WebOverviewIdentity);
                return RedirectToAction(nameof(OverviewReport), new { reportId = report.ReportId });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release overview capture rejected.");
                ToastNotification.Error(ReleaseReviewLocalization.Error(exception));
                // Returns to the selection with only target and base ids; Overview then redirects
                // again into the workspace.
                return RedirectToAction(nameof(Overview), new { targetId = query.TargetId, baseId = query.BaseId });
            }
        }

        [HttpGet("reports/{reportId:guid}")]
        public IActionResult OverviewReport(Guid reportId)
        {
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            try
            {
                // WorkspaceReport decides between the workspace Detail view and the standalone
                // overview view.
                return WorkspaceReport(project, user,
                    service.ReadOverview(project, user, reportId, WebOverviewIdentity));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release overview read rejected.");
                return View(OverviewPath, new ReleaseOverviewViewModel
                { Error = ReleaseOverviewLocalization.Get("Unavailable") });
            }
        }

        [HttpGet("reports/{reportId:guid}/pdf")]
        public async Task<IActionResult> OverviewPdf(Guid reportId)
        {
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            try
            {
                var model = service.ReadOverview(project, user, reportId, WebOverviewIdentity);
                // Validates the report before any rendering is done.
                ReleaseOverviewPdf.Validate(model);
                // Renders the PDF view to HTML through the injected render service.
                var html = await viewRenderService.RenderPartialView(this, "~/Areas/Project/Views/ReleaseReview/OverviewPdf.cshtml", model);
                // The report is read again after rendering and again after PDF creation. If
                // DecisionChanged differs from the first read at either point, the export is
                // refused with 400, so the PDF never reflects a decision state that changed while
                // it was built.
                var changed = service.ReadOverview(project, user, reportId, WebOverviewIdentity);
                if (changed.DecisionChanged != model.DecisionChanged)
                    return BadRequest(ReleaseOverviewLocalization.Get("ExportUnavailable"));
                var bytes = ReleaseOverviewPdf.CreateContent(html, logger);
                changed = service.ReadOverview(project, user, reportId, WebOverviewIdentity);
                if (changed.DecisionChanged != model.DecisionChanged)
                    return BadRequest(ReleaseOverviewLocalization.Get("ExportUnavailable"));
                return File(bytes, "application/pdf", "release-overview.pdf");
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release overview export rejected.");
                return BadRequest(ReleaseOverviewLocalization.Get("ExportUnavailable"));
            }
            catch (Exception exception)
            {
                // Any failure outside IsExpected, such as in PDF conversion, is logged as an error
                // and answered with 500.
                logger.LogError(exception, "Release overview PDF generation failed.");
                return StatusCode(500, ReleaseOverviewLocalization.Get("ExportUnavailable"));
            }
        }

        [HttpGet("reviews/{id:guid}/overview")]
        public IActionResult SnapshotOverview(Guid id)
        {
            var (project, user, error) = Context(false);
            if (error != null)
                return error;
            try
            {
                // The overview is captured with only this copy as target, then opened through its
                // report id.
                var report = service.CaptureOverview(project, user,
                    new ReleaseReviewQuery { TargetSnapshotId = id }, WebOverviewIdentity);
                return RedirectToAction(nameof(OverviewReport), new { reportId = report.ReportId });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release snapshot overview rejected.");
                return NotFound(ReleaseOverviewLocalization.Get("Unavailable"));
            }
        }

        [HttpGet("")]
        public IActionResult Workspace([FromQuery] ReleaseReviewQuery query, string tab)
        {
            var (project, user, error) = Context(false);
            if (error != null) return error;
            if (!ModelState.IsValid) return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                // The flag is saved and restored around OverviewSelection, so the caller's compare
                // intent survives whatever that call does to the query.
                var compareIntent = query.Compare;
                var overview = service.OverviewSelection(project, user, query);
                query.Compare = compareIntent;
                // Selecting a target goes straight to Detail, with no snapshot preselected.
                if (query.TargetId != Guid.Empty)
                    return Detail(query.TargetId, query, tab, null);
                // Without a target, the list is built from the overview's selection, with compare
                // mode on only for tab=compare.
                return View(WorkspaceViews + "Index.cshtml", service.ListWorkspace(project, user, overview.Selection, tab == "compare"));
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release workspace unavailable.");
                return BadRequest(ReleaseReviewLocalization.Error(exception));
            }
        }

        /// <summary>
        /// Server-rendered form for release creation.
        /// </summary>
        [HttpGet("new")]
        public IActionResult NewRelease()
        {
            // The creation form needs settings edit rights.
            var (project, user, error) = Context(true);
            if (error != null) return error;
            try { return View(WorkspaceViews + "Create.cshtml", service.CreateWorkspaceForm(project, user)); }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release creation form unavailable.");
                return BadRequest(ReleaseReviewLocalization.Error(exception));
            }
        }

        [HttpGet("{releaseId:guid}")]
        public IActionResult Detail(
            Guid releaseId, [FromQuery] ReleaseReviewQuery query, string tab, Guid? snapshot = null)
        {
            var (project, user, error) = Context(false);
            if (error != null) return error;
            // A TargetId in the query must be empty or equal to the route id; a mismatch is 400.
            if (!ModelState.IsValid || (query.TargetId != Guid.Empty && query.TargetId != releaseId))
                return BadRequest(ReleaseReviewLocalization.Get("InvalidSelection"));
            try
            {
                query.TargetId = releaseId;
                var review = service.Create(project, user, query);
                // The release must be among the contexts the live review exposes; otherwise 404.
                var context = review.Contexts.FirstOrDefault(item => item.Id == releaseId);
                if (context == null) return NotFound();
                // Fallback means the query selects nothing: no base, target copy, target runs,
                // base runs or compare. In that case the first target copy option is opened
                // automatically.
                var fallback = query.BaseId == Guid.Empty && query.TargetSnapshotId == null &&
                        query.TargetRunIds.Length == 0 && query.BaseRunIds.Length == 0 && !query.Compare;
                // An explicit snapshot argument (from Snapshot) takes precedence over the
                // fallback.
                var selectedSnapshot = snapshot ?? (fallback
                    ? review.TargetSnapshotOptions.FirstOrDefault()
                        ?.Id
                    : null);
                ReleaseOverviewViewModel overview = null;
                if (selectedSnapshot != null)
                {
                    // The live review is replaced by the saved copy, which must target this same
                    // release, or the result is 404.
                    review = service.ViewSnapshot(project, user, selectedSnapshot.Value, query.HistoryBeforeRevision);
                    if (review.ViewedSnapshot.TargetContextId != releaseId)
                        return NotFound();
                    // Page and filter come from the request, not from the saved copy.
                    review.Query.Page = query.Page;
                    review.Query.Filter = query.Filter;
                    // The overview shown for a copy is a fresh capture keyed on that copy alone.
                    overview = service.CaptureOverview(project, user,
                        new ReleaseReviewQuery { TargetSnapshotId = selectedSnapshot }, WebOverviewIdentity);
                }
                else if ((query.TargetRunIds.Length > 0 || query.TargetSnapshotId != null) &&
                    (query.TargetSnapshotId == null || query.BaseId == Guid.Empty))
                    overview = service.CaptureOverview(project, user, query, WebOverviewIdentity);
                return View(WorkspaceViews + "Detail.cshtml", new ReleaseWorkspaceViewModel
                { Review = review, Context = context, Overview = overview,
                    CompareTab = tab == "compare", CurrentUserId = user.ID });
            }
            catch (Exception exception) when (IsExpected(exception))
            {
                logger.LogWarning(exception, "Release detail or sources unavailable.");
                return BadRequest(ReleaseReviewLocalization.Error(exception));
            }
        }

        IActionResult WorkspaceReport(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            ReleaseOverviewViewModel overview)
        {
            var report = overview.Report;
            // A report with a SnapshotId is shown against that copy; otherwise the review is
            // rebuilt from the report's stored selection query.
            var review = overview.SnapshotId.HasValue
                ? service.ViewSnapshot(project, user, overview.SnapshotId.Value)
                : service.Create(project, user, overview.Selection.Query);
            // Historical copies, and reports whose release is no longer among the contexts, use
            // the standalone overview view.
            if (review.IsHistoricalCopy ||
                review.Contexts.All(item => item.Id != report.Context.Id))
                return View(OverviewPath, overview);
            return View(WorkspaceViews + "Detail.cshtml", new ReleaseWorkspaceViewModel
            { Context = report.Context, Review = review, Overview = overview, CurrentUserId = user.ID });
        }
    }
}
