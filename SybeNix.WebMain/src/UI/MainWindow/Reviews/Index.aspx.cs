/*
 * Code-behind of the reviews page: it registers the review script and, on a details panel
 * callback, loads the selected test case into the top and bottom display controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Microsoft.AspNet.FriendlyUrls;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.WebMain.UI.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
	public partial class Index : AuthenticatedPageBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			ScriptManager.RegisterClientScriptInclude(this, GetType(), "TestCaseReview",
				ResolveClientUrl("TestCaseReview.js"));
		}

		protected void DetailsPanel_DetailsPanelCallback(object sender, CallbackEventArgsBase e)
		{
			var selectedKey = e.Parameter;
			// The callback parameter is the selected key, read as the test case ID.
			var id = ConvertHelper.ToInt32(selectedKey);
			var testCase = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(id);
			DisplayTestCaseControlTop.CoreLoad(testCase);
			DisplayTestCaseControlBottom.CoreLoad(testCase);
		}
	}
}
