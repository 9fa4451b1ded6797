/*
 * Chooses the precalculation implementation for one hierarchy node. CreateInstance checks its
 * reference arguments, then switches on the runtime type of the node. It passes the same five
 * arguments unchanged to the matching subclass of PrecalculationImplBase, whose Recalculate later
 * does the work for the selected areas. Test runs, plans, containers and units each get their own
 * class. Test cases, variants and requirement folders, documents and chapters share one class.
 * Environments and planned units, cases and variants share another.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal static class PrecalculationImplFactory
	{
		/// <summary>
		/// Builds a new instance on every call and caches nothing. Areas is passed on unchecked,
		/// because each subclass tests its bits itself in Recalculate.
		/// </summary>
		public static PrecalculationImplBase CreateInstance(
			Project project,
			User user,
			IHierarchy hierarchy,
			PreCalculationAreas areas,
			PrecalculationController precalculationController)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
			if (hierarchy == null)
			{
				throw new ArgumentNullException("hierarchy");
			}
			if (precalculationController == null)
			{
				throw new ArgumentNullException("precalculationController");
			}
			// Type patterns are tried from top to bottom and the first match wins. If one listed
			// type derived from another, the earlier case would take it, so reordering the cases
			// can change which class a node gets.
			switch (hierarchy)
			{
				case TestRun _:
					return new PrecalculationImplForTestRun(project, user, hierarchy, areas, precalculationController);
				case TestPlan _:
					return new PrecalculationImplForTestPlan(project, user, hierarchy, areas, precalculationController);
				case TestContainer _:
					return new PrecalculationImplForTestContainer(project, user, hierarchy, areas, precalculationController);
				case TestUnit _:
					return new PrecalculationImplForTestUnit(project, user, hierarchy, areas, precalculationController);
				case TestCase _:
				case TestCaseVariant _:
				case ReqFolder _:
				case ReqDocument _:
				case ReqChapter _:
					return new PrecalculationImplForReportHierarchy(project, user, hierarchy, areas, precalculationController);
				case TestEnvironment _:
				case PlannedTestUnit _:
				case PlannedTestCase _:
				case PlannedTestCaseVariant _:
					return new PrecalculationImplForPlannedResultHierarchy(project, user, hierarchy, areas, precalculationController);
				// Any other node type ends here with a plain Exception. Its localized message is
				// formatted with the node's runtime type name; for example, a node of type Foo
				// yields a message containing "Foo".
				default:
					throw new Exception(string.Format(Resources.PrecalculationImplFactory_CreateInstance_PrecalculationNotsupported, hierarchy.GetType().Name));
			}
		}
	}
}
