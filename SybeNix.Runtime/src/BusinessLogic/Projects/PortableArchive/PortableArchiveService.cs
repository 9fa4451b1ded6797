/*
 * Exports one finished test run, with the project's test library and requirement tree, into a
 * portable archive, and restores such an archive into a project whose target tables are empty.
 * Capture locks the involved tables, checks permission again, and lets the nested ExportCapture
 * read nodes with string IDs, then coverage and dependency links, then the run's executions and
 * attachment files, noting each dropped kind of content as an omission code. Restore validates the
 * package, locks tables, requires empty targets and checks result outcomes. It then creates nodes
 * parent-first, links, the run with its planned cases and results, and finally files, all before
 * one commit. A map from archive IDs to new database IDs grows along the way and is returned in
 * the receipt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using VelbeLio;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using System.Security.Cryptography;
using System.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;
using Path = System.IO.Path;

public static class PortableArchiveService
{
    /// <summary>
    /// Tables that must hold no rows before Restore may write. Restore also appends them to its
    /// lock list, and IsEmptyImportTarget probes each one for a first row.
    /// </summary>
    private static readonly string[]
        EmptyArchiveTargetTables =
        [
            "ReqFolders", "ReqDocuments", "ReqChapters", "TestSuits", "TestCases",
            "TestCaseVariants", "TestContainers", "TestPlans", "TestEnvironments",
            "TestRuns", "RunnableTestSuits", "RunnableTestCases",
            "RunnableTestCaseVariants", "RunnableTestCaseResultItems"
        ];
    /// <summary>
    /// The user must be active and must hold this very Project instance, since the check is by
    /// reference and an equal but distinct Project object fails. The user must also pass the
    /// project-copy permission check.
    /// </summary>
    public static bool CanUse(Project project, User user) => user.IsActive && ReferenceEquals(user.Project, project) && new ProjectUserActionsController(project, user).CanCopyProject();


    /// <summary>
    /// Called both before and after the table locks in Capture and Restore, so the decision also
    /// holds against the locked user and membership rows.
    /// </summary>
    private static void RequireAdministrator(Project project, User user)
    {
        if (!CanUse(project, user))
            throw new PortableArchiveException("Forbidden");
    }

    public static PortableArchiveData Capture(Project project, User user, int runId, CancellationToken cancellationToken = default)
    {
        RequireAdministrator(project, user);
        // The project's UniqueID becomes the archive's project identity and feeds the derived IDs
        // in ExportCapture.Id, so a project with an empty UniqueID is rejected here along with
        // non-positive run IDs.
        if (runId <= 0 || project.UniqueID == Guid.Empty)
            throw new PortableArchiveException("InvalidSelection");
        // If anything throws before Commit, the using disposes the transaction without committing
        // it.
        using var transaction = new ReleaseReviewTransaction(project);

        foreach (var table in new[]
        {
            "Users", "UserGroups", "UserMemberships", "Settings", "TestSuits", "TestCases",
            "TestCaseVariants", "TestCaseVariantValues", "TestVariants", "TestVariantValues",
            "ReqFolders", "ReqDocuments", "ReqChapters", "ChainElements", "TestCaseDependencies",
            "TestPlans", "TestRuns", "TestEnvironments", "RunnableTestSuits", "RunnableTestCases",
            "RunnableTestCaseVariants", "RunnableTestCaseResultItems", "TestResults", "Attachments"
        })
        {
            cancellationToken.ThrowIfCancellationRequested();
            // When the table lock helper declines, a COUNT with TABLOCK and HOLDLOCK takes a
            // shared table lock that lasts to the end of the transaction, and the count is
            // discarded. Table names come only from the fixed list, so the concatenation sees
            // constants.
            if (!transaction.TryLockVistaTable(table))
                _ = transaction.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)");
        }
        // Cached data is dropped after the locks are held, so the manager reads below see the
        // locked database state.
        project.DataQuerier.CacheManager.InvalidateData();
        RequireAdministrator(project, user);
        var run = project.TestRunManager.GetTestRunByID(runId);
        // Only runs in the Finished state are exported, and an unknown ID gives the same error.
        if (run == null || run.State != TestRunState.Finished)
            throw new PortableArchiveException("FinishedRunRequired");
        // ReadLibrary must run before ReadLinks and ReadRun, because it fills the case and variant
        // maps they look up. ReadRequirements fills the chapter map that coverage links need.
        var capture = new ExportCapture(project, cancellationToken);
        capture.ReadLibrary();
        capture.ReadRequirements();
        // Arguments are evaluated left to right. Nodes are copied before links and the run are
        // read, and those steps add no nodes. Files and Omissions are copied afterwards, so they
        // include the run's files and the codes added by ReadLinks and ReadRun.
        var archive = new PortableArchiveData(
            project.UniqueID, capture.Nodes.ToArray(), capture.ReadLinks(), capture.ReadRun(run),
            capture.Files.ToArray(), capture.Omissions.Order(StringComparer.Ordinal).ToArray());
        // The transaction only read data. Committing ends it and releases the table locks.
        transaction.Commit();
        return archive;
    }

    /// <summary>
    /// Probes each target table directly with caching disabled, outside any transaction.
    /// </summary>
    public static bool IsEmptyImportTarget(Project project) => IsEmptyImportTarget(table =>
        project.DataQuerier.ExecuteValue("SELECT TOP 1 1 FROM [" + table + "]", new DataCacheInformation(DataCacheUsage.Nothing, table)));

    /// <summary>
    /// True only when every table's first-row query yields null or DBNull. For example, a TestRuns
    /// table with a single row returns 1, so the whole check is false.
    /// </summary>
    private static bool IsEmptyImportTarget(Func<string, object?> firstRow) => EmptyArchiveTargetTables.All(table =>
    {
        var value = firstRow(table);
        return value == null || value is DBNull;
    });

    /// <summary>
    /// Inserts the archive into the project as new objects and returns counts, the new run ID and
    /// the archive-to-database ID map. A failure anywhere before Commit leaves the transaction
    /// uncommitted.
    /// </summary>
    public static PortableArchiveReceipt Restore(Project project, User user, PortableArchiveData archive, CancellationToken cancellationToken = default)
    {
        RequireAdministrator(project, user);
        // The package is validated before any lock is taken, so malformed input fails without
        // blocking other users.
        PortableArchivePackage.Validate(archive);
        cancellationToken.ThrowIfCancellationRequested();
        using var transaction = new ReleaseReviewTransaction(project, true);

        // Locks the permission, settings, attachment and link tables, plus all tables that must be
        // empty, so no other writer can change them between the emptiness check and the commit.
        foreach (var table in new[]
        {
            "Users", "UserGroups", "UserMemberships", "ObjectPermissions", "Settings",
            "Attachments", "ChainElements", "TestCaseDependencies", "TestResults"
        }.Concat(EmptyArchiveTargetTables))
        {
            cancellationToken.ThrowIfCancellationRequested();
            LockImportTable(transaction, table);
        }
        // The user is re-read from the project after locking and must match on both ID and
        // UniqueID. This re-read user is the one rechecked and later recorded as the owner of
        // imported files.
        var recipient = project.UserManager.GetUserByID(user.ID);
        if (recipient == null || recipient.UniqueID != user.UniqueID)
            throw new PortableArchiveException("Forbidden");
        RequireAdministrator(project, recipient);
        // The emptiness probe runs through the transaction itself, so it sees the same locked
        // state the inserts will go into.
        if (!IsEmptyImportTarget(table => transaction.Value("SELECT TOP 1 1 FROM [" + table + "]")))
            throw new PortableArchiveException("TargetNotEmpty");
        // Maps each result mode to the lowest-ID definition with that mode. For example,
        // definitions with IDs 7 and 3 that are both Passed give Passed → 3.
        var resultDefinitions = project.TestResultManager.GetAllTestResults()
            .OrderBy(result => result.ID)
            .GroupBy(result => result.Mode)
            .ToDictionary(group => group.Key, group => group.First().ID);

        // Validate the complete transaction before creating a target item.
        foreach (var execution in archive.Run.Executions)
        {
            if (execution.Outcome == null)
                continue;
            // The outcome must parse as a TestResultMode. NotDefined is accepted even without a
            // definition, and its later lookup then yields 0. Any other mode needs a definition.
            if (!Enum.TryParse(execution.Outcome, out TestResultMode mode) || mode != TestResultMode.NotDefined && !resultDefinitions.ContainsKey(mode))
                throw new PortableArchiveException("ResultDefinitionMissing");
        }
        var objects = ImportArchiveNodes(project, archive.Nodes, cancellationToken);
        var targetIds = objects.ToDictionary(item => item.Key, item => item.Value.ID, StringComparer.Ordinal);
        // Only created objects that can hold attachments become file owners. ImportArchiveRun adds
        // the run and result items to this map and to targetIds.
        var attachmentOwners = objects.Where(item => item.Value is IAttachmentAware)
            .ToDictionary(item => item.Key, item => (IAttachmentAware)item.Value, StringComparer.Ordinal);
        // Links come after nodes because both ends must resolve to objects already created.
        ImportArchiveLinks(project, archive.Links, objects, cancellationToken);
        var runId = ImportArchiveRun(project, archive, objects, targetIds, attachmentOwners, resultDefinitions, cancellationToken);
        // Files come last, because their owners include the run and result items that
        // ImportArchiveRun has just created.
        foreach (var item in archive.Files)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!attachmentOwners.TryGetValue(item.OwnerId, out var owner))
                throw new PortableArchiveException("InvalidReference");

            // Attribute the imported file to the recipient user.
            var attachment = project.AttachmentManager.ImportFile(item.Content, item.Name, owner, recipient);
            // Dictionary.Add throws on an ID that is already mapped, so a file ID may not repeat
            // any node, run or execution ID.
            targetIds.Add(item.Id, attachment.ID);
        }
        cancellationToken.ThrowIfCancellationRequested();
        transaction.Commit();
        // Counts are taken from the archive, not from the created rows. The req- prefix counts
        // folders, documents and chapters together.
        return new(
            archive.Nodes.Count(node => node.Kind == "unit"),
            archive.Nodes.Count(node => node.Kind == "case"),
            archive.Nodes.Count(node => node.Kind == "variant"),
            archive.Nodes.Count(node => node.Kind.StartsWith("req-", StringComparison.Ordinal)),
            archive.Links.Length, archive.Run.Executions.Length, archive.Files.Length, runId, targetIds, archive.Omissions);
    }

    /// <summary>
    /// Uses the same locking fallback as Capture: the lock helper first, otherwise a held shared
    /// table lock.
    /// </summary>
    private static void LockImportTable(ReleaseReviewTransaction transaction, string table)
    {
        if (!transaction.TryLockVistaTable(table))
            _ = transaction.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)");
    }
    /// <summary>
    /// Creates nodes breadth-first from the roots, which have a null ParentId, so each parent
    /// exists before its children. Nodes whose parent never appears, or that sit in a cycle, are
    /// never reached, and the count check then rejects the archive.
    /// </summary>
    private static Dictionary<string, DBObjectBase> ImportArchiveNodes(Project project, PortableNode[] nodes, CancellationToken cancellationToken)
    {
        var objects = new Dictionary<string, DBObjectBase>(StringComparer.Ordinal);
        // A lookup accepts a null key and returns an empty sequence for an absent key. This lets
        // roots be fetched with null and leaf nodes yield no children.
        var childrenByParent = nodes.ToLookup(node => node.ParentId, StringComparer.Ordinal);
        var queue = new Queue<PortableNode>(childrenByParent[null]);
        while (queue.TryDequeue(out var node))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The indexer cannot miss here, since a node is queued only after its parent was added
            // to objects.
            var parent = node.ParentId == null ? null : objects[node.ParentId];
            var item = CreateArchiveNode(project, node, parent);
            // Each item is stored first and only then has its parent hierarchy IDs recalculated,
            // before any of its children are created.
            item.Store();
            if (item is IHierarchy hierarchy)
                hierarchy.RecalculateParentHierarchyIDs();
            objects.Add(node.Id, item);
            foreach (var child in childrenByParent[node.Id])
                queue.Enqueue(child);
        }
        if (objects.Count != nodes.Length)
            throw new PortableArchiveException("InvalidReference");
        return objects;
    }

    /// <summary>
    /// Creates an unsaved item for one node, choosing the item type by Kind and allowed parent type
    /// together. For example, a "case" under a req-folder matches no case and is rejected as
    /// InvalidReference. Every item gets the node's Order, and all items except variants get its
    /// Title.
    /// </summary>
    private static DBObjectBase CreateArchiveNode(Project project, PortableNode node, DBObjectBase? parent)
    {
        var description = ArchiveTextHtml(node.Description);

        DBObjectBase item;
        switch (node.Kind)
        {
            // A unit may be a root or sit under another unit.
            case "unit" when parent is null or TestUnit:
                var unit = project.TestUnitManager.CreateNewTestUnit();
                unit.Parent = (TestUnit?)parent;
                unit.Description = description;
                item = unit;
                break;
            // A test case needs a unit parent and cannot be a root.
            case "case" when parent is TestUnit parentUnit:
                var testCase = project.TestCaseManager.CreateNewTestCase();
                testCase.TestUnit = parentUnit;
                testCase.Description = description;
                item = testCase;
                break;
            // Variant texts come from the plain-text fields and are stored as escaped HTML.
            case "variant" when parent is TestCase parentCase:
                var variant = project.TestCaseManager.CreateNewTestCaseVariant();
                variant.TestCase = parentCase;
                variant.IsPrimary = node.Primary;
                variant.PrerequisitesDescription = ArchiveTextHtml(node.Prerequisites);
                variant.TestStepsDescription = ArchiveTextHtml(node.Steps);
                variant.ExpectedResultsDescription = ArchiveTextHtml(node.Expected);
                item = variant;
                break;
            case "req-folder" when parent is null or ReqFolder:
                var folder = project.RequirementsManager.CreateNewReqFolder();
                folder.ParentFolder = (ReqFolder?)parent;
                folder.Description = description;
                item = folder;
                break;
            case "req-document" when parent is null or ReqFolder:
                var document = project.RequirementsManager.CreateNewReqDocument();
                document.Folder = (ReqFolder?)parent;
                document.Description = description;
                item = document;
                break;
            // A chapter sits under a document or under another chapter. In the second case, its
            // document is taken from the parent chapter.
            case "req-chapter" when parent is ReqDocument or ReqChapter:
                var chapter = project.RequirementsManager.CreateNewReqChapter();
                // The manager can return null here, and that is reported as an invalid reference.
                if (chapter == null)
                    throw new PortableArchiveException("InvalidReference");
                chapter.ParentChapter = parent as ReqChapter;
                chapter.Document = parent as ReqDocument ?? ((ReqChapter)parent).Document;
                chapter.Description = description;
                item = chapter;
                break;
            default:
                throw new PortableArchiveException("InvalidReference");
        }
        if (item is not TestCaseVariant)
            ((ITitle)item).Title = node.Title;
        ((IOrderPosition)item).OrderPosition = node.Order;
        return item;
    }

    /// <summary>
    /// Every link must start at a created test case, and its kind must fit the target type.
    /// Coverage needs a requirement chapter and depends-on needs another test case. Anything else
    /// is rejected.
    /// </summary>
    private static void ImportArchiveLinks(Project project, PortableLink[] links, Dictionary<string, DBObjectBase> objects, CancellationToken cancellationToken)
    {
        foreach (var link in links)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (objects.GetValueOrDefault(link.From) is not TestCase testCase)
                throw new PortableArchiveException("InvalidReference");
            switch (link.Kind)
            {
                case "coverage" when objects.GetValueOrDefault(link.To) is ReqChapter chapter:
                    // A fresh chain ID added to both the case and the chapter is what connects
                    // them.
                    var chainID = Guid.NewGuid().ToString("D");
                    ChainingManager.AddChainUniqueID(testCase, chainID);
                    ChainingManager.AddChainUniqueID(chapter, chainID);
                    break;
                case "depends-on" when objects.GetValueOrDefault(link.To) is TestCase dependency:
                    try
                    {
                        var dependencyItem = project.TestCaseManager.CreateNewTestCaseDependency(testCase, dependency);
                        // OrderPosition 0 matches the only dependency shape that
                        // ExportCapture.ReadLinks emits.
                        dependencyItem.OrderPosition = 0;
                        dependencyItem.Store();
                    }
                    catch (TestPrerequisiteException exception)
                    {
                        // A dependency the test case manager refuses is reported as an invalid
                        // package.
                        throw new PortableArchiveException("InvalidPackage", exception);
                    }
                    break;
                default:
                    throw new PortableArchiveException("InvalidReference");
            }
        }
    }

    /// <summary>
    /// Turns plain text into HTML by escaping markup and turning each line ending into a break tag.
    /// For example, "a&lt;b" then a newline then "c" becomes "a&amp;lt;b&lt;br /&gt;c", and null
    /// becomes an empty string.
    /// </summary>
    private static string ArchiveTextHtml(string? text) => WebUtility.HtmlEncode(text ?? "").ReplaceLineEndings("<br />");

    /// <summary>
    /// Builds a container, a plan, an environment and a finished run, all named from the archive.
    /// For executions it adds one planned unit, then per execution a planned case, a variant
    /// snapshot and, when there is anything to record, a result item. Returns the new run's
    /// database ID.
    /// </summary>
    private static int ImportArchiveRun(
        Project project, PortableArchiveData archive, Dictionary<string, DBObjectBase> objects,
        Dictionary<string, int> targetIds, Dictionary<string, IAttachmentAware> attachmentOwners,
        IReadOnlyDictionary<TestResultMode, int> resultDefinitions, CancellationToken cancellationToken)
    {
        var run = archive.Run;
        var container = project.TestContainerManager.CreateNewTestContainer();
        container.Title = run.PlanTitle;
        container.IsActive = true;
        container.Store();
        ((IHierarchy)container).RecalculateParentHierarchyIDs();
        var plan = project.TestPlanManager.CreateNewTestPlan();
        plan.Title = run.PlanTitle;
        plan.TestContainer = container;
        plan.Store();
        ((IHierarchy)plan).RecalculateParentHierarchyIDs();
        var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
        environment.TestPlan = plan;
        environment.Name = run.Environment;
        environment.Store();
        var manager = project.TestRunManager;
        var actualRun = manager.CreateNewTestRun();
        actualRun.Title = run.Title;
        actualRun.TestPlan = plan;
        actualRun.TestEnvironment = environment;
        actualRun.DateStarted = run.Started;
        actualRun.DateFinished = run.Finished;
        actualRun.State = TestRunState.Finished;
        actualRun.Store();
        ((IHierarchy)actualRun).RecalculateParentHierarchyIDs();
        // The run is registered under its archive ID in both maps, so files owned by the run can
        // attach to it.
        targetIds.Add(run.Id, actualRun.ID);
        attachmentOwners.Add(run.Id, actualRun);
        // Without executions no planned unit is created.
        if (run.Executions.Length == 0)
            return actualRun.ID;
        var unit = manager.CreateNewPlannedTestUnit();
        unit.TestRun = actualRun;
        unit.TestPlan = plan;
        unit.TestUnitTitle = run.Title;
        unit.Store();
        ((IHierarchy)unit).RecalculateParentHierarchyIDs();
        // Execution IDs that own files. Such an execution gets a result item even when it has no
        // outcome, dates or notes, because the result item is what holds its files.
        var resultOwnerIds = archive.Files.Select(file => file.OwnerId).ToHashSet(StringComparer.Ordinal);
        int order = 0;
        foreach (var execution in run.Executions)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A null VariantId means the execution had no library origin, and the planned case
            // then has no TestCase. A non-null ID must resolve to a created variant.
            var testCaseVariant = execution.VariantId == null ? null
                : objects.GetValueOrDefault(execution.VariantId) as TestCaseVariant ?? throw new PortableArchiveException("InvalidReference");
            var plannedCase = manager.CreateNewPlannedTestCase();
            plannedCase.TestCase = testCaseVariant?.TestCase;
            plannedCase.TestPlan = plan;
            plannedCase.TestRun = actualRun;
            plannedCase.PlannedTestUnit = unit;
            // Planned cases are numbered 1, 2, 3 in archive order, while the snapshot keeps the
            // execution's own Order.
            plannedCase.OrderPosition = ++order;
            plannedCase.Title = execution.Title;
            plannedCase.Description = ArchiveTextHtml(execution.Description);
            plannedCase.Store();
            ((IHierarchy)plannedCase).RecalculateParentHierarchyIDs();
            var snapshot = manager.CreateNewPlannedTestCaseVariant();
            snapshot.PlannedTestCase = plannedCase;
            snapshot.TestCaseVariant = testCaseVariant;
            snapshot.IsPrimary = true;
            ((IOrderPosition)snapshot).OrderPosition = execution.Order;
            // The snapshot holds its own copy of the texts from the archive rather than reading
            // them from the library variant.
            snapshot.DataTextMaterialized = true;
            snapshot.TestCasePrerequisitesDescription = ArchiveTextHtml(execution.Prerequisites);
            snapshot.TestCaseTestStepsDescription = ArchiveTextHtml(execution.Steps);
            snapshot.TestCaseExpectedResultsDescription = ArchiveTextHtml(execution.Expected);
            snapshot.Store();
            ((IHierarchy)snapshot).RecalculateParentHierarchyIDs();
            targetIds.Add(execution.Id, snapshot.ID);
            // Executions with nothing to record get no result item, and their IDs are then not
            // file owners.
            if (execution.Outcome == null && execution.Started == null && execution.Finished == null &&
                string.IsNullOrEmpty(execution.Notes) && !resultOwnerIds.Contains(execution.Id))
                continue;
            var result = manager.CreateNewPlannedTestCaseResultItem(null);
            result.PlannedTestCaseVariant = snapshot;
            // Missing dates are stored first as DateTime.MinValue, the sentinel that
            // ExportCapture.ResultDate turns back into null.
            result.DateStarted = execution.Started ?? DateTime.MinValue;
            result.DateFinished = execution.Finished ?? DateTime.MinValue;
            if (execution.Outcome != null)
                result.TestResultID = resultDefinitions.GetValueOrDefault(Enum.Parse<TestResultMode>(execution.Outcome));
            result.Description = ArchiveTextHtml(execution.Notes);
            result.Store();
            // After Store, a missing start date is replaced by NULL in the row through a
            // parameterized update, since the property held MinValue.
            if (execution.Started == null)
                project.DataQuerier.ExecuteNonQuery(
                    "UPDATE [RunnableTestCaseResultItems] SET [DateStarted]=NULL WHERE [ID]=@ID",
                    project.DataQuerier.CreateParameterCollection(new DbParameter[]
                    {
                        ((IAdoNetParameterCreator)project.DataQuerier).CreateParameter("@ID", result.ID)
                    }));
            // The result item owns files whose OwnerId is this execution's ID.
            attachmentOwners.Add(execution.Id, result);
        }
        return actualRun.ID;
    }

    /// <summary>
    /// Holds the state of one capture. The case, variant and chapter maps filled while reading the
    /// library and requirements are looked up later by ReadLinks and ReadExecution. fileBytes keeps
    /// the running total that the archive size limit is checked against.
    /// </summary>
    private sealed class ExportCapture(Project project, CancellationToken cancellationToken)
    {
        private readonly Dictionary<int, TestCase> cases = [];
        private readonly Dictionary<int, string> variantIds = [];
        private readonly Dictionary<int, string> chapterIds = [];
        private long fileBytes;

        internal List<PortableNode> Nodes { get; } = [];
        internal List<PortableFile> Files { get; } = [];
        /// <summary>
        /// Starts with the categories the format never carries. Further codes are added as content
        /// is skipped, and the set keeps each code once.
        /// </summary>
        internal HashSet<string> Omissions { get; } = new(StringComparer.Ordinal)
        {
            "UserAccountsAndPermissions", "ProjectSettings", "OtherRunsAndPlans",
            "ReleaseAndReviewHistory", "VersionHistory", "IssueLinksAndComments",
            "CustomFieldsAndTags", "TestDataAndReusableSteps", "VariantDimensions", "QuickTestDetails",
            "RichTextFormattingAndInlineImages", "DependencyRules", "DetailedRunResults",
            "OtherProjectFeatures"
        };

        /// <summary>
        /// Returns "kind:guid" using the item's UniqueID. Because the result depends only on the
        /// project, kind and item, repeated calls for the same item give the same string, which
        /// lets links and parents refer to nodes by recomputing it.
        /// </summary>
        private string Id(string kind, DBObjectBase item)
        {
            var id = item.UniqueID;
            if (id == Guid.Empty)
            {
                // Derive a stable identity from the project, the kind and the database ID.
                id = new(SHA256.HashData(Encoding.UTF8.GetBytes(
                    FormattableString.Invariant($"{project.UniqueID:D}:{kind}:{item.ID}"))).AsSpan(0, 16).ToArray());
            }
            return $"{kind}:{id:D}";
        }

        internal void ReadLibrary()
        {
            // All unit IDs are computed before any node is added, so a unit's parent resolves
            // whatever the ID order.
            var units = project.TestUnitManager.GetAllTestUnits().OrderBy(unit => unit.ID).ToArray();
            var unitIds = units.ToDictionary(unit => unit.ID, unit => Id("unit", unit));
            foreach (var unit in units)
                AddNode(unit, "unit", OptionalParent(unitIds, unit.ParentID));
            foreach (var testCase in project.TestCaseManager.GetAllTestCasesDeepFlat(false).OrderBy(item => item.ID))
            {
                cases.Add(testCase.ID, testCase);
                var caseId = AddNode(testCase, "case", RequiredParent(unitIds, testCase.TestUnitID));
                foreach (var variant in testCase.Variants.OrderBy(variant => variant.ID))
                {
                    // Variant nodes carry the effective prerequisite, step and expected texts as
                    // plain text. AddNode reads no files for variants.
                    var variantId = AddNode(variant, "variant", caseId, variant.IsPrimary,
                        Plain(variant.GetEffectivePrerequisitesDescription(default)),
                        Plain(variant.GetEffectiveTestStepsDescription(default)),
                        Plain(variant.GetEffectiveExpectedResultsDescription(default)));
                    variantIds.Add(variant.ID, variantId);
                }
            }
        }

        /// <summary>
        /// Computes all folder, document and chapter IDs first so parents resolve regardless of
        /// order. The chapter IDs stay in a field for ReadLinks.
        /// </summary>
        internal void ReadRequirements()
        {
            var manager = project.RequirementsManager;
            var folders = manager.GetAllReqFolders().OrderBy(folder => folder.ID).ToArray();
            var documents = manager.GetAllReqDocuments().OrderBy(document => document.ID).ToArray();
            var chapters = manager.GetAllReqChaptersDeepFlat().OrderBy(chapter => chapter.ID).ToArray();
            var folderIds = folders.ToDictionary(folder => folder.ID, folder => Id("req-folder", folder));
            var documentIds = documents.ToDictionary(document => document.ID, document => Id("req-document", document));
            foreach (var chapter in chapters)
                chapterIds.Add(chapter.ID, Id("req-chapter", chapter));
            foreach (var folder in folders)
                AddNode(folder, "req-folder", OptionalParent(folderIds, ((IHierarchy)folder).ParentHierarchyItemID));
            foreach (var document in documents)
                AddNode(document, "req-document", OptionalParent(folderIds, ((IHierarchy)document).ParentHierarchyItemID));
            foreach (var chapter in chapters)
            {
                var parent = chapter.ParentChapter;
                // A top-level chapter hangs under its document, and a nested one under its parent
                // chapter. Either parent must have been captured.
                AddNode(chapter, "req-chapter", parent == null ? RequiredParent(documentIds, chapter.DocumentID) : RequiredParent(chapterIds, parent.ID));
            }
        }

        /// <summary>
        /// Collects coverage and must-pass dependency links between captured items, then sorts them
        /// ordinally by kind, from and to. The output therefore keeps the same order between
        /// captures.
        /// </summary>
        internal PortableLink[] ReadLinks()
        {
            var links = new HashSet<PortableLink>();
            foreach (var testCase in cases.Values)
            {
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var chapter in ChainingManager.GetChainedItems(testCase, "ReqChapters", true, true).OfType<ReqChapter>())
                {
                    // Coverage to a chapter that was not captured is dropped and recorded.
                    if (chapterIds.TryGetValue(chapter.ID, out var to))
                        links.Add(new("coverage", Id("case", testCase), to));
                    else
                        Omissions.Add("MissingCoverageTarget");
                }
            }
            foreach (var testCase in cases.Values)
            {
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var dependency in project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(testCase))
                {
                    // Only MustPass dependencies at OrderPosition 0 that point to a captured case
                    // are exported, which is the only shape the import recreates. Every other
                    // dependency is recorded as unsupported.
                    if (dependency.Rule == TestCaseDependencyRule.MustPass && dependency.OrderPosition == 0 &&
                        cases.TryGetValue(dependency.DependsOnTestCaseID, out var dependsOn))
                        links.Add(new("depends-on", Id("case", testCase), Id("case", dependsOn)));
                    else
                        Omissions.Add("UnsupportedDependencies");
                }
            }
            return [.. links.OrderBy(link => link.Kind, StringComparer.Ordinal).ThenBy(link => link.From, StringComparer.Ordinal).ThenBy(link => link.To, StringComparer.Ordinal)];
        }
        /// <summary>
        /// Appends a node and returns its ID. A null title becomes "", and the description is plain
        /// text only when the item provides one. Attachments are read for every attachment-aware
        /// kind except variants.
        /// </summary>
        private string AddNode(DBObjectBase item, string kind, string? parent, bool primary = false, string? prerequisites = null, string? steps = null, string? expected = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var id = Id(kind, item);
            Nodes.Add(new(id, kind, parent, ((ITitle)item).Title ?? "", ((IOrderPosition)item).OrderPosition,
                (item as IDescriptionAware)?.GetDescription(default) is { } currentDescription ? Plain(currentDescription) : null,
                prerequisites, steps, expected, primary));
            if (kind != "variant" && item is IAttachmentAware owner)
                ReadFiles(owner, id);
            return id;
        }

        /// <summary>
        /// Executions are every planned variant of every planned case in the run. A start or finish
        /// date equal to MinValue is recorded as MissingRunDates, and a run without an environment
        /// is named with the standard environment name.
        /// </summary>
        internal PortableRun ReadRun(TestRun run)
        {
            var executions = TestRunManager.GetAllPlannedTestCasesDeepFlat(run)
                .SelectMany(plannedCase => project.TestRunManager.GetPlannedTestCaseVariants(plannedCase))
                .Select(ReadExecution).ToArray();
            var runId = Id("run", run);
            ReadFiles(run, runId);
            if (run.DateStarted == DateTime.MinValue || run.DateFinished == DateTime.MinValue)
                Omissions.Add("MissingRunDates");
            return new(runId, run.TitleIntelligent, run.TestPlan.TitleIntelligent,
                run.TestEnvironment?.Name ?? TestEnvironment.StandardName, run.DateStarted, run.DateFinished, executions);
        }

        /// <summary>
        /// Maps one planned variant to an execution and reads its result item's files under the
        /// execution ID. Only Passed, Failed and Blocked outcomes are exported by name, and any
        /// other mode becomes null.
        /// </summary>
        private PortableExecution ReadExecution(PlannedTestCaseVariant variant)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var id = Id("execution", variant);
            var plannedCase = variant.PlannedTestCase ?? throw new PortableArchiveException("InvalidSelection");
            var result = variant.ResultItem;
            var outcome = result?.TestResult?.Mode;
            if (result != null)
                ReadFiles(result, id);
            // When the origin variant was not captured, originId stays null, which the import
            // treats as having no library case.
            if (!variantIds.TryGetValue(variant.TestCaseVariantID, out var originId))
                Omissions.Add("MissingLibraryOrigin");
            return new(id, originId, plannedCase.TestCaseTitle ?? "", variant.Title ?? "",
                ((IOrderPosition)variant).OrderPosition, Plain(variant.GetEffectiveTestCaseDescription(default)),
                Plain(variant.GetEffectiveTestCasePrerequisitesDescription(default)),
                Plain(variant.GetEffectiveTestCaseTestStepsDescription(default)),
                Plain(variant.GetEffectiveTestCaseExpectedResultsDescription(default)),
                outcome is TestResultMode.Passed or TestResultMode.Failed or TestResultMode.Blocked ? outcome.DeclaredName() : null,
                Notes(result), ResultDate(result?.DateStarted), ResultDate(result?.DateFinished));
        }

        /// <summary>
        /// Joins the result's description, notes and obtained-results texts with newlines, skipping
        /// empty ones and exact repeats. For example, "ok", "ok" and empty give "ok". A missing
        /// result gives null.
        /// </summary>
        private static string? Notes(PlannedTestCaseResultItem? result)
        {
            if (result == null)
                return null;

            return string.Join(Environment.NewLine,
                new[] { Plain(result.GetDescription(default)), Plain(result.ResultNotesDescription), Plain(result.ResultsObtainedDescription) }
                .Where(text => !string.IsNullOrEmpty(text)).Distinct(StringComparer.Ordinal));
        }

        // DateTime.MinValue is the application's absent timestamp sentinel.
        private static DateTime? ResultDate(DateTime? value) => value > DateTime.MinValue ? value : null;
        /// <summary>
        /// ID 0 means no parent.
        /// </summary>
        private static string? OptionalParent(Dictionary<int, string> ids, int id) => id == 0 ? null : RequiredParent(ids, id);
        /// <summary>
        /// A parent that is missing from the captured set stops the capture rather than orphaning
        /// the node.
        /// </summary>
        private static string RequiredParent(Dictionary<int, string> ids, int id) => ids.TryGetValue(id, out var value) ? value : throw new PortableArchiveException("InvalidSourceHierarchy");
        /// <summary>
        /// The reverse of ArchiveTextHtml: tags are stripped, entities decoded and non-breaking
        /// spaces turned into spaces. Null or empty input gives null.
        /// </summary>
        private static string? Plain(string? html) => string.IsNullOrEmpty(html) ? null : WebUtility.HtmlDecode(SybeNixHtmlHelper.StripHtmlTags(html)).Replace('\u00A0', ' ');
        /// <summary>
        /// Reads an owner's attachments in ID order. Linked files, unusable names and empty content
        /// are skipped with an omission code. The 251st file, or a running total above 20,971,520
        /// bytes, throws before that file is added.
        /// </summary>
        private void ReadFiles(IAttachmentAware owner, string ownerId)
        {
            foreach (var attachment in owner.Attachments.OrderBy(item => item.ID))
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (attachment.IsDynamicallyLinked) { Omissions.Add("ExternalAttachments"); continue; }
                // Falls back to the stored file name when the readable name is blank.
                var name = string.IsNullOrWhiteSpace(attachment.UserReadableName) ? attachment.FileName : attachment.UserReadableName;
                if (!PortableArchivePackage.ValidFileName(name)) { Omissions.Add("UnsafeAttachmentName"); continue; }
                var content = ReadLocalAttachment(attachment);
                if (content == null) { Omissions.Add("MissingAttachmentContent"); continue; }
                fileBytes += content.Length;
                if (Files.Count >= 250 || fileBytes > 20 * 1024 * 1024)
                    throw new PortableArchiveException("ArchiveLimitExceeded");
                Files.Add(new(Id("file", attachment), ownerId, name, content));
            }
        }

        /// <summary>
        /// Returns the attachment's bytes, or null when it must be skipped. Stored content is used
        /// when there is no file path, or when the file or its folder has gone missing.
        /// </summary>
        private byte[]? ReadLocalAttachment(Attachment attachment)
        {
            var file = attachment.FilePath;
            if (file == null)
                return ValidateFileSize(attachment.Content);

            var root = Path.TrimEndingDirectorySeparator(project.AttachmentsBaseFolderPath.FullName);
            var relative = Path.GetRelativePath(root, file.FullName);
            // A file outside the root gives a relative path of "..", one starting with "../", or a
            // rooted path when no relative path exists, and each of these is skipped.
            if (Path.IsPathRooted(relative) || relative == ".." ||
                relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                Omissions.Add("UnsafeAttachmentPath");
                return null;
            }
            try
            {
                // Walks from the file up to the attachments root and refuses any link or reparse
                // point on the way. Reaching the top of the file system without meeting the root
                // throws InvalidAttachment.
                var current = (FileSystemInfo?)file;
                while (current != null)
                {
                    // GetAttributes throws the not-found exceptions for a missing entry, and those
                    // fall back to stored content below.
                    if ((File.GetAttributes(current.FullName) & FileAttributes.ReparsePoint) != 0)
                    {
                        Omissions.Add("UnsafeAttachmentPath");
                        return null;
                    }
                    if (current.FullName.Equals(root, StringComparison.OrdinalIgnoreCase))
                        break;
                    current = current switch
                    {
                        FileInfo info => info.Directory,
                        DirectoryInfo folder => folder.Parent,
                        _ => null
                    } ?? throw new PortableArchiveException("InvalidAttachment");
                }
                using var source = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Each file may hold at most 8 MiB.
                if (source.Length > 8 * 1024 * 1024)
                    throw new PortableArchiveException("ArchiveLimitExceeded");
                // The buffer is sized from the length at open. A file that shrinks makes
                // ReadExactly throw an IOException, and one that grew leaves a byte for the
                // ReadByte check.
                var buffer = new byte[(int)source.Length];
                source.ReadExactly(buffer);
                if (source.ReadByte() != -1)
                    throw new PortableArchiveException("AttachmentChanged");
                return buffer;
            }
            catch (FileNotFoundException)
            {
                return ValidateFileSize(attachment.Content);
            }
            catch (DirectoryNotFoundException)
            {
                return ValidateFileSize(attachment.Content);
            }
            catch (IOException exception)
            {
                throw new PortableArchiveException("AttachmentReadFailed", exception);
            }
        }

        /// <summary>
        /// Content over 8 MiB throws. Null or empty content yields null, which the caller records
        /// as MissingAttachmentContent.
        /// </summary>
        private static byte[]? ValidateFileSize(byte[]? content)
        {
            if (content != null && content.Length > 8 * 1024 * 1024)
                throw new PortableArchiveException("ArchiveLimitExceeded");
            return content is { Length: > 0 } ? content : null;
        }
    }
}
