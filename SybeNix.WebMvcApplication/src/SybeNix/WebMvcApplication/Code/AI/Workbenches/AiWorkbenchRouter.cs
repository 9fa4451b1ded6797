/*
 * Decides whether an AI workbench capability can launch for a user in a project, and returns a
 * Ready, NeedsContext or Unavailable result. PrepareAsync looks the capability up in the catalog
 * and checks execution access and the role rule. For provider-backed capabilities it then asks the
 * capabilities service whether the scenario is enabled, and takes the data zone it reports. Next
 * it filters the caller's context references, checks their count, and resolves them again before
 * the object-level permission check. The three private factories build each result shape, so every
 * exit reports the same kinds of scope, missing inputs and message.
 */
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Workbenches;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Context;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public sealed class AiWorkbenchRouter : IAiWorkbenchRouter
{
    private readonly ProjectAiContextResolver _contextResolver;
    private readonly AiAccessEvaluator _accessEvaluator;
    private readonly AiCapabilitiesService _capabilitiesService;
    private readonly ILogger<AiWorkbenchRouter> _logger;

    public AiWorkbenchRouter(
        ProjectAiContextResolver contextResolver,
        AiAccessEvaluator accessEvaluator,
        AiCapabilitiesService capabilitiesService,
        ILogger<AiWorkbenchRouter> logger)
    {
        _contextResolver = contextResolver;
        _accessEvaluator = accessEvaluator;
        _capabilitiesService = capabilitiesService;
        _logger = logger;
    }

    public async Task<AiWorkbenchPrepareResult> PrepareAsync(
        AiWorkbenchLaunchRequest request,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);

        // An unknown capability id throws instead of returning Unavailable, and this happens
        // outside the try block below, so the exception reaches the caller.
        var capability = AiWorkbenchCatalog.Get(request.CapabilityId)
            ?? throw new ArgumentException(AiWorkbenchLocalization.Unavailable, nameof(request));
        var decision = await _accessEvaluator.EvaluateAsync(
            project,
            user,
            AiAccessAction.Execution,
            continuationExists: false,
            cancellationToken);
        // A denied access decision and a missing role give the same PermissionUnavailable result.
        // That result always carries the Internal zone, because no provider has been consulted
        // yet.
        if (!decision.IsAllowed || !HasRolePermission(capability, user))
        {
            return Unavailable(
                capability,
                AiWorkbenchLocalization.PermissionUnavailable,
                AiDataZone.Internal);
        }

        // Capabilities that are not provider-backed keep the Internal zone. Provider-backed ones
        // take the zone that the capabilities service reports, or Internal when it reports none.
        var dataZone = AiDataZone.Internal;
        if (capability.IsProviderBacked)
        {
            var foundation = await _capabilitiesService.GetAsync(
                capability.ScenarioId,
                CreateRequestContext(project, user),
                cancellationToken);
            if (!foundation.IsEnabled || !foundation.IsScenarioAvailable)
            {
                return Unavailable(
                    capability,
                    AiWorkbenchLocalization.ScenarioUnavailable,
                    AiDataZone.Internal);
            }

            dataZone = foundation.DataZone ?? AiDataZone.Internal;
        }

        // Only references whose entity is in the capability's accepted list are kept, matched
        // case-insensitively. Duplicates are then collapsed on the lower-cased entity plus the
        // exact id, so ("Requirement", "42") and ("requirement", "42") count once. A null Context
        // gives an empty array.
        var references = request.Context?.References
            .Where(reference => capability.AcceptedContextEntities.Contains(
                reference.Entity,
                StringComparer.OrdinalIgnoreCase))
            .DistinctBy(reference => (reference.Entity.ToLowerInvariant(), reference.Id))
            .ToArray()
            ?? Array.Empty<ProjectAiContextReference>();
        // The bounds apply to the filtered count. With a minimum of 1 and a maximum of 1, zero
        // accepted references give ContextRequired and two give ContextAmbiguous. Both return
        // NeedsContext with the data zone already settled.
        if (references.Length < capability.MinimumContextReferences)
        {
            return NeedsContext(
                capability,
                dataZone,
                AiWorkbenchLocalization.ContextRequired);
        }
        if (references.Length > capability.MaximumContextReferences)
        {
            return NeedsContext(
                capability,
                dataZone,
                AiWorkbenchLocalization.ContextAmbiguous);
        }
        // This is reached only when the capability's minimum is zero, so the capability runs
        // against the whole project with no envelope or snapshot.
        if (references.Length == 0)
        {
            return Ready(
                capability,
                context: null,
                snapshot: null,
                AiWorkbenchLocalization.ProjectScope,
                dataZone);
        }

        try
        {
            // The envelope is rebuilt from the filtered references rather than taken from the
            // request, so rejected or duplicate references never reach the resolver.
            var resolution = _contextResolver.Resolve(
                new ProjectAiContextEnvelope(
                    "project-ai-context/v1",
                    references),
                project,
                user,
                cancellationToken);
            // A missing envelope or snapshot is handled the same way as a failed object permission
            // check.
            if (resolution.Envelope is null
                || resolution.Snapshot is null
                || !HasObjectPermission(capability, resolution.Envelope, project, user))
            {
                return Unavailable(
                    capability,
                    AiWorkbenchLocalization.PermissionUnavailable,
                    dataZone);
            }

            return Ready(
                capability,
                resolution.Envelope,
                resolution.Snapshot,
                CreateScopeCaption(resolution.Snapshot),
                dataZone);
        }
        catch (ArgumentException exception)
        {
            // An ArgumentException from resolution means the references could not be revalidated.
            // It is logged at information level and turned into ContextUnavailable rather than
            // rethrown.
            _logger.LogInformation(
                exception,
                "AI workbench context could not be revalidated for capability {CapabilityId}.",
                capability.CapabilityId);
            return Unavailable(
                capability,
                AiWorkbenchLocalization.ContextUnavailable,
                dataZone);
        }
    }

    /// <summary>
    /// Only capabilities flagged as needing project management require ProjectAdmin or
    /// ProjectManager; every other capability passes.
    /// </summary>
    private static bool HasRolePermission(
        AiWorkbenchCapability capability,
        User user)
    {
        return !capability.RequiresProjectManagementRole
            || user.HasRole(
                UserRole.ProjectAdmin,
                UserRole.ProjectManager);
    }

    private static bool HasObjectPermission(
        AiWorkbenchCapability capability,
        ProjectAiContextEnvelope context,
        Project project,
        User user)
    {
        // Capabilities without the test-case-creation flag skip the object check entirely.
        if (!capability.RequiresTestCaseCreationPermission)
        {
            return true;
        }

        // The requirement reference id is parsed with NumberStyles.None, so only plain digits
        // succeed: "+5", " 5" and "-5" all fail and deny permission. The parsed value is then used
        // as a requirement chapter id.
        var requirement = context.References.SingleOrDefault(reference =>
            string.Equals(reference.Entity, "requirement", StringComparison.OrdinalIgnoreCase));
        if (requirement is null
            || !int.TryParse(
                requirement.Id,
                NumberStyles.None,
                CultureInfo.InvariantCulture,
                out var chapterId))
        {
            return false;
        }

        var chapter = project.RequirementsManager.GetChapterByID(
            chapterId,
            Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default);
        // Permission is granted only when the chapter exists and the user's chapter action
        // controller allows creating test cases in it.
        return chapter is not null
            && new ReqChapterUserActionsController(project, user).CanCreateTestCases(chapter);
    }

    private static RuntimeWebMain.AI.AiRequestContext CreateRequestContext(
        Project project,
        User user)
    {
        // The request context marks the caller as the UI, and identifies the project by its unique
        // id string and the user by the invariant-formatted id.
        return new RuntimeWebMain.AI.AiRequestContext
        {
            CallerKind = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.Ui,
            ProjectReference = project.UniqueIDAsString,
            UserReference = user.ID.ToString(CultureInfo.InvariantCulture)
        };
    }

    private static string CreateScopeCaption(ProjectAiContextSnapshot snapshot)
    {
        // Display names are joined with " · " and capped at 240 characters. For example, a
        // 300-character join keeps its first 237 characters plus one ellipsis character, giving
        // 238.
        var caption = string.Join(
            " · ",
            snapshot.References.Select(reference => reference.DisplayName));
        return caption.Length <= 240
            ? caption
            : caption[..237] + "…";
    }

    /// <summary>
    /// A Ready result never lists missing inputs; its scope is either the project-scope text or the
    /// snapshot caption.
    /// </summary>
    private static AiWorkbenchPrepareResult Ready(
        AiWorkbenchCapability capability,
        ProjectAiContextEnvelope? context,
        ProjectAiContextSnapshot? snapshot,
        string scope,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone dataZone) => new(
            AiWorkbenchPrepareStatus.Ready,
            capability,
            context,
            snapshot,
            scope,
            dataZone,
            Array.Empty<string>(),
            AiWorkbenchLocalization.Ready);

    /// <summary>
    /// NeedsContext always uses the project-scope caption, carries no context, and lists exactly
    /// the one missing-input message it was given.
    /// </summary>
    private static AiWorkbenchPrepareResult NeedsContext(
        AiWorkbenchCapability capability,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone dataZone,
        string missingInput) => new(
            AiWorkbenchPrepareStatus.NeedsContext,
            capability,
            context: null,
            snapshot: null,
            AiWorkbenchLocalization.ProjectScope,
            dataZone,
            new[] { missingInput },
            AiWorkbenchLocalization.NeedsContext);

    /// <summary>
    /// Unavailable results carry an empty scope and no context, and the specific reason travels in
    /// the message.
    /// </summary>
    private static AiWorkbenchPrepareResult Unavailable(
        AiWorkbenchCapability capability,
        string message,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone dataZone =
            SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.Internal) => new(
            AiWorkbenchPrepareStatus.Unavailable,
            capability,
            context: null,
            snapshot: null,
            string.Empty,
            dataZone,
            Array.Empty<string>(),
            message);
}
