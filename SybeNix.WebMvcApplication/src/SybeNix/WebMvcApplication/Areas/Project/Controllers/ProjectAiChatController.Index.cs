/*
 * Builds the project chat and search workspace page for the signed-in project user. The action
 * first resolves the project and user, then asks the AI access evaluator whether chat is allowed,
 * then asks for the available capabilities. When there are no capabilities it renders an
 * Unavailable page that carries management flags and configuration health. Otherwise it gathers
 * the initial context, owned investigations, question packs, action availability and memory
 * limits. It combines these with many route URLs and URL templates into one view model, which the
 * Index view renders. Project actions are gated by the global switch, the project switch and the
 * user's permitted actions, and the finer action flags all depend on that gate.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using DevExpress.XtraRichEdit.API.Native;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.QualityLenses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.QuestionPacks;
using RuntimeWebMain.AI.Investigations;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using System.Data.Common;
using SybeNix.WebMvcApplication;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Controllers;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Models;
using SybeNix.WebMvcApplication.ViewModels;
using System.Data;
using Microsoft.AspNetCore.Http.HttpResults;
using DevExpress.Office;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Provides the project chat and search workspace.
/// </summary>
public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Shows the project chat and search workspace.
    /// </summary>
    /// <param name="questionPack">Selected question pack.</param>
    /// <param name="contextEntity">Context entity names.</param>
    /// <param name="contextId">Context IDs.</param>
    /// <param name="cancellationToken">Cancels the operation.</param>
    /// <returns>MVC action result.</returns>
    [HttpGet("")]
    public async Task<IActionResult> Index(
        [FromQuery(Name = "questionPack")]
        string? questionPack,
        [FromQuery(Name = "contextEntity")]
        string[]? contextEntity,
        [FromQuery(Name = "contextId")]
        string[]? contextId,
        CancellationToken cancellationToken)
    {
        // Any error result from resolving the project and user is returned unchanged. Only when
        // ErrorResult is null are Project and User dereferenced below with the null-forgiving
        // operator.
        var projectUser = GetProjectAndUser();
        if (projectUser.ErrorResult is not null)
        {
            return projectUser.ErrorResult;
        }

        var project = projectUser.Project!;
        var user = projectUser.User!;
        // A denied chat decision is answered with NotFound, the same response as an unknown route,
        // rather than Forbid.
        var accessDecision = await this.aiAccessEvaluator.EvaluateAccessAsync(project, user, AiAccessAction.Chat, true, cancellationToken);

        if (!accessDecision.IsAllowed)
        {
            return this.NotFound();
        }

        // The shared-visitor flag is computed once. It is reused to withhold admin checks,
        // management flags and the settings link from shared visitors.
        var isSharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
        var capabilities = await this.aiAccessEvaluator.GetAvailableCapabilitiesAsync(HttpContext, project, user, AiAccessAction.Chat, true, cancellationToken);
        // A null capability set switches to the Unavailable view instead of the workspace. Later
        // code dereferences capabilities only after this check.
        if (capabilities is null)
        {
            // The && short-circuits, so a shared visitor never triggers the "admin" policy check
            // and always gets CanManageAi false.
            var hasAdministrativeAccess = !isSharedVisitor &&
                (await this.authorizationService.AuthorizeAsync(this.User, "admin")).Succeeded;

            return this.View("~/Areas/Project/Views/ProjectAiChat/Unavailable.cshtml", new ProjectAiChatUnavailableViewModel
            {
                CanManageAi = hasAdministrativeAccess,
                ConfigurationHealth = await this.aiAccessEvaluator.GetConfigurationHealthAsync(project.UniqueIDAsString, cancellationToken),
                CanManageProjectAccess = !isSharedVisitor && new ProjectUserActionsController(project, user).CanEditUserManagement()
            });
        }

        // ResolveInitialContext returns a snapshot and an error. Both are passed into the view
        // model unchanged, so a context problem is shown on the page rather than aborting the
        // action.
        var initialContext = this.ResolveInitialContext(contextEntity, contextId, project, user, cancellationToken);
        var ownedInvestigations = this.aiInvestigationRunner.ListOwned(project, user, 6);
        var questionPacks = this.aiQuestionPackService.List(user);
        var availability = new ProjectUserActionsController(project, user);
        var globallyEnabled = this.aiOperationOptions.IsGlobalEnabled();
        var projectEnabled = this.aiOperationOptions.IsProjectEnabled(project);
        var hasPermittedProjectAction = this.HasPermittedProjectAction(project, user);
        // The three flags are reduced to a single availability state, and only Available enables
        // project actions. The administrative and settings flags below are ANDed with it. For
        // example, a user who can edit user management still gets AdministrativeActionsAvailable
        // false when the state is DisabledForProject.
        var projectActionAvailability = GetProjectActionAvailability(
            globallyEnabled,
            projectEnabled,
            hasPermittedProjectAction);
        var projectActionsAvailable = projectActionAvailability == ProjectAiChatActionAvailabilityState.Available;
        var administrativeActionsAvailable = projectActionsAvailable && availability.CanEditUserManagement();
        var projectSettingsActionsAvailable = projectActionsAvailable && availability.CanEditProjectSettings();

        // The settings link stays null unless the viewer is not a shared visitor and holds the
        // right that matches the cause. When AI actions are disabled globally, admins are sent to
        // the admin AI page. When they are disabled for the project, project-settings editors are
        // sent to the MCP API key management page. Both links end in the #ai-actions fragment.
        string? projectActionSettingsUrl = null;
        if (!isSharedVisitor &&
            projectActionAvailability == ProjectAiChatActionAvailabilityState.DisabledGlobally &&
            (await this.authorizationService.AuthorizeAsync(this.User, "admin")).Succeeded)
        {
            // Url.Action returns null when no route matches, and the literal path is then used so
            // that the fragment can still be appended.
            projectActionSettingsUrl = (Url.Action("Ai", "Admin", new { area = "Admin" }) ?? "/admin/ai") + "#ai-actions";
        }
        else if (!isSharedVisitor &&
            projectActionAvailability == ProjectAiChatActionAvailabilityState.DisabledForProject &&
            availability.CanEditProjectSettings())
        {
            // When the state is DisabledForProject but the user cannot edit project settings, this
            // branch is skipped and no link is offered.
            projectActionSettingsUrl = (Url.Action(
                "Manage",
                "McpProjectApiKeys",
                new { area = "Project" }) ?? "/project/mcp/api-keys/manage") + "#ai-actions";
        }

        // The quality-lens and requirement Word export flags are computed independently of
        // projectActionAvailability, so they can be true even when project actions are disabled.
        var qualityLensActionsAvailable = this.CanCreatePersonalQualityLens(project, user);
        var requirementWordExportAvailable = this.HasRequirementWordExportTarget(project, user);
        // The effective memory limits take the provider's maximum context token count, or null
        // when ProviderCapabilities is null. Mode, turns and token budget then feed the memory
        // caption and description. The description joins two localized texts with " · ", for
        // example "<turns text> · <token budget text>".
        var memoryLimits = this._memorySettings.GetEffectiveLimits(capabilities.ProviderCapabilities?.MaximumContextTokens);
        // Every recent investigation item receives the same chat, execution and Excel URL
        // templates as the page itself, so the client can fill each one with that item's
        // identifiers. InitialQuestionPackId is kept only when the query value equals a listed
        // pack Id ignoring case. It is passed on in the casing the request used. For example,
        // "RISK" is kept as "RISK" when a pack "risk" exists, and any unknown or missing value
        // becomes null. The first capability-card argument is true only when at least one question
        // pack is listed. CanPublishProjectLenses depends only on the user and is not gated by
        // projectActionsAvailable. Every action URL falls back to string.Empty when no route
        // matches, so the view never receives null for these properties.
        var viewModel = new ProjectAiChatIndexViewModel
        {
            ProjectName = project.Name ?? string.Empty,
            ProviderCaption = CreateProviderCaption(capabilities.ProviderKind, capabilities.DataZone),
            MemoryCaption = ProjectAiChatMemoryLocalization.ModeTitle(memoryLimits.Mode),
            MemoryDescription = string.Join(
                " · ",
                ProjectAiChatMemoryLocalization.TurnsFormat(memoryLimits.MaximumHistoryTurns),
                ProjectAiChatMemoryLocalization.TokenBudgetFormat(memoryLimits.MaximumHistoryTokens)),
            Examples = CreateExamples(),
            History = await this.aiProjectChatConversationStore.ListAsync(
                project.UniqueIDAsString,
                user.ID.ToString(CultureInfo.InvariantCulture),
                cancellationToken),
            RecentInvestigations = ownedInvestigations
                .Select(job => new ProjectAiInvestigationHistoryItem
                {
                    ExecutionId = job.Id,
                    Title = job.Title,
                    Intent = job.Intent.Current,
                    Status = ToString(job.Status),
                    RequestedAt = job.RequestedAt,
                    ReportTitle = job.Report?.Title.Current,
                    ChatUrlTemplate = this.CreateChatUrlTemplate("Chat"),
                    RenameUrlTemplate = this.CreateChatUrlTemplate("Rename"),
                    PinUrlTemplate = this.CreateChatUrlTemplate("Pin"),
                    DeleteUrlTemplate = this.CreateChatUrlTemplate("Delete"),
                    ExcelUrlTemplate = this.CreateExcelUrlTemplate(),
                    StatusUrlTemplate = this.CreateExecutionUrlTemplate("Status"),
                    ResultUrlTemplate = this.CreateExecutionUrlTemplate("Result"),
                    CancelUrlTemplate = this.CreateExecutionUrlTemplate("Cancel")
                })
                .ToArray(),
            QuestionPacks = questionPacks
                .Select(pack => new ProjectAiQuestionPackCardViewModel(
                    pack.Id,
                    pack.Version,
                    pack.Icon,
                    pack.Title.Current,
                    pack.Description.Current,
                    pack.Steps.Count,
                    pack.MaximumRows,
                    pack.ProviderCallCount,
                    pack.HasWriteEffects))
                .ToArray(),
            Capabilities = CreateCapabilityCards(
                questionPacks.Count > 0,
                projectActionsAvailable,
                requirementWordExportAvailable,
                Url.Action("Index", "ProjectQualityLenses") ?? "/project/quality-lenses"),
            QuestionPackRunUrl = Url.Action(nameof(RunQuestionPack)) ?? string.Empty,
            FeedbackListUrlTemplate = CreateFeedbackListUrlTemplate(),
            FeedbackTurnUrlTemplate = CreateFeedbackTurnUrlTemplate(),
            FeedbackActionUrlTemplate = CreateFeedbackActionUrlTemplate(),
            InitialQuestionPackId = questionPacks.Any(pack => string.Equals(
                pack.Id,
                questionPack,
                StringComparison.OrdinalIgnoreCase))
                ? questionPack
                : null,
            SubmitUrl = Url.Action(nameof(Submit)) ?? string.Empty,
            HistoryUrl = Url.Action(nameof(this.History)) ?? string.Empty,
            ChatUrlTemplate = this.CreateChatUrlTemplate("Chat"),
            RenameUrlTemplate = this.CreateChatUrlTemplate("Rename"),
            PinUrlTemplate = this.CreateChatUrlTemplate("Pin"),
            DeleteUrlTemplate = this.CreateChatUrlTemplate("Delete"),
            ExcelUrlTemplate = this.CreateExcelUrlTemplate(),
            StatusUrlTemplate = this.CreateExecutionUrlTemplate("Status"),
            ResultUrlTemplate = this.CreateExecutionUrlTemplate("Result"),
            CancelUrlTemplate = this.CreateExecutionUrlTemplate("Cancel"),
            SuggestedActionUrlTemplate = this.CreateSuggestedActionUrlTemplate(),
            AnswerChallengeUrlTemplate = this.CreateAnswerChallengeUrlTemplate(),
            ProjectActionsAvailable = projectActionsAvailable,
            ProjectActionAvailability = projectActionAvailability,
            ProjectActionSettingsUrl = projectActionSettingsUrl,
            AdministrativeActionsAvailable = administrativeActionsAvailable,
            ProjectSettingsActionsAvailable = projectSettingsActionsAvailable,
            QualityLensActionsAvailable = qualityLensActionsAvailable,
            RequirementWordExportAvailable = requirementWordExportAvailable,
            RequirementWordExportTargetsUrl = Url.Action(nameof(this.RequirementWordExportTargets)) ?? string.Empty,
            RequirementWordExportGenerateUrl = Url.Action(nameof(this.GenerateRequirementWordExport)) ?? string.Empty,
            ActionTargetsUrl = Url.Action(nameof(this.ActionTargets)) ?? string.Empty,
            ActionContextUrl = Url.Action(nameof(this.ActionContext)) ?? string.Empty,
            ActionAttachmentStageUrl = Url.Action(nameof(this.StageActionAttachment)) ?? string.Empty,
            ActionPrepareUrl = Url.Action(nameof(this.PrepareAction)) ?? string.Empty,
            ActionCommitUrl = Url.Action(nameof(this.CommitAction)) ?? string.Empty,
            QualityLensPrepareFromTurnUrl = Url.Action(nameof(this.PrepareQualityLensFromTurn)) ?? string.Empty,
            InvestigationPlanUrl = Url.Action(nameof(this.PlanInvestigation)) ?? string.Empty,
            CanPublishProjectLenses = QualityLensAccessPolicy.CanManageProjectLenses(user),
            InitialContext = initialContext.Snapshot,
            InitialContextError = initialContext.Error
        };

        // The view is addressed by its full path, so the rendered page does not depend on the
        // action name or on view discovery.
        return this.View("~/Areas/Project/Views/ProjectAiChat/Index.cshtml", viewModel);
    }
}
