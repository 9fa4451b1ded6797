/*
 * Serves a page where a user picks a test run, previews feedback built from its results and
 * exports that feedback as a downloadable file. All three actions funnel into Render, which
 * resolves the current project and user, reads the run's selection through ResultFeedbackService,
 * and then previews or exports depending on the operation string. A successful preview copies its
 * fingerprint into the request's ExpectedFingerprint, and a rejected preview or export clears it.
 * Service rejections during preview or export are shown on the page, while rejections while
 * reading the selection become a bad-request response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using System;
using System.Text.Json;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ResultFeedback;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/result-feedback")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public sealed class ResultFeedbackController : ProjectMvcBaseController
    {
        private const string ViewPath = "~/Areas/Project/Views/ResultFeedback/Index.cshtml";
        /// <summary>
        /// The controller holds its own service instance, and ASP.NET Core creates controllers per
        /// request, so this instance lives no longer than one request.
        /// </summary>
        private readonly ResultFeedbackService _feedback = new();

        public ResultFeedbackController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ResultFeedbackController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// A testRunId of 0 means no run has been chosen yet, and a missing resultItemIds becomes
        /// an empty array so the request never carries null.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index(int testRunId = 0, int[]? resultItemIds = null)
        {
            return Render(new ResultFeedbackRequest
            {
                TestRunId = testRunId,
                ResultItemIds = resultItemIds ?? Array.Empty<int>()
            }, null, initial: true);
        }

        /// <summary>
        /// Both posts require an antiforgery token and cap the request body at 131072 bytes (128
        /// KiB).
        /// </summary>
        [HttpPost("preview")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(131072)]
        public IActionResult Preview(ResultFeedbackRequest request)
        {
            return Render(request, "preview");
        }

        [HttpPost("export")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(131072)]
        public IActionResult Export(ResultFeedbackRequest request, string format)
        {
            // The format is passed as the operation, so a missing format yields null and just
            // re-renders the page, while "preview" would take the preview branch.
            return Render(request, format);
        }

        private IActionResult Render(ResultFeedbackRequest request, string? operation, bool initial = false)
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound(null);

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound(null);

            ViewData["PerformedTestsTitle"] = PerformedTestsTreeViewModelHelper.GetAreaTitle(project);
            // Only the first GET without a run shows the run picker; it returns an empty view
            // model and never calls the service.
            if (initial && request.TestRunId == 0)
            {
                ViewData["RunOperationSelection"] = RunOperationSelection.Options(project, user, false);
                return View(ViewPath, new ResultFeedbackViewModel());
            }

            try
            {
                var selection = _feedback.Read(project, user, request.TestRunId);
                // The default subject is filled only on the initial load, so a subject the user
                // cleared before posting is not refilled; the run title fills the localized
                // format's placeholder.
                if (initial && string.IsNullOrEmpty(request.Subject))
                    request.Subject = string.Format(ResultFeedbackLocalization.Get("DefaultSubject"), selection.TestRunTitle);

                var viewModel = new ResultFeedbackViewModel { Request = request, Selection = selection };
                // Validation runs after the selection is read, so an invalid post still renders
                // the selection alongside the generic error.
                if (!ModelState.IsValid)
                {
                    viewModel.Error = ResultFeedbackLocalization.Get("Error");
                    return View(ViewPath, viewModel);
                }

                try
                {
                    if (operation == "preview")
                    {
                        viewModel.Preview = _feedback.Preview(project, user, request);
                        // The fingerprint goes back into the request so the re-rendered page
                        // carries it with the next post.
                        request.ExpectedFingerprint = viewModel.Preview.Fingerprint;
                    }
                    else if (operation != null)
                    {
                        var export = _feedback.Export(project, user, request, operation, CreateLabels(), null);
                        // The service returns content as base64, which is decoded to raw bytes for
                        // the download with the service's content type and file name.
                        return File(Convert.FromBase64String(export.ContentBase64), export.ContentType, export.FileName);
                    }
                }
                catch (ResultFeedbackException ex)
                {
                    Logger.LogInformation(ex, "Result feedback rejected: {Code}", ex.Code);
                    // The localization key is built from the code, e.g. a code "X" looks up
                    // "Error_X".
                    viewModel.Error = ResultFeedbackLocalization.Get("Error_" + ex.Code);
                    // After a rejection the re-rendered request carries no fingerprint from an
                    // earlier preview.
                    request.ExpectedFingerprint = string.Empty;
                }

                return View(ViewPath, viewModel);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Reached from Read or any other step outside the inner try.
                Logger.LogInformation(ex, "Result feedback access denied for the selected project content.");
                return HttpForbiddenResult();
            }
            catch (ResultFeedbackException ex)
            {
                // Exceptions from Preview and Export are handled inside, so this catch sees only
                // the other steps' rejections, mainly those from Read.
                Logger.LogInformation(ex, "Result feedback request rejected: {Code}", ex.Code);
                return BadRequest(ResultFeedbackLocalization.Get("Error_" + ex.Code));
            }
        }

        /// <summary>
        /// Localized captions for the export, passed positionally, so their order must match the
        /// ResultFeedbackLabels constructor.
        /// </summary>
        private static ResultFeedbackLabels CreateLabels() =>
            new(ResultFeedbackLocalization.Get("Title"), ResultFeedbackLocalization.Get("Recipient"), ResultFeedbackLocalization.Get("Subject"), ResultFeedbackLocalization.Get("Message"), ResultFeedbackLocalization.Get("ExternalReference"), ResultFeedbackLocalization.Get("TestCase"), ResultFeedbackLocalization.Get("Variant"), ResultFeedbackLocalization.Get("Result"), ResultFeedbackLocalization.Get("ResultText"), ResultFeedbackLocalization.Get("FinishedUtc"));
    }
}
