using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;

/// <summary>
/// Resolves scenario-specific global and project-specific guidelines before a resource is pseudonymized.
/// </summary>
public sealed class AiKnowledgeGuidelineResolutionService
{
    /// <summary>
    /// Only global guidelines come from a store; project guidelines are read from the project's
    /// persisted settings.
    /// </summary>
    private readonly IAiKnowledgeGuidelineGlobalStore globalStore;
    private readonly IAiScenarioResolver scenarioResolver;
    private readonly AiKnowledgeGuidelineResolver resolver;
    private readonly TimeProvider timeProvider;

    /// <summary>
    /// Initializes the resolution service.
    /// </summary>
    /// <param name="globalStore">Global guideline store.</param>
    /// <param name="scenarioResolver">Central AI scenario resolver.</param>
    /// <param name="resolver">Pure resolver.</param>
    /// <param name="timeProvider">Clock used to evaluate validity windows.</param>
    public AiKnowledgeGuidelineResolutionService(
        IAiKnowledgeGuidelineGlobalStore globalStore,
        IAiScenarioResolver scenarioResolver,
        AiKnowledgeGuidelineResolver resolver,
        TimeProvider timeProvider)
    {
        this.globalStore = globalStore;
        this.scenarioResolver = scenarioResolver;
        this.resolver = resolver;
        this.timeProvider = timeProvider;
    }

    /// <summary>
    /// Resolves guidelines for a central scenario, resolving its data zone first.
    /// </summary>
    /// <param name="project">Project whose persisted settings are evaluated.</param>
    /// <param name="scenarioId">Stable scenario identifier.</param>
    /// <param name="context">Validated actor and roles.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Resolved guideline evidence.</returns>
    public async Task<AiKnowledgeGuidelineResolution> ResolveAsync(
        Project project,
        string scenarioId,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // Only project and context are checked here; scenarioId is passed to the scenario resolver
        // unchecked.
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(context);

        // A scenario that does not resolve for this context yields no guidelines instead of an
        // error, so callers can always augment.
        AiScenarioResolution? scenario = await scenarioResolver.ResolveAsync(
            scenarioId,
            null,
            context,
            cancellationToken);
        // The data zone comes from the scenario profile, so guideline filtering follows the same
        // zone as the scenario itself.
        return scenario is null
            ? Empty()
            : await ResolveAsync(project, scenarioId, scenario.Profile.DataZone, cancellationToken);
    }

    /// <summary>
    /// Resolves guidelines for a central scenario and already resolved data zone.
    /// </summary>
    /// <param name="project">Project whose persisted settings are evaluated.</param>
    /// <param name="scenarioId">Stable scenario identifier.</param>
    /// <param name="dataZone">Resolved effective data zone.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Resolved guideline evidence.</returns>
    public async Task<AiKnowledgeGuidelineResolution> ResolveAsync(
        Project project,
        string scenarioId,
        AiDataZone dataZone,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(project);

        // Project settings are decoded on every call; nothing is cached here.
        ProjectAiKnowledgeGuidelineDecodeResult projectResult = new ProjectAiKnowledgeGuidelineSettingsStore(null)
            .Load(project);
        // Invalid project guideline settings stop the request with an exception instead of
        // silently falling back to global guidelines only.
        if (!projectResult.IsValid || projectResult.Document is null)
        {
            throw new InvalidOperationException("Die projektbezogenen KI-Wissensleitlinien sind ungültig.");
        }
        // Global records are listed before project guidelines are added. Any ordering between the
        // two scopes is left to the resolver.
        IReadOnlyList<AiKnowledgeGuidelineGlobalRecord> globalRecords = await globalStore.ListAsync(cancellationToken);
        IEnumerable<AiKnowledgeGuidelineCandidate> candidates = globalRecords
            .Select(item => Candidate(item.Guideline, AiKnowledgeGuidelineResolutionScope.Global))
            .Concat(projectResult.Document.Guidelines.Select(item => Candidate(item, AiKnowledgeGuidelineResolutionScope.Project)));

        // The current UTC time is read once, so every candidate's validity window is checked
        // against the same instant. TimeProvider lets tests fix that instant.
        return resolver.Resolve(candidates, scenarioId, dataZone, timeProvider.GetUtcNow().UtcDateTime);
    }

    /// <summary>
    /// Maps a stored guideline to a resolver candidate. Only whether the provider scope is
    /// SpecificProviders is passed on, not which providers.
    /// </summary>
    private static AiKnowledgeGuidelineCandidate Candidate(
        AiKnowledgeGuideline item,
        AiKnowledgeGuidelineResolutionScope scope)
    {
        return new AiKnowledgeGuidelineCandidate(
            item.Id,
            scope,
            item.ContentVersion,
            item.Title,
            item.Content,
            item.Priority,
            item.IsActive,
            item.ValidFromUtc,
            item.ValidUntilUtc,
            item.ScenarioIds,
            item.ProviderScope == AiKnowledgeGuidelineProviderScope.SpecificProviders,
            item.UpdatedUtc);
    }

    /// <summary>
    /// An empty result with no conflicts, zero count and no truncation, so Add returns its input
    /// unchanged.
    /// </summary>
    private static AiKnowledgeGuidelineResolution Empty()
    {
        return new AiKnowledgeGuidelineResolution(Array.Empty<AiResolvedKnowledgeGuideline>(), Array.Empty<AiKnowledgeGuidelineConflict>(), 0, false);
    }
}
