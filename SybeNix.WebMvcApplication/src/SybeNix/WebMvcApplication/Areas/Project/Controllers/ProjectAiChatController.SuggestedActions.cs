/*
 * Turns a suggested action stored on an earlier chat turn into a response the chat UI can act on.
 * The conversation is loaded from the history store for the current project and user, and the turn
 * and action are picked out of it. Actions that carry a workbench capability go to
 * ResolveWorkbenchActionAsync. For the rest, the turn's saved context references are resolved
 * again against the project, and the reference at the action's context index supplies a navigation
 * URL. Every lookup miss ends in a 404 with a localized message rather than an error.
 */
using System.Globalization;
using System.Text.Json;
using DevExpress.Spreadsheet;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// Project AI chat controller for the chat UI and server-authority side effects.
    /// </summary>
    public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
        /// <summary>
        /// Resolves suggested action.
        /// </summary>
        [HttpPost("suggested-action")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(string))]
        public async Task<IActionResult> ResolveSuggestedAction(
            [FromQuery] Guid chatId,
            [FromQuery] Guid turnId,
            [FromQuery] string actionId,
            CancellationToken cancellationToken)
        {
            (Project project, User user, IActionResult? failure) = GetProjectAndUser();
            // A non-null failure means the project or user could not be established, so that
            // result is returned unchanged.
            if (failure != null)
            {
                return failure;
            }

            // The tuple's failure member is null here because of the check above. When AI chat is
            // not available, the endpoint answers as if the route did not exist.
            if (!await IsAiAvailableAsync((project, user, failure), AiAccessAction.Chat, cancellationToken))
            {
                return NotFound();
            }

            // Conversations are looked up by chat id together with the project unique id and the
            // invariant-culture user id. A chat id belonging to another project or user therefore
            // gives null.
            ProjectAiChatConversation? conversation = await _projectAiChatHistoryStore.GetAsync(
                chatId,
                project.UniqueIDAsString,
                user.ID.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
            // Null propagation turns a missing conversation into a null turn and then a null
            // action, which the next check rejects.
            ProjectAiChatTurn? turn = conversation?.Turns.FirstOrDefault(candidate => candidate.TurnId == turnId);
            // Action ids are matched without regard to case.
            ProjectAiChatSuggestedAction? action = turn?.Evidence.SuggestedActions.FirstOrDefault(
                candidate => string.Equals(candidate.Id, actionId, StringComparison.OrdinalIgnoreCase));

            // Only turns in one of the three listed statuses are usable, and only workbench-action
            // mode actions are resolved. Any other combination is reported as unavailable.
            if (turn == null ||
                turn.Status is not (
                    ProjectAiChatTurnStatus.Complete or
                    ProjectAiChatTurnStatus.Incomplete or
                    ProjectAiChatTurnStatus.Truncated) ||
                action == null ||
                action.Mode != ProjectAiChatSuggestedActionMode.WorkbenchAction)
            {
                return NotFound(new
                {
                    message = ProjectAiChatLocalization.SuggestedActionUnavailable
                });
            }

            // The navigation path below is reached only when no workbench capability can be read
            // from the action.
            if (TryReadWorkbenchCapability(action, out string capabilityId))
            {
                return await ResolveWorkbenchActionAsync(
                    chatId,
                    turnId,
                    capabilityId,
                    turn,
                    project,
                    user,
                    cancellationToken);
            }

            // A snapshot without references has nothing safe to resolve.
            if ((turn.Evidence.Context?.References.Count ?? 0) <= 0 ||
                !TryReadContextIndex(action, out int contextIndex))
            {
                return NotFound(new
                {
                    message = ProjectAiChatLocalization.SuggestedActionUnavailable
                });
            }

            try
            {
                // The stored references are rebuilt into a new envelope with the same version,
                // each tagged "suggested-action". Resolution therefore runs against the project's
                // current state for this user, not the saved snapshot.
                ProjectAiContextResolution contextResolution = _projectAiContextReferenceResolver.Resolve(
                    new ProjectAiContextEnvelope(
                        turn.Evidence.Context.Version,
                        turn.Evidence.Context.References
                            .Select(reference => new ProjectAiContextReference(
                                reference.Entity,
                                reference.Id,
                                "suggested-action"))
                            .ToArray()),
                    project,
                    user,
                    cancellationToken);
                // ElementAtOrDefault yields null for an out-of-range index, and a null snapshot
                // also yields null. For example, context index 3 with two resolved references
                // gives null.
                ProjectAiContextSnapshotReference? reference =
                    contextResolution.Snapshot?.References.ElementAtOrDefault(contextIndex);
                // A URL is returned only when a reference exists at the index and IsSafeProjectUrl
                // accepts its URL.
                if (reference == null || !IsSafeProjectUrl(reference.Url))
                {
                    return NotFound(new
                    {
                        message = ProjectAiChatLocalization.SuggestedNavigationUnavailable
                    });
                }

                return Ok(new
                {
                    url = reference.Url
                });
            }
            catch (ArgumentException exception)
            {
                // An ArgumentException raised during resolution is logged with the controller and
                // action names. It is then answered as unavailable navigation instead of being
                // propagated.
                AiControllerExceptionDiagnostics.LogHandledAiException(
                    _projectAiLogger,
                    exception,
                    nameof(ProjectAiChatController),
                    nameof(ResolveSuggestedAction));
                return NotFound(new
                {
                    message = ProjectAiChatLocalization.SuggestedNavigationUnavailable
                });
            }
        }
    }
}
