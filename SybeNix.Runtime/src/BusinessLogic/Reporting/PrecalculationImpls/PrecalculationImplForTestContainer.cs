/*
 * Runs precalculation for a test container. Recalculate tests each area flag of Areas in a fixed
 * order. For each flag that is fully set, it calls a private wrapper that forwards the container
 * to the matching base-class routine. Quantities are computed for the requesting user. Quick test
 * cases are computed from every planned test case variant found beneath the container.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal class PrecalculationImplForTestContainer : PrecalculationImplBase
	{
		/// <summary>
		/// Casts on every access. The factory builds this class only for TestContainer nodes; any
		/// other node would throw InvalidCastException at the first area that uses this property.
		/// </summary>
		private TestContainer testContainer => (TestContainer)Hierarchy;

		public PrecalculationImplForTestContainer(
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
			DoRecalculateGeneralPurpose(testContainer, cancelable);
		}

		private void doRecalculateQuantities(Cancelable cancelable)
		{
			DoRecalcTestResultQuantities(testContainer, cancelable, User);
		}

		private void doRecalcTestResultItems(Cancelable cancelable)
		{
			DoRecalcTestResultItems(testContainer, cancelable);
		}

		private void doRecalculateHierachyPath(Cancelable cancelable)
		{
			DoRecalcHierachyPath(testContainer, cancelable);
		}

		private void doRecalculateQuickTestCases(Cancelable cancelable)
		{
			// The variant list is gathered with cumulation settings honoured. The same cancelable
			// is passed to both the gathering and the calculation, so either can be stopped.
			DoRecalculateQuickTestCases(testContainer.GetAllPlannedTestCaseVariantsDeepFlat(new TestPlansAndRuns.Common.ItemGetInformation
			{
				IgnoreTestRunCumulationSettings = false,
				Cancelable = cancelable
			}), cancelable);
		}
	}
}
