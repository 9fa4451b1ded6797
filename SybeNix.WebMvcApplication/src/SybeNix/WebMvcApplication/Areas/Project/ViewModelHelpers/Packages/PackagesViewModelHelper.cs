/*
 * Builds, for one user, the packages tree and the list of destinations a package can be copied to.
 * Both walk the project's test container tree recursively from its root containers. The tree emits
 * nodes only for containers marked as packages, but it still descends through other containers so
 * nested packages attach to the nearest package above them, or to none. Per-node permission flags
 * come from the user actions controller, and visibility comes from the tree controller. When test
 * containers are disabled in the project settings, the tree comes back empty and the targets hold
 * only the project root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Packages;

public sealed class PackagesViewModelHelper
{
	private Runtime.Code.BusinessLogic.Projects.Project _project;
	private readonly TestContainerTreeController _treeController;
	private readonly TestContainerUserActionsController _actionsController;
	private readonly TestContainerController _containerController;
	/// <summary>
	/// Lives as long as the helper, so every GetAllTestPlansDeepFlat call during one tree build
	/// shares it.
	/// </summary>
	private readonly AdHocBusinessLogicCache _cache;

	public PackagesViewModelHelper(Runtime.Code.BusinessLogic.Projects.Project project, User user)
	{
		_project = project;
		_treeController = new TestContainerTreeController(_project, user);
		_actionsController = new TestContainerUserActionsController(_project, user);
		_containerController = new TestContainerController(_project);
		_cache = new AdHocBusinessLogicCache();
	}

	/// <summary>
	/// Returns a flat list in depth-first pre-order; the hierarchy is carried only by each item's
	/// ParentId, which holds a parent tree id from CreatePackageTreeId.
	/// </summary>
	public List<PackageTreeItemViewModel> CreatePackageItems()
	{
		List<PackageTreeItemViewModel> items = new();

		if (!_project.Settings.TestContainersEnabled)
		{
			return items;
		}

		foreach (TestContainer rootTestContainer in _project.TestContainerManager.GetRootTestContainers())
		{
			AddPackageItems(items, null, rootTestContainer);
		}

		return items;
	}

	public List<PackageCopyTargetViewModel> CreateCopyTargets(TestContainer package)
	{
		// Holds the package and all its descendants, so a package is never offered as a copy
		// target inside itself or its own subtree.
		HashSet<int> excludedIds = package.ChildTestContainersDeepFlat
			.Select(container => container.ID)
			.Append(package.ID)
			.ToHashSet();

		// The project root entry, with a null TargetContainerId, always comes first, even when
		// test containers are disabled.
		List<PackageCopyTargetViewModel> targets =
		[
			new PackageCopyTargetViewModel
			{
				TargetContainerId = null,
				Title = WebUiRes.UiProjectRoot_Manual,
				Path = WebUiRes.UiProjectRoot_Manual
			}
		];

		if (!_project.Settings.TestContainersEnabled)
		{
			return targets;
		}

		foreach (TestContainer rootTestContainer in _project.TestContainerManager.GetRootTestContainers())
		{
			AddCopyTarget(targets, rootTestContainer, excludedIds);
		}

		return targets;
	}

	public static string CreateSuggestedCopyName(TestContainer package)
	{
		return string.Format(WebUiRes.UiCopyOfFormat_Manual, package.TitleIntelligent ?? string.Empty);
	}

	private void AddPackageItems(List<PackageTreeItemViewModel> items, string? parentPackageId, TestContainer container)
	{
		// An unviewable container drops its whole subtree, including any visible packages below
		// it.
		if (!_treeController.CanViewTestContainer(container))
		{
			return;
		}

		// A non-package container passes its incoming parent id through unchanged; e.g. package 3
		// → folder → package 8 gives package 8 the ParentId "package:3".
		string? currentParentId = parentPackageId;

		if (container.IsPackage)
		{
			string packageId = CreatePackageTreeId(container.ID);
			// A deep flat collection, so TestPlanCount counts plans in all nested containers and
			// TestRunCount adds up the runs of those plans.
			TestPlanCollection tpColl = _project.TestContainerManager.GetAllTestPlansDeepFlat(container, _cache);
			// Cut permission also gates CanMoveUp and CanMoveDown below, so a package that cannot
			// be cut cannot be moved.
			bool canCutPackage = _actionsController.CanCutTestContainer(container);
			(bool canMoveUp, bool canMoveDown) = GetPackageMoveState(container);

			items.Add(new PackageTreeItemViewModel
			{
				Id = packageId,
				ParentId = parentPackageId,
				PackageId = container.ID,
				ItemId = container.ID,
				ItemTableName = container.TableName ?? string.Empty,
				Title = container.TitleIntelligent ?? string.Empty,
				ParentPath = container.FullVisualParentPath ?? string.Empty,
				TypeCaption = WebUiRes.UiTestPackage_Manual,
				TestPlanCount = tpColl.Count,
				TestRunCount = tpColl.Sum(plan => plan.TestRuns.Count),
				CanEditPackage = _actionsController.CanEditTestContainer(container),
				CanCopyPackage = _actionsController.CanCopyPackage(container),
				CanDuplicatePackage = _actionsController.CanCopyAsNewTestContainer(container),
				CanCopyToClipboardPackage = _actionsController.CanCopyTestContainer(container),
				CanCutPackage = canCutPackage,
				CanPasteIntoPackage = _actionsController.CanPasteToTestContainer(container),
				CanArchivePackage = CanArchivePackage(container),
				CanDeletePackage = _actionsController.CanDeleteTestContainer(container),
				CanMoveUp = canCutPackage && canMoveUp,
				CanMoveDown = canCutPackage && canMoveDown,
				CanCreateChildTestContainer = _project.Settings.TestContainersEnabled && _actionsController.CanAddNewTestContainerToTestContainer(container),
				CanCreateChildTestPlan = _actionsController.CanAddNewTestPlanToTestContainer(container),
				CanSortChildren = _actionsController.CanSortChildren(container)
					&& HasSortableChildren(container),
				CanOpenDashboard = PerformedTestsDashboardViewModelHelper.GetContainerDashboardUsage(_project)
					!= Runtime.Code.BusinessLogic.Projects.DashboardUsage.DisableDashboard
					&& _treeController.CanViewDashboard(container),
				CanExportProgress = true,
				CanExportReportData = true,
				CanImportBugTrackerComments = _actionsController.CanImportCommentsFromBugTracker(container),
				CanShowLastBugTrackerCommentImportResult = _actionsController.CanShowLastCommentImportResultsFromBugTracker(container),
				SuggestedCopyName = CreateSuggestedCopyName(container),
			});

			// Children found beneath this package are attached to this package's tree id.
			currentParentId = packageId;
		}

		foreach (TestContainer childContainer in container.ChildTestContainers)
		{
			AddPackageItems(items, currentParentId, childContainer);
		}
	}

	private void AddCopyTarget(
		List<PackageCopyTargetViewModel> targets,
		TestContainer container,
		IReadOnlySet<int> excludedIds)
	{
		// Skipping here also skips the whole subtree; those descendants are already in the set
		// anyway.
		if (excludedIds.Contains(container.ID))
		{
			return;
		}

		// Unlike AddPackageItems, an unviewable container is left out but its children are still
		// visited, so visible descendants can still be targets.
		if (_treeController.CanViewTestContainer(container))
		{
			targets.Add(new PackageCopyTargetViewModel
			{
				TargetContainerId = container.ID,
				Title = container.TitleIntelligent ?? string.Empty,
				Path = container.FullVisualPath ?? container.TitleIntelligent ?? string.Empty
			});
		}

		foreach (TestContainer childContainer in container.ChildTestContainers)
		{
			AddCopyTarget(targets, childContainer, excludedIds);
		}
	}

	/// <summary>
	/// E.g. id 42 becomes "package:42"; it is used as both Id and ParentId in the tree.
	/// </summary>
	public static string CreatePackageTreeId(int id)
	{
		return $"package:{id}";
	}

	/// <summary>
	/// A package can be archived only with permission and only if it is not already in the archive.
	/// </summary>
	private bool CanArchivePackage(TestContainer container)
	{
		return _actionsController.CanArchiveTestContainer(container)
			&& !_containerController.IsInArchive(container);
	}

	/// <summary>
	/// Uses the position among visible sibling packages, e.g. of 3 siblings, index 0 gives (false,
	/// true) and index 2 gives (true, false); a package not found (index -1) gives (false, false).
	/// </summary>
	private (bool CanMoveUp, bool CanMoveDown) GetPackageMoveState(TestContainer package)
	{
		List<TestContainer> siblings = GetVisibleSiblingPackages(package);
		int currentIndex = siblings.FindIndex(x => x.ID == package.ID);

		return (currentIndex > 0, currentIndex >= 0 && currentIndex < siblings.Count - 1);
	}

	/// <summary>
	/// A null or empty parent means the package sits at root level, so the root containers are its
	/// siblings; OrderBy(x =&gt; x) uses TestContainer's default comparer, and the move flags
	/// follow that order.
	/// </summary>
	private List<TestContainer> GetVisibleSiblingPackages(TestContainer package)
	{
		TestContainer parent = package.Parent;
		List<TestContainer> siblingContainers = DBObjectBase.IsNullOrEmpty(parent)
			? _project.TestContainerManager.GetRootTestContainers().ToList()
			: parent.ChildTestContainers.ToList();

		return siblingContainers
			.Where(container => container.IsPackage
				&& _treeController.CanViewTestContainer(container))
			.OrderBy(x => x)
			.ToList();
	}

	/// <summary>
	/// Sorting is offered only when at least one child list has two or more entries, e.g. one child
	/// container plus one child plan returns false.
	/// </summary>
	internal static bool HasSortableChildren(TestContainer container)
	{
		return container.ChildTestContainers.Count > 1
			|| container.ChildTestPlans.Count > 1;
	}
}
