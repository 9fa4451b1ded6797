/*
 * Supplies three change intelligence entities to ProjectKnowledgeCatalog, which splices them into
 * its schema: change manifests, path-to-component mappings and per-test-case change impact.
 * Entities builds a new list on each call. Every entity goes through a local Entity helper that
 * grants all four query operations and marks it Confidential. Every field goes through a local
 * Field helper that lets only searchable vary. None of the three entities declares relationships.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

/// <summary>
/// Static with no state, so each call to Entities returns freshly built definitions.
/// </summary>
internal static class ProjectKnowledgeChangeIntelligenceCatalog
{
    /// <summary>
    /// The manifest carries changed, mapped and unmapped path counts alongside the changedPaths
    /// text. The impact entity repeats the manifest id, title and changedUtc next to its test case
    /// fields. Id fields here use the String type rather than Identifier, except testCaseId on the
    /// impact. Each entity passes an empty relationships list explicitly, because the local Entity
    /// helper has no default for it.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities() =>
    [
        Entity("change_manifest", ProjectKnowledgeLocalization.ChangeManifest, [
            Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
            Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
            Field("sourceSystem", ProjectKnowledgeLocalization.ChangeSourceSystem, ProjectKnowledgeFieldType.String, searchable: true),
            Field("externalId", ProjectKnowledgeLocalization.ChangeExternalId, ProjectKnowledgeFieldType.String, searchable: true),
            Field("buildReference", ProjectKnowledgeLocalization.ChangeBuildReference, ProjectKnowledgeFieldType.String, searchable: true),
            Field("branch", ProjectKnowledgeLocalization.ChangeBranch, ProjectKnowledgeFieldType.String, searchable: true),
            Field("commitSha", ProjectKnowledgeLocalization.ChangeCommit, ProjectKnowledgeFieldType.String, searchable: true),
            Field("changedUtc", ProjectKnowledgeLocalization.Changed, ProjectKnowledgeFieldType.DateTime),
            Field("statusCode", ProjectKnowledgeLocalization.ReleaseContextStatus, ProjectKnowledgeFieldType.String),
            Field("changedPathCount", ProjectKnowledgeLocalization.ChangePathCount, ProjectKnowledgeFieldType.Integer),
            Field("mappedPathCount", ProjectKnowledgeLocalization.ChangeMappedPathCount, ProjectKnowledgeFieldType.Integer),
            Field("unmappedPathCount", ProjectKnowledgeLocalization.ChangeUnmappedPathCount, ProjectKnowledgeFieldType.Integer),
            Field("changedPaths", ProjectKnowledgeLocalization.ChangePaths, ProjectKnowledgeFieldType.String, searchable: true)
        ], []),
        Entity("change_mapping", ProjectKnowledgeLocalization.ChangeMapping, [
            Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
            Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
            Field("pathPattern", ProjectKnowledgeLocalization.ChangePathPattern, ProjectKnowledgeFieldType.String, searchable: true),
            Field("component", ProjectKnowledgeLocalization.ChangeComponent, ProjectKnowledgeFieldType.String, searchable: true),
            Field("visibleRequirementCount", ProjectKnowledgeLocalization.ReleaseContextRequirementCount, ProjectKnowledgeFieldType.Integer),
            Field("visibleRequirements", ProjectKnowledgeLocalization.ReleaseContextRequirements, ProjectKnowledgeFieldType.String, searchable: true),
            Field("visibleTestCaseCount", ProjectKnowledgeLocalization.ChangeVisibleTestCaseCount, ProjectKnowledgeFieldType.Integer),
            Field("visibleTestCases", ProjectKnowledgeLocalization.ChangeVisibleTestCases, ProjectKnowledgeFieldType.String, searchable: true)
        ], []),
        Entity("change_impact", ProjectKnowledgeLocalization.ChangeImpact, [
            Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
            Field("manifestId", ProjectKnowledgeLocalization.ChangeManifestId, ProjectKnowledgeFieldType.String),
            Field("manifestTitle", ProjectKnowledgeLocalization.ChangeManifest, ProjectKnowledgeFieldType.String, searchable: true),
            Field("changedUtc", ProjectKnowledgeLocalization.Changed, ProjectKnowledgeFieldType.DateTime),
            Field("testCaseId", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
            Field("testCaseTitle", ProjectKnowledgeLocalization.TestCaseTitle, ProjectKnowledgeFieldType.String, searchable: true),
            Field("directMapping", ProjectKnowledgeLocalization.ChangeDirectMapping, ProjectKnowledgeFieldType.Boolean),
            Field("requirementMapping", ProjectKnowledgeLocalization.ChangeRequirementMapping, ProjectKnowledgeFieldType.Boolean),
            Field("components", ProjectKnowledgeLocalization.ChangeComponents, ProjectKnowledgeFieldType.String, searchable: true),
            Field("changedPathCount", ProjectKnowledgeLocalization.ChangePathCount, ProjectKnowledgeFieldType.Integer),
            Field("changedPaths", ProjectKnowledgeLocalization.ChangePaths, ProjectKnowledgeFieldType.String, searchable: true)
        ], [])
    ];

    /// <summary>
    /// Unlike the main catalog's helper, neither operations nor relationships is optional.
    /// Operations is always a new list of Count, List, Search and Group, the same set as the main
    /// catalog's default, and relationships is passed through as given. Sensitivity is always
    /// Confidential.
    /// </summary>
    private static ProjectKnowledgeEntityDefinition Entity(
        string name,
        string title,
        IReadOnlyList<ProjectKnowledgeFieldDefinition> fields,
        IReadOnlyList<string> relationships) =>
        new(name, title, fields,
            [ProjectKnowledgeOperation.Count, ProjectKnowledgeOperation.List, ProjectKnowledgeOperation.Search, ProjectKnowledgeOperation.Group],
            relationships, AiSensitivity.Confidential);

    /// <summary>
    /// Filterable, sortable and groupable are always true, so no field in this catalog can turn
    /// them off; only searchable is chosen, and it defaults to false. For example, Field("branch",
    /// ..., String, searchable: true) becomes ("branch", ..., String, true, true, true, true).
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(string name, string title, ProjectKnowledgeFieldType type, bool searchable = false) =>
        new(name, title, type, true, true, true, searchable);
}
