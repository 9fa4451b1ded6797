/*
 * Record view models carrying what a test run page needs: the run, the planned variant with its
 * quick style, case variants, working steps and results. Collections default to empty, and the
 * quick-field list is computed from the planned variant rather than stored.
 */
using System.Collections.Generic;
using System.Linq;

using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun
{
	public record class TestRunViewRunModel : RunStartViewModel
	{
		public string? ReopenAndErrorID { get; set; }
	}

	public record class RunStartViewModel
	{
		public TestRunViewModel? TestRun { get; set; }

		public PlannedTestCaseVariantViewModel? PlannedTestCaseVariant { get; set; }

		/// <summary>
		/// Null whenever no planned variant is set, because the value is read from that property
		/// and not stored.
		/// </summary>
		public int? PlannedTestCaseVariantId => PlannedTestCaseVariant?.ElementId;

		public RunStartViewModel? Infos { get; set;}

		public bool IsReadOnly { get; set; }

		/// <summary>The test run's ID.</summary>
		public int ID { get; set; }

		/// <summary>Whether the project times the testing of each test case.</summary>
		public bool UseTestingTimer { get; set; }

		/// <summary>Whether the project's bug tracker module is on (the details page then shows its section).</summary>
		public bool BugTrackerEnabled { get; set; }

		public IEnumerable<TestCaseVariantViewModel> TestCaseVariants { get; set; } = [];

		public IEnumerable<WorkingStepViewModel> WorkingSteps { get; set; } = [];

		public IEnumerable<TestResultViewModel> TestResultCollection { get; set; } = [];

		public IEnumerable<WorkingStepViewModel>? AllWorkingSteps { get; set; }

		/// <summary>
		/// Leaves out result-only fields of the planned variant's quick style, and yields an empty
		/// sequence when the variant or its style is null.
		/// </summary>
		public IEnumerable<QuickStyleFieldViewModel> VisibleQuickFields =>
			PlannedTestCaseVariant?.QuickStyle?.Fields.Where(it => it.FieldMainType != SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldMainType.ResultOnly) ?? [];

		public string? ReopenAndErrorID { get; set; }
	}
}
