/*
 * Builds glossary candidates from a global store and from the project's own stored glossary, then
 * resolves text against them with ProjectGlossaryResolver. ResolveAsync resolves one given text.
 * ListEffectiveAsync resolves every distinct active alias on its own and merges the results into
 * one resolution. Both go through LoadCandidatesAsync, which throws InvalidOperationException when
 * the project glossary does not decode into a valid document.
 */
using RuntimeWebMain.AI.Glossary;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
namespace SybeNix.WebMvcApplication.Code.AI.Glossary;

/// <summary>Lädt Projekt- und globale Glossareinträge ausschließlich serverseitig für die AI-Begriffsauflösung.</summary>
public sealed class ProjectGlossaryResolutionService
{
    private readonly IProjectGlossaryGlobalStore globalStore;
    private readonly ProjectGlossaryResolver resolver;

    public ProjectGlossaryResolutionService(IProjectGlossaryGlobalStore globalStore, ProjectGlossaryResolver resolver)
    {
        this.globalStore = globalStore;
        this.resolver = resolver;
    }

    public async Task<ProjectGlossaryResolution> ResolveAsync(Project project, string text, string? locale, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(project);
        IReadOnlyList<ProjectGlossaryCandidate> candidates = await LoadCandidatesAsync(project, cancellationToken);
        return resolver.Resolve(text, locale, candidates);
    }

    public async Task<ProjectGlossaryResolution> ListEffectiveAsync(Project project, string? locale, CancellationToken cancellationToken)
    {
        IReadOnlyList<ProjectGlossaryCandidate> candidates = await LoadCandidatesAsync(project, cancellationToken);
        // Aliases are compared case-insensitively and only the first spelling is kept, so active
        // entries "API" and "api" lead to a single resolve call.
        string[] aliases = candidates.Where(item => item.IsActive).Select(item => item.Alias).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        // Each alias is resolved as its own text against the full candidate list, global and
        // project entries alike.
        ProjectGlossaryResolution[] partials = aliases.Select(alias => resolver.Resolve(alias, locale, candidates)).ToArray();
        // Matches are deduplicated by entry id and ambiguities by alias ignoring case, keeping the
        // first of each. The result counts as truncated if any single resolve was.
        return new ProjectGlossaryResolution(String.Empty, String.Empty,
            partials.SelectMany(item => item.Matches).DistinctBy(item => item.EntryId).ToArray(),
            partials.SelectMany(item => item.Ambiguities).DistinctBy(item => item.Alias, StringComparer.OrdinalIgnoreCase).ToArray(),
            partials.Any(item => item.IsTruncated));
    }

    private async Task<IReadOnlyList<ProjectGlossaryCandidate>> LoadCandidatesAsync(Project project, CancellationToken cancellationToken)
    {
        ProjectGlossaryDecodeResult projectResult = new ProjectGlossarySettingsStore().Load(project);
        if (!projectResult.IsValid || projectResult.Document is null) throw new InvalidOperationException("Das strukturierte Projektglossar ist ungültig.");
        IReadOnlyList<ProjectGlossaryGlobalRecord> global = await globalStore.ListAsync(cancellationToken);
        // Global candidates come before project candidates in the returned list, each tagged with
        // its scope.
        return global.Select(item => Candidate(item.Entry, ProjectGlossaryResolutionScope.Global))
            .Concat(projectResult.Document.Entries.Select(item => Candidate(item, ProjectGlossaryResolutionScope.Project)))
            .ToArray();
    }

    /// <summary>
    /// Kind is converted by a numeric cast, so the two kind enums must share the same underlying
    /// values.
    /// </summary>
    private static ProjectGlossaryCandidate Candidate(SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary.ProjectGlossaryEntry item, ProjectGlossaryResolutionScope scope) =>
        new(item.Id, scope, item.ContentVersion, (ProjectGlossaryResolutionKind)item.Kind, item.Locale, item.Alias, item.CanonicalTerm, item.Description, item.Priority, item.IsActive, item.UpdatedUtc);
}
