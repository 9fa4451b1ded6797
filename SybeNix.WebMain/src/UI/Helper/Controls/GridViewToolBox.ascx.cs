/*
 * Toolbar for a grid found by the control ID kept in view state. It is visible only when that ID
 * is set, a project with a current user is open, and the user's EnableGridCustomizing setting is
 * true (or its default when unset). Before rendering it emits client script that toggles the
 * grid's customization window and relabels the toggle link, and it wires the grid's close-up event
 * to that script. The reset button clears the grid's saved layout and redirects.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.Controls
{
    public partial class GridViewToolBox : SybeNixUserControlBase
    {
        public string AttachToGridControlID
        {
            // Kept in ViewState so the attachment survives postbacks without being set again.
            get { return ViewState["AttachToGridControlID"] as string; }
            set { ViewState["AttachToGridControlID"] = value; }
        }

        /// <summary>
        /// Searches the page on every access, and the direct cast throws if the found control is
        /// some other type.
        /// </summary>
        private PersistentStateGridView gridView
        {
            get
            {
                var gridView = (PersistentStateGridView)Page.FindControlExtended(Page,
                    AttachToGridControlID);
                return gridView;
            }
        }

        private static User getUser()
        {
            var project = WebFormsHost.Current.CurrentProject;
            return project == null ? null : project.Settings.CurrentUser;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var user = getUser();
            // The setting is parsed with a fallback to
            // DefaultKnownUserSettingValues.EnableGridCustomizing. With no open project, getUser
            // returns null and the toolbox hides.
            Visible = !string.IsNullOrEmpty(AttachToGridControlID)
                      && user != null
                      && ConvertHelper.ToBoolean(user.DynamicSettings[KnownUserWebSettingKeys.EnableGridCustomizing],
                          DefaultKnownUserSettingValues.EnableGridCustomizing);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (gridView != null)
            {
                if (string.IsNullOrEmpty(gridView.ClientInstanceName))
                {
                    throw new Exception("Please provide a 'ClientInstanceName' for the grid view.");
                }

                // In the script, {0} is the grid's client instance name and {1} is the link's
                // client ID, which prefixes every function name. {2} is the label shown while the
                // window is open and {3} the label while it is closed. Doubled braces stay literal
                // for string.Format.
                var script = string.Format(
                    @"
						function {1}_Click(s, e) {{
							if({0}.IsCustomizationWindowVisible())
								{0}.HideCustomizationWindow();
							else 
								{0}.ShowCustomizationWindow();
							{1}_UpdateButtonText();    
						}}

						function {1}_grid_CustomizationWindowCloseUp(s, e) {{
							{1}_UpdateButtonText();
						}}

						function {1}_UpdateButtonText() {{
							var text = 
									{0}.IsCustomizationWindowVisible() 
										? '{2}' 
										: '{3}';
							{1}.innerHTML = text;
						}}

						// --
						",
                    gridView.ClientInstanceName,
                    ShowHideToolboxControl.ClientID,
                    Resources.Resources.UI_Helper_Controls_GridViewToolBox_OnPreRender_Anpassen_Fenster_ausblenden,
                    Resources.Resources.UI_Helper_Controls_GridViewToolBox_OnPreRender_Anpassen_Fenster_einblenden);

                // The key includes this control's ClientID, so two toolboxes on one page register
                // separate script blocks.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), ClientID + "Toolbox", script, addScriptTags: true);

                ShowHideToolboxControl.Attributes["onclick"] = 
                    string.Format("{0}_Click();", ShowHideToolboxControl.ClientID);

                // Closing the window from the grid itself also refreshes the link text, keeping it
                // in step with the window state.
                gridView.ClientSideEvents.CustomizationWindowCloseUp =
                    string.Format("{0}_grid_CustomizationWindowCloseUp", ShowHideToolboxControl.ClientID);
            }
            base.OnPreRender(e);
        }

        protected void ResetLayoutControl_Click(object sender, EventArgs e)
        {
            // Clears the grid's stored client layout, then redirects through a new QueryString.
            gridView.ResetClientLayout();
            new Ralvenor.VoyagerLibrary.WebForms.QueryString().Redirect();
        }
    }
}
