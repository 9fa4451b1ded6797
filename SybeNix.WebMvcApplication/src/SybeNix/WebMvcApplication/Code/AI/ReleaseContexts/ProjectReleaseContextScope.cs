/*
 * Pairs a project release context with the ids of the test plans, test runs and requirements that
 * are visible in it.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;

public sealed record ProjectReleaseContextScope(
  ProjectReleaseContext Context,
  IReadOnlyList<int> VisibleTestPlanIds,
  IReadOnlyList<int> VisibleTestRunIds,
  IReadOnlyList<int> VisibleRequirementIds);
