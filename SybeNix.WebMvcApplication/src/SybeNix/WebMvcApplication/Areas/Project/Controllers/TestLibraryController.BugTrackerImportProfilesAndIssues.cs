/*
 * Supports importing bug tracker issues into the test library and serves two JSON endpoints: one
 * reads the bug tracker's search capabilities for a test case and one searches its issues. Both
 * endpoints run the same checks in the same order: project, user, test case, view and edit rights,
 * then an enabled and configured bug tracker. Only after that do they call BugTrackerApi through
 * the project provider, using settings from the test case provider. On the import side,
 * ValidateBugTrackerImportQuickMapping checks the quick-field destinations first,
 * CreateBugTrackerImportIssueGroups then splits the issues into groups, and
 * CreateBugTrackerImportQuickRows writes one quick row per issue of a group. Saved import profiles
 * are kept unique by trimmed, case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    /// <summary>
    /// Normalizes each profile and drops those that come back null. Profiles are grouped by trimmed
    /// name ignoring case, and the last profile in each group wins; for example, " Smoke" followed
    /// by "smoke" keeps only the second. The result is sorted by Name in the current culture
    /// ignoring case and capped at 100 entries.
    /// </summary>
    private static List<TestLibraryBugTrackerImportProfileViewModel> NormalizeBugTrackerImportProfiles(
        Project project,
        IEnumerable<TestLibraryBugTrackerImportProfileViewModel> profiles)
    {
        return profiles
            .Select(profile => NormalizeBugTrackerImportProfile(project, profile))
            .Where(x => x != null)
            .GroupBy(x => NormalizeBugTrackerImportProfileName(x.Name), StringComparer.OrdinalIgnoreCase)
            .Select(x => x.Last())
            .OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
            .Take(100)
            .ToList();
    }

    /// <summary>
    /// Maps the mode case-insensitively to one of four lowercase values, so "Search" becomes
    /// "search". Null, empty or any unknown value falls back to "ids".
    /// </summary>
    private static string NormalizeBugTrackerImportMode(string mode)
    {
        if (string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase))
        {
            return "search";
        }

        if (string.Equals(mode, "manual", StringComparison.OrdinalIgnoreCase))
        {
            return "manual";
        }

        if (string.Equals(mode, "stored", StringComparison.OrdinalIgnoreCase))
        {
            return "stored";
        }

        return "ids";
    }

    /// <summary>
    /// Because both sides are null-coalesced and trimmed before an ordinal ignore-case compare,
    /// null, "" and "  " are all equal, and so are "Smoke " and "smoke".
    /// </summary>
    private static bool BugTrackerImportProfileNamesEqual(string left, string right)
    {
        return string.Equals(
            NormalizeBugTrackerImportProfileName(left),
            NormalizeBugTrackerImportProfileName(right),
            StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only replaces null with empty and trims; case is left alone, and callers supply
    /// case-insensitive comparison themselves.
    /// </summary>
    private static string NormalizeBugTrackerImportProfileName(string value)
    {
        return (value ?? string.Empty)
            .Trim();
    }

    /// <summary>
    /// Builds a failed profiles response that carries only the message; IsSuccess is false.
    /// </summary>
    private static TestLibraryBugTrackerImportProfilesResponseViewModel CreateBugTrackerImportProfilesError(string message)
    {
        return new TestLibraryBugTrackerImportProfilesResponseViewModel()
        {
            IsSuccess = false,
            Message = message
        };
    }

    /// <summary>
    /// Returns null when the mapping is acceptable or when no quick-field destination is selected,
    /// and an error response otherwise. Destinations that TryGetExcelImportQuickStyleFieldId does
    /// not parse yield 0 and are dropped, so ordinary test case destinations never reach the quick
    /// checks. The checks run in a fixed order: the project allows quick test cases, a quick style
    /// exists for the target unit, every selected field belongs to that style, and the grouping
    /// field is supported.
    /// </summary>
    private static TestLibraryBugTrackerImportResponseViewModel ValidateBugTrackerImportQuickMapping(
        TestUnit targetUnit,
        IEnumerable<string> destinations,
        string quickGroupSourceField)
    {
        HashSet<int> selectedFieldIds = destinations
            .Select(destination => TryGetExcelImportQuickStyleFieldId(destination, out var fieldId) ? fieldId : 0)
            .Where(fieldId => fieldId > 0)
            .ToHashSet();

        // No quick fields were mapped, so quick rows will not be created and there is nothing
        // further to validate.
        if (selectedFieldIds.Count <= 0)
        {
            return null;
        }

        Project project = targetUnit.Project;

        if (!project.Settings.SettingsQuickStyles.AllowQuickTestCases)
        {
            return CreateBugTrackerImportError(WebUiRes.UiQuickTestCasesAreDisabledForThisProject_Manual);
        }

        QuickStyle quickStyle = GetExcelImportQuickStyle(project, targetUnit);

        if (quickStyle == null)
        {
            return CreateBugTrackerImportError(WebUiRes.UiNoQuickStyleIsConfiguredForNewQuick_3C0D08AE);
        }

        HashSet<int> quickFieldIds = TestLibraryQuickRowsViewModelHelper
            .GetInputFields(quickStyle)
            .Select(x => x.ID)
            .ToHashSet();

        // Every selected ID must be an input field of the quick style; for example, selected {5,
        // 9} against style fields {5, 7} fails because 9 is missing.
        if (!selectedFieldIds.All(fieldId => quickFieldIds.Contains(fieldId)))
        {
            return CreateBugTrackerImportError(WebUiRes.UiTheQuickTestColumnMappingDoesNotMatch_72F9E9D7);
        }

        // The grouping source field is checked only when quick mappings exist;
        // IsBugTrackerImportSourceFieldSupported decides what it accepts.
        if (!IsBugTrackerImportSourceFieldSupported(project, quickGroupSourceField))
        {
            return CreateBugTrackerImportError(WebUiRes.UiSelectAGroupingColumnForQuickTestRows_8C8C4D62);
        }

        return null;
    }

    /// <summary>
    /// Without quick mappings, each issue becomes its own single-item group, in input order. With
    /// quick mappings, issues that share a key land in one group, and groups keep the order in
    /// which their keys first appear; for example, keys A, B, A produce [[i1, i3], [i2]].
    /// </summary>
    private static List<List<BugTrackerImportIssueSource>> CreateBugTrackerImportIssueGroups(
        Project project,
        TestLibraryBugTrackerImportRequest request,
        string bugTrackerProjectName,
        IReadOnlyList<BugTrackerImportIssueSource> issues,
        bool hasQuickMappings)
    {
        if (!hasQuickMappings)
        {
            return issues
                .Select(issue => new List<BugTrackerImportIssueSource>() { issue })
                .ToList();
        }

        List<List<BugTrackerImportIssueSource>> groups = new List<List<BugTrackerImportIssueSource>>();
        // The dictionary only locates an existing group, while the list preserves first-seen
        // order. The ordinal comparer keeps keys that differ only by case in separate groups.
        Dictionary<string, List<BugTrackerImportIssueSource>> groupsByKey = new Dictionary<string, List<BugTrackerImportIssueSource>>(StringComparer.Ordinal);

        foreach (BugTrackerImportIssueSource issue in issues)
        {
            string key = CreateBugTrackerImportQuickGroupKey(project, request, bugTrackerProjectName, issue);

            if (!groupsByKey.TryGetValue(key, out List<BugTrackerImportIssueSource> group))
            {
                group = new List<BugTrackerImportIssueSource>();
                groupsByKey.Add(key, group);
                groups.Add(group);
            }

            group.Add(issue);
        }

        return groups;
    }

    /// <summary>
    /// When no grouping field is set, the key is "row:" plus the issue's source row index, so each
    /// row normally forms its own group. Otherwise the key is "value:" plus the value read from the
    /// chosen source field, so issues with equal field values are grouped together.
    /// </summary>
    private static string CreateBugTrackerImportQuickGroupKey(
        Project project,
        TestLibraryBugTrackerImportRequest request,
        string bugTrackerProjectName,
        BugTrackerImportIssueSource issue)
    {
        if (string.IsNullOrWhiteSpace(request.QuickGroupSourceField))
        {
            return "row:" + issue.RowIndex.ToString(CultureInfo.InvariantCulture);
        }

        // Supplies the same project and bug tracker context that the row writer uses, so a field
        // is read the same way during grouping and during import.
        BugTrackerImportSourceContext sourceContext = new BugTrackerImportSourceContext()
        {
            Project = project,
            ProjectName = project.Name,
            BugTrackerProjectId = request.ProjectId,
            BugTrackerProjectName = bugTrackerProjectName,
            RowIndex = issue.RowIndex
        };
        string value = ReadBugTrackerImportSourceValue(
            request.QuickGroupSourceField,
            issue.Issue,
            issue.SourceIssue,
            sourceContext,
            0);

        return "value:" + value;
    }

    /// <summary>
    /// Writes one quick row per issue in the group, all attached to primaryVariant. For each quick
    /// field, the mapped value is written into the matching cell. Then the import attributes and
    /// dynamic attributes are applied to the row.
    /// </summary>
    private static void CreateBugTrackerImportQuickRows(
        Project project,
        TestUnit parentUnit,
        TestLibraryBugTrackerImportRequest request,
        string bugTrackerProjectName,
        TestCaseVariant primaryVariant,
        IReadOnlyList<BugTrackerImportIssueSource> issueGroup,
        IReadOnlyDictionary<string, BugTrackerImportMapping> mappingByDestination,
        IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleField> quickFields)
    {
        // rowIndex is the 0-based position inside the group and becomes OrderPosition, so rows
        // keep the group order: the first issue gets 0 and the second gets 1.
        for (int rowIndex = 0; rowIndex < issueGroup.Count; rowIndex++)
        {
            BugTrackerImportIssueSource issue = issueGroup[rowIndex];
            TestCaseQuickRow row = project.TestCaseManager.CreateNewTestCaseQuickRow();
            row.Variant = primaryVariant;
            row.OrderPosition = rowIndex;
            // The row is stored first, and its cells are ensured afterwards, before any cell is
            // written.
            row.Store();
            row.EnsureCells();

            // RowIndex here is the issue's own source row, not the position within the group.
            BugTrackerImportSourceContext sourceContext = new BugTrackerImportSourceContext()
            {
                Project = project,
                ProjectName = project.Name,
                BugTrackerProjectId = request.ProjectId,
                BugTrackerProjectName = bugTrackerProjectName,
                RowIndex = issue.RowIndex
            };

            foreach (SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleField quickField in quickFields)
            {
                // Builds the destination key from the quick prefix and the field ID. This is the
                // form that mappingByDestination is looked up by.
                string destination = ExcelImportDestinationQuickPrefix + quickField.ID.ToString(CultureInfo.InvariantCulture);
                string value = GetBugTrackerImportValue(
                    issue.Issue,
                    issue.SourceIssue,
                    sourceContext,
                    mappingByDestination,
                    destination);

                // An empty or whitespace value leaves the cell untouched instead of clearing it.
                if (string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                TestCaseQuickCell cell = row.Cells.GetCellForStyleField(quickField);
                if (cell == null)
                {
                    continue;
                }

                // The value is normalized for the field type, and the same result is written to
                // both ValueRaw and Value.
                string normalizedValue = TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(quickField, value);
                cell.ValueRaw = normalizedValue;
                cell.Value = normalizedValue;
                cell.Store();
            }

            // Attributes are applied once per row, after all of its cells have been stored.
            StoreBugTrackerImportAttributes(
                project,
                row,
                issue.Issue,
                issue.SourceIssue,
                request.ProjectId,
                bugTrackerProjectName,
                issue.RowIndex,
                request);
            ApplyBugTrackerImportDynamicAttributes(
                project,
                parentUnit,
                row,
                issue.Issue,
                issue.SourceIssue,
                sourceContext,
                mappingByDestination);
        }
    }

    /// <summary>
    /// Puts the trimmed query into exactly one request property, chosen by the normalized mode; the
    /// others are null. For example, mode "manual" sets only ManualQuery, and mode "ids" splits the
    /// query through SplitBugTrackerIssueIds. A blank issue type is sent as null, attachments are
    /// not requested, and a null Issues list becomes an empty array.
    /// </summary>
    private static IReadOnlyList<DorbevanIssue> LoadBugTrackerIssues(
        ProjectPropertyGridProvider projectProvider,
        BugTrackerPropertyGridProviderBase testCaseProvider,
        TestLibraryBugTrackerIssueSearchRequest request,
        int bugTrackerProjectId)
    {
        string mode = NormalizeBugTrackerIssueSearchMode(request.Mode);
        string query = request.Query?.Trim() ?? string.Empty;

        IssuesForProjectResult issuesForProjectResult = projectProvider.BugTrackerApi.GetIssuesForProject(new IssuesForProjectInformation()
        {
            AdvancedSettings = CreateBugTrackerApiAdvancedSettings(testCaseProvider),
            ProjectID = bugTrackerProjectId,
            IssueIDs = string.Equals(mode, "ids", StringComparison.OrdinalIgnoreCase) ? SplitBugTrackerIssueIds(query) : null,
            SearchText = string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase) ? query : null,
            ManualQuery = string.Equals(mode, "manual", StringComparison.OrdinalIgnoreCase) ? query : null,
            StoredQuery = string.Equals(mode, "stored", StringComparison.OrdinalIgnoreCase) ? query : null,
            IssueType = string.IsNullOrWhiteSpace(request.IssueType) ? null : request.IssueType.Trim(),
            IncludeAttachments = false
        });

        return issuesForProjectResult.Issues ?? Array.Empty<DorbevanIssue>();
    }

    /// <summary>
    /// A query is required in every mode except "search", so a search with blank text is allowed,
    /// while an empty ids, manual or stored query is rejected.
    /// </summary>
    private static bool IsBugTrackerIssueSearchQueryMissing(TestLibraryBugTrackerIssueSearchRequest request)
    {
        string mode = NormalizeBugTrackerIssueSearchMode(request.Mode);

        return !string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase)
            && string.IsNullOrWhiteSpace(request.Query);
    }

    /// <summary>
    /// Follows the same mapping as the import mode: known values are matched case-insensitively and
    /// anything else becomes "ids".
    /// </summary>
    private static string NormalizeBugTrackerIssueSearchMode(string mode)
    {
        if (string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase))
        {
            return "search";
        }

        if (string.Equals(mode, "manual", StringComparison.OrdinalIgnoreCase))
        {
            return "manual";
        }

        if (string.Equals(mode, "stored", StringComparison.OrdinalIgnoreCase))
        {
            return "stored";
        }

        return "ids";
    }

    /// <summary>
    /// Returns supported BugTracker search modes and issue types for one test case.
    /// </summary>
    /// <param name="testCaseId">The test case id.</param>
    /// <returns>The capabilities JSON result.</returns>
    [HttpGet("case/{testCaseId:int}/bugtracker/issues/capabilities")]
    [Produces("application/json")]
    public IActionResult GetCaseBugTrackerIssueSearchCapabilities([FromRoute] int testCaseId)
    {
        // Lookup failures for the project, user or test case, and missing rights, return dedicated
        // results. Bug tracker problems are instead returned as a JSON capabilities error carrying
        // a message.
        return this.DoCallExceptionWrapped(() =>
        {
            Project project = this.GetCurrentProject();

            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user == null)
            {
                return UserNotFound();
            }

            TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);

            if (testCase == null)
            {
                return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
            }

            // The user must be able to both view the test case and edit its basics.
            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
            {
                return JsonForbidden();
            }

            if (!CanEditBasics(project, user, testCase))
            {
                return JsonForbidden();
            }

            BugTrackerModule bugTrackerModule = new BugTrackerModule(project, () => user);

            if (!bugTrackerModule.IsEnabled)
            {
                return Json(CreateBugTrackerIssueCapabilitiesError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            // IsBugTrackerUsable is checked before any provider is built, and a null project
            // provider is then treated as the same configuration error.
            if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
            {
                return Json(CreateBugTrackerIssueCapabilitiesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            ProjectPropertyGridProvider projectProvider = CreateBugTrackerProjectProvider(project, bugTrackerModule);

            if (projectProvider == null)
            {
                return Json(CreateBugTrackerIssueCapabilitiesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            BugTrackerPropertyGridProviderBase testCaseProvider = CreateTestCaseBugTrackerProvider(bugTrackerModule, testCase);
            int bugTrackerProjectId = testCaseProvider.LookupBugTrackerProjectID();

            // Azure DevOps needs AzureDevOpsProjectId to be set; every other tracker type needs a
            // positive looked-up project ID.
            if (projectProvider.BugtrackerType == BugTrackerType.AzureDevOps
                ? projectProvider.AzureDevOpsProjectId == null
                : bugTrackerProjectId <= 0)
            {
                return Json(CreateBugTrackerIssueCapabilitiesError(WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE));
            }

            try
            {
                // Requests issue types and stored queries together with the capabilities. The
                // numeric project ID is passed as an invariant-culture string.
                CapabilitiesResult capabilities = projectProvider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation()
                {
                    AdvancedSettings = CreateBugTrackerApiAdvancedSettings(testCaseProvider),
                    ProjectID = bugTrackerProjectId.ToString(CultureInfo.InvariantCulture),
                    WantIssueTypes = true,
                    WantStoredQueries = true
                });

                return Json(BugTrackerIssueSearchCapabilitiesViewModelHelper.ToIssueSearchCapabilitiesViewModel(capabilities));
            }
            catch (Exception ex)
            {
                // The failure is logged, and the message of the effective inner exception is
                // returned, falling back to the outer exception's message.
                LogCentral.Current.Error(ex, "Error during TestLibraryController.GetCaseBugTrackerIssueSearchCapabilities.");
                return Json(CreateBugTrackerIssueCapabilitiesError(ex.GetEffectiveException()?.Message ?? ex.Message));
            }
        });
    }

    /// <summary>
    /// Searches BugTracker issues for a test case.
    /// </summary>
    /// <param name="testCaseId">The test case id.</param>
    /// <param name="request">The BugTracker issue search request.</param>
    /// <returns>The search result JSON.</returns>
    [HttpPost("case/{testCaseId:int}/bugtracker/issues/search")]
    [Produces("application/json")]
    public IActionResult SearchCaseBugTrackerIssues([FromRoute] int testCaseId,
        [FromBody] TestLibraryBugTrackerIssueSearchRequest request)
    {
        // Applies the same project, user, test case, rights and configuration checks as the
        // capabilities endpoint, with search-specific error models.
        return this.DoCallExceptionWrapped(() =>
        {
            Project project = this.GetCurrentProject();

            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user == null)
            {
                return UserNotFound();
            }

            TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);

            if (testCase == null)
            {
                return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
            }

            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
            {
                return JsonForbidden();
            }

            if (!CanEditBasics(project, user, testCase))
            {
                return JsonForbidden();
            }

            BugTrackerModule bugTrackerModule = new BugTrackerModule(project, () => user);

            if (!bugTrackerModule.IsEnabled)
            {
                return Json(CreateBugTrackerIssueSearchError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
            {
                return Json(CreateBugTrackerIssueSearchError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            // A missing body and a missing query are checked before any provider is created, and
            // both return the same prompt to enter IDs or search text.
            if (request == null || IsBugTrackerIssueSearchQueryMissing(request))
            {
                return Json(CreateBugTrackerIssueSearchError(WebUiRes.UiEnterIssueIdsOrASearchText_A849F7F9));
            }

            ProjectPropertyGridProvider projectProvider = CreateBugTrackerProjectProvider(project, bugTrackerModule);

            if (projectProvider == null)
            {
                return Json(CreateBugTrackerIssueSearchError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            BugTrackerPropertyGridProviderBase testCaseProvider = CreateTestCaseBugTrackerProvider(bugTrackerModule, testCase);
            int bugTrackerProjectId = testCaseProvider.LookupBugTrackerProjectID();

            // Uses the same project-configured rule as the capabilities endpoint, which differs
            // between Azure DevOps and other trackers.
            if (projectProvider.BugtrackerType == BugTrackerType.AzureDevOps
                ? projectProvider.AzureDevOpsProjectId == null
                : bugTrackerProjectId <= 0)
            {
                return Json(CreateBugTrackerIssueSearchError(WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE));
            }

            try
            {
                IReadOnlyList<DorbevanIssue> issues = LoadBugTrackerIssues(
                    projectProvider,
                    testCaseProvider,
                    request,
                    bugTrackerProjectId);
                // Every issue is converted before any limit applies, so TotalCount reflects the
                // full result.
                List<TestLibraryBugTrackerIssueViewModel> issueViewModels = issues
                    .Select(CreateBugTrackerIssueViewModel)
                    .ToList();

                // Only the first 200 issues are returned for preview. For example, 350 found
                // issues return 200 with TotalCount 350 and PreviewLimit 200.
                return Json(new TestLibraryBugTrackerIssueSearchResponse()
                {
                    IsSuccess = true,
                    Issues = issueViewModels.Take(200).ToList(),
                    TotalCount = issueViewModels.Count,
                    PreviewLimit = 200
                });
            }
            catch (Exception ex)
            {
                // Search failures are logged and reported with the effective exception's message,
                // the same way as in the capabilities endpoint.
                LogCentral.Current.Error(ex, "Error during TestLibraryController.SearchCaseBugTrackerIssues.");
                return Json(CreateBugTrackerIssueSearchError(ex.GetEffectiveException()?.Message ?? ex.Message));
            }
        });
    }
}
