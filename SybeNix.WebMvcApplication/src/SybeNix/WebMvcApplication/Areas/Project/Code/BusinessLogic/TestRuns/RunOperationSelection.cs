/*
 * Builds the list of test runs a user may pick, as select-list items with the run name as text and
 * the ID as value, newest first. It first drops cached user, permission, plan and run data so the
 * checks below read current state. It then reloads the user and returns nothing if that user is
 * gone, inactive or has a different unique ID. Administrators get every run that has a plan, read
 * directly by SQL. Other users get runs in plans they can see, filtered by automation-import read
 * rights and, outside automation, by result-feedback read rights.
 */
using System.Data;
using System.Globalization;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class RunOperationSelection
{
    internal static IReadOnlyList<SelectListItem> Options(Project project, User user, bool automation)
    {
        // The cache invalidation and permission cache clearing run before the user lookup, so both
        // the lookup and the permission checks use fresh data.
        project.DataQuerier.CacheManager?.InvalidateData(
        [
            "Users",
            "UserMemberships",
            "UserGroups",
            "ObjectPermissions",
            "TestPlans",
            "TestRuns",
        ]);
        project.ObjectPermissionManager.ClearCache();

        var current = project.UserManager.GetUserByID(user.ID);
        // The reloaded user must match the caller's unique ID as well as its numeric ID; otherwise
        // the list is empty.
        if (current is null || !current.IsActive || current.UniqueID != user.UniqueID)
        {
            return [];
        }

        // In automation mode the right to view the test plan root is always required. Otherwise it
        // is only required when user management is enabled.
        if ((automation || !project.Settings.IsUserManagementDisabled)
            && !new RootNodeTreeController(project, current).CanViewTestPlanRoot())
        {
            return [];
        }

        var runs = current.HasRole(UserRole.Administrator)
            ? ReadRunOptionsForAdministrator(project)
            : ReadVisibleRunOptions(project, current, automation);

        // Administrator runs without a start date were mapped to DateTime.MinValue and so sort
        // last. Runs with the same date are ordered by name, case-insensitively in the current
        // culture.
        return runs
            .OrderByDescending(run => run.Date)
            .ThenBy(run => run.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(run => new SelectListItem(
                run.Name,
                run.ID.ToString(CultureInfo.InvariantCulture)))
            .ToArray();
    }

    private static IEnumerable<(int ID, string Name, DateTime Date)> ReadRunOptionsForAdministrator(
        Project project)
    {
        // The inner join drops runs whose TestPlanID matches no plan. No permission filter applies
        // on this path.
        var table = project.DataQuerier.ExecuteTable("""
            SELECT r.[ID], r.[Name], r.[DateStarted]
            FROM [TestRuns] r INNER JOIN [TestPlans] p ON p.[ID] = r.[TestPlanID]
            """);
        return table.AsEnumerable().Select(row => (
            row.Field<int>("ID"),
            row.Field<string>("Name") ?? string.Empty,
            row.Field<DateTime?>("DateStarted") ?? DateTime.MinValue));
    }

    private static IEnumerable<(int ID, string Name, DateTime Date)> ReadVisibleRunOptions(
        Project project,
        User user,
        bool automation)
    {
        var visiblePlans = new TestPlanController(project).GetAllTestPlansForUser(user)
            .ToDictionary(plan => plan.ID);
        // With no visible plan, no run can qualify, so runs are not loaded at all.
        if (visiblePlans.Count == 0)
        {
            return [];
        }

        // A run is skipped when its plan is not among the visible ones. The plan found is handed
        // to the feedback check. This path shows TitleIntelligent, while the administrator path
        // shows the stored Name.
        return project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => visiblePlans.TryGetValue(run.TestPlanID, out var plan)
                && AutomationImportWebService.CanReadRun(project, user, run)
                && (automation || ResultFeedbackService.CanReadRun(project, user, run, plan)))
            .Select(run => (run.ID, run.TitleIntelligent, run.DateStarted));
    }
}
