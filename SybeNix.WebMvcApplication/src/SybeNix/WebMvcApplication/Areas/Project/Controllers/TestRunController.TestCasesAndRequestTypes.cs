using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Resources;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Authorization;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Controllers;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Controller view handling view test cases
/// </summary>
public sealed partial class TestRunController : ProjectMvcBaseController
{
    private static readonly PlanningAttachmentService PlanningAttachments = new PlanningAttachmentService();
    private static readonly TestRunLifecycleService TestRunLifecycleService = new TestRunLifecycleService();
    private static readonly TestResultAttachmentService ResultAttachmentService = new TestResultAttachmentService();

/// <summary>
/// HTTP Get responder
/// Handles Project/TestRun/testcases
/// </summary>
/// In addition to the response from Task, this API call may return the following HTTP Status Codes:
/// 1. HTTP 200 (OK) - To show the test case list, Project/TestRun/testcases
/// 2. HTTP 403 (Forbidden) - When the user has no right to see the method
/// <returns>Action result</returns>
    [HttpGet("testcases/{id:int}")]
    public async Task<IActionResult> TestCases(int id, int? eid = null, int? cid = null,
        string? resultFilter = null, string? dataParameter = null, string? dataValue = null)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            // The checks run in order project, user, test run, and each returns its own not-found
            // result before access is checked.
            var loginUser = this.GetCurrentProject();
            if (loginUser is null)
            {
                return ProjectNotFound();
            }

            var loginUserRuntime = loginUser.UserManager.GetUserByID(this.GetCurrentUserId());
            if (loginUserRuntime is null)
            {
                return UserNotFound();
            }

            var testRunRuntime = loginUser.TestRunManager.GetTestRunByID(id);
            if (testRunRuntime is null)
            {
                return TestRunNotFound(id);
            }

            // Authorization is checked against the loaded run, so a missing run gives 404 before
            // any 403 is possible.
            return await this.AuthorizeTestRunAccess(
                testRunRuntime,
                Operations.Read,
                async testRun =>
                {
                    // The callback has no real await; this keeps the async lambda form that
                    // AuthorizeTestRunAccess expects.
                    await Task.CompletedTask;

                    // Vendor-imported runs are read-only snapshots; route to the import summary.
                    if (testRun.VendorImportSource is not null)
                    {
                        // Runs with a vendor import source never show the case list, even when the
                        // user has read access.
                        return RedirectToAction(nameof(Details), new { id });
                    }

                    // Must run before IsValid, so validation sees the same value that later
                    // filters the rows.
                    dataValue = this.PreserveExactDataValue(dataValue);
                    if (!TestRunDataRowResults.IsValid(dataParameter, dataValue))
                    {
                        return this.BadRequest();
                    }

                    // Missing eid or cid becomes 0 in the view model.
                    var viewModel = new TestCaseListItemViewModel
                    {
                        TestRunName = testRun.Name,
                        ProjectName = loginUser.Name,
                        TestRunId = testRun.ID,
                        ElementId = eid ?? 0,
                        TestCaseId = cid ?? 0,
                        ResultFilter = TestCaseListResultFilterHelper.Normalize(resultFilter),
                        DataParameter = dataParameter,
                        DataValue = dataValue,
                        DataParameterNames = TestRunDataRowResults
                            .DataParameterNames(TestRunDataRowResults.VisibleVariants(loginUser, testRun, loginUserRuntime))
                    };
                    return View("TestCases", viewModel);
                });
        });
    }

/// <summary>
/// HTTP POST responder
/// Handles Project/TestRun/loadtestcaselist
/// </summary>
/// <param name="loadOption">load option for lazy loading (paging, filtering etc.)</param>
/// <param name="testRunId">test run id</param>
/// <param name="resultFilter">result filter for the test case list</param>
/// In addition to the response from Task, this API call may return the following HTTP Status Codes:
/// 1. HTTP 200 (OK) - To show the test case list, Project/TestRun/loadtestcaselist
/// 2. HTTP 404 (Not found) - If the test run is not found in the selected project
/// 3. HTTP 500 (Internal Server Error) - If any unexpected error occurs
/// 4. HTTP 403 (Forbidden) - Missing test run access right
/// <returns>Action result</returns>
    [HttpGet("loadtestcaselist")]
    [HttpPost("loadtestcaselist")]
    [Produces("application/json")]
    public async Task<IActionResult> LoadTestCasesForTestRun(DataSourceLoadOptions loadOption, int testRunId,
        string? resultFilter = null, string? dataParameter = null, string? dataValue = null)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            var loginUser = this.GetCurrentProject();
            if (loginUser is null)
            {
                return ProjectNotFound();
            }

            var loginUserRuntime = loginUser.UserManager.GetUserByID(this.GetCurrentUserId());
            if (loginUserRuntime is null)
            {
                return UserNotFound();
            }

            var testRunRuntime = loginUser.TestRunManager.GetTestRunByID(testRunId);
            if (testRunRuntime is null)
            {
                return TestRunNotFound(testRunId);
            }

            return await this.AuthorizeTestRunAccess(
                testRunRuntime,
                Operations.Read,
                async testRun =>
                {
                    await Task.CompletedTask;

                    // Must run before IsValid, so validation sees the same value that later
                    // filters the rows. A failed check returns 400 before any test case is loaded.
                    dataValue = this.PreserveExactDataValue(dataValue);
                    if (!TestRunDataRowResults.IsValid(dataParameter, dataValue))
                    {
                        return this.BadRequest();
                    }

                    // Paging, sorting and grid filtering are applied by DataSourceLoader only
                    // after the result-mode and data-row filters, so page counts reflect the
                    // filtered set.
                    var filteredResults = this.GetFilteredTestCasesForTestRun(loginUser, testRun.ID, resultFilter, dataParameter, dataValue);
                    return Json(DataSourceLoader.Load(filteredResults, loadOption));
                });
        });
    }

/// <summary>
/// HTTP GET responder for CSV export.
/// Handles Project/TestRun/testcases/{id}/export
/// </summary>
/// In addition to the response from Task, this API call may return the following HTTP Status Codes:
/// 1. HTTP 200 (OK) - CSV export file
/// 2. HTTP 404 (Not found) - If the test run is not found in the selected project
/// 3. HTTP 403 (Forbidden) - Missing test run access right
/// <returns>Action result</returns>
    [HttpGet("testcases/{id:int}/export")]
    public Task<IActionResult> ExportTestCases(int id,
        string? resultFilter = null, string? dataParameter = null, string? dataValue = null)
    {
        return ExportTestCasesFile(id, resultFilter, dataParameter, dataValue, false);
    }

/// <summary>
/// HTTP GET responder for Excel export.
/// Handles Project/TestRun/testcases/{id}/export/xlsx
/// </summary>
/// In addition to the response from Task, this API call may return the following HTTP Status Codes:
/// 1. HTTP 200 (OK) - XLSX export file
/// 2. HTTP 404 (Not found) - If the test run is not found in the selected project
/// 3. HTTP 403 (Forbidden) - Missing test run access right
/// <returns>Action result</returns>
    [HttpGet("testcases/{id:int}/export/xlsx")]
    public Task<IActionResult> ExportTestCasesExcel(int id,
        string? resultFilter = null, string? dataParameter = null, string? dataValue = null)
    {
        return ExportTestCasesFile(id, resultFilter, dataParameter, dataValue, true);
    }

    /// <summary>
    /// Shared body of the CSV and Excel endpoints. It runs the same project, user, run and
    /// read-access checks as the list endpoints, in the same order.
    /// </summary>
    private async Task<IActionResult> ExportTestCasesFile(int id, string? resultFilter,
        string? dataParameter, string? dataValue, bool excel)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            var loginUser = this.GetCurrentProject();
            if (loginUser is null)
            {
                return ProjectNotFound();
            }

            var loginUserRuntime = loginUser.UserManager.GetUserByID(this.GetCurrentUserId());
            if (loginUserRuntime is null)
            {
                return UserNotFound();
            }

            var testRunRuntime = loginUser.TestRunManager.GetTestRunByID(id);
            if (testRunRuntime is null)
            {
                return TestRunNotFound(id);
            }

            return await this.AuthorizeTestRunAccess(
                testRunRuntime,
                Operations.Read,
                async testRun =>
                {
                    await Task.CompletedTask;

                    // Normalized once here and reused for both the row filter and the file name,
                    // so the two cannot disagree.
                    var normalizedFilter = TestCaseListResultFilterHelper.Normalize(resultFilter);
                    dataValue = this.PreserveExactDataValue(dataValue);
                    if (!TestRunDataRowResults.IsValid(dataParameter, dataValue))
                    {
                        return this.BadRequest();
                    }

                    var testcases = this.GetFilteredTestCasesForTestRun(loginUser, testRun.ID, normalizedFilter,
                        dataParameter, dataValue);
                    var labels = new TestCaseListCsvExportLabels(
                        WebResources.ColName,
                        TestCaseRes.Path,
                        TestRunRes.Result,
                        TestRunRes.Modified,
                        TestRunRes.Finished,
                        TestRunRes.Description);
                    // Both formats use the same rows and the same localized column labels and
                    // differ only in encoding.
                    var exportBytes = excel
                        ? TestCaseListCsvExportHelper.CreateXlsx(testcases, labels)
                        : TestCaseListCsvExportHelper.CreateCsv(testcases, labels);

                    // The default "all" filter adds no suffix. For example, run "Smoke" 12 gives
                    // "Smoke 12 - testcases.csv", and a normalized filter "failed" gives "Smoke 12
                    // - testcases-failed.csv".
                    var filterSuffix = normalizedFilter == "all"
                        ? string.Empty
                        : "-" + normalizedFilter;
                    // The run name is user text, so the whole name goes through MakeValidFileName
                    // before it is used as the download name.
                    var downloadName = SybeNixStringHelper.MakeValidFileName(
                        value: $"{testRun.Name} {testRun.ID} - testcases{filterSuffix}.{(excel ? "xlsx" : "csv")}");
                    // The content type follows the excel flag so it matches the extension built
                    // above.
                    return File(exportBytes, excel
                        ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
                        : "text/csv; charset=utf-8", downloadName);
                });
        });
    }

    private List<PlannedTestCaseVariantViewModel> GetFilteredTestCasesForTestRun(Runtime.Code.BusinessLogic.Projects.Project currentProject, int testRunId,
        string? resultFilter, string? dataParameter, string? dataValue)
    {
        var runCollector = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.TestRunsCollectHelper(currentProject, this);
        var variants = runCollector.GetTestCasesForTestRun(testRunId, dataParameter, dataValue);

        // Filter by the test-result mode, not by result bucket.
        var normalizedFilter = TestCaseListResultFilterHelper.Normalize(resultFilter);
        // Variants may be null, and the null-conditional carries that through to the empty-list
        // fallback below.
        var filteredTestCases = variants?.Where(plannedTestCase =>
        {
            // A null mode is passed on as is, so Matches decides whether result-less variants pass
            // the filter.
            return TestCaseListResultFilterHelper.Matches(normalizedFilter,
                GetTestCaseResultMode(currentProject, plannedTestCase.TestResultID));
        }).ToList();

        // Callers always get a list, never null, so export and paging need no null check.
        return filteredTestCases ?? new List<PlannedTestCaseVariantViewModel>();
    }

    private string? PreserveExactDataValue(string? boundValue)
    {
        // Takes the raw query string value when exactly one dataValue is sent, so the row filter
        // compares against the text as the client sent it rather than the model-bound form. With
        // zero or several dataValue entries it falls back to the bound value.
        return this.Request.Query.TryGetValue("dataValue", out var values) &&
               values.Count == 1
            ? values[0]
            : boundValue;
    }

    /// <summary>
    /// The test-result mode of one outcome variant. Null when the
    /// variant carries no result.
    /// </summary>
    private static TestResultMode? GetTestCaseResultMode(
        Runtime.Code.BusinessLogic.Projects.Project currentProject, int testResultId)
    {
        // An ID of zero or below means the variant has no result, giving null without a lookup. An
        // unknown positive ID also gives null.
        return testResultId <= 0 ? null
            : currentProject.TestRunManager.GetTestResultByID(testResultId)?.Mode;
    }

    /// <summary>
    /// A null UserId is allowed by the record type.
    /// </summary>
    public sealed record AssignmentRequest(int? UserId, PlannedCaseAssignmentSelection[] Selection);

    public sealed record IssueFromResultDraftRequest(int TestRunId, int TestCaseId, string StepKind, int? StepIndex,
        string? Observation, string? QuickDraftJson);

    public sealed partial record IssueFromResultForm(int TestRunId, int TestCaseId, Guid RequestId, string Fields,
        int[] AttachmentIds, IFormFile? Screenshot, string? ExistingIssueReference);
}
