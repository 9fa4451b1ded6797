/*
 * Runs project-knowledge query plans for one project and user by building a new data source and
 * executor on each call from the injected catalog, validator and link builder. The public Execute
 * passes the caller's user through unchanged. ExecuteTestCaseMetadataPlan first invalidates cached
 * project tables and the permission cache, reloads the user and checks that identity, then runs
 * the plan in test-case-metadata-only mode. Both paths end in the private Execute overload, and
 * the service itself holds no per-request state.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

using Code.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

/// <summary>
/// Validates and executes project-knowledge plans in a per-user project scope.
/// </summary>
public sealed class ProjectKnowledgeExecutionService
{
    /// <summary>
    /// These collaborators are shared by every call. The project, the user and the metadata-only
    /// flag are bound per call in the private Execute.
    /// </summary>
    private readonly ProjectKnowledgeCatalog _catalog;
    private readonly ProjectKnowledgePlanValidator _validator;
    private readonly IProjectAiChatLinkBuilder _links;

    /// <summary>
    /// Initializes the service with its request-independent services.
    /// </summary>
    /// <param name="catalog">Entity catalog.</param>
    /// <param name="validator">Plan validator.</param>
    /// <param name="links">Approved link builder.</param>
    public ProjectKnowledgeExecutionService(
        ProjectKnowledgeCatalog catalog,
        ProjectKnowledgePlanValidator validator,
        IProjectAiChatLinkBuilder links)
    {
        _catalog = catalog;
        _validator = validator;
        _links = links;
    }

    /// <summary>
    /// Executes a v1 or v2 plan for the supplied loaded project and user.
    /// </summary>
    /// <param name="plan">Model plan.</param>
    /// <param name="project">Loaded project.</param>
    /// <param name="user">Resolved user.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Safe execution result.</returns>
    public ProjectKnowledgeResult Execute(
        ProjectKnowledgeQueryPlan plan,
        Project project,
        User user,
        CancellationToken cancellationToken = default)
        => Execute(plan, project, user, cancellationToken, testCaseMetadataOnly: false);

    /// <summary>
    /// Executes the built-in, non-cacheable test-case metadata query against a
    /// freshly revalidated authority.
    /// </summary>
    internal ProjectKnowledgeResult ExecuteTestCaseMetadataPlan(
        ProjectKnowledgeQueryPlan plan,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        // This base table set is dropped on every call, so users, memberships, permissions and
        // test cases are read again instead of coming from the project cache.
        var cache = project.DataQuerier.CacheManager;
        cache.InvalidateData(
        [
            "Users",
            "UserGroups",
            "UserMemberships",
            "ObjectPermissions",
            "TestCases",
            "TestUnits",
        ]);
        // The run and result tables are also dropped, but only for v2 plans with a test_result
        // step or any step that has at least one relation. A v1 plan, or a v2 plan with no such
        // step, clears only the base set.
        if (plan.Version == "project-knowledge-query/v2"
            && plan.Steps.Any(step =>
                step.Entity == "test_result"
                || (step.Relations is { Count: > 0 })))
        {
            cache.InvalidateData(
            [
                "TestPlans",
                "TestRuns",
                "RunnableTestSuits",
                "RunnableTestCases",
                "RunnableTestCaseVariants",
                "RunnableTestCaseResultItems",
                "TestResults",
            ]);
        }
        // The permission cache is cleared before the user is reloaded, so the identity check and
        // the execution that follows do not use permission data cached from earlier.
        project.ObjectPermissionManager.ClearCache();
        // The reloaded user must exist, be active and keep the same UniqueID, and the caller's
        // user must belong to this project. Otherwise the call is refused before any query runs.
        var reloadedUser = project.UserManager.GetUserByID(user.ID);
        if (reloadedUser is null
            || !reloadedUser.IsActive
            || reloadedUser.UniqueID != user.UniqueID
            || user.Project?.UniqueID != project.UniqueID)
        {
            throw new UnauthorizedAccessException("Query plans require an active project identity.");
        }

        // The reloaded user instance, not the caller's, goes into the execution, with
        // metadata-only mode switched on.
        return Execute(plan, project, reloadedUser, cancellationToken, true);
    }

    private ProjectKnowledgeResult Execute(
        ProjectKnowledgeQueryPlan plan,
        Project project,
        User user,
        CancellationToken cancellationToken,
        bool testCaseMetadataOnly)
    {
        // Null arguments are rejected before any per-call object is built.
        ArgumentNullException.ThrowIfNull(plan);
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);

        // A new data source is created for each execution, so its user and TestCaseMetadataOnly
        // setting cannot leak into another call. The fourth constructor argument is passed as
        // null.
        var dataSource = new GarravioProjectKnowledgeDataSource(
            project,
            user,
            _links,
            null)
        {
            TestCaseMetadataOnly = testCaseMetadataOnly,
        };
        // The executor receives the shared catalog and validator together with this call's data
        // source, and it returns the result.
        var executor = new ProjectKnowledgeExecutor(_catalog, _validator, dataSource);
        return executor.Execute(plan, cancellationToken);
    }
}
