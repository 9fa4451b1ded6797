/*
 * Defines the entity catalog that the project-knowledge assistant queries, and the exception type
 * used to report query errors. Three public methods each return a new array of entity definitions,
 * split into structural, execution-detail and dynamic-content sets. They build most entries
 * through the private Entity and Field helpers, and most structural entries start from
 * ContentFields. Entity attaches the one shared StandardOperations list and classes the entity
 * Internal unless told otherwise, and Field marks every field filterable, groupable and
 * selectable. Relationships are plain entity-name strings that nothing here checks against the
 * catalog. The only state is the static read-only operations list, so the methods can be called in
 * any order and any number of times.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Exception type for project-knowledge queries; Errors carries the individual messages so a caller
/// can report each one rather than a single combined text.
/// </summary>
public sealed class ProjectKnowledgeQueryException : Exception
{
    /// <summary>
    /// The message is the errors joined by a single space, so ["Unknown field.", "Bad filter."]
    /// becomes "Unknown field. Bad filter.", and an empty list gives an empty message. Message is
    /// fixed at construction, but Errors keeps the same list reference that was passed in. If a
    /// caller later changes a mutable list, Errors shows the change and Message does not. When an
    /// inner exception is given, it is passed to the base unchanged so the underlying cause stays
    /// available.
    /// </summary>
    public ProjectKnowledgeQueryException(IReadOnlyList<string> errors, Exception? innerException = null)
        : base(string.Join(" ", errors), innerException) => Errors = errors;

    /// <summary>
    /// Wraps the single message in a one-element collection and delegates to the list constructor.
    /// Errors therefore has exactly one entry, and Message equals that text unchanged, because
    /// joining one item adds no separator. A handler can read Errors the same way whether the
    /// exception was raised with one message or with many.
    /// </summary>
    public ProjectKnowledgeQueryException(string error, Exception? innerException = null)
        : this([error], innerException)
    {
    }

    /// <summary>
    /// Read-only list of error messages.
    /// </summary>
    public IReadOnlyList<string> Errors { get; }
}

/// <summary>
/// Static catalog of the structural, execution-detail and dynamic-content entities the assistant
/// may query. Each method builds new arrays on every call, so callers get fresh lists but the same
/// shared StandardOperations instance.
/// </summary>
internal static class ProjectKnowledgeExtendedCatalog
{
    /// <summary>
    /// Shared by every entity built through Entity(): count, list, search and group. Entities that
    /// must allow fewer operations construct ProjectKnowledgeEntityDefinition directly instead.
    /// </summary>
    private static readonly IReadOnlyList<ProjectKnowledgeOperation> StandardOperations =
        new[] { ProjectKnowledgeOperation.Count, ProjectKnowledgeOperation.List, ProjectKnowledgeOperation.Search, ProjectKnowledgeOperation.Group };

    /// <summary>
    /// Folders, documents, containers, environments, planned units and planned case variants. All
    /// but the variant start from ContentFields, so they always expose id, title, visualPath and
    /// description ahead of their own fields.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> StructuralEntities()
    {
        // Six entries. None passes a sensitivity, so all are classed Internal and get count, list,
        // search and group. Each relationship array names other entities by their string name
        // only. For example, requirement_folder points to requirement_document,
        // requirement_document points back to requirement_folder, and planned_test_unit lists four
        // names. The names are not resolved here, so renaming an entity means updating every
        // string that mentions it. The container's three Boolean flags and all parent or link
        // identifiers stay unsearchable, so text search reaches only the string fields. The
        // variant lists its fields by hand, with description placed after isPrimary rather than in
        // the content-field order.
        return new[]
        {
            Entity("requirement_folder", ProjectKnowledgeLocalization.RequirementFolder, ContentFields(
                Field("parentFolderId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier)),
                new[] { "requirement_document" }), Entity("requirement_document", ProjectKnowledgeLocalization.RequirementDocument, ContentFields(
                Field("folderId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier)),
                new[] { "requirement_folder", "requirement" }), Entity("test_container", ProjectKnowledgeLocalization.TestContainer, ContentFields(
                Field("parentContainerId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("isActive", ProjectKnowledgeLocalization.Active, ProjectKnowledgeFieldType.Boolean),
                Field("isArchive", ProjectKnowledgeLocalization.Archive, ProjectKnowledgeFieldType.Boolean),
                Field("isPackage", ProjectKnowledgeLocalization.Package, ProjectKnowledgeFieldType.Boolean)),
                new[] { "test_plan" }), Entity("test_environment", ProjectKnowledgeLocalization.TestEnvironment, ContentFields(
                Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier)),
                new[] { "test_plan", "test_run" }), Entity("planned_test_unit", ProjectKnowledgeLocalization.PlannedTestUnit, ContentFields(
                Field("parentPlannedTestUnitId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                Field("testPlanId", ProjectKnowledgeLocalization.TestPlanId, ProjectKnowledgeFieldType.Identifier),
                Field("testUnitId", ProjectKnowledgeLocalization.TestUnitId, ProjectKnowledgeFieldType.Identifier)),
                new[] { "test_run", "test_plan", "test_unit", "planned_test_case" }), Entity("planned_test_case_variant", ProjectKnowledgeLocalization.PlannedTestCaseVariant, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
                Field("plannedTestCaseId", ProjectKnowledgeLocalization.PlannedTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                Field("testCaseId", ProjectKnowledgeLocalization.TestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("testCaseVariantId", ProjectKnowledgeLocalization.TestCaseVariantId, ProjectKnowledgeFieldType.Identifier),
                Field("visualPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("isPrimary", ProjectKnowledgeLocalization.PrimaryVariant, ProjectKnowledgeFieldType.Boolean),
                Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, searchable: true),
                Field("prerequisites", ProjectKnowledgeLocalization.Prerequisites, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testSteps", ProjectKnowledgeLocalization.TestSteps, ProjectKnowledgeFieldType.String, searchable: true),
                Field("expectedResults", ProjectKnowledgeLocalization.ExpectedResults, ProjectKnowledgeFieldType.String, searchable: true)
            }, new[] { "test_case", "test_case_variant", "planned_test_case", "test_run", "test_result", "test_result_detail" })
        };
    }

    /// <summary>
    /// Result definitions and result details. These list every field explicitly because neither has
    /// the shared visualPath/description shape.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> ExecutionDetailEntities()
    {
        // Both entries go through Entity without a sensitivity, so they are Internal with the four
        // standard operations. They point at each other: the definition lists test_result_detail
        // and the detail lists test_result_definition, and the detail's testResultDefinitionId
        // field holds that link as an Identifier. The definition's name field reuses the Title
        // display name, so it is labelled as a title. The definition's numeric and cumulation
        // values are Integer, durationSeconds is Decimal, and the two timestamps are DateTime.
        // None of those is searchable, so text search on a detail covers only its string fields,
        // such as value, outcome and the tester names.
        return new[]
        {
            Entity("test_result_definition", ProjectKnowledgeLocalization.TestResultDefinition, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
                Field("shortName", ProjectKnowledgeLocalization.ShortName, ProjectKnowledgeFieldType.String, searchable: true),
                Field("mode", ProjectKnowledgeLocalization.OutcomeModeField, ProjectKnowledgeFieldType.String, searchable: true),
                Field("numericValue", ProjectKnowledgeLocalization.NumericValue, ProjectKnowledgeFieldType.Integer),
                Field("cumulationMinValue", ProjectKnowledgeLocalization.CumulationMinimum, ProjectKnowledgeFieldType.Integer),
                Field("cumulationMaxValue", ProjectKnowledgeLocalization.CumulationMaximum, ProjectKnowledgeFieldType.Integer),
                Field("isSelectable", ProjectKnowledgeLocalization.Selectable, ProjectKnowledgeFieldType.Boolean)
            }, new[] { "test_result", "test_result_detail" }), Entity("test_result_detail", ProjectKnowledgeLocalization.TestResultDetail, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("value", ProjectKnowledgeLocalization.Value, ProjectKnowledgeFieldType.String, searchable: true),
                Field("cellValues", ProjectKnowledgeLocalization.CellValues, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testResultId", ProjectKnowledgeLocalization.TestResultId, ProjectKnowledgeFieldType.Identifier),
                Field("plannedTestCaseId", ProjectKnowledgeLocalization.PlannedTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("plannedTestCaseVariantId", ProjectKnowledgeLocalization.PlannedTestCaseVariantId, ProjectKnowledgeFieldType.Identifier),
                Field("quickRowId", ProjectKnowledgeLocalization.QuickRowId, ProjectKnowledgeFieldType.Identifier),
                Field("testResultDefinitionId", ProjectKnowledgeLocalization.TestResultDefinitionId, ProjectKnowledgeFieldType.Identifier),
                Field("outcome", ProjectKnowledgeLocalization.Outcome, ProjectKnowledgeFieldType.String, searchable: true),
                Field("outcomeMode", ProjectKnowledgeLocalization.OutcomeModeField, ProjectKnowledgeFieldType.String, searchable: true),
                Field("tester", ProjectKnowledgeLocalization.Tester, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerDisplayName", ProjectKnowledgeLocalization.TesterDisplayName, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerSamName", ProjectKnowledgeLocalization.TesterSamName, ProjectKnowledgeFieldType.String, searchable: true),
                Field("testerUserId", ProjectKnowledgeLocalization.TesterUserId, ProjectKnowledgeFieldType.Identifier),
                Field("testerIdentity", ProjectKnowledgeLocalization.TesterIdentity, ProjectKnowledgeFieldType.String, searchable: true),
                Field("startedUtc", ProjectKnowledgeLocalization.Started, ProjectKnowledgeFieldType.DateTime),
                Field("completedUtc", ProjectKnowledgeLocalization.Completed, ProjectKnowledgeFieldType.DateTime),
                Field("durationSeconds", ProjectKnowledgeLocalization.DurationSeconds, ProjectKnowledgeFieldType.Decimal)
            }, new[] { "test_result", "planned_test_case_variant", "test_result_definition" })
        };
    }

    /// <summary>
    /// Attributes, quick rows, reviews, dependencies, change logs and search hits. Sensitivity
    /// differs per entry: attributes, reviews and search hits are Confidential, change logs
    /// Restricted, the rest default to Internal.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> DynamicContentEntities()
    {
        // Seven entries. Six go through Entity and offer count, list, search and group.
        // project_search_result is built directly with Search as its only operation, so it cannot
        // be counted, listed or grouped, and it passes Confidential positionally as the last
        // constructor argument. quick_row types id as String and keeps Identifier for rowId.
        // Display names repeat across fields: test_case_dependency labels both sourcePath and
        // targetPath as VisualPath, and change_log labels objectType and objectId with the
        // parent-type and parent-id texts, so only the field name tells them apart. Only
        // test_case_dependency declares a relationship.
        return new[]
        {
            Entity("custom_attribute", ProjectKnowledgeLocalization.CustomAttribute, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, searchable: true),
                Field("value", ProjectKnowledgeLocalization.Value, ProjectKnowledgeFieldType.String, searchable: true),
                Field("fieldType", ProjectKnowledgeLocalization.FieldType, ProjectKnowledgeFieldType.String, searchable: true),
                Field("category", ProjectKnowledgeLocalization.Category, ProjectKnowledgeFieldType.String, searchable: true),
                Field("isInherited", ProjectKnowledgeLocalization.Inherited, ProjectKnowledgeFieldType.Boolean),
                Field("parentType", ProjectKnowledgeLocalization.ParentType, ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("parentTitle", ProjectKnowledgeLocalization.ParentTitle, ProjectKnowledgeFieldType.String, searchable: true)
            }, Array.Empty<string>(), sensitivity: SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Confidential), Entity("quick_row", ProjectKnowledgeLocalization.QuickRow, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id,
                      ProjectKnowledgeFieldType.String),
                Field("rowId", ProjectKnowledgeLocalization.QuickRowId,
                      ProjectKnowledgeFieldType.Identifier),
                Field("scope", ProjectKnowledgeLocalization.Scope,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("values", ProjectKnowledgeLocalization.CellValues,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentType", ProjectKnowledgeLocalization.ParentType,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentId", ProjectKnowledgeLocalization.ParentId,
                      ProjectKnowledgeFieldType.Identifier),
                Field("parentTitle", ProjectKnowledgeLocalization.ParentTitle,
                      ProjectKnowledgeFieldType.String, searchable: true)
            }, Array.Empty<string>()), Entity("review", ProjectKnowledgeLocalization.Review, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("state", ProjectKnowledgeLocalization.State, ProjectKnowledgeFieldType.String, searchable: true),
                Field("previousState", ProjectKnowledgeLocalization.PreviousState, ProjectKnowledgeFieldType.String, searchable: true),
                Field("comment", ProjectKnowledgeLocalization.Comment, ProjectKnowledgeFieldType.String, searchable: true),
                Field("reviewedUtc", ProjectKnowledgeLocalization.Reviewed, ProjectKnowledgeFieldType.DateTime),
                Field("reviewer", ProjectKnowledgeLocalization.Reviewer, ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentType", ProjectKnowledgeLocalization.ParentType, ProjectKnowledgeFieldType.String, searchable: true),
                Field("parentId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
                Field("parentTitle", ProjectKnowledgeLocalization.ParentTitle, ProjectKnowledgeFieldType.String, searchable: true)
            }, Array.Empty<string>(), sensitivity: SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Confidential), Entity("dependency", ProjectKnowledgeLocalization.Dependency, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("testRunId", ProjectKnowledgeLocalization.TestRunId, ProjectKnowledgeFieldType.Identifier),
                Field("sourcePlannedTestCaseId", ProjectKnowledgeLocalization.SourceTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("sourceTitle", ProjectKnowledgeLocalization.SourceTestCase, ProjectKnowledgeFieldType.String, searchable: true),
                Field("dependsOnPlannedTestCaseId", ProjectKnowledgeLocalization.TargetTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("dependsOnTitle", ProjectKnowledgeLocalization.TargetTestCase, ProjectKnowledgeFieldType.String, searchable: true),
                Field("rule", ProjectKnowledgeLocalization.DependencyRule, ProjectKnowledgeFieldType.Integer)
            }, Array.Empty<string>()), Entity("test_case_dependency", ProjectKnowledgeLocalization.LibraryTestCaseDependency, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("sourceTestCaseId", ProjectKnowledgeLocalization.SourceLibraryTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("sourceTitle", ProjectKnowledgeLocalization.SourceLibraryTestCase, ProjectKnowledgeFieldType.String, searchable: true),
                Field("sourcePath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("targetTestCaseId", ProjectKnowledgeLocalization.TargetLibraryTestCaseId, ProjectKnowledgeFieldType.Identifier),
                Field("targetTitle", ProjectKnowledgeLocalization.TargetLibraryTestCase, ProjectKnowledgeFieldType.String, searchable: true),
                Field("targetPath", ProjectKnowledgeLocalization.VisualPath, ProjectKnowledgeFieldType.String, searchable: true),
                Field("rule", ProjectKnowledgeLocalization.DependencyRule, ProjectKnowledgeFieldType.Integer),
                Field("orderPosition", ProjectKnowledgeLocalization.OrderPosition, ProjectKnowledgeFieldType.Integer)
            }, new[] { "test_case" }), Entity("change_log", ProjectKnowledgeLocalization.ChangeLog, new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
                Field("changedUtc", ProjectKnowledgeLocalization.Changed, ProjectKnowledgeFieldType.DateTime),
                Field("changedBy", ProjectKnowledgeLocalization.ChangedBy, ProjectKnowledgeFieldType.String, searchable: true),
                Field("operation", ProjectKnowledgeLocalization.Operation, ProjectKnowledgeFieldType.String, searchable: true),
                Field("objectType", ProjectKnowledgeLocalization.ParentType, ProjectKnowledgeFieldType.String, searchable: true),
                Field("objectId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier)
            }, Array.Empty<string>(), sensitivity: SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Restricted), new ProjectKnowledgeEntityDefinition("project_search_result",
                                                             ProjectKnowledgeLocalization.ProjectSearchResult,
                                                             new[]
            {
                Field("id", ProjectKnowledgeLocalization.Id,
                      ProjectKnowledgeFieldType.Identifier),
                Field("entity", ProjectKnowledgeLocalization.ParentType,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("title", ProjectKnowledgeLocalization.Title,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("summary", ProjectKnowledgeLocalization.Summary,
                      ProjectKnowledgeFieldType.String, searchable: true),
                Field("searchText", ProjectKnowledgeLocalization.SearchText,
                      ProjectKnowledgeFieldType.String, searchable: true)
            },
                                                             new[] { ProjectKnowledgeOperation.Search },
                                                             Array.Empty<string>(),
                                                             SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Confidential)
        };
    }

    /// <summary>
    /// Builds an entity with the standard four operations. Sensitivity defaults to Internal, so any
    /// entity holding more sensitive data must pass it explicitly or it will be classed Internal.
    /// </summary>
    private static ProjectKnowledgeEntityDefinition Entity(string name,
                                                          string displayName,
                                                          IReadOnlyList<ProjectKnowledgeFieldDefinition> fields,
                                                          IReadOnlyList<string> relationships,
                                                          SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity sensitivity = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Internal)
    {
        // Every entity built here receives the same StandardOperations object, not its own copy.
        // Fields and relationships are passed through exactly as the caller built them. The
        // argument order is name, display name, fields, operations, relationships, sensitivity,
        // the same order the direct construction of project_search_result uses. To give one entity
        // different operations, construct it directly as that entry does, instead of changing the
        // shared list, which every other entity would also see.
        return new ProjectKnowledgeEntityDefinition(
            name,
            displayName,
            fields,
            StandardOperations,
            relationships,
            sensitivity);
    }

    /// <summary>
    /// Prepends the four common content fields to the given extras. The order is fixed: common
    /// fields first, extras after, so field order in the definition matches this list. An empty
    /// call yields just the four common fields.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFieldDefinition> ContentFields(
        params ProjectKnowledgeFieldDefinition[] additionalFields)
    {
        // A new list is built on each call, so two entities never share a field list. For example,
        // ContentFields with the single parentFolderId field gives five fields in this order: id,
        // title, visualPath, description, parentFolderId. Of the four common fields, only id is
        // left unsearchable, as an Identifier. Title, visualPath and description all take part in
        // text search for every entity built this way.
        var fields = new List<ProjectKnowledgeFieldDefinition>
        {
            Field("id", ProjectKnowledgeLocalization.Id,
                  ProjectKnowledgeFieldType.Identifier),
            Field("title", ProjectKnowledgeLocalization.Title,
                  ProjectKnowledgeFieldType.String, searchable: true),
            Field("visualPath", ProjectKnowledgeLocalization.VisualPath,
                  ProjectKnowledgeFieldType.String, searchable: true),
            Field("description", ProjectKnowledgeLocalization.Description,
                  ProjectKnowledgeFieldType.String, searchable: true)
        };
        // Extras are appended without a duplicate check; passing a field named id, title,
        // visualPath or description here would yield two fields with the same name.
        fields.AddRange(additionalFields);
        // The list is returned through the read-only interface, and Entity passes it on unchanged
        // as the entity's fields.
        return fields;
    }

    /// <summary>
    /// Every field built here is filterable, groupable and selectable; only searchability varies,
    /// and it is off unless requested. String fields meant for text search must pass searchable:
    /// true.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(string name,
                                                         string displayName,
                                                         ProjectKnowledgeFieldType type,
                                                         bool searchable = false)
    {
        // The four flags are set with named arguments, so their meaning does not depend on the
        // constructor's parameter order. For example, Field("isActive", ..., Boolean) yields a
        // field that is filterable, groupable and selectable but not searchable, while
        // Field("title", ..., String, searchable: true) differs only in that last flag. Every
        // searchable field in this catalog is a String; identifiers, numbers, Booleans and
        // timestamps all keep the false default.
        return new ProjectKnowledgeFieldDefinition(
            name,
            displayName,
            type,
            filterable: true,
            groupable: true,
            selectable: true,
            searchable: searchable);
    }
}
