/*
 * Makes sure a named module is present locally and returns its folder. A folder set in app
 * settings takes precedence when it exists. Otherwise the installed version, if known, and
 * environment details are sent to the dynamic code loader web service. The module is downloaded
 * only when the service reports it is not up to date. Zip content is extracted into the module
 * folder, and any other file is copied there after checking that its name resolves inside that
 * folder. The Cancelable is checked between steps and receives progress text.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using SybeNix.BackendRuntime;
using SybeNix.Main.AppHost;
using SybeNix.Main.Licensing;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.DynamicModules
{
    public static class DynamicModulesManager
    {
        static public DirectoryInfo CheckAndDownloadModule(string moduleName, Cancelable cancelable)
        {
            var altFolder = getAltFolderPath(moduleName);
            // A configured path that does not exist falls through to the normal check and
            // download.
            if (altFolder != null && altFolder.Exists)
            {
                return altFolder;
            }
            var updateCheckInfo = GetUpdateCheckInfo();

            var dclInfo = new DynamicCodeLoaderInformation()
            {
                EnvironmentInfo = updateCheckInfo,
                ModuleName = moduleName,
            };

            // Downloaded modules live in a subfolder named after the module under the downloaded
            // dynamic code base folder.
            var targetFolder = MainHost.Current.FolderStorageManager.DownloadedDynamicCodeBaseFolderPath.FullName.CombineDirectory(moduleName);
            if (targetFolder.Exists)
            {
                // The installed version comes from ModuleVersion.dll; without that file,
                // HaveVersionNumber and HaveVersionDate are left unset.
                var versionInfo = targetFolder.FullName.CombineFile("ModuleVersion.dll");
                if (versionInfo.Exists)
                {
                    dclInfo.HaveVersionNumber = FileVersionHelper.GetAssemblyVersion(versionInfo.FullName).ToString();
                    dclInfo.HaveVersionDate = versionInfo.LastWriteTime;
                }
            }

            cancelable.CheckThrowCancel(null);

            var dclResult = WebServiceManager.Current.DynamicCodeLoaderClient.CheckDownloadModule(dclInfo);

            cancelable.CheckThrowCancel(null);

            targetFolder.CheckCreate();

            if (!dclResult.YourVersionIsUpToDate)
            {
                // The progress message includes the download size, with the number rounded by the
                // formatting callback.
                cancelable.CheckThrowCancel(string.Format(Resources.Downloading, dclResult.ContentFileSize.FormatFileSize((d, _, _) => Math.Round(d))));

                using (var zipFile = WebServiceManager.Current.DownloadTemporaryFile(dclResult.DirectDownloadFromUrl, cancelable))
                {
                    // The content file name returned by the service decides between extracting and
                    // plain copying.
                    if (dclResult.ContentFileName.EndsWithNoCase(".zip"))
                    {
                        targetFolder.CheckCreate();
                        DecompressionHelper.DecompressFolder(zipFile.FilePath, targetFolder.FullName, null);
                    }
                    else
                    {
                        targetFolder.CheckCreate();
                        var targetFileName = targetFolder.FullName.Combine(dclResult.ContentFileName);
                        // Example: the folder C:\Mods\X gives the prefix C:\Mods\X\, and a name
                        // like ..\other.dll resolves to C:\Mods\other.dll, which lacks the prefix
                        // and is rejected. The trailing separator keeps a sibling such as
                        // C:\Mods\X2 from matching.
                        var baseFolderPath = Path.GetFullPath(targetFolder.FullName)
                            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (!Path.GetFullPath(targetFileName).StartsWith(baseFolderPath, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidOperationException(
                                string.Format("The module file name '{0}' does not resolve to a location inside the module folder.", dclResult.ContentFileName));
                        }
                        // An existing file with the same name is overwritten.
                        File.Copy(zipFile.FilePath, targetFileName, true);
                    }

                }


                // An empty progress text follows the download; the helper's callback maps it back
                // to its default text.
                cancelable.CheckThrowCancel(string.Empty);


            }
            // The folder is returned whether or not a download took place.
            return targetFolder;
        }

        static DirectoryInfo getAltFolderPath(string moduleName)
        {
            // Example: for module "Foo" the app setting key is "dynModulePath.Foo"; a missing or
            // empty value yields null.
            var test = System.Configuration.ConfigurationManager.AppSettings["dynModulePath." + moduleName];
            if (!string.IsNullOrEmpty(test))
            {
                return new DirectoryInfo(test);
            }
            return null;
        }

        /// <summary>
        /// Gathers the license key, runtime, build and culture values sent with the module check
        /// request.
        /// </summary>
        static SafeApplicationEnvironmentInformation GetUpdateCheckInfo()
        {
            var updateCheckInfo = new SafeApplicationEnvironmentInformation()
            {
                LicenseKey = LicensingManager.Current.GetLicenseKey(),
                NetVersion = Environment.Version.ToString(),
                UsedUILanguage3 = MainHost.Current.UsedUILanguage2,
                VersionDate = MainHost.Current.ApplicationBuildDate,
                VersionNo = MainHost.Current.ApplicationBuildVersion.ToString(),
                CurrentCultureLCID = System.Globalization.CultureInfo.CurrentCulture.LCID,
                CurrentUICultureLCID = System.Globalization.CultureInfo.CurrentUICulture.LCID,
                OS = Environment.OSVersion.VersionString,
            };
            return updateCheckInfo;
        }
    }
}
