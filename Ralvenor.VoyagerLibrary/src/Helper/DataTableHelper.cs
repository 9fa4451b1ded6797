using System.Data;

namespace Ralvenor.VoyagerLibrary.Core.Data
{
    public static class DataTableHelper
    {
        /// <summary>
        /// Removes the column where the collection allows it (not while a constraint or expression uses it); true when it did.
        /// </summary>
        public static bool TryRemove(DataColumnCollection columns, DataColumn column)
        {
            if (!columns.CanRemove(column)) return false;
            columns.Remove(column);
            return true;
        }
    }
}
