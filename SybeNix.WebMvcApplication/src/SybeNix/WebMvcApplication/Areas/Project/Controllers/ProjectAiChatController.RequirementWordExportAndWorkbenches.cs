/*
 * Serves the project chat's requirement export and AI workbench endpoints, and holds helpers that
 * read suggested chat actions and team query views. A requirement export runs in three steps: the
 * targets endpoint lists documents and chapters the user can resolve, generate builds the artifact
 * and stores it behind a ticket tied to the caller, and download checks that ticket again before
 * sending the file. A workbench launch is prepared twice. First a chat turn's context is turned
 * into a protected ticket, then LaunchWorkbench unprotects it, checks project and user, prepares
 * it again and redirects. Team query view endpoints check shared-visitor status before entering
 * their synchronous response delegates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.Workbenches;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
        /// <summary>
        /// Returns at most 50 export targets whose title or path contains the query, with a
        /// truncated flag the client can use to ask for a narrower search.
        /// </summary>
        [HttpGet("requirements/word-export/targets")]
        [Produces("application/json")]
        public async Task<IActionResult> RequirementWordExportTargets([FromQuery] string query, CancellationToken cancellationToken)
        {
            (var project, var user, var failure) = GetProjectAndUser();
            if (failure != null) return failure;
            // Access failures return a bare 404, the same result as a missing item.
            if (!await CanAccessProjectChatAsync(project!, user!, cancellationToken)) return NotFound();
            var safeQuery = query?.Trim() ?? string.Empty;
            // Trims the query and caps it at 200 characters before matching, so a longer string is
            // matched on its first 200 characters only.
            if (safeQuery.Length > 200) safeQuery = safeQuery[..200];
            // Asks for one target more than it returns, so truncation can be detected without
            // counting them all. If 51 come back, truncated is true and only the first 50 are
            // sent; if 50 or fewer come back, truncated is false.
            var targets = FindRequirementWordExportTargets(project!, user!, safeQuery, 51);
            return Ok(new
            {
                truncated = targets.Count > 50,
                targets = targets.Take(50).Select(target => new
                {
                    kind = target.Kind,
                    id = target.Id,
                    title = target.Title,
                    path = target.Path,
                    chapterCount = target.ChapterCount,
                })
            });
        }

        /// <summary>
        /// Generates the export file but does not return it. The response carries metadata and a
        /// download URL whose ticket is bound to the current actor.
        /// </summary>
        [HttpPost("requirements/word-export/generate")]
        [ValidateAntiForgeryToken]
        [Produces("application/json")]
        public async Task<IActionResult> GenerateRequirementWordExport([FromBody] ProjectAiChatRequirementWordExportRequest request, CancellationToken cancellationToken)
        {
            // Rejects a missing body or a non-positive id before any project or user lookup is
            // done.
            if (request == null || request.Id <= 0) return BadRequest(new { error = ProjectAiChatLocalization.RequirementWordExportInvalidRequest });
            (var project, var user, var failure) = GetProjectAndUser();
            if (failure != null) return failure;
            if (!await CanAccessProjectChatAsync(project!, user!, cancellationToken)) return NotFound();
            try
            {
                var generation = _requirementWordExportService.Generate(
                    project!, user!, request.Kind, request.Id, request.Format);
                // A null artifact means the service declined, and its code selects the HTTP
                // status.
                if (generation.Artifact == null) return MapRequirementWordExportFailure(generation.Code);
                var artifact = generation.Artifact;

                var ticket = _requirementWordExportTicketStore.Issue(
                    CreateWebActionAuthorization(project!, user!).Actor,
                    artifact);
                // The store returned no ticket for this artifact, and the code reports that as 413
                // with a too-large message.
                if (ticket == null)
                {
                    return StatusCode(413, new { error = ProjectAiChatLocalization.RequirementWordExportTooLarge });
                }
                return Ok(new
                {
                    file_name = artifact.FileName,
                    content_length = artifact.Content.Length,
                    content_type = artifact.ContentType,
                    sha256 = artifact.Sha256,
                    expires_at_utc = ticket.ExpiresAtUtc,
                    downloadUrl = Url.Action(nameof(DownloadRequirementWordExport), new { ticket = ticket.Token }),
                });
            }
            catch (Exception error)
            {
                // Catches exceptions from generation, ticket issue and URL building, logs them,
                // and returns a generic 500 message to the client.
                _logger.LogWarning(error, "A permission-checked requirements Word export could not be generated for the project chat.");
                return StatusCode(500, new { error = ProjectAiChatLocalization.RequirementWordExportFailed });
            }
        }

        [HttpGet("requirements/word-export/download/{ticket}")]
        public async Task<IActionResult> DownloadRequirementWordExport(
            [FromRoute] string ticket,
            CancellationToken cancellationToken)
        {
            (var project, var user, var failure) = GetProjectAndUser();
            if (failure != null) return failure;
            if (!await CanAccessProjectChatAsync(project!, user!, cancellationToken)) return NotFound();
            // The same actor value used when the ticket was issued is passed to every store call
            // here, so the ticket is checked against the caller who asked for it.
            var actor = CreateWebActionAuthorization(project!, user!).Actor;
            // Peeks at the ticket's metadata first, without taking the artifact, and accepts only
            // tickets issued for the requirement Word export capability.
            if (!_requirementWordExportTicketStore.TryPeek(ticket, actor, out var metadata)
                || metadata == null
                || !metadata.CapabilityId.Equals("project.requirement.word-export", StringComparison.Ordinal))
            {
                return NotFound();
            }
            // Resolves the target again under the current user. This catches a target that was
            // deleted, made inaccessible, or changed after the export was generated.
            var targetAuthority = _requirementWordExportService.Resolve(
                project!,
                user!,
                metadata.TargetKind,
                metadata.TargetId);
            // A missing target or a different fingerprint means the stored file no longer matches
            // the live requirement. The owned ticket is removed and the request gets 404.
            if (targetAuthority.Target == null
                || !targetAuthority.Target.Fingerprint.Equals(metadata.TargetFingerprint, StringComparison.Ordinal))
            {
                _requirementWordExportTicketStore.RemoveOwned(ticket, actor);
                return NotFound();
            }
            // The artifact is taken from the store only after the metadata and fingerprint checks
            // have passed.
            if (!_requirementWordExportTicketStore.TryConsume(ticket, actor, out var artifact) || artifact == null) return NotFound();

            // Marks the file response no-store and nosniff, so it is not cached and its declared
            // content type is kept.
            Response.Headers.CacheControl = "no-store";
            Response.Headers.XContentTypeOptions = "nosniff";
            return File(artifact.Content, artifact.ContentType, artifact.FileName);
        }

        private IActionResult MapRequirementWordExportFailure(RequirementWordExportCode code)
        {
            // UnsupportedFormat maps to 400 and GenerationFailed maps to 409. Every other code,
            // including ones added later, falls through to 404 with an unavailable message.
            return code switch
            {
                RequirementWordExportCode.UnsupportedFormat => BadRequest(new { error = ProjectAiChatLocalization.RequirementWordExportUnsupportedFormat }),
                RequirementWordExportCode.GenerationFailed => Conflict(new { error = ProjectAiChatLocalization.RequirementWordExportFailed }),
                _ => NotFound(new { error = ProjectAiChatLocalization.RequirementWordExportUnavailable })
            };
        }

        /// <summary>
        /// Returns false straight away when requirements are disabled. Otherwise Any stops at the
        /// first document the user can resolve, and chapters are only resolved if no document
        /// qualifies.
        /// </summary>
        private bool HasRequirementWordExportTarget(Project project, User user)
        {
            return project.Settings.RequirementsEnabled && (project.RequirementsManager.GetAllReqDocuments().Any(document =>
                    _requirementWordExportService.Resolve(project, user, "document", document.ID).Target != null)
                || project.RequirementsManager.GetAllReqChaptersDeepFlat().Any(chapter =>
                    _requirementWordExportService.Resolve(project, user, "chapter", chapter.ID).Target != null));
        }

        private IReadOnlyList<RequirementWordExportTarget> FindRequirementWordExportTargets(
            Project project,
            User user,
            string query,
            int maximum)
        {
            // An empty or whitespace query keeps every document and chapter. Matching uses a
            // case-insensitive comparison in the current culture on title or path, and results are
            // sorted by path.
            var candidates = project.RequirementsManager.GetAllReqDocuments()
                .Select(document => CreateRequirementWordExportCandidate("document", document))
                .Concat(project.RequirementsManager.GetAllReqChaptersDeepFlat()
                    .Select(chapter => CreateRequirementWordExportCandidate("chapter", chapter)))
                .Where(candidate => string.IsNullOrWhiteSpace(query)
                    || candidate.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase)
                    || candidate.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                .OrderBy(candidate => candidate.Path, StringComparer.CurrentCultureIgnoreCase);
            // Select is deferred, so the permission-checked Resolve runs only until maximum
            // targets are found after sorting. Candidates the user cannot resolve are dropped
            // without counting toward the limit.
            return candidates
                .Select(candidate => _requirementWordExportService.Resolve(project, user, candidate.Kind, candidate.Id).Target)
                .Where(target => target != null)
                .Cast<RequirementWordExportTarget>()
                .Take(maximum)
                .ToArray();
        }

        /// <summary>
        /// The item is cast straight to ITitle, so an item that does not implement it throws
        /// InvalidCastException. A null title becomes empty, and a missing or blank visual path
        /// falls back to the title.
        /// </summary>
        private static RequirementWordExportCandidate CreateRequirementWordExportCandidate(string kind, DBObjectBase item)
        {
            var name = ((ITitle)item).TitleIntelligent ?? string.Empty;
            var path = item is IVisualPathProvider visual && !string.IsNullOrWhiteSpace(visual.FullVisualPath)
                ? visual.FullVisualPath
                : name;
            return new RequirementWordExportCandidate(kind, item.ID, name, path);
        }

        /// <summary>
        /// Takes a protected ticket from the query string, usually produced by
        /// ResolveWorkbenchActionAsync. The ticket must name this project (case-insensitive) and
        /// this user's invariant-culture id (exact match); otherwise the result is 404.
        /// </summary>
        [HttpGet("workbenches/launch")]
        public async Task<IActionResult> LaunchWorkbench(
            [FromQuery(Name = "ticket")] string? ticket,
            CancellationToken cancellationToken)
        {
            (var project, var user, var failure) = GetProjectAndUser();
            if (failure != null) return failure;

            var launch = _workbenchTickets.Unprotect(ticket);
            if (launch == null
                || !string.Equals(launch.ProjectReference, project!.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(
                    launch.UserReference,
                    user!.ID.ToString(CultureInfo.InvariantCulture),
                    StringComparison.Ordinal))
            {
                return NotFound();
            }

            // Prepares the launch again from the ticket's capability and context instead of
            // trusting values stored in the ticket.
            var prepared = await _workbenchRouter.PrepareAsync(
                new AiWorkbenchLaunchRequest(launch.CapabilityId, launch.Context),
                project,
                user,
                cancellationToken);
            if (!prepared.CanLaunch) return NotFound();
            // Copies the ticket with the freshly prepared context, scope caption and data zone,
            // then protects it again for the destination link.
            var safeTicket = _workbenchTickets.Protect(launch with
            {
                Context = prepared.Context,
                ScopeCaption = prepared.ScopeCaption,
                DataZone = prepared.DataZone
            });
            var destination = _workbenchLinks.Build(prepared, project, user, safeTicket);
            // An empty destination from the link builder gives 404 instead of a redirect.
            return string.IsNullOrWhiteSpace(destination) ? NotFound() : Redirect(destination);
        }

        private async Task<IActionResult> ResolveWorkbenchActionAsync(
            Guid chatId,
            Guid turnId,
            string capabilityId,
            ProjectAiChatTurn turn,
            Project project,
            User user,
            CancellationToken cancellationToken)
        {
            // Keeps only the entity and id of each reference from the turn's evidence, tags each
            // with the "workbench-launch" purpose, and wraps them in a v1 context envelope. A turn
            // without a context yields a null snapshot.
            var snapshot = turn.Evidence.Context == null
                ? null
                : new ProjectAiContextEnvelope(
                    "project-ai-context/v1",
                    turn.Evidence.Context.References.Select(reference => new ProjectAiContextReference(
                        reference.Entity,
                        reference.Id,
                        "workbench-launch")).ToArray());
            var prepared = await _workbenchRouter.PrepareAsync(
                new AiWorkbenchLaunchRequest(
                    capabilityId,
                    snapshot),
                project,
                user,
                cancellationToken);
            if (!prepared.CanLaunch)
                return NotFound(new { error = ProjectAiChatLocalization.SuggestedNavigationUnavailable });

            // The ticket records project, user, chat and turn, so LaunchWorkbench can reject it
            // when it is opened by another user or in another project.
            var safeTicket = _workbenchTickets.Protect(new AiWorkbenchLaunchTicket(
                capabilityId,
                project.UniqueIDAsString,
                user.ID.ToString(CultureInfo.InvariantCulture),
                prepared.Context,
                prepared.ScopeCaption,
                prepared.DataZone,
                chatId,
                turnId));
            // The returned URL points at LaunchWorkbench, so the redirect to the workbench happens
            // only after that action's checks.
            var destination = Url.Action(nameof(LaunchWorkbench), new { ticket = safeTicket });
            return string.IsNullOrWhiteSpace(destination)
                ? NotFound(new { error = ProjectAiChatLocalization.SuggestedNavigationUnavailable })
                : Ok(new {
                    destinationUrl = destination,
                    workbench = new {
                        capabilityId,
                        status = prepared.Status.ToString(),
                        scopeCaption = prepared.ScopeCaption,
                        dataZone = prepared.DataZone.DeclaredName(),
                        inputContractVersion = prepared.Capability.InputContractVersion
                    }
                });
        }

        /// <summary>
        /// Accepts only actions whose id has the open-workbench prefix, whose arguments hold a
        /// capability id, and whose capability exists in AiWorkbenchCatalog. Callers should rely on
        /// the return value, not on the out value alone.
        /// </summary>
        private static bool TryReadWorkbenchCapability(
            ProjectAiChatSuggestedAction action,
            out string capabilityId)
        {
            capabilityId = string.Empty;
            return action.ActionId.StartsWith("project-chat.open-workbench.", StringComparison.Ordinal)
                && action.Arguments.TryGetValue("workbenchCapabilityId", out capabilityId!)
                && AiWorkbenchCatalog.Get(capabilityId) != null;
        }

        /// <summary>
        /// NumberStyles.None rejects signs, whitespace and separators, so "2" gives index 2 and
        /// true, while "-1", " 2" and "4" give false. If parsing fails, the out value becomes 0, so
        /// callers must check the result.
        /// </summary>
        private static bool TryReadContextIndex(ProjectAiChatSuggestedAction action, out int referenceIndex)
        {
            referenceIndex = -1;
            return action.Arguments.TryGetValue("contextReferenceIndex", out var rawIndex)
                && int.TryParse(rawIndex, NumberStyles.None, CultureInfo.InvariantCulture, out referenceIndex)
                && referenceIndex is >= 0 and < 4;
        }
        /// <summary>
        /// True only for a non-blank string that starts with "/project/", compared without regard
        /// to case.
        /// </summary>
        private static bool IsSafeProjectUrl(string? url)
        {
            return !string.IsNullOrWhiteSpace(url)
                && url.StartsWith("/project/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Generates the ResolveSuggestedAction route once with two fixed Guids and a marker action
        /// id. Each is then replaced with a named token (__chatId__, __turnId__, __actionId__) that
        /// client code can fill in. If no route is generated, the result is an empty string.
        /// </summary>
        private string CreateSuggestedActionUrlTemplate()
        {
            var chatId = new Guid("00000000-0000-0000-0000-000000000001");
            var turnId = new Guid("00000000-0000-0000-0000-000000000002");
            return (Url.Action("ResolveSuggestedAction", new
            {
                chatId,
                turnId,
                actionId = "suggested-action-marker"
            }) ?? string.Empty)
                .Replace(chatId.ToString(), "__chatId__", StringComparison.OrdinalIgnoreCase)
                .Replace(turnId.ToString(), "__turnId__", StringComparison.OrdinalIgnoreCase)
                .Replace("suggested-action-marker", "__actionId__", StringComparison.Ordinal);
        }

        /// <summary>
        /// Each view's manage flag needs both a non-visitor caller and store permission for that
        /// view. Shared visitors therefore see the views but cannot create or manage them.
        /// </summary>
        [HttpGet("/project/query-views/team")]
        public async Task<IActionResult> ListTeamQueryViews()
        {
            // Awaited up front because the response delegate passed to TeamQueryViewResponse is
            // synchronous.
            var canCreate = !await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            return WithQueryViewUser((project, user) => TeamQueryViewResponse(() =>
            {
                var views = ProjectTeamQueryViewStore.List(project, user);
                return Json(new
                {
                    canCreate,
                    views = views.Select(view => TeamQueryViewSummary(
                            view,
                            canCreate && ProjectTeamQueryViewStore.CanManage(project, user, view)))
                        .ToArray()
                });
            }));
        }

        /// <summary>
        /// The visitor check only limits the manage flag in the response; a shared visitor can
        /// still run views that the store finds for them.
        /// </summary>
        [HttpPost("/project/query-views/team/{id:guid}/run")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RunTeamQueryView(
            Guid id,
            [FromServices] ProjectKnowledgePlanJsonParser parser,
            [FromServices] ProjectKnowledgeExecutionService execution,
            CancellationToken cancellationToken)
        {
            var canManage = !await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            return WithQueryViewUser((project, user) => TeamQueryViewResponse(() =>
            {
                // Looks the view up for this project and user, and returns 404 when it is missing
                // or not visible to them.
                var view = ProjectTeamQueryViewStore.Find(project, user, id);
                if (view == null) return NotFound();
                // Runs the view with the injected parser and execution service and passes the
                // request's cancellation token. The response contains the summary, the plan built
                // from the view's current definition, and the result.
                var result = TeamQueryViewService.Run(project, user, view, parser, execution, cancellationToken);
                return Json(new
                {
                    view = TeamQueryViewSummary(view, canManage && ProjectTeamQueryViewStore.CanManage(project, user, view)),
                    plan = TeamQueryViewService.Plan(view.Current),
                    result
                });
            }));
        }
    }
}
