/*
 * Two POST endpoints of the project AI chat controller: one turns a free-text question into a
 * structured project-knowledge query plan without gathering evidence, the other prepares a
 * quality-lens creation action from the evidence of an earlier successful chat turn. Both begin
 * with GetProjectAndUser, return its error result unchanged, and check AI or chat availability
 * before doing any work. Planning tries a test-case title shortcut first, falls back to the
 * semantic planner, normalizes the plan and validates its wire form before returning it. The
 * quality-lens path loads the chat scoped to the project and user, derives a plan from the turn's
 * evidence and hands it to the action service, which returns a preview handle rather than creating
 * the lens.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QualityLenses;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QueryViews;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
    [HttpPost("plans")]
    public async Task<IActionResult> PlanWithoutEvidence(
        [FromBody] ProjectQueryViewRequest? request,
        CancellationToken cancellationToken,
        [FromServices] DemoAiBudgetOptions demo,
        [FromServices] TimeProvider clock,
        [FromServices] IProjectKnowledgeSemanticPlanner planner,
        [FromServices] ProjectKnowledgePlanJsonParser parser)
    {
        // Trimming happens before the length check, so surrounding whitespace does not count
        // toward the 500-character limit; a null request or null question becomes null and is
        // rejected.
        string? primaryQuestion = request?.Question?.Trim();
        if (string.IsNullOrWhiteSpace(primaryQuestion) ||
            primaryQuestion.Length > 500)
        {
            return BadRequest(new
            {
                error = ProjectAiChatLocalization.QuestionRequired
            });
        }

        var (project, user, error) =
            GetProjectAndUser();

        if (error != null)
        {
            return error;
        }

        // Inactive users are refused before the AI availability check runs, and that check
        // receives the same tuple GetProjectAndUser just returned.
        if (user is not { IsActive: true } ||
            !await IsAiAvailableAsync(
                (project, user, error),
                AiAccessAction.Chat,
                cancellationToken))
        {
            return StatusCode(403);
        }

        var context = _aiCaller.Resolve(HttpContext);

        // The resolved caller must be a user caller bound to this project (id compared
        // case-insensitively) and to this user's id written in invariant culture; a null context
        // or any mismatch gives 403.
        if (context is not
            {
                CallerKind:
                    SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.User
            } ||
            !string.Equals(
                context.ProjectReference,
                project!.UniqueIDAsString,
                StringComparison.OrdinalIgnoreCase) ||
            context.UserReference !=
                user.ID.ToString(CultureInfo.InvariantCulture))
        {
            return StatusCode(403);
        }

        // A default PricingValidUntilUtc means no expiry is set, so planning is blocked only while
        // demo mode is on and an explicitly set date is now or already past.
        if (demo.Enabled &&
            demo.PricingValidUntilUtc != default &&
            demo.PricingValidUntilUtc <=
            clock.GetUtcNow().UtcDateTime)
        {
            return QueryViewPlanningUnavailable(
                "DemoPricingExpired");
        }

        ProjectKnowledgeQueryPlan? plan =
        TestCaseQueryPlan.FromTitleQuestion(
        primaryQuestion);

        // When the title shortcut yields a plan it is wrapped as Planned and the semantic planner
        // is never called; otherwise the planner gets an empty conversation history.
        ProjectKnowledgeSemanticPlanningResult semantic =
            plan is not null
                ? ProjectKnowledgeSemanticPlanningResult.Planned(plan)
                : await planner.CreatePlanAsync(
                    primaryQuestion,
                    Array.Empty<ProjectAiChatConversationContextTurn>(),
                    context,
                    cancellationToken,
                    true);

        if (semantic.Status ==
            ProjectKnowledgeSemanticPlanningStatus.Unavailable)
        {
            return QueryViewPlanningUnavailable(
                "PlanningUnavailable");
        }

        // A result that is not Unavailable but carries no plan is reported as unmapped, passing on
        // the phrase the planner could not map.
        if (semantic.Plan is null)
        {
            return QueryViewNotMapped(
                semantic.UnmappedPhrase);
        }

        // Normalizes the plan: any step on the test_result entity forces version v2, and each
        // Count step gets "id" prepended when missing, so a Count over ["status"] becomes ["id",
        // "status"] while one already listing "id" is left as is.
        plan = semantic.Plan with
        {
            Version = semantic.Plan.Steps.Any(
                step => step.Entity == "test_result")
                ? "project-knowledge-query/v2"
                : semantic.Plan.Version,
            Steps = semantic.Plan.Steps.Select(step =>
                step.Operation == ProjectKnowledgeOperation.Count &&
                !step.Fields.Contains("id", StringComparer.Ordinal)
                    ? step with
                    {
                        Fields = ["id", .. step.Fields]
                    }
                    : step).ToArray()
        };

        JObject wire =
        TestCaseQueryPlan.ToWire(plan);

        try
        {
            // Parsing serves only as validation; its result is discarded and the wire object built
            // above is what the client receives.
            TestCaseQueryPlan.Parse(wire, parser);

            return Json(new { plan = wire });
        }
        catch (McpInvalidParamsException exception)
        {
            // A plan the parser rejects is logged at information level and answered as unmapped
            // with no phrase.
            _logger.LogInformation(
                exception,
                "The planner did not return a supported test case query.");
            return QueryViewNotMapped(null);
        }
    }

        [HttpPost("quality-lenses")]
    public async Task<IActionResult> CreateQualityLens(
        [FromBody] ProjectQualityLensFromTurnRequest? request,
        CancellationToken cancellationToken)
    {
        // Empty ids are rejected up front with the same localized message used later when the
        // source turn cannot be found.
        if (request is null ||
            request.ChatId == Guid.Empty ||
            request.TurnId == Guid.Empty)
        {
            return BadRequest(new
            {
                error = QualityLensLocalization.SourceAnswerUnavailable
            });
        }

        var (project, user, error) =
            GetProjectAndUser();

        if (error is not null)
        {
            return error;
        }

        bool chatAvailable =
            await CanAccessProjectChatAsync(
                project!,
                user!,
                cancellationToken);

        // Missing chat access and the feature being disabled for the project both produce a bare
        // 404.
        if (!chatAvailable ||
            !_optionsAccessor.IsEffectiveEnabled(project!))
        {
            return NotFound();
        }

        string userReference = user!.ID.ToString(CultureInfo.InvariantCulture);

        // The lookup is scoped by project and user reference, so another user's chat id is handled
        // the same as a missing chat.
        ProjectAiChatConversation? chat =
            await _chatStore.GetAsync(
                request.ChatId,
                project!.UniqueIDAsString,
                userReference,
                cancellationToken);

        ProjectAiChatTurn? sourceTurn =
            chat?.Turns.FirstOrDefault(
                turn => turn.TurnId == request.TurnId);

        // Only a turn in Succeeded status can serve as the source answer.
        if (sourceTurn is null ||
            sourceTurn.Status != ProjectAiChatTurnStatus.Succeeded)
        {
            return NotFound(new
            {
                error = QualityLensLocalization.SourceAnswerUnavailable
            });
        }

        // A null plan means the turn's evidence held no structured query to reuse, which is
        // answered with 422.
        ProjectKnowledgeQueryPlan? plan =
            QualityLensPlanFactory.FromEvidence(
                sourceTurn.Evidence);

        if (plan is null)
        {
            return UnprocessableEntity(new
            {
                error = QualityLensLocalization.StructuredQueryRequired
            });
        }

        try
        {
            // Prepare returns a preview handle with a token and expiry instead of creating the
            // lens; display mode is fixed to Table and the idempotency key is passed through, with
            // IsReplay echoed from the handle.
            AiActionPreviewHandle preview =
                _actions.Prepare(
                    project!,
                    user!,
                    CreateWebActionAuthorization(project!, user!),
                    "project.quality-lens.create",
                    request.IdempotencyKey,
                    new JObject
                    {
                        ["title"] = request.Title,
                        ["visibility"] = request.Visibility.ToString(),
                        ["displayMode"] =
                            QualityLensDisplayMode.Table.ToString(),
                        ["plan"] = JObject.FromObject(plan)
                    });

            return Ok(new
            {
                preview.CapabilityId,
                preview.Token,
                preview.ExpiresAtUtc,
                preview.Preview,
                preview.IsReplay
            });
        }
        catch (AiActionException exception)
        {
            // Action failures are turned into HTTP results by MapActionError.
            return MapActionError(exception);
        }
    }
    }
}
