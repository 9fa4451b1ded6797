/*
 * Builds the project home "my work" summary: a short preview of the user's review items and of
 * test runs they can still continue, together with the full count of each. Review items come from
 * the review list helper. Test runs come from the test run controller and are kept only if they
 * can be continued and are NotStarted or StartedButNotFinished. Those runs are sorted newest first
 * and cut to the preview limit before they become list view models. When a permission flag is
 * false, its section stays empty and nothing is queried for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Home;

using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

public static class ProjectHomeMyWorkViewModelHelper
{
	/// <summary>
	/// NormalizeLimit clamps every limit to 0..100, so 5 is used unchanged.
	/// </summary>
	public const int PreviewItemLimit = 5;

	public static ProjectHomeMyWorkViewModel Create(
		Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		bool canOpenReviews,
		bool canOpenTestRuns)
	{
		List<ReviewItemInListViewModel> reviewItems = canOpenReviews
			? new ReviewListViewModelHelper(project, user).CreateItems()
			: new List<ReviewItemInListViewModel>();
		var testRunController = new TestRunController(project);
		var runActions = new TestRunUserActionsController(project, user);
		List<TestRun> openTestRuns = canOpenTestRuns
			? testRunController.GetAllTestRunsForUser(user).ToList()
			: new List<TestRun>();

		// Filtering here makes OpenTestRunCount count only continuable open runs, not every run
		// for the user; SelectOpenTestRunsForPreview applies the same filter again.
		List<ProjectHomeTestRunSelectionItem> allTestRunSelectionItems = openTestRuns
			.Select(x => new ProjectHomeTestRunSelectionItem(
				x.ID,
				x.State,
				runActions.CanContinueTestRun(x),
				x.DateModified))
			.Where(x => x.CanContinue
				&& x.State is TestRunState.NotStarted or TestRunState.StartedButNotFinished)
			.ToList();

		IReadOnlyList<ProjectHomeTestRunSelectionItem> selectedTestRunItems =
			SelectOpenTestRunsForPreview(allTestRunSelectionItems, PreviewItemLimit);
		// Maps the selected preview items back to their full TestRun objects; ToDictionary throws
		// if two runs share an ID.
		Dictionary<int, TestRun> testRunsById = openTestRuns.ToDictionary(x => x.ID);
		// States are looked up by ElementID below, so this relies on ElementID equalling the run
		// ID, or the lookup throws KeyNotFoundException.
		Dictionary<int, TestRunState> selectedTestRunStatesById = selectedTestRunItems
			.ToDictionary(x => x.Id, x => x.State);
		// A single cache is shared by the conversions of all selected runs.
		var cache = new AdHocBusinessLogicCache();
		List<ProjectHomeTestRunItemViewModel> testRunItems = selectedTestRunItems
			.Select(item => TestRunsViewModelHelper.ToInListViewModel(testRunsById[item.Id], cache, user))
			.Select(x => new ProjectHomeTestRunItemViewModel
			{
				Id = x.ElementID,
				Name = x.TitleIntelligent ?? x.Title ?? x.Name ?? string.Empty,
				ParentPath = x.FullVisualParentPath ?? string.Empty,
				State = x.State ?? string.Empty,
				Progress = x.Progress,
				DateModifiedAgo = x.DateModifiedAgo ?? string.Empty,
				IsUnstarted = selectedTestRunStatesById[x.ElementID] == TestRunState.NotStarted
			})
			.ToList();

		return new ProjectHomeMyWorkViewModel
		{
			ShowTestRuns = canOpenTestRuns,
			OpenTestRunCount = allTestRunSelectionItems.Count,
			OpenTestRuns = testRunItems,
			ShowReviews = canOpenReviews,
			ReviewItemCount = reviewItems.Count,
			ReviewItems = SelectReviewItemsForPreview(reviewItems, PreviewItemLimit)
		};
	}

	/// <summary>
	/// Keeps the input order and takes the first items, e.g. limit -3 gives 0 items and limit 500
	/// gives at most 100.
	/// </summary>
	public static IReadOnlyList<ReviewItemInListViewModel> SelectReviewItemsForPreview(
		IEnumerable<ReviewItemInListViewModel> items,
		int limit)
	{
		ArgumentNullException.ThrowIfNull(items);

		return items
			.Take(NormalizeLimit(limit))
			.ToList();
	}

	/// <summary>
	/// Newest DateModified comes first and ties go to the higher Id, e.g. runs 7 and 9 with equal
	/// dates order as 9, 7.
	/// </summary>
	public static IReadOnlyList<ProjectHomeTestRunSelectionItem> SelectOpenTestRunsForPreview(
		IEnumerable<ProjectHomeTestRunSelectionItem> items,
		int limit)
	{
		ArgumentNullException.ThrowIfNull(items);

		return items
			.Where(x => x.CanContinue
				&& x.State is TestRunState.NotStarted or TestRunState.StartedButNotFinished)
			.OrderByDescending(x => x.DateModified)
			.ThenByDescending(x => x.Id)
			.Take(NormalizeLimit(limit))
			.ToList();
	}

	private static int NormalizeLimit(int limit)
	{
		return Math.Clamp(limit, 0, 100);
	}
}
