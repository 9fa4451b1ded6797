using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.Clipboard
{
	using Main = SybeNix.Main;
	/// <summary>
	/// For putting Sybenix-Elements to the clipboard and back again.
	/// </summary>
	/// <remarks>
	/// This class can store tree element or collections of them in one 
	/// generic collection, so it is more extendable.
	/// </remarks>
	public sealed class SybeNixClipboard : SybeNixClipboardBase
	{
        #region Upload to Clipboard

        /// <summary>
        /// Puts one Testelement on the clipboard.
        /// </summary>
        /// <param name="item">TestElement to put on the clipboard.</param>
        /// <param name="isCopy">True, if it is a copy operation otherwise false</param>
        public static void PutOnClipboard(TestUnit item, bool isCopy)
		{
			// Each overload fixes the generic argument, so the stored type is the declared type
			// and not the runtime subtype. Reads match on exactly this type.
			PutOnClipboard<TestUnit>(item, isCopy);
		}
		/// <inheritdoc cref="PutOnClipboard(TestUnit,bool)"/>
		public static void PutOnClipboard(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase item, bool isCopy)
		{
			PutOnClipboard<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase>(item, isCopy);
		}
		/// <inheritdoc cref="PutOnClipboard(TestUnit,bool)"/>
		public static void PutOnClipboard(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit item, bool isCopy)
		{
			PutOnClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit>(item, isCopy);
		}
		/// <inheritdoc cref="PutOnClipboard(TestUnit,bool)"/>
		public static void PutOnClipboard(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase item, bool isCopy)
		{
			PutOnClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase>(item, isCopy);
		}
		/// <inheritdoc cref="PutOnClipboard(TestUnit,bool)"/>
		public static void PutOnClipboard(SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission item, bool isCopy)
		{
			PutOnClipboard<SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission>(item, isCopy);
		}


		/// <summary>
		/// Puts an object permission collection to the clipboard.
		/// </summary>
		/// <param name="item">A collection of object permissions to put on the clipboard.</param>
		/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
		public static void PutOnClipboard(SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermissionCollection item, bool isCopy)
		{
			// A collection is stored under its element type, ObjectPermission, so the single-item
			// and collection readers below both match what this puts on the clipboard.
			PutOnClipboard<SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission>(item, isCopy);
		}
		#endregion

		#region Download from Clipboard

		/// <summary>
		/// Reads TestElementCollection from Clipboard.
		/// </summary>
		/// <remarks>
		/// Normaly it is filled with the TestElements the have been loaded from the database before.
		/// </remarks>
		/// <param name="item">Clipboard Content.</param>
		/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
		/// <returns>True, if clipboard contained an testUnit Collection, otherwise false.</returns>
		public static bool GetFromClipboard(out TestUnitCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<TestUnit>(out itemIDs, out isCopy))
			{
				// The clipboard holds only IDs, so the test units are reloaded from the currently
				// open project. IDs that are not in that project are left to the manager to
				// handle.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestUnitManager.GetTestUnitsByIDs(itemIDs.ToArray());
				return true;
			}
			
			// The out parameter must be assigned on every path. Null together with false means
			// nothing matching was on the clipboard.
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolderCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			// The match uses the element type ReqFolder, not the collection type. It succeeds only
			// if a ReqFolder itself was recorded in the stored Types.
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder>(out itemIDs, out isCopy))
			{
				item = Main.AppHost.MainHost.Current.CurrentProject.RequirementsManager.GetReqFoldersByIDs(itemIDs.ToArray());
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocumentCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument>(out itemIDs, out isCopy))
			{
				item = Main.AppHost.MainHost.Current.CurrentProject.RequirementsManager.GetReqDocumentsByIDs(itemIDs.ToArray());
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapterCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter>(out itemIDs, out isCopy))
			{
				item = Main.AppHost.MainHost.Current.CurrentProject.RequirementsManager.GetReqChaptersByIDs(itemIDs.ToArray());
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun>(out itemIDs, out isCopy))
			{
				// This takes the first ID without a length check. It throws if every stored ID was
				// zero or negative, because those IDs are filtered out before this point, for
				// example when null was put on the clipboard.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestRunManager.GetTestRunByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan>(out itemIDs, out isCopy))
			{
				// Only the first ID is used, and it is indexed without a length check, just as for
				// a test run.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestPlanManager.GetTestPlanByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer>(out itemIDs, out isCopy))
			{
				// Only the first ID is used, and it is indexed without a length check.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestContainerManager.GetTestContainerByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase>(out itemIDs, out isCopy))
			{
				item = Main.AppHost.MainHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(itemIDs.ToArray());
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit>(out itemIDs, out isCopy))
			{
				// Only the first ID is used, and it is indexed without a length check.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestRunManager.GetPlannedTestUnitByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase>(out itemIDs, out isCopy))
			{
				// Only the first ID is used, and it is indexed without a length check.
				item = Main.AppHost.MainHost.Current.CurrentProject.TestRunManager.GetPlannedTestCaseByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}
		
		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission item, out bool isCopy)
		{
			List<int> itemIDs;
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission>(out itemIDs, out isCopy) && itemIDs.Count > 0)
			{
				// Only the first ID is used.
				item = Main.AppHost.MainHost.Current.CurrentProject.ObjectPermissionManager.GetObjectPermissionByID(itemIDs[0]);
				return true;
			}
			
			item = null;
			return false;
		}

		/// <inheritdoc cref="GetFromClipboard(out TestUnitCollection,out bool)"/>
		public static bool GetFromClipboard(out SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermissionCollection item, out bool isCopy)
		{
			List<int> itemIDs;
			// This reads under the element type ObjectPermission, the same key that the collection
			// overload writes.
			if (GetFromClipboard<SybeNix.Runtime.Code.BusinessLogic.Permissions.ObjectPermission>(out itemIDs, out isCopy))
			{
				// The list is passed as it stands, unlike the other readers, which convert it to
				// an array.
				item = Main.AppHost.MainHost.Current.CurrentProject.ObjectPermissionManager.GetObjectPermissionsByID(itemIDs);
				return true;
			}

			item = null;
			return false;
		}

		/// <summary>
		/// The typed reading above, for the type given as type argument (GetFromClipboard&lt;ObjectPermissionCollection&gt;(out …)).
		/// </summary>
		public static bool GetFromClipboard<T>(out T item, out bool isCopy) where T : class
		{
			var reader = typeof(SybeNixClipboard).GetMethod(nameof(GetFromClipboard), new[] { typeof(T).MakeByRefType(), typeof(bool).MakeByRefType() })
				?? throw new System.NotSupportedException($"The clipboard holds no '{typeof(T).Name}'.");
			var arguments = new object[] { null, false };
			var result = (bool)reader.Invoke(null, arguments);
			item = (T)arguments[0];
			isCopy = (bool)arguments[1];
			return result;
		}
		#endregion
	}

	/// <summary>Puts elements on the clipboard from the element itself, as the tree's menus do.</summary>
	public static class SybeNixClipboardExtensions
	{
		/// <inheritdoc cref="SybeNixClipboard.PutOnClipboard(TestUnit,bool)"/>
		public static void PutOnClipboard(this SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan item, bool isCopy = true)
		{
			SybeNixClipboardBase.PutOnClipboard(item, isCopy);
		}
	}
}
