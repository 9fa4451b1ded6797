namespace SybeNix.WebMain.Code.UI
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    using DevExpress.Web;

    using Ralvenor.VoyagerLibrary.Core.Common;
    using Ralvenor.VoyagerLibrary.WebForms;

    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using SybeNix.WebMain.Code.AppHost;

    /// <summary>
    /// Unresettable Column Settings Gridview Control.
    /// </summary>
    public class PersistentStateGridLookup : ASPxGridLookup
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PersistentStateGridLookup"/> has restored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it  has restored; otherwise, <c>false</c>.
        /// </value>
        public bool HasRestored
        {
            get
            {
                return ConvertHelper.ToBoolean(this.ViewState["HasRestored"], false);
            }

            set
            {
                this.ViewState["HasRestored"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [want save restore client layout].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [want save restore client layout]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool WantSaveRestoreClientLayout
        {
            get
            {
                return ConvertHelper.ToBoolean(this.ViewState["WantSaveRestoreClientLayout"], true);
            }

            set
            {
                this.ViewState["WantSaveRestoreClientLayout"] = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [want save restore filter settings].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [want save restore filter settings]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool WantSaveRestoreFilterSettings
        {
            get
            {
                return ConvertHelper.ToBoolean(this.ViewState["WantSaveRestoreFilterSettings"], true);
            }

            set
            {
                this.ViewState["WantSaveRestoreFilterSettings"] = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [allow central items per page configuration].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow central items per page configuration]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowCentralItemsPerPageConfiguration
        {
            get
            {
                return ConvertHelper.ToBoolean(this.ViewState["AllowCentralItemsPerPageConfiguration"], true);
            }

            set
            {
                this.ViewState["AllowCentralItemsPerPageConfiguration"] = value;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Basispersistenzschlüssel.
        /// </summary>
        /// <value>
        /// The base persist key.
        /// </value>
        private string basePersistKey
        {
            get
            {
                return string.Format("{0}.{1}", this.Page.ClientID, this.ClientID);
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            if (!this.Page.IsPostBack)
            {
                this.restoreFromPersistantStore();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            this.GridView.AfterPerformCallback += this.persistentStateGridViewAfterPerformCallback;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the client layout.
        /// </summary>
        public void ResetClientLayout()
        {
            User webUser = getUser();

            if (webUser != null)
            {
                webUser.DynamicSettings[string.Format("{0}.ClientLayout", this.basePersistKey)] = string.Empty;
                new QueryString().RedirectIntelligent();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the web user.
        /// </summary>
        /// <returns>Den Web-Benutzer.</returns>
        private static User getUser()
        {
            var project = WebFormsHost.Current.CurrentProject;

            if (project != null)
            {
                return project.Settings.CurrentUser;
            }

            return null;
        }

        /// <summary>
        /// Handles the AfterPerformCallback event of the GridView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.Web.ASPxGridViewAfterPerformCallbackEventArgs"/> instance containing the event data.</param>
        private void persistentStateGridViewAfterPerformCallback(object sender, ASPxGridViewAfterPerformCallbackEventArgs e)
        {
            if (e.CallbackName == "SORT" || e.CallbackName == "COLUMNMOVE")
            {
                this.saveToPersistantStore();
            }
        }

        /// <summary>
        /// Gets the client layout.
        /// </summary>
        private void restoreFromPersistantStore()
        {
            if (this.WantSaveRestoreClientLayout)
            {
                User webUser = getUser();

                if (webUser != null)
                {
                    var le = webUser.DynamicSettings[string.Format("{0}.ClientLayout", this.basePersistKey)] as string;

                    if (!string.IsNullOrEmpty(le))
                    {
                        this.GridView.LoadClientLayout(le);
                        this.HasRestored = true;
                    }
                }
            }

            if (this.WantSaveRestoreFilterSettings)
            {
                User webUser = getUser();

                if (webUser != null)
                {
                    bool le = ConvertHelper.ToBoolean(webUser.DynamicSettings[KnownUserWebSettingKeys.ShowGridFilterRow], DefaultKnownUserSettingValues.ShowGridFilterRow);

                    if (!le)
                    {
                        this.GridView.Settings.ShowFilterRow = false;
                        this.GridView.Settings.ShowFilterRowMenu = false;
                    }
                }
            }

            if (this.AllowCentralItemsPerPageConfiguration)
            {
                User webUser = getUser();
            }

            {
                // Anpassungsfenster an/ausschalten
                User webUser = getUser();

                if (webUser != null)
                {
                    bool enableGridCustomizing = ConvertHelper.ToBoolean(webUser.DynamicSettings[KnownUserWebSettingKeys.EnableGridCustomizing], DefaultKnownUserSettingValues.EnableGridCustomizing);

                    this.GridView.SettingsBehavior.AllowDragDrop = enableGridCustomizing;
                }
            }
        }

        /// <summary>
        /// Saves the client layout.
        /// </summary>
        private void saveToPersistantStore()
        {
            if (this.WantSaveRestoreClientLayout)
            {
                User currentUser = getUser();

                if (currentUser != null)
                {
                    currentUser.DynamicSettings[string.Format("{0}.ClientLayout", this.basePersistKey)] = this.GridView.SaveClientLayout();
                }
            }
        }

        #endregion
    }
}
