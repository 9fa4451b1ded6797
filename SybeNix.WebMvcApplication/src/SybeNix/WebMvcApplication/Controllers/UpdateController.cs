/*
 * Checks for and applies application updates that ship as a NuGet package. Check and CheckAsync
 * compare the installed package, the highest version with the configured NugetPackageId, against
 * the update offered by the PackageSource feed, and store the offered version in the global
 * dynamic setting WebUpdate. CheckFromDb reads that setting back once a project is loaded. Update
 * repeats the comparison, then downloads the package into App_Data/packages and copies its content
 * folder over the web root, optionally under an impersonated account. UpdateProject records a
 * project hash in the login cookie, upgrades that project's database and redirects to login.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using NuGet;
using Resources;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Exceptions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.ViewModels.Login;
using SybeNix.WebMvcApplication.ViewModels.Nuget;
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.WebMvcApplication.Code;

namespace SybeNix.WebMvcApplication.Controllers
{
    /// <summary>
    /// Result of an update check: the installed package and a newer offered package, either null
    /// when not found or not newer. The empty form is returned when checks are disabled.
    /// </summary>
    public class InstallationState
    {
        public IPackage Installed { get; set; }
        public IPackage Update { get; set; }

        public InstallationState()
        {
        }
    }

    public class UpdateController : GarravioControllerBase
    {
        /// <summary>
        /// Read again on each access from updateCheck.enabled, with false passed as the fallback
        /// for a missing or unreadable value.
        /// </summary>
        public static bool UpdateCheckEnabled
        {
            get { return ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["updateCheck.enabled"], false); }
        }

        /// <summary>
        /// Key of the global dynamic setting that holds the pending update's version, or null when
        /// none is known.
        /// </summary>
        private const string UpdateSettingsName = "WebUpdate";

        public ActionResult Check()
        {
            // With checks off, an empty state is shown and the stored setting stays untouched.
            if (!UpdateCheckEnabled)
            {
                return View(new InstallationState());
            }

            WebProjectManager manager = GetProjectManager();

            IPackage installedPackage = getInstalledPackage(manager, FlexibleConfigurationManager.AppSettings["NugetPackageId"]);
            IPackage update = manager.GetUpdate(installedPackage);

            // An offer that is not above the installed version is dropped. For example, installed
            // 2.1 against offered 2.1 gives no update, so only a strictly higher version counts.
            if (installedPackage != null && update != null && installedPackage.Version >= update.Version)
            {
                update = null;
            }

            InstallationState state = new InstallationState { Installed = installedPackage, Update = update };

            // Stores the offered version, or null, so CheckFromDb can report it later without
            // contacting the package source.
            DynamicSettingsGlobal.PersistValue(UpdateSettingsName, state.Update?.Version);

            return View(state);
        }

        /// <summary>
        /// This method is called asynchronosly from the client and returns the result as JSON
        /// </summary>
        public ActionResult CheckAsync()
        {
            if (!UpdateCheckEnabled)
            {
                return Json(new InstallationState(), JsonRequestBehavior.AllowGet);
            }
            LogCentral.Current.Info("Check for updates...");

            WebProjectManager manager = GetProjectManager();

            IPackage installedPackage = getInstalledPackage(manager, FlexibleConfigurationManager.AppSettings["NugetPackageId"]);
            IPackage update = manager.GetUpdate(installedPackage);

            // Same comparison as in Check, but both versions are logged first.
            if (installedPackage != null && update != null)
            {
                LogCentral.Current.Info($"Installed package version {installedPackage.Version}, update package version {update.Version}.");
                if (installedPackage.Version >= update.Version)
                {
                    update = null;
                }
            }

            InstallationState state = new InstallationState { Installed = installedPackage, Update = update };

            DynamicSettingsGlobal.PersistValue(UpdateSettingsName, state.Update?.Version);

            // AllowGet is needed because MVC otherwise refuses to return JSON to a GET request.
            return Json(state, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This method is called asynchronosly from the client and returns the result as JSON
        /// </summary>
        public ActionResult CheckWritePermission()
        {
            // Always answers with the JSON string "False", since bool.ToString gives "False",
            // whatever the server's actual permissions.
            return Json(false.ToString(), JsonRequestBehavior.AllowGet);
        }

        public string CheckFromDb()
        {
            // Answers null until a project is loaded. After that it returns the stored version as
            // text, or null when nothing is stored.
            if (CurrentProject != null && CurrentProject.IsLoaded)
            {
                return DynamicSettingsGlobal.RetrieveValue(UpdateSettingsName)?.ToString();
            }

            return null;
        }

        public ActionResult Update(string adUserName, string adDomain, string adPassword)
        {
            try
            {
                // Each credential is trimmed when present, and nulls then become empty strings, so
                // later checks only test for empty.
                if (!string.IsNullOrEmpty(adDomain))
                {
                    adDomain = adDomain.Trim();
                }
                if (!string.IsNullOrEmpty(adUserName))
                {
                    adUserName = adUserName.Trim();
                }
                if (!string.IsNullOrEmpty(adPassword))
                {
                    adPassword = adPassword.Trim();
                }

                adDomain = adDomain ?? string.Empty;
                adUserName = adUserName ?? string.Empty;
                adPassword = adPassword ?? string.Empty;

                // Only the length of the password is written to the log.
                LogCentral.Current.Info($"Starting update process with credentials user name = '{adUserName}', domain = '{adDomain}' and {adPassword.Length} characters in p-w.");

                WebProjectManager manager = GetProjectManager();

                IPackage installedPackage = getInstalledPackage(manager, FlexibleConfigurationManager.AppSettings["NugetPackageId"]);
                IPackage update = manager.GetUpdate(installedPackage);

                if (installedPackage != null && update != null)
                {
                    LogCentral.Current.Info($"Installed package version {installedPackage.Version}, update package version {update.Version}.");
                    if (installedPackage.Version >= update.Version)
                    {
                        update = null;
                    }
                }

                // With no newer package, the entered values come back with a message, so the
                // client form can show it and keep its fields.
                if (update == null)
                {
                    LogCentral.Current.Info("No update available");
                    AdLoginModel model = new AdLoginModel { ErrorMessage = GlobalRes.NoUpdateAvailable, AdDomain = adDomain, AdPassword = adPassword, AdUserName = adUserName };
                    return Json(model, JsonRequestBehavior.AllowGet);
                }

                // The stored pending version is cleared before installing, so it stays cleared
                // after a failed attempt until a check runs again.
                DynamicSettingsGlobal.PersistValue(UpdateSettingsName, null);

                // The credentials choose the path. No user and no password runs the update as the
                // current identity, both run it inside an impersonation scope, and only one of
                // them is refused with a message. The domain alone never decides.
                if (string.IsNullOrEmpty(adUserName) && string.IsNullOrEmpty(adPassword))
                {
                    LogCentral.Current.Info("Performing update without credentials.");
                    doUpdate(update);
                }
                else if (!string.IsNullOrEmpty(adUserName) && !string.IsNullOrEmpty(adPassword))
                {
                    // doUpdate runs entirely inside the using block, so it finishes before the
                    // impersonator is disposed.
                    using (Impersonator impersonator = new Impersonator(adUserName, adDomain, adPassword))
                    {
                        LogCentral.Current.Info($"Performing update using impersonator (user '{adUserName}', domain '{adDomain}', {adPassword.Length} characters in p-w).");
                        doUpdate(update);
                    }
                }
                else
                {
                    AdLoginModel model = new AdLoginModel { ErrorMessage = GlobalRes.UserOrPasswordMissing, AdDomain = adDomain, AdPassword = adPassword, AdUserName = adUserName };
                    return Json(model, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from the package lookup, the download or the impersonation,
                // is logged and returned as JSON with all error messages and the entered values.
                LogCentral.Current.Error(ex);
                AdLoginModel model = new AdLoginModel { ErrorMessage = ExceptionHelper.GetAllErrorMessage(ex), AdDomain = adDomain, AdPassword = adPassword, AdUserName = adUserName };
                return Json(model, JsonRequestBehavior.AllowGet);
            }

            // Reached after doUpdate returns, whether or not the copy succeeded; a refused copy
            // leaves its message in Session["Error"].
            return Json("OK", JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Downloads the update into App_Data/packages and copies it over the site. For example,
        /// package ID Foo at version 3.2.0 is expected unpacked at
        /// App_Data/packages/Foo.3.2.0/content, and files from that folder go to the web root.
        /// </summary>
        private void doUpdate(IPackage update)
        {
            string nugetPackageId = FlexibleConfigurationManager.AppSettings["NugetPackageId"];

            string packageUrl = FlexibleConfigurationManager.AppSettings["PackageSource"];
            LogCentral.Current.Info($"About to do update with NuGet package ID '{nugetPackageId}', package source '{packageUrl}'.");
            IPackageRepository repositoryXml = PackageRepositoryFactory.Default.CreateRepository(packageUrl);
            string packagesPath = Path.Combine(Request.MapPath("~/"), "App_Data", "packages");
            LogCentral.Current.Info($"Path for packages is '{packagesPath}'.");
            PackageManager packageManager = new PackageManager(repositoryXml, packagesPath);

            // The two false arguments of NuGet's PackageManager.UpdatePackage mean that
            // dependencies are not updated and prerelease versions are not allowed.
            packageManager.UpdatePackage(nugetPackageId, false, false);

            // The folder is built from the version passed in, so it must match the version that
            // UpdatePackage actually extracted.
            string extractedFolder = Path.Combine(packagesPath, $"{nugetPackageId}.{update.Version}", "content");

            // A false result is treated as an update already in progress, so the stored version is
            // not cleared again and the message goes to the session.
            bool success = CopyUpdate.Copy(extractedFolder, Request.MapPath("~/"));

            if (success)
            {
                DynamicSettingsGlobal.PersistValue(UpdateSettingsName, null);
            }
            else
            {
                Session["Error"] = UpdateRes.UpdateAlreadyInProgress;
            }
        }

        #region helpers

        /// <summary>
        /// Built fresh on each call from the PackageSource setting and the physical web root.
        /// </summary>
        private WebProjectManager GetProjectManager()
        {
            string packageUrl = FlexibleConfigurationManager.AppSettings["PackageSource"];
            string webRoot = Request.MapPath("~/");
            WebProjectManager manager = new WebProjectManager(packageUrl, webRoot);
            return manager;
        }

        /// <summary>
        /// Returns the latest or null, if gone wrong
        /// </summary>
        private static IPackage getInstalledPackage(WebProjectManager projectManager, string packageId)
        {
            LogCentral.Current.Info($"About to get all packages for NuGet package ID '{packageId}'.");
            // A null or empty result gives null instead of an exception.
            var packages = projectManager.GetInstalledPackages(packageId)?.ToList();
            if (packages == null || packages.Count <= 0)
            {
                LogCentral.Current.Info($"Found no packages for NuGet package ID '{packageId}'.");
                return null;
            }

            LogCentral.Current.Info($"Found '{packages.Count}' packages:");

            foreach (var package in packages)
            {
                LogCentral.Current.Info($"Found: is absolute latest version = {package.IsAbsoluteLatestVersion}, is latest version = {package.IsLatestVersion}, title = '{package.Title}', version = '{package.Version?.Version}'.");
            }

            // Only packages with exactly this ID, case-sensitive, are kept, and the highest
            // version wins; versions 1.0 and 1.2 give 1.2. If the list holds only other IDs, the
            // method throws instead of returning null.
            var ret = packages.Where(p => p.Id == packageId).OrderByDescending(p => p.Version).ToList().FirstOrDefault();

            if (ret == null)
            {
                LogCentral.Current.Info($"Found no package for NuGet package ID '{packageId}'.");
                throw new InvalidOperationException(string.Format(GlobalRes.PackageNotInstalled, packageId));
            }

            LogCentral.Current.Info($"Found the following NuGet package for NuGet package ID '{packageId}': is absolute latest version = {ret.IsAbsoluteLatestVersion}, is latest version = {ret.IsLatestVersion}, title = '{ret.Title}', version = '{ret.Version?.Version}'.");

            return ret;
        }
        #endregion helpers

        /// <summary>
        /// shows login form
        /// </summary>
        public ActionResult LoginForm()
        {
            return View();
        }

        /// <summary>
        /// Updates the project database
        /// </summary>
        [AllowAnonymous]
        public ActionResult UpdateProject(int hash)
        {
            // Reuses the request's login cookie when there is one, and stores the hash with an
            // expiry one year from now.
            var cookie = HttpContext.Request.Cookies["SYBENIX_LOGIN"] ?? new HttpCookie("SYBENIX_LOGIN");
            cookie["LastProjectHash"] = hash.ToString();
            cookie.Expires = DateTime.Now.AddYears(1);
            Response.Cookies.Add(cookie);

            // If no available project has this hash, null is handed to ProjectUpgradeConverter.
            var projectToLoadAndUpgrade = WebHost.Current.AllAvailableProjects.FirstOrDefault(project => project.Hash == hash);

            // The converter is disposed right after UpgradeDatabase returns and before the
            // redirect to Account/Login.
            using (var upgradeConverter = new ProjectUpgradeConverter(projectToLoadAndUpgrade, WebHost.Current.BugTrackerModule, upgradeFile: false))
            {
                upgradeConverter.UpgradeDatabase();
            }

            return RedirectToAction("Login", "Account");
        }
    }
}
