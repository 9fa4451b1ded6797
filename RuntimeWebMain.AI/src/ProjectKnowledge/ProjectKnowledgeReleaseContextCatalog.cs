/*
 * Describes the release_context entity. Entities builds a one-item list whose definition gives the
 * entity name and its localized label, 18 typed fields, the Count, List, Search and Group
 * operations, and Internal sensitivity. Every field is made by the local Field helper, so all
 * fields share the same fixed flags and differ only in name, label, type and searchability.
 */
using SybeNix.RuntimeClientServerShared;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Holds no state, so nothing is cached between calls; Entities is the only public member.
/// </summary>
internal static class ProjectKnowledgeReleaseContextCatalog
{
    /// <summary>
    /// Each call builds a fresh list and fresh definitions from the collection expressions. Only
    /// five fields are searchable: title, externalReference and the three visible* text lists. Ids,
    /// codes, dates, counts, the scope flag and data quality stay out of search. Codes come paired
    /// with their labels (kindCode/kind, statusCode/status, dataQualityCode/dataQuality), and each
    /// visible* text list sits beside its own integer count.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities() =>
        [
            new(
                "release_context",
                ProjectKnowledgeLocalization.ReleaseContext,
                [
                    Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, Searchable: true),
                    Field("kindCode", ProjectKnowledgeLocalization.ReleaseContextKindCode, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("kind", ProjectKnowledgeLocalization.ReleaseContextKind, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("statusCode", ProjectKnowledgeLocalization.ReleaseContextStatusCode, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("status", ProjectKnowledgeLocalization.ReleaseContextStatus, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("startDate", ProjectKnowledgeLocalization.ReleaseContextStartDate, ProjectKnowledgeFieldType.DateTime, Searchable: false),
                    Field("endDate", ProjectKnowledgeLocalization.ReleaseContextEndDate, ProjectKnowledgeFieldType.DateTime, Searchable: false),
                    Field("externalReference", ProjectKnowledgeLocalization.ReleaseContextExternalReference, ProjectKnowledgeFieldType.String, Searchable: true),
                    Field("visibleTestPlanCount", ProjectKnowledgeLocalization.ReleaseContextTestPlanCount, ProjectKnowledgeFieldType.Integer, Searchable: false),
                    Field("visibleTestPlans", ProjectKnowledgeLocalization.ReleaseContextTestPlans, ProjectKnowledgeFieldType.String, Searchable: true),
                    Field("visibleTestRunCount", ProjectKnowledgeLocalization.ReleaseContextTestRunCount, ProjectKnowledgeFieldType.Integer, Searchable: false),
                    Field("visibleTestRuns", ProjectKnowledgeLocalization.ReleaseContextTestRuns, ProjectKnowledgeFieldType.String, Searchable: true),
                    Field("visibleRequirementCount", ProjectKnowledgeLocalization.ReleaseContextRequirementCount, ProjectKnowledgeFieldType.Integer, Searchable: false),
                    Field("visibleRequirements", ProjectKnowledgeLocalization.ReleaseContextRequirements, ProjectKnowledgeFieldType.String, Searchable: true),
                    Field("hasExplicitScope", ProjectKnowledgeLocalization.ReleaseContextHasExplicitScope, ProjectKnowledgeFieldType.Boolean, Searchable: false),
                    Field("dataQualityCode", ProjectKnowledgeLocalization.ReleaseContextDataQualityCode, ProjectKnowledgeFieldType.String, Searchable: false),
                    Field("dataQuality", ProjectKnowledgeLocalization.ReleaseContextDataQuality, ProjectKnowledgeFieldType.String, Searchable: false)
                ],
                [
                    ProjectKnowledgeOperation.Count,
                    ProjectKnowledgeOperation.List,
                    ProjectKnowledgeOperation.Search,
                    ProjectKnowledgeOperation.Group
                ],
                [],
                Sensitivity: AiSensitivity.Internal)
        ];

    /// <summary>
    /// Sets the three flags after the type to true and forwards Searchable as the last constructor
    /// argument. The default of false is never relied on, because every call in Entities passes
    /// Searchable by name.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type,
        bool Searchable = false) =>
        new(name, displayName, type, true, true, true, Searchable);
}
