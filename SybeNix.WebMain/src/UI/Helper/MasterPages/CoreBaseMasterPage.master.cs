/*
 * Outermost master page that owns the form, the script manager and a DevExpress hidden field used
 * as a state bag. On the first request it stores a new GUID in the state bag under "UniqueId". It
 * also fills the generator meta tag with the application's build version, flavour and date. Errors
 * during asynchronous postbacks are written to the central log.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class CoreBaseMasterPage : SybeNixMasterPageBase
    {
        protected HtmlMeta generator;
        protected PlaceHolder PlaceHolder1;
        protected ContentPlaceHolder head;
        protected HtmlForm form1;
        protected ScriptManager MainScriptManager;
        protected ASPxHiddenField MainStateBag;
        protected ContentPlaceHolder CP1;

        protected void Page_Init(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.initialize();
            }
        }

        /// <summary>
        /// UniqueId is only added when absent, so an existing value in the bag is never replaced.
        /// The build date is formatted with the general short pattern "g".
        /// </summary>
        private void initialize()
        {
            if (!this.MainStateBag.Contains("UniqueId"))
                this.MainStateBag.Add("UniqueId", Guid.NewGuid().ToString());

            this.generator.Content = string.Format("Fernbrook QA {0}, {1} ({2:g})",
                WebFormsHost.Current.ApplicationBuildVersion,
                WebFormsHost.Current.ApplicationBuildFlavour,
                WebFormsHost.Current.ApplicationBuildDate);
        }

        /// <summary>
        /// Only logs the exception with a fixed message text.
        /// </summary>
        protected void MainScriptManager_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            LogCentral.Current.LogError("Script manager error during asynchronous script processing.", e.Exception);
        }
    }
}
