/*
 * Runs precalculation for a test unit. Recalculate dispatches the five area flags the same way as
 * the test plan and run classes, but only the hierarchy path wrapper calls a base routine. The
 * general purpose, quantities, items and quick test case wrappers have empty bodies, so requesting
 * those areas for a test unit produces no computation.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal class PrecalculationImplForTestUnit : PrecalculationImplBase
	{
		/// <summary>
		/// Cast on each access. The factory creates this class only for TestUnit nodes, and only
		/// the hierarchy path step reads this property.
		/// </summary>
		private TestUnit testUnit => (TestUnit)Hierarchy;

		public PrecalculationImplForTestUnit(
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
		}

		private void doRecalculateQuantities(Cancelable cancelable)
		{
		}

		private void doRecalcTestResultItems(Cancelable cancelable)
		{
		}

		private void doRecalculateHierachyPath(Cancelable cancelable)
		{
			// This is the only step that does work here: the unit's hierarchy path is recomputed
			// through the base routine.
			DoRecalcHierachyPath(testUnit, cancelable);
		}

		private void doRecalculateQuickTestCases(Cancelable cancelable)
		{
		}
	}
}
