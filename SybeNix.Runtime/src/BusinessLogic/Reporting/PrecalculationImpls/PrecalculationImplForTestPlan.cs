/*
 * Runs precalculation for a test plan, with the same structure as the container and run classes.
 * Each of the five area flags whose bits are all set in Areas leads through a private wrapper to
 * the base-class routine, with the plan as argument. The areas run in this order: general purpose,
 * quantities, items, hierarchy path, quick test cases. Quantities also take the current User.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal class PrecalculationImplForTestPlan : PrecalculationImplBase
	{
		/// <summary>
		/// Re-cast from Hierarchy on each use. This holds because the factory creates this class
		/// only when the node is a TestPlan.
		/// </summary>
		private TestPlan testPlan => (TestPlan)Hierarchy;

		public PrecalculationImplForTestPlan(
			Project project,
			User user,
			Hierarchy.IHierarchy hierarchy,
			PreCalculationAreas areas,
			PrecalculationController controller)
			: base(project, user, hierarchy, areas, controller)
		{
		}

		public override void Recalculate(Cancelable cancelable)
		{
			if ((Areas & PreCalculationAreas.GeneralPurpose) == PreCalculationAreas.GeneralPurpose)
			{
				doRecalculateGeneralPurpose(cancelable);
			}
			if ((Areas & PreCalculationAreas.Quantities) == PreCalculationAreas.Quantities)
			{
				doRecalculateQuantities(cancelable);
			}
			if ((Areas & PreCalculationAreas.Items) == PreCalculationAreas.Items)
			{
				doRecalcTestResultItems(cancelable);
			}
			if ((Areas & PreCalculationAreas.HierarchyPath) == PreCalculationAreas.HierarchyPath)
			{
				doRecalculateHierachyPath(cancelable);
			}
			if ((Areas & PreCalculationAreas.QuickTestCases) == PreCalculationAreas.QuickTestCases)
			{
				doRecalculateQuickTestCases(cancelable);
			}
		}

		private void doRecalculateGeneralPurpose(Cancelable cancelable)
		{
			DoRecalculateGeneralPurpose(testPlan, cancelable);
		}

		private void doRecalculateQuantities(Cancelable cancelable)
		{
			DoRecalcTestResultQuantities(testPlan, cancelable, User);
		}

		private void doRecalcTestResultItems(Cancelable cancelable)
		{
			DoRecalcTestResultItems(testPlan, cancelable);
		}

		private void doRecalculateHierachyPath(Cancelable cancelable)
		{
			DoRecalcHierachyPath(testPlan, cancelable);
		}

		private void doRecalculateQuickTestCases(Cancelable cancelable)
		{
			// Quick test cases need the flattened planned variants under the plan. Gathering them
			// honours test run cumulation settings and observes the cancelable, which is then
			// reused for the calculation itself.
			DoRecalculateQuickTestCases(testPlan.GetAllPlannedTestCaseVariantsDeepFlat(new TestPlansAndRuns.Common.ItemGetInformation
			{
				IgnoreTestRunCumulationSettings = false,
				Cancelable = cancelable
			}), cancelable);
		}
	}
}
