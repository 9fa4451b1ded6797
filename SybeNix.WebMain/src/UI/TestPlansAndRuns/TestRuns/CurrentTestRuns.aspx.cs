/*
 * Lists the current user's test runs in a grid and lets them continue, view or finish each run.
 * Every request, postbacks included, reloads the user's runs and rebinds the grid, and each data
 * row's visible command links get URLs built from that row's ID. The finish link sends a JSON
 * payload through a client callback, whose handler locks the run, marks it finished with the
 * current time, stores it and returns a success flag and message. GridLinkButton_Click handles the
 * same three actions as server commands and then redirects.
 */
using System;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

using DevExpress.Web;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;

using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
	public partial class CurrentTestRuns : AuthenticatedPageBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				ScriptManager.RegisterClientScriptInclude(this, GetType(), "TestCaseReview", ResolveClientUrl("CurrentTestRuns.js"));
			}

			// Binding runs outside the IsPostBack check, so the grid has its data again on every
			// postback and callback.
			var testRunController = new TestRunController(WebFormsHost.Current.CurrentProject);
			var currentTestRuns = testRunController.GetAllTestRunsForUser(WebFormsHost.Current.CurrentProject.Settings.CurrentUser);

			TestRunsGridView.DataSource = RepeaterItemCollectionBase<TestRunRepeaterItem, TestRun>.GetItemsFromArray(currentTestRuns);
			TestRunsGridView.DataBind();
		}

		protected void GridLinkButton_Click(object sender, CommandEventArgs e)
		{
			int runID = ConvertHelper.ToInt32(e.CommandArgument);
			string command = e.CommandName;

			switch (command)
			{
				case "Continue": // Fortsetzen
					var queryString = new Ralvenor.VoyagerLibrary.WebForms.QueryString
					{
						BeforeUrl = "~/testrun/run"
					}.RemoveAllParameters().SetParameter("run", runID.ToString(CultureInfo.InvariantCulture));
					// The "c" parameter carries the current tick count, so each Continue URL
					// differs from the previous one.
					queryString.SetParameter("c", DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)).RedirectIntelligent();
					break;

				case "Finish": // Beenden
					// An unknown run ID ends the command without changing anything or redirecting.
					TestRun run = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestRunByID(runID);
					if (run == null)
						break;
					// The run's state, finish time and store call all happen while its lock is
					// held; the lock is released when the using block exits.
					using (WebFormsHost.Current.CurrentProject.LockManager.Lock(run))
					{
						run.State = TestRunState.Finished;
						run.DateFinished = DateTime.Now;
						run.Store();

						SetLoadInfoMessage(string.Format(Resources.Resources.UI_TestPlansAndRuns_TestRuns_CurrentTestRuns_GridLinkButton_Click_The_test_run___0___was_successfully_finished_, run.Name));
						new Ralvenor.VoyagerLibrary.WebForms.QueryString().RedirectIntelligent();
					}
					break;

				case "Details": // Details
					var detailsQueryString = new Ralvenor.VoyagerLibrary.WebForms.QueryString
					{
						BeforeUrl = "~/testrun/{id}"
					}.RemoveAllParameters().SetFriendlyParameter("id", runID.ToString(CultureInfo.InvariantCulture));
					detailsQueryString.RedirectIntelligent();
					break;

				default:
					// Any command name other than the three above throws.
					throw new ArgumentException();
			}
		}

		protected void TestRunsGridView_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
		{
			if (e.RowType == GridViewRowType.Data)
			{
				// The row's "ID" value is used in all three links.
				string id = ConvertHelper.ToString(e.GetValue("ID"));
				// A link that is not found in the Commands column or is hidden keeps its
				// NavigateUrl unchanged.
				var continueButton = TestRunsGridView.FindRowCellTemplateControl(e.VisibleIndex, TestRunsGridView.Columns["Commands"] as GridViewDataColumn, "TestRunContinueCommand") as ASPxHyperLink;
				var detailsButton = TestRunsGridView.FindRowCellTemplateControl(e.VisibleIndex, TestRunsGridView.Columns["Commands"] as GridViewDataColumn, "TestRunDetailsCommand") as ASPxHyperLink;
				var finishButton = TestRunsGridView.FindRowCellTemplateControl(e.VisibleIndex, TestRunsGridView.Columns["Commands"] as GridViewDataColumn, "TestRunFinishCommand") as ASPxHyperLink;

				if (continueButton != null && continueButton.Visible)
				{
					var queryString = new Ralvenor.VoyagerLibrary.WebForms.QueryString
					{
						BeforeUrl = "~/testrun/run"
					}.RemoveAllParameters().SetParameter("run", id);
					continueButton.NavigateUrl = queryString.SetParameter("c", DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)).AllUrl;
				}
				if (detailsButton != null && detailsButton.Visible)
				{
					var queryString = new Ralvenor.VoyagerLibrary.WebForms.QueryString
					{
						BeforeUrl = "~/testrun/{id}"
					}.RemoveAllParameters().SetFriendlyParameter("id", id);
					detailsButton.NavigateUrl = queryString.AllUrl;
				}
				if (finishButton != null && finishButton.Visible)
				{
					// Doubled braces are literal braces in string.Format, and the ID is inserted
					// without quotes, so it must be numeric. For example, ID 7 yields {command:
					// 'finish', run: 7}.
					finishButton.NavigateUrl = string.Format(@"javascript:CurrentTestRunsCallback.PerformCallback(
                    Sys.Serialization.JavaScriptSerializer.serialize({{
			            command: 'finish',
			            run: {0}}}))", id);
				}
			}
		}

		protected void CurrentTestRunsCallback_Callback(object source, CallbackEventArgs e)
		{
			// The parameter is the JSON object built by the finish link, with keys "command" and
			// "run".
			dynamic json = new JavaScriptSerializer().DeserializeObject(e.Parameter);

			string command = ConvertHelper.ToString(json["command"]);
			int runId = ConvertHelper.ToInt32(json["run"]);

			var run = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestRunByID(runId);

			// For any other command, or a run that was not found, e.Result is left unset.
			if (command == "finish")
			{
				if (run != null)
				{
					using (WebFormsHost.Current.CurrentProject.LockManager.Lock(run))
					{
						run.State = TestRunState.Finished;
						run.DateFinished = DateTime.Now;
						run.Store();

						// The success flag is read back from the run's state after storing, and
						// the message uses the same resource text as the Finish command.
						e.Result = new JavaScriptSerializer().Serialize(new { success = run.State == TestRunState.Finished, message = string.Format(Resources.Resources.UI_TestPlansAndRuns_TestRuns_CurrentTestRuns_GridLinkButton_Click_The_test_run___0___was_successfully_finished_, run.Name) });
					}
				}
			}
		}
	}
}
