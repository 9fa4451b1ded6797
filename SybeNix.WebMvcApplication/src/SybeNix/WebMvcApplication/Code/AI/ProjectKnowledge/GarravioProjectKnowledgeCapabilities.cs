/*
 * Static catalog of the entity names and directed source-to-target links that the project
 * knowledge layer accepts. Entities is a flat list of snake_case names, Relationships holds key
 * pairs built through the private Relation helper, and SupportsRelationship answers whether a
 * given pair appears in that list. Both collections are built once, when the class is first used,
 * and are exposed read-only. The entity list is not consulted when a relationship is checked, so a
 * pair is supported only if it is written out in Relationships.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public static class GarravioProjectKnowledgeCapabilities
{
    /// <summary>
    /// Every entity name the catalog exposes, including many with no entry in Relationships, such
    /// as attachment or change_log. Names use the same lower snake_case as the relationship keys.
    /// </summary>
    public static IReadOnlyCollection<string> Entities { get; } =
    [
        "project",
        "requirement_folder",
        "requirement_document",
        "requirement",
        "test_unit",
        "test_case",
        "test_case_variant",
        "test_container",
        "test_plan",
        "test_environment_policy",
        "predefined_test_environment",
        "test_environment",
        "test_run",
        "test_run_history",
        "test_case_history",
        "test_failure_cluster",
        "test_failure_recurrence",
        "release_risk_signal",
        "release_risk_counterfactual",
        "blind_spot_signal",
        "release_context",
        "change_manifest",
        "change_mapping",
        "change_impact",
        "planned_test_unit",
        "planned_test_case",
        "planned_test_case_variant",
        "test_result_definition",
        "test_result",
        "test_result_detail",
        "custom_attribute",
        "quick_row",
        "defect_link",
        "review",
        "dependency",
        "test_case_dependency",
        "change_log",
        "project_user",
        "project_user_group",
        "project_configuration",
        "email_template",
        "project_object_permission",
        "project_search_result",
        "attachment"
    ];

    /// <summary>
    /// Scans Relationships in order and returns true at the first entry whose source and target
    /// both match, ignoring case. Direction matters: ("Test_Run", "TEST_PLAN") is true because that
    /// pair is listed, while ("test_result", "test_case") is false because only test_case to
    /// test_result appears. Unknown or null names find no match and give false.
    /// </summary>
    public static bool SupportsRelationship(string sourceEntity, string targetEntity) =>
        Relationships.Any(relationship =>
            string.Equals(relationship.SourceEntity, sourceEntity,
                StringComparison.OrdinalIgnoreCase)
            && string.Equals(relationship.TargetEntity, targetEntity,
                StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Shorthand that keeps the Relationships initializer readable; it only wraps the two names in
    /// a key record.
    /// </summary>
    private static ProjectKnowledgeRelationshipKey Relation(string sourceEntity, string targetEntity) =>
        new(sourceEntity, targetEntity);

    /// <summary>
    /// Each entry is directed. A link that has to be traversable both ways needs two entries, one
    /// per direction, as most links here have.
    /// </summary>
    public static IReadOnlyCollection<ProjectKnowledgeRelationshipKey> Relationships { get; } =
    [
        Relation("requirement_folder", "requirement_document"),
        Relation("requirement_document", "requirement_folder"),
        Relation("requirement_document", "requirement"),
        Relation("requirement", "requirement_document"),
        Relation("requirement", "test_case"),
        Relation("test_case", "requirement"),
        Relation("test_unit", "planned_test_unit"),
        Relation("planned_test_unit", "test_unit"),
        Relation("test_case", "test_case_variant"),
        Relation("test_case_variant", "test_case"),
        Relation("test_case", "test_case_dependency"),
        Relation("test_case_dependency", "test_case"),
        Relation("test_case", "planned_test_case_variant"),
        Relation("planned_test_case_variant", "test_case"),
        Relation("test_case_variant", "planned_test_case_variant"),
        Relation("planned_test_case_variant", "test_case_variant"),
        Relation("test_case", "planned_test_case"),
        Relation("planned_test_case", "test_case"),
        Relation("test_container", "test_plan"),
        Relation("test_plan", "test_container"),
        Relation("test_plan", "test_environment"),
        Relation("test_environment", "test_plan"),
        Relation("test_plan", "test_run"),
        Relation("test_run", "test_plan"),
        Relation("test_plan", "planned_test_unit"),
        Relation("planned_test_unit", "test_plan"),
        Relation("test_environment", "test_run"),
        Relation("test_run", "test_environment"),
        Relation("test_run", "planned_test_unit"),
        Relation("planned_test_unit", "test_run"),
        Relation("test_run", "planned_test_case"),
        Relation("planned_test_case", "test_run"),
        Relation("planned_test_unit", "planned_test_case"),
        Relation("planned_test_case", "planned_test_unit"),
        Relation("test_run", "planned_test_case_variant"),
        Relation("planned_test_case_variant", "test_run"),
        Relation("planned_test_case", "planned_test_case_variant"),
        Relation("planned_test_case_variant", "planned_test_case"),
        Relation("test_case", "test_result"),
        Relation("test_run", "test_result"),
        Relation("test_result", "test_run"),
        Relation("planned_test_case", "test_result"),
        Relation("test_result", "planned_test_case"),
        Relation("planned_test_case_variant", "test_result"),
        Relation("test_result", "planned_test_case_variant"),
        Relation("test_result_definition", "test_result"),
        Relation("test_result", "test_result_definition"),
        Relation("test_result", "test_result_detail"),
        Relation("test_result_detail", "test_result"),
        Relation("planned_test_case_variant", "test_result_detail"),
        Relation("test_result_detail", "planned_test_case_variant"),
        Relation("test_result_definition", "test_result_detail"),
        Relation("test_result_detail", "test_result_definition")
    ];
}
