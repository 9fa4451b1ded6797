using System.Collections.Generic;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.RepeaterItems.Reports;

namespace SybeNix.WebMain.UI.MainWindow.Start
{
  public partial class DashboardReportControl : SybeNixUserControlBase
  {
    public void Fill(List<ReportingTreeItemContextMenuStripInformation> reports)
    {
      var beginGroup = true;
      foreach (var current in reports)
      {
        var guid = current.Hash;
        var strName = ConvertHelper.ToString(guid);

        // FindByName dedupes by hash string, so a report repeated in the list, or already in the
        // menu from an earlier Fill, is skipped.
        if (ASPxPopupMenu1.Items.FindByName(strName) == null)
        {
          var item = new MenuItem
          {
            Name = strName,
            Text = current.MenuText,
            NavigateUrl = current.Url,
            Target = "_blank",
            BeginGroup = beginGroup
          };
          ASPxPopupMenu1.Items.Add(item);
          // Only the first entry actually added gets BeginGroup; skipped duplicates leave the flag
          // set for the next new one.
          beginGroup = false;
        }
      }
    }
  }
}
