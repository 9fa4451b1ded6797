/*
 * Checks and stores two parts of a vendor migration package: links from imported test cases to
 * requirement chapters, and vendor test results recorded as finished test runs.
 * CompleteBackgroundResultRun is the public entry for results. It validates the package, opens a
 * transaction and locks tables, then checks the actor, the target unit and the plan and
 * environment. Next it either replays a stored receipt or resolves each approved case to a test
 * case and calls StoreResultImport. The receipt is written under an operation-specific setting
 * before commit. StoreImportedResultRun builds a single run, reusing a matching existing run when
 * FindExistingResultRun finds one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Data.SqlClient;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
    /// <summary>
    /// Resolves each distinct requirement id used by the links to its chapter and throws Forbidden
    /// if the chapter or anything chained to it fails a check. Null or empty links return an empty
    /// map before the requirements setting is checked.
    /// </summary>
    static Dictionary<int, ReqChapter> LoadRequirementTargets(Projects.Project project, UserManagement.User user, ReleaseReviewTransaction tx, VendorMigrationRequirementLink[] links)
    {
        Dictionary<int, ReqChapter> result = [];
        if (links is null || links.Length == 0) return result;
        if (!project.Settings.RequirementsEnabled) throw Error("Forbidden");
        // For each table, if TryLockVistaTable fails, a TABLOCK,HOLDLOCK count query runs instead,
        // which holds a table lock until the transaction ends, so the chapters and chain elements
        // checked below stay fixed for the rest of the transaction.
        foreach (string name in new[] { "ReqChapters", "ReqDocuments", "ReqFolders", "ChainElements" }) if (!tx.TryLockVistaTable(name)) _ = tx.Value("SELECT COUNT(*) FROM [" + name + "] WITH (TABLOCK,HOLDLOCK)");
        ReqChapterTreeController tree = new(project, user); ReqChapterUserActionsController action = new(project, user);
        // Distinct keeps Dictionary.Add from throwing when several links point at the same
        // requirement, and checks each chapter once.
        foreach (int id in links.Select(link => link.TargetRequirementId).Distinct())
        {
            ReqChapter chapter = project.RequirementsManager.GetChapterByID(id) ?? throw Error("Forbidden");
            // A chapter is rejected if it has an empty UniqueID, is hidden or not linkable, or
            // lacks reusable-step permission. It is also rejected if any chained item is not
            // viewable, and the _ => true arm counts chained items of any other type as not
            // viewable.
            if (chapter.UniqueID == Guid.Empty || !tree.CanViewChapter(chapter) || !action.CanLinkToTestCase(chapter) || !project.ObjectPermissionManager.HasReusableStepPermission(tx, user, chapter, true)
                || ChainingManager.GetChainedItems(chapter, true, false).Any(item => item switch
                {
                    ReqChapter linked => !tree.CanViewChapter(linked),
                    TestCase linked => !new TestCaseTreeController(project, user).CanViewTestCase(linked),
                    PlannedTestCase linked => !new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(linked),
                    _ => true
                })) throw Error("Forbidden");
            result.Add(id, chapter);
        }
        return result;
    }

    static void WriteRequirementLinks(Projects.Project project, UserManagement.User user, VendorMigrationPackage package, Preparation prepared, IReadOnlyDictionary<string, TestCase> targets, CancellationToken token)
    {
        if (package.RequirementLinks is not { Length: > 0 } links) return;
        ISet<string> newlyImported = prepared.Items.Where(item => item.Target is null).Select(item => item.Source.ExternalId).ToHashSet(StringComparer.Ordinal);
        ChainingManager chaining = new(project);
        // DistinctBy drops repeated (case, requirement) pairs so each pair is linked once.
        foreach (VendorMigrationRequirementLink link in links.Where(link => newlyImported.Contains(link.CaseExternalId)).DistinctBy(link => (link.CaseExternalId, link.TargetRequirementId)))
        {
            token.ThrowIfCancellationRequested();
            chaining.LinkChainElementToOtherChainElement(targets[link.CaseExternalId], prepared.Requirements[link.TargetRequirementId], null, user);
        }
    }

    /// <summary>
    /// Every result must name a package case, appear only once, carry a defined outcome and have an
    /// execution year of at least 1753. Since ids must be unique members of caseIds, more results
    /// than cases can never pass. Historical runs are checked afterwards.
    /// </summary>
    static void ValidateResultImportCases(VendorMigrationResultImport import, IReadOnlySet<string> caseIds)
    {
        HashSet<string> seen = new(StringComparer.Ordinal);
        // seen.Add runs inside the Any predicate, so the second row with the same ExternalId fails
        // the check.
        if (import.Results is null || import.Results.Length == 0 || import.Results.Length > caseIds.Count
            || import.Results.Any(item => item is null || !caseIds.Contains(item.ExternalId) || !seen.Add(item.ExternalId) || !Enum.IsDefined(item.Outcome) || item.ExecutedUtc.UtcDateTime.Year < 1753))
            throw Error("InvalidVendorResultRun");
        ValidateHistoricalRuns(import, caseIds);
    }

    /// <summary>
    /// Locks the plan, environment, run and result tables with the same lock-or-count fallback
    /// before validating the plan and environment the import targets.
    /// </summary>
    static void ValidateResultImportTarget(
        Projects.Project project, User user,
        ReleaseReviewTransaction transaction, VendorMigrationResultImport import)
    {
        foreach (string name in new[]
        {
            "TestPlans", "TestEnvironments", "RunnableTestCases",
            "RunnableTestSuits", "TestResults"
        })
        {
            if (!transaction.TryLockVistaTable(name))
                _ = transaction.Value(
                    "SELECT COUNT(*) FROM [" + name +
                    "] WITH (TABLOCK,HOLDLOCK)");
        }
        ValidateResultTarget(project, user, import.PlanId,
            import.EnvironmentId, import.Source, import.Title);
    }

    /// <summary>
    /// Source must be 1 to 200 characters and title 1 to 250, neither blank nor containing control
    /// characters; otherwise InvalidVendorResultRun is thrown. The plan and environment must exist,
    /// the environment must belong to that plan, and the user must be allowed to start a run on it;
    /// otherwise Forbidden is thrown.
    /// </summary>
    static void ValidateResultTarget(
        Projects.Project project, User user, int planId,
        int environmentId, string source, string title)
    {
        if (string.IsNullOrWhiteSpace(source) || source.Length > 200
            || source.Any(char.IsControl)
            || string.IsNullOrWhiteSpace(title) || title.Length > 250
            || title.Any(char.IsControl))
            throw Error("InvalidVendorResultRun");
        TestPlan plan = project.TestPlanManager.GetTestPlanByID(planId);
        TestEnvironment environment =
            project.TestEnvironmentManager.GetTestEnvironmentByID(environmentId);
        if (plan is null || environment is null
            || environment.TestPlan?.ID != planId
            || !new TestPlanUserActionsController(project, user)
                .CanStartNewTestRunOnTestPlan(plan))
            throw Error("Forbidden");
    }

    public static VendorMigrationReceipt CompleteBackgroundResultRun(
        Projects.Project project, User user,
        VendorMigrationPackage package, int targetId,
        IReadOnlyDictionary<string, int> completed,
        string confirmedFingerprint, Guid operationId,
        CancellationToken token, string expectedTargetContext = null)
    {
        VendorMigrationResultImport import = package.ResultImport;
        // An import is refused without a result section, an operation id, a confirmed fingerprint,
        // or when any diagnostic blocks import.
        if (import is null || operationId == Guid.Empty
            || string.IsNullOrEmpty(confirmedFingerprint)
            || package.Diagnostics.Any(issue => issue.BlocksImport))
            throw Error("InvalidVendorResultRun");
        ValidateResultImportCases(import,
            package.Cases.Select(item => item.ExternalId)
                .ToHashSet(StringComparer.Ordinal));
        using ReleaseReviewTransaction tx = OpenTransaction(project, true);
        foreach (string name in new[]
        {
            "Users", "UserGroups", "UserMemberships", "ObjectPermissions", "Settings",
            "TestSuits", "TestCases", "TestCaseVariants", "Attachments", "TestCaseDependencies"
        })
        {
            if (!tx.TryLockVistaTable(name)) _ = tx.Value("SELECT COUNT(*) FROM [" + name + "] WITH (TABLOCK,HOLDLOCK)");
        }
        // Permission checks run only after the user and permission tables are locked, so the
        // answers hold for the rest of the transaction.
        if (!IsActor(project, user, tx) || ReadUnit(project, targetId) is not { } target
            || !project.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, target))
            throw Error("Forbidden");
        ReadTargetContext(project, user, target, tx, expectedTargetContext);
        ValidateResultImportTarget(project, user, tx, import);
        Dictionary<string, int> approvedIds = (import.HistoricalRuns?
            .SelectMany(run => run.Results)
            .Select(row => row.ExternalId)
            ?? import.Results.Select(row => row.ExternalId))
            .Distinct(StringComparer.Ordinal)
            .ToDictionary(id => id, id => completed.GetValueOrDefault(id), StringComparer.Ordinal);
        if (approvedIds.Values.Any(id => id <= 0)) throw Error("TargetChanged");
        // The hash covers the target, source key, import, fingerprint and id mapping, so reusing
        // an operation id with any different input hits RequestConflict instead of replaying.
        string commandHash = Hash((target.UniqueID, package.SourceKey, import,
            confirmedFingerprint, approvedIds));
        // Format "N" gives the operation id as 32 hex digits without hyphens.
        string settingKey = "ResultRun." + operationId.ToString("N");
        // On replay nothing is written. The stored result is returned with its status changed, but
        // only for the same actor and hash, and only after the user is checked to still see the
        // historical runs.
        if (ReadSetting<Receipt>(project, tx, settingKey) is { } prior)
        {
            // Transaction already proved this stored receipt; provenance alone is not visibility.
            if (prior.Actor != user.UniqueID || prior.CommandHash != commandHash) throw Error("RequestConflict");
            RequireHistoricalRunVisibility(project, user, prior.Result);
            return prior.Result with { Status = "idempotent-replay" };
        }
        BackgroundTargets lookup = new(project, user, tx, target, package.SourceKey, approvedIds);
        // Each approved id must still resolve to a test case under the target; a null lookup
        // throws TargetChanged.
        Dictionary<string, TestCase> targets = approvedIds.ToDictionary(item => item.Key,
            item => lookup.ReadTarget(item.Key, item.Value) ?? throw Error("TargetChanged"), StringComparer.Ordinal);
        VendorMigrationReceipt receipt = StoreResultImport(project, user, tx, package,
            import, targets, new VendorMigrationReceipt(operationId, "applied", []), token);
        // The receipt is written in the same transaction as the import, so the import and its
        // replay record commit together.
        WriteSetting(project, tx, settingKey, new Receipt(user.UniqueID, commandHash, receipt));
        // A cancellation here throws before Commit, so the using disposes the transaction
        // uncommitted.
        token.ThrowIfCancellationRequested();
        tx.Commit();
        return receipt;
    }

    /// <summary>
    /// Validates the results, returns an existing matching run when FindExistingResultRun finds
    /// one, and otherwise creates a finished run with one planned unit. For each result the run
    /// gets a planned case, a variant and a result item, and the new run id is returned.
    /// </summary>
    internal static int StoreImportedResultRun(Projects.Project project, User user,
        ReleaseReviewTransaction transaction, int planId, int environmentId, string source, string title,
        VendorMigrationLatestResult[] results, IReadOnlyDictionary<string, TestCase> targets,
        CancellationToken cancellationToken, bool exclusiveSource = false, bool allowRepeated = true)
    {
        // A source that may not be imported repeatedly is an exclusive one.
        exclusiveSource |= !allowRepeated;
        // The caller's transaction must be the project's current one, and an empty result array is
        // rejected.
        if (transaction != ReleaseReviewTransaction.Current(project) || results.Length == 0) throw Error("InvalidVendorResultRun");
        if (!IsActor(project, user, transaction)) throw Error("Forbidden");
        ValidateResultTarget(project, user, planId, environmentId, source, title);
        TestPlan plan = project.TestPlanManager.GetTestPlanByID(planId);
        TestEnvironment environment = project.TestEnvironmentManager.GetTestEnvironmentByID(environmentId);
        TestResultCollection definitions = project.TestResultManager.GetAllTestResults();
        // Passed and failed map to the first result definitions with Success and Failure modes,
        // and to 0 when none exists. The loop then rejects a Passed or Failed outcome whose id is
        // 0.
        int success = definitions.FirstOrDefault(definition => definition.Mode == TestResultMode.Success)?.ID ?? 0, failed =
            definitions.FirstOrDefault(definition => definition.Mode == TestResultMode.Failure)?.ID ?? 0;
        HashSet<int> distinct = [];
        foreach (VendorMigrationLatestResult result in results)
        {
            // Each target must belong to this project, have a primary variant and not be quick.
            // The distinct set rejects two results that resolve to the same test case even under
            // different external ids.
            if (!targets.TryGetValue(result.ExternalId, out TestCase test) || test.Project != project || test.PrimaryVariant is null || test.IsQuick
                || !distinct.Add(test.ID) || !Enum.IsDefined(result.Outcome) || result.ExecutedUtc.Year < 1753
                || (result.Outcome == VendorMigrationResultOutcome.Passed && success == 0)
                || (result.Outcome == VendorMigrationResultOutcome.Failed && failed == 0)) throw Error("InvalidVendorResultRun");
            if (!project.ObjectPermissionManager.HasReusableStepPermission(transaction, user, test, true)) throw Error("Forbidden");
        }
        cancellationToken.ThrowIfCancellationRequested();
        // The lookup runs before anything is created, so a repeated import of the same results
        // returns the earlier run id.
        int? existing = FindExistingResultRun(project, user, transaction, planId, environmentId, source, results, targets, exclusiveSource);
        if (existing is { } oldRun) return oldRun;
        TestRunManager manager = project.TestRunManager; TestRun run = manager.CreateNewTestRun();
        run.Title = title; run.TestPlan = plan; run.TestEnvironment = environment;
        // The run spans the earliest to the latest execution time, converted to local time.
        run.DateStarted = results.Min(result => result.ExecutedUtc).LocalDateTime;
        run.DateFinished = results.Max(result => result.ExecutedUtc).LocalDateTime;
        run.State = TestRunState.Finished; run.Store(); ((IHierarchy)run).RecalculateParentHierarchyIDs();
        PlannedTestUnit unit = manager.CreateNewPlannedTestUnit();
        unit.TestRun = run; unit.TestPlan = plan; unit.TestUnitTitle = title; unit.Store(); ((IHierarchy)unit).RecalculateParentHierarchyIDs();
        for (int index = 0; index < results.Length; index++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            VendorMigrationLatestResult result = results[index]; TestCase test = targets[result.ExternalId];
            PlannedTestCase planned = manager.CreateNewPlannedTestCase(); planned.CopyFrom(test);
            // OrderPosition is 1-based, following the order of the results array.
            planned.TestPlan = plan; planned.TestRun = run; planned.PlannedTestUnit = unit; planned.OrderPosition = index + 1; planned.Store(); ((IHierarchy)planned).RecalculateParentHierarchyIDs();
            PlannedTestCaseVariant variant = manager.CreateNewPlannedTestCaseVariant(); variant.PlannedTestCase = planned;
            variant.TestCaseVariant = test.PrimaryVariant; PlannedTestCaseVariantCloneController.CopyFrom(variant, test.PrimaryVariant,
                AttributeMaterialization.Leave); variant.Store(); ((IHierarchy)variant).RecalculateParentHierarchyIDs();
            PlannedTestCaseResultItem item = manager.CreateNewPlannedTestCaseResultItem(null);
            item.PlannedTestCaseVariant = variant; item.DateStarted = result.ExecutedUtc.LocalDateTime; item.DateFinished = result.ExecutedUtc.LocalDateTime;
            // Outcomes other than Passed or Failed are stored with TestResultID 0, and the raw
            // outcome and time are kept in VendorImportEvidence.
            item.TestResultID = result.Outcome == VendorMigrationResultOutcome.Passed ? success : result.Outcome == VendorMigrationResultOutcome.Failed ? failed : 0;
            item.VendorImportEvidence = new VendorImportedExecution(result.Outcome, result.ExecutedUtc);
            item.Store();
        }
        // The run is sealed with the source only after every result item is stored.
        run.SealVendorImport(transaction, source); return run.ID;
    }
}
