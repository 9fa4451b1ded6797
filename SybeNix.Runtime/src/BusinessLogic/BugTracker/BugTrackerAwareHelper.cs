/*
 * Visits every bug-tracker-aware object of a project in four fixed passes: test cases, then
 * planned test cases, then planned test case result items, then requirement chapters. Each pass
 * reads all IDs of its kind, loads each object by ID and hands it to the visitor. Cancellation is
 * checked before and after the ID read and on every twentieth item.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker;

public static class BugTrackerAwareHelper
{
	/// <summary>
	/// Note: If the bugtracker index is bigger than int.MaxValue then this method won't work as expected, it is quite possible for real, but improbable within the next centuries.
	/// </summary>
	public static void IterateAllBugTrackerAwares(Project project, Cancelable cancelable, Func<IBugTrackerAware, Cancelable, CancelMode> visitor)
	{
		CancelHelper.CheckThrowCancel(cancelable);
		// Index pairs each ID with its position as Key, which drives the cancellation check below;
		// the same pattern repeats in the three later passes.
		var allTestCaseIventories = MoreLinq.MoreEnumerable.Index(project.TestCaseManager.GetAllTestCaseIDsDeepFlat());
		CancelHelper.CheckThrowCancel(cancelable);
		foreach (var caseInventory in allTestCaseIventories)
		{
			// Checks at positions 0, 20, 40 and so on, so a long list reacts to cancellation
			// within twenty loads without paying for a check on every item.
			if (caseInventory.Key % 20 == 0)
			{
				CancelHelper.CheckThrowCancel(cancelable);
			}
			var testCase = project.TestCaseManager.GetTestCaseByID(caseInventory.Value);
			// Objects whose ID no longer resolves are skipped, and a null visitor means nothing is
			// visited, though every object is still loaded. An Abort from the visitor ends the
			// whole walk, including the passes not yet run, with OperationCanceledException.
			if (testCase != null && visitor?.Invoke(testCase, cancelable) == CancelMode.Abort)
			{
				throw new OperationCanceledException();
			}
		}

		CancelHelper.CheckThrowCancel(cancelable);
		var allPlannedTestCaseIventories = MoreLinq.MoreEnumerable.Index(project.TestRunManager.GetAllPlannedTestCaseIDsDeepFlat());
		CancelHelper.CheckThrowCancel(cancelable);
		foreach (var plannedTestCaseInventory in allPlannedTestCaseIventories)
		{
			if (plannedTestCaseInventory.Key % 20 == 0)
			{
				CancelHelper.CheckThrowCancel(cancelable);
			}
			var plannedTestCase = project.TestRunManager.GetPlannedTestCaseByID(plannedTestCaseInventory.Value);
			if (plannedTestCase != null && visitor?.Invoke(plannedTestCase, cancelable) == CancelMode.Abort)
			{
				throw new OperationCanceledException();
			}
		}

		CancelHelper.CheckThrowCancel(cancelable);
		var allPlannedTestCaseResultItemIDs = MoreLinq.MoreEnumerable.Index(project.TestRunManager.GetAllPlannedTestCaseResultItemIDsDeepFlat());
		CancelHelper.CheckThrowCancel(cancelable);
		foreach (var plannedTestCaseResultItemInventory in allPlannedTestCaseResultItemIDs)
		{
			if (plannedTestCaseResultItemInventory.Key % 20 == 0)
			{
				CancelHelper.CheckThrowCancel(cancelable);
			}
			var plannedTestCaseResultItem = project.TestRunManager.GetPlannedTestCaseResultItemByID(plannedTestCaseResultItemInventory.Value);
			if (plannedTestCaseResultItem != null && visitor?.Invoke(plannedTestCaseResultItem, cancelable) == CancelMode.Abort)
			{
				throw new OperationCanceledException();
			}
		}

		CancelHelper.CheckThrowCancel(cancelable);
		var allReqInventory = MoreLinq.MoreEnumerable.Index(project.RequirementsManager.GetAllReqChapterIDsDeepFlat());
		CancelHelper.CheckThrowCancel(cancelable);
		foreach (var reqInventory in allReqInventory)
		{
			if (reqInventory.Key % 20 == 0)
			{
				CancelHelper.CheckThrowCancel(cancelable);
			}
			// Only this pass gives its lookup a cache usage, DataCacheUsage.None.
			var reqChapter = project.RequirementsManager.GetChapterByID(reqInventory.Value, DataCacheUsage.None);
			if (reqChapter != null && visitor?.Invoke(reqChapter, cancelable) == CancelMode.Abort)
			{
				throw new OperationCanceledException();
			}
		}
	}
}
