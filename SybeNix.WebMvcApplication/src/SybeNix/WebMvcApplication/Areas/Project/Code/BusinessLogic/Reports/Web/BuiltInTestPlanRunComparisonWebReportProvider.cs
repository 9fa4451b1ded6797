using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	/// <summary>
	/// Generates a comparison report for a selected test plan and test run.
	/// </summary>
	internal sealed class BuiltInTestPlanRunComparisonWebReportProvider : BuiltInComparisonWebReportProvider
	{
		/// <summary>
		/// Initializes a new test plan comparison report provider.
		/// </summary>
		public BuiltInTestPlanRunComparisonWebReportProvider()
			: base("builtin.test-plan.compare-runs", BuiltInWebReportText.CompareTestRuns, "TestPlan", "testRuns")
		{
		}

		/// <summary>
		/// Gets the selected object parameter title.
		/// </summary>
		protected override string ParameterTitle => BuiltInWebReportText.TestRuns;

		/// <summary>
		/// Gets comparison candidates based on the current back-end state.
		/// </summary>
		protected override IReadOnlyList<Candidate> GetCandidates(IWebReportContext context)
		{
			// Any scope that is not a test plan yields no candidates instead of throwing.
			TestPlan testPlan = context.ScopeObject as TestPlan;
			if (testPlan == null)
				return Array.Empty<Candidate>();

			Project project = (Project)context.Project;
			User user = (User)context.User;
			var controller = new TestRunTreeController(project, user);
			// Only runs the user may view are offered, newest first by creation date; the label
			// falls back from title to name to ID.
			return testPlan.TestRuns
				.Where(controller.CanViewTestRun)
				.OrderByDescending(x => x.DateCreated)
				.Select(x => new Candidate(x.ID, x.TitleIntelligent ?? x.Name ?? x.ID.ToString(), x))
				.ToArray();
		}
	}
}
