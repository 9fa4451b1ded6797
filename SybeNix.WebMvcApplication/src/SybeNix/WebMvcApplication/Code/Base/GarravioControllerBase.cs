using System.Web.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Controllers;

namespace SybeNix.WebMvcApplication.Code.Base
{
    /// <summary> Base class for controllers using the authentification framework. </summary>
    public abstract class GarravioControllerBase : Controller
    {
        /// <summary> Currently loaded project instance. </summary>
        protected Project CurrentProject
        {
            get { return WebHost.Current.CurrentProject; }
        }

        /// <summary> Currently logged in user. </summary>
        protected User CurrentUser
        {
            get
            {
                if (WebHost.Current.CurrentProject == null)
                    return null;
                return WebHost.Current.CurrentProject.Settings.CurrentUser;
            }
        }

        private PersistentDynamicSettings _dynamicSettingsGlobal;
        /// <summary> Property for dynamic settings. Loads them from audits table and caches them during this instance's lifetime. </summary>
        protected PersistentDynamicSettings DynamicSettingsGlobal
        {
            get
            {
                if (CurrentProject == null)
                    return null;
                // Settings are built once per controller instance and reused on later reads.
                return _dynamicSettingsGlobal ?? (_dynamicSettingsGlobal =
                    new PersistentDynamicSettings(CurrentProject, CurrentProject, false, PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        #region Update checking
        /// <summary>
        /// Every rendered view first refreshes the update state kept in the session.
        /// </summary>
        protected override ViewResult View(string viewName, string masterName, object model)
        {
            doCheckUpdate();
            return base.View(viewName, masterName, model);
        }

        protected override ViewResult View(IView view, object model)
        {
            doCheckUpdate();
            return base.View(view, model);
        }

        private void doCheckUpdate()
        {
            if (UpdateController.UpdateCheckEnabled)
            {
                // The update check runs from the database on every view render while update
                // checking is enabled.
                Session["Update"] = new UpdateController().CheckFromDb();

                // CurrentUser is null when no project is loaded, so update rights then stay
                // off.
                var user = CurrentUser;
                Session["CanUpdate"] = user != null && user.UserHasRole(UserRole.Administrator);
            }
        }
        #endregion
    }
}
