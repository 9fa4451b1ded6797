/*
 * Lists the attachments of a planned test case result item and lets the user upload new ones. The
 * item can be set directly. Otherwise it is requested from the host through
 * NeedPlannedTestCaseResultItem the first time it is read, and both the upload handler and the
 * data source read it that way. ReadOnly hides the upload panel and the grid's "Actions" column
 * together.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class TestResultAttachmentsControl : SybeNixUserControlBase
	{
		private PlannedTestCaseResultItem _plannedTestCaseResultItem;

		public PlannedTestCaseResultItem PlannedTestCaseResultItem
		{
			get
			{
				// The event is raised only while no item is stored; a handler is expected to
				// assign the property, otherwise null is returned.
				if (this._plannedTestCaseResultItem == null)
				{
					this.invokeNeedPlannedTestCaseResultItem();
				}

				return this._plannedTestCaseResultItem;
			}

			set { this._plannedTestCaseResultItem = value; }
		}

		public bool ReadOnly
		{
			get { return !this.UploadPanel.Visible; }

			set { this.AttachmentsGridView.Columns["Actions"].Visible = this.UploadPanel.Visible = !value; }
		}

		public event EventHandler NeedPlannedTestCaseResultItem;

		#region Event Handlers

		protected void Page_Load(object sender, EventArgs e)
		{
			ScriptManager.RegisterClientScriptInclude(this, GetType(), "TestResultAttachmentsControlScript", ResolveClientUrl("TestResultAttachmentsControl.ascx.js.axd"));
		}

		protected void UploadControl_FilesUploadComplete(object sender, EventArgs e)
		{
			// Only the first uploaded file is imported, and it is attached to the current result
			// item.
			if (this.UploadAttachment.UploadedFiles.Length > 0)
				WebFormsHost.Current.CurrentProject.AttachmentManager.ImportFile(this.UploadAttachment.UploadedFiles[0].FileBytes, this.UploadAttachment.UploadedFiles[0].FileName, this.PlannedTestCaseResultItem);
		}

		protected void AttachmentsDataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
		{
			// On the first render the select is cancelled, so the grid loads attachments only on
			// postbacks, passing the item as the "ptcri" parameter.
			if (this.IsPostBack)
				e.InputParameters["ptcri"] = this.PlannedTestCaseResultItem;
			else
				e.Cancel = true;
		}

		#endregion

		private void invokeNeedPlannedTestCaseResultItem()
		{
			EventHandler handler = this.NeedPlannedTestCaseResultItem;
			// The event is raised with null event arguments.
			if (handler != null) handler(this, null);
		}
	}
}
