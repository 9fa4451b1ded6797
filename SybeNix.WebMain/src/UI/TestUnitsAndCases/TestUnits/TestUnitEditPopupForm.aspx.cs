/*
 * Edits a test unit's title in a popup page. The unit and its parent are resolved from the route
 * or the request, and an unknown unit ID yields a new unit under the requested parent. The first
 * non-callback request fills in the title and parent path. OK checks for a non-blank title, stores
 * it trimmed, broadcasts the change to all SignalR tree clients and asks the parent window to hide
 * the popup. A project feature flag gates the page.
 */
using System;
using DevExpress.Web;
using Microsoft.AspNet.SignalR;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.UI.Entrance;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits
{
  public class TestUnitEditPopupForm : AuthenticatedPageBase
  {
    #region Markup items
    protected ASPxSplitter MS;
    protected SplitterContentControl SplitterContentControl3;
    protected System.Web.UI.WebControls.Localize Localize1;
    protected System.Web.UI.WebControls.Label VisualPathControl;
    protected System.Web.UI.WebControls.Localize Localize2;
    protected ASPxTextBox TitleControl;
    protected SplitterContentControl SplitterContentControl4;
    protected ASPxButton OKButton;
    protected ASPxButton CancelButton;
    #endregion // Markup items

    protected void Page_Load(object sender, EventArgs e)
    {
      // Without the test unit editing feature, the request is redirected and the rest of the load
      // is skipped.
      if (!ProjectFeatureChecker.AllowEditingTestUnits)
      {
        var qs = new QueryString { BeforeUrl = "~/" };
        qs.Redirect();
        return;
      }
      // Controls are filled only on the first GET, so a posted title is not overwritten.
      if (!IsPostBack && !IsCallback)
      {
        fillItemToControls();
        TitleControl.Focus();
      }
    }

    TestUnit getTestUnit()
    {
      // The route value TestUnitID is preferred; the request collection supplies it only when the
      // route has none.
      object o = Page.RouteData.Values["TestUnitID"] ?? Request["TestUnitID"];
      int testUnitID = ConvertHelper.ToInt32(o);
      TestUnit testUnit = WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(testUnitID);
      if (testUnit == null)
      {
        testUnit = WebFormsHost.Current.CurrentProject.TestUnitManager.CreateNewTestUnit();
        // Passing false keeps getParentTestUnitID from calling back into getTestUnit, which would
        // otherwise loop between the two.
        testUnit.ParentID = getParentTestUnitID(false);
      }
      return testUnit;
    }

    /// <summary>
    /// With allowRecurse true and no positive ParentTestUnitID in the route or request, the parent
    /// comes from the unit being edited. For example, TestUnitID=5 with no parent value returns the
    /// ParentID of unit 5. When neither source gives a parent, the result is 0.
    /// </summary>
    private int getParentTestUnitID(bool allowRecurse)
    {
      object o = Page.RouteData.Values["ParentTestUnitID"] ?? Request["ParentTestUnitID"];
      int parentTestUnitID = ConvertHelper.ToInt32(o);
      if (parentTestUnitID > 0)
        return parentTestUnitID;

      TestUnit testUnit = allowRecurse ? getTestUnit() : null;
      if (testUnit != null)
        return testUnit.ParentID;

      return 0;
    }

    void fillItemToControls()
    {
      TestUnit testUnit = getTestUnit();
      if (testUnit != null)
        TitleControl.Text = testUnit.Title;
      TestUnit parent = WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(getParentTestUnitID(true));
      // When no unit exists for the parent ID, as with 0, the label Root is shown.
      VisualPathControl.Text = parent == null ? "Root" : parent.VisualPath;
    }

    bool checkValidate(ref string errorMessage)
    {
      // A title made only of whitespace counts as empty.
      if (TitleControl.Text.Trim().Length > 0)
        return true;

      errorMessage += "Please enter a title." + PageBase.ErrorTextSeparator;
      return false;
    }

    protected void OKButton_Click(object sender, EventArgs e)
    {
      string errorMessage = string.Empty;
      if (checkValidate(ref errorMessage))
      {
        // The unit is resolved again here, so a new unit is created at this point and receives the
        // trimmed title.
        TestUnit testUnit = getTestUnit();
        testUnit.Title = TitleControl.Text.Trim();
        // A new unit takes a new item's order position, as the runtime makes a unit elsewhere.
        if (testUnit.IsEmpty)
          testUnit.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
        testUnit.Store();
        notifyTreeToUpdateTestUnit(testUnit.ID, testUnit.ID + "_" + testUnit.UniqueID);
        // The script calls hideTestUnitEditPopup on the parent window, so this works only when the
        // page is framed by a parent that defines that function.
        ClientScript.RegisterStartupScript(GetType(), "CloseOnLoad", "window.parent.hideTestUnitEditPopup();", true);
      }
      else
        ErrorText = errorMessage + PageBase.ErrorTextSeparator;
    }

    static void notifyTreeToUpdateTestUnit(int testUnitID, string nodeKey)
    {
      // Sends through the same hub as the test case tree, to every connected client, with a node
      // key of the ID and UniqueID joined by an underscore.
      IHubContext context = GlobalHost.ConnectionManager.GetHubContext<TestCaseTreeHub>();

      context.Clients.All.notifyTreeToUpdateTestUnit(testUnitID, nodeKey);
    }
  }
}
