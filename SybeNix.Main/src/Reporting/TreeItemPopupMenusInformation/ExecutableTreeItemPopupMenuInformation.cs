/*
 * Holds the image, text and click handler of a reporting tree popup menu entry that has no role or
 * permission requirements.
 */
using DevExpress.XtraBars;
using System.Drawing;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public class ExecutableTreeItemPopupMenuInformation : IReportingTreeItemPopupMenuInformation
    {
        public Image MenuImage { get; set; }
        public string MenuText { get; set; }
        public ItemClickEventHandler Handler { get; set; }
    }
}
