/*
 * Maps a target kind string and a numeric ID to an attachment-capable project object, and checks
 * that the user may see and edit that object. Resolve normalizes the kind and passes it to one
 * private resolver per kind. Each resolver loads the object from a project manager and returns
 * NotFound when it is missing or of another type, and Forbidden when a visibility or edit check
 * fails. TryPrepareImportTarget runs after Resolve, using Resolve's normalized kind and target;
 * for test results it finds or creates the result item that attachments go onto.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class LocalBridgeLinkedAttachmentTargetResolver
{
    /// <summary>
    /// Resolve trims and lowercases its input before matching these values, so they must stay
    /// lowercase; a constant with an uppercase letter could never match.
    /// </summary>
    public const string ProjectKind = "project";
    public const string TestCaseKind = "test-case";
    public const string RequirementFolderKind = "req-folder";
    public const string RequirementDocumentKind = "req-document";
    public const string RequirementChapterKind = "req-chapter";
    public const string TestContainerKind = "test-container";
    public const string TestPlanKind = "test-plan";
    public const string TestRunKind = "test-run";
    public const string PlannedTestCaseKind = "planned-test-case";
    public const string TestResultKind = "test-result";

    /// <summary>
    /// Returns the resolution code, and through the out parameters the found object and the
    /// normalized kind that TryPrepareImportTarget expects. For test results a Success may come
    /// with a null target, because the variant may not have a result item yet.
    /// </summary>
    public static LocalBridgeLinkedAttachmentTargetResolution Resolve(
        Project project,
        User user,
        string? targetKind,
        int targetId,
        out IAttachmentAware? target,
        out string normalizedTargetKind)
    {
        target = null;
        // Null becomes the empty string, which matches no kind; for example " Test-Case " becomes
        // "test-case".
        normalizedTargetKind = targetKind?.Trim().ToLowerInvariant() ?? string.Empty;
        // The ID check runs before the kind check, so a non-positive ID gives NotFound even for an
        // unknown kind.
        if (targetId <= 0) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;

        // Unknown kinds, including the empty string, give InvalidKind with target left null.
        return normalizedTargetKind switch
        {
            ProjectKind => ResolveProject(project, user, targetId, out target),
            TestCaseKind => ResolveTestCase(project, user, targetId, out target),
            RequirementFolderKind => ResolveRequirementFolder(project, user, targetId, out target),
            RequirementDocumentKind => ResolveRequirementDocument(project, user, targetId, out target),
            RequirementChapterKind => ResolveRequirementChapter(project, user, targetId, out target),
            TestContainerKind => ResolveTestContainer(project, user, targetId, out target),
            TestPlanKind => ResolveTestPlan(project, user, targetId, out target),
            TestRunKind => ResolveTestRun(project, user, targetId, out target),
            PlannedTestCaseKind => ResolvePlannedTestCase(project, user, targetId, out target),
            TestResultKind => ResolveTestResult(project, user, targetId, out target),
            _ => LocalBridgeLinkedAttachmentTargetResolution.InvalidKind,
        };
    }

    /// <summary>
    /// Expects the normalized kind and the target that Resolve produced for the same ID, and should
    /// only run after Resolve returned Success. For test results it may create and store a new
    /// result item, so it changes data. It returns true with importTarget set when there is
    /// something to attach to.
    /// </summary>
    public static bool TryPrepareImportTarget(
        Project project,
        User user,
        string normalizedTargetKind,
        int targetId,
        IAttachmentAware? resolvedTarget,
        out IAttachmentAware? importTarget)
    {
        importTarget = resolvedTarget;
        // The comparison is case-sensitive, so the kind must already be normalized. Other kinds
        // pass the resolved target straight through, and a null target gives false.
        if (normalizedTargetKind != TestResultKind) return importTarget is not null;
        // The variant already has a result item, so nothing is loaded or created.
        if (resolvedTarget is PlannedTestCaseResultItem) return true;

        // The variant is loaded again by ID because Resolve hands back only the variant's result
        // item, which was not present here.
        var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(targetId);
        // If the variant is gone, importTarget keeps the resolved target and the method reports
        // failure.
        if (variant is null) return false;

        var resultItem = variant.ResultItem;
        if (resultItem is null)
        {
            // A new result item is bound to the variant, with the current user as tester. It is
            // stored with modify user and date set, and then chained to the variant's planned test
            // case.
            resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
            resultItem.PlannedTestCaseVariant = variant;
            resultItem.TestingUser = user;
            resultItem.Store(new DBObjectStoreOptions { SetModifyUserAndDate = true });
            new SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager(project)
                .LinkChainElementToOtherChainElement(resultItem, variant.PlannedTestCase);
        }
        else if (resultItem.IsEmpty)
        {
            // An existing item that reports IsEmpty goes through StoreIfEmpty; a non-empty one is
            // used as it is.
            resultItem.StoreIfEmpty();
        }

        importTarget = resultItem;
        return true;
    }

    /// <summary>
    /// Only the current project can be a project target: any other ID gives NotFound.
    /// </summary>
    private static LocalBridgeLinkedAttachmentTargetResolution ResolveProject(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = null;
        if (project.ID != id) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        // Both conditions are needed: an administrator or project manager role, and the right to
        // edit project settings.
        if (!user.HasRole(UserRole.Administrator, UserRole.ProjectManager)
            || !new ProjectUserActionsController(project, user).CanEditProjectSettings())
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        target = project;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveTestCase(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        // As in the other resolvers, target is set before the rights checks, so it still holds the
        // found object when Forbidden is returned; callers must check the result code, not just
        // target.
        target = project.TestCaseManager.GetTestCaseByID(id);
        if (target is not TestCase item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        // Test cases need view rights in the test case tree plus CanEditBasics.
        if (!new TestCaseTreeController(project, user).CanViewTestCase(item)
            || !CanEditBasics(project, user, item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveRequirementFolder(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.RequirementsManager.GetFolderByID(id);
        if (target is not ReqFolder item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        // The three requirement resolvers return Forbidden for an existing item whenever
        // RequirementsEnabled is false in the project settings.
        if (!project.Settings.RequirementsEnabled
            || !new ReqFolderTreeController(project, user).CanViewFolder(item)
            || !new ReqFolderUserActionsController(project, user).CanEditReqFolder(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveRequirementDocument(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.RequirementsManager.GetDocumentByID(id);
        if (target is not ReqDocument item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        if (!project.Settings.RequirementsEnabled
            || !new ReqDocumentTreeController(project, user).CanViewDocument(item)
            || !new ReqDocumentUserActionsController(project, user).CanEditReqDocument(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveRequirementChapter(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.RequirementsManager.GetChapterByID(id);
        if (target is not ReqChapter item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        if (!project.Settings.RequirementsEnabled
            || !new ReqChapterTreeController(project, user).CanViewChapter(item)
            || !new ReqChapterUserActionsController(project, user).CanEditReqChapter(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveTestContainer(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.TestContainerManager.GetTestContainerByID(id);
        if (target is not TestContainer item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        // Container, plan, run and planned test case targets need three things. The test plan root
        // must be visible, the user needs per-item view rights (administrators skip these), and
        // the user needs the matching edit right.
        if (!CanUsePerformedTestsRoot(project, user) || !CanView(project, user, item)
            || !new TestContainerUserActionsController(project, user).CanEditTestContainer(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveTestPlan(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.TestPlanManager.GetTestPlanByID(id);
        if (target is not TestPlan item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        if (!CanUsePerformedTestsRoot(project, user) || !CanView(project, user, item)
            || !new TestPlanUserActionsController(project, user).CanEditTestPlan(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolveTestRun(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.TestRunManager.GetTestRunByID(id);
        if (target is not TestRun item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        // CanEditTestRun takes no item, so this edit check does not depend on which run was found.
        if (!CanUsePerformedTestsRoot(project, user) || !CanView(project, user, item)
            || !new TestRunUserActionsController(project, user).CanEditTestRun())
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    private static LocalBridgeLinkedAttachmentTargetResolution ResolvePlannedTestCase(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = project.TestRunManager.GetPlannedTestCaseByID(id);
        if (target is not PlannedTestCase item) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        if (!CanUsePerformedTestsRoot(project, user) || !CanView(project, user, item)
            || !new PlannedTestCaseUserActionsController(project, user).CanEditPlannedTestCase(item))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    /// <summary>
    /// The ID is a planned test case variant ID, and the variant must reach a test run through its
    /// planned test case. Rights are checked on that run: view rights and CanContinueTestRun,
    /// without the test plan root check used by the other test kinds.
    /// </summary>
    private static LocalBridgeLinkedAttachmentTargetResolution ResolveTestResult(
        Project project, User user, int id, out IAttachmentAware? target)
    {
        target = null;
        var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(id);
        var testRun = variant?.PlannedTestCase?.TestRun;
        if (variant is null || testRun is null) return LocalBridgeLinkedAttachmentTargetResolution.NotFound;
        if (!CanView(project, user, testRun) || !new TestRunUserActionsController(project, user).CanContinueTestRun(testRun))
            return LocalBridgeLinkedAttachmentTargetResolution.Forbidden;
        // May be null when the variant has no result item yet; TryPrepareImportTarget then creates
        // one.
        target = variant.ResultItem;
        return LocalBridgeLinkedAttachmentTargetResolution.Success;
    }

    /// <summary>
    /// True when user management is disabled, when the user is administrator or project manager, or
    /// when the user holds EditDescription on the item, checked with
    /// ChildCheckMode.IncludeChildren.
    /// </summary>
    private static bool CanEditBasics(Project project, User user, DBObjectBase item)
        => project.Settings.IsUserManagementDisabled || user.HasRole(UserRole.Administrator, UserRole.ProjectManager)
           || project.ObjectPermissionManager.HasUserPermissionOnObject(
               user, item, AllowedObjectPermissions.EditDescription, ChildCheckMode.IncludeChildren);

    /// <summary>
    /// Shared check for the performed-tests kinds: the user must be able to view the test plan
    /// root.
    /// </summary>
    private static bool CanUsePerformedTestsRoot(Project project, User user)
        => new RootNodeTreeController(project, user).CanViewTestPlanRoot();

    /// <summary>
    /// In these overloads administrators skip the tree view check; other users need the tree
    /// controller's view right for the item.
    /// </summary>
    private static bool CanView(Project project, User user, TestContainer item)
        => user.HasRole(UserRole.Administrator) || new TestContainerTreeController(project, user).CanViewTestContainer(item);

    private static bool CanView(Project project, User user, TestPlan item)
        => user.HasRole(UserRole.Administrator) || new TestPlanTreeController(project, user).CanViewTestPlan(item);

    private static bool CanView(Project project, User user, TestRun item)
        => user.HasRole(UserRole.Administrator) || new TestRunTreeController(project, user).CanViewTestRun(item);

    private static bool CanView(Project project, User user, PlannedTestCase item)
        => user.HasRole(UserRole.Administrator) || new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(item);
}
