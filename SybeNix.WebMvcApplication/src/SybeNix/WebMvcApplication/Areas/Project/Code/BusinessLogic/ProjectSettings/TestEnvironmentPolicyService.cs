/*
 * Reads and updates two per-project test-environment flags. Changes are allowed only when
 * PredefinedTestEnvironmentService.CanManage allows them. GetState pairs the stored flags with an
 * impact summary that is recomputed on every call by walking the project's test containers, test
 * plans and test environments. Update checks permission, writes and stores the settings only when
 * a flag differs, and then returns the freshly recomputed state with a result code.
 */
using ProjectEntity = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>
/// Counts three things: containers and plans with explicit environment settings, environments with
/// more than one active run, and the total active runs in those environments.
/// </summary>
public sealed record TestEnvironmentPolicyImpact(
    int ExplicitAssignmentCount,
    int EnvironmentsWithMultipleActiveRuns,
    int ActiveRunsInConflictingEnvironments);

public sealed record TestEnvironmentPolicyState(
    bool AllowOnlyOneActiveTestRunPerTestEnvironment,
    bool AllowDisablingTestEnvironments,
    TestEnvironmentPolicyImpact Impact);

public sealed record TestEnvironmentPolicyResult(
    TestEnvironmentPolicyCode Code,
    TestEnvironmentPolicyState State,
    bool WasChanged)
{
    public static TestEnvironmentPolicyResult Success(TestEnvironmentPolicyState state, bool changed)
        => new(TestEnvironmentPolicyCode.Succeeded, state, changed);
    /// <summary>
    /// Failure always reports WasChanged as false.
    /// </summary>
    public static TestEnvironmentPolicyResult Failure(TestEnvironmentPolicyCode code, TestEnvironmentPolicyState state)
        => new(code, state, false);
}

/// <summary>
/// Coordinates project-specific test-environment policy.
/// </summary>
public sealed class TestEnvironmentPolicyService
{
    /// <summary>
    /// One shared static instance, used here only for its CanManage check.
    /// </summary>
    private static readonly PredefinedTestEnvironmentService PermissionService = new PredefinedTestEnvironmentService();

    public bool CanUpdate(ProjectEntity project, User? user) => PermissionService.CanManage(project, user);

    public TestEnvironmentPolicyState GetState(ProjectEntity project)
        => new(
            project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment,
            project.Settings.AllowDisablingTestEnvironments,
            CreateImpact(project));

    public TestEnvironmentPolicyResult Update(
       ProjectEntity project,
       User? user,
       bool allowOnlyOneActiveTestRunPerTestEnvironment,
       bool allowDisablingTestEnvironments)
    {
        if (!CanUpdate(project, user)) {
            // A denied caller still gets the current state, with WasChanged false.
            return TestEnvironmentPolicyResult.Failure(TestEnvironmentPolicyCode.Denied, GetState(project));
        }

        // Store runs only when at least one flag differs, so resubmitting the same values writes
        // nothing and reports WasChanged false.
        var changed = project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment != allowOnlyOneActiveTestRunPerTestEnvironment
            || project.Settings.AllowDisablingTestEnvironments != allowDisablingTestEnvironments;
        if (changed) {
            project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment = allowOnlyOneActiveTestRunPerTestEnvironment;
            project.Settings.AllowDisablingTestEnvironments = allowDisablingTestEnvironments;
            project.Settings.Store();
        }

        // The state is read again after the write, so the flags and impact counts reflect the
        // project as it is now.
        return TestEnvironmentPolicyResult.Success(GetState(project), changed);
    }

    private static TestEnvironmentPolicyImpact CreateImpact(ProjectEntity project)
    {
        // Each container or plan that has explicit settings adds one, and the two totals are
        // summed.
        var explicitAssignmentCount =
            project.TestContainerManager.GetAllTestContainersDeepFlat().Count(AllowedTestEnvironmentSettingsService.HasExplicitSettings)
            + project.TestPlanManager.GetAllTestPlansDeepFlat().Count(AllowedTestEnvironmentSettingsService.HasExplicitSettings);
        // For example, environments with 3, 1, 0 and 2 active runs give [3, 2], so two
        // environments conflict with 5 runs between them.
        var conflictingEnvironmentRunCounts = project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat()
            .Select(environment => environment.GetActiveTestRunCount())
            .Where(count => count > 1)
            .ToArray();

        return new TestEnvironmentPolicyImpact(
            explicitAssignmentCount,
            conflictingEnvironmentRunCounts.Length,
            conflictingEnvironmentRunCounts.Sum());
    }
}
