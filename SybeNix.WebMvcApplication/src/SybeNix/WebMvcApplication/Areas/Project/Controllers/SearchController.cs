/*
 * Serves the project search page, its result grids and their xlsx exports. Index and Result only
 * build the page model. The load actions run a search and hand the rows to DevExtreme's
 * DataSourceLoader for paging, and the export actions write the same rows into a workbook. Every
 * search goes through PerformSearch, which normalizes the scope, drops the review filter when
 * review is off, resolves an optional tree node and keeps only hits that pass
 * CanViewSearchResultObject. The rows come in three shapes: flat general rows with a URL and test
 * case attributes, planned test cases grouped by test run, and general rows limited to test cases
 * for the library view. A Cancelable polls RequestAborted, and a cancellation caught while the
 * client is gone is answered with an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Search;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Result;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

#nullable enable

using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Unit = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit;
using TestCase = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [AreaAttribute("Project")]
    [Route("project/Search")]
    [Authorize(Policy = "project")]
    public sealed partial class SearchController
        : ProjectMvcBaseController
    {
        /// <summary>
        /// The .xlsx content type. The Produces attributes on the export actions and the File
        /// results both use it, so they always agree.
        /// </summary>
        private const string ExcelExportContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        private const int SearchForTestCasesMaxResultCount = 100;

        /// <summary>
        /// Adds nothing to the base constructor and only forwards every service to it.
        /// </summary>
        public SearchController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService,
            ILogger<SearchController> logger, IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Exports the general search as one workbook. No grid load options reach this action, so
        /// the file holds every visible hit rather than one grid page.
        /// </summary>
        [HttpGet("general/export/xlsx")]
        [Produces(ExcelExportContentType)]
        public async Task<IActionResult> ExportGeneralSearchResultsExcel(
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                // Only there so the lambda is async. All the work below runs synchronously.
                await Task.CompletedTask;
                // The query is trimmed first, so " foo " searches for "foo" and the download name
                // uses the trimmed text.
                query = NormalizeSearchQuery(query);

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<SearchResultItemViewModel> resultItems;
                // The when filter limits the catch to cancellations that happen while the client
                // has disconnected. Any other OperationCanceledException escapes to
                // DoCallExceptionWrapped.
                try
                {
                    // An empty query after trimming gives a workbook with headers and no rows, not
                    // an error.
                    resultItems = string.IsNullOrEmpty(query)
                        ? new List<SearchResultItemViewModel>()
                        : CreateSearchResultItemViewModels(PerformSearch(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId, CreateRequestAbortedCancelable()));
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    // The client is already gone, so an empty response is enough.
                    return new EmptyResult();
                }

                // The helper takes all of its visible text from these localized strings, and the
                // first one is the same label that starts the file name.
                var payload = SearchResultsExcelExportHelper.CreateXlsx(resultItems, new SearchResultsExcelExportLabels(
                    WebUiRes.UiSearchMatches_Manual,
                    WebUiRes.UiName_0B8FEC79,
                    WebUiRes.UiType_4085BBF8,
                    WebUiRes.UiPath_040A3F7E,
                    WebUiRes.UiId_39D0A03C,
                    WebUiRes.UiTable_Manual,
                    WebUiRes.UiLink_AA9460F2
                ));
                // A blank query puts the generic search label into the file name. It can't happen
                // here because an empty query already returned no rows, but the file name stays
                // readable.
                var normalizedQuery = string.IsNullOrWhiteSpace(query) ? WebUiRes.UiSearch_880DA455 : query;
                // The name is the matches label, " - ", the query and ".xlsx", sanitized for
                // download. Example: a query "a//b" gives "a--b", which collapses to "a-b" in the
                // name.
                var fileName = MakeUnicodeDownloadFileName(WebUiRes.UiSearchMatches_Manual + " - " + normalizedQuery + ".xlsx");
                return File(payload, ExcelExportContentType, fileName);
            });

        /// <summary>
        /// Exports the test-run view: one group per test run, built by
        /// CreateTestRunSearchResultViewModels with the request's cancelable. The link delegate
        /// points each planned case at the TestCase Details action by its ElementId, and the
        /// NotTested text is handed to the helper as well.
        /// </summary>
        [HttpGet("test-runs/export/xlsx")]
        [Produces(ExcelExportContentType)]
        public async Task<IActionResult> ExportTestRunSearchResultsExcel(
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                await Task.CompletedTask;
                query = NormalizeSearchQuery(query);

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<TestCaseListViewModel> resultItems;
                try
                {
                    // Uses the same empty-query shortcut as the general export, but each item here
                    // is a run with its planned cases.
                    resultItems = string.IsNullOrEmpty(query)
                        ? new List<TestCaseListViewModel>()
                        : CreateTestRunSearchResultViewModels(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId, CreateRequestAbortedCancelable());
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    return new EmptyResult();
                }

                // The helper gets the rows, the labels, a delegate that builds each link through
                // Url.Action, and the NotTested resource text.
                var payload = SearchResultsExcelExportHelper.CreateTestRunXlsx(
                    resultItems,
                    new TestRunSearchResultsExcelExportLabels(
                    WebUiRes.UiMatchesInTestRuns_Manual,
                    WebUiRes.UiTestRun_C5EEBE89,
                    WebUiRes.UiTestCase_926CE325,
                    WebUiRes.UiPath_040A3F7E,
                    WebUiRes.UiResult_55B76C55,
                    WebUiRes.UiModified_6D7F287B,
                    WebUiRes.UiFinished_D2F1F78A,
                    WebUiRes.UiDescription_076F651B,
                    WebUiRes.UiLink_AA9460F2
                ),
                    item => Url.Action(
                        actionName: "Details",
                        controllerName: "TestCase",
                        new { area = "Project", id = item.ElementId }
                    ),
                    Resources.TestCaseRes.NotTested
                );

                var normalizedQuery = string.IsNullOrWhiteSpace(query) ? WebUiRes.UiSearch_880DA455 : query;
                var fileName = MakeUnicodeDownloadFileName(WebUiRes.UiMatchesInTestRuns_Manual + " - " + normalizedQuery + ".xlsx");
                return File(payload, ExcelExportContentType, fileName);
            });

        /// <summary>
        /// Exports the library view: the general search reduced to direct TestCase hits, in the
        /// same workbook layout as the general export.
        /// </summary>
        [HttpGet("test-cases/export/xlsx")]
        [Produces(ExcelExportContentType)]
        public async Task<IActionResult> ExportTestCaseLibrarySearchResultsExcel(
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                await Task.CompletedTask;
                query = NormalizeSearchQuery(query);

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<SearchResultItemViewModel> resultItems;
                try
                {
                    // This path takes no Cancelable, so an aborted request can't stop it early.
                    resultItems = string.IsNullOrEmpty(query)
                        ? new List<SearchResultItemViewModel>()
                        : CreateTestCaseLibrarySearchResultItemViewModels(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId);
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    // Kept for symmetry with the other exports. A cancellation can only arrive
                    // here from code below that throws one while the client has disconnected.
                    return new EmptyResult();
                }

                var payload = SearchResultsExcelExportHelper.CreateXlsx(resultItems, new SearchResultsExcelExportLabels(
                    WebUiRes.UiSearchMatches_Manual,
                    WebUiRes.UiName_0B8FEC79,
                    WebUiRes.UiType_4085BBF8,
                    WebUiRes.UiPath_040A3F7E,
                    WebUiRes.UiId_39D0A03C,
                    WebUiRes.UiTable_Manual,
                    WebUiRes.UiLink_AA9460F2
                ));
                var normalizedQuery = string.IsNullOrWhiteSpace(query) ? WebUiRes.UiSearch_880DA455 : query;
                var fileName = MakeUnicodeDownloadFileName(WebUiRes.UiSearchMatches_Manual + " - " + normalizedQuery + ".xlsx");
                return File(payload, ExcelExportContentType, fileName);
            });

        /// <summary>
        /// Case-sensitive or whole-word search, or a node scope, needs the general search. This
        /// helper has no callers in this file.
        /// </summary>
        private static bool ShouldUseGeneralSearchForTestCaseLibraryResults(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string? searchIn,
            bool searchCaseSensitive,
            bool searchWholeWords,
            string? currentNodeTable,
            int? currentNodeId)
        {
            // Either text option alone is enough to return true, and the node is then never
            // loaded.
            if (searchCaseSensitive || searchWholeWords)
            {
                return true;
            }

            // The node counts only if it loads as a hierarchy element the user may view. Otherwise
            // NormalizeSearchIn falls back to All and this returns false.
            var currentNodeContext = ResolveCurrentNodeSearchContext(project, user, currentNodeTable, currentNodeId);
            return NormalizeSearchIn(searchIn, currentNodeContext != null) == SearchForAllInWhat.CurrentlySelectedObjectInTree;
        }

        /// <summary>
        /// Keeps any Unicode letters and replaces only characters that the platform forbids in file
        /// names, or control characters, with '-'. A blank input, or a result that becomes blank,
        /// yields "download.xlsx".
        /// </summary>
        private static string MakeUnicodeDownloadFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return "download.xlsx";

            // The set comes from the running platform, so the same query can sanitize differently
            // on Windows and Linux.
            var invalidChars = Path.GetInvalidFileNameChars().ToHashSet();
            var sanitized = new StringBuilder(fileName.Trim());
            for (var i = 0; i < sanitized.Length; i++)
            {
                if (invalidChars.Contains(sanitized[i]) || char.IsControl(sanitized[i]))
                    sanitized[i] = '-';
            }

            // Example: "x - a//b.xlsx" becomes "x - a--b.xlsx" and then "x - a-b.xlsx". The single
            // dashes around " - " are kept.
            var result = sanitized.ToString();
            // A single Replace turns "----" into "--", so the loop repeats until no pair is left.
            while (result.Contains("--", StringComparison.Ordinal))
                result = result.Replace("--", "-", StringComparison.Ordinal);

            // Spaces, dots and dashes at either end are trimmed. A name made only of forbidden
            // characters, say "///", becomes "---", then "-", then empty, and the fallback is
            // used.
            result = result.Trim(' ', '.', '-');
            return string.IsNullOrWhiteSpace(result) ? "download.xlsx" : result;
        }
        
        /// <summary>
        /// The grid source for test-run results, bound for both GET and POST. Hits are grouped by
        /// run, then DataSourceLoader pages, sorts and filters the groups with the grid's
        /// loadOption.
        /// </summary>
        [HttpGet("loadlist")]
        [HttpPost("loadlist")]
        [Produces("application/json")]
        public async Task<IActionResult> LoadSearchResults(
            DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOption,
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                await Task.CompletedTask;
                query = NormalizeSearchQuery(query);

                // An empty query returns an empty grid page before the project or user is looked
                // up.
                if (string.IsNullOrEmpty(query))
                    return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(Array.Empty<TestCaseListViewModel>(), loadOption));

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<TestCaseListViewModel> resultItems;
                try
                {
                    // Grouping happens before the loader runs, so the grid's page size counts
                    // runs, not planned cases.
                    resultItems = CreateTestRunSearchResultViewModels(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId, CreateRequestAbortedCancelable());
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    // A disconnected client gets an empty page in the grid's format rather than an
                    // error.
                    return EmptyDataSourceResult<TestCaseListViewModel>(loadOption);
                }

                return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(resultItems, loadOption));
            });

        /// <summary>
        /// The grid source for the general results. It follows the same flow as LoadSearchResults
        /// but gives one flat row per visible hit.
        /// </summary>
        [HttpGet("load-general-list")]
        [HttpPost("load-general-list")]
        [Produces("application/json")]
        public async Task<IActionResult> LoadGeneralSearchResults(
            DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOption,
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                await Task.CompletedTask;
                query = NormalizeSearchQuery(query);

                if (string.IsNullOrEmpty(query))
                    return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(Array.Empty<SearchResultItemViewModel>(), loadOption));

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<SearchResultItemViewModel> resultItems;
                try
                {
                    var items = PerformSearch(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId, CreateRequestAbortedCancelable());
                    // Rows for every visible hit are built before paging, and the loader then
                    // takes only the requested page.
                    resultItems = CreateSearchResultItemViewModels(items);
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    return EmptyDataSourceResult<SearchResultItemViewModel>(loadOption);
                }

                return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(resultItems, loadOption));
            });

        /// <summary>
        /// Runs the loader over an empty array, so the reply has the same shape as a real page and
        /// the grid can read it as usual.
        /// </summary>
        private IActionResult EmptyDataSourceResult<T>(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOption)
        {
            return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(Array.Empty<T>(), loadOption));
        }

        /// <summary>
        /// Polled by the search. Once the client disconnects it answers Kill, which is expected to
        /// end the search with an OperationCanceledException. The action filters catch only that
        /// case.
        /// </summary>
        private Cancelable CreateRequestAbortedCancelable()
        {
            // Each poll reads HttpContext.RequestAborted afresh, and the delegate's argument is
            // not used. Continue lets the search go on until the request is aborted.
            return new Cancelable(_ => HttpContext.RequestAborted.IsCancellationRequested ? CancelMode.Kill : CancelMode.Continue);
        }

        /// <summary>
        /// Renders the search page. No search runs here; the action only builds the page model from
        /// the normalized options.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index(
            [FromQuery(Name = "q")] string? q = null,
            int? eid = null,
            int? cid = null,
            string? searchIn = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? reviewState = null,
            string? currentNodeTable = null,
            int? currentNodeId = null,
            bool testCaseLibraryMode = false)
        {
            // Index and Result build the same page model. Any change to one has to be made in the
            // other too.
            return DoCallExceptionWrapped(() =>
            {
                q = NormalizeSearchQuery(q);
                // Library mode must run before the node is resolved, since it clears the node and
                // forces searching only test cases.
                PrepareSearchRequestForTestCaseLibraryMode(
                    testCaseLibraryMode,
                    ref searchIn,
                    ref searchCaseSensitive,
                    ref searchWholeWords,
                    ref currentNodeTable,
                    ref currentNodeId);

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                // Unlike the load actions, an unknown user is not rejected here. It only means the
                // search is not scoped by node.
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                var currentNodeContext = ResolveCurrentNodeSearchContext(project, user, currentNodeTable, currentNodeId);
                // A CurrentlySelectedObjectInTree scope is kept only when the node resolved, and
                // otherwise becomes All. The page model therefore never names a node scope without
                // a node.
                var searchInValue = NormalizeSearchIn(searchIn, currentNodeContext != null);
                // Without review enabled, reviewState is dropped even if the request sends one.
                ReviewItemState? reviewStateValue = project.Settings.ReviewSettings.EnableReview
                    ? NormalizeReviewState(reviewState)
                    : null;

                // The area titles come from the project's terminology, so renamed areas show with
                // their project names.
                var terminology = ProjectTerminology.Create(project);

                // ShowTestRunResults is true only for the All scope outside library mode. For
                // example, searchIn=TestRuns gives false. ReviewState is empty when review is off
                // or the value did not parse.
                var vm = new TestCaseResultViewModel
                {
                    Query = q,
                    ElementId = eid,
                    CaseId = cid,
                    ProjectName = project.Name,
                    TestLibraryAreaTitle = terminology.TestLibrary,
                    RequirementsAreaTitle = terminology.Requirements,
                    TestCaseLibraryMode = testCaseLibraryMode,
                    ShowTestRunResults = !testCaseLibraryMode && searchInValue == SearchForAllInWhat.All,
                    SearchIn = searchInValue.DeclaredName(),
                    SearchCaseSensitive = searchCaseSensitive,
                    SearchWholeWords = searchWholeWords,
                    ReviewEnabled = project.Settings.ReviewSettings.EnableReview,
                    ReviewState = reviewStateValue?.DeclaredName() ?? string.Empty,
                    CurrentNodeTableName = currentNodeContext?.TableName,
                    CurrentNodeId = currentNodeContext?.Id
                };

                // Both actions render the Result view with this model.
                return View("Result", vm);
            });
        }
        
        /// <summary>
        /// Shows the same page as Index under the Result route. q has no default here, unlike
        /// Index, but NormalizeSearchQuery still maps null to "".
        /// </summary>
        [HttpGet("Result")]
        public IActionResult Result(
            [FromQuery(Name = "q")] string q,
            int? eid = null,
            int? cid = null,
            string? searchIn = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? reviewState = null,
            string? currentNodeTable = null,
            int? currentNodeId = null,
            bool testCaseLibraryMode = false)
        {
            return DoCallExceptionWrapped(() =>
            {
                q = NormalizeSearchQuery(q);
                PrepareSearchRequestForTestCaseLibraryMode(
                    testCaseLibraryMode,
                    ref searchIn,
                    ref searchCaseSensitive,
                    ref searchWholeWords,
                    ref currentNodeTable,
                    ref currentNodeId);

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                // As in Index, a missing user is allowed. It only means no node can resolve, so
                // the scope cannot be the selected node.
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                var currentNodeContext = ResolveCurrentNodeSearchContext(project, user, currentNodeTable, currentNodeId);
                var searchInValue = NormalizeSearchIn(searchIn, currentNodeContext != null);
                ReviewItemState? reviewStateValue = project.Settings.ReviewSettings.EnableReview
                    ? NormalizeReviewState(reviewState)
                    : null;

                var terminology = ProjectTerminology.Create(project);

                var vm = new TestCaseResultViewModel
                {
                    Query = q,
                    ElementId = eid,
                    CaseId = cid,
                    ProjectName = project.Name,
                    TestLibraryAreaTitle = terminology.TestLibrary,
                    RequirementsAreaTitle = terminology.Requirements,
                    TestCaseLibraryMode = testCaseLibraryMode,
                    ShowTestRunResults = !testCaseLibraryMode && searchInValue == SearchForAllInWhat.All,
                    SearchIn = searchInValue.DeclaredName(),
                    SearchCaseSensitive = searchCaseSensitive,
                    SearchWholeWords = searchWholeWords,
                    ReviewEnabled = project.Settings.ReviewSettings.EnableReview,
                    ReviewState = reviewStateValue?.DeclaredName() ?? string.Empty,
                    CurrentNodeTableName = currentNodeContext?.TableName,
                    CurrentNodeId = currentNodeContext?.Id
                };

                return View("Result", vm);
            });
        }

        /// <summary>
        /// Library mode always searches test cases, not case-sensitive, not whole words and with no
        /// node. Anything the request sends for these values is overwritten.
        /// </summary>
        private static void PrepareSearchRequestForTestCaseLibraryMode(
            bool testCaseLibraryMode,
            ref string? searchIn,
            ref bool searchCaseSensitive,
            ref bool searchWholeWords,
            ref string? currentNodeTable,
            ref int? currentNodeId)
        {
            if (!testCaseLibraryMode)
            {
                return;
            }

            // The scope is written as its declared name, so it passes through NormalizeSearchIn
            // unchanged later.
            searchIn = SearchForAllInWhat.TestCases.DeclaredName();
            searchCaseSensitive = false;
            searchWholeWords = false;
            currentNodeTable = null;
            currentNodeId = null;
        }

        private static string NormalizeSearchQuery(string? query)
        {
            // A null query becomes "", and surrounding whitespace is removed, so a query of only
            // spaces counts as empty.
            return (query ?? string.Empty).Trim();
        }

        private static CurrentNodeSearchContext? ResolveCurrentNodeSearchContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User? user,
            string? tableName,
            int? id)
        {
            // Any missing piece, such as no user, id 0, a negative id or a blank table name, means
            // no node scope rather than an error.
            if (user == null || !id.HasValue || id.Value <= 0 || string.IsNullOrWhiteSpace(tableName))
                return null;

            // Any exception while loading, for example from an unknown table name, also yields no
            // node instead of failing the whole search.
            try
            {
                // The table name is trimmed before loading, so " T " and "T" name the same table.
                var factoredObject = project.LoadDynamicDBObject(id.Value, tableName.Trim(), false);
                // Objects that are not hierarchy elements, or that the user may not view, count as
                // no node. So a node the user can't see can never narrow a search.
                if (factoredObject is not IHierarchy hierarchyElement || !CanViewSearchResultObject(project, user, factoredObject))
                    return null;

                return new CurrentNodeSearchContext(factoredObject.TableName, factoredObject.ID, hierarchyElement);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Parsing ignores case, so "testruns" matches TestRuns. All, TestRuns and TestCases are
        /// accepted as they are. CurrentlySelectedObjectInTree needs a resolved node, and every
        /// other value, an unparsable string or a null becomes All. Example:
        /// "CurrentlySelectedObjectInTree" with no node gives All.
        /// </summary>
        private static SearchForAllInWhat NormalizeSearchIn(string? searchIn, bool hasCurrentNodeContext = false)
        {
            if (Enum.TryParse<SearchForAllInWhat>(searchIn, true, out var searchInValue)
                && searchInValue is SearchForAllInWhat.All or SearchForAllInWhat.TestRuns or SearchForAllInWhat.TestCases)
            {
                return searchInValue;
            }

            if (searchInValue == SearchForAllInWhat.CurrentlySelectedObjectInTree && hasCurrentNodeContext)
            {
                return searchInValue;
            }

            return SearchForAllInWhat.All;
        }
        
        /// <summary>
        /// Accepts a state name in any case, or a number, but only values the enum defines.
        /// Example: "abc" or an undefined number gives null, which means no review filter. Blank
        /// text gives null before any parsing.
        /// </summary>
        private static ReviewItemState? NormalizeReviewState(string? reviewState)
        {
            if (string.IsNullOrWhiteSpace(reviewState))
                return null;

            if (Enum.TryParse<ReviewItemState>(reviewState, true, out var reviewStateValue)
                && Enum.IsDefined(typeof(ReviewItemState), reviewStateValue))
            {
                return reviewStateValue;
            }

            if (int.TryParse(reviewState, out var reviewStateInt)
                && Enum.IsDefined(typeof(ReviewItemState), reviewStateInt))
            {
                return (ReviewItemState)reviewStateInt;
            }

            return null;
        }

        /// <summary>
        /// Builds the search info from the normalized inputs and runs the shared search with the
        /// optional cancelable, which may be null. It then keeps only the hits the user may view.
        /// The node is resolved again here from the raw table and id, so callers pass those through
        /// unchanged.
        /// </summary>
        private static List<SearchForAllResultItem> PerformSearch(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string query,
            string searchIn,
            string? reviewState,
            bool searchCaseSensitive,
            bool searchWholeWords,
            string? currentNodeTable = null,
            int? currentNodeId = null,
            Cancelable? cancelable = null)
        {
            var currentNodeContext = ResolveCurrentNodeSearchContext(project, user, currentNodeTable, currentNodeId);
            var searchInValue = NormalizeSearchIn(searchIn, currentNodeContext != null);
            var searchInfo = new SearchForAllInfo
            {
                SearchFor = query,
                SearchIn = searchInValue,
                ReviewState = project.Settings.ReviewSettings.EnableReview ? NormalizeReviewState(reviewState) : null,
                SearchCaseSensitive = searchCaseSensitive,
                SearchWholeWords = searchWholeWords
            };

            // Scope by node needs both the normalized value and a resolved node. NormalizeSearchIn
            // already ensures that, so the second test only guards against later changes.
            if (searchInValue == SearchForAllInWhat.CurrentlySelectedObjectInTree && currentNodeContext != null)
            {
                searchInfo.CurrentlySelectedObjectInTree = currentNodeContext.Hierarchy;
            }

            // Visibility is checked after the search, so fewer hits can come back than
            // SearchForAllController found.
            return SearchForAllController.PerformSearch(cancelable, searchInfo, project, user)
                .Where(item => CanViewSearchResult(project, user, item))
                .ToList();
        }

        private static bool CanViewSearchResult(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            SearchForAllResultItem item)
        {
            // A hit whose object is null or empty is dropped before any type check.
            var factoredObject = item.FactoredObject;
            if (DBObjectBase.IsNullOrEmpty(factoredObject))
                return false;

            return CanViewSearchResultObject(project, user, factoredObject);
        }

        private static bool CanViewSearchResultObject(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            DBObjectBase factoredObject)
        {
            // Administrators skip the tree check only for test runs and test plans. Every other
            // type goes through its tree controller even for admins.
            var isAdmin = UserManager.UserHasRole(user, UserRole.Administrator);

            // Each type gets its own tree controller's view check, and types not listed are never
            // shown. Planned case variants and result items are checked through their planned test
            // case, and test case variants through their test case, so such a hit is visible only
            // when its owner is. A test environment is visible when the test plan root is.
            return factoredObject switch
            {
                PlannedTestCaseResultItem plannedCaseResult
                    => CanViewPlannedTestCase(project, user, plannedCaseResult.PlannedTestCase),
                PlannedTestCaseVariant plannedVariant
                    => CanViewPlannedTestCase(project, user, plannedVariant.PlannedTestCase),
                PlannedTestCase plannedCase
                    => CanViewPlannedTestCase(project, user, plannedCase),
                PlannedTestUnit plannedUnit
                    => new PlannedTestUnitTreeController(project, user).CanViewPlannedTestUnit(plannedUnit),
                TestRun testRun
                    => isAdmin || new TestRunTreeController(project, user).CanViewTestRun(testRun),
                TestPlan testPlan
                    => isAdmin || new TestPlanTreeController(project, user).CanViewTestPlan(testPlan),
                TestContainer testContainer
                    => new TestContainerTreeController(project, user).CanViewTestContainer(testContainer),
                TestEnvironment
                    => new RootNodeTreeController(project, user).CanViewTestPlanRoot(),
                TestCaseVariant testCaseVariant
                    => CanViewTestCase(project, user, testCaseVariant.TestCase),
                TestCase testCase
                    => CanViewTestCase(project, user, testCase),
                Unit unit
                    => new TestUnitTreeController(project, user).CanViewTestUnit(unit),
                ReqFolder folder
                    => new ReqFolderTreeController(project, user).CanViewFolder(folder),
                ReqDocument document
                    => new ReqDocumentTreeController(project, user).CanViewDocument(document),
                ReqChapter chapter
                    => new ReqChapterTreeController(project, user).CanViewChapter(chapter),
                _ => false
            };
        }

        /// <summary>
        /// A null or empty planned case is never visible, so a variant or result item without a
        /// planned case is dropped.
        /// </summary>
        private static bool CanViewPlannedTestCase(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            PlannedTestCase? plannedCase)
        {
            return !DBObjectBase.IsNullOrEmpty(plannedCase)
                && new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedCase);
        }

        private static bool CanViewTestCase(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            TestCase? testCase)
        {
            // A null or empty test case is never visible, so a variant without a test case is
            // dropped.
            return !DBObjectBase.IsNullOrEmpty(testCase)
                && new TestCaseTreeController(project, user).CanViewTestCase(testCase);
        }

        /// <summary>
        /// The grid source for the library view. It runs the general search, keeps only direct
        /// TestCase hits and passes no cancelable, so an aborted request does not stop the search
        /// itself.
        /// </summary>
        [HttpGet("load-test-case-library-list")]
        [HttpPost("load-test-case-library-list")]
        [Produces("application/json")]
        public async Task<IActionResult> LoadTestCaseLibrarySearchResults(
            DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOption,
            string query,
            string searchIn,
            string? reviewState = null,
            bool searchCaseSensitive = false,
            bool searchWholeWords = false,
            string? currentNodeTable = null,
            int? currentNodeId = null)
            => await DoCallExceptionWrapped(async () =>
            {
                await Task.CompletedTask;
                query = NormalizeSearchQuery(query);

                if (string.IsNullOrEmpty(query))
                    return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(Array.Empty<SearchResultItemViewModel>(), loadOption));

                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                List<SearchResultItemViewModel> resultItems;
                try
                {
                    resultItems = CreateTestCaseLibrarySearchResultItemViewModels(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId);
                }
                catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
                {
                    return EmptyDataSourceResult<SearchResultItemViewModel>(loadOption);
                }

                return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(resultItems, loadOption));
            });

        /// <summary>
        /// The test-case matches of the general search that the user may see.
        /// </summary>
        private List<SearchResultItemViewModel> CreateTestCaseLibrarySearchResultItemViewModels(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string query,
            string? searchIn,
            string? reviewState,
            bool searchCaseSensitive,
            bool searchWholeWords,
            string? currentNodeTable,
            int? currentNodeId)
        {
            // The type filter runs after the view check and keeps only direct TestCase objects, so
            // variants are dropped. PerformSearch gets a null cancelable here.
            return CreateSearchResultItemViewModels(
                PerformSearch(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId)
                    .Where(item => item.FactoredObject is TestCase));
        }

        /// <summary>
        /// Builds rows from a DataTable whose "TestCase" column holds the case object. Without that
        /// column there are no rows. Rows with no case, or an empty one, are skipped. This overload
        /// has no callers in this file.
        /// </summary>
        private List<SearchResultItemViewModel> CreateTestCaseLibrarySearchResultItemViewModels(DataTable table)
        {
            if (table == null || !table.Columns.Contains("TestCase"))
            {
                return new List<SearchResultItemViewModel>();
            }

            var result = new List<SearchResultItemViewModel>();

            foreach (DataRow row in table.Rows)
            {
                if (row["TestCase"] is not TestCase testCase
                    || DBObjectBase.IsNullOrEmpty(testCase))
                {
                    continue;
                }

                // The key is the table name and ID, for example "T:42". Name and Path prefer the
                // row's Title and Path columns and fall back to the case's own values when those
                // columns are missing or DBNull.
                result.Add(new SearchResultItemViewModel
                {
                    Key = $"{testCase.TableName}:{testCase.ID}",
                    Id = testCase.ID,
                    TableName = testCase.TableName,
                    Name = ToTestCaseLibrarySearchResultValue(row, "Title", () => testCase.TitleIntelligent),
                    Path = ToTestCaseLibrarySearchResultValue(row, "Path", () => testCase.VisualParentPath),
                    UserReadableType = WebUiRes.UiTestCase_926CE325,
                    Url = Url.Action("Case", "TestLibrary", new { area = "Project", id = testCase.ID }),
                    DynamicAttributes = CreateTestCaseLibrarySearchResultDynamicAttributes(row)
                });
            }

            return result;
        }

        /// <summary>
        /// Every column except the fixed ones becomes an attribute. Blank values are dropped and
        /// column order is kept.
        /// </summary>
        private static List<SearchResultAttributeViewModel> CreateTestCaseLibrarySearchResultDynamicAttributes(DataRow row)
        {
            return row.Table.Columns
                .Cast<DataColumn>()
                .Select(column => CreateTestCaseLibrarySearchResultDynamicAttribute(row, column))
                .Where(attribute => attribute != null)
                .Select(attribute => attribute!)
                .ToList();
        }

        private static SearchResultAttributeViewModel? CreateTestCaseLibrarySearchResultDynamicAttribute(DataRow row, DataColumn column)
        {
            if (!IsTestCaseLibrarySearchResultDynamicColumn(column.ColumnName))
            {
                return null;
            }

            var value = ToTestCaseLibrarySearchResultValue(row, column.ColumnName);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return new SearchResultAttributeViewModel
            {
                Name = column.ColumnName,
                Value = value
            };
        }

        private static bool IsTestCaseLibrarySearchResultDynamicColumn(string columnName)
        {
            // Compared ordinally, so a column named "title" in lower case is not a fixed column
            // and becomes an attribute.
            return !string.Equals(columnName, "Title", StringComparison.Ordinal)
                && !string.Equals(columnName, "Path", StringComparison.Ordinal)
                && !string.Equals(columnName, "DateCreated", StringComparison.Ordinal)
                && !string.Equals(columnName, "UserCreated", StringComparison.Ordinal)
                && !string.Equals(columnName, "DateModified", StringComparison.Ordinal)
                && !string.Equals(columnName, "UserModified", StringComparison.Ordinal)
                && !string.Equals(columnName, "TestCase", StringComparison.Ordinal);
        }

        /// <summary>
        /// A missing column or DBNull uses the fallback, or "" if there is none. DateTime.MinValue
        /// counts as no date and gives "". Other dates use the short "g" pattern of the current
        /// culture. A value that is present but blank stays "", since Trim never returns null.
        /// </summary>
        private static string ToTestCaseLibrarySearchResultValue(
            DataRow row,
            string columnName,
            Func<string>? fallback = null)
        {
            if (!row.Table.Columns.Contains(columnName))
            {
                return fallback?.Invoke() ?? string.Empty;
            }

            var value = row[columnName];
            if (value == null || value == DBNull.Value)
            {
                return fallback?.Invoke() ?? string.Empty;
            }

            if (value is DateTime dateValue)
            {
                return dateValue == DateTime.MinValue
                    ? string.Empty
                    : dateValue.ToString("g", CultureInfo.CurrentCulture);
            }

            // Other values are formatted with the current culture, so 1.5 may read "1,5" in a
            // German culture.
            var stringValue = Convert.ToString(value, CultureInfo.CurrentCulture)?.Trim();
            return stringValue
                ?? fallback?.Invoke()
                ?? string.Empty;
        }

        /// <summary>
        /// Turns hits into one group per test run. Planned cases found directly, excluding template
        /// ones, are merged with those reached through result items, deduplicated by ID and grouped
        /// by run. Example: a hit on planned case 3 of run 10 and a hit on a result item of case 3
        /// give one run 10 entry holding case 3 once.
        /// </summary>
        private List<TestCaseListViewModel> CreateTestRunSearchResultViewModels(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string query,
            string searchIn,
            string? reviewState,
            bool searchCaseSensitive,
            bool searchWholeWords,
            string? currentNodeTable = null,
            int? currentNodeId = null,
            Cancelable? cancelable = null)
        {
            var items = PerformSearch(project, user, query, searchIn, reviewState, searchCaseSensitive, searchWholeWords, currentNodeTable, currentNodeId, cancelable);
            // Only direct planned cases are filtered by IsTemplateContext; the cases added from
            // result items below are not.
            var plannedTestCases = items
                .Select(x => x.FactoredObject)
                .OfType<PlannedTestCase>()
                .Where(x => !x.IsTemplateContext)
                .ToList();
            var plannedResultCases = items
                .Select(x => x.FactoredObject)
                .OfType<PlannedTestCaseResultItem>()
                .ToList();

            foreach (var plannedResult in plannedResultCases)
                plannedTestCases.Add(plannedResult.PlannedTestCase);

            // A planned case hit both directly and through a result item would otherwise appear
            // twice in its run.
            plannedTestCases = plannedTestCases
                .DistinctBy(x => x.ID)
                .ToList();

            // Planned cases without a run all share key 0, so they collapse into one null entry,
            // which the loop then skips.
            var testRuns = plannedTestCases
                .Select(x => x.TestRun)
                .DistinctBy(x => x?.ID ?? 0);

            var result = new List<TestCaseListViewModel>();
            // Runs come in the order of their first planned case, because DistinctBy keeps the
            // first occurrence.
            foreach (var testRun in testRuns)
            {
                if (testRun is null)
                    continue;

                // Cases are matched to the run by TestRunID against the run's ID.
                var plannedTestCasesOfRun = plannedTestCases
                    .Where(x => x.TestRunID == testRun.ID)
                    .ToList();

                // Cases without a primary variant, or whose conversion gives null, are left out. A
                // run can therefore show an empty TestCases list.
                if (plannedTestCasesOfRun.Any())
                {
                    result.Add(new TestCaseListViewModel
                    {
                        ElementId = testRun.ID,
                        Name = testRun.Name,
                        TestCases = plannedTestCasesOfRun
                            .Select(x => x.PrimaryVariant?
                                .ToPlannedTextCaseVariantViewModel(testRun, user, TestRunViewContext.Normal)!)
                            .Where(x => x != null)
                            .ToList()
                    });
                }
            }

            return result;
        }
        
        private SearchResultItemViewModel CreateSearchResultItemViewModel(SearchForAllResultItem item)
        {
            // Calculate runs first, and the name, path, type and image key are read only after it.
            item.Calculate();

            // The type label falls back to the table name, and then to "".
            var userReadableType = !string.IsNullOrWhiteSpace(item.UserReadableType)
                ? item.UserReadableType
                : item.TableName ?? string.Empty;

            // The key is the table name and ID, so hits from different tables with the same ID
            // stay distinct.
            return new SearchResultItemViewModel
            {
                Key = $"{item.TableName}:{item.ID}",
                Id = item.ID,
                TableName = item.TableName ?? string.Empty,
                Name = item.Name,
                Path = item.Path ?? string.Empty,
                UserReadableType = userReadableType,
                ImageKey = item.ImageKey ?? string.Empty,
                Url = CreateSearchResultUrl(item),
                DynamicAttributes = CreateSearchResultDynamicAttributes(item)
            };
        }

        private static List<SearchResultAttributeViewModel> CreateSearchResultDynamicAttributes(SearchForAllResultItem item)
        {
            // Attributes are shown only for test cases. A variant uses its test case's attributes,
            // and any other hit gets none.
            var testCase = item.FactoredObject switch
            {
                TestCase directTestCase => directTestCase,
                TestCaseVariant { TestCase: { } relatedTestCase } => relatedTestCase,
                _ => null
            };

            if (testCase == null)
                return new List<SearchResultAttributeViewModel>();

            // A direct cast. A TestCase that did not implement IAttributeAware would throw here
            // rather than give an empty list.
            var attributeAware = (IAttributeAware)testCase;
            // Without a default attribute style for the element, no attributes are listed.
            var attributeStyle = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            if (attributeStyle == null)
                return new List<SearchResultAttributeViewModel>();

            // Only the fields the style lists as displayable, in their order. Fields without a
            // name, missing or empty attributes and blank values are skipped.
            return attributeStyle.ListDisplayableFields
                .Select(field => CreateSearchResultDynamicAttribute(attributeAware, field))
                .Where(attribute => attribute != null)
                .Select(attribute => attribute!)
                .ToList();
        }

        private static SearchResultAttributeViewModel? CreateSearchResultDynamicAttribute(
            IAttributeAware attributeAware,
            AttributeStyleField field)
        {
            // A field without a name would give a nameless column, so it is skipped.
            if (string.IsNullOrWhiteSpace(field.Name))
                return null;

            var attribute = attributeAware.GetAttribute(field);
            if (attribute == null || DBObjectBase.IsNullOrEmpty(attribute))
                return null;

            // The value is turned into text and trimmed, so a value of only spaces counts as
            // blank.
            var value = attribute.Value?.ToString()?.Trim();
            if (string.IsNullOrWhiteSpace(value))
                return null;

            return new SearchResultAttributeViewModel
            {
                Name = field.Name,
                Value = value
            };
        }

        private List<SearchResultItemViewModel> CreateSearchResultItemViewModels(IEnumerable<SearchForAllResultItem> items)
        {
            return items.Select(CreateSearchResultItemViewModel).ToList();
        }

        /// <summary>
        /// Maps each hit to the page that shows it, and returns null when there is no page. Planned
        /// cases and their result items link to TestCase Details of their primary variant and get
        /// no URL without one. A test case variant links to its test case and adds variantId only
        /// when the project uses test variants. Test plans open the PerformedTests page focused on
        /// the plan.
        /// </summary>
        private string? CreateSearchResultUrl(SearchForAllResultItem item)
        {
            var factoredObject = item.FactoredObject;
            if (factoredObject == null)
                return null;

            // The first matching case wins, and any type not listed gets no URL.
            return factoredObject switch
            {
                PlannedTestCaseVariant plannedCaseVariant => Url.Action(
                    actionName: "Details",
                    controllerName: "TestCase",
                    new
                    {
                        area = "Project",
                        id = plannedCaseVariant.ID
                    }
                ),
                PlannedTestCase plannedCase => plannedCase.PrimaryVariant == null
                    ? null
                    : Url.Action(
                        actionName: "Details",
                        controllerName: "TestCase",
                        new
                        {
                            area = "Project",
                            id = plannedCase.PrimaryVariant.ID
                        }
                    ),
                PlannedTestCaseResultItem plannedResult => plannedResult.PlannedTestCase.PrimaryVariant == null
                    ? null
                    : Url.Action(
                        actionName: "Details",
                        controllerName: "TestCase",
                        new
                        {
                            area = "Project",
                            id = plannedResult.PlannedTestCase.PrimaryVariant.ID
                        }
                    ),

                TestPlan testPlan => Url.Action(
                    actionName: "Index",
                    controllerName: "PerformedTests",
                    new
                    {
                        area = "Project",
                        focusKind = "plan",
                        focusId = testPlan.ID
                    }
                ),

                TestRun testRun => Url.Action(
                    actionName: "Details",
                    controllerName: "TestRun",
                    new
                    {
                        area = "Project",
                        id = testRun.ID
                    }
                ),

                TestCaseVariant testCaseVariant => testCaseVariant.TestCase == null
                    ? null
                    : testCaseVariant.Project.Settings.UseTestVariants
                        ? Url.Action(
                            actionName: "Case",
                            controllerName: "TestLibrary",
                            new
                            {
                                area = "Project",
                                id = testCaseVariant.TestCase.ID,
                                variantId = testCaseVariant.ID
                            }
                        )
                        : Url.Action(
                            actionName: "Case",
                            controllerName: "TestLibrary",
                            new
                            {
                                area = "Project",
                                id = testCaseVariant.TestCase.ID
                            }
                        ),

                TestCase testCase => Url.Action(
                    actionName: "Case",
                    controllerName: "TestLibrary",
                    new
                    {
                        area = "Project",
                        id = testCase.ID
                    }
                ),

                Unit unit => Url.Action(
                    actionName: "Unit",
                    controllerName: "TestLibrary",
                    new
                    {
                        area = "Project",
                        id = unit.ID
                    }
                ),

                ReqFolder folder => Url.Action(
                    actionName: "Folder",
                    controllerName: "Requirements",
                    new
                    {
                        area = "Project",
                        id = folder.ID
                    }
                ),

                ReqDocument document => Url.Action(
                    actionName: "Document",
                    controllerName: "Requirements",
                    new
                    {
                        area = "Project",
                        id = document.ID
                    }
                ),

                ReqChapter chapter => Url.Action(
                    actionName: "Chapter",
                    controllerName: "Requirements",
                    new
                    {
                        area = "Project",
                        id = chapter.ID
                    }
                ),

                _ => null
            };
        }

        /// <summary>
        /// Node the user picked in the tree, kept only after it loaded as an IHierarchy and passed
        /// the view check. TableName and Id come from the loaded object, not from the request.
        /// </summary>
        private sealed record CurrentNodeSearchContext(string TableName, int Id, IHierarchy Hierarchy);
    }
}
