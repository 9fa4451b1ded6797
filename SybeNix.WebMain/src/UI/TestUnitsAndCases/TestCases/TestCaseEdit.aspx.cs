/*
 * Edits a test case through six child controls placed in a page control. All six children are
 * given the case, and five of them also get its primary variant and a test unit ID; each child
 * then either fills its inputs from the case or writes its inputs back into it. On the first
 * non-callback request the page resolves or creates the case and has every child fill itself, so
 * later postbacks keep the values the user posted. OK validates the children, resolves the case
 * again and reconnects them so they write into it, then stores the case. It then broadcasts the
 * change to every SignalR tree client and closes the window. A project feature flag gates the
 * whole page.
 */
using System;
using System.Web.UI;
using DevExpress.Web;
using Microsoft.AspNet.SignalR;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.Entrance;
using SybeNix.WebMain.UI.Helper.MasterPages;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
  public class TestCaseEdit : AuthenticatedPageBase
  {
    #region Markup items
    protected ASPxPageControl TabControl;
    protected ContentControl ContentControl1;
    protected TestCaseEditTestCaseControl TestCaseEditTestCaseControl;
    protected ContentControl ContentControl2;
    protected TestCaseEditDescriptionControl TestCaseEditDescriptionControl;
    protected ContentControl ContentControl3;
    protected TestCaseEditAttachmentsControl TestCaseEditAttachmentsControl;
    protected ContentControl ContentControl4;
    protected TestCaseEditAttributesControl TestCaseEditAttributesControl;
    protected ContentControl ContentControl5;
    protected TestCaseEditReviewControl TestCaseEditReviewControl;
    protected ContentControl ContentControl6;
    protected TestCaseEditInformationControl TestCaseEditInformationControl;
    protected ASPxButton OKButton;
    protected ASPxButton CancelButton;
    #endregion // Markup items

    protected void Page_Load(object sender, EventArgs e)
    {
      // When the project does not allow editing test cases, the page redirects through a
      // QueryString whose BeforeUrl is the app root. The return keeps the rest of the load from
      // running should Redirect come back.
      if (!ProjectFeatureChecker.AllowEditingTestCases)
      {
        var qs = new QueryString{BeforeUrl = "~/"};
        qs.Redirect();
        return;
      }
      Master.Splitter.EnableHierarchyRecreation = true;
      // This runs on every request, postbacks included, because a script include registered with
      // ScriptManager lasts only for the response being built.
      initialize();
      // Filling the children only on the first GET lets posted values survive a postback.
      // Callbacks are skipped as well, so an in-page callback does not reset the user's edits.
      if (!IsPostBack && !IsCallback)
        conntectChildControls();
      Master.FooterVisible = true;
      Master.FooterHeight = new System.Web.UI.WebControls.Unit("40px");
    }

    void initialize()
    {
      // Registers the page's own script, served from the TestCaseEdit.aspx.js.axd URL resolved
      // relative to this page.
      ScriptManager.RegisterClientScriptInclude(this, GetType(), "PerformTests", ResolveClientUrl("TestCaseEdit.aspx.js.axd"));
    }

    /// <summary>
    /// Resolves the route value id to a case. When no case exists for it, a new one is created and
    /// given the unit from getTestUnitID. Each call asks the manager again, so OK writes into the
    /// case returned at that point.
    /// </summary>
    TestCase getTestCase()
    {
      object o = Page.RouteData.Values["id"];
      int id = ConvertHelper.ToInt32(o);
      TestCase tc = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(id);
      if (tc == null)
      {
        tc = WebFormsHost.Current.CurrentProject.TestCaseManager.CreateNewTestCase();
        tc.TestUnitID = getTestUnitID();
      }
      return tc;
    }

    int getTestUnitID()
    {
      // The route value unit wins, and only when it is null does the request collection supply
      // unit. For example, no route value and ?unit=7 gives 7.
      object o = Page.RouteData.Values["unit"] ?? Request["unit"];
      int testUnitID = ConvertHelper.ToInt32(o);
      if (testUnitID > 0)
        return testUnitID;

      // Without a positive unit ID, the unit falls back to that of the existing case named by the
      // route id, and to 0 when no such case exists.
      TestCase tc = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(ConvertHelper.ToInt32(Page.RouteData.Values["id"]));
      if (tc != null)
        return tc.TestUnitID;
      
      return 0;
    }

    void conntectChildControls()
    {
      TestCase testCase = getTestCase();
      // PrimaryVariant may be null here; only OK substitutes a newly created variant for it.
      TestCaseVariant tcv = testCase.PrimaryVariant;
      doConnectChildControls(testCase, tcv, getTestUnitID());
      // Filling starts only after every child is connected, since FillItemToControls works on the
      // associated case, variant and unit ID.
      TestCaseEditAttachmentsControl.FillItemToControls();
      TestCaseEditAttributesControl.FillItemToControls();
      TestCaseEditDescriptionControl.FillItemToControls();
      TestCaseEditInformationControl.FillItemToControls();
      TestCaseEditReviewControl.FillItemToControls();
      TestCaseEditTestCaseControl.FillItemToControls();
    }

    void doConnectChildControls(TestCase testCase, TestCaseVariant variant, int testUnitID)
    {
      // Sets the shared state the children work on. TestCaseEditReviewControl receives only the
      // case.
      TestCaseEditAttachmentsControl.AssociatedTestCase = testCase;
      TestCaseEditAttributesControl.AssociatedTestCase = testCase;
      TestCaseEditDescriptionControl.AssociatedTestCase = testCase;
      TestCaseEditInformationControl.AssociatedTestCase = testCase;
      TestCaseEditReviewControl.AssociatedTestCase = testCase;
      TestCaseEditTestCaseControl.AssociatedTestCase = testCase;
      TestCaseEditAttachmentsControl.AssociatedTestCaseVariant = variant;
      TestCaseEditAttributesControl.AssociatedTestCaseVariant = variant;
      TestCaseEditDescriptionControl.AssociatedTestCaseVariant = variant;
      TestCaseEditInformationControl.AssociatedTestCaseVariant = variant;
      TestCaseEditTestCaseControl.AssociatedTestCaseVariant = variant;
      TestCaseEditAttachmentsControl.AssociatedTestUnitID = testUnitID;
      TestCaseEditAttributesControl.AssociatedTestUnitID = testUnitID;
      TestCaseEditDescriptionControl.AssociatedTestUnitID = testUnitID;
      TestCaseEditInformationControl.AssociatedTestUnitID = testUnitID;
      TestCaseEditTestCaseControl.AssociatedTestUnitID = testUnitID;
    }

    bool checkValidate(ref string errorMessage)
    {
      // The && chain stops at the first child that fails, so only the children up to and including
      // that one can have added to errorMessage.
      return TestCaseEditAttachmentsControl.CheckValidate(ref errorMessage)
             && TestCaseEditAttributesControl.CheckValidate(ref errorMessage)
             && TestCaseEditDescriptionControl.CheckValidate(ref errorMessage)
             && TestCaseEditInformationControl.CheckValidate(ref errorMessage)
             && TestCaseEditTestCaseControl.CheckValidate(ref errorMessage);
    }

    protected void OKButton_Click(object sender, EventArgs e)
    {
      string errorMessage = string.Empty;
      // On failure, the collected messages plus one more separator go to ErrorText, and nothing is
      // stored.
      if (checkValidate(ref errorMessage))
      {
        // The case and variant are resolved again and the children reconnected, so
        // FillControlsToItem writes the posted values into the very objects stored below. The unit
        // ID now comes from the case itself, which getTestCase has already set for a new case.
        TestCase testCase = getTestCase();
        TestCaseVariant variant = testCase.PrimaryVariant ?? WebFormsHost.Current.CurrentProject.TestCaseManager.CreateNewTestCaseVariant();
        doConnectChildControls(testCase, variant, testCase.TestUnitID);
        TestCaseEditAttachmentsControl.FillControlsToItem();
        TestCaseEditAttributesControl.FillControlsToItem();
        TestCaseEditDescriptionControl.FillControlsToItem();
        TestCaseEditInformationControl.FillControlsToItem();
        TestCaseEditReviewControl.FillControlsToItem();
        TestCaseEditTestCaseControl.FillControlsToItem();
        // A new case gets its variants and a new item's order position, as the runtime makes a case elsewhere.
        if (testCase.IsEmpty)
        {
          testCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestCase));
          TestCaseController.CreateDefaultVariants(testCase, testCase.TestUnit.EffectiveDefaultTestVariantPreset);
        }
        testCase.Store();
        variant.TestCase = testCase;
        // The node key joins ID and UniqueID with an underscore; for example, ID 42 gives 42_
        // followed by the UniqueID.
        notifyTreeToUpdateTestCase(testCase.ID, testCase.ID + "_" + testCase.UniqueID);
        // The startup script closes the browser window once the response loads.
        Page.ClientScript.RegisterStartupScript(GetType(), "CloseOnLoad", "window.close();", true);
      }
      else
        ErrorText = errorMessage + PageBase.ErrorTextSeparator;
    }

    /// <summary>
    /// Uses the TestCaseTreeHub context to send to all connected clients, not only the one that
    /// saved.
    /// </summary>
    static void notifyTreeToUpdateTestCase(int testCaseID, string nodeKey)
    {
      IHubContext context = GlobalHost.ConnectionManager.GetHubContext<TestCaseTreeHub>();

      context.Clients.All.notifyTreeToUpdateTestCase(testCaseID, nodeKey);
    }

    /// <summary>
    /// Hides Page.Master behind a cast to AuthenticatedCleanMasterPage, which exposes Splitter and
    /// the footer settings. The cast throws InvalidCastException if the page runs under any other
    /// master page type.
    /// </summary>
    public AuthenticatedCleanMasterPage Master
    {
      get { return (AuthenticatedCleanMasterPage) base.Master; }
    }
  }
}
