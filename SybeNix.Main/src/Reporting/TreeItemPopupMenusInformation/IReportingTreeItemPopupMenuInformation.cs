/*
 * Settable image, text and click handler that together describe one popup menu entry.
 */
using System.Drawing;
using DevExpress.XtraBars;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public interface IReportingTreeItemPopupMenuInformation
    {
        Image MenuImage { get; set; }

        string MenuText { get; set; }

        ItemClickEventHandler Handler { get; set; }
    }
}
