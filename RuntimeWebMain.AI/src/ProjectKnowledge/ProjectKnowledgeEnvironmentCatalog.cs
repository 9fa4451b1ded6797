/*
 * Builds the definitions of the two test-environment entities: the environment policy and the
 * predefined test environment. Each definition lists the entity's fields, the operations it allows
 * and an Internal sensitivity. Entities constructs the definitions anew on each call, and the
 * Field helper sets the capabilities shared by every field.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

internal static class ProjectKnowledgeEnvironmentCatalog
{
    /// <summary>
    /// The shared operation set (count, list, search and group), held as a single instance that the
    /// predefined-environment entity reuses.
    /// </summary>
    private static readonly IReadOnlyList<ProjectKnowledgeOperation> StandardOperations = [
        ProjectKnowledgeOperation.Count,
        ProjectKnowledgeOperation.List,
        ProjectKnowledgeOperation.Search,
        ProjectKnowledgeOperation.Group];

    /// <summary>
    /// Returns the two definitions in a fixed order: the policy first, then the predefined
    /// environment.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities()
    {
        // The policy entity allows only List, so it cannot be counted, searched or grouped, and
        // none of its fields is searchable. The predefined environment makes only its name and
        // description searchable.
        return [
            new ProjectKnowledgeEntityDefinition(
                "test_environment_policy",
                ProjectKnowledgeLocalization.TestEnvironmentPolicy,
                [
                    Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier, false),
                    Field("allowOnlyOneActiveTestRunPerTestEnvironment", ProjectKnowledgeLocalization.AllowOnlyOneActiveTestRunPerTestEnvironment, ProjectKnowledgeFieldType.Boolean, false),
                    Field("allowDisablingTestEnvironments", ProjectKnowledgeLocalization.AllowDisablingTestEnvironments, ProjectKnowledgeFieldType.Boolean, false),
                    Field("explicitAssignmentCount", ProjectKnowledgeLocalization.ExplicitEnvironmentAssignmentCount, ProjectKnowledgeFieldType.Integer, false),
                    Field("environmentsWithMultipleActiveRuns", ProjectKnowledgeLocalization.EnvironmentsWithMultipleActiveRuns, ProjectKnowledgeFieldType.Integer, false),
                    Field("activeRunsInConflictingEnvironments", ProjectKnowledgeLocalization.ActiveRunsInConflictingEnvironments, ProjectKnowledgeFieldType.Integer, false)],
                [ProjectKnowledgeOperation.List],
                [],
                AiSensitivity.Internal),
            new ProjectKnowledgeEntityDefinition(
                "predefined_test_environment",
                ProjectKnowledgeLocalization.PredefinedTestEnvironment,
                [
                    Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier, false),
                    Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, true),
                    Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, true),
                    Field("orderPosition", ProjectKnowledgeLocalization.OrderPosition, ProjectKnowledgeFieldType.Integer, false)],
                StandardOperations,
                [],
                AiSensitivity.Internal)];
    }

    /// <summary>
    /// The searchable flag defaults to false. The catalog still passes it explicitly for every
    /// field.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type,
        bool searchable = false)
    {
        // Every field is filterable, sortable and groupable, whatever its type. Only searchability
        // varies from field to field.
        return new ProjectKnowledgeFieldDefinition(
            name,
            displayName,
            type,
            Filterable: true,
            Sortable: true,
            Groupable: true,
            Searchable: searchable);
    }
}
