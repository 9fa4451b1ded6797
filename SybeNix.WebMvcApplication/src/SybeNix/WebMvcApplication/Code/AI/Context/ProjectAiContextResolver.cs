/*
 * Turns a caller's context envelope into a read-only knowledge query, runs it, and returns the
 * cleaned-up references together with a display snapshot and the raw query result. Resolve first
 * checks the envelope: it must use the expected version and hold one to four references. It then
 * cleans each reference with Normalize, drops duplicates by entity and id, and builds one
 * single-record query step per reference with CreateStep. The plan runs through the execution
 * service for the given project and user. Step results are matched back to references by position,
 * and any reference that finds no row or no matching source fails the whole call with the
 * context-unavailable error.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Context;

/// <summary>
/// Ponovno izvršava Project AI run scoped read-only plan za validirane reference konteksta.
/// </summary>
public sealed class ProjectAiContextResolver
{
    /// <summary>
    /// Lowercase entity names that Normalize accepts; an entity must also exist in the catalog
    /// schema. Ordinal comparison is enough because Normalize lowercases the name before it looks
    /// it up.
    /// </summary>
    private static readonly HashSet<string> SupportedEntities =
        new(StringComparer.Ordinal)
        {
            "test_unit",
            "test_case",
            "requirement",
            "test_plan",
            "test_run",
            "release_context"
        };

    private readonly ProjectKnowledgeCatalog catalog;
    private readonly ProjectKnowledgeExecutionService executionService;

    public ProjectAiContextResolver(
        ProjectKnowledgeCatalog catalog,
        ProjectKnowledgeExecutionService executionService)
    {
        this.catalog = catalog;
        this.executionService = executionService;
    }

    public ProjectAiContextResolution Resolve(
        ProjectAiContextEnvelope? envelope,
        Project project,
        User user,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        if (envelope is null)
        {
            // A null envelope means no context was attached and gives the empty resolution,
            // whereas an envelope with zero references is rejected as an error.
            return ProjectAiContextResolution.Empty;
        }
        if (envelope.References.Count == 0)
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
        }
        if (!string.Equals(envelope.Version, "project-ai-context/v1", StringComparison.Ordinal))
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextVersionUnsupported);
        }
        // The limit is counted before duplicates are removed, so five references are rejected even
        // if they collapse to fewer.
        if (envelope.References.Count > 4)
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextTooLarge);
        }

        // Normalize runs before DistinctBy, so "Test_Case"/" 042" and "test_case"/"42" both become
        // ("test_case", "42") and count once; the first occurrence, including its origin, is kept.
        ProjectAiContextReference[] references = envelope.References
            .Select(Normalize)
            .DistinctBy(reference => (reference.Entity, reference.Id))
            .ToArray();
        // Uses the Select overload that passes the index, so step ids are context-1, context-2 and
        // so on, in reference order.
        ProjectKnowledgeQueryStep[] steps = references
            .Select(CreateStep)
            .ToArray();
        var plan = new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            steps);
        ProjectKnowledgeResult result = executionService.Execute(plan, project, user, cancellationToken);
        var snapshotReferences = new List<ProjectAiContextSnapshotReference>(references.Length);
        foreach ((int index, ProjectAiContextReference reference) in references.Index())
        {
            // Step results are read by position, which relies on the result listing its steps in
            // plan order. SingleOrDefault throws if a step returns more than one row.
            ProjectKnowledgeStepResult step = result.Steps[index];
            ProjectKnowledgeRow? row = step.Rows.SingleOrDefault();
            string? sourceId = row?.SourceIds.FirstOrDefault();
            // The source must be the one named by the row's first source id; if there is no such
            // source, the reference counts as unavailable.
            ProjectKnowledgeSource? source = step.Sources.FirstOrDefault(item => item.SourceId == sourceId);
            if (row is null || source is null)
            {
                throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
            }

            snapshotReferences.Add(new ProjectAiContextSnapshotReference(
                reference.Entity,
                reference.Id,
                source.DisplayName,
                source.ObjectReference,
                source.Url));
        }

        // The returned envelope carries the canonical version and the normalized, deduplicated
        // references instead of the caller's originals.
        var normalizedEnvelope = new ProjectAiContextEnvelope("project-ai-context/v1", references);
        var snapshot = new ProjectAiContextSnapshot(
            "project-ai-context/v1",
            snapshotReferences);
        return new ProjectAiContextResolution(normalizedEnvelope, snapshot, result);
    }

    /// <summary>
    /// Looks the entity up again in the schema, selects every field the schema defines for it, and
    /// filters on id equal to the already normalized id.
    /// </summary>
    private ProjectKnowledgeQueryStep CreateStep(ProjectAiContextReference reference, int index)
    {
        if (!catalog.Schema.TryGetEntity(reference.Entity, out ProjectKnowledgeEntityDefinition? entity))
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
        }

        return new ProjectKnowledgeQueryStep(
            $"context-{index + 1}",
            ProjectKnowledgeOperation.Query,
            reference.Entity,
            entity.Fields.Select(field => field.Name).ToArray(),
            new[]
            {
                new ProjectKnowledgeFilter(
                    "id",
                    ProjectKnowledgeFilterOperator.Equal,
                    reference.Id)
            },
            null,
            null,
            null,
            false,
            1,
            null);
    }

    /// <summary>
    /// A null entity or id becomes an empty string, which then fails the supported-set check or id
    /// validation. The type of the entity's "id" field chooses numeric or string rules; First
    /// throws if the definition has no "id" field.
    /// </summary>
    private ProjectAiContextReference Normalize(ProjectAiContextReference reference)
    {
        string entity = reference.Entity?.Trim().ToLowerInvariant() ?? string.Empty;
        string id = reference.Id?.Trim() ?? string.Empty;
        if (!SupportedEntities.Contains(entity)
            || !catalog.Schema.TryGetEntity(entity, out ProjectKnowledgeEntityDefinition? definition))
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
        }

        ProjectKnowledgeFieldType idType = definition.Fields.First(field => field.Name == "id").Type;
        string normalizedId = idType is ProjectKnowledgeFieldType.Integer or ProjectKnowledgeFieldType.Reference
            ? NormalizeNumericId(id)
            : NormalizeStringId(id);
        return new ProjectAiContextReference(entity, normalizedId, LimitOrigin(reference.Origin));
    }

    /// <summary>
    /// NumberStyles.None accepts digits only, so "+5", "-3", " 5" and "1,000" fail, as do zero and
    /// values beyond long. "007" parses to 7 and is returned as "7".
    /// </summary>
    private static string NormalizeNumericId(string value)
    {
        if (!long.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out long parsed)
            || parsed <= 0)
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
        }

        return parsed.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Requires 1–100 characters, starting with a letter or digit and continuing with letters,
    /// digits, '.', '_', ':' or '-'. "TC-12.a" passes; "-x" and "a b" fail. The value is returned
    /// unchanged, so its case is kept.
    /// </summary>
    private static string NormalizeStringId(string value)
    {
        if (value.Length is < 1 or > 100
            || !Regex.IsMatch(value, "^[A-Za-z0-9][A-Za-z0-9._:-]*$"))
        {
            throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
        }

        return value;
    }

    /// <summary>
    /// Origin is optional: null or whitespace becomes null, and after trimming anything longer than
    /// 80 characters is cut to its first 80.
    /// </summary>
    private static string? LimitOrigin(string? origin)
    {
        string? normalized = origin?.Trim();
        if (string.IsNullOrEmpty(normalized))
        {
            return null;
        }

        return normalized.Length <= 80
            ? normalized
            : normalized[..80];
    }
}
