/*
 * Search page that shows details for whichever result is focused in SearchControl. Page_Load
 * registers the page's Search.js script. The details panel callback reads
 * SearchControl.SelectedObject and picks a display control by the result's table name. A test unit
 * or test case is passed to the new control through CoreLoad, and a test case variant shows its
 * parent test case. When nothing is selected, a placeholder control is added instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Microsoft.AspNet.FriendlyUrls;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMain.UI.MainWindow.Search
{
	public partial class Index : AuthenticatedPageBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// The include is registered under the key "TestCaseReview", and ScriptManager emits a
			// given key only once per page.
			ScriptManager.RegisterClientScriptInclude(this, GetType(), "TestCaseReview",
				ResolveClientUrl("Search.js"));
		}

		protected void detailsPanelCallback(object sender, CallbackEventArgsBase e)
		{
			doHandleDetailsPanelCallback();
		}

		private void doHandleDetailsPanelCallback()
		{
			var selectedObject = SearchControl.SelectedObject;
			if (selectedObject == null)
			{
				// With no focused result, the placeholder fills the panel and the return skips the
				// table name checks.
				var c =
					LoadControl("~/UI/Helper/Controls/NoDataToDisplay.ascx");
				DetailsPanel.Controls.Add(c);
				return;
			}
			// The table name is lowered first, so "TestSuits" and "testsuits" both match; a name
			// that matches none of the three branches leaves the panel empty.
			if (selectedObject.TableName.ToLowerInvariant() == "testsuits")
			{
				var item = WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(selectedObject.ID);
				var control =
					(CoreLoadUserControl)
						LoadControl("~/UI/TestUnitsAndCases/TestUnits/DisplayTestUnitControl.ascx");
				control.CoreLoad(item);
				DetailsPanel.Controls.Add(control);
				return;
			}

			if (selectedObject.TableName.ToLowerInvariant() == "testcases")
			{
				var control =
					(CoreLoadUserControl)LoadControl("~/UI/TestUnitsAndCases/TestCases/DisplayTestCaseControl.ascx");
				var testCase = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(selectedObject.ID);
				control.CoreLoad(testCase);
				DetailsPanel.Controls.Add(control);
				return;
			}

			// Variants have no display control of their own here, so the variant's TestCase is
			// loaded into the test case display control.
			if (selectedObject.TableName.ToLowerInvariant() == "testcasevariants")
			{
				var control =
					(CoreLoadUserControl)LoadControl("~/UI/TestUnitsAndCases/TestCases/DisplayTestCaseControl.ascx");
				var variant = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseVariantByID(selectedObject.ID);
				control.CoreLoad(variant.TestCase);
				DetailsPanel.Controls.Add(control);
			}
		}
	}
}
