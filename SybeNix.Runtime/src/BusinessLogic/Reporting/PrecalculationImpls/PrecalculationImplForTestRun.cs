/*
 * Runs precalculation for a test run. Recalculate reads the Areas flags one by one and calls one
 * wrapper per area, and each wrapper hands the run to the corresponding base routine. Selecting
 * several areas simply runs several routines in the listed order. The quick test case step fetches
 * its own variant list on each call instead of sharing one as the planned-result class does.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal class PrecalculationImplForTestRun : PrecalculationImplBase
	{
		/// <summary>
		/// Cast on each access. This holds because the factory tests for TestRun before any other
		/// type.
		/// </summary>
		private TestRun testRun => (TestRun)Hierarchy;

		public PrecalculationImplForTestRun(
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
			DoRecalculateGeneralPurpose(testRun, cancelable);
		}

		private void doRecalculateQuantities(Cancelable cancelable)
		{
			DoRecalcTestResultQuantities(testRun, cancelable, User);
		}

		private void doRecalcTestResultItems(Cancelable cancelable)
		{
			DoRecalcTestResultItems(testRun, cancelable);
		}

		private void doRecalculateHierachyPath(Cancelable cancelable)
		{
			DoRecalcHierachyPath(testRun, cancelable);
		}

		private void doRecalculateQuickTestCases(Cancelable cancelable)
		{
			// Collects all planned test case variants below the run, respecting cumulation
			// settings, then computes quick test cases from them with the same cancelable.
			DoRecalculateQuickTestCases(testRun.GetAllPlannedTestCaseVariantsDeepFlat(new TestPlansAndRuns.Common.ItemGetInformation
			{
				IgnoreTestRunCumulationSettings = false,
				Cancelable = cancelable
			}), cancelable);
		}
	}
}
