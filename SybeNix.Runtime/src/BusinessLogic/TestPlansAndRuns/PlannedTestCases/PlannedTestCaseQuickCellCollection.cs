/*
 * Holds planned quick cells, sorted once at construction. It builds an ID-based change key and
 * finds a cell by style field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public class PlannedTestCaseQuickCellCollection : DBObjectCollectionBase<PlannedTestCaseQuickCell>
    {
        public PlannedTestCaseQuickCellCollection(IEnumerable<PlannedTestCaseQuickCell> collection)
                : base(collection, true)
        {
            Sort();
        }

        /// <summary>
        /// Example: cells 10 and 12 give "10-12-", which depends on their order; an empty
        /// collection gives "".
        /// </summary>
        public string CalculateHash()
        {
            var builder = new StringBuilder();
            foreach (var cell in this)
            {
                builder.Append(cell.ID);
                builder.Append('-');
            }

            return builder.ToString();
        }
        /// <summary>
        /// Throws ArgumentNullException for an empty field as well as for null. It returns the
        /// first match, or null when none matches.
        /// </summary>
        public PlannedTestCaseQuickCell GetCellForStyleField(QuickStyleField styleField)
        {
            if (styleField == null || styleField.IsEmpty)
            {
                throw new System.ArgumentNullException(nameof(styleField));
            }

            return this.FirstOrDefault(c => c.QuickStyleFieldID == styleField.ID);
        }
    }
}
