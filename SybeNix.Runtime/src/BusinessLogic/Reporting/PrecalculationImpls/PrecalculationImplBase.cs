/*
 * Rebuilds stored report values for one root hierarchy item, one area at a time. Each area method
 * first deletes that area's rows (matched by Key1) whose HierarchyIDs start with the root's IDs.
 * It then computes fresh values and inserts them one at a time through the shared
 * PrecalculationManager. Every area loop calls HandleCancel, so a cancel throws partway through
 * and leaves that area only partly refilled. The test result areas fill a
 * TestResultsGridFillInformation from planned test case variants and turn its table rows into
 * stored values.
 */
using System;
using System.Data;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	abstract class PrecalculationImplBase
	{
		#region Implementation of abstract class 

		public abstract void Recalculate(Cancelable cancelable);

		#endregion

		/// <summary>
		/// The manager is created once here and shared by every area method of this instance.
		/// </summary>
		protected PrecalculationImplBase(Project project, User user, IHierarchy hierarchy, PreCalculationAreas areas, PrecalculationController controller)
		{
			Project = project;
			User = user;
			Hierarchy = hierarchy;
			Areas = areas;
			Controller = controller;

			Manager = new PrecalculationManager(Project);
		}

		protected Project Project { get; }
		protected User User { get; }
		protected IHierarchy Hierarchy { get; }
		protected PreCalculationAreas Areas { get; }
		protected PrecalculationController Controller { get; }
		protected PrecalculationManager Manager { get; }

		protected void HandleCancel(Cancelable cancelable)
		{
			// A null delegate means the work cannot be cancelled. Throwing unwinds the whole
			// recalculation, and rows already inserted stay in place.
			if (cancelable != null && cancelable(null) == CancelMode.Cancel)
			{
				throw new OperationCanceledException();
			}
		}

		#region shortcuts to different areas

		protected void DoRecalculateQuickTestCases(PlannedTestCaseVariantCollection hierarchy, Cancelable cancelable)
		{
			string hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(Hierarchy);
			// Clearing uses the root item's IDs rather than each variant's, so a single delete
			// covers the whole subtree before any inserts.
			Manager.ClearTreeByCriteria("QuickTestCases", hierarchyIDs);
			foreach (var ptcVariant in hierarchy)
			{
				HandleCancel(cancelable);
				doRecalculateSingleQuickTestCase(ptcVariant);
			}
		}
		private void doRecalculateSingleQuickTestCase(PlannedTestCaseVariant ptcVariant)
		{
			var ptc = ptcVariant.PlannedTestCase;
			// Only quick test cases produce a table. Other variants, and quick ones with no rows,
			// add nothing.
			var table = ptc.IsQuick
				? ptcVariant.PlannedQuickRows.ToTableForReporting(ptc.QuickStyle)
				: null;
			if (table != null)
			{
				var rows = table.Rows;
				if (rows != null && rows.Count > 0)
				{
					// The serialized table goes into ValueMemo, keyed by the variant's own
					// HierarchyIDs and object identity.
					Manager.AddByCriteria(new PrecalculatedValueLight
					{
						Key1 = "QuickTestCases",
						Key2 = @"QuickTestResultsTable",
						HierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(ptcVariant),
						Name = @"QuickTestResultsTable",
						UserReadableName = "QuickTestResultsTable",
						ValueMemo = table.SerializeTableToString(),

						RefersToObjectID = ((IHierarchy)ptcVariant).HierarchyItemID,
						RefersToObjectType = ((IHierarchy)ptcVariant).HierarchyItemTypeName
					});
				}
			}
		}

		protected void DoRecalcHierachyPath(IHierarchy hierarchy, Cancelable cancelable)
		{
			// Level 0 marks the top call, so the area is cleared exactly once before the
			// recursion.
			doRecalcHierachyPath(hierarchy, cancelable, 0);
		}

		private void doRecalcHierachyPath(IHierarchy hierarchy, Cancelable cancelable, int level)
		{
			HandleCancel(cancelable);
			if (level == 0)
			{
				string hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(Hierarchy);
				Manager.ClearTreeByCriteria("HierarchyPath", hierarchyIDs);
			}
			// Nodes without a visual path get no row, but their children are still visited below.
			if (hierarchy is IVisualPathProvider x)
			{
				string fullVisualPath = x.FullVisualPath;
				string fullVisualParentPath = x.FullVisualParentPath;
				Manager.AddByCriteria(new PrecalculatedValueLight
				{
					Key1 = "HierarchyPath",
					Key2 = @"FullVisualPath",
					HierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(hierarchy),
					Name = @"FullVisualPath",
					UserReadableName = Resources.SR_FullVisualPath,
					Value = fullVisualPath,
					ValueMemo = fullVisualParentPath,

					RefersToObjectID = hierarchy.HierarchyItemID,
					RefersToObjectType = hierarchy.HierarchyItemTypeName
				});
			}
			// The walk is depth-first pre-order, and cancellation is checked on entry to every
			// node.
			foreach (IHierarchy item in hierarchy.ChildHierarchyItems)
			{
				doRecalcHierachyPath(item, cancelable, level + 1);
			}
		}

		protected void DoRecalculateGeneralPurpose(IPlannedTestCaseVariantsDeepProvider hierarchy, Cancelable cancelable)
		{
			// The provider argument is not used, so both overloads store the same single value.
			DoRecalculateGeneralPurpose(cancelable);
		}

		protected void DoRecalculateGeneralPurpose(Cancelable cancelable)
		{
			string hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(Hierarchy);
			Manager.ClearTreeByCriteria("GeneralPurpose", hierarchyIDs);

			// The cumulation mode is stored twice: as its declared name in Value and as its
			// integer in ValueInteger.
			var lic = new PrecalculatedValueLight
			{
				Key1 = "GeneralPurpose",
				Key2 = "TestRunCumulationMode",
				HierarchyIDs = hierarchyIDs,
				Name = "TestRunCumulationMode",
				UserReadableName = "TestRunCumulationMode",
				Value = Project.Settings.TestRunCumulationMode.DeclaredName(),
				ValueInteger = (int)Project.Settings.TestRunCumulationMode,
				RefersToObjectID = Hierarchy.HierarchyItemID,
				RefersToObjectType = Hierarchy.HierarchyItemTypeName
			};
			Manager.AddByCriteria(lic);
		}

		protected void DoRecalcTestResultQuantities(IPlannedTestCaseVariantsDeepProvider hierarchy, Cancelable cancelable, User user)
		{
			var information = new TestResultsGridFillInformation(Project);
			// Variants are fetched with the same AdHocCache that the fill later uses. The cast on
			// the next line throws InvalidCastException if the hierarchy is not an
			// IVisualPathProvider.
			var variants = hierarchy.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation() { AdHocCache = information.AdHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native });
			DoRecalcTestResultQuantities(variants, (IVisualPathProvider)hierarchy, information, cancelable, user);
		}

		protected void DoRecalcTestResultQuantities(PlannedTestCaseVariantCollection variants, IVisualPathProvider visualPathProvider, Cancelable cancelable, User user)
		{
			var information = new TestResultsGridFillInformation(Project);
			DoRecalcTestResultQuantities(variants, visualPathProvider, information, cancelable, user);
		}
		private void DoRecalcTestResultQuantities(PlannedTestCaseVariantCollection variants, IVisualPathProvider visualPathProvider, TestResultsGridFillInformation information, Cancelable cancelable, User user)
		{
			string hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(Hierarchy);
			Manager.ClearTreeByCriteria("Quantities", hierarchyIDs);

			// cumulated
			information.AddCumulatedTableColumns(false);
			// After this call, DistinctTestResultsTable holds one row per distinct result, with
			// its count, percent and text color.
			information.AddCumulatedRows(null, variants, visualPathProvider, isTimeNativeDisplaytimeFormat: true, out _, user, false);

			int cancelCheckCount = 0;
			foreach (DataRow row in information.DistinctTestResultsTable.AsEnumerable())
			{
				// The counter is pre-incremented, so the check runs on rows 10, 20, 30 and so on.
				// A table of 9 rows never checks.
				if (++cancelCheckCount % 10 == 0)
				{
					HandleCancel(cancelable);
				}

				string key2 = row[@"Result"].ToString();
				int count = ConvertHelper.ToInt32(row[@"Count"]);
				// The percent string may use exponent notation; for example, "1E1" parses as 10.
				decimal percent = ConvertHelper.ToDecimal(row[@"Percent"], NumberStyles.Number | NumberStyles.AllowExponent);
				string resultTextColor = row[@"ResultTextColor"].ToString();
				var lic = new PrecalculatedValueLight
				{
					Key1 = "Quantities",
					Key2 = @"TestResult",

					HierarchyIDs = hierarchyIDs,
					Name = key2,
					UserReadableName = key2,
					Value = count.ToString(CultureInfo.InvariantCulture),
					ValueInteger = count,
					ValueDecimal = percent,

					RefersToObjectID = Hierarchy.HierarchyItemID,
					RefersToObjectType = Hierarchy.HierarchyItemTypeName,
					Key3 = resultTextColor
				};
				Manager.AddByCriteria(lic);
			}
		}

		protected void DoRecalcTestResultItems(IPlannedTestCaseVariantsDeepProvider hierarchy, Cancelable cancelable)
		{
			var information = new TestResultsGridFillInformation(Project);
			var variants = hierarchy.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation() { AdHocCache = information.AdHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native });
			DoRecalcTestResultItems(variants, (IVisualPathProvider)hierarchy, information, cancelable);
		}
		protected void DoRecalcTestResultItems(PlannedTestCaseVariantCollection variants, IVisualPathProvider visualPathProvider, Cancelable cancelable)
		{
			var information = new TestResultsGridFillInformation(Project);
			DoRecalcTestResultItems(variants, visualPathProvider, information, cancelable);
		}
		private void DoRecalcTestResultItems(PlannedTestCaseVariantCollection variants, IVisualPathProvider visualPathProvider, TestResultsGridFillInformation information, Cancelable cancelable)
		{
			string hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(Hierarchy);
			Manager.ClearTreeByCriteria("Items", hierarchyIDs);

			// cumulated
			information.AddCumulatedTableColumns(false);
			// The final true makes the fill produce per-item rows in CumulatedTable, which this
			// loop reads.
			information.AddCumulatedRows(null, variants, visualPathProvider, isTimeNativeDisplaytimeFormat: true, out _, User, true);

			int cancelCheckCount = 0;
			foreach (DataRow row in information.CumulatedTable.AsEnumerable())
			{
				if (++cancelCheckCount % 10 == 0)
				{
					HandleCancel(cancelable);
				}

				{
					// The inner braces scope each id, so every CumulatedTable row yields two
					// stored values. For example, 5 rows give 10 inserts.
					int id = ConvertHelper.ToInt32(row[@"ResultItemID"]);

					AddResultItemPrecalculation(hierarchyIDs, @"TestResultItemID", Resources.SR_FillAndConfigureGrid_Caption_ResultItemID, id);
				}
				{
					int id = ConvertHelper.ToInt32(row[@"PlannedTestCaseVariantID"]);

					AddResultItemPrecalculation(hierarchyIDs, @"PlannedTestCaseVariantID", Resources.SR_FillAndConfigureGrid_Caption_PlannedTestCaseVariantID, id);
				}
			}
		}

		/// <summary>
		/// Every item value is attached to the root hierarchy and prefix. Name tells apart result
		/// item IDs from variant IDs, and the value is stored both as an invariant string and as an
		/// integer.
		/// </summary>
		private void AddResultItemPrecalculation(string hierarchyIDs, string name, string userReadableName, int value)
		{
			var lic = new PrecalculatedValueLight
			{
				Key1 = "Items",
				Key2 = @"TestResultItem",

				HierarchyIDs = hierarchyIDs,
				Name = name,
				UserReadableName = userReadableName,
				Value = value.ToString(CultureInfo.InvariantCulture),
				ValueInteger = value,

				RefersToObjectID = Hierarchy.HierarchyItemID,
				RefersToObjectType = Hierarchy.HierarchyItemTypeName
			};
			Manager.AddByCriteria(lic);
		}
		#endregion
	}
}
