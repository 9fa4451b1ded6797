using System.Globalization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectOperations;

/// <summary>
/// The document kinds and relation targets of the knowledge records that project operations read
/// (failure clusters and recurrences), and the entity ids of their relation targets.
/// </summary>
public static class ProjectOperationRegistry
{
    public const string TestFailureClusterDocumentKind = "test_failure_cluster";
    public const string TestFailureRecurrenceDocumentKind = "test_failure_recurrence";

    /// <summary>A cluster relates to the test case of a test plan it failed in.</summary>
    public const string TestFailureClusterRelationTargetType = "test_plan_test_case";

    /// <summary>
    /// The entity id "planId:caseId" of a test case in a test plan; null when either is missing or
    /// not positive.
    /// </summary>
    public static string? TryCreateEntityId(long? testPlanId, long? testCaseId) =>
        testPlanId > 0 && testCaseId > 0
            ? string.Create(CultureInfo.InvariantCulture, $"{testPlanId}:{testCaseId}")
            : null;
}
