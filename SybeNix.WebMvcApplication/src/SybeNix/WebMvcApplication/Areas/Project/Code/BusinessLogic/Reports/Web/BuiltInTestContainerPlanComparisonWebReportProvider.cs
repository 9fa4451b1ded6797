using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	/// <summary>
	/// Generates a comparison report for a selected test container and test plan.
	/// </summary>
	internal sealed class BuiltInTestContainerPlanComparisonWebReportProvider : BuiltInComparisonWebReportProvider
	{
		/// <summary>
		/// Initializes a new test container comparison report provider.
		/// </summary>
		public BuiltInTestContainerPlanComparisonWebReportProvider()
			: base("builtin.test-container.compare-plans", BuiltInWebReportText.CompareTestPlans, "TestContainer", "testPlans")
		{
		}

		/// <summary>
		/// Gets the selected object parameter title.
		/// </summary>
		protected override string ParameterTitle => BuiltInWebReportText.TestPlans;

		/// <summary>
		/// Gets comparison candidates based on the current back-end state.
		/// </summary>
		protected override IReadOnlyList<Candidate> GetCandidates(IWebReportContext context)
		{
			// Any scope that is not a test container yields no candidates instead of throwing.
			TestContainer testContainer = context.ScopeObject as TestContainer;
			if (testContainer == null)
				return Array.Empty<Candidate>();

			Project project = (Project)context.Project;
			User user = (User)context.User;
			var controller = new TestPlanTreeController(project, user);
			// Plans are drawn from all nested levels, filtered to those the user may view, and
			// sorted by title; the label falls back to name, then ID.
			return testContainer.ChildTestPlansDeepFlat
				.Where(controller.CanViewTestPlan)
				.OrderBy(x => x.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase)
				.Select(x => new Candidate(x.ID, x.TitleIntelligent ?? x.Name ?? x.ID.ToString(), x))
				.ToArray();
		}
	}
}
