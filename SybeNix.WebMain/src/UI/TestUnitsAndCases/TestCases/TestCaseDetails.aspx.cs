/*
 * Loads one test case into DisplayTestCaseControl. On the first request only, not on postbacks, it
 * converts the route value id to an int, fetches that case from the current project's
 * TestCaseManager and passes it to CoreLoad.
 */
using System;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
  public class TestCaseDetails : AuthenticatedPageBase
  {
    #region Markup items
    protected DisplayTestCaseControl DisplayTestCaseControl;
    #endregion // Markup items

    protected void Page_Load(object sender, EventArgs e)
    {
      if (!IsPostBack)
        initialize();
    }

    void initialize()
    {
      object o = Page.RouteData.Values["id"];
      int testCaseID = ConvertHelper.ToInt32(o);
      DisplayTestCaseControl.CoreLoad(WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(testCaseID));
    }
  }
}
