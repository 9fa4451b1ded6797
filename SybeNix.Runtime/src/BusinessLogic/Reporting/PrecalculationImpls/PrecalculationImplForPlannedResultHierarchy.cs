/*
 * Runs the selected precalculation areas for environments and for planned test units, cases and
 * variants. Recalculate checks each flag of Areas in a fixed order and calls the matching
 * base-class routine. The quantities, items and quick-test-case steps all work on the same flat
 * collection of planned test case variants. GetVariants builds that collection when it is first
 * needed, and the later steps reuse it. For quantities and items, the node itself also serves as
 * the visual path provider.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal sealed class PrecalculationImplForPlannedResultHierarchy : PrecalculationImplBase
	{
		public PrecalculationImplForPlannedResultHierarchy(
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
			// Stays null until a step needs it. The `variants ?? (variants = ...)` pattern then
			// fetches it once per Recalculate, so when both Quantities and Items are set the deep
			// traversal runs once, not twice.
			PlannedTestCaseVariantCollection variants = null;
			// Here a flag counts as set when Areas shares any bit with it, which is a non-zero
			// test rather than a full-match test.
			if ((Areas & PreCalculationAreas.GeneralPurpose) != 0)
			{
				DoRecalculateGeneralPurpose(cancelable);
			}
			if ((Areas & PreCalculationAreas.Quantities) != 0)
			{
				DoRecalcTestResultQuantities(variants ?? (variants = GetVariants(cancelable)), GetVisualPathProvider(), cancelable, User);
			}
			if ((Areas & PreCalculationAreas.Items) != 0)
			{
				DoRecalcTestResultItems(variants ?? (variants = GetVariants(cancelable)), GetVisualPathProvider(), cancelable);
			}
			if ((Areas & PreCalculationAreas.HierarchyPath) != 0)
			{
				DoRecalcHierachyPath(Hierarchy, cancelable);
			}
			if ((Areas & PreCalculationAreas.QuickTestCases) != 0)
			{
				DoRecalculateQuickTestCases(variants ?? (variants = GetVariants(cancelable)), cancelable);
			}
		}

		private PlannedTestCaseVariantCollection GetVariants(Cancelable cancelable)
		{
			Hierarchy.IHierarchy hierarchy = Hierarchy;
			// Environments need retrieval options, while the other three types expose the list as
			// a property. Any other node type throws InvalidOperationException; the factory only
			// routes these four types here.
			if (!(hierarchy is TestEnvironment { } testEnvironment))
			{
				if (hierarchy is PlannedTestUnit { } plannedTestUnit)
				{
					return plannedTestUnit.AllPlannedTestCaseVariantsDeepFlat;
				}
				if (hierarchy is PlannedTestCase { } plannedTestCase)
				{
					return plannedTestCase.AllPlannedTestCaseVariantsDeepFlat;
				}
				if (hierarchy is PlannedTestCaseVariant { } plannedTestCaseVariant)
				{
					return plannedTestCaseVariant.AllPlannedTestCaseVariantsDeepFlat;
				}
				throw new InvalidOperationException();
			}
			// Cumulation settings are respected (IgnoreTestRunCumulationSettings is false), and
			// the cancelable is passed down so a long traversal can be stopped.
			return testEnvironment.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
			{
				IgnoreTestRunCumulationSettings = false,
				Cancelable = cancelable
			});
		}

		private IVisualPathProvider GetVisualPathProvider()
		{
			// This is an explicit cast, so a node that does not implement IVisualPathProvider
			// raises InvalidCastException as soon as Quantities or Items is requested.
			return (IVisualPathProvider)Hierarchy;
		}
	}
}
