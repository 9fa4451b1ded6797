/*
 * Models the project home "my work" panel, with open test runs and review items as separately
 * switched sections, each with its own count and item list.
 */
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;

public sealed class ProjectHomeMyWorkViewModel
{
	public bool ShowTestRuns { get; init; }
	/// <summary>
	/// The count is set apart from the list, so it need not equal OpenTestRuns.Count.
	/// </summary>
	public int OpenTestRunCount { get; init; }
	public IReadOnlyList<ProjectHomeTestRunItemViewModel> OpenTestRuns { get; init; } = [];
	public bool ShowReviews { get; init; }
	public int ReviewItemCount { get; init; }
	public IReadOnlyList<ReviewItemInListViewModel> ReviewItems { get; init; } = [];
	/// <summary>
	/// The panel shows when either section is switched on, even if both lists are empty.
	/// </summary>
	public bool IsVisible => ShowTestRuns || ShowReviews;
}

public sealed class ProjectHomeTestRunItemViewModel
{
	public int Id { get; init; }
	public string Name { get; init; } = string.Empty;
	public string ParentPath { get; init; } = string.Empty;
	public double Progress { get; init; }
	public bool IsUnstarted { get; init; }
	public string State { get; init; } = string.Empty;
	public string DateModifiedAgo { get; init; } = string.Empty;
}
