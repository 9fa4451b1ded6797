/*
 * Turns one chat answer and its evidence into a conversation turn that records which entity
 * records the answer referred to, plus an optional result-count summary. Create prefers table
 * results that carry an export query and emits one reference per row whose sources resolve to
 * exactly one matching identity. Without such tables it falls back to the evidence's sources. Each
 * identity comes from a "prefix:id" source id and is kept only if a one-row list query on it
 * passes the shared plan validator. References are capped at 40, and their text fields are
 * truncated.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.ProjectChat;

public sealed class ProjectAiChatConversationReferenceBuilder
{
    /// <summary>
    /// The validator is built over this same catalog, so ResolveIdentity checks entity names
    /// against one schema.
    /// </summary>
    private static readonly ProjectKnowledgeCatalog KnowledgeCatalog = new();
    private static readonly ProjectKnowledgePlanValidator IdentityValidator = new(KnowledgeCatalog);

    public ProjectAiChatConversationContextTurn Create(string question, string answer, ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        // Duplicate source ids collapse to their first occurrence, compared ordinally.
        Dictionary<string, ProjectAiChatEvidenceSource> sources = evidence.Sources
            .GroupBy(source => source.SourceId, StringComparer.Ordinal)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.Ordinal);
        ProjectAiChatRichResult[] tables = evidence.RichResults.Where(result =>
            result.Kind == ProjectAiChatRichResultKind.Table && result.ExportQuery is not null).ToArray();
        // When any qualifying table exists, source-level references are not produced at all, even
        // if no row yields a reference.
        ProjectAiChatConversationReference[] references = tables.Length > 0
            ? CreateTableReferences(tables, sources)
            : CreateSourceReferences(evidence, sources);

        return new ProjectAiChatConversationContextTurn(question, answer)
        {
            ResultReferences = references,
            ResultSummary = evidence.AnswerPassport is null
                ? null
                : new ProjectAiChatConversationResultSummary(
                    evidence.AnswerPassport.AuthorizedMatchCount,
                    evidence.AnswerPassport.DisplayedRowCount,
                    evidence.AnswerPassport.VisibleSourceCount,
                    evidence.AnswerPassport.IsTruncated)
        };
    }

    /// <summary>
    /// Ids cited by facts come first, then the remaining sources. Ids missing from the dictionary
    /// or without a resolvable identity are dropped before numbering, so positions run 1, 2, 3 with
    /// no gaps.
    /// </summary>
    private static ProjectAiChatConversationReference[] CreateSourceReferences(
        ProjectAiChatEvidenceSet evidence,
        IReadOnlyDictionary<string, ProjectAiChatEvidenceSource> sources) =>
        evidence.Facts.SelectMany(fact => fact.SourceIds)
            .Concat(evidence.Sources.Select(source => source.SourceId))
            .Distinct(StringComparer.Ordinal)
            .Select(id => sources.GetValueOrDefault(id))
            .Where(source => source is not null && ResolveIdentity(source).Entity is not null)
            .Take(40)
            .Select((source, index) => CreateReference(source!, index + 1))
            .ToArray();

    private static ProjectAiChatConversationReference[] CreateTableReferences(
        IReadOnlyList<ProjectAiChatRichResult> tables,
        IReadOnlyDictionary<string, ProjectAiChatEvidenceSource> sources)
    {
        List<ProjectAiChatConversationReference> references = [];
        foreach (ProjectAiChatRichResult table in tables)
        {
            // Position is the row's 1-based index in its table, so skipped rows leave gaps, and
            // each table starts counting again from 1.
            for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
            {
                ProjectKnowledgeRow row = table.Rows[rowIndex];
                ProjectAiChatEvidenceSource[] sourceIdentities = row.SourceIds.Select(id => sources.GetValueOrDefault(id))
                    .Where(source => source is not null)
                    .Where(source => ResolveIdentity(source!).Entity == table.ExportQuery!.Entity)
                    .DistinctBy(source => source!.SourceId)
                    .ToArray()!;
                // When the row has an "id" column, only sources whose resolved id equals it
                // survive.
                if (row.Values.TryGetValue("id", out string? rowId))
                    sourceIdentities = sourceIdentities.Where(source => ResolveIdentity(source!).Id == rowId).ToArray()!;
                // Rows with no matching source or with several candidates are skipped rather than
                // guessed.
                if (sourceIdentities.Length != 1)
                    continue;

                references.Add(CreateReference(sourceIdentities[0]!, rowIndex + 1) with
                {
                    ResultId = Limit(table.ResultId, 200),
                    ResultTitle = Limit(table.Title, 300)
                });
                // The 40-reference cap applies across all tables combined.
                if (references.Count == 40)
                    return references.ToArray();
            }
        }

        return references.ToArray();
    }

    private static ProjectAiChatConversationReference CreateReference(ProjectAiChatEvidenceSource source, int position)
    {
        (string? Entity, string? Id) = ResolveIdentity(source);
        return new ProjectAiChatConversationReference(
            position,
            Limit(source.SourceId, 200),
            Limit(source.SourceKind, 100),
            Limit(source.ObjectReference, 200),
            Limit(source.DisplayName, 300),
            Entity,
            Id);
    }

    private static (string? Entity, string? Id) ResolveIdentity(ProjectAiChatEvidenceSource source)
    {
        // For "defect:42" the separator is at 6, the id is "42" and the entity becomes
        // "defect_link". Ids with no colon, a leading colon or nothing after the colon resolve to
        // no identity.
        int separator = source.SourceId.IndexOf(':');
        if (separator <= 0 || separator >= source.SourceId.Length - 1)
            return (null, null);

        string id = source.SourceId[(separator + 1)..];
        if (id == "collection")
            return (null, null);
        // Hyphens become underscores, so "test-run:7" yields the entity "test_run", unless
        // SourceKind names a schema entity, which then wins.
        string prefix = source.SourceId[..separator].Replace('-', '_');
        string entity = prefix == "defect" ? "defect_link" : prefix;
        if (KnowledgeCatalog.Schema.TryGetEntity(source.SourceKind, out _))
            entity = source.SourceKind;

        // The plan is never run; only whether it validates decides if the identity is kept.
        ProjectKnowledgeQueryPlan identityPlan = new(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    "identity",
                    ProjectKnowledgeOperation.List,
                    entity,
                    ["id"],
                    [new ProjectKnowledgeFilter("id", ProjectKnowledgeFilterOperator.Equals, id)],
                    null,
                    null,
                    null,
                    false,
                    1,
                    null)
            ]);

        return IdentityValidator.Validate(identityPlan).IsValid
            ? (entity, id)
            : (null, null);
    }

    /// <summary>
    /// A 201-character value with limit 200 becomes 199 characters plus "…", so the result never
    /// exceeds the limit.
    /// </summary>
    private static string Limit(string value, int maximumLength) =>
        value.Length <= maximumLength ? value : string.Concat(value.AsSpan(0, maximumLength - 1), "…");
}
