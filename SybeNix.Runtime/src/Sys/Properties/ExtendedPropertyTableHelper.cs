using System.Data;

namespace SybeNix.Runtime.Code.Sys.Properties
{
    /// <summary>
    /// Reads back a property table from the two-column Name/Value table that GetSummaryAsTable writes.
    /// </summary>
    public static class ExtendedPropertyTableHelper
    {
        public static ExtendedPropertyTable FromDataTable(DataTable table)
        {
            var result = new ExtendedPropertyTable();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    result[(string)row["Name"]] = row["Value"] is System.DBNull ? null : row["Value"];
                }
            }
            return result;
        }
    }
}
