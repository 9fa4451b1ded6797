/*
 * Serves the admin pages for AI configuration under the "admin" route, for callers that pass the
 * "admin" policy. It covers the overview, provider profiles, global access settings and rules,
 * scenario assignments, chat-context memory, evaluation runs and governance. Most actions run
 * inside DoCallExceptionWrapped and hand the work to _aiAdminService, passing User.Identity?.Name
 * as the acting user. GET actions build a model and render an explicit view path. POST actions
 * check the antiforgery token, store the data, set a toast and redirect. Expected service
 * exceptions are logged through AdminControllerExceptionDiagnostics and become a toast warning or
 * a model error; any other exception is left to the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using AdminMvcBaseController = SybeNix.WebMvcApplication.Areas.Admin.Code.Http.AdminMvcBaseController;
using AdminPageNavigation = SybeNix.WebMvcApplication.Areas.Admin.Code.Http.AdminPageNavigation;
using KeepAdminPageOriginAttribute = SybeNix.WebMvcApplication.Areas.Admin.Code.Http.KeepAdminPageOriginAttribute;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
    [KeepAdminPageOrigin]
    [Authorize(Policy = "admin")]
    [Route("admin")]
    [Area("Admin")]
    public sealed partial class AdminController : AdminMvcBaseController
    {
        private const string CompanySignInView = "~/Areas/Admin/Views/Home/CompanySignIn.cshtml";
        /// <summary>
        /// Passed to AdminControllerExceptionDiagnostics.LogHandledAiException in every
        /// handled-exception branch below, together with the controller and action names.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger<AdminController> log;
        private Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHost;
        /// <summary>
        /// Read and written only by the synchronous chat-context actions, which call it directly
        /// instead of through DoCallExceptionWrapped.
        /// </summary>
        private ProjectAiChatMemorySettingsService projectAiChatMemorySettingsService;
        private readonly McpFeatureSettingsService _mcpFeatureSettings;
        private readonly System.Net.Http.IHttpClientFactory _httpClientFactory;
        private readonly SybeNix.WebMvcApplication.Code.Logging.WebLoggingConfigurationManager _webLoggingConfigurationManager;
        /// <summary>
        /// Backs every AI action except the two chat-context ones. Its write methods receive the
        /// current user name, which is null when the identity has no name.
        /// </summary>
        private readonly SybeNix.WebMvcApplication.Code.AI.Administration.AiAdminService _aiAdminService;
        /// <summary>
        /// Used only by Ai, which calls it with a null first argument after the overview model has
        /// been loaded.
        /// </summary>
        private readonly SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthService _aiConfigurationHealthService;
        private readonly SybeNix.WebMvcApplication.Code.AI.Administration.AiKnowledgeGuidelineAdminService _aiKnowledgeGuidelineAdminService;
        private readonly SybeNix.WebMvcApplication.Code.AI.Administration.ProjectGlossaryAdminService _projectGlossaryAdminService;
        private const string EventLogApplicationArchiveEntryName = "eventlog-application.evtx";
        private const string EventLogSystemArchiveEntryName = "eventlog-system.evtx";
        private const string SystemEnvironmentArchiveEntryName = "system-environment.txt";
        private const string CrashDumpArchiveFolderName = "crash-dumps";
        private const string WindowsCrashDumpsFolderName = "SybeNix5CrashDumps";
        private const string ServerLogFilesSupportReceiverEMail = "reported-items@support.example";
        private const string ServerLogFilesUploadPublicFileName = "sybenix-log-files.zip";
        private const string MovePreflightSqlServerKind = "sql-server";
        private const string MovePreflightVistaDbKind = "vistadb";
        private const string MovePreflightUnknownKind = "unknown";
        private const string MovePreflightSqlServerInputKind = "sql-server-connection";
        private const string MovePreflightVistaDbInputKind = "vistadb-file";
        private const string ProjectCreationDefaultsView = "~/Areas/Admin/Views/Home/ProjectCreationDefaults.cshtml";
        private const string SqlProjectKind = "sqlserver";
        private const string VistaDbProjectKind = "vistadb";

        /// <summary>
        /// Binds the Windows Event Log export function from wevtapi.dll. Because SetLastError is
        /// true, a false return can be explained by reading Marshal.GetLastWin32Error right after
        /// the call. The flags are marshalled as a 4-byte integer.
        /// </summary>
        [DllImport("wevtapi.dll", EntryPoint = "EvtExportLog", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EvtExportLog(nint sessionHandle, string path, string query, string targetPath, [MarshalAs(UnmanagedType.I4)] EvtExportLogFlags flags);

        /// <summary>
        /// Renders the AI overview page. SaveGlobalAiAccessRule also calls it directly to show a
        /// rejected new rule, so ViewData and ModelState set earlier in the same request reach this
        /// view.
        /// </summary>
        [HttpGet("ai")]
        public Task<IActionResult> Ai(CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var model = await _aiAdminService.GetOverviewAsync(cancellationToken);
                // The overview model must exist before its Health property can be filled, so these
                // two awaits run one after the other rather than in parallel.
                model.Health = await _aiConfigurationHealthService.InspectAsync(null, cancellationToken);
                return View("~/Areas/Admin/Views/Home/Ai.cshtml", model);
            });
        }

        /// <summary>
        /// Bind Prefix "Settings" maps form fields named like Settings.X onto the model. The
        /// service also receives the global AI settings object from AppSettings.BusinessLogic.
        /// </summary>
        [HttpPost("ai/settings")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> StoreAiSettings([Bind(Prefix = "Settings")] SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiFeatureSettingsEditModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                await _aiAdminService.StoreSettingsAsync(model, global::AppSettings.BusinessLogic.AI, User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg("KI-Einstellungen wurden gespeichert.");
                // LocalRedirect throws if the origin URL is not local. That exception is then
                // handled by the wrapper instead of producing an off-site redirect.
                return LocalRedirect(AdminPageNavigation.Origin(Request));
            });
        }

        /// <summary>
        /// Both query values are optional and passed to the service unchanged. If the service
        /// cannot find the profile, the KeyNotFoundException is logged, its message is shown as a
        /// warning, and the user goes back to the overview.
        /// </summary>
        [HttpGet("ai/profile")]
        public Task<IActionResult> AiProfile(string? profileId, SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderKind? providerKind, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    var model = await _aiAdminService.GetProfileEditModelAsync(profileId, providerKind, cancellationToken);
                    return View("~/Areas/Admin/Views/Home/AiProfile.cshtml", model);
                }
                catch (KeyNotFoundException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(AiProfile));
                    ToastNotification.Warn(exception.Message);
                    return RedirectToAction(nameof(Ai));
                }
            });
        }

        /// <summary>
        /// On invalid input or an ArgumentException from the service, the same view is rendered
        /// again with the posted model, so the entered values stay in the form.
        /// </summary>
        [HttpPost("ai/profile/save")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> SaveAiProfile(SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProfileEditViewModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        await _aiAdminService.SaveProfileAsync(model, User.Identity?.Name, cancellationToken);
                        ToastNotification.Erfolg("KI-Providerprofil wurde gespeichert.");
                        return RedirectToAction(nameof(Ai));
                    }
                    catch (ArgumentException exception)
                    {
                        AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(SaveAiProfile));
                        // The empty key makes this a model-level error, so it appears in the
                        // validation summary rather than next to a field.
                        ModelState.AddModelError(string.Empty, exception.Message);
                    }
                }

                return View("~/Areas/Admin/Views/Home/AiProfile.cshtml", model);
            });
        }

        /// <summary>
        /// Two expected failures are turned into warnings: an unknown profile, and
        /// AiProfileInUseException for a profile still referenced elsewhere. Success and both
        /// handled failures all end on the overview page.
        /// </summary>
        [HttpPost("ai/profile/delete")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> DeleteAiProfile(string profileId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    await _aiAdminService.DeleteProfileAsync(profileId, User.Identity?.Name, cancellationToken);
                    ToastNotification.Erfolg("KI-Providerprofil wurde deaktiviert und entfernt.");
                }
                catch (KeyNotFoundException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(DeleteAiProfile));
                    ToastNotification.Warn(exception.Message);
                }
                catch (SybeNix.WebMvcApplication.Code.AI.Administration.AiProfileInUseException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(DeleteAiProfile));
                    ToastNotification.Warn(exception.Message);
                }

                return RedirectToAction(nameof(Ai));
            });
        }

        /// <summary>
        /// Bind Prefix "AccessSettings" maps form fields named like AccessSettings.X onto the
        /// model. After saving, the user returns to the page reported by
        /// AdminPageNavigation.Origin.
        /// </summary>
        [HttpPost("ai/access/settings")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> StoreGlobalAiAccessSettings([Bind(Prefix = "AccessSettings")] SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAccessScopeEditModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                await _aiAdminService.StoreGlobalAccessSettingsAsync(model, User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg("Globaler KI-Standardzugriff wurde gespeichert.");
                return LocalRedirect(AdminPageNavigation.Origin(Request));
            });
        }

        /// <summary>
        /// Checks Effect explicitly because enum binding also accepts numeric values that are
        /// neither Allow nor Deny. A rejected edit of an existing rule (non-empty RuleId) only gets
        /// a warning and a redirect. A rejected new rule (RuleId Guid.Empty) re-renders the
        /// overview in this same request so the form can be shown filled in again.
        /// </summary>
        [HttpPost("ai/access/rule/save")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> SaveGlobalAiAccessRule(SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAccessRuleEditModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                if (!ModelState.IsValid
                    || (model.Effect != SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Allow
                        && model.Effect != SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Deny))
                {
                    if (model.RuleId != Guid.Empty)
                    {
                        ToastNotification.Warn(SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidAccessRule);
                        return RedirectToAction(nameof(Ai));
                    }

                    // The ModelState entry keyed "LoginName" holds the raw submitted text. It is
                    // preferred over the bound value so the form echoes exactly what was typed; if
                    // the entry is missing, the bound value is kept.
                    model.LoginName = ModelState["LoginName"]?.AttemptedValue ?? model.LoginName;
                    ViewData["InvalidNewAccessRule"] = model;
                    // Calls Ai inside this request instead of redirecting, because a redirect
                    // would lose both the ViewData entry and the ModelState errors. The response
                    // URL stays the POST address.
                    return await Ai(cancellationToken);
                }

                await _aiAdminService.SaveGlobalAccessRuleAsync(model, User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg(SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.AccessRuleSaved);
                // Example: a new rule saved with RuleId Guid.Empty redirects to the Ai action of
                // this controller (null controller name) with the fragment "ai-access-heading", so
                // the browser scrolls to the access section.
                return model.RuleId == Guid.Empty
                    ? RedirectToAction(nameof(Ai), null, null, "ai-access-heading")
                    // Bestehende Detailsansichten kehren unverändert zu ihrem
                    // eigenen Ursprung zurück.
                    : LocalRedirect(AdminPageNavigation.Origin(Request));
            });
        }

        /// <summary>
        /// No exception is caught here, so an unknown ruleId or any other service failure is
        /// handled by the wrapper.
        /// </summary>
        [HttpPost("ai/access/rule/delete")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> DeleteGlobalAiAccessRule(Guid ruleId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                await _aiAdminService.DeleteGlobalAccessRuleAsync(ruleId, User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg("Globale KI-Zugriffsregel wurde gelöscht.");
                return RedirectToAction(nameof(Ai));
            });
        }

        /// <summary>
        /// assignmentId is optional and passed through unchanged. An unknown id is logged and ends
        /// on the overview with the exception message as a warning.
        /// </summary>
        [HttpGet("ai/assignment")]
        public Task<IActionResult> AiAssignment(Guid? assignmentId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    var model = await _aiAdminService.GetAssignmentEditModelAsync(assignmentId, cancellationToken);
                    return View("~/Areas/Admin/Views/Home/AiAssignment.cshtml", model);
                }
                catch (KeyNotFoundException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(AiAssignment));
                    ToastNotification.Warn(exception.Message);
                    return RedirectToAction(nameof(Ai));
                }
            });
        }

        /// <summary>
        /// Mirrors SaveAiProfile: invalid input or an ArgumentException re-renders the form with
        /// the posted values and a model-level error.
        /// </summary>
        [HttpPost("ai/assignment/save")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> SaveAiAssignment(SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentEditViewModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        await _aiAdminService.SaveAssignmentAsync(model, User.Identity?.Name, cancellationToken);
                        ToastNotification.Erfolg("KI-Szenariozuweisung wurde gespeichert.");
                        return RedirectToAction(nameof(Ai));
                    }
                    catch (ArgumentException exception)
                    {
                        AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(SaveAiAssignment));
                        ModelState.AddModelError(string.Empty, exception.Message);
                    }
                }

                // The posted model carries only bound form values, so the profile list the view
                // needs is taken from a fresh edit model built with a null id.
                var freshModel = await _aiAdminService.GetAssignmentEditModelAsync(null, cancellationToken);
                model.Profiles = freshModel.Profiles;
                return View("~/Areas/Admin/Views/Home/AiAssignment.cshtml", model);
            });
        }

        /// <summary>
        /// Like the rule deletion, this lets any service failure reach the wrapper.
        /// </summary>
        [HttpPost("ai/assignment/delete")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> DeleteAiAssignment(Guid assignmentId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                await _aiAdminService.DeleteAssignmentAsync(assignmentId, User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg("KI-Szenariozuweisung wurde gelöscht.");
                return RedirectToAction(nameof(Ai));
            });
        }

        /// <summary>
        /// Reads the stored chat-context configuration and resolves its effective limits through
        /// ProjectAiChatMemoryPolicy.Resolve. The view model is built from both, so the page shows
        /// the configured values and the limits that follow from them.
        /// </summary>
        [HttpGet("ai/chat-context")]
        public IActionResult AiChatMemory()
        {
            var configuration = projectAiChatMemorySettingsService.GetConfiguration();
            var limits = RuntimeWebMain.AI.ProjectChat.ProjectAiChatMemoryPolicy.Resolve(configuration);
            return View("~/Areas/Admin/Views/Home/AiChatMemory.cshtml",
                Areas.Admin.ViewModels.Home.AdminAiChatMemoryEditViewModel.From(configuration, limits));
        }

        [HttpPost("ai/chat-context")]
        [ValidateAntiForgeryToken]
        public IActionResult StoreAiChatMemory(Areas.Admin.ViewModels.Home.AdminAiChatMemoryEditViewModel model)
        {
            // Enum binding accepts out-of-range numbers, so a posted Mode of, for example, 99
            // binds without error and is caught only by this check.
            if (!Enum.IsDefined(model.Mode))
            {
                ModelState.AddModelError(nameof(model.Mode), Localization.ProjectAiChatMemoryLocalization.Invalid);
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // ToConfiguration and StoreConfiguration may throw ArgumentException. In that
                    // case the generic Invalid text is shown instead of the exception message,
                    // unlike the profile and assignment saves.
                    projectAiChatMemorySettingsService.StoreConfiguration(model.ToConfiguration());
                    ToastNotification.Erfolg(Localization.ProjectAiChatMemoryLocalization.Saved);
                    return RedirectToAction(nameof(AiChatMemory));
                }
                catch (ArgumentException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(StoreAiChatMemory));
                    ModelState.AddModelError(string.Empty, Localization.ProjectAiChatMemoryLocalization.Invalid);
                }
            }

            // The rejected input is never passed through the policy, so EffectiveLimits is cleared
            // rather than left with whatever was bound from the form.
            model.EffectiveLimits = null;
            return View("~/Areas/Admin/Views/Home/AiChatMemory.cshtml", model);
        }

        /// <summary>
        /// runId is optional and passed with the current user name to the service, which builds the
        /// page even on this GET request.
        /// </summary>
        [HttpGet("ai/evaluation")]
        public Task<IActionResult> AiEvaluation(Guid? runId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var model = await _aiAdminService.BuildEvaluationAsync(runId, User.Identity?.Name, cancellationToken);
                return View("~/Areas/Admin/Views/Home/AiEvaluation.cshtml", model);
            });
        }

        /// <summary>
        /// Waits for the whole built-in evaluation to finish before redirecting. The new id goes
        /// into the route values as runId, matching the parameter name of AiEvaluation, so the
        /// result page opens on this run.
        /// </summary>
        [HttpPost("ai/evaluation/run")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> RunAiEvaluation(CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var runId = await _aiAdminService.RunBuiltInEvaluationAsync(User.Identity?.Name, cancellationToken);
                ToastNotification.Erfolg(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationRunCompleted"));
                return RedirectToAction(nameof(AiEvaluation), new { runId });
            });
        }

        [HttpPost("ai/evaluation/rating")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> RateAiEvaluation(Areas.Admin.ViewModels.Home.AdminAiEvaluationRatingEditModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    await _aiAdminService.RateEvaluationAsync(model, User.Identity?.Name, cancellationToken);
                    ToastNotification.Erfolg(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationRatingSaved"));
                }
                catch (Exception exception) when (exception is ArgumentException or InvalidOperationException or KeyNotFoundException)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(RateAiEvaluation));
                    ToastNotification.Warn(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationRatingRejected"));
                }

                // The redirect always carries model.RunId, whether the rating succeeded or not, so
                // the user stays on the run they were rating.
                return RedirectToAction(nameof(AiEvaluation), new { runId = model.RunId });
            });
        }

        /// <summary>
        /// Only ArgumentException and InvalidOperationException are handled here. A
        /// KeyNotFoundException from the service passes through to the wrapper. Both outcomes
        /// return to the evaluation page without a runId.
        /// </summary>
        [HttpPost("ai/evaluation/candidates")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> CreateAiEvaluationCandidate(Areas.Admin.ViewModels.Home.AdminAiEvaluationCandidateCreateModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    await _aiAdminService.CreateEvaluationCandidateAsync(model, User.Identity?.Name, cancellationToken);
                    ToastNotification.Erfolg(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationCandidateCreated"));
                }
                catch (Exception exception) when (exception is ArgumentException or InvalidOperationException)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(CreateAiEvaluationCandidate));
                    ToastNotification.Warn(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationCandidateRejected"));
                }

                return RedirectToAction(nameof(AiEvaluation));
            });
        }

        /// <summary>
        /// Handles the same three exception types as RateAiEvaluation, showing a fixed rejection
        /// text, and returns to the evaluation page without a runId.
        /// </summary>
        [HttpPost("ai/evaluation/candidates/review")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> ReviewAiEvaluationCandidate(Areas.Admin.ViewModels.Home.AdminAiEvaluationCandidateReviewModel model, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    await _aiAdminService.ReviewEvaluationCandidateAsync(model, User.Identity?.Name, cancellationToken);
                    ToastNotification.Erfolg(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationCandidateReviewed"));
                }
                catch (Exception exception) when (exception is ArgumentException or InvalidOperationException or KeyNotFoundException)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(ReviewAiEvaluationCandidate));
                    ToastNotification.Warn(Areas.Admin.ViewModelHelpers.Home.AdminAiEvaluationText.Get("AiEvaluationCandidateReviewRejected"));
                }

                return RedirectToAction(nameof(AiEvaluation));
            });
        }

        /// <summary>
        /// policyId is optional and passed through unchanged. An unknown policy is logged and ends
        /// on the AI overview, not on a governance page, with the exception message as a warning.
        /// </summary>
        [HttpGet("ai/governance")]
        public Task<IActionResult> AiGovernance(Guid? policyId, CancellationToken cancellationToken)
        {
            return DoCallExceptionWrapped<IActionResult>(async () =>
            {
                try
                {
                    var model = await _aiAdminService.GetGovernanceEditModelAsync(policyId, cancellationToken);
                    return View("~/Areas/Admin/Views/Home/AiGovernance.cshtml", model);
                }
                catch (KeyNotFoundException exception)
                {
                    AdminControllerExceptionDiagnostics.LogHandledAiException(log, exception, nameof(AdminController), nameof(AiGovernance));
                    ToastNotification.Warn(exception.Message);
                    return RedirectToAction(nameof(Ai));
                }
            });
        }
    }
}
