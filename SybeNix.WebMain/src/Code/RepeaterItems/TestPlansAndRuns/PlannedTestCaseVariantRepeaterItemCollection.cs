/*
 * Typed collection of PlannedTestCaseVariantRepeaterItem rows for binding. It can be created empty
 * or filled from an existing sequence, which is handed to the base collection.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code.RepeaterItems.Base;

namespace SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns
{
	public class PlannedTestCaseVariantRepeaterItemCollection
		: RepeaterItemCollectionBase<PlannedTestCaseVariantRepeaterItem, PlannedTestCaseVariant>
	{
		#region Constructor / Destructor

		public PlannedTestCaseVariantRepeaterItemCollection()
		{
		}

		public PlannedTestCaseVariantRepeaterItemCollection( IEnumerable<PlannedTestCaseVariantRepeaterItem> items )
			: base( items )
		{
		}
		
		#endregion // Constructor / Destructor
	}
}
