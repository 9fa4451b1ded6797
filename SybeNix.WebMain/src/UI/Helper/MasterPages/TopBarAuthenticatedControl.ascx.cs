/*
 * Top bar for logged-in users that shows the current project, an optional remote-support link and
 * the user's name as a tooltip. On first load it chooses between a plain project label and a link
 * that opens a popup for switching projects. The popup's callback panel binds all available
 * projects to a grid. Choosing a project, through a row link or a focused-row change, sends the
 * browser to "~/login" with the project in parameter "p".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.Code.UI.MainTreeItems;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class TopBarAuthenticatedControl : SybeNixUserControlBase
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected HyperLink HyperLink1;
        protected HyperLink RemoteSupportLink;
        protected HyperLink HyperLink2;
        protected Label ProjectLabel;
        protected ASPxHyperLink ChangeProjectLink;
        protected ASPxPopupControl ChangeProjectPopupControl;
        protected PopupControlContentControl PopupControlContentControl;
        protected ASPxCallbackPanel ChangeProjectPopUpCallbackPanel;
        protected PanelContent PanelContent1;
        protected ASPxGridView ChangeProjectContentGridView;

        /// <summary>
        /// First load has three cases. With no project, both label and link are hidden. With more
        /// than one available project, the name appears on the change-project link. Otherwise, with
        /// zero or one available, it appears as a plain label.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = WebFormsHost.Current.CurrentProject;
                if (project == null)
                {
                    this.ChangeProjectLink.Visible = false;
                    this.ProjectLabel.Visible = false;
                }
                else if (WebFormsHost.Current.AllAvailableProjects.Length > 1)
                {
                    this.ChangeProjectLink.Text = project.ProjectName;
                    this.ChangeProjectLink.Visible = true;
                    this.ProjectLabel.Visible = false;
                }
                else
                {
                    this.ProjectLabel.Text = project.ProjectName;
                    this.ChangeProjectLink.Visible = false;
                    this.ProjectLabel.Visible = true;
                }

                // The allowRemoteSupport setting goes through ConvertHelper.ToBoolean, and only a
                // true result shows the link. Only then is the host asked for the support URL.
                bool allowRemoteSupport = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["allowRemoteSupport"]);
                if (allowRemoteSupport)
                {
                    this.RemoteSupportLink.Visible = true;
                    RemoteSupportLink.NavigateUrl = WebFormsHost.Current.GetRemoteSupportUrl();
                }
                else
                {
                    this.RemoteSupportLink.Visible = false;
                }
            }

            // Runs on every request, postbacks included, unlike the block above. The tooltip is
            // set only when both a current project and its current user exist.
            if (WebFormsHost.Current.CurrentProject != null && WebFormsHost.Current.CurrentProject.Settings.CurrentUser != null)
                this.HyperLink2.ToolTip = WebFormsHost.Current.CurrentProject.Settings.CurrentUser.NameIntelli;
        }

        /// <summary>
        /// Projects are fetched and bound inside the panel's callback, so the list is only loaded
        /// when the popup calls back.
        /// </summary>
        protected void ChangeProjectPopUpCallbackPanel_CallBack(object sender, DevExpress.Web.CallbackEventArgsBase e)
        {
            Project[] projects = WebFormsHost.Current.AllAvailableProjects;
            this.ChangeProjectContentGridView.DataSource = projects;
            this.ChangeProjectContentGridView.DataBind();
        }

        /// <summary>
        /// Reads BaseFolderPathFlat from the focused row. If the value is non-empty, sets the
        /// response's redirect location to "~/login" with "p" set to that path, passed through
        /// RedirectIntelligent. A null or empty value leaves the response untouched.
        /// </summary>
        protected void ChangeProjectContentGridView_Changed(object sender, EventArgs e)
        {
            object projectPath = this.ChangeProjectContentGridView.GetRowValues(this.ChangeProjectContentGridView.FocusedRowIndex, "BaseFolderPathFlat");
            string foundPath = ConvertHelper.ToString(projectPath);
            if (!string.IsNullOrEmpty(foundPath))
            {
                this.Response.RedirectLocation = new QueryString
                                                         {
                                                             BeforeUrl = "~/login"
                                                         }.SetParameter("p", foundPath).RedirectIntelligent().AllUrl;
            }
        }

        /// <summary>
        /// For each data row, finds the "Link" control in the Name column template. It points that
        /// link at "~/login" with "p" set to the row's UniqueID and "sp" set to "true". Non-data
        /// rows, and rows where the control is not found, stay as they are.
        /// </summary>
        protected void ChangeProjectContentGridView_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            if (e.RowType == GridViewRowType.Data)
            {
                ASPxHyperLink changeProjectLink = this.ChangeProjectContentGridView.FindRowCellTemplateControl(e.VisibleIndex, this.ChangeProjectContentGridView.Columns["Name"] as GridViewDataColumn, "Link") as ASPxHyperLink;
                string id = ConvertHelper.ToString(e.GetValue("UniqueID"));

                if (changeProjectLink != null)
                {
                    changeProjectLink.NavigateUrl = new QueryString
                                                        {
                                                            BeforeUrl = "~/login"
                                                        }.SetParameter("p", id).SetParameter("sp", "true").AllUrl;
                }
            }
        }
    }
}
