/*
 * Builds the versioned query schema that lists which project entities, fields, operations and
 * relationships can be queried. The Schema property builds a fresh schema on each read. It
 * combines local entity definitions with the entity lists of several companion catalogs, spliced
 * in with spread elements, so each entity's place in the final list follows the order written
 * here. Every local entity goes through the Entity helper, which fills in default operations and
 * relationships and marks it Confidential. Every local field goes through the Field helper, which
 * supplies default capability flags, while CommonTitleFields and CommonContentFields share the id,
 * title, visualPath and description definitions between several entities.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

/// <summary>
/// Holds no fields of its own and builds its schema only from static helpers and the companion
/// catalogs.
/// </summary>
public sealed class ProjectKnowledgeCatalog
{
    /// <summary>
    /// Default operation set for entities that pass no operations of their own, allowing Count,
    /// List, Search and Group. The same list object is handed to every such entity rather than a
    /// copy, so it must stay unmodified. The project entity overrides it with List alone.
    /// </summary>
    private static readonly IReadOnlyList<ProjectKnowledgeOperation> StandardOperations =
    [
        ProjectKnowledgeOperation.Count,
        ProjectKnowledgeOperation.List,
        ProjectKnowledgeOperation.Search,
        ProjectKnowledgeOperation.Group
    ];

    /// <summary>
    /// Expression-bodied, so each read rebuilds the whole schema, including the calls into every
    /// companion catalog, and callers that read it repeatedly get new objects each time. The
    /// leading string is the schema version identifier. Relationship entries are plain entity
    /// names, and nothing here checks that a matching entity exists in the list, so renaming an
    /// entity means updating every relationship string that names it. Display names are either
    /// literal German text or ProjectKnowledgeLocalization members. The attachment content field is
    /// the one field here that turns filtering, sorting and grouping off while staying searchable.
    /// </summary>
    public ProjectKnowledgeSchema Schema =>
        new("project-knowledge-query/v1",
        [
            Entity("project", "Projekt",
            [
                Field("id", "Projekt-ID", ProjectKnowledgeFieldType.Identifier),
                Field("name", "Projektname", ProjectKnowledgeFieldType.String, searchable: true),
                Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true),
                Field("requirementsEnabled", ProjectKnowledgeLocalization.RequirementsEnabled, ProjectKnowledgeFieldType.Boolean),
                Field("reviewsEnabled", ProjectKnowledgeLocalization.ReviewsEnabled, ProjectKnowledgeFieldType.Boolean),
                Field("testContainersEnabled", ProjectKnowledgeLocalization.TestContainersEnabled, ProjectKnowledgeFieldType.Boolean)
            ], operations: [ProjectKnowledgeOperation.List]),
            .. ProjectKnowledgeExtendedCatalog.StructuralEntities(),
            .. ProjectKnowledgeEnvironmentCatalog.Entities(),
            Entity("requirement", ProjectKnowledgeLocalization.Requirement,
            [
                .. CommonContentFields(),
                Field("documentId", ProjectKnowledgeLocalization.RequirementDocumentId, ProjectKnowledgeFieldType.Identifier)
            ], relationships: ["requirement_document", "test_case"]),
            Entity("test_unit", "Testeinheit", [
                .. CommonContentFields(),
                Field("isArchive", ProjectKnowledgeLocalization.Archive, ProjectKnowledgeFieldType.Boolean)
            ], relationships: ["planned_test_unit"]),
            Entity("test_case", ProjectKnowledgeLocalization.LibraryTestCase,
            [
                .. CommonContentFields(),
                Field("testUnitId", ProjectKnowledgeLocalization.TestUnitId, ProjectKnowledgeFieldType.Identifier),
                Field("isQuick", ProjectKnowledgeLocalization.QuickTest, ProjectKnowledgeFieldType.Boolean),
                Field("estimatedDurationSeconds", ProjectKnowledgeLocalization.EstimatedDurationSeconds, ProjectKnowledgeFieldType.Decimal),
                Field("prerequisites", ProjectKnowledgeLocalization.Prerequisites, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testSteps", ProjectKnowledgeLocalization.TestSteps, ProjectKnowledgeFieldType.String, searchable: true),
                Field("expectedResults", ProjectKnowledgeLocalization.ExpectedResults, ProjectKnowledgeFieldType.String, searchable: true)
            ], relationships: ["test_case_variant", "test_case_dependency", "planned_test_case_variant", "requirement", "test_result", "planned_test_case"]),
            Entity("test_case_variant", "Testfallvariante",
            [
                Field("id", "ID", ProjectKnowledgeFieldType.Identifier),
                Field("testCaseId", "Testfall-ID", ProjectKnowledgeFieldType.Identifier),
                Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
                Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("isPrimary", "Primärvariante", ProjectKnowledgeFieldType.Boolean),
                Field("prerequisites", ProjectKnowledgeLocalization.Prerequisites, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testSteps", ProjectKnowledgeLocalization.TestSteps, ProjectKnowledgeFieldType.String, searchable: true),
                Field("expectedResults", ProjectKnowledgeLocalization.ExpectedResults, ProjectKnowledgeFieldType.String, searchable: true)
            ], relationships: ["test_case", "planned_test_case_variant"]),
            Entity("test_plan", "Testplan", [
                .. CommonTitleFields(),
                Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true),
                Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testContainerId", ProjectKnowledgeLocalization.TestContainerId, ProjectKnowledgeFieldType.Identifier)
            ], relationships: ["test_container", "test_environment", "test_run", "planned_test_unit"]),
            Entity("test_run", "Testlauf", [
                .. CommonTitleFields(),
                Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier),
                Field("testEnvironmentId", ProjectKnowledgeLocalization.TestEnvironmentId, ProjectKnowledgeFieldType.Identifier),
                Field("startedUtc", ProjectKnowledgeLocalization.Started, ProjectKnowledgeFieldType.DateTime, filterable: true, sortable: true, groupable: true),
                Field("completedUtc", ProjectKnowledgeLocalization.TestRunCompleted, ProjectKnowledgeFieldType.DateTime, filterable: true, sortable: true, groupable: true),
                Field("isFinished", ProjectKnowledgeLocalization.TestRunIsFinished, ProjectKnowledgeFieldType.Boolean),
                Field("startedBy", ProjectKnowledgeLocalization.StartedBy, ProjectKnowledgeFieldType.String, searchable: true),
                Field("finishedBy", ProjectKnowledgeLocalization.FinishedBy, ProjectKnowledgeFieldType.String, searchable: true),
                Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true),
                Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("durationSeconds", ProjectKnowledgeLocalization.DurationSeconds, ProjectKnowledgeFieldType.Decimal)
            ], relationships: ["test_plan", "test_environment", "planned_test_unit", "planned_test_case", "planned_test_case_variant", "test_result"]),
            Entity("planned_test_case", "Geplanter Testfall", [
                .. CommonTitleFields(),
                Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier),
                Field("plannedTestUnitId", ProjectKnowledgeLocalization.PlannedTestUnitId, ProjectKnowledgeFieldType.Identifier),
                Field("testCaseId", "Bibliotheks-Testfall-ID", ProjectKnowledgeFieldType.Identifier),
                Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true)
            ], relationships: ["test_run", "planned_test_unit", "test_case", "planned_test_case_variant", "test_result"]),
            Entity("test_result", ProjectKnowledgeLocalization.TestResult, [
                Field("id", "ID", ProjectKnowledgeFieldType.Identifier),
                Field("outcome", ProjectKnowledgeLocalization.Outcome, ProjectKnowledgeFieldType.String, searchable: true),
                Field("outcomeMode", ProjectKnowledgeLocalization.OutcomeModeField, ProjectKnowledgeFieldType.String, searchable: true),
                Field("outcomeModeCode", ProjectKnowledgeLocalization.OutcomeModeCode, ProjectKnowledgeFieldType.String),
                Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                Field("testRunTitle", ProjectKnowledgeLocalization.TestRunTitle, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testRunCompletedUtc", ProjectKnowledgeLocalization.TestRunCompleted, ProjectKnowledgeFieldType.DateTime, filterable: true, sortable: true, groupable: true),
                Field("testRunIsFinished", ProjectKnowledgeLocalization.TestRunIsFinished, ProjectKnowledgeFieldType.Boolean),
                Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier),
                Field("testEnvironmentId", ProjectKnowledgeLocalization.TestEnvironmentId, ProjectKnowledgeFieldType.Identifier),
                Field("plannedTestCaseId", ProjectKnowledgeLocalization.PlannedTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("plannedTestCaseVariantId", ProjectKnowledgeLocalization.PlannedTestCaseVariantId, ProjectKnowledgeFieldType.Identifier),
                Field("testCaseId", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("testCaseTitle", ProjectKnowledgeLocalization.TestCaseTitle, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testCaseVariantId", ProjectKnowledgeLocalization.TestCaseVariantId, ProjectKnowledgeFieldType.Identifier),
                Field("testResultDefinitionId", ProjectKnowledgeLocalization.TestResultDefinitionId, ProjectKnowledgeFieldType.Identifier),
                Field("tester", ProjectKnowledgeLocalization.Tester, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerDisplayName", ProjectKnowledgeLocalization.TesterDisplayName, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerSamName", ProjectKnowledgeLocalization.TesterSamName, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerUserId", ProjectKnowledgeLocalization.TesterUserId, ProjectKnowledgeFieldType.Identifier),
                Field("testerIdentity", ProjectKnowledgeLocalization.TesterIdentity, ProjectKnowledgeFieldType.String, searchable: true),
                Field("startedUtc", ProjectKnowledgeLocalization.Started, ProjectKnowledgeFieldType.DateTime, filterable: true, sortable: true, groupable: true),
                Field("completedUtc", ProjectKnowledgeLocalization.Completed, ProjectKnowledgeFieldType.DateTime, filterable: true, sortable: true, groupable: true),
                Field("durationSeconds", ProjectKnowledgeLocalization.DurationSeconds, ProjectKnowledgeFieldType.Decimal),
                Field("resultNotes", ProjectKnowledgeLocalization.ResultNotes, ProjectKnowledgeFieldType.String, searchable: true),
                Field("resultsObtained", ProjectKnowledgeLocalization.ResultsObtained, ProjectKnowledgeFieldType.String, searchable: true)
            ], relationships: ["test_run", "planned_test_case", "planned_test_case_variant", "test_result_definition", "test_result_detail"]),
            Entity("defect_link", "Fehlerverweis", [
                Field("id", "ID", ProjectKnowledgeFieldType.Identifier),
                Field("displayId", "Externe ID", ProjectKnowledgeFieldType.String, searchable: true),
                Field("state", "Status", ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentType", ProjectKnowledgeLocalization.ParentType, ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("parentTitle", ProjectKnowledgeLocalization.ParentTitle, ProjectKnowledgeFieldType.String, searchable: true)
            ]),
            Entity("attachment", "Anhang", [
                Field("id", "ID", ProjectKnowledgeFieldType.Identifier),
                Field("name", "Dateiname", ProjectKnowledgeFieldType.String, filterable: true, sortable: true, groupable: true, searchable: true),
                Field("extension", "Dateiendung", ProjectKnowledgeFieldType.String, filterable: true, sortable: true, groupable: true, searchable: true),
                Field("byteLength", "Dateigröße", ProjectKnowledgeFieldType.Integer),
                Field("parentType", "Objekttyp", ProjectKnowledgeFieldType.String, filterable: true, sortable: true, groupable: true, searchable: true),
                Field("parentId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("parentTitle", ProjectKnowledgeLocalization.ParentTitle, ProjectKnowledgeFieldType.String, searchable: true),
                Field("content", "Extrahierter Inhalt", ProjectKnowledgeFieldType.String, filterable: false, sortable: false, groupable: false, searchable: true)
            ]),
            .. ProjectKnowledgeExtendedCatalog.ExecutionDetailEntities(),
            .. ProjectKnowledgeHistoryCatalog.Entities(),
            .. ProjectKnowledgeFailureClusterCatalog.Entities(),
            .. ProjectKnowledgeFailureRecurrenceCatalog.Entities(),
            .. ProjectKnowledgeReleaseRiskCatalog.Entities(),
            .. ProjectKnowledgeReleaseRiskCounterfactualCatalog.Entities(),
            .. ProjectKnowledgeBlindSpotCatalog.Entities(),
            .. ProjectKnowledgeReleaseContextCatalog.Entities(),
            .. ProjectKnowledgeChangeIntelligenceCatalog.Entities(),
            .. ProjectKnowledgeExtendedCatalog.DynamicContentEntities(),
            .. ProjectKnowledgeGovernanceCatalog.Entities()
        ]);

    /// <summary>
    /// Wraps the definition constructor so that each entity only states what differs from the
    /// defaults. A null operations argument becomes StandardOperations and a null relationships
    /// argument becomes an empty list, so the definition never receives null for either.
    /// Sensitivity is fixed at Confidential for every entity built here, with no parameter to
    /// change it. For example, Entity("defect_link", ..., fields) gets Count, List, Search and
    /// Group with no relationships, while the project entity passes [List] and keeps only that.
    /// </summary>
    private static ProjectKnowledgeEntityDefinition Entity(
        string name,
        string displayName,
        IReadOnlyList<ProjectKnowledgeFieldDefinition> fields,
        IReadOnlyList<ProjectKnowledgeOperation>? operations = null,
        IReadOnlyList<string>? relationships = null) =>
        new(name, displayName, fields, operations ?? StandardOperations,
            relationships ?? [], AiSensitivity.Confidential);

    /// <summary>
    /// The parameter order here differs from the constructor's: searchable comes first in this
    /// helper but last in the constructor call, so reordering either side silently swaps flags. By
    /// default a field is filterable, sortable and groupable but not searchable, whatever its type.
    /// For example, Field("name", ..., String, searchable: true) becomes new("name", ..., String,
    /// true, true, true, true). The attachment content field, with the three flags false and
    /// searchable true, becomes (false, false, false, true).
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type,
        bool searchable = false,
        bool filterable = true,
        bool sortable = true,
        bool groupable = true) =>
        new(name, displayName, type, filterable, sortable, groupable, searchable);

    /// <summary>
    /// Shared id and title definitions, returned as a new list on each call. test_plan, test_run
    /// and planned_test_case start with these, and CommonContentFields builds on them, so a change
    /// here reaches all six entities that use either helper. Here id uses the localized label,
    /// unlike the entities that write their own id field with a literal display name.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFieldDefinition> CommonTitleFields() =>
    [
        Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
        Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true)
    ];

    /// <summary>
    /// Title fields followed by searchable visualPath and description, used by requirement,
    /// test_unit and test_case. Spreading keeps the order id, title, visualPath, description ahead
    /// of each entity's own fields. Adding a field here gives it to all three entities at once. If
    /// an entity already declares a field of that name, the entity would end up with two
    /// definitions of it, since nothing here removes duplicates.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFieldDefinition> CommonContentFields() =>
    [
        .. CommonTitleFields(),
        Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
        Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true)
    ];
}
