/*
 * Result of test-planning materialization: per-release-context drafts plus the test plans shown as
 * packages.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestPlanning;
public sealed record ProjectAiTestPlanMaterializedContext(bool StoredReleaseContextsAreValid,IReadOnlyList<ProjectAiTestPlanMaterializedReleaseContext> ReleaseContexts,IReadOnlyList<ProjectAiTestPlanVisiblePackage> VisiblePackages);
