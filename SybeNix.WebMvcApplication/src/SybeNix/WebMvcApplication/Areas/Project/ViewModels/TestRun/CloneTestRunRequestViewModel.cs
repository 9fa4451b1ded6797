using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>Provides the user-selected values for a test run clone operation.</summary>
public sealed class CloneTestRunRequestViewModel
{
	/// <summary>Gets or sets the requested title for the cloned test run.</summary>
	public string Title { get; set; }

	/// <summary>Gets or sets the requested environment for the cloned test run.</summary>
	public string Environment { get; set; }

	/// <summary>Gets or sets the requested clone mode.</summary>
	public TestRunCloneMode CloneMode { get; set; } = TestRunCloneMode.AllowChangedPlan;
}
