using SybeNix.Main.AppHost;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

namespace SybeNix.Main.Main.RightArea.Dashboard.Common
{
    /// <summary>
    /// Double-clicking a row of a dashboard's cumulated grid opens the row's test result for editing.
    /// </summary>
    public static class DashboardHelper
    {
        public static void AddCumulatedRowInfoDoubleClickHandler(RowInformation rowInfo)
        {
            rowInfo.DoubleClick.Add((sender, e) => editResultItem((RowInformation)sender));
        }

        private static void editResultItem(RowInformation rowInfo)
        {
            var item = rowInfo.ResultItem?.RealResultItem;
            if (item == null)
            {
                return;
            }
            using (var form = new PlannedTestCaseResultItemEditForm())
            {
                form.PlannedTestCaseResultItem = item;
                // OK stores the result (the form itself protects finished runs); any other answer drops the changes.
                if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    if (!form.IsReadOnly)
                        item.Store(null);
                }
                else
                {
                    item.Reload();
                }
            }
        }
    }
}
