/*
 * Holds the cells of one result item detail. When built from a sequence it sorts right away, and
 * it can find the cell that belongs to a given quick style field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseResultItemDetailCellCollection : DBObjectCollectionBase<PlannedTestCaseResultItemDetailCell>
	{
		#region Constructors

		public PlannedTestCaseResultItemDetailCellCollection()
		{
			/* nothing in here */
		}

		public PlannedTestCaseResultItemDetailCellCollection(IEnumerable<PlannedTestCaseResultItemDetailCell> collection)
			: base(collection, true)
		{
			this.Sort();
		}

		#endregion Constructors

		#region Public Methods

		public PlannedTestCaseResultItemDetailCell GetCellForStyleField(QuickStyleField styleField)
		{
			// A null or empty style field throws ArgumentNullException. Otherwise it returns the
			// first cell with a matching field ID, or null, which EnsureCells uses to decide that
			// a cell must be created.
			if (styleField == null || styleField.IsEmpty) throw new ArgumentNullException();
			return this.FirstOrDefault(c => c.QuickStyleFieldID == styleField.ID);
		}

		#endregion Public Methods
	}
}
