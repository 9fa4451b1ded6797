/*
 * Extends the DevExpress grid view so that each user's column layout and some grid options carry
 * over between visits, stored in the user's DynamicSettings. On the first, non-postback request,
 * OnInit restores the saved layout and applies the filter-row and drag-drop settings. After sort
 * and column-move callbacks, the current layout is saved and flushed. The controlling flags live
 * in ViewState so they survive postbacks, and settings are keyed by page and grid client IDs, so
 * grids on different pages keep separate layouts.
 */
using System.ComponentModel;
using DevExpress.Web;

using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.Code.UI
{
    public class PersistentStateGridView : ASPxGridView
    {
        /// <summary>
        /// Stays false until a stored layout has actually been loaded; a missing or empty stored
        /// layout leaves it false.
        /// </summary>
        public bool HasRestored
        {
            get { return ConvertHelper.ToBoolean(ViewState["HasRestored"], false); }
            set { ViewState["HasRestored"] = value; }
        }

        /// <summary>
        /// This flag and the two below read as true when ViewState holds no value.
        /// </summary>
        [DefaultValue(true)]
        public bool WantSaveRestoreClientLayout
        {
            get { return ConvertHelper.ToBoolean(ViewState["WantSaveRestoreClientLayout"], true); }
            set { ViewState["WantSaveRestoreClientLayout"] = value; }
        }

        [DefaultValue(true)]
        public bool WantSaveRestoreFilterSettings
        {
            get { return ConvertHelper.ToBoolean(ViewState["WantSaveRestoreFilterSettings"], true); }
            set { ViewState["WantSaveRestoreFilterSettings"] = value; }
        }

        [DefaultValue(true)]
        public bool AllowCentralItemsPerPageConfiguration
        {
            get { return ConvertHelper.ToBoolean(ViewState["AllowCentralItemsPerPageConfiguration"], true); }
            set { ViewState["AllowCentralItemsPerPageConfiguration"] = value; }
        }

        private string basePersistKey
        {
            // Page and grid client IDs joined by a dot, e.g. page "ctl00" and grid "grid1" give
            // "ctl00.grid1", and the layout key "ctl00.grid1.ClientLayout".
            get { return string.Format("{0}.{1}", Page.ClientID, ClientID); }
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            // Restored only on the first request, so a postback does not overwrite a layout the
            // user has changed since.
            if (!Page.IsPostBack)
            {
                restoreFromPersistantStore();
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Subscribed on every load, since event handlers are not kept between requests.
            AfterPerformCallback += persistentStateGridViewAfterPerformCallback;
        }

        public void ResetClientLayout()
        {
            User user = getUser();
            if (user == null) return;
            // The restore step treats this empty string like a missing entry, so the grid then
            // falls back to its default layout.
            user.DynamicSettings[string.Format("{0}.ClientLayout", basePersistKey)] = string.Empty;
            // Stored at once: each request reads the user anew.
            user.DynamicSettings.Flush();
            // Reloads the page so the grid is rebuilt without the stored layout. Inside a
            // callback, RedirectIntelligent uses the DevExpress redirect.
            new QueryString().RedirectIntelligent();
        }

        private static User getUser()
        {
            var currentproject = WebFormsHost.Current.CurrentProject;
            // With no current project there is no user, and every caller then skips loading or
            // saving.
            if (currentproject == null) return null;

            return currentproject.Settings.CurrentUser;
        }

        private void persistentStateGridViewAfterPerformCallback(
            object sender, ASPxGridViewAfterPerformCallbackEventArgs e)
        {
            // Manche Callback-Typen wollen wir nicht, z.B. Groub-Expand.
            bool isSort = e.CallbackName == "SORT";
            bool isMove = e.CallbackName == "COLUMNMOVE";
            // Any other callback leaves the stored layout unchanged.
            if (!(isSort || isMove)) return;

            saveToPersistantStore();
        }

        private void restoreFromPersistantStore()
        {
            if (WantSaveRestoreClientLayout)
            {
                var user = getUser();
                if (user != null)
                {
                    var currentLayout = user.DynamicSettings[string.Format("{0}.ClientLayout", basePersistKey)] as string;
                    if (!string.IsNullOrEmpty(currentLayout))
                    {
                        LoadClientLayout(currentLayout);
                        HasRestored = true;
                    }
                }
            }

            if (WantSaveRestoreFilterSettings)
            {
                var user = getUser();
                if (user != null)
                {
                    var showFilterRow =
                        ConvertHelper.ToBoolean(
                            user.DynamicSettings[KnownUserWebSettingKeys.ShowGridFilterRow],
                            DefaultKnownUserSettingValues.ShowGridFilterRow);

                    // Only switches the filter row off. A stored true leaves whatever the grid was
                    // declared with.
                    if (!showFilterRow)
                    {
                        Settings.ShowFilterRow = false;
                        Settings.ShowFilterRowMenu = false;
                    }
                }
            }

            // Applied whenever a user is known, regardless of the two Want flags.
            var currentUser = getUser();
            if (currentUser != null)
            {
                var enableCustomizing =
                    ConvertHelper.ToBoolean(
                        currentUser.DynamicSettings[KnownUserWebSettingKeys.EnableGridCustomizing],
                        DefaultKnownUserSettingValues.EnableGridCustomizing);
                SettingsBehavior.AllowDragDrop = enableCustomizing;            
            }
        }

        private void saveToPersistantStore()
        {
            // Saving follows the same flag as restoring; with it off, nothing is written.
            if (!WantSaveRestoreClientLayout) return;

            var user = getUser();
            if (user == null) return;

            user.DynamicSettings[string.Format("{0}.ClientLayout", basePersistKey)] = SaveClientLayout();
            // Flushed at once, as in ResetClientLayout.
            user.DynamicSettings.Flush();
        }
    }
}
