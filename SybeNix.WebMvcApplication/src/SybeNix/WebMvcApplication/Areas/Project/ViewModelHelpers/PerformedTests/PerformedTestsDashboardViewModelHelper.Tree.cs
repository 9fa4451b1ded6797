/*
 * Supplies the visibility filters the dashboards use for tree counts and summary figures. Tree
 * items come from the tree view helper for the current user, and a node's descendants are found by
 * following ParentId links. The business-object filters drop null or empty objects. Unless the
 * user is an administrator, they keep only objects the matching tree controller lets the user
 * view. The administrator role is read once per call and skips the per-item check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests
{
	using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		private List<PerformedTestsTreeItemViewModel> CreateVisibleTreeItems()
		{
			PerformedTestsTreeViewModelHelper treeHelper = new PerformedTestsTreeViewModelHelper(_project, _user, false, null, null);
			return treeHelper.CreateTreeItems();
		}

		/// <summary>
		/// Walks down from parentId with a stack over a parent-to-children index and returns every
		/// descendant but not the parent itself. Items without a ParentId are never indexed. For
		/// example, container:1 with child plan:5, whose child is run:9, yields plan:5 and run:9.
		/// The result is not in tree display order.
		/// </summary>
		private static List<PerformedTestsTreeItemViewModel> GetVisibleDescendantItems(IReadOnlyCollection<PerformedTestsTreeItemViewModel> items, string parentId)
		{
			var byParent = items.Where(item => !string.IsNullOrEmpty(item.ParentId))
				.GroupBy(item => item.ParentId!)
				.ToDictionary(group => group.Key, group => group.ToList());
			var descendants = new List<PerformedTestsTreeItemViewModel>();
			var pending = new Stack<string>();
			pending.Push(parentId);

			while (pending.Count > 0)
			{
				string currentParentId = pending.Pop();
				if (!byParent.TryGetValue(currentParentId, out List<PerformedTestsTreeItemViewModel>? children))
				{
					continue;
				}

				foreach (PerformedTestsTreeItemViewModel child in children)
				{
					descendants.Add(child);
					pending.Push(child.Id);
				}
			}

			return descendants;
		}

		private static int CountVisibleItems(IEnumerable<PerformedTestsTreeItemViewModel> items, string itemKind)
		{
			// Kinds are compared ignoring case.
			return items.Count(item => string.Equals(item.ItemKind, itemKind, StringComparison.OrdinalIgnoreCase));
		}

		private static string CreateTreeItemId(string kind, int id)
		{
			return $"{kind}:{id}";
		}

		private List<TestRun> GetVisibleTestRuns(IEnumerable<TestRun> testRuns)
		{
			// Administrators skip the controller check, but empty runs are still removed for them.
			bool isAdministrator = UserManager.UserHasRole(_user, UserRole.Administrator);
			TestRunTreeController controller = new TestRunTreeController(_project, _user);
			return testRuns
				.Where(run => !DBObjectBase.IsNullOrEmpty(run) && (isAdministrator || controller.CanViewTestRun(run)))
				.ToList();
		}

		private PlannedTestUnitCollection GetVisiblePlannedUnits(IEnumerable<PlannedTestUnit> plannedUnits)
		{
			bool isAdministrator = UserManager.UserHasRole(_user, UserRole.Administrator);
			PlannedTestUnitTreeController controller = new PlannedTestUnitTreeController(_project, _user);
			return new PlannedTestUnitCollection(plannedUnits
				.Where(plannedUnit => !DBObjectBase.IsNullOrEmpty(plannedUnit) && (isAdministrator || controller.CanViewPlannedTestUnit(plannedUnit)))
				.ToList());
		}

		private PlannedTestCaseCollection GetVisiblePlannedCases(IEnumerable<PlannedTestCase> plannedCases)
		{
			bool isAdministrator = UserManager.UserHasRole(_user, UserRole.Administrator);
			PlannedTestCaseTreeController controller = new PlannedTestCaseTreeController(_project, _user);
			return new PlannedTestCaseCollection(plannedCases
				.Where(plannedCase => !DBObjectBase.IsNullOrEmpty(plannedCase) && (isAdministrator || controller.CanViewPlannedTestCase(plannedCase)))
				.ToList());
		}

		private PlannedTestCaseVariantCollection GetVisibleVariants(IEnumerable<PlannedTestCaseVariant> variants)
		{
			// A variant is judged by the view permission on its planned test case. Variants whose
			// planned test case is null or empty are dropped even for administrators.
			bool isAdministrator = UserManager.UserHasRole(_user, UserRole.Administrator);
			PlannedTestCaseTreeController controller = new PlannedTestCaseTreeController(_project, _user);
			return new PlannedTestCaseVariantCollection(variants
				.Where(variant => !DBObjectBase.IsNullOrEmpty(variant) &&
				                  !DBObjectBase.IsNullOrEmpty(variant.PlannedTestCase) &&
				                  (isAdministrator || controller.CanViewPlannedTestCase(variant.PlannedTestCase!)))
				.ToList(), true);
		}
	}
}
