// Members under the names and parameters that callers use (the WebForms front end, SybeNix.WebMain, and callers whose arguments
// carry other names), each handing on to the member that does the same work. Like EnumAliasNames.cs they are in the
// global namespace, so every caller finds them.
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

public static class DBObjectBaseOlderNames
{
    extension(DBObjectBase)
    {
        /// <summary>The length of the text excerpts the lists show.</summary>
        public static int DefaultExcerptLength => 250;
    }
}

public static class HierarchyOlderNames
{
    extension(IHierarchy item)
    {
        public int ParentHierarchyItemID => item.ParentHierarchyItemID;
    }
}

public static class AttributeAwareOlderNames
{
    extension(IAttributeAware item)
    {
        public SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute GetAttribute(string attributeName, bool resolveInherited) => item.GetAttribute(attributeName, inheritedToo: resolveInherited);

        public AttributeStyle EffectiveDefaulAttributeStyleForThisElement => item.EffectiveDefaultAttributeStyleForThisElement;
    }
}

public static class TestRunManagerOlderNames
{
    extension(TestRunManager manager)
    {
        public TestResultCollection GetAllTestResults() => manager.Project.TestResultManager.GetAllTestResults();

        public TestResult GetTestResultByName(string name) => manager.Project.TestResultManager.GetTestResultByName(name);

        /// <summary>A result item of the host's current user.</summary>
        public PlannedTestCaseResultItem CreateNewPlannedTestCaseResultItem() => manager.CreateNewPlannedTestCaseResultItem(manager.Project.Context.Host.CurrentUser);
    }
}

public static class TestCaseOlderNames
{
    extension(TestCase testCase)
    {
        /// <summary>The IDs of the test cases this one depends upon, in their order.</summary>
        public int[] DependsUponTestCaseIDs => testCase.Project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(testCase).Select(d => d.DependsOnTestCaseID).ToArray();

        public string ReviewItemTableName => ((IReviewable)testCase).ReviewItemTableName;
    }
}

public static class PlannedTestCaseVariantOlderNames
{
    extension(PlannedTestCaseVariant variant)
    {
        public string GetTitleWithOptions(string separator) => variant.GetTitleWithOptions(separator, false);
    }
}

public static class BugTrackerModuleBaseOlderNames
{
    extension(BugTrackerModuleBase module)
    {
        public void DoAddBugTrackerItem(IBugTrackerAware bugTrackerAware, string summary, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings)
            => module.DoAddBugTrackerItem(bugTrackerAware, summary, description, attachments, advancedSettings, bugTrackerAware?.Project.Context.Host.LinkToDBObjectGenerator);
    }
}

public static class ObjectPermissionManagerOlderNames
{
    extension(ObjectPermissionManager manager)
    {
        /// <summary>Whether the user may see the object.</summary>
        public bool HasUserPermissionOnObject(User user, IPermittableObject obj) => manager.HasUserPermissionOnObject(user, obj, AllowedObjectPermissions.Read);
    }
}

public static class UserControllerOlderNames
{
    extension(UserController)
    {
        /// <summary>Whether the user may sign in to the user's project with the password.</summary>
        public static bool CanUserLogin(User user, string password, out string errorText)
            => UserController.CanUserLogin(user.Project, ref user, user.SamName, password, false, out errorText);
    }
}

public static class TestPlanControllerOlderNames
{
    extension(TestPlanController controller)
    {
        public bool MustShowVariantsSelectionForStartingNewTestRun(TestPlan testPlan) => new TestRunController(controller.Project).MustShowVariantsSelectionForCreatingNewTestRun(testPlan);

        /// <summary>
        /// Whether a new run asks for its environment: not when the user hides the environment level while the
        /// project has at most one.
        /// </summary>
        public bool MustShowEnvironmentSelectionForStartingNewTestRun(User user)
            => !(user?.ProjectSettings.TreeHideEnvironmentIfOnlyOne == true && controller.Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Count <= 1);
    }
}

public static class TestRunControllerOlderNames
{
    extension(TestRunController)
    {
        /// <summary>Fills the run from its plan for the host's current user.</summary>
        public static void FillTestRunFromTemplate(TestRun testRun, PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues)
            => TestRunController.FillTestRunFromTemplate(testRun, matchingPlannedTestCaseVariantValues, testRun.Project.Context.Host.CurrentUser);
    }
}

public static class ProjectSettingsOlderNames
{
    extension(ProjectSettings settings)
    {
        public string GetNewTestRunDefaultName(TestPlan testPlan) => settings.GetNewTestRunDefaultName(testPlan, settings.CurrentUser);
    }
}

public static class AttachmentManagerOlderNames
{
    extension(AttachmentManager manager)
    {
        public Attachment ImportFile(byte[] fileContent, string fileName, IAttachmentAware obj) => manager.ImportFile(fileContent, fileName, obj, manager.Project.Context.Host.CurrentUser);
    }
}

public static class StringOlderNames
{
    extension(string html)
    {
        public string GetHtmlExcerpt() => SybeNixHtmlHelper.GetHtmlExcerpt(html, 250, HtmlExcerptOptions.ReplaceLineBreaks);
    }
}

public static class TestResultsGridFillInformationOlderNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.TestResultsGridFillInformation grid)
    {
        /// <summary>
        /// The dashboard's rows: also the variants not tested yet (for the dashboard), for the host's current user,
        /// kept to the results a saved dashboard filter lets pass.
        /// </summary>
        public void AddCumulatedRows(System.Action<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.RowInformation> addCumulatedRowInfoDoubleClickHandler,
            PlannedTestCaseVariantCollection plannedTestCaseVariants, SybeNix.Runtime.Code.BusinessLogic.Path.IVisualPathProvider relativeTo,
            bool forDashboard, out System.TimeSpan duration, SybeNix.Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter)
        {
            var results = filter != null && filter.ParameterCollection.TryGetValue("TestResult", out var list) && list.Count > 0 && !list.Contains("all-items-selected")
                ? new HashSet<string>(list)
                : null;
            var project = plannedTestCaseVariants?.FirstOrDefault()?.Project;
            grid.AddCumulatedRows(addCumulatedRowInfoDoubleClickHandler, plannedTestCaseVariants, relativeTo, forDashboard, out duration,
                project?.Context.Host.CurrentUser,
                wantAdd: results == null ? null : item => results.Contains(item.TestResultID.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The report precalculation's rows, the variants not tested yet included. With isTimeNativeDisplaytimeFormat the
        /// times stay native (Date a DateTime, Duration a TimeSpan); without it an empty grid takes them as display text.
        /// </summary>
        public void AddCumulatedRows(System.Action<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.RowInformation> addCumulatedRowInfoDoubleClickHandler,
            PlannedTestCaseVariantCollection plannedTestCaseVariants, SybeNix.Runtime.Code.BusinessLogic.Path.IVisualPathProvider relativeTo,
            bool isTimeNativeDisplaytimeFormat, out System.TimeSpan totalDuration, User user, bool generateEmptyResults)
        {
            if (!isTimeNativeDisplaytimeFormat && grid.CumulatedTable.Rows.Count == 0)
                foreach (var name in new[] { "Date", "Duration" })
                    if (grid.CumulatedTable.Columns[name] is { } column)
                        column.DataType = typeof(string);
            grid.AddCumulatedRows(addCumulatedRowInfoDoubleClickHandler, plannedTestCaseVariants, relativeTo, true, out totalDuration, user, generateEmptyResults);
        }
    }
}

public static class TestCaseManagerOlderNames
{
    extension(TestCaseManager manager)
    {
        /// <summary>
        /// Every stored test case; with onlyConsideringActiveTestCases and a test case given, only those that may take part
        /// in its dependencies without closing a cycle (CanUseAsDependency): not itself nor its parents.
        /// </summary>
        public TestCaseCollection GetAllTestCasesDeepFlat(bool onlyConsideringActiveTestCases, int? testCaseIDToFindParentsFor) =>
            manager.GetAllTestCasesDeepFlat(onlyConsideringActiveTestCases, testCaseIDToFindParentsFor);
    }
}

public static class AttachmentManagerFileNames
{
    extension(AttachmentManager manager)
    {
        /// <summary>
        /// Imports a file as an attachment; without copyFile the file is moved in (the source is removed once the
        /// attachment holds it), as for a staged file that is thrown away anyway.
        /// </summary>
        public Attachment ImportFile(System.IO.FileInfo sourceFilePath, bool copyFile, IAttachmentAware attachmentAware, User user)
        {
            Attachment attachment = manager.ImportFile(sourceFilePath, false, attachmentAware, user);
            if (!copyFile)
                sourceFilePath.Delete();
            return attachment;
        }
    }
}

public static class TestCaseVersionServiceOlderNames
{
    extension(TestCaseVersionService)
    {
        /// <summary>A change recorded as the given revision (the operation that makes it), noting its source.</summary>
        public static TestCaseVersionChangeScope BeginChange(TestCase item, User user, string? revision, string? source) =>
            TestCaseVersionService.BeginChange(item, user, operationID: revision, note: source);

        /// <summary>
        /// A revision of the test case itself: it holds no child test cases (its unit does), so suppressing them leaves
        /// nothing out; with traceCoverage the change is written as a revision of its own even where the content stays
        /// the same, so a change of the requirements it covers shows in its history.
        /// </summary>
        internal static TestCaseRevision? CaptureCore(TestCase item, int userID, string operationID, string? note, bool suppressChildTestCases, string? restoredFrom, bool traceCoverage) =>
            TestCaseVersionService.CaptureCore(item, userID, operationID, note, false, restoredFrom, recordOperation: traceCoverage);
    }
}

public static class DBObjectBaseStoreModes
{
    extension(DBObjectBase item)
    {
        /// <summary>Stores the object if it has no ID yet: through the thread pool in the given mode, with none at once.</summary>
        public void StoreIfEmpty(VelbeLio.AsynchronousMode? asynchronousMode)
        {
            if (asynchronousMode == null)
                item.StoreIfEmpty();
            else
                SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance.QueueWorkItem($"Storing {item.GetType().Name} if empty.", asynchronousMode.Value, _ => item.StoreIfEmpty());
        }
    }
}

public static class ProjectOlderNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        public DBObjectBase LoadDynamicDBObject(int id, string tableName, bool throwException) => project.LoadDynamicDBObject(id, tableName, throwOnNotFound: throwException);
    }
}

internal static class ProjectTrashAccessOlderNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Projects.Trash.ProjectTrashAccess access)
    {
        /// <summary>The entry's summary, with whether it may be restored when asked.</summary>
        internal SybeNix.Runtime.Code.BusinessLogic.Projects.Trash.ProjectTrashEntrySummary? VisibleSummary(SybeNix.Runtime.Code.BusinessLogic.Projects.Trash.ProjectTrashMetadata entry, bool restore) =>
            access.VisibleSummary(entry, includeRestoreAvailability: restore);
    }
}

public static class RetestAnalysisServiceOlderNames
{
    extension(RetestAnalysisService)
    {
        /// <summary>The analysis for a target environment, for the user who asks for it.</summary>
        public static RetestAnalysis Analyze(TestPlan plan, TestRun? referenceRun, int environmentID, User analyzer) =>
            RetestAnalysisService.Analyze(plan, referenceRun, targetEnvironmentID: environmentID, user: analyzer);

        /// <summary>The analysis for the user who accesses it; without includeUnchangedReady, the candidates with no reason to retest are left out.</summary>
        public static RetestAnalysis Analyze(TestPlan plan, TestRun? referenceRun, int[]? targetTemplateVariantIDs, int? targetEnvironmentID,
            System.Threading.CancellationToken ct, User? accessUser, bool includeUnchangedReady) =>
            RetestAnalysisService.Analyze(plan, referenceRun, targetTemplateVariantIDs, targetEnvironmentID, ct, accessUser,
                includeUnchangedReady: includeUnchangedReady);
    }
}

public static class RetestAnalysisServiceViewerNames
{
    extension(RetestAnalysisService)
    {
        public static RetestAnalysis Analyze(TestPlan plan, TestRun? referenceRun, int environmentID, User viewer) =>
            RetestAnalysisService.Analyze(plan, referenceRun, targetEnvironmentID: environmentID, user: viewer);
    }
}

public static class RetestAnalysisServiceAccessingUserNames
{
    extension(RetestAnalysisService)
    {
        public static RetestAnalysis Analyze(TestPlan plan, TestRun? referenceRun, int targetEnvironmentId, User accessingUser) =>
            RetestAnalysisService.Analyze(plan, referenceRun, targetEnvironmentID: targetEnvironmentId, user: accessingUser);
    }
}

public static class ReleaseAcceptanceStoreOlderNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceStore store)
    {
        /// <summary>The page of snapshot headers after the cursor (the snapshot the last page ended with).</summary>
        public SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewSnapshotPage GetSnapshotHeaders(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, System.Guid? cursor) =>
            store.GetSnapshotHeaders(project, user, beforeId: cursor);

        /// <summary>The newest snapshot headers of one release context.</summary>
        public SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewSnapshotPage GetSnapshotHeaders(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, System.Guid? contextId, int pageSize) =>
            store.GetSnapshotHeaders(project, user, targetContextId: contextId, pageSize: pageSize);
    }
}

public static class RequirementCloneControllerOlderNames
{
    extension(SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqFolderCloneController)
    {
        /// <summary>A deep clone of the folder into the target folder; itemsToLoadDeeper: how far the copied attributes are materialized.</summary>
        public static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder DeepClone(SybeNix.Runtime.Code.ThreadPooling.IAsynchronousCancel cancel,
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder original, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder target, AttributeMaterialization itemsToLoadDeeper) =>
            SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqFolderCloneController.DeepClone(cancel, original, project, target, itemsToLoadDeeper);
    }

    extension(SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqDocumentCloneController)
    {
        public static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument DeepClone(SybeNix.Runtime.Code.ThreadPooling.IAsynchronousCancel cancel,
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument original, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder target, AttributeMaterialization itemsToLoadDeeper) =>
            SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqDocumentCloneController.DeepClone(cancel, original, project, target, itemsToLoadDeeper);
    }

    extension(SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqChapterCloneController)
    {
        /// <summary>A deep clone of the chapter; parameters: the document and the chapter it goes under.</summary>
        public static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter DeepClone(SybeNix.Runtime.Code.ThreadPooling.IAsynchronousCancel cancel,
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter original, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.RuntimeBase.Code.Collections.MyTuple<SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument, SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter> parameters,
            AttributeMaterialization itemsToLoadDeeper) =>
            SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers.ReqChapterCloneController.DeepClone(cancel, original, project, parameters, itemsToLoadDeeper);
    }
}

public static class ReviewRevisionGuardOlderNames
{
    extension(ReviewRevisionGuard)
    {
        public static void Execute(IReviewable target, string expectedFingerprint, System.Action action) =>
            ReviewRevisionGuard.Execute(target, expectedFingerprint, action);
    }
}

public static class ProjectBackupSettingsOlderNames
{
    extension(SybeNix.Runtime.Code.BackupAndRestore.Backup.ProjectBackupSettings settings)
    {
        public System.IO.DirectoryInfo GetDestinationFolderPath(bool createIfNotExist) => settings.GetDestinationFolderPath(checkCreate: createIfNotExist);
    }
}

public static class SybeNixStringHelperOlderNames
{
    extension(SybeNixStringHelper)
    {
        public static string MakeValidFileName(string value) => SybeNixStringHelper.MakeValidFileName(value);
    }
}
