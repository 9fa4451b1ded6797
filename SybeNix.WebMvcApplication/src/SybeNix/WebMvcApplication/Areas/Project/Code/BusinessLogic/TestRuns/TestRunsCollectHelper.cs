/*
 * Assembles the test-run list and the per-run test-case view models for the user signed in on the
 * controller's request. GetTestRuns loads that user's runs and, with assigned:me, keeps only the
 * runs returned by PlannedCaseAssignments.ReadOwnRunIds. It then strips that token and passes the
 * remaining filter to the filter helper and then to the sort helper. GetTestCasesForTestRun
 * returns the run's variants that are visible to the user, narrowed by an optional data parameter
 * and value.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

/// <summary>
/// Builds and filters the personal test-run collection of the signed-in
/// user. `assigned:me` scopes through the own-run read of the planned case assignments.
/// </summary>
public sealed class TestRunsCollectHelper
{
    /// <summary>Matches the optional `assigned:me` filter operator, word-bounded.</summary>
    private static readonly Regex MineFilter = new(
        @"(?<!\S)assigned:me(?!\S)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.Project project;
    /// <summary>
    /// The controller is read only for its HttpContext, from which the signed-in user is resolved.
    /// </summary>
    private readonly ControllerBase controller;

    public TestRunsCollectHelper(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, ControllerBase controller)
    {
        this.project = project;
        this.controller = controller;
    }

    /// <summary>Whether the filter expression contains the `assigned:me` operator.</summary>
    public static bool HasMineFilter(string filter) => filter is not null && MineFilter.IsMatch(filter);

    public TestRunCollection GetTestRuns(string filter)
    {
        var projectAndUserInfo = ProjectSignInHelper.GetProjectAndUserInfo(controller.HttpContext);
        // Missing sign-in info falls back to user ID 0. When no user is found, an empty collection
        // is returned.
        var user = project.UserManager.GetUserByID(projectAndUserInfo?.UserId ?? 0);
        if (user is null)
        {
            return new();
        }

        var runManager = new TestRunController(project);
        var testRuns = runManager.GetAllTestRunsForUser(user);
        if (HasMineFilter(filter))
        {
            // Own-run IDs are read once for all the loaded runs. The token is then removed so the
            // filter and sort helpers never see it; for example, "assigned:me sort:title"
            // continues as "sort:title".
            var ownRunIds = PlannedCaseAssignments.ReadOwnRunIds(project, user, testRuns.Select(run => run.ID));
            testRuns = new TestRunCollection(testRuns.Where(run => ownRunIds.Contains(run.ID)));
            filter = MineFilter.Replace(filter, string.Empty).Trim();
        }

        // The same filter string, sort tokens included, goes to both the filter step and the sort
        // step.
        testRuns = TestRunFilterHelper.DoFilter(testRuns, filter, user.SamName);
        return TestRunSortingHelper.DoSort(testRuns, filter);
    }

    public PlannedTestCaseVariantViewModel[] GetTestCasesForTestRun(
        int testRunId, string? dataParameter = null, string? dataValue = null)
    {
        var testRun = project.TestRunManager.GetTestRunByID(testRunId);
        var projectAndUserInfo = ProjectSignInHelper.GetProjectAndUserInfo(controller.HttpContext);
        var user = project.UserManager.GetUserByID(projectAndUserInfo?.UserId ?? 0);
        if (user is null)
        {
            // Fail closed: never build results under a missing user.
            return [];
        }

        // An unknown run yields null, while a missing user yields an empty array.
        return testRun is null
            ? null!
            :
            TestRunDataRowResults.VisibleVariants(project, testRun, user)
                .Where(variant => TestRunDataRowResults.Matches(variant, dataParameter, dataValue))
                .Select(variant =>
                {
                    var viewModel = PlannedTestCaseVariantViewModelHelper
                        .ToPlannedTextCaseVariantViewModel(variant, testRun, user, TestRunViewContext.Normal, null);
                    // The ExecutionDataValues built by the view-model helper are replaced with the
                    // values read from the variant.
                    viewModel.ExecutionDataValues = TestRunDataRowResults.ReadValues(variant);
                    return viewModel;
                })
                .ToArray();
    }
}
