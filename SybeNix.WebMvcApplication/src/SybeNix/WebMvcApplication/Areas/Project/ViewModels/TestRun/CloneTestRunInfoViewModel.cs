using System;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>Provides test run fields shown in the clone request popup.</summary>
public sealed class CloneTestRunInfoViewModel
{
	/// <summary>Gets or sets the database identifier of the source test run.</summary>
	public int TestRunId { get; set; }

	/// <summary>Gets or sets the title of the test plan that owns the source test run.</summary>
	public string TestPlanTitle { get; set; }

	/// <summary>Gets or sets the source test run title.</summary>
	public string Title { get; set; }

	/// <summary>Gets or sets the source test run environment.</summary>
	public string Environment { get; set; }

	/// <summary>Gets or sets the environment choices.</summary>
	public string[] Environments { get; set; } = [];

	/// <summary>Gets or sets a value indicating whether an environment selector is unnecessary.</summary>
	public bool HideEnvironmentIfOnlyOne { get; set; }

	/// <summary>Gets or sets a value indicating whether Bug Tracker response evidence may be cloned.</summary>
	public bool CanCloneBugTrackerFeedback { get; set; }
}
