/*
 * Searches one project for a term across test library items, planned and run test content,
 * containers, environments, plans, runs, linked tickets and requirements. doSearchSubString reads
 * project and user settings and has the AddSearchSqls builders fill one list of SQL queries, each
 * paired with the table it pages on. ReadVisibleSearchResults then runs each query in keyset pages
 * through ReadSearchPage. It drops rows already accepted for the same table and ID and rows the
 * user may not view, then applies the review-state filter and an optional case-sensitive or
 * whole-word regex. It keeps at most 50 matches per query, and earlier queries win duplicates.
 */
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Collections;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForAll
{
    /// <summary>
    /// Holds no mutable static state; each search builds its own query list, accepted-key set and
    /// test case visibility check.
    /// </summary>
    public static class SearchForAllController
    {
        /// <summary>
        /// Counts accepted matches per query source, not rows read, and stops reading that source's
        /// pages once reached. Several sources can report the same table, for example the library,
        /// variant and ticket queries can all report TestCases. Together they can therefore return
        /// more than 50 items of one table.
        /// </summary>
        private const int MatchLimitPerSource = 50;

        /// <summary>
        /// Yields the ticket text: a non-empty AlternativeIssueID wins, else a positive IssueID
        /// cast to text, else NULL because the CASE has no ELSE, so such rows never match LIKE.
        /// Example: AlternativeIssueID '' with IssueID 1234 gives '1234', which a search for '23'
        /// finds. The same expression is both selected as SearchIn01_ and filtered on, so the regex
        /// check sees exactly the text the SQL matched.
        /// </summary>
        private const string TicketIdSqlExpression =
            "CASE WHEN [BugTrackerItems].[AlternativeIssueID] IS NOT NULL\r\n" +
            "\tAND [BugTrackerItems].[AlternativeIssueID] <> ''\r\n" +
            "\tTHEN [BugTrackerItems].[AlternativeIssueID]\r\n" +
            "\tWHEN [BugTrackerItems].[IssueID] > 0 THEN CAST([BugTrackerItems].[IssueID] AS NVARCHAR(20))\r\n" +
            "END";

        /// <summary>
        /// Builds the in-memory counterpart of CreateAttributeSearchSql for the exact-text regex.
        /// Each attribute adds a space and its name, and also a space and its value unless its
        /// field is a single-line password box. Objects without attributes yield an empty string.
        /// The password rule must stay in step with the SQL side, or case-sensitive and whole-word
        /// searches would judge a different text than the LIKE query matched.
        /// </summary>
        private static string CreateSearchResultAttributeCompareText(SearchForAllResultItem resultItem)
        {
            if (resultItem.FactoredObject is not IAttributeAware attributeAware)
            {
                return string.Empty;
            }

            StringBuilder attributeText = new();
            foreach (Attribute attribute in attributeAware.Attributes)
            {
                // The leading space keeps the text of adjacent attributes, and of the last
                // database column this is appended to, from running together, so a \b word
                // boundary exists between them.
                attributeText.Append(' ');
                attributeText.Append(attribute.Name);
                // Values of single-line password fields are never added, matching the SQL
                // fragment, which also excludes them; the attribute name is still compared.
                if (attribute.AttributeStyleField.FieldType != AttributeStyleFieldType.TextBoxSingleLinePassword)
                {
                    attributeText.Append(' ');
                    attributeText.Append(attribute.Value);
                }
            }
            return attributeText.ToString();
        }

        /// <summary>
        /// Returns a fragment that starts with OR, so it must sit inside a parenthesised OR chain
        /// of LIKE tests on the table named by objectTableExpression. It matches objects with an
        /// attribute whose name contains the term, or whose value contains it when the attribute's
        /// style field is missing or not a password field. The LEFT OUTER JOIN keeps attributes
        /// that have no style field, whose FieldType is then NULL. objectType must equal the value
        /// stored in [Attributes].[ObjectType] for that table.
        /// </summary>
        private static string CreateAttributeSearchSql(string objectTableExpression, string objectType, string searchFor)
        {
            // The enum's declared name is the text compared against
            // [AttributeStyleFields].[FieldType] to keep password values out of the match.
            string passwordFieldType = AttributeStyleFieldType.TextBoxSingleLinePassword.DeclaredName();
            return $"OR {objectTableExpression}.[ID] IN\r\n" +
$"(\r\n" +
$"    SELECT [Attributes].[ObjectID]\r\n" +
$"    FROM [Attributes]\r\n" +
$"        LEFT OUTER JOIN [AttributeStyleFields]\r\n" +
$"            ON [AttributeStyleFields].[ID]=[Attributes].[AttributeStyleFieldID]\r\n" +
$"    WHERE [Attributes].[ObjectType]='{objectType}'\r\n" +
$"        AND\r\n" +
$"        (\r\n" +
$"            [Attributes].[Name] LIKE '%{searchFor}%'\r\n" +
$"            OR\r\n" +
$"            (\r\n" +
$"                ([AttributeStyleFields].[FieldType] IS NULL OR [AttributeStyleFields].[FieldType] <> '{passwordFieldType}')\r\n" +
$"                AND [Attributes].[Value] LIKE '%{searchFor}%'\r\n" +
$"            )\r\n" +
$"        )\r\n" +
$")";
        }

        /// <summary>
        /// Worker-driven overload: each accepted match is sent through ReportProgress with the item
        /// as user state instead of being collected, so the returned list is empty when a worker is
        /// given. Cancellation is taken from the worker via CancelHelper; a null worker gives a
        /// null cancelable and the matches are returned in the list.
        /// </summary>
        public static List<SearchForAllResultItem> PerformSearch(BackgroundWorker backgroundWorker, SearchForAllInfo searchForAllInfo, Project currentProject, User user)
        {
            return doSearchSubString(backgroundWorker, backgroundWorker == null ? null : CancelHelper.ToCancelable(backgroundWorker), searchForAllInfo, currentProject, user);
        }

        /// <summary>
        /// Overload without a worker: matches are collected and returned, and the given cancelable
        /// is checked before each page and each row.
        /// </summary>
        public static List<SearchForAllResultItem> PerformSearch(Cancelable cancelable, SearchForAllInfo searchForAllInfo, Project currentProject, User user)
        {
            return doSearchSubString(null, cancelable, searchForAllInfo, currentProject, user);
        }

        /// <summary>
        /// Shared body of both overloads. currentProject must not be null because its settings and
        /// data querier are read directly. user may be null, which leaves environments out of the
        /// search and turns off every visibility check. The term is saved as typed before the info
        /// is replaced by its ForSql() result, whose values the builders interpolate into the SQL
        /// text.
        /// </summary>
        private static List<SearchForAllResultItem> doSearchSubString(BackgroundWorker bw, Cancelable cancelable, SearchForAllInfo searchForAllInfo, Project currentProject, User user)
        {
            // A null info is replaced by a default instance, so scope, term and options come from
            // its defaults.
            searchForAllInfo ??= new();
            // Kept before ForSql so that CreateMatchRegex escapes and matches the term as the user
            // entered it, while the SQL strings use the ForSql form.
            string originalSearchFor = searchForAllInfo.SearchFor;
            searchForAllInfo = searchForAllInfo.ForSql();

            bool useTestVariants = currentProject.Settings.UseTestVariants;
            bool useTestContainers = currentProject.Settings.TestContainersEnabled;
            // True only when a user is known and explicitly does not hide environments; a null
            // user or null ProjectSettings gives null, which is not equal to false, so environment
            // queries are skipped.
            bool useEnvironments = user?.ProjectSettings?.TreeHideEnvironmentIfOnlyOne == false;
            bool useRequirements = currentProject.Settings.RequirementsEnabled;
            bool useRequirementFolders = currentProject.Settings.ReqFoldersEnabled;
            // The runnable filters are computed once and inserted into every planned-case,
            // variant, result-item and suite query.
            // The test runs scope searches the runs' content, whatever the user's tree shows.
            RunnableTreeVisibility runnableTreeVisibility = searchForAllInfo.SearchIn == SearchForAllInWhat.TestRuns ? new(false, true) : GetRunnableTreeVisibility(user);
            // Each fragment begins with AND and is placed inside a WHERE clause; for one runnable
            // row kind or both hidden it narrows or empties those queries.
            string runnableCaseVisibilitySql = GetRunnableTreeVisibilitySql(runnableTreeVisibility, "[RunnableTestCases]");
            string runnableSuitVisibilitySql = GetRunnableTreeVisibilitySql(runnableTreeVisibility, "[RunnableTestSuits]");

            // Each tuple holds the SQL text and the source table whose [ID] column ReadSearchPage
            // pages on. The list order is the order the sources are read, and so decides which
            // source claims a shared table and ID first.
            List<MyTuple<string, string>> sqls = [];
            AddSearchSqls(new SearchSqlBuildContext(
                SearchForAllInfo: searchForAllInfo,
                Sqls: sqls,
                UseTestVariants: useTestVariants,
                UseTestContainers: useTestContainers,
                UseEnvironments: useEnvironments,
                UseRequirements: useRequirements,
                UseRequirementFolders: useRequirementFolders,
                RunnableCaseVisibilitySql: runnableCaseVisibilitySql,
                RunnableSuitVisibilitySql: runnableSuitVisibilitySql
            ));

            // Invalidates the querier's cached data, when a cache manager exists, before the paged
            // reads, which use the cache in read-and-write mode keyed by source.
            currentProject.DataQuerier.CacheManager?.InvalidateData();
            // With a worker this list stays empty, because every match is reported through
            // ReportProgress instead.
            List<SearchForAllResultItem> searchResults = ReadVisibleSearchResults(bw, cancelable, originalSearchFor, searchForAllInfo, currentProject, user, sqls);
            return searchResults;
        }

        /// <summary>
        /// Without a user or project settings, templates are included and test-run children
        /// excluded.
        /// </summary>
        private static RunnableTreeVisibility GetRunnableTreeVisibility(User user)
        {
            return new RunnableTreeVisibility(
                user?.ProjectSettings?.TreeShowTestTemplateIfAvailable ?? true,
                user?.ProjectSettings?.TreeShowTestRunChildren ?? false
            );
        }

        /// <summary>
        /// Turns the two flags into a condition on the runnable table's TestPlanID and TestRunID.
        /// (true, true) gives no filter. (true, false) keeps rows with TestPlanID &gt; 0 and
        /// TestRunID &lt;= 0. (false, true), used for the TestRuns scope, keeps rows with TestRunID
        /// &gt; 0. (false, false) gives AND 1 = 0, an always-false condition that leaves those
        /// queries empty rather than unfiltered.
        /// </summary>
        private static string GetRunnableTreeVisibilitySql(RunnableTreeVisibility visibility, string tableExpression)
        {
            if (visibility.IncludeTemplates && visibility.IncludeTestRunChildren)
            {
                return string.Empty;
            }
            if (visibility.IncludeTemplates)
            {
                return $"AND {tableExpression}.[TestPlanID] > 0 AND {tableExpression}.[TestRunID] <= 0";
            }
            if (visibility.IncludeTestRunChildren)
            {
                return $"AND {tableExpression}.[TestRunID] > 0";
            }
            // Neither kind is visible, so the appended condition matches no row while keeping the
            // query text valid.
            return "AND 1 = 0";
        }

        /// <summary>
        /// Adds current-tree queries for containers, environments, plans and runs. Each restricts
        /// ParentHierarchyIDs with a prefix LIKE on the selected node's HierarchyIDs, so only rows
        /// whose stored hierarchy begins with that value are found. Containers and environments
        /// depend on project and user settings, and only the run query also searches attributes.
        /// </summary>
        private static void AddCurrentTreeProjectItemSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestContainers = context.UseTestContainers;
            bool useEnvironments = context.UseEnvironments;
            // Containers are searched only when the project enables them.
            if (useTestContainers)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                                SELECT /*SearchPage*/\r\n" +
$"\t\t                                    [TestContainers].[Name] AS F_Name,\r\n" +
$"\t\t                                    '{new TestContainer().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                    '{"testcontainer"}' AS F_ImageKey,\r\n" +
$"\t\t                                    [TestContainers].[ID] AS F_ID,\r\n" +
$"\t\t                                    'TestContainers' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                    [TestContainers].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                    [TestContainers].[Description] AS SearchIn02_\r\n" +
$"\t\t                                FROM [TestContainers]\r\n" +
$"\t\t                                WHERE (\r\n" +
$"\t\t                                (\r\n" +
$"\t\t                                   [TestContainers].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [TestContainers].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                )\r\n" +
$"\t\t                                AND [TestContainers].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                                ", "TestContainers"));
            }

            // Skipped unless useEnvironments, which needs a known user who does not hide
            // environments.
            if (useEnvironments)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                                SELECT /*SearchPage*/\r\n" +
$"\t\t                                    [TestEnvironments].[Name] AS F_Name,\r\n" +
$"\t\t                                    '{new TestEnvironment().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                    '{"testenvironment"}' AS F_ImageKey,\r\n" +
$"\t\t                                    [TestEnvironments].[ID] AS F_ID,\r\n" +
$"\t\t                                    'TestEnvironments' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                    [TestEnvironments].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                    [TestEnvironments].[Description] AS SearchIn02_\r\n" +
$"\t\t                                FROM [TestEnvironments]\r\n" +
$"\t\t                                WHERE (\r\n" +
$"\t\t                                (\r\n" +
$"\t\t                                   [TestEnvironments].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [TestEnvironments].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                )\r\n" +
$"\t\t                                AND [TestEnvironments].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                                ", "TestEnvironments"));
            }

            // Test plans and runs are always added in this scope, with no project setting check.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestPlans].[Name] AS F_Name,\r\n" +
$"\t\t                                '{new TestPlan().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testplan"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestPlans].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestPlans' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestPlans].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                [TestPlans].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestPlans]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [TestPlans].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestPlans].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [TestPlans].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "TestPlans"));
            // Unlike the other project items, runs also match by attribute: the leading OR of the
            // attribute fragment joins the Name and Description tests inside the inner
            // parentheses, so the hierarchy condition still applies.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestRuns].[Name] AS F_Name,\r\n" +
$"\t\t                                '{new TestRun().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testrun"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestRuns].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestRuns' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestRuns].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                [TestRuns].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestRuns]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [TestRuns].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestRuns].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            {CreateTestRunAttributeSearchSql(searchForAllInfo.SearchFor)}\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [TestRuns].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "TestRuns"));
        }

        /// <summary>
        /// Adds current-tree queries over planned content: result items, planned test cases, their
        /// variants and planned suites. Each query is limited to the subtree by ParentHierarchyIDs.
        /// Each is also limited to the user's runnable visibility by the case or suite fragment
        /// from doSearchSubString, so templates or run children the tree hides are not returned.
        /// </summary>
        private static void AddCurrentTreeRunnableSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestVariants = context.UseTestVariants;
            string runnableCaseVisibilitySql = context.RunnableCaseVisibilitySql;
            string runnableSuitVisibilitySql = context.RunnableSuitVisibilitySql;
            // Result items match on their own Description but are named after the joined planned
            // case. The visibility fragment filters on the joined [RunnableTestCases] columns. An
            // item without a matching case row has NULL there, so it passes only when the fragment
            // is empty.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestCaseResultItem().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestcase-resultitem"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestCaseResultItems].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestCaseResultItems' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCaseResultItems].[Description] AS SearchIn01_\r\n" +
$"\t\t                            FROM [RunnableTestCaseResultItems]\r\n" +
$"\t\t\t\t\t\t\t\t\t\tLEFT JOIN [RunnableTestCases] ON [RunnableTestCases].[ID] = [RunnableTestCaseResultItems].[RunnableTestCaseID]\r\n" +
$"\t\t                            WHERE ( [RunnableTestCaseResultItems].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t\tAND [RunnableTestCaseResultItems].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCaseResultItems"));
            // The LEFT OUTER JOIN on [TAGS] yields one row per tag, or a single row with a NULL
            // tag for an untagged case, so one case can span several rows. ReadSearchPage pages
            // these by case ID and tag ID together, and the reader's key set keeps only the first
            // accepted row.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestCase().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestcase"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestCases].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestCases' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestCases].[Description] AS SearchIn02_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS SearchIn03_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTestStepsDescription] AS SearchIn04_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCasePrerequisitesDescription] AS SearchIn05_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseExpectedResultsDescription] AS SearchIn06_,\r\n" +
$"\t\t                                [Tags].[Tag] AS SearchIn07_\r\n" +
$"\r\n" +
$"\t\t                            FROM [RunnableTestCases]\r\n" +
$"\t\t\t\t\t\t\t\t\t\tLEFT OUTER JOIN [TAGS] ON [TAGS].[OwningID]=[RunnableTestCases].[ID] AND [TAGS].[OwningType]='RunnableTestCases'\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                                   [RunnableTestCases].[TestCaseDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[TestCaseTitle] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[TestCaseTestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[TestCasePrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[TestCaseExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [RunnableTestCases].[TestCaseDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [Tags].[Tag]  LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [RunnableTestCases].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCases"));
            // With variants enabled each match is reported as the variant itself. With them
            // disabled, F_ID and F_TableName point at the owning RunnableTestCases row, so a
            // variant match surfaces its planned case and shares the earlier query's dedup key.
            // Paging still uses [RunnableTestCaseVariants].[ID], because the source stays
            // RunnableTestCaseVariants.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{(useTestVariants ? new PlannedTestCaseVariant().UserReadableObjectType : new PlannedTestCase().UserReadableObjectType)}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{(useTestVariants ? "variant" : "plannedtestcase")}' AS F_ImageKey,\r\n" +
$"\t\t                                {(useTestVariants ? "[RunnableTestCaseVariants].[ID]" : "[RunnableTestCaseVariants].[RunnableTestCaseID]")} AS F_ID,\r\n" +
$"\t\t                                '{(useTestVariants ? "RunnableTestCaseVariants" : "RunnableTestCases")}' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCaseTestStepsDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCasePrerequisitesDescription] AS SearchIn02_,\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCaseExpectedResultsDescription] AS SearchIn03_\r\n" +
$"\t\t                            FROM [RunnableTestCaseVariants]\r\n" +
$"\t\t\t\t\t\t\t\t\tLEFT JOIN [RunnableTestCases] ON [RunnableTestCases].[ID] = [RunnableTestCaseVariants].[RunnableTestCaseID]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [RunnableTestCaseVariants].[TestCaseTestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [RunnableTestCaseVariants].[TestCasePrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [RunnableTestCaseVariants].[TestCaseExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [RunnableTestCaseVariants].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCaseVariants"));
            // Planned suites take the suite fragment, which is built from the same flags as the
            // case fragment but names the suite table.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestUnit().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestunit"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestSuits].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestSuits' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitTitle] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitDescription] AS SearchIn02_\r\n" +
$"\t\t                            FROM [RunnableTestSuits]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [RunnableTestSuits].[TestSuitTitle] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [RunnableTestSuits].[TestSuitDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [RunnableTestSuits].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t{runnableSuitVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestSuits"));
        }

        /// <summary>
        /// Adds current-tree queries over the test library: test cases with tags and attributes,
        /// case variants and suites, each limited to the subtree by a ParentHierarchyIDs prefix.
        /// </summary>
        private static void AddCurrentTreeTestLibrarySearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestVariants = context.UseTestVariants;
            // Unlike the global library query this one has no direct ID match; the attribute
            // fragment sits inside the inner OR chain, so attribute matches still need the subtree
            // condition.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestCases].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new TestCase().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testcase"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestCases].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestCases' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestCases].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [TestCases].[Title] AS SearchIn02_,\r\n" +
$"\t\t                                [TestCases].[TestStepsDescription] AS SearchIn03_,\r\n" +
$"\t\t                                [TestCases].[PrerequisitesDescription] AS SearchIn04_,\r\n" +
$"\t\t                                [TestCases].[ExpectedResultsDescription] AS SearchIn05_,\r\n" +
$"\t\t                                [TestCases].[Description] AS SearchIn06_,\r\n" +
$"\t\t                                [Tags].[Tag] AS SearchIn07_\r\n" +
$"\t\t                            FROM [TestCases]\r\n" +
$"\t\t\t\t\t\t\t\t\t\tLEFT OUTER JOIN [TAGS] ON [TAGS].[OwningID]=[TestCases].[ID] AND [TAGS].[OwningType]='TestCases'\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [TestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCases].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCases].[TestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCases].[PrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCases].[ExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [Tags].[Tag]  LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            {CreateTestCaseAttributeSearchSql(searchForAllInfo.SearchFor)}\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [TestCases].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "TestCases"));
            // With test variants disabled, a variant match reports its owning test case
            // (TestCaseID) under TestCases, so it shares that query's dedup key and the bulk
            // visibility path for TestCases pages.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestCases].[Title] AS F_Name,\r\n" +
$"\t\t                                '{(useTestVariants ? new TestCaseVariant().UserReadableObjectType : new TestCase().UserReadableObjectType)}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{(useTestVariants ? "variant" : "testcase")}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestCaseVariants].[{(useTestVariants ? "ID" : "TestCaseID")}] AS F_ID,\r\n" +
$"\t\t                                '{(useTestVariants ? "TestCaseVariants" : "TestCases")}' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestCaseVariants].[TestStepsDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [TestCaseVariants].[PrerequisitesDescription] AS SearchIn02_,\r\n" +
$"\t\t                                [TestCaseVariants].[ExpectedResultsDescription] AS SearchIn03_\r\n" +
$"\t\t                            FROM [TestCaseVariants]\r\n" +
$"\t\t\t\t\t\t\t\t\tLEFT JOIN [TestCases] ON [TestCases].[ID] = [TestCaseVariants].[TestCaseID]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [TestCaseVariants].[TestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCaseVariants].[PrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCaseVariants].[ExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [TestCaseVariants].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "TestCaseVariants"));
            // Suites match on Title and Description only, with no tag or attribute search.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestSuits].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new TestUnit().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testunit"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestSuits].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestSuits' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestSuits].[Title] AS SearchIn01_,\r\n" +
$"\t\t                                [TestSuits].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestSuits]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [TestSuits].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestSuits].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [TestSuits].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "TestSuits"));
        }

        /// <summary>
        /// Adds whole-project queries, without a hierarchy condition, for containers, environments,
        /// plans and runs. It is also reached for the TestCaseLibrary scope, where every SearchIn
        /// == Globally check fails and nothing is added. Containers and environments additionally
        /// need their settings.
        /// </summary>
        private static void AddGlobalProjectItemSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestContainers = context.UseTestContainers;
            bool useEnvironments = context.UseEnvironments;
            if (searchForAllInfo.SearchIn == SearchForAllInWhat.Globally && useTestContainers)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                                SELECT /*SearchPage*/\r\n" +
$"\t\t                                    [TestContainers].[Name] AS F_Name,\r\n" +
$"\t\t                                    '{new TestContainer().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                    '{"testcontainer"}' AS F_ImageKey,\r\n" +
$"\t\t                                    [TestContainers].[ID] AS F_ID,\r\n" +
$"\t\t                                    'TestContainers' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                    [TestContainers].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                    [TestContainers].[Description] AS SearchIn02_\r\n" +
$"\t\t                                FROM [TestContainers]\r\n" +
$"\t\t                                WHERE ( [TestContainers].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [TestContainers].[Description] LIKE '%{searchForAllInfo.SearchFor}%')\r\n" +
$"\t\t                                ", "TestContainers"));
            }

            if (searchForAllInfo.SearchIn == SearchForAllInWhat.Globally && useEnvironments)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                                SELECT /*SearchPage*/\r\n" +
$"\t\t                                    [TestEnvironments].[Name] AS F_Name,\r\n" +
$"\t\t                                    '{new TestEnvironment().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                    '{"testenvironment"}' AS F_ImageKey,\r\n" +
$"\t\t                                    [TestEnvironments].[ID] AS F_ID,\r\n" +
$"\t\t                                    'TestEnvironments' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                    [TestEnvironments].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                    [TestEnvironments].[Description] AS SearchIn02_\r\n" +
$"\t\t                                FROM [TestEnvironments]\r\n" +
$"\t\t                                WHERE ( [TestEnvironments].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                                OR [TestEnvironments].[Description] LIKE '%{searchForAllInfo.SearchFor}%')\r\n" +
$"\t\t                                ", "TestEnvironments"));
            }

            if (searchForAllInfo.SearchIn == SearchForAllInWhat.Globally)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestPlans].[Name] AS F_Name,\r\n" +
$"\t\t                                '{new TestPlan().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testplan"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestPlans].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestPlans' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestPlans].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                [TestPlans].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestPlans]\r\n" +
$"\t\t                            WHERE ( [TestPlans].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestPlans].[Description] LIKE '%{searchForAllInfo.SearchFor}%')\r\n" +
$"\t\t                            ", "TestPlans"));
            }

            if (searchForAllInfo.SearchIn == SearchForAllInWhat.Globally)
            {
                // The attribute fragment is followed by the closing parenthesis of the WHERE, so
                // its leading OR joins the Name and Description tests.
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestRuns].[Name] AS F_Name,\r\n" +
$"\t\t                                '{new TestRun().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testrun"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestRuns].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestRuns' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestRuns].[Name] AS SearchIn01_,\r\n" +
$"\t\t                                [TestRuns].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestRuns]\r\n" +
$"\t\t                            WHERE ( [TestRuns].[Name] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestRuns].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            {CreateTestRunAttributeSearchSql(searchForAllInfo.SearchFor)})\r\n" +
$"\t\t                            ", "TestRuns"));
            }
        }

        /// <summary>
        /// Adds whole-project queries over planned content. It serves the Globally scope and, on
        /// its own, the TestRuns scope. For TestCaseLibrary, the other scope that reaches it, every
        /// check fails and nothing is added. No hierarchy condition applies, only the runnable
        /// visibility fragments, which keep test-run children alone in the TestRuns scope.
        /// </summary>
        private static void AddGlobalRunnableSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestVariants = context.UseTestVariants;
            string runnableCaseVisibilitySql = context.RunnableCaseVisibilitySql;
            string runnableSuitVisibilitySql = context.RunnableSuitVisibilitySql;
            if (searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.TestRuns)
            {
                // Result items match on their own Description and take the planned case's title as
                // their name through the LEFT JOIN.
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestCaseResultItem().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestcase-resultitem"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestCaseResultItems].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestCaseResultItems' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCaseResultItems].[Description] AS SearchIn01_\r\n" +
$"\t\t                            FROM [RunnableTestCaseResultItems]\r\n" +
$"\t\t\t\t\t\t\t\t\tLEFT JOIN [RunnableTestCases] ON [RunnableTestCases].[ID] = [RunnableTestCaseResultItems].[RunnableTestCaseID]\r\n" +
$"\t\t                            WHERE ( [RunnableTestCaseResultItems].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCaseResultItems"));
            }

            if (searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.TestRuns)
            {
                // Same fields, tags and duplicate handling as the current-tree planned case query,
                // but without the ParentHierarchyIDs prefix.
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestCase().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestcase"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestCases].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestCases' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestCases].[Description] AS SearchIn02_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS SearchIn03_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTestStepsDescription] AS SearchIn04_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCasePrerequisitesDescription] AS SearchIn05_,\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseExpectedResultsDescription] AS SearchIn06_,\r\n" +
$"\t\t                                [Tags].[Tag] AS SearchIn07_\r\n" +
$"\r\n" +
$"\t\t                            FROM [RunnableTestCases]\r\n" +
$"\t\t\t\t\t\t\t\t\t\tLEFT OUTER JOIN [TAGS] ON [TAGS].[OwningID]=[RunnableTestCases].[ID] AND [TAGS].[OwningType]='RunnableTestCases'\r\n" +
$"\r\n" +
$"\t\t                            WHERE ( (\r\n" +
$"\t\t\t                            [RunnableTestCases].[TestCaseDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[TestCaseTitle] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[TestCaseTestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[TestCasePrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[TestCaseExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCases].[TestCaseDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [Tags].[Tag]  LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCases"));
            }
            if (searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.TestRuns)
            {
                // F_ID and F_TableName switch with useTestVariants, so with variants off a match
                // is reported and deduplicated as its planned test case.
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestCases].[TestCaseTitle] AS F_Name,\r\n" +
$"\t\t                                '{(useTestVariants ? new PlannedTestCaseVariant().UserReadableObjectType : new PlannedTestCase().UserReadableObjectType)}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{(useTestVariants ? "variant" : "plannedtestcase")}' AS F_ImageKey,\r\n" +
$"\t\t                                {(useTestVariants ? "[RunnableTestCaseVariants].[ID]" : "[RunnableTestCaseVariants].[RunnableTestCaseID]")} AS F_ID,\r\n" +
$"\t\t                                '{(useTestVariants ? "RunnableTestCaseVariants" : "RunnableTestCases")}' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCaseTestStepsDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCasePrerequisitesDescription] AS SearchIn02_,\r\n" +
$"\t\t                                [RunnableTestCaseVariants].[TestCaseExpectedResultsDescription] AS SearchIn03_\r\n" +
$"\t\t                            FROM [RunnableTestCaseVariants]\r\n" +
$"\t\t\t\t\t\t\t\t\t\tLEFT JOIN [RunnableTestCases] ON [RunnableTestCases].[ID] = [RunnableTestCaseVariants].[RunnableTestCaseID]\r\n" +
$"\t\t                            WHERE ( (\r\n" +
$"\t\t\t                            [RunnableTestCaseVariants].[TestCaseTestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t                            OR [RunnableTestCaseVariants].[TestCasePrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t\t                        OR [RunnableTestCaseVariants].[TestCaseExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t\t\t\t\t\t\t\t\t{runnableCaseVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestCaseVariants"));
            }

            if (searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.TestRuns)
            {
                // Planned suites are filtered by the suite visibility fragment rather than the
                // case one.
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitTitle] AS F_Name,\r\n" +
$"\t\t                                '{new PlannedTestUnit().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"plannedtestunit"}' AS F_ImageKey,\r\n" +
$"\t\t                                [RunnableTestSuits].[ID] AS F_ID,\r\n" +
$"\t\t                                'RunnableTestSuits' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitTitle] AS SearchIn01_,\r\n" +
$"\t\t                                [RunnableTestSuits].[TestSuitDescription] AS SearchIn02_\r\n" +
$"\t\t                            FROM [RunnableTestSuits]\r\n" +
$"\t\t                            WHERE ( (\r\n" +
$"\t\t\t\t\t\t\t\t\t\t[RunnableTestSuits].[TestSuitTitle] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t\tOR [RunnableTestSuits].[TestSuitDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t\t\t\t\t\t\t\t)\r\n" +
$"\t\t\t\t\t\t\t\t\t\t{runnableSuitVisibilitySql})\r\n" +
$"\t\t                            ", "RunnableTestSuits"));
            }
        }

        /// <summary>
        /// Adds the library queries for the Globally and TestCaseLibrary scopes with no hierarchy
        /// condition: test cases, case variants and suites.
        /// </summary>
        private static void AddGlobalTestLibrarySearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useTestVariants = context.UseTestVariants;
            // The first condition compares ID with the term converted by ConvertHelper.ToInt32, so
            // a numeric term such as 42 also returns the test case with ID 42. The text tests, tag
            // test and attribute fragment follow as OR alternatives.
            sqls.Add(new(
$"SELECT /*SearchPage*/\r\n" +
$"    [TestCases].[Title] AS F_Name,\r\n" +
$"    '{new TestCase().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"    '{"testcase"}' AS F_ImageKey,\r\n" +
$"    [TestCases].[ID] AS F_ID,\r\n" +
$"    'TestCases' AS F_TableName,\r\n" +
$"\r\n" +
$"    [TestCases].[Description] AS SearchIn01_,\r\n" +
$"    [TestCases].[Title] AS SearchIn02_,\r\n" +
$"    [TestCases].[TestStepsDescription] AS SearchIn03_,\r\n" +
$"    [TestCases].[PrerequisitesDescription] AS SearchIn04_,\r\n" +
$"    [TestCases].[ExpectedResultsDescription] AS SearchIn05_,\r\n" +
$"    [TestCases].[Description] AS SearchIn06_,\r\n" +
$"    [Tags].[Tag] AS SearchIn07_\r\n" +
$"FROM [TestCases]\r\n" +
$"\tLEFT OUTER JOIN [TAGS] ON [TAGS].[OwningID]=[TestCases].[ID] AND [TAGS].[OwningType]='TestCases'\r\n" +
$"WHERE ( [TestCases].[ID] = {ConvertHelper.ToInt32(searchForAllInfo.SearchFor)}\r\n" +
$"\tOR [TestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [TestCases].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [TestCases].[TestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [TestCases].[PrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [TestCases].[ExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [TestCases].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\tOR [Tags].[Tag]  LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t{CreateTestCaseAttributeSearchSql(searchForAllInfo.SearchFor)})", "TestCases"));
            // With test variants disabled, matches report the owning test case's ID under
            // TestCases.
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestCases].[Title] AS F_Name,\r\n" +
$"\t\t                                '{(useTestVariants ? new TestCaseVariant().UserReadableObjectType : new TestCase().UserReadableObjectType)}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{(useTestVariants ? "variant" : "testcase")}' AS F_ImageKey,\r\n" +
$"\t\t                                {(useTestVariants ? "[TestCaseVariants].[ID]" : "[TestCaseVariants].[TestCaseID]")} AS F_ID,\r\n" +
$"\t\t                                '{(useTestVariants ? "TestCaseVariants" : "TestCases")}' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestCaseVariants].[TestStepsDescription] AS SearchIn01_,\r\n" +
$"\t\t                                [TestCaseVariants].[PrerequisitesDescription] AS SearchIn02_,\r\n" +
$"\t\t                                [TestCaseVariants].[ExpectedResultsDescription] AS SearchIn03_\r\n" +
$"\t\t                            FROM [TestCaseVariants]\r\n" +
$"\t\t\t\t\t\t\t\t\tLEFT JOIN [TestCases] ON [TestCases].[ID] = [TestCaseVariants].[TestCaseID]\r\n" +
$"\t\t                            WHERE ( [TestCaseVariants].[TestStepsDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCaseVariants].[PrerequisitesDescription] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestCaseVariants].[ExpectedResultsDescription] LIKE '%{searchForAllInfo.SearchFor}%')\r\n" +
$"\t\t                            ", "TestCaseVariants"));
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [TestSuits].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new TestUnit().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"testunit"}' AS F_ImageKey,\r\n" +
$"\t\t                                [TestSuits].[ID] AS F_ID,\r\n" +
$"\t\t                                'TestSuits' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [TestSuits].[Title] AS SearchIn01_,\r\n" +
$"\t\t                                [TestSuits].[Description] AS SearchIn02_\r\n" +
$"\t\t                            FROM [TestSuits]\r\n" +
$"\t\t                            WHERE ( [TestSuits].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [TestSuits].[Description] LIKE '%{searchForAllInfo.SearchFor}%')\r\n" +
$"\t\t                            ", "TestSuits"));
        }

        /// <summary>
        /// Adds subtree-limited requirement queries: chapters and documents always, and folders
        /// only when the project enables requirement folders. It runs from AddCurrentTreeSearchSqls
        /// only when requirements are enabled.
        /// </summary>
        private static void AddCurrentTreeRequirementSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useRequirementFolders = context.UseRequirementFolders;
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqChapters].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqChapter().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqchapter"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqChapters].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqChapters' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqChapters].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqChapters].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqChapters]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqChapters].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqChapters].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [ReqChapters].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "ReqChapters"));
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqDocuments].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqDocument().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqdocument"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqDocuments].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqDocuments' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqDocuments].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqDocuments].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqDocuments]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqDocuments].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqDocuments].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [ReqDocuments].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "ReqDocuments"));
            // Folder queries depend on the project's requirement folder setting.
            if (useRequirementFolders)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqFolders].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqFolder().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqfolder"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqFolders].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqFolders' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqFolders].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqFolders].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqFolders]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqFolders].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqFolders].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            )\r\n" +
$"\t\t                            AND [ReqFolders].[ParentHierarchyIDs] LIKE '{searchForAllInfo.HierarchyIDs}%')\r\n" +
$"\t\t                            ", "ReqFolders"));
            }
        }

        /// <summary>
        /// Adds whole-project requirement queries for the Globally and Requirements scopes. These
        /// WHERE clauses have no ParentHierarchyIDs condition and end with their closing
        /// parentheses, after which ReadSearchPage appends its AND.
        /// </summary>
        private static void AddRequirementSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            List<MyTuple<string, string>> sqls = context.Sqls;
            bool useRequirementFolders = context.UseRequirementFolders;
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqChapters].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqChapter().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqchapter"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqChapters].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqChapters' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqChapters].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqChapters].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqChapters]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqChapters].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqChapters].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            ))", "ReqChapters"));
            sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqDocuments].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqDocument().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqdocument"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqDocuments].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqDocuments' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqDocuments].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqDocuments].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqDocuments]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqDocuments].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqDocuments].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            ))", "ReqDocuments"));
            if (useRequirementFolders)
            {
                sqls.Add(new(
$"\r\n" +
$"\t\t                            SELECT /*SearchPage*/\r\n" +
$"\t\t                                [ReqFolders].[Title] AS F_Name,\r\n" +
$"\t\t                                '{new ReqFolder().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"\t\t                                '{"reqfolder"}' AS F_ImageKey,\r\n" +
$"\t\t                                [ReqFolders].[ID] AS F_ID,\r\n" +
$"\t\t                                'ReqFolders' AS F_TableName,\r\n" +
$"\r\n" +
$"\t\t                                [ReqFolders].[Description] AS SearchIn01_,\r\n" +
$"\t\t                                [ReqFolders].[Title] AS SearchIn02_\r\n" +
$"\t\t                            FROM [ReqFolders]\r\n" +
$"\t\t                            WHERE (\r\n" +
$"\t\t                            (\r\n" +
$"\t\t                               [ReqFolders].[Description] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            OR [ReqFolders].[Title] LIKE '%{searchForAllInfo.SearchFor}%'\r\n" +
$"\t\t                            ))", "ReqFolders"));
            }
        }

        /// <summary>
        /// Runs each source query in list order, page by page, and turns rows into accepted result
        /// items. A row is accepted when its table and ID were not accepted before and the user may
        /// view it. Its review state must also match any requested state, and for case-sensitive or
        /// whole-word searches the regex must find the unescaped term in its text. A source stops
        /// at 50 accepted items, at a null or empty page, or at a page shorter than requested.
        /// </summary>
        private static List<SearchForAllResultItem> ReadVisibleSearchResults(BackgroundWorker bw, Cancelable cancelable, string originalSearchFor, SearchForAllInfo searchForAllInfo, Project currentProject, User user, IEnumerable<MyTuple<string, string>> searchSources)
        {
            // Null when neither case-sensitive nor whole-word search is on; then the SQL LIKE
            // result is taken as it is.
            Regex exactTextRegex = CreateMatchRegex(searchForAllInfo, originalSearchFor);
            // Holds only accepted items, so a rejected row does not block a later row with the
            // same table and ID, such as another tag row of the same test case.
            HashSet<(string TableName, int ID)> uniqueResultKeys = [];
            List<SearchForAllResultItem> searchResults = [];
            // Created lazily, and only for a known user: the first TestCases page captures the
            // tree controller's visibility check once, and every later test case row in every page
            // reuses it.
            Lazy<Func<TestCase, bool>> testCaseVisibility = user == null
                ? null
                : new(() => new TestCaseTreeController(currentProject, user).CaptureVisibilityCheck());

            foreach ((string sql, string source) in searchSources)
            {
                // Keyset cursor for this source: the last row's ID and, for tag-joined sources,
                // its tag ID; 0 starts before every positive ID.
                int afterId = 0;
                int afterTagId = 0;
                int ownResults = 0;
                // The first request asks for 128 rows; later requests grow, see the end of the
                // loop.
                int pageSize = 128;

                while (ownResults < MatchLimitPerSource)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    (DataTable dataTable, bool isTagJoin) = ReadSearchPage(currentProject, sql, source, pageSize, afterId, afterTagId);
                    // A null table and an empty page both end this source.
                    if (dataTable == null)
                    {
                        break; //---->
                    }
                    if ((dataTable.Rows?.Count ?? 0) <= 0)
                    {
                        break; //---->
                    }

                    // Every row of a page comes from one query whose F_TableName is a constant, so
                    // the first row decides the path. For a TestCases page with a known user, all
                    // distinct IDs on the page are loaded in one GetTestCasesByIDs call. Rows
                    // whose ID is absent from the loaded set are then skipped as not visible.
                    Dictionary<int, TestCase> testCasesById = testCaseVisibility != null && Equals(dataTable.Rows[0]["F_TableName"], "TestCases")
                        ? currentProject.TestCaseManager.GetTestCasesByIDs([.. dataTable.AsEnumerable().Select(row => DBHelper.ReadFieldInteger(row["F_ID"])).Distinct()]).ToDictionary(c => c.ID)
                        : null;

                    foreach (DataRow row in dataTable.AsEnumerable())
                    {
                        CancelHelper.CheckThrowCancel(cancelable);

                        SearchForAllResultItem item = CreateSearchResultItem(currentProject, row);
                        // Already accepted from this or an earlier source, for example a test case
                        // found by both the library query and a ticket query.
                        if (uniqueResultKeys.Contains((item.TableName, item.ID)))
                        {
                            continue;
                        }

                        if (testCasesById != null)
                        {
                            // A case missing from the loaded set, or hidden by the captured tree
                            // check, is skipped without going through CanUserViewSearchResult.
                            if (!testCasesById.TryGetValue(item.ID, out TestCase testCase) || !testCaseVisibility.Value(testCase))
                            {
                                continue;
                            }
                            // Attaching the loaded case lets reviewStateMatches and the attribute
                            // text read it through FactoredObject.
                            item.SetFactoredObject(testCase);
                        }
                        else if (!CanUserViewSearchResult(currentProject, user, item))
                        {
                            // Rows from any other table go through the per-type checks of
                            // CanUserViewSearchResult, which accept everything when user is null.
                            continue;
                        }

                        // The regex check runs last, so its text assembly, which can read the
                        // object's attributes, is done only for items that passed visibility and
                        // review state.
                        if (reviewStateMatches(item, searchForAllInfo) && MatchesExactText(exactTextRegex, row, item))
                        {
                            item.Calculate();
                            uniqueResultKeys.Add((item.TableName, item.ID));
                            if (bw != null)
                            {
                                // With a worker the item is reported with progress 0 and never
                                // added to the returned list.
                                bw.ReportProgress(0, item);
                            }
                            else
                            {
                                searchResults.Add(item);
                            }
                            // Counts only accepted matches; reaching MatchLimitPerSource ends the
                            // row loop, and the while condition then ends this source.
                            if (++ownResults == MatchLimitPerSource)
                            {
                                break; //---->
                            }
                        }
                    }

                    // A page shorter than requested means the query had no more rows, so no
                    // further request is made. A full page is always followed by another request,
                    // which may come back empty.
                    if (dataTable.Rows.Count < pageSize)
                    {
                        break; //---->
                    }

                    // The cursor moves to the last row because pages are ordered by SearchRowId
                    // and, for tag joins, SearchTagId. Example: a TestCases page ending at case
                    // 412 with tag 7 makes the next page start at case 412 with tags above 7, then
                    // cases above 412.
                    DataRow lastRow = dataTable.Rows[^1];
                    afterId = DBHelper.ReadFieldInteger(lastRow["SearchRowId"]);
                    afterTagId = isTagJoin ? DBHelper.ReadFieldInteger(lastRow["SearchTagId"]) : 0;
                    // Later requests ask for 512 rows, or 2048 on databases other than SQL Server
                    // while this source has accepted nothing yet. Example: on such a database, no
                    // match in the first 128 rows gives TOP 2048 next; after one match the next
                    // page is TOP 512.
                    pageSize = ownResults == 0 && !currentProject.Settings.IsSqlServerDatabase ? 2048 : 512;
                }
            }
            return searchResults;
        }

        /// <summary>
        /// Escapes the term so its characters match literally, wraps it in \b for whole words and
        /// adds IgnoreCase unless case-sensitive. Example: whole words on, case-insensitive, term
        /// 'log' gives \blog\b, which matches 'Log file' but not 'login'.
        /// </summary>
        private static Regex CreateMatchRegex(SearchForAllInfo search, string term)
        {
            if (!search.SearchCaseSensitive && !search.SearchWholeWords)
            {
                return null;
            }

            string pattern = StringHelper.EscapeRXPattern(term);
            if (search.SearchWholeWords)
            {
                pattern = @"\b" + pattern + @"\b";
            }

            RegexOptions options = search.SearchCaseSensitive
                ? RegexOptions.Singleline
                : RegexOptions.Singleline | RegexOptions.IgnoreCase;

            return new Regex(pattern, options);
        }

        /// <summary>
        /// Builds a space-separated text from SearchIn01_ upward and stops at the first column
        /// number the query does not select, so columns must be numbered without gaps and at most
        /// seven are read. On a miss, the object's attribute text is appended and the test
        /// repeated, since the SQL may have matched through the attribute subquery rather than a
        /// column.
        /// </summary>
        private static bool MatchesExactText(Regex regex, DataRow row, SearchForAllResultItem item)
        {
            if (regex == null)
            {
                return true;
            }

            StringBuilder dbText = new();
            for (int index = 1; index <= 7; index++)
            {
                // Example: index 3 gives the column name SearchIn03_.
                string columnName = "SearchIn" + index.ToString("00") + "_";
                if (!row.Table.Columns.Contains(columnName))
                {
                    break;
                }

                dbText.Append(' ').Append(DBHelper.ReadFieldString(row[columnName]));
            }

            if (regex.IsMatch(dbText.ToString()))
            {
                return true;
            }

            // Done only after a miss, because building the attribute text reads the result object
            // and its attributes.
            dbText.Append(CreateSearchResultAttributeCompareText(item));
            return regex.IsMatch(dbText.ToString());
        }

        /// <summary>
        /// No review state in the search means no filter. Otherwise the item must resolve to an
        /// IReviewable with the requested state. An item without a reviewable gives null, which
        /// never equals a set state, so it is dropped.
        /// </summary>
        private static bool reviewStateMatches(SearchForAllResultItem resultItem, SearchForAllInfo searchForAllInfo)
        {
            if (searchForAllInfo.ReviewState is not ReviewItemState searchedReviewState)
            {
                return true;
            }

            ReviewItemState? reviewState = tryGetReviewable(resultItem)?.ReviewState;
            return reviewState == searchedReviewState;
        }

        /// <summary>
        /// Maps a result object to what carries its review state: a reviewable object is used
        /// itself, otherwise the library test case behind a variant, planned case, planned variant
        /// or result item. The IReviewable arm is tried first, so a listed type that implements it
        /// is used directly. A planned variant tries its planned case's test case, then its
        /// variant's test case. Anything else gives null.
        /// </summary>
        private static IReviewable tryGetReviewable(SearchForAllResultItem resultItem)
        {
            return resultItem.FactoredObject switch
            {
                IReviewable reviewable => reviewable,
                TestCaseVariant testCaseVariant => testCaseVariant.TestCase,
                PlannedTestCase plannedTestCase => plannedTestCase.TestCase,
                PlannedTestCaseVariant plannedTestCaseVariant => plannedTestCaseVariant.PlannedTestCase?.TestCase ?? plannedTestCaseVariant.TestCaseVariant?.TestCase,
                PlannedTestCaseResultItem plannedTestCaseResultItem => plannedTestCaseResultItem.PlannedTestCase.TestCase,
                _ => null
            };
        }

        private static (DataTable TablePage, bool IsTagJoin) ReadSearchPage(Project project, string sql, string source, int pageSize, int afterId, int afterTagId)
        {
            int selectKeywordIndex = sql.IndexOf("/*SearchPage*/", StringComparison.Ordinal);
            string objectIDex = "[" + source + "].[ID]";
            // Only these two sources join tags, which can give one ID several rows, so the ID
            // alone could not resume a page that ends between two of them.
            bool isTagJoin = source == "TestCases" || source == "RunnableTestCases";
            string pageColumns = $"TOP {pageSize} {objectIDex} AS SearchRowId, ";
            string afterRowCondition = objectIDex + " > @AfterId";
            string orderBy = "SearchRowId";
            if (isTagJoin)
            {
                // COALESCE turns the NULL tag of an untagged row into 0, so it sorts first and
                // compares with @AfterTagId; the condition becomes (ID > @AfterId OR (ID =
                // @AfterId AND tag > @AfterTagId)).
                pageColumns += "COALESCE([Tags].[ID], 0) AS SearchTagId, ";
                afterRowCondition = '(' + afterRowCondition + " OR (" + objectIDex + " = @AfterId AND " + "COALESCE([Tags].[ID], 0)" + " > @AfterTagId))";
                orderBy += ", SearchTagId";
            }

            IAdoNetQuerier querier = project.DataQuerier;
            // The cursor values are bound as parameters rather than spliced into the text.
            IAdoNetParameterCollection parameters = querier.CreateParameterCollection(querier.CreateParameter("@AfterId", afterId));
            if (isTagJoin)
            {
                parameters.Add(querier.CreateParameter("@AfterTagId", afterTagId));
            }

            // Text before the marker, then the page columns, then the text after the marker, then
            // the condition and ordering; the marker itself is dropped.
            string pageSql = sql[..selectKeywordIndex] +
                pageColumns +
                sql[(selectKeywordIndex + "/*SearchPage*/".Length)..] +
                " AND " + afterRowCondition +
                " ORDER BY " + orderBy;
            // The read goes through the cache in read-and-write mode, tagged with the source name;
            // doSearchSubString invalidates cached data once before the first page.
            return (querier.ExecuteTable(pageSql, parameters, new DataCacheInformation(DataCacheUsage.ReadAndWrite, source)), isTagJoin);
        }

        /// <summary>
        /// Reads F_ID, F_TableName, F_UserReadableType and F_ImageKey; the strings are trimmed, and
        /// a database null becomes the empty-string default passed to ReadFieldString.
        /// </summary>
        private static SearchForAllResultItem CreateSearchResultItem(Project currentProject, DataRow row)
        {
            return new SearchForAllResultItem(currentProject)
            {
                ID = DBHelper.ReadFieldInteger(row["F_ID"]),
                TableName = DBHelper.ReadFieldString(row["F_TableName"], string.Empty)?.Trim(),
                UserReadableType = DBHelper.ReadFieldString(row["F_UserReadableType"], string.Empty)?.Trim(),
                ImageKey = DBHelper.ReadFieldString(row["F_ImageKey"], string.Empty)?.Trim()
            };
        }

        /// <summary>
        /// Chooses builders by scope. Globally and TestCaseLibrary share one builder whose parts
        /// check the scope again, CurrentTreeNodeAndChildNodes uses the hierarchy-limited builders,
        /// and TestRuns adds only planned content. Requirement queries follow for Globally and
        /// Requirements when requirements are enabled. A scope matched by none of these conditions
        /// adds no query, so the search returns nothing.
        /// </summary>
        private static void AddSearchSqls(SearchSqlBuildContext context)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            if (searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.TestCaseLibrary)
            {
                AddGlobalAndTestCaseLibrarySearchSqls(context);
            }
            else if (searchForAllInfo.SearchIn == SearchForAllInWhat.CurrentTreeNodeAndChildNodes)
            {
                AddCurrentTreeSearchSqls(context);
            }
            else if (searchForAllInfo.SearchIn == SearchForAllInWhat.TestRuns)
            {
                AddGlobalRunnableSearchSqls(context);
            }

            // The pattern 'is Globally or Requirements' applies to SearchIn alone, so
            // UseRequirements gates both scopes.
            if (context.UseRequirements && searchForAllInfo.SearchIn is SearchForAllInWhat.Globally or SearchForAllInWhat.Requirements)
            {
                AddRequirementSearchSqls(context);
            }
        }

        /// <summary>
        /// Order matters for deduplication: planned content first, then library cases, tickets and
        /// project items. A test case already accepted by the library query is skipped when the
        /// ticket query returns it again.
        /// </summary>
        private static void AddGlobalAndTestCaseLibrarySearchSqls(SearchSqlBuildContext context)
        {
            AddGlobalRunnableSearchSqls(context);
            AddGlobalTestLibrarySearchSqls(context);
            // currentTree false leaves out the hierarchy condition.
            AddTestLibraryTicketSearchSql(context, currentTree: false);
            AddGlobalProjectItemSearchSqls(context);
        }

        /// <summary>
        /// Same order as the global builder, but every part is limited to the selected node's
        /// hierarchy; requirement queries are added only when requirements are enabled.
        /// </summary>
        private static void AddCurrentTreeSearchSqls(SearchSqlBuildContext context)
        {
            AddCurrentTreeRunnableSearchSqls(context);
            AddCurrentTreeTestLibrarySearchSqls(context);
            AddTestLibraryTicketSearchSql(context, currentTree: true);
            AddCurrentTreeProjectItemSearchSqls(context);
            if (context.UseRequirements)
            {
                AddCurrentTreeRequirementSearchSqls(context);
            }
        }

        /// <summary>
        /// Passes the TestCases table and the ObjectType value 'TestCases' under which test case
        /// attributes are stored.
        /// </summary>
        private static string CreateTestCaseAttributeSearchSql(string searchFor)
        {
            return CreateAttributeSearchSql("[TestCases]", "TestCases", searchFor);
        }

        /// <summary>
        /// Adds a query that finds test cases through their linked bug tracker items, matching the
        /// term against the ticket text from TicketIdSqlExpression. The source is BugTrackerItems,
        /// so pages key on the tracker item's ID while rows report the test case. A case linked to
        /// several matching tickets returns several rows, which the key set collapses to one. With
        /// currentTree set, the case must also lie under HierarchyIDs.
        /// </summary>
        private static void AddTestLibraryTicketSearchSql(SearchSqlBuildContext context, bool currentTree)
        {
            SearchForAllInfo searchForAllInfo = context.SearchForAllInfo;
            string currentTreeCondition = currentTree
                ? "AND [TestCases].[ParentHierarchyIDs] LIKE '" + searchForAllInfo.HierarchyIDs + "%'"
                : string.Empty;

            // The N prefix makes the pattern a Unicode literal, and the INNER JOIN drops tracker
            // items that have no matching test case row.
            context.Sqls.Add(new MyTuple<string, string>(
$"SELECT /*SearchPage*/\r\n" +
$"    [TestCases].[Title] AS F_Name,\r\n" +
$"    '{new TestCase().UserReadableObjectType}' AS F_UserReadableType,\r\n" +
$"    'testcase' AS F_ImageKey,\r\n" +
$"    [TestCases].[ID] AS F_ID,\r\n" +
$"    'TestCases' AS F_TableName,\r\n" +
$"    {TicketIdSqlExpression} AS SearchIn01_\r\n" +
$"FROM [BugTrackerItems]\r\n" +
$"    INNER JOIN [TestCases] ON [TestCases].[ID] = [BugTrackerItems].[ObjectID]\r\n" +
$"WHERE ( [BugTrackerItems].[ObjectType] = 'TestCases'\r\n" +
$"    AND ({TicketIdSqlExpression}) LIKE N'%{searchForAllInfo.SearchFor}%'\r\n" +
$"    {currentTreeCondition})",
                "BugTrackerItems"));
        }

        /// <summary>
        /// Passes the TestRuns table and the ObjectType value 'TestRuns' under which test run
        /// attributes are stored.
        /// </summary>
        private static string CreateTestRunAttributeSearchSql(string searchFor)
        {
            return CreateAttributeSearchSql("[TestRuns]", "TestRuns", searchFor);
        }

        /// <summary>
        /// A null user skips every visibility check. Otherwise the item's object is read through
        /// FactoredObject; a null or empty object hides the result, and any other object is judged
        /// by the per-type check.
        /// </summary>
        private static bool CanUserViewSearchResult(Project project, User user, SearchForAllResultItem resultItem)
        {
            if (user == null)
            {
                return true;
            }

            DBObjectBase factoredObject = resultItem.FactoredObject;
            if (DBObjectBase.IsNullOrEmpty(factoredObject))
            {
                return false;
            }

            return CanUserViewSearchResultObject(project, user, factoredObject);
        }

        /// <summary>
        /// Dispatches on the object's runtime type to the matching tree controller check. Arms are
        /// tried in order and the first matching type wins, so a type that also matches a later arm
        /// must stay above it. Administrators bypass only the test run and test plan checks.
        /// Planned variants and result items are judged by their planned case, library variants by
        /// their test case, environments by the test plan root's visibility, and unlisted types are
        /// hidden.
        /// </summary>
        private static bool CanUserViewSearchResultObject(Project project, User user, DBObjectBase factoredObject)
        {
            bool userIsAdmin = UserManager.UserHasRole(user, UserRole.Administrator);

            return factoredObject switch
            {
                PlannedTestCaseResultItem plannedTestCaseResultItem => CanViewPlannedTestCase(project, user, plannedTestCaseResultItem.PlannedTestCase),
                PlannedTestCaseVariant plannedTestCaseVariant => CanViewPlannedTestCase(project, user, plannedTestCaseVariant.PlannedTestCase),
                PlannedTestCase plannedTestCase => CanViewPlannedTestCase(project, user, plannedTestCase),
                PlannedTestUnit plannedTestUnit => new PlannedTestUnitTreeController(project, user).CanViewPlannedTestUnit(plannedTestUnit),
                TestRun testRun => userIsAdmin || new TestRunTreeController(project, user).CanViewTestRun(testRun),
                TestPlan testPlan => userIsAdmin || new TestPlanTreeController(project, user).CanViewTestPlan(testPlan),
                TestContainer testContainer => new TestContainerTreeController(project, user).CanViewTestContainer(testContainer),
                TestEnvironment => new RootNodeTreeController(project, user).CanViewTestPlanRoot(),
                TestCaseVariant testCaseVariant => CanViewTestCase(project, user, testCaseVariant.TestCase),
                TestCase testCase => CanViewTestCase(project, user, testCase),
                TestUnit testUnit => new TestUnitTreeController(project, user).CanViewTestUnit(testUnit),
                ReqFolder reqFolder => new ReqFolderTreeController(project, user).CanViewFolder(reqFolder),
                ReqDocument reqDocument => new ReqDocumentTreeController(project, user).CanViewDocument(reqDocument),
                ReqChapter reqChapter => new ReqChapterTreeController(project, user).CanViewChapter(reqChapter),
                _ => false
            };
        }

        /// <summary>
        /// A null or empty planned case is hidden before any controller is built.
        /// </summary>
        private static bool CanViewPlannedTestCase(Project project, User user, PlannedTestCase plannedCase)
        {
            return !DBObjectBase.IsNullOrEmpty(plannedCase) && new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedCase);
        }

        /// <summary>
        /// Used for test cases outside the bulk TestCases path, such as the case behind a library
        /// variant; each call builds a new tree controller.
        /// </summary>
        private static bool CanViewTestCase(Project project, User user, TestCase testCase)
        {
            return !DBObjectBase.IsNullOrEmpty(testCase) && new TestCaseTreeController(project, user).CanViewTestCase(testCase);
        }

        /// <summary>
        /// Which runnable rows the search may return, test plan templates and test run children;
        /// GetRunnableTreeVisibilitySql turns it into SQL.
        /// </summary>
        private sealed record RunnableTreeVisibility(bool IncludeTemplates, bool IncludeTestRunChildren);

        /// <summary>
        /// Bundles the scope, the shared query list that every builder appends to, and the settings
        /// flags and visibility fragments computed once in doSearchSubString, so each builder takes
        /// one argument. The list is the only part the builders change, and they must append in the
        /// order results should be read.
        /// </summary>
        private sealed record SearchSqlBuildContext(
            SearchForAllInfo SearchForAllInfo,
            List<MyTuple<string, string>> Sqls,
            bool UseTestVariants,
            bool UseTestContainers,
            bool UseEnvironments,
            bool UseRequirements,
            bool UseRequirementFolders,
            string RunnableCaseVisibilitySql,
            string RunnableSuitVisibilitySql
        );
    }
}
