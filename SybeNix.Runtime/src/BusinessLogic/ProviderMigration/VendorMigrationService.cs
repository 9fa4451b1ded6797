/*
 * Imports vendor test cases into a target test unit, plans them as background batches, and answers
 * repeated applies from stored receipts. Preview and apply both run Prepare inside a
 * ReleaseReviewTransaction. ApplyCore first looks for a receipt under the operation id. If there
 * is none, it writes new and updated cases, their variant texts, fields, attachments, dependency
 * hints and requirement links inside version change scopes, and writes Origin settings. It then
 * stores any result import and the receipt in the same atomic transaction before it commits.
 * Replays are accepted only for the same actor and a matching command hash, with two fallback
 * hashes tried for older receipts.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
    /// <summary>
    /// Number of case external ids placed in each batch by PlanBackgroundBatches.
    /// </summary>
    private const int BackgroundBatchSize = 100;
    private const string Scope = "VendorMigrationV1";

    /// <summary>
    /// Uses the 500 case limit of an ordinary preview, but passes the case ids already finished by
    /// earlier batches to Prepare.
    /// </summary>
    public static VendorMigrationPreview PreviewBackgroundBatch(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage batch,
        int targetUnitId,
        IReadOnlyDictionary<string, int> completedTargets,
        string expectedTargetContext = null)
    {
        ArgumentNullException.ThrowIfNull(completedTargets);
        using var tx = OpenTransaction(project);
        return Prepare(project, user, batch, targetUnitId, tx, 500, completedTargets, expectedTargetContext).Preview;
    }

    public static VendorMigrationReceipt ApplyBackgroundBatch(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage batch,
        int targetUnitId,
        IReadOnlyDictionary<string, int> completedTargets,
        string expectedFingerprint,
        Guid operationId,
        CancellationToken cancellationToken = default,
        string expectedTargetContext = null)
    {
        ArgumentNullException.ThrowIfNull(completedTargets);
        return ApplyCore(project, user, batch, targetUnitId, expectedFingerprint, operationId, cancellationToken,
            completedTargets, expectedTargetContext);
    }

    /// <summary>
    /// Same source key, external id and area always give the same key; the gherkin flag only
    /// switches the prefix, so both kinds can exist for one case.
    /// </summary>
    private static string OriginKey(string sourceKey, string externalId, Guid area, bool gherkin = false) =>
        (gherkin ? "Gherkin." : "Origin.") + Hash(new { sourceKey, externalId, area });

    public static VendorMigrationPreview PreviewForBackgroundImport(Project project, User user,
        VendorMigrationPackage package, int targetUnitId)
        => PreviewCore(project, user, package, targetUnitId, 20000);

    /// <summary>
    /// Example: 250 cases give batches of 100, 100 and 50 ids in ValidatePackage order; with a
    /// result import one empty batch is added, making four.
    /// </summary>
    public static string[][] PlanBackgroundBatches(VendorMigrationPackage package)
    {
        var order = ValidatePackage(package, 20000);
        // Blocking diagnostics stop planning with Conflict, so no batch is ever planned for a
        // package that Apply would refuse.
        if (package.Diagnostics.Any(issue => issue.BlocksImport)) throw Error("Conflict");
        var batches = order.Select(index => package.Cases[index].ExternalId).Chunk(BackgroundBatchSize);
        return (package.ResultImport == null ? batches : batches.Append([])).ToArray();
    }

    /// <summary>
    /// Topological sort in which an edge (From, To) makes From wait for To, so every case comes
    /// after the cases it depends on.
    /// </summary>
    private static int[] OrderByDependencies(VendorMigrationPackage package,
        HashSet<(string From, string To)> edges)
    {
        int n = package.Cases.Length;
        // With no edges the package order is kept unchanged.
        if (edges.Count == 0) return Enumerable.Range(0, n).ToArray();
        var indexes = package.Cases.Select((item, index) => (item.ExternalId, index))
            .ToDictionary(item => item.ExternalId, item => item.index, StringComparer.Ordinal);
        var indegree = new int[n];
        foreach (var edge in edges) indegree[indexes[edge.From]]++;
        var dependents = edges.ToLookup(edge => indexes[edge.To], edge => indexes[edge.From]);
        // Keying the queue by index makes ready cases leave in package order, so the result is
        // deterministic. Example: cases A, B, C with edge (A, C) give B, C, A.
        var ready = new PriorityQueue<int, int>();
        for (int index = 0; index < n; index++)
        {
            if (indegree[index] == 0) ready.Enqueue(index, index);
        }
        var result = new int[n];
        int count = 0;
        while (ready.TryDequeue(out int index, out _))
        {
            result[count++] = index;
            foreach (int dependent in dependents[index])
            {
                if (--indegree[dependent] == 0) ready.Enqueue(dependent, dependent);
            }
        }
        // Fewer placed cases than cases means a dependency cycle left some indegrees above zero.
        if (count != n) throw Error("Invalid");
        return result;
    }

    /// <summary>
    /// Reports a lack of permission as false rather than throwing, which PreviewCore turns into
    /// Forbidden.
    /// </summary>
    public static bool CanImport(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        int targetUnitId)
    {
        using var tx = OpenTransaction(project);
        if (!IsActor(project, user, tx)) return false;
        var unit = ReadUnit(project, targetUnitId);
        return unit != null && project.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, unit);
    }

    public static VendorMigrationPreview Preview(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package,
        int targetUnitId)
        => PreviewCore(project, user, package, targetUnitId, 500);

    private static VendorMigrationPreview PreviewCore(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package,
        int targetUnitId,
        int caseLimit)
    {
        // A package with blocking diagnostics gets no Prepare run, only a permission check. It
        // returns an empty fingerprint and no items, and that fingerprint can never satisfy
        // ApplyCore.
        if (package?.Diagnostics?.Any(diagnostic => diagnostic.BlocksImport) == true)
        {
            if (!CanImport(project, user, targetUnitId)) throw Error("Forbidden");
            return new VendorMigrationPreview("", [], package.Diagnostics)
            {
                ExecutionHistory = package.ExecutionHistory,
                Gherkin = package.Gherkin
            };
        }
        using var tx = OpenTransaction(project);
        return Prepare(project, user, package, targetUnitId, tx, caseLimit).Preview;
    }

    public static VendorMigrationReceipt Apply(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package,
        int targetUnitId,
        string expectedFingerprint,
        Guid operationId,
        CancellationToken cancellationToken = default)
        => ApplyCore(project, user, package, targetUnitId, expectedFingerprint, operationId, cancellationToken);

    private static VendorMigrationReceipt ApplyCore(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package,
        int targetUnitId,
        string expectedFingerprint,
        Guid operationId,
        CancellationToken cancellationToken,
        IReadOnlyDictionary<string, int> completedTargets = null,
        string expectedTargetContext = null)
    {
        if (operationId == Guid.Empty) throw Error("Invalid");
        // Background batches, which pass completedTargets, may not carry a result import.
        if (package?.ResultImport != null && completedTargets != null) throw Error("InvalidVendorResultRun");
        // A receipt found in a short read transaction is replayed without opening the atomic write
        // transaction.
        var replay = ReadReplay(project, user, package, targetUnitId, operationId, completedTargets,
            expectedTargetContext);
        if (replay != null) return replay;
        using var tx = OpenTransaction(project, true);
        var prepared = Prepare(project, user, package, targetUnitId, tx, 500, completedTargets, expectedTargetContext);
        var commandHash = CommandHash(project, user, package, targetUnitId, completedTargets);
        var setting = "Receipt." + operationId.ToString("N");
        // Checked again inside the atomic transaction, because another apply with this operation
        // id may have stored its receipt after ReadReplay looked.
        var previous = ReadSetting<Receipt>(project, tx, setting);
        if (previous != null)
            return ReplayReceipt(previous, project, user, package, targetUnitId, completedTargets,
                commandHash, prepared.Preview.CanApply);
        // The fingerprint check follows the receipt check, so a retry after a successful apply is
        // answered from its receipt even though the preview has changed since. An empty expected
        // fingerprint always fails.
        if (string.IsNullOrEmpty(expectedFingerprint) || prepared.Preview.Fingerprint != expectedFingerprint)
            throw Error("TargetChanged");
        if (!prepared.Preview.CanApply) throw Error("Conflict");
        cancellationToken.ThrowIfCancellationRequested();
        // Starts with cases matched to existing targets; newly created cases are added as they are
        // stored, so relationships and links can find every case by external id.
        var targets = prepared.Items.Where(item => item.Target != null).ToDictionary(item => item.Source.ExternalId,
            item => item.Target, StringComparer.Ordinal);
        // One version change scope per written case. They are completed only after every write
        // succeeds, and disposed in reverse order in the finally block.
        var scopes = new Stack<TestCaseVersionChangeScope>();
        Exception failure = null;
        try
        {
            var fieldsByName = MaterializeFields(project, prepared.Fields, cancellationToken);
            var source = package.Gherkin is { } gherkin ? $"Git {gherkin.Commit}" : null;
            // Unchanged matched cases are not written; they appear only in the receipt.
            foreach (var entry in prepared.Items.Where(item => item.Target == null || item.Item.Status == "update"))
            {
            cancellationToken.ThrowIfCancellationRequested();
            var test = entry.Target ?? project.TestCaseManager.CreateNewTestCase();
            if (entry.Target == null)
            {
                test.TestUnit = ResolveFolder(project, user, tx, prepared.Unit, entry.Source.FolderPath, true);
                test.OrderPosition = Base.DBObjectBase.GetOrderPositionForNewItem(typeof(TestCase));
            }
            // The operation id becomes the revision, so all cases written by one apply share it.
            // The source names the Git commit only for gherkin packages.
            scopes.Push(TestCaseVersionService.BeginChange(test, user, revision: operationId.ToString("D"),
                source: source));
            test.Title = entry.Source.Name;
            test.DescriptionRaw = ImportText(project, entry.Source.Description);
            if (entry.Target == null)
            {
                TestCaseController.CreateDefaultVariants(test, null);
            }
            // The case is stored before its primary variant is filled, because the variant comes
            // from CreateDefaultVariants for new cases.
            test.Store();
            if (entry.Target == null)
            {
                ((IHierarchy)test).RecalculateParentHierarchyIDs();
            }
            var variant = test.PrimaryVariant;
            variant.PrerequisitesDescriptionRaw = ImportText(project, entry.Source.Prerequisites);
            variant.TestStepsDescriptionRaw = ImportText(project, entry.Source.Steps);
            variant.ExpectedResultsDescriptionRaw = ImportText(project, entry.Source.ExpectedResult);
            variant.Store();
            if (entry.Target == null)
            {
                WriteFields(project, test, entry.Source.ExternalId, prepared.Fields, fieldsByName);
                WriteAttachments(project, tx, test, entry.Source, package.SourceKey, prepared.Unit.UniqueID,
                    cancellationToken);
                targets.Add(entry.Source.ExternalId, test);
            }
        }
            // Single requires exactly one prepared item with the relation's from id.
            foreach (var relation in package.Relationships)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var from = prepared.Items.Single(item => item.Source.ExternalId == relation.FromExternalId);
                // Dependencies are added only for newly created cases. The target is taken from
                // this import's cases first, then from PriorDependencies.
                if (from.Target == null)
                {
                    var dependency = project.TestCaseManager.CreateNewTestCaseDependency(
                        targets[relation.FromExternalId],
                        targets.GetValueOrDefault(relation.ToExternalId) ?? prepared.PriorDependencies[relation.ToExternalId]);
                    dependency.Rule = TestCaseDependencyRule.Hint;
                    dependency.Store();
                }
            }
            WriteRequirementLinks(project, user, package, prepared, targets, cancellationToken);
            foreach (var scope in scopes) scope.Complete();
        }
        catch (Exception exception)
        {
            failure = exception;
            throw;
        }
        finally
        {
            List<Exception> cleanupFailures = null;
            // Every scope is disposed even when one disposal throws; each such failure is logged
            // and collected.
            while (scopes.TryPop(out var scope))
            {
                try { scope.Dispose(); }
                catch (Exception cleanupException)
                {
                    LogCentral.Current.Warn(cleanupException,
                        "Vendor migration revision cleanup failed; continuing remaining cleanup.");
                    (cleanupFailures ??= []).Add(cleanupException);
                }
            }
            // Example: one write failure and two cleanup failures produce an AggregateException
            // listing the write failure first, then both cleanup failures.
            if (cleanupFailures != null)
                throw new AggregateException("Vendor migration revision cleanup failed.",
                    failure == null ? cleanupFailures : cleanupFailures.Prepend(failure));
        }
        // An Origin setting is written for each prepared item, including unchanged ones. It holds
        // the case id, the source hash and the live hash of the case as now stored.
        var receipt = new VendorMigrationReceipt(operationId, "applied", prepared.Items.Select(entry =>
        {
            var test = targets[entry.Source.ExternalId];
            WriteSetting(project, tx, entry.Key, new Origin(project.UniqueID, prepared.Unit.UniqueID, test.ID,
                test.UniqueID, entry.SourceHash, LiveHash(test)));
            // Statuses map new to created and update to updated; any other status becomes
            // unchanged.
            var status = entry.Item.Status switch { "new" => "created", "update" => "updated", _ => "unchanged" };
            return entry.Item with { Status = status, TestCaseId = test.ID, GherkinContent = null };
        }).ToArray())
        { Diagnostics = prepared.Preview.Diagnostics, Fields = prepared.Preview.Fields, Gherkin = package.Gherkin };
        var result = package.ResultImport;
        if (result != null)
        {
            receipt = StoreResultImport(project, user, tx, package, result, targets, receipt, cancellationToken);
        }
        // The receipt is stored in the same transaction as the cases and any results, so a retry
        // finds either all of them or none.
        WriteSetting(project, tx, setting, new Receipt(user.UniqueID, commandHash, receipt));
        cancellationToken.ThrowIfCancellationRequested();
        tx.Commit();
        // Execution history is added only to the returned copy; the stored receipt lacks it, and
        // ReplayReceipt takes it from the current package.
        return receipt with { ExecutionHistory = package.ExecutionHistory };
    }

    private static VendorMigrationException Error(string code, Exception inner = null)
        => new(code, inner);

    /// <summary>
    /// Runs Prepare again so that a replay still fails with Conflict when the package can no longer
    /// be applied.
    /// </summary>
    private static VendorMigrationReceipt ReadReplay(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package, int targetUnitId, Guid operationId,
        IReadOnlyDictionary<string, int> completedTargets, string expectedTargetContext)
    {
        using var tx = OpenTransaction(project);
        if (!IsActor(project, user, tx)) throw Error("Forbidden");
        var previous = ReadSetting<Receipt>(project, tx, "Receipt." + operationId.ToString("N"));
        if (previous == null) return null;
        var preview = Prepare(project, user, package, targetUnitId, tx, 500, completedTargets,
            expectedTargetContext);
        return ReplayReceipt(previous, project, user, package, targetUnitId, completedTargets,
            CommandHash(project, user, package, targetUnitId, completedTargets), preview.Preview.CanApply);
    }

    private static VendorMigrationReceipt ReplayReceipt(Receipt previous, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, VendorMigrationPackage package,
        int targetUnitId, IReadOnlyDictionary<string, int> completedTargets, string commandHash,
        bool canApply)
    {
        if (previous.Actor != user.UniqueID) throw Error("RequestConflict");
        var history = package.ExecutionHistory;
        // On a hash mismatch, a receipt stored without a gherkin repository path is first compared
        // against the package rebuilt from the gherkin file name and commit alone. Failing that,
        // it is compared against the package without its execution history, and only then does
        // RequestConflict follow.
        if (previous.CommandHash != commandHash)
        {
            var historical = previous.Result.Gherkin is { RepositoryPath: null }
                && package.Gherkin is { RepositoryPath: not null } current
                ? package with { Gherkin = new(current.FileName, current.Commit) }
                : package;
            if (historical == package || previous.CommandHash
                != CommandHash(project, user, historical, targetUnitId, completedTargets))
            {
                if (history == null || previous.CommandHash != CommandHash(project, user,
                    historical with { ExecutionHistory = null }, targetUnitId, completedTargets))
                    throw Error("RequestConflict");
                // The history matched only when it was left out, so none is returned with the
                // replay.
                history = null;
            }
        }
        if (!canApply) throw Error("Conflict");
        // A receipt proves who applied it, not that the runs it names are still visible to this
        // user.
        RequireHistoricalRunVisibility(project, user, previous.Result);
        return previous.Result with { Status = "idempotent-replay", ExecutionHistory = history };
    }

    private static string CommandHash(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        VendorMigrationPackage package, int targetUnitId,
        IReadOnlyDictionary<string, int> completedTargets)
    {
        var command = new
        {
            project = project.UniqueID,
            user = user.UniqueID,
            targetUnitId,
            package = PackageHash(package)
        };
        // Completed targets are sorted by key before hashing, so dictionary enumeration order
        // cannot change the hash.
        return completedTargets == null
            ? Hash(command)
            : Hash(new
            {
                command,
                completedTargets = completedTargets.OrderBy(item => item.Key, StringComparer.Ordinal).ToArray()
            });
    }

    /// <summary>
    /// A busy database is reported as DatabaseBusy with the cause attached, and other construction
    /// failures pass through unchanged.
    /// </summary>
    private static ReleaseReviewTransaction OpenTransaction(Project project, bool atomic = false)
    {
        try { return new ReleaseReviewTransaction(project, atomic); }
        catch (Exception exception) when (IsBusy(exception))
        {
            LogCentral.Current.Warn(exception,
                $"Vendor migration in project {project.UniqueID:D} could not acquire its database transaction.");
            throw Error("DatabaseBusy", exception);
        }
    }

    /// <summary>
    /// Searches aggregate members and the inner exception chain recursively, so a busy error
    /// wrapped at any depth is still recognized.
    /// </summary>
    private static bool IsBusy(Exception exception) => exception is IOException { HResult: var hresult }
            && (hresult & 0xffff) is 32 or 33 || exception is VistaDB.Diagnostic.VistaDBException vistadb
            && (vistadb.ErrorId == 163 || vistadb.Contains(163)) || exception is AggregateException
            { InnerExceptions.Count: > 0 } aggregate && aggregate.InnerExceptions.Any(IsBusy)
        || exception.InnerException != null && IsBusy(exception.InnerException);

    private static IEnumerable<KeyValuePair<string, VendorMigrationFieldDecision>> EffectiveDecisions(
        VendorMigrationPackage package)
    {
        // A missing decision map counts as empty; entries whose value is null are kept, since only
        // the action omit drops an entry.
        return (package.FieldDecisions ?? new Dictionary<string, VendorMigrationFieldDecision>())
            .Where(entry => entry.Value?.Action != "omit");
    }

    public static VendorMigrationFieldOptions GetFieldOptions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        int targetUnitId)
    {
        using var tx = OpenTransaction(project);
        if (!IsActor(project, user, tx)) throw Error("Forbidden");
        var unit = ReadUnit(project, targetUnitId);
        if (unit == null || !project.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, unit))
            throw Error("Forbidden");
        // With attributes switched off, the options report false and list no fields, after the
        // permission checks have still run.
        if (!AttributesEnabled(project, tx)) return new(false, []);
        var style = EffectiveStyle(project, tx, unit);
        return FieldOptions(project, tx, user, style == null ? [] : ReadFields(project, style.ID));
    }

    private static bool AttributesEnabled(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx)
        => ConvertHelper.ToBoolean(tx.ReadGlobalSetting(project, "AttributesEnabled"), false);

    private static AttributeStyle EffectiveStyle(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx,
        TestUnit unit)
    {
        var seen = new HashSet<int>();
        // Walks from the unit up through its parents, and the seen set ends the walk if a parent
        // chain loops back. The nearest unit with a style whose id is positive wins.
        for (var current = unit; current != null && seen.Add(current.ID); current = current.ParentID > 0
            ? ReadUnit(project, current.ParentID) : null)
            if (((IAttributeAware)current).DefaultAttributeStyleForChildElements is { ID: > 0 } style) return style;
        // Without a style on the unit chain, the project default applies; an id of zero or less
        // means no style.
        var id = ConvertHelper.ToInt32(tx.ReadGlobalSetting(project, "DefaultAttributeStyleForTestCases"));
        return id <= 0 ? null : project.AttributeManager.GetAttributeStyleByID(id);
    }
}
