/*
 * Runs a staged import of standard test cases from another project's baseline into the current
 * project, rendered on a single Standards page. Preview builds a preview from the posted draft and
 * seals the draft, the preview fingerprint, the project, the user and a 30-minute expiry into a
 * data-protected token that the page carries. Decisions, Revise and Commit take that token back
 * instead of trusting posted form fields, and Commit applies the import and redirects to a receipt
 * page. The remaining GET endpoints return JSON for the pickers, and Origin and Compare let an
 * imported case be re-previewed against another baseline.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Standards;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// These filters apply to every action below, and the no-store response cache setting covers
    /// the pages that embed a preview token.
    /// </summary>
    [Authorize(Policy = "project"), Area("Project")]
    [ProjectFeature(ProjectFeature.ReferenceBaselines), Route("project/standards"), ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class StandardsController : ProjectMvcBaseController
    {
        private IAppSettings appSettings;
        private ILogger<StandardsController> logger;
        private TestLibraryProjectImportSourceResolver sourceResolver;

        public StandardsController(IAppSettings appSettings, ILogger<StandardsController> logger, TestLibraryProjectImportSourceResolver sourceResolver)
        {
            this.appSettings = appSettings;
            this.logger = logger;
            this.sourceResolver = sourceResolver;
        }
        /// <summary>
        /// Every render through Page uses this view, whether it shows a blank draft, a preview, an
        /// error or a receipt.
        /// </summary>
        private const string ViewPath = "~/Areas/Project/Views/Standards/Index.cshtml";

        /// <summary>
        /// A new adapter is built on each read of this property. The logger comes from GetService,
        /// which yields null rather than throwing when no logger is registered.
        /// </summary>
        private ProjectStandardsAdapter Adapter => new ProjectStandardsAdapter(sourceResolver, HttpContext.RequestServices.GetService<ILogger<ProjectStandardsAdapter>>());

        /// <summary>
        /// GetRequiredService throws if no data protection provider is registered, so token
        /// creation and reading fail loudly instead of silently.
        /// </summary>
        private IDataProtectionProvider Protection => HttpContext.RequestServices.GetRequiredService<IDataProtectionProvider>();

        [HttpGet("")]
        public async Task<IActionResult> Index(int targetTestUnitId = 0)
        {
            // Context returns (null, null) both when there is no current project and when the user
            // is missing or inactive, so either case gives a 404.
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // A nonzero targetTestUnitId preselects the target unit in the empty draft, and 0
            // leaves it unset.
            return await Page(new StandardsDraft { TargetTestUnitId = targetTestUnitId });
        }

        /// <summary>
        /// The request size limit is 262144 bytes (256 KiB).
        /// </summary>
        [HttpPost("preview"), ValidateAntiForgeryToken, RequestSizeLimit(262144)]
        public async Task<IActionResult> Preview(StandardsDraft draft)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                // Throwing here sends invalid input down the same catch path as adapter failures,
                // so the user keeps the draft and sees a localized error.
                if (!ModelState.IsValid) throw new ProjectStandardImportException("Invalid");
                var preview = Adapter.Preview(project, user, draft.SourceProjectId, draft.Request());
                // The token binds this project and user, expires 30 minutes from now in UTC, and
                // carries the fingerprint that Commit later hands to Apply.
                var token = StandardImportPreviewProtection.Protect(Protection, new StandardImportProtectedPreview(project.UniqueIDAsString, user.ID, DateTime.UtcNow.AddMinutes(30), draft, preview.Fingerprint));
                return await Page(draft, preview: preview, token: token);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standards preview failed; retaining draft.");
                // No token is passed here, so the re-rendered page cannot be committed until a
                // later preview succeeds.
                return await Page(draft, StandardsLocalization.Error(ex));
            }
        }

        [HttpPost("decisions"), ValidateAntiForgeryToken, RequestSizeLimit(262144)]
        public async Task<IActionResult> Decisions(string previewToken, int[] replaceIds)
        {
            // ReadPreview also returns null when there is no valid project or user, so that case
            // answers PreviewExpired rather than 404.
            var env = ReadPreview(previewToken);
            if (env == null) return BadRequest(StandardsLocalization.Get("PreviewExpired"));
            var draft = env.Draft;
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                // The preview is rebuilt from the sealed draft so that replace IDs are checked
                // against what the source currently expands to, not against posted data.
                var expanded = Adapter.Preview(project, user, draft.SourceProjectId, draft.Request()).Items.Select(item => item.SourceTestCaseId).ToHashSet();
                // A null replaceIds counts as empty, and a single ID outside the expanded set
                // rejects the whole request.
                if ((replaceIds ?? Array.Empty<int>()).Any(id => !expanded.Contains(id))) return BadRequest(StandardsLocalization.Get("Invalid"));
                // Replace IDs are merged into the selection without duplicates. For example,
                // selected {1, 2} with replace {2, 5} gives {1, 2, 5}.
                draft.SelectedIds = draft.SelectedIds.Concat(replaceIds ?? Array.Empty<int>()).Distinct().ToArray();
                draft.ReplaceIds = replaceIds ?? Array.Empty<int>();
                // Calling Preview directly runs none of its filters, and the ModelState it checks
                // is the one bound for this request. It issues a fresh token with a new
                // fingerprint.
                return await Preview(draft);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standards decisions failed; retaining draft.");
                return await Page(draft, StandardsLocalization.Error(ex));
            }
        }

        [HttpPost("revise"), ValidateAntiForgeryToken]
        public async Task<IActionResult> Revise(string previewToken)
        {
            var env = ReadPreview(previewToken);
            // Returns the sealed draft to editing with no preview or token.
            return env == null ? BadRequest(StandardsLocalization.Get("PreviewExpired")) : await Page(env.Draft);
        }

        [HttpPost("commit"), ValidateAntiForgeryToken, RequestSizeLimit(262144)]
        public async Task<IActionResult> Commit(string previewToken)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // Shared demo visitors are refused before the token is even read.
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return HttpForbiddenResult();
            var env = ReadPreview(previewToken);
            if (env == null) return BadRequest(StandardsLocalization.Get("PreviewExpired"));
            try
            {
                var request = env.Draft.Request();
                var replay = ProjectStandardImportService.GetReplay(project, user, env.Draft.SourceProjectId, request);
                // Expiry is enforced only when no replay exists for this request. A request that
                // already has a replay can still be completed after the 30 minutes.
                if (replay == null && env.ExpiresUtc < DateTime.UtcNow) throw new ProjectStandardImportException("PreviewExpired");
                // Apply runs only when there is no replay or the replay has no receipt. Posting
                // the same token again then just redirects to the existing receipt.
                if (replay?.Receipt == null) Adapter.Apply(project, user, env.Draft.SourceProjectId, request, env.Fingerprint);
                // The redirect carries the request's operation ID so Receipt can look up the
                // result.
                return RedirectToAction(nameof(Receipt), LibraryPageNavigation.Routes(appSettings, Request.Query, new { operationId = request.OperationId }));
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standards apply failed; retaining draft.");
                // On failure the sealed draft is shown again without a token, so another preview
                // is needed before committing.
                return await Page(env.Draft, StandardsLocalization.Error(ex));
            }
        }

        [HttpGet("receipt/{operationId:guid}")]
        public async Task<IActionResult> Receipt(Guid operationId)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                var receipt = ProjectStandardImportService.GetReceipt(project, user, operationId);
                // The empty draft only fills the page model, and the receipt is the content that
                // is shown.
                return receipt == null ? NotFound() : await Page(new StandardsDraft(), receipt: receipt);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standards receipt unavailable.");
                // Every failure looks the same to the caller: a 404 with the localized Unavailable
                // text.
                return NotFound(StandardsLocalization.Get("Unavailable"));
            }
        }

        private StandardImportProtectedPreview ReadPreview(string token)
        {
            // Empty tokens and tokens longer than 200000 characters are refused before any
            // decryption is tried.
            if (string.IsNullOrEmpty(token) || token.Length > 200000) return null;
            var (project, user) = Context();
            if (project == null || user == null) return null;
            // Read receives the current project's unique ID and user ID. Only cryptographic and
            // JSON errors become null, and any other exception reaches the calling action.
            try { return StandardImportPreviewProtection.Read(Protection, token, project.UniqueIDAsString, user.ID); }
            catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException or System.Text.Json.JsonException)
            {
                logger.LogWarning(ex, "Standards preview token rejected.");
                return null;
            }
        }

        private (Runtime.Code.BusinessLogic.Projects.Project, Runtime.Code.BusinessLogic.UserManagement.User) Context()
        {
            // The page header ViewData is filled whenever a project exists, even if the user check
            // below then fails.
            var project = this.GetCurrentProject();
            if (project != null)
            {
                ViewData["ProjectName"] = project.Name;
                var terminology = ProjectTerminology.Create(project);
                ViewData["LibraryTitle"] = terminology.TestLibrary;
                ViewData["RequirementsTitle"] = terminology.Requirements;
            }
            var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
            // An inactive user is treated the same as an unknown one, and both halves of the tuple
            // come back null together.
            return user == null || !user.IsActive ? (null, null) : (project, user);
        }

        private async Task<IActionResult> Page(StandardsDraft draft, string error = null, Runtime.Code.BusinessLogic.StandardsImport.ProjectStandardImportPreview preview = null, string token = null, Runtime.Code.BusinessLogic.StandardsImport.ProjectStandardImportReceipt receipt = null)
        {
            var model = new StandardsViewModel { Draft = draft, Preview = preview, Token = token, Receipt = receipt, Error = error };
            // The shared-visitor flag is recomputed on every render so the view can reflect it.
            model.SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            return View(ViewPath, model);
        }

        [HttpGet("sources")]
        public IActionResult Sources(string query = null, int skip = 0, Guid? id = null) => Lookup(() =>
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            return id.HasValue ? Json(Adapter.Source(project, user, id.Value)) : Json(Adapter.Sources(project, user, query, skip));
        });

        [HttpGet("baselines")]
        public IActionResult Baselines(Guid sourceProjectId, int skip = 0, Guid? id = null) => Lookup(() =>
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // The baseline lookup is scoped to sourceProjectId both for a single item and for the
            // paged list.
            return id.HasValue ? Json(Adapter.Baseline(project, user, sourceProjectId, id.Value)) : Json(Adapter.Baselines(project, user, sourceProjectId, skip));
        });

        [HttpGet("targets")]
        public IActionResult Targets(string query = null, int skip = 0, int? id = null) => Lookup(() =>
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // A missing target gives a plain 404 from inside the lambda, which Lookup passes
            // through unchanged.
            if (id.HasValue) { var item = Adapter.Target(project, user, id.Value); return item == null ? NotFound() : (IActionResult)Json(item); }
            return Json(Adapter.Targets(project, user, query, skip));
        });

        [HttpGet("items")]
        public IActionResult Items(Guid sourceProjectId, Guid sourceBaselineId, int skip = 0, int take = 30, int? id = null) => Lookup(() =>
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            if (id.HasValue) { var item = Adapter.SourceItem(project, user, sourceProjectId, sourceBaselineId, id.Value); return item == null ? NotFound() : (IActionResult)Json(item); }
            var page = Adapter.SourceItems(project, user, sourceProjectId, sourceBaselineId, skip, take);
            // Only Items and TotalCount are serialized, and take defaults to 30.
            return Json(new { page.Items, page.TotalCount });
        });

        [HttpGet("units")]
        public IActionResult Units(Guid sourceProjectId, Guid sourceBaselineId, int skip = 0, int take = 30, int? id = null) => Lookup(() =>
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            if (id.HasValue) { var item = Adapter.SourceUnit(project, user, sourceProjectId, sourceBaselineId, id.Value); return item == null ? NotFound() : (IActionResult)Json(item); }
            var page = Adapter.SourceUnits(project, user, sourceProjectId, sourceBaselineId, skip, take);
            // Mirrors Items for units, with the same paging defaults and the same response shape.
            return Json(new { page.Items, page.TotalCount });
        });

        private IActionResult Lookup(Func<IActionResult> action)
        {
            // Invalid binding of the lookup parameters is turned into an exception, so it ends in
            // the same JSON 404 as any adapter failure.
            try { if (!ModelState.IsValid) throw new ProjectStandardImportException("Invalid"); return action(); }
            catch (Exception ex) { logger.LogWarning(ex, "Standards lookup unavailable."); return NotFound(new { error = StandardsLocalization.Get("Unavailable") }); }
        }

        [HttpGet("origin/{id:int}")]
        public IActionResult Origin(int id)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                var origin = Adapter.Origin(project, user, id);
                // A case with no recorded origin returns 404 instead of an empty origin page.
                return !origin.HasOrigin ? NotFound() : View("~/Areas/Project/Views/Standards/Origin.cshtml", new StandardOriginViewModel { Origin = origin });
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standard origin unavailable for current actor.");
                return NotFound(StandardsLocalization.Get("Unavailable"));
            }
        }

        [HttpPost("compare"), ValidateAntiForgeryToken]
        public async Task<IActionResult> Compare(int targetCaseId, Guid baselineId)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // Declared outside the try so the catch can tell a failure before the origin was
            // loaded from one after it.
            Runtime.Code.BusinessLogic.StandardsImport.ProjectStandardImportOrigin origin = null;
            try
            {
                // An empty baseline GUID is rejected as Invalid before anything is looked up.
                if (!ModelState.IsValid || baselineId == Guid.Empty) throw new ProjectStandardImportException("Invalid");
                origin = Adapter.Origin(project, user, targetCaseId);
                if (!origin.SourceAvailable || !origin.SourceProjectId.HasValue) throw new ProjectStandardImportException("SourceInvalid");
                // Compares just this one target case, so Single expects exactly one item and
                // throws into the catch otherwise.
                var comparison = Adapter.CompareUpdate(project, user, origin.SourceProjectId.Value, baselineId, new[] { targetCaseId });
                var item = comparison.Items.Single();
                // When the update cannot be applied, the origin page shows the comparison instead
                // of starting a preview.
                if (!item.CanApply) return View("~/Areas/Project/Views/Standards/Origin.cshtml", new StandardOriginViewModel { Origin = origin, Comparison = item, BaselineId = baselineId });
                // The draft maps the source case to the existing target case, so the preview
                // updates that case and keeps its name prefix and suffix.
                var draft = new StandardsDraft
                {
                    SourceProjectId = origin.SourceProjectId.Value,
                    SourceBaselineId = baselineId,
                    TargetTestUnitId = item.TargetTestUnitId,
                    SelectedIds = new[] { item.SourceTestCaseId.Value },
                    ExistingTargets = new() { [item.SourceTestCaseId.Value] = targetCaseId },
                    NamePrefix = item.NamePrefix,
                    NameSuffix = item.NameSuffix
                };
                return await Preview(draft);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Standard comparison failed.");
                // A null origin means the failure came before the origin was loaded, so a 404 is
                // returned. Otherwise the origin page shows the error.
                return origin == null ? NotFound(StandardsLocalization.Get("Unavailable")) : View("~/Areas/Project/Views/Standards/Origin.cshtml", new StandardOriginViewModel { Origin = origin, BaselineId = baselineId, Error = StandardsLocalization.Error(ex) });
            }
        }
    }
}
