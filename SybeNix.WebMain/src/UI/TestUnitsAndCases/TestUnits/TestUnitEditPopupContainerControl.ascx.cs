/*
 * Holds one ASPxPopupControl declared in its markup and adds no behaviour of its own; its load
 * handler is empty.
 */
using System;
using DevExpress.Web;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits
{
  public class TestUnitEditPopupContainerControl : CoreLoadUserControl
  {
    #region Markup items
    protected ASPxPopupControl TestUnitEditPopup;

    #endregion // Markup items
    protected void Page_Load(object sender, EventArgs e)
    { }
  }
}
