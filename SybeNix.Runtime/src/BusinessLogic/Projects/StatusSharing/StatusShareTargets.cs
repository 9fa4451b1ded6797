/*
 * Resolves a status-share target for a user, either a release context given by GUID or a test run
 * or plan given by a positive integer id, and builds a StatusShareProjection of result counts,
 * optional issue references and findings. GetTitle, CanManage, Read and ReadReport each open their
 * own ReleaseReviewTransaction and pass through Resolve. Read then sends release targets to
 * Release and run or plan targets to RunOrPlan. RunOrPlan works in chunks of 200 run ids and
 * returns null as soon as any run, environment, suite or case is unreadable, never a partial
 * projection.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.ReleaseRisk;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;

public static partial class StatusShareTargets
{
    /// <summary>
    /// Run holds the run id for run targets and 0 otherwise; Plan holds the plan id, which is the
    /// owner itself for plan targets. Release is set only for release targets, and Read uses it to
    /// pick the branch.
    /// </summary>
    private sealed record Target(string Title, int Run, int Plan, ProjectReleaseContext? Release);

    /// <summary>
    /// True only for a user of this same project with a positive ID whom the read access also
    /// reports as administrator.
    /// </summary>
    public static bool IsAdministrator(Project project, User user)
        => user.Project == project && user.ID > 0
            && new ProjectReleaseReadAccess(project, user, null).IsAdministrator;

    /// <summary>
    /// True exactly when GetTitle resolves a target, so it applies the same checks as Read's
    /// resolution.
    /// </summary>
    public static bool CanManage(Project project, User user, string kind, string targetId)
        => GetTitle(project, user, kind, targetId) is not null;

    public static string? GetTitle(Project project, User user, string kind, string targetId)
    {
        // The transaction is disposed when the method returns, after Resolve has used it.
        using var tx = new ReleaseReviewTransaction(project);
        return Resolve(project, user, kind, targetId, tx, new(project, user, null))?.Title;
    }

    public static StatusShareProjection? Read(Project project, User user, string kind,
        string targetId, bool includeIssues = false, bool includeFindings = false)
        => Read(project, user, kind, targetId, includeIssues, includeFindings, false);

    /// <summary>
    /// Same as Read but with forReport set, which also collects unfinished variants and counts the
    /// blocked ones among them.
    /// </summary>
    public static StatusShareProjection? ReadReport(Project project, User user, string kind,
        string targetId, bool includeIssues, bool includeFindings)
        => Read(project, user, kind, targetId, includeIssues, includeFindings, true);

    private static StatusShareProjection? Read(
        Project project, User user, string kind, string targetId,
        bool includeIssues, bool includeFindings, bool forReport)
    {
        // Users of another project, or with an ID of zero or less, get null before any query runs.
        if (user.Project != project || user.ID <= 0) return null;
        using var tx = new ReleaseReviewTransaction(project);
        var access = new ProjectReleaseReadAccess(project, user, null);
        var target = Resolve(project, user, kind, targetId, tx, access);
        if (target is null) return null;
        var projection = target.Release is not null
            ? Release(project, user, target.Release, access,
                includeIssues, includeFindings, forReport)
            : RunOrPlan(project, target, access,
                includeIssues, includeFindings, forReport);
        // The with-expression copies the projection and stamps the requested include flags onto
        // it, whichever branch built it.
        return projection is null ? null : projection with
        {
            IncludeIssues = includeIssues,
            IncludeFindings = includeFindings
        };
    }

    private static Target? Resolve(Project project, User user, string kind,
        string targetId, ReleaseReviewTransaction tx, ProjectReleaseReadAccess access)
    {
        // An inactive access rejects every kind.
        if (!access.IsActive) return null;
        // A "release" id that is not a GUID falls through to the run/plan check below, which
        // rejects it because the kind is neither "run" nor "plan".
        if (kind == "release" && Guid.TryParse(targetId, out var id))
        {
            // Only UnauthorizedAccessException is turned into a logged warning and a null result;
            // other exceptions propagate.
            try { ReleaseAcceptanceStore.EnsureCurrentManager(tx, project, user); }
            catch (UnauthorizedAccessException ex)
            {
                Ralvenor.VoyagerLibrary.Core.Logging.LoggerExtensions
                    .Warn(LogCentral.Current, ex, "Status share target access denied.");
                return null;
            }
            var read = new ProjectReleaseContextSettingsStore(null).Load(project);
            // SingleOrDefault throws if two contexts share the id; a missing document or context
            // gives null.
            var context = read.Document?.Contexts.SingleOrDefault(c => c.Id == id);
            return context is null ? null : new(context.Title, 0, 0, context);
        }
        // NumberStyles.None accepts digits only, so "+5", " 5" and "-5" fail and "042" parses as
        // 42. "0" parses but fails the owner <= 0 test.
        if ((kind != "run" && kind != "plan")
            || !int.TryParse(targetId, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var owner)
            || owner <= 0) return null;
        // Non-administrators need at least one membership in a group whose role is ProjectManager
        // or TestManager.
        if (!access.IsAdministrator
            && System.Convert.ToInt32(tx.Value(
                """
                SELECT COUNT(*) FROM [UserMemberships] m
                INNER JOIN [UserGroups] g ON g.[ID]=m.[UserGroupID]
                WHERE m.[UserID]=@User AND g.[Role] IN ('ProjectManager','TestManager')
                """, ("@User", user.ID))) == 0) return null;
        // The table name also serves as the object type for the edit and read checks.
        var table = kind == "run" ? "TestRuns" : "TestPlans";
        if (!access.CanEdit(table, owner)) return null;
        var nameSql = kind == "run"
            ? "[Name],[TestPlanID]" : "[Name]";
        // owner is a validated positive integer, so the interpolated SQL contains only digits
        // there.
        var row = project.DataQuerier.ExecuteRow(
            $"SELECT {nameSql} FROM [{table}] WHERE [ID]={owner}");
        if (row is null) return null;
        // For a run, the plan comes from the run's TestPlanID; for a plan, it is the owner. Read
        // access to that plan is required in both cases.
        var plan = kind == "run" ? RetestSnapshot.Int(row, "TestPlanID") : owner;
        return access.CanRead("TestPlans", plan)
            ? new(RetestSnapshot.Str(row, "Name"), kind == "run" ? owner : 0, plan, null)
            : null;
    }

    private static IEnumerable<DataRow> Rows(Project project, string sql)
        => project.DataQuerier.ExecuteTable(sql).Rows.Cast<DataRow>();

    private static StatusShareProjection? RunOrPlan(Project project, Target target,
        ProjectReleaseReadAccess access, bool includeIssues, bool includeFindings,
        bool forReport)
    {
        // A run target selects that one run, and a plan target selects all runs of the plan. A
        // plan with no runs yields zero counts and TargetCompleted false.
        var runs = Rows(project,
            "SELECT [ID],[TestEnvironmentID],[State] FROM [TestRuns] WHERE "
                + (target.Run > 0 ? $"[ID]={target.Run}" : $"[TestPlanID]={target.Plan}"))
            .ToArray();
        if (runs.Any(r => !access.CanRead("TestRuns", RetestSnapshot.Int(r, "ID"))
            || !access.CanRead("TestEnvironments", RetestSnapshot.Int(r, "TestEnvironmentID"))))
            return null;
        var issues = new List<StatusShareItem>();
        var findings = new List<StatusShareItem>();
        var total = 0; var finalCount = 0; var failed = 0;
        var passed = 0; var partial = 0;
        var expectedVariantKeys = new List<(int RunId, int VariantId)>();
        // Chunks keep the IN lists bounded; 450 runs are processed as 200, 200 and 50.
        foreach (var chunk in runs.Select(r => RetestSnapshot.Int(r, "ID")).Chunk(200))
        {
            var filter = string.Join(',', chunk);
            // One unreadable suite or case in any chunk discards everything gathered so far.
            if (!CanReadRunContents(project, access, filter)) return null;
            // NOT EXISTS keeps, per variant, only the result item with the highest ID. A variant
            // with no result item has a null r.ID, so the subquery matches nothing and the variant
            // still appears once.
            var latestSql = """
                SELECT v.[ID], c.[TestRunID], c.[TestCaseTitle], c.[ID] AS [PlannedID],
                       c.[TestCaseID], r.[ID] AS [ResultID], r.[DateStarted], d.[Mode]
                  FROM [RunnableTestCases] c
                  INNER JOIN [RunnableTestCaseVariants] v ON v.[RunnableTestCaseID]=c.[ID]
                  LEFT JOIN [RunnableTestCaseResultItems] r
                    ON r.[RunnableTestCaseVariantID]=v.[ID]
                  LEFT JOIN [TestResults] d ON d.[ID]=r.[TestResultID]
                 WHERE c.[TestRunID] IN (__RUNS__)
                   AND NOT EXISTS (
                       SELECT h.[ID] FROM [RunnableTestCaseResultItems] h
                        WHERE h.[RunnableTestCaseVariantID]=v.[ID]
                          AND h.[ID]>r.[ID])
                 ORDER BY c.[ID],v.[ID]
                """.Replace("__RUNS__", filter);
            var variants = Rows(project, latestSql).ToArray();
            foreach (var variant in variants)
            {
                // total counts every variant row, including those never started.
                total++;
                var mode = (TestResultMode)RetestSnapshot.Int(variant, "Mode");
                // A variant with no start date, an undefined mode or mode None is not final. In
                // report mode, its run and variant ids are kept for CountBlocked.
                if (variant.IsNull("DateStarted")
                    || !Enum.IsDefined(mode) || mode == TestResultMode.None)
                {
                    if (forReport) expectedVariantKeys.Add((
                        RetestSnapshot.Int(variant, "TestRunID"),
                        RetestSnapshot.Int(variant, "ID")));
                    continue;
                }
                // With 10 variants, of which 6 are finished (4 Success, 1 Partially, 1 Failure),
                // total is 10, finalCount 6, passed 4, partial 1 and failed 1.
                finalCount++;
                if (mode == TestResultMode.Success) passed++;
                if (mode == TestResultMode.Partially) partial++;
                if (mode == TestResultMode.Failure) failed++;
                if (includeFindings && mode
                    is TestResultMode.Failure or TestResultMode.Partially)
                    findings.Add(new(RetestSnapshot.Str(variant, "TestCaseTitle"),
                        mode.DeclaredName()));
            }
            // Issues are looked up for three owner kinds per chunk: the latest result item, the
            // planned case and the underlying test case.
            if (includeIssues)
            {
                issues.AddRange(ReadIssues(project, "RunnableTestCaseResultItems",
                    variants.Select(v => RetestSnapshot.Int(v, "ResultID"))));
                issues.AddRange(ReadIssues(project, "RunnableTestCases",
                    variants.Select(v => RetestSnapshot.Int(v, "PlannedID"))));
                issues.AddRange(ReadIssues(project, "TestCases",
                    variants.Select(v => RetestSnapshot.Int(v, "TestCaseID"))));
            }
        }
        var blocked = forReport ? CountBlocked(project, expectedVariantKeys) : 0;
        // Issues gathered across chunks and owner kinds pass through Distinct. TargetCompleted
        // needs at least one run, and every run must be in state "Finished".
        return new(target.Title, total, finalCount, failed, null,
            issues.Distinct().ToArray(), findings)
        {
            Passed = passed,
            Partial = partial,
            Blocked = blocked,
            TargetCompleted = runs.Length > 0
                && runs.All(run => RetestSnapshot.Str(run, "State") == "Finished")
        };
    }

    /// <summary>
    /// Keys with a non-positive id are dropped and duplicates removed. The keys are grouped per
    /// run, and each run is loaded once. Only planned variants whose ids appear in the group and
    /// that the prerequisite evaluator reports as blocked are counted; runs that cannot be loaded
    /// are skipped.
    /// </summary>
    private static int CountBlocked(Project project,
        IEnumerable<(int RunId, int VariantId)> variants)
    {
        var blocked = 0;
        foreach (var keys in variants.Where(x => x.RunId > 0 && x.VariantId > 0)
            .Distinct().GroupBy(x => x.RunId))
        {
            var run = project.TestRunManager.GetTestRunByID(keys.Key);
            if (run is null) continue;
            var linkedRuns = keys.Select(item => item.VariantId).ToHashSet();
            blocked += run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                .Count(variant => linkedRuns.Contains(variant.ID)
                    && TestPrerequisiteEvaluator.Evaluate(variant).IsBlocked);
        }
        return blocked;
    }

    /// <summary>
    /// Every suite and planned case of the filtered runs must be readable. The linked TestSuits or
    /// TestCases row is checked only when its id is positive.
    /// </summary>
    private static bool CanReadRunContents(Project project,
        ProjectReleaseReadAccess access, string runFilter)
    {
        foreach (var system in Rows(project,
            $"SELECT [ID],[TestSuitID] FROM [RunnableTestSuits] WHERE [TestRunID] IN ({runFilter})"))
            if (!(access.CanRead("RunnableTestSuits", RetestSnapshot.Int(system, "ID"))
                && (RetestSnapshot.Int(system, "TestSuitID") <= 0
                    || access.CanRead("TestSuits", RetestSnapshot.Int(system, "TestSuitID")))))
                return false;
        foreach (var plan in Rows(project,
            $"SELECT [ID],[TestCaseID] FROM [RunnableTestCases] WHERE [TestRunID] IN ({runFilter})"))
            if (!(access.CanRead("RunnableTestCases", RetestSnapshot.Int(plan, "ID"))
                && (RetestSnapshot.Int(plan, "TestCaseID") <= 0
                    || access.CanRead("TestCases", RetestSnapshot.Int(plan, "TestCaseID")))))
                return false;
        return true;
    }

    /// <summary>
    /// Yields lazily. Non-positive and repeated owner ids are removed before chunking by 200, and
    /// rows come back in ID order within each chunk.
    /// </summary>
    private static IEnumerable<StatusShareItem> ReadIssues(Project project,
        string ownerType, IEnumerable<int> owners)
    {
        foreach (var chunk in owners.Where(id => id > 0).Distinct().Chunk(200))
        {
            var sql = "SELECT [AlternativeIssueID],[IssueID],[State] FROM [BugTrackerItems] "
                + $"WHERE [ObjectType]='{ownerType}' AND [ObjectID] IN "
                + $"({string.Join(',', chunk)}) ORDER BY [ID]";
            foreach (var row in Rows(project, sql))
            {
                var reference = RetestSnapshot.Str(row, "AlternativeIssueID");
                // An empty AlternativeIssueID falls back to the numeric IssueID, formatted with
                // the invariant culture.
                if (reference.Length == 0)
                    reference = RetestSnapshot.Int(row, "IssueID")
                        .ToString(System.Globalization.CultureInfo.InvariantCulture);
                yield return new(reference, RetestSnapshot.Str(row, "State"));
            }
        }
    }

    private static bool CanReadAll(Project project, ProjectReleaseReadAccess access,
        string table, IReadOnlyList<int> ids)
    {
        // An empty list is readable without a query.
        if (ids.Count == 0) return true;
        var existing = Rows(project, $"SELECT [ID] FROM [{table}] "
            + $"WHERE [ID] IN ({string.Join(',', ids)})").ToArray();
        // Every id must both exist and be readable. A list with a repeated id, such as [3, 3],
        // returns one row against a count of 2 and so yields false.
        return existing.Length == ids.Count && ids.All(id => access.CanRead(table, id));
    }
}
