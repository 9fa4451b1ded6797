/*
 * Serves the project area's package tree as a view plus JSON endpoints for listing, archiving,
 * copying and sorting packages. Every action runs inside DoCallExceptionWrapped and first resolves
 * the current project and user. Most actions then validate the posted package through
 * TryGetPackage and an action-rights controller before changing anything. Rule failures come back
 * as JSON with IsSuccess false, and missing rights as a bare 403. Archiving and sorting rewrite
 * sibling OrderPosition values to consecutive indexes from 0, storing only the items whose
 * position changed.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Packages;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

using TestContainerType = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainerTypes;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers {
  //////////////////////////////////////////////////////
  /// <summary>Handles package list actions.</summary>
  //
  [Authorize(Policy = "project")]
  [ExperimentalWebArea("packages")]
  [Route("project/packages")]
  [Area("Project")]
  //
  public sealed class PackagesController : ProjectMvcBaseController {
    //////////////////////////////////////////////////////
    /// <summary>Returns archive targets for a package.</summary>
    //
    [HttpGet]
    [Route("archive-targets/{packageId:int}")]
    [Produces("application/json")]
    public IActionResult ArchiveTargets(int packageId) {
      // Checks run in a fixed order: project, user, root view right, package, then archive right.
      // A missing or hidden package returns a JSON error message, while lacking the archive right
      // returns a 403.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) {
          return HttpForbidden();
        }

        // TryGetPackage returns the same message for a bad id, a non-package container and a
        // hidden one, so the response does not reveal which case applied.
        if (!TryGetPackage(project, user, packageId, out var package, out var errorMessage)) {
          return JsonArchiveError(errorMessage);
        }
        // CanArchivePackage also rejects a package that already sits inside an archive, so it
        // cannot be archived twice.
        if (!CanArchivePackage(project, user, package)) {
          return HttpForbidden();
        }

        // A null TitleIntelligent becomes empty text so the client always receives a string.
        var archives = GetArchiveTargets(project, user, package)
          .Select(archive => new PackageArchiveTargetViewModel {
            Id = archive.ID,
            Text = archive.TitleIntelligent ?? string.Empty
          })
          .ToList();

        // An empty list still reports IsSuccess true, and the message then says that no archive
        // folder is available.
        return Json(new {
          IsSuccess = true,
          Archives = archives,
          Message = archives.Count == 0 ? WebUiRes.UiNoArchiveFolderIsAvailable_96F202FC : string.Empty
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Archives a package below an archive folder.</summary>
    //
    [HttpPost]
    [Route("archive")]
    [Produces("application/json")]
    public IActionResult Archive([FromBody]PackageArchiveRequest request) {
      // The validation sequence mirrors ArchiveTargets, so a folder offered there is accepted here
      // under the same rules.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) {
          return HttpForbidden();
        }

        // Both ids are checked before any lookup, and each gets its own message so the client can
        // say what is missing.
        if (request == null || request.PackageId <= 0) {
          return JsonArchiveError(WebUiRes.UiPleaseSelectAPackage_Manual);
        }
        if (request.ArchiveId <= 0) {
          return JsonArchiveError(WebUiRes.UiPleaseSelectAnArchiveFolder_B8A0E74E);
        }

        if (!TryGetPackage(project, user, request.PackageId, out var package, out var errorMessage)) {
          return JsonArchiveError(errorMessage);
        }
        if (!CanArchivePackage(project, user, package)) {
          return HttpForbidden();
        }

        // The posted id is only honoured if it appears in the list GetArchiveTargets builds. A
        // hand-made request therefore cannot name a non-archive, hidden or inactive-filtered
        // folder, nor the package itself.
        var archive = GetArchiveTarget(project, user, request.ArchiveId, package);
        if (DBObjectBase.IsNullOrEmpty(archive)) {
          return JsonArchiveError(WebUiRes.UiTheArchiveFolderWasNotFound_4B151AC1);
        }

        // The old parent is captured before Archive runs, so its remaining children can be
        // renumbered afterwards.
        var sourceParent = package.Parent;
        var archiveController = new TestContainerController(project);
        // After the move, the package is placed after the archive's other children, excluding
        // itself. For example, siblings at 0, 1 and 4 give it position 5.
        archiveController.Archive(package, archive);
        package.OrderPosition = GetNextOrderPosition(GetSiblingTestContainers(project, archive)
          .Where(item => item.ID != package.ID));
        package.Store();
        // Runs after Store so the package and every descendant recompute their parent hierarchy
        // IDs for the new ancestry.
        RecalculateHierarchyRecursive(package);

        // Both sibling lists are compacted to 0..n-1. The source closes the gap the package left,
        // and the archive's 0, 1, 4, 5 becomes 0, 1, 2, 3.
        NormalizeTestContainerSiblingOrder(project, sourceParent);
        NormalizeTestContainerSiblingOrder(project, archive);

        return Json(new PackageArchiveResponse {
          IsSuccess = true,
          Message = WebUiRes.UiTheTestFolderWasArchived_41A499BD
        });
      });
    }

    /// <summary>
    /// Returns the archive response shape with IsSuccess false. The HTTP status stays 200, so
    /// clients must read IsSuccess.
    /// </summary>
    private IActionResult JsonArchiveError(string message) {
      return Json(new PackageArchiveResponse {
        IsSuccess = false,
        Message = message
      });
    }

    /// <summary>
    /// All three conditions must hold: the package is visible to the user, the user may archive it,
    /// and it is not already inside an archive.
    /// </summary>
    private static bool CanArchivePackage(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestContainer package) {
      if (!new TestContainerTreeController(project, user).CanViewTestContainer(package)) {
        return false;
      }

      var actionController = new TestContainerUserActionsController(project, user);
      var identityController = new TestContainerController(project);
      return actionController.CanArchiveTestContainer(package) &&
        !identityController.IsInArchive(package);
    }

    /// <summary>
    /// Returns null when archiveId is not among the offered targets. Callers test the result with
    /// DBObjectBase.IsNullOrEmpty.
    /// </summary>
    private static TestContainer GetArchiveTarget(Runtime.Code.BusinessLogic.Projects.Project project, User user,
                                                  int archiveId, TestContainer package) {
      return GetArchiveTargets(project, user, package)
        .SingleOrDefault(archive => archive.ID == archiveId);
    }

    /// <summary>
    /// Only root-level containers flagged IsArchive qualify, and the result is empty when test
    /// containers are disabled for the project. Inactive archives appear only if the user's tree
    /// setting shows inactive items. The list is ordered by title with current-culture
    /// case-insensitive comparison, ties broken by ID, and is materialised so it is enumerated
    /// once.
    /// </summary>
    private static IEnumerable<TestContainer> GetArchiveTargets(Runtime.Code.BusinessLogic.Projects.Project project,
                                                                User user, TestContainer package) {
      if (!project.Settings.TestContainersEnabled) return Array.Empty<TestContainer>();

      var showInactive = user.ProjectSettings.TreeShowInactiveItems;
      return project.TestContainerManager.GetRootTestContainers()
        .Where(item => item.IsArchive)
        .Where(item => showInactive || item.IsActive)
        .Where(item => item.ID != package.ID)
        .Where(item => CanUseArchiveTarget(project, user, item))
        .OrderBy(item => item.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase)
        .ThenBy(item => item.ID)
        .ToList();
    }

    /// <summary>
    /// Administrators and EditorEverything users may target any archive; everyone else needs tree
    /// visibility of it.
    /// </summary>
    private static bool CanUseArchiveTarget(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestContainer archive) {
      if (UserManager.UserHasRole(user, UserRole.Administrator, UserRole.EditorEverything)) {
        return true;
      }

      return new TestContainerTreeController(project, user).CanViewTestContainer(archive);
    }

    /// <summary>
    /// An empty or null parent means the root level. Siblings are ordered by TestContainer's
    /// default comparison, which StoreOrderPositions then turns into consecutive positions.
    /// </summary>
    private static List<TestContainer> GetSiblingTestContainers(Runtime.Code.BusinessLogic.Projects.Project project,
                                                                TestContainer parent) {
      var siblings = DBObjectBase.IsNullOrEmpty(parent)
        ? project.TestContainerManager.GetRootTestContainers().ToList()
        : parent.ChildTestContainers.ToList();

      return siblings.OrderBy(item => item).ToList();
    }

    /// <summary>
    /// Returns 0 for no siblings, otherwise the highest position plus one, so positions 2 and 7
    /// give 8. Gaps below the maximum are not reused.
    /// </summary>
    private static int GetNextOrderPosition(IEnumerable<VelbeLio.IOrderPosition> siblings) {
      var items = siblings.ToList();
      return items.Count == 0 ? 0 : items.Max(item => item.OrderPosition) + 1;
    }

    /// <summary>
    /// Renumbers the parent's children, or the root containers when parent is empty, writing only
    /// positions that differ from their index.
    /// </summary>
    private static void NormalizeTestContainerSiblingOrder(Runtime.Code.BusinessLogic.Projects.Project project,
                                                           TestContainer parent) {
      StoreOrderPositions(GetSiblingTestContainers(project, parent));
    }

    /// <summary>
    /// Walks depth-first, updating each item before its children. A null child collection is
    /// treated as empty.
    /// </summary>
    private static void RecalculateHierarchyRecursive(SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy item) {
      item.RecalculateParentHierarchyIDs();
      foreach (var child in item.ChildHierarchyItems ?? Array.Empty<SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy>()) {
        RecalculateHierarchyRecursive(child);
      }
    }

    //////////////////////////////////////////////////////
    /// <summary>Returns copy targets for a package.</summary>
    //
    [HttpGet]
    [Route("copy-targets/{packageId:int}")]
    [Produces("application/json")]
    public IActionResult CopyTargets(int packageId) {
      // Unlike the archive endpoints this skips the root view check. A missing copy right is
      // reported as a JSON message, not a 403.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!TryGetPackage(project, user, packageId, out var package, out var errorMessage)) {
          return JsonPackageError(errorMessage);
        }

        var actionController = new TestContainerUserActionsController(project, user);
        if (!actionController.CanCopyPackage(package)) {
          return JsonPackageError(WebUiRes.UiOnlyAdministratorsCanCopyPackages_Manual);
        }

        var copyHelper = new PackagesViewModelHelper(project, user);
        return Json(new {
          IsSuccess = true,
          Targets = copyHelper.CreateCopyTargets(package)
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Copies a package.</summary>
    //
    [HttpPost]
    [Route("copy")]
    [Produces("application/json")]
    public IActionResult Copy([FromBody]PackageCopyRequest request) {
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        // The package id is checked before the clone mode, so a missing id is reported first.
        if (request == null || request.PackageId <= 0) {
          return JsonPackageError(WebUiRes.UiPleaseSelectAPackage_Manual);
        }

        // Create is folded into Undefined. Because only ResetTestResults and CarryOverTestResults
        // pass the next check, both values end in the invalid-mode message.
        var cloneMode = request.CloneMode == TestRunCloneMode.Create ? TestRunCloneMode.Undefined : request.CloneMode;
        if (!IsSupportedPackageCloneMode(cloneMode)) {
          return JsonPackageError(WebUiRes.UiTheCloneModeIsInvalid_17235C8C);
        }

        // The package is re-validated and the copy right re-checked, because the posted id may
        // differ from the one CopyTargets was called with.
        if (!TryGetPackage(project, user, request.PackageId, out var package, out var errorMessage)) {
          return JsonPackageError(errorMessage);
        }

        var actionController = new TestContainerUserActionsController(project, user);
        if (!actionController.CanCopyPackage(package)) {
          return JsonPackageError(WebUiRes.UiOnlyAdministratorsCanCopyPackages_Manual);
        }

        // A missing or non-positive target id succeeds with target null, so the copier receives a
        // null TargetContainerID.
        if (!TryResolveCopyTarget(project, user, package, request.TargetContainerId, out var target, out errorMessage)) {
          return JsonPackageError(errorMessage);
        }

        var copier = new PackageCopier {
          NamePrefix = request.NamePrefix,
          NameSuffix = request.NameSuffix,
          CopyPriorities = request.CopyPriorities,
          CopyEstimatedEffortTimes = request.CopyEstimatedEffortTimes,
          CloneMode = cloneMode,
          TargetContainerID = target == null ? (int?)null : target.ID
        };

        // The copier is given the request's claims principal, not the domain user resolved above.
        var copiedPackage = copier.Copy(package, HttpContext.User);
        // The message is formatted with the source title first and the copy's title second.
        return Json(new PackageCopyResponse {
          IsSuccess = true,
          PackageId = copiedPackage.ID,
          Message = string.Format(WebUiRes.UiThePackageWasCopiedSuccessfully__8ca39159,
                                  package.TitleIntelligent,
                                  copiedPackage.TitleIntelligent)
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Initializes a new instance.</summary>
    /// <param name="httpContextAccessor">HTTP context accessor.</param>
    /// <param name="environment">Application environment.</param>
    /// <param name="settings">Application settings.</param>
    /// <param name="repositories">Repository service.</param>
    /// <param name="authorizationService">Authorization service.</param>
    /// <param name="logger">Logger.</param>
    /// <param name="toastNotification">Toast notification service.</param>
    /// <param name="viewRenderer">View renderer.</param>
    /// <param name="webHostEnvironment">Web host environment.</param>
    /// <param name="memoryCaching">Memory cache provider.</param>
    /// <param name="anonymousIdFeature">Anonymous user cookie and identifier feature.</param>
    //
    public PackagesController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment,
                              IAppSettings settings, IProjectAppRepositories repositories,
                              IAuthorizationService authorizationService, ILogger<PackagesController> logger,
                              IToastNotification toastNotification, IViewRenderService viewRenderer,
                              IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching,
                              IAnonymousIdFeature anonymousIdFeature) :
          base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature) {
    }

    /// <summary>
    /// Out values are reset first. On true, package is a package container the user can view. On
    /// false, errorMessage always holds the select-a-package text, and package may still hold a
    /// non-package or hidden container.
    /// </summary>
    private static bool TryGetPackage(Runtime.Code.BusinessLogic.Projects.Project project, User user, int packageId, out TestContainer package, out string errorMessage) {
      package = null;
      errorMessage = string.Empty;

      if (packageId <= 0) {
        errorMessage = WebUiRes.UiPleaseSelectAPackage_Manual;
        return false;
      }

      package = project.TestContainerManager.GetTestContainerByID(packageId);
      if ((package == null) || !package.IsPackage) {
        errorMessage = WebUiRes.UiPleaseSelectAPackage_Manual;
        return false;
      }

      var treeController = new TestContainerTreeController(project, user);
      if (!treeController.CanViewTestContainer(package)) {
        errorMessage = WebUiRes.UiPleaseSelectAPackage_Manual;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true with a null target when no target was chosen. Otherwise the target must exist,
    /// lie outside the copied package's own subtree, carry the Custom or Project type flag, and be
    /// visible to the user.
    /// </summary>
    private static bool TryResolveCopyTarget(Runtime.Code.BusinessLogic.Projects.Project project, User user,
                                             TestContainer package, int? targetContainerId,
                                             out TestContainer target, out string errorMessage) {
      target = null;
      errorMessage = string.Empty;

      // A null or non-positive id means no explicit target, which is not an error.
      if (!targetContainerId.HasValue || (targetContainerId.Value <= 0)) {
        return true;
      }

      target = project.TestContainerManager.GetTestContainerByID(targetContainerId.Value);
      if (target == null) {
        errorMessage = WebUiRes.UiTheTargetFolderIsInvalid_Manual;
        return false;
      }

      // The package and all its descendants are forbidden so a package cannot be copied into
      // itself or below itself.
      var forbiddenIds = package.ChildTestContainersDeepFlat
        .Select(container => container.ID)
        .Append(package.ID)
        .ToHashSet();
      // Any id in the forbidden set, for example the package's own id or a grandchild's, fails
      // with the invalid-target message.
      if (forbiddenIds.Contains(target.ID)) {
        errorMessage = WebUiRes.UiTheTargetFolderIsInvalid_Manual;
        return false;
      }

      // A bitwise AND of zero means the target carries neither the Custom nor the Project flag.
      if ((target.TestContainerType & (TestContainerType.Custom | TestContainerType.Project)) == 0) {
        errorMessage = WebUiRes.UiTheTargetFolderIsInvalid_Manual;
        return false;
      }

      var treeController = new TestContainerTreeController(project, user);
      if (!treeController.CanViewTestContainer(target)) {
        errorMessage = WebUiRes.UiTheTargetFolderIsInvalid_Manual;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Only these two modes are accepted; every other value, including Undefined, is rejected.
    /// </summary>
    private static bool IsSupportedPackageCloneMode(TestRunCloneMode cloneMode) {
      return cloneMode == TestRunCloneMode.ResetTestResults ||
             cloneMode == TestRunCloneMode.CarryOverTestResults;
    }

    /// <summary>
    /// Also used by the sort endpoint, so its error replies share the copy response shape.
    /// </summary>
    private IActionResult JsonPackageError(string message) {
      return Json(new PackageCopyResponse {
        IsSuccess = false,
        Message = message
      });
    }

    /// <summary>
    /// Returns a bare 403 with no JSON body, unlike the message-style errors.
    /// </summary>
    private IActionResult HttpForbidden() {
      return StatusCode(403);
    }

    //////////////////////////////////////////////////////
    /// <summary>Shows the package index.</summary>
    //
    [HttpGet]
    [Route("")]
    public IActionResult Index() {
      // Builds only the view model; package data arrives later through LoadPackages.
      // CanCopyPackages is limited to administrators here, while the copy endpoints ask the action
      // controller instead.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) {
          return HttpForbidden();
        }

        // Both export flags are fixed to true. CanSortRootChildren also needs more than one root
        // container (when containers are enabled) or more than one root test plan, so one
        // container plus one plan gives false.
        var canCopyPackages = UserManager.UserHasRole(user, UserRole.Administrator);
        var rootActions = new TestPlanRootUserActionsController(project, user);
        return View("~/Areas/Project/Views/Packages/Index.cshtml", new PackagesIndexViewModel {
          ProjectName = project.Name,
          ProjectUniqueId = project.UniqueIDAsString,
          CanViewPackages = project.Settings.TestContainersEnabled,
          CanManageUiSettings = ProjectUiSettingsController.CanViewProjectUiSettings(user) &&
                                ProjectUiSettingsController.CanManageProjectUiSettings(project, user),
          CanCopyPackages = canCopyPackages,
          UseIntelligentDoubleClickOnNodes = user.ProjectSettings.UseIntelligentDoubleClickOnNodes,
          CanCreateRootPackage = project.Settings.TestContainersEnabled &&
                                 rootActions.IsVisibleAddTestContainerToTestPlanRoot() &&
                                 rootActions.CanAddTestContainerToTestPlanRoot(),
          CanCreateRootTestPlan = rootActions.CanAddTestPlanToTestPlanRoot(),
          CanPasteIntoRoot = rootActions.CanPasteToTestPlanRoot(),
          CanSortRootChildren = rootActions.CanSortTestPlanRootChildren() &&
                               (((project.Settings.TestContainersEnabled && project.TestContainerManager.GetRootTestContainers().Count > 1)) ||
                                project.TestPlanManager.GetAllRootTestPlans().Count > 1),
          CanOpenRootDashboard = PerformedTestsDashboardViewModelHelper.CanOpenRootDashboard(project, user),
          CanExportRootProgress = true,
          CanExportRootReportData = true,
          CanImportRootBugTrackerComments = rootActions.CanImportCommentsFromBugTracker(),
          CanShowLastRootBugTrackerCommentImportResult = rootActions.CanShowLastCommentImportResultsFromBugTracker()
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Returns packages as a load JSON.</summary>
    /// <param name="loadOption">The DevExtreme load options.</param>
    //
    [HttpGet]
    [HttpPost]
    [Route("load")]
    [Produces("application/json")]
    public IActionResult LoadPackages(DataSourceLoadOptions loadOption) {
      // DataSourceLoader.Load applies the client's DevExtreme filter, sort, paging and grouping
      // options to the helper's items.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) {
          return HttpForbidden();
        }

        var packagesHelper = new PackagesViewModelHelper(project, user);
        var packageItems = packagesHelper.CreatePackageItems();
        return Json(DataSourceLoader.Load(packageItems, loadOption));
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Sorts the direct children below root.</summary>
    //
    [HttpPost]
    [Route("sort-root-children")]
    [Produces("application/json")]
    public IActionResult SortRootChildren() {
      // Root test containers and root test plans are sorted as two separate lists, each renumbered
      // from 0.
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) {
          return HttpForbidden();
        }

        var actionController = new TestPlanRootUserActionsController(project, user);
        if (!actionController.CanSortTestPlanRootChildren()) {
          return HttpForbidden();
        }

        // The |= operator is not short-circuiting, so the plan sort always runs even after the
        // container sort reported a change.
        bool changed = SortTestContainersByName(project.TestContainerManager.GetRootTestContainers());
        changed |= SortTestPlansByName(project.TestPlanManager.GetAllRootTestPlans());
        return Json(new {
          IsSuccess = true,
          Message = changed ? WebUiRes.UiTheChildItemsWereSorted_BD4088B4 : WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Sorts the direct children below a package.</summary>
    //
    [HttpPost]
    [Route("sort-children")]
    [Produces("application/json")]
    public IActionResult SortChildren([FromBody]PackageSortChildrenRequest request) {
      return DoCallExceptionWrapped(() => {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return UserNotFound();

        // Only a null body is caught here; a zero or negative PackageId is rejected inside
        // TryGetPackage.
        if (request == null) {
          return JsonPackageError(WebUiRes.UiPleaseSelectAPackage_Manual);
        }

        if (!TryGetPackage(project, user, request.PackageId, out var package, out var errorMessage)) {
          return JsonPackageError(errorMessage);
        }

        var actionController = new TestContainerUserActionsController(project, user);
        // Missing sort rights yield a 403, while an invalid package yields a JSON message.
        if (!actionController.CanSortChildren(package)) {
          return HttpForbidden();
        }

        bool changed = SortTestContainersByName(package.ChildTestContainers);
        changed |= SortTestPlansByName(package.ChildTestPlans);
        return Json(new {
          IsSuccess = true,
          Message = changed ? WebUiRes.UiTheChildItemsWereSorted_BD4088B4 : WebUiRes.UiTheChildItemOrderWasUnchanged_9E45FBBC
        });
      });
    }

    //////////////////////////////////////////////////////
    /// <summary>Sorts test containers by name and stores the new order if it changed.</summary>
    //
    internal static bool SortTestContainersByName(List<TestContainer> containers) {
      // Null names sort as empty, compared invariant-culture case-insensitively with ID as
      // tiebreak. For example, "beta" (3), "Alpha" (9) and "alpha" (2) become alpha 2, Alpha 9,
      // beta 3.
      var sorted = containers
        .OrderBy(x => x.Name ?? string.Empty, StringComparer.InvariantCultureIgnoreCase)
        .ThenBy(x => x.ID)
        .ToList();

      return StoreIfOrderChanged(containers, sorted);
    }

    /// <summary>
    /// Uses the same ordering rules as SortTestContainersByName, applied to test plans.
    /// </summary>
    internal static bool SortTestPlansByName(List<TestPlan> plans) {
      var sorted = plans
        .OrderBy(x => x.Name ?? string.Empty, StringComparer.InvariantCultureIgnoreCase)
        .ThenBy(x => x.ID)
        .ToList();

      return StoreIfOrderChanged(plans, sorted);
    }

    /// <summary>
    /// Compares the ID order of the list as given with the sorted order. If they match, nothing is
    /// stored and false is returned, even when the stored positions have gaps.
    /// </summary>
    private static bool StoreIfOrderChanged<T>(List<T> current, List<T> sorted) where T : DBObjectBase, VelbeLio.IOrderPosition {
      if (current.Select(x => x.ID).SequenceEqual(sorted.Select(x => x.ID))) {
        return false;
      }

      StoreOrderPositions(sorted);
      return true;
    }

    /// <summary>
    /// Each item's position becomes its list index, and only differing items are written,
    /// synchronously. For example, positions 0, 2, 5 become 0, 1, 2, storing two items.
    /// </summary>
    private static void StoreOrderPositions(IEnumerable<VelbeLio.IOrderPosition> items) {
      var indexedItems = items.ToList();
      for (int i = 0; i < indexedItems.Count; i++) {
        var item = indexedItems[i];
        if (item.OrderPosition != i) {
          item.OrderPosition = i;
          item.StoreOrderPosition(new VelbeLio.OrderPositionStoreInformation {
            AsynchronousMode = VelbeLio.AsynchronousMode.None
          });
        }
      }
    }
  }
}
