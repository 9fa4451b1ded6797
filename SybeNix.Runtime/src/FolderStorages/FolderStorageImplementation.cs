/*
 * Works out the folders and the one settings file that the runtime uses, going back to config,
 * command line and disk on every call, since nothing is cached here. Most getters first read an
 * optional override from app settings or the command line. They expand it with
 * LogCentral.ExpandFilePathMacros and take it only if the folder exists; otherwise they build a
 * default under the installation root, the user storage base or the packaging folder. Many
 * defaults build on each other, so one read can resolve several other folders:
 * CurrentUserStorageBaseFolderPath feeds logs, backup, projects, settings and caches, and
 * PackagingFolder feeds stationery, resources and settings. Some results go through
 * SybeNixFileHelper.CheckCreateFolder before being returned, and others are returned whether or
 * not they exist.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.FolderStorages
{
    /// <summary>
    /// FolderStorageManager creates this and passes itself as Owner; the host flags, install root
    /// and language are read through Owner.Host on each use.
    /// </summary>
    public sealed class FolderStorageImplementation
    {
        /// <summary>
        /// Used only to build a fresh SybeNixCommandLineInfo inside the getters that honour
        /// command-line overrides.
        /// </summary>
        private RuntimeAppBaseHost bdi;

        public FolderStorageImplementation(RuntimeAppBaseHost host, FolderStorageManager owner)
        {
            bdi = host;
            Owner = owner;
        }

        /// <summary>
        /// Only the major number is used, formatted invariantly. Version 7.3.1 gives "7" and the
        /// folder name "SybeNix Management 7", which stays the same across minor updates.
        /// </summary>
        private static string coreVersion => AppVersionInfo.Version.Major.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Used only in the compatibility-mode branch of CurrentUserStorageBaseFolderPath, where it
        /// names a folder under the user's documents.
        /// </summary>
        private static string coreRootFolderName => $"SybeNix Management {coreVersion}";

        /// <summary>
        /// Read from the host on every access; the manager forwards it without caching.
        /// </summary>
        public bool PerformFirstStartOperations => Owner.Host.IsFirstStartAtNewVersion;

        public FolderStorageManager Owner { get; }

        public DirectoryInfo StationaryNewFolder
        {
            get
            {
                // A configured path wins only if it already exists. Otherwise "New" under
                // StationaryFolder is returned without an existence check, and resolving
                // StationaryFolder may itself create its language folder.
                string pathName = LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativeStationaryNewFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                return new DirectoryInfo(ZspPathHelper.Combine(StationaryFolder.FullName, "New"));
            }
        }

        public DirectoryInfo StationaryNewBlankFolder
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(
                        FlexibleConfigurationManager.AppSettings["alternativeStationaryNewBlankFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // Same rule as StationaryNewFolder, with the "NewBlank" subfolder as the default.
                return new DirectoryInfo(ZspPathHelper.Combine(StationaryFolder.FullName, "NewBlank"));
            }
        }

        /// <summary>
        /// Has no configuration override; the path is not checked or created here.
        /// </summary>
        public DirectoryInfo StationaryFirstStartFolder =>
            new DirectoryInfo(ZspPathHelper.Combine(StationaryFolder.FullName, "FirstStart"));

        public DirectoryInfo LogFilesFolder
        {
            get
            {
                // Has no override of its own, so it moves only when
                // CurrentUserStorageBaseFolderPath moves.
                var logFilesFolder =
                    new DirectoryInfo(ZspPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "LogFiles"));
                return SybeNixFileHelper.CheckCreateFolder(logFilesFolder);
            }
        }

        public FileInfo ExternalConfigurationFilePath
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(
                        FlexibleConfigurationManager.AppSettings["externalConfigurationFilePath"]);
                // Unlike the folder overrides, a configured file path is used as given, with no
                // existence check.
                if (! string.IsNullOrEmpty(pathName))
                {
                    return new FileInfo(pathName);
                }

                // There may be no entry assembly, so callers must handle a null result. Example:
                // an entry assembly at C:\App\Tool.exe gives Tool.settings.config inside
                // MiscSettingsFolderPath.
                Assembly ass = Assembly.GetEntryAssembly();
                if (ass == null)
                {
                    return null;
                }

                string location = ass.Location;
                return new FileInfo(
                    ZspPathHelper.Combine(MiscSettingsFolderPath.FullName, Path.GetFileNameWithoutExtension(location) + ".settings.config"));
            }
        }

        /// <summary>
        /// Serves as the second lookup place for Projects and Settings. In the default case it is
        /// the same folder as CurrentUserStorageBaseFolderPath, so that second check tests the same
        /// path again.
        /// </summary>
        private DirectoryInfo classicCurrentUserStorageBaseFolderPath => RootInstallationFolder;

        public DirectoryInfo CurrentUserStorageBaseFolderPath
        {
            get
            {
                // Priority: command line, then configuration, then portable mode ("User" under the
                // root), then compatibility mode (documents folder plus the versioned name), then
                // the root itself, which is not passed to CheckCreateFolder.
                var commandLineArgs = new SybeNixCommandLineInfo(bdi);
                string pathName = LogCentral.ExpandFilePathMacros(commandLineArgs.AlternativeCurrentUserStorageBaseFolderPath);
                if (! string.IsNullOrEmpty(pathName))
                {
                    return SybeNixFileHelper.CheckCreateFolder(new DirectoryInfo(pathName));
                }

                pathName = LogCentral.ExpandFilePathMacros(
                    FlexibleConfigurationManager.AppSettings["alternativeCurrentUserStorageBaseFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    // Only the configured value is made absolute, against the current directory:
                    // "Data" with current directory C:\Run gives C:\Run\Data. The command-line
                    // value is used as expanded.
                    return SybeNixFileHelper.CheckCreateFolder(new DirectoryInfo(Path.GetFullPath(pathName)));
                }

                if (commandLineArgs.IsPortable)
                {
                    return SybeNixFileHelper.CheckCreateFolder(ZspExtensions.CombineDirectory(RootInstallationFolder, "User"));
                }

                if (Owner.Host.IsWindowsVistaCompatibilityMode)
                {
                    return SybeNixFileHelper.CheckCreateFolder(new DirectoryInfo(ZspPathHelper.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), coreRootFolderName)));
                }

                return RootInstallationFolder;
            }
        }

        public DirectoryInfo PackagingFolder
        {
            get
            {
                string pathName = LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativePackagingFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // The default is not checked or created; StationaryFolder, ResourcesBaseFolder and
                // MiscSettingsFolderPath build on it.
                return new DirectoryInfo(ZspPathHelper.Combine(RootInstallationFolder.FullName, "Packaging"));
            }
        }

        public DirectoryInfo BackupFolder
        {
            get
            {
                string pathName = LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativeBackupFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // The default sits under the user storage base and is not created here.
                return new DirectoryInfo(ZspPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Backup"));
            }
        }

        public DirectoryInfo DownloadedDynamicCodeBaseFolderPath
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(
                        FlexibleConfigurationManager.AppSettings["alternativeDownloadedDynamicCodeBaseFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // The default subfolder of the user storage base is returned without an existence
                // check.
                return ZspExtensions.CombineDirectory(CurrentUserStorageBaseFolderPath, "SybeNix Management - Dynamic Modules");
            }
        }

        /// <summary>
        /// Lookup order: existing folder of the command line or configuration, existing "Projects" in the user base, existing
        /// "Projects" under the installation, else the user-base path. That last path is returned
        /// even if it does not exist and is not created here.
        /// </summary>
        public DirectoryInfo ProjectsFolder
        {
            get
            {
                // Because of ??, any non-null command-line value, even an empty one, hides the
                // configuration setting.
                string pathName = LogCentral.ExpandFilePathMacros(new SybeNixCommandLineInfo(bdi).AlternativeProjectsFolderPath ?? FlexibleConfigurationManager.AppSettings["alternativeProjectsFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di1 = new DirectoryInfo(pathName);
                    if (di1.Exists)
                    {
                        return di1;
                    }
                }

                DirectoryInfo di = new DirectoryInfo(
                    ZspPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Projects"));
                if (di.Exists)
                {
                    return di;
                }

                var diClassic = new DirectoryInfo(
                    ZspPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, "Projects"));
                if (diClassic.Exists)
                {
                    return diClassic;
                }

                return di;
            }
        }

        /// <summary>
        /// If the host gives no root, the process's current directory is used, so the result can
        /// differ between calls if that directory changes.
        /// </summary>
        public DirectoryInfo RootInstallationFolder => Owner.Host.GetRootInstallationFolder() ?? new DirectoryInfo(Environment.CurrentDirectory);

        public DirectoryInfo MiscSettingsFolderPath
        {
            get
            {
                // Lookup order: existing configured folder, user-base Settings, installation
                // Settings, then Packaging\Settings\<UsedUILanguage2> (for example
                // Packaging\Settings\de). If none exists, the user-base Settings path goes through
                // CheckCreateFolder.
                string pathName =
                    LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativeSettingsFolderPath"]);

                if (! string.IsNullOrEmpty(pathName))
                {
                    var di1 = new DirectoryInfo(pathName);
                    if (di1.Exists)
                    {
                        return di1;
                    }
                }

                DirectoryInfo di = new DirectoryInfo(ZspPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Settings"));
                if (di.Exists)
                {
                    return di;
                }

                var diClassic = new DirectoryInfo(ZspPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, "Settings"));
                if (diClassic.Exists)
                {
                    return diClassic;
                }

                // Only this candidate depends on the UI language, and it is used only when neither
                // per-user nor installation Settings exists.
                var diInstallationSpecific = new DirectoryInfo(ZspPathHelper.Combine(PackagingFolder.FullName, "Settings", Owner.Host.UsedUILanguage2));
                if (diInstallationSpecific.Exists)
                {
                    return diInstallationSpecific;
                }

                return SybeNixFileHelper.CheckCreateFolder(di);
            }
        }

        public DirectoryInfo ApplicationsFolder =>
            new DirectoryInfo(ZspPathHelper.Combine(RootInstallationFolder.FullName, "Applications") ?? string.Empty);

        public DirectoryInfo LocalTemporaryResourcesFolder
        {
            get
            {
                // Sits under the user's temp path and does not depend on settings, the root or the
                // user storage base.
                var localTemporaryResourcesFolder = ZspExtensions.CombineDirectory(
                    new DirectoryInfo(Path.GetTempPath()), "GARRAVIO-Resources");
                return SybeNixFileHelper.CheckCreateFolder(localTemporaryResourcesFolder);
            }
        }

        public DirectoryInfo ApplicationPlugInsFolder
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativePlugInsFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // The default sits under ApplicationsFolder and is not checked or created.
                return new DirectoryInfo(ZspPathHelper.Combine(ApplicationsFolder.FullName, "PlugIns"));
            }
        }

        public DirectoryInfo ChromiumCacheFolder
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(
                        FlexibleConfigurationManager.AppSettings["alternativeChromiumCacheFolderPath"]);
                if (! string.IsNullOrEmpty(pathName))
                {
                    var di = new DirectoryInfo(pathName);
                    if (di.Exists)
                    {
                        return di;
                    }
                }

                // The default subfolder of the user storage base is returned without an existence
                // check.
                return ZspExtensions.CombineDirectory(CurrentUserStorageBaseFolderPath, "chromium-cache");
            }
        }

        /// <summary>
        /// Works in two stages. First the ACL: any Allow rule with a write bit for an account the
        /// current user belongs to ends the rule scan. If the ACL cannot be read, the answer is
        /// false and no file is tried. Otherwise a probe file is written and removed, and its
        /// success decides.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Microsoft Code Analysis weirdness")]
        public static bool HasCurrentWindowsUserWritePermissions(DirectoryInfo folderPath)
        {
            if (folderPath == null || !folderPath.Exists)
            {
                return false;
            }

            string folderPathName = folderPath.FullName;

            try
            {
                var directorySecurity = folderPath.GetAccessControl();
                // Includes both explicit and inherited rules, with identities translated to
                // account names so they can be passed to IsInRole.
                var accessRules = directorySecurity.GetAccessRules(true, true, typeof(NTAccount));
                var currentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                foreach (FileSystemAccessRule rule in accessRules)
                {
                    // FileSystemRights.Write combines several write bits; a rule passes this
                    // filter if any one of them is set.
                    if ((rule.FileSystemRights & FileSystemRights.Write) == 0)
                    {
                        continue;
                    }

                    if (rule.IdentityReference is NTAccount account)
                    {
                        if (currentPrincipal.IsInRole(account.Value) && rule.AccessControlType == AccessControlType.Allow)
                        {
                            break;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            // The probe name is a fresh GUID, and CreateNew never overwrites an existing file. An
            // IOException other than DirectoryNotFoundException is not caught here and reaches the
            // caller.
            var tempFilePathName = Path.Combine(folderPathName, Guid.NewGuid().ToString());
            try
            {
                using (var fileStream = new FileStream(tempFilePathName, FileMode.CreateNew))
                {
                    using (StreamWriter sw = new StreamWriter(fileStream))
                    {
                        sw.WriteLine(Guid.NewGuid().ToString());
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            finally
            {
                // Runs whether or not the write succeeded; a failed delete is ignored so it cannot
                // change the result.
                if (File.Exists(tempFilePathName))
                {
                    try
                    {
                        File.Delete(tempFilePathName);
                    }
                    catch
                    {
                    }
                }
            }

            return true;
        }

        public DirectoryInfo ResourcesFolder =>
            GetResourcesFolder(Owner.Host.UsedUILanguage2);

        /// <summary>
        /// A configured folder, if it exists, is used for every language. Otherwise the language
        /// subfolder is resolved; the manager uses this method as its per-language cache factory.
        /// </summary>
        internal DirectoryInfo GetResourcesFolder(string language) =>
            GetConfiguredFolder("alternativeResourcesFolderPath")
            ?? ResolveLanguageResources(ResourcesBaseFolder, RootInstallationFolder, language);

        public DirectoryInfo ResourcesBaseFolder
        {
            get
            {
                var configured = GetConfiguredFolder("alternativeResourcesBaseFolderPath");
                if (configured != null)
                {
                    return configured;
                }
                var pkg = new DirectoryInfo(Path.Combine(PackagingFolder.FullName, "Resources"));
                var inst = new DirectoryInfo(Path.Combine(RootInstallationFolder.FullName, "Resources"));
                // Packaging\Resources wins unless it is missing and the installation copy exists;
                // the packaging path is returned even when neither exists.
                return (!pkg.Exists && inst.Exists) ? inst : pkg;
            }
        }

        private static DirectoryInfo GetConfiguredFolder(string name)
        {
            // Returns null when the setting is absent or names no existing folder;
            // Directory.Exists is false for a null or empty path.
            string path = LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings[name]);
            return Directory.Exists(path) ? new DirectoryInfo(path) : null;
        }

        internal static DirectoryInfo ResolveLanguageResources(
            DirectoryInfo resourcesBase, DirectoryInfo installation, string language)
        {
            // For "en": <base>\en if it exists, else <root>\Resources\en if it exists, else
            // <base>\en even though it is missing.
            var pkg = new DirectoryInfo(Path.Combine(resourcesBase.FullName, language));
            if (pkg.Exists)
            {
                return pkg;
            }
            var inst = new DirectoryInfo(Path.Combine(installation.FullName, "Resources", language));
            return inst.Exists ? inst : pkg;
        }

        public DirectoryInfo StationaryFolder
        {
            get
            {
                string pathName =
                    LogCentral.ExpandFilePathMacros(FlexibleConfigurationManager.AppSettings["alternativeStationaryFolderPath"]);
                // Unlike the other overrides, this one is checked with Directory.Exists directly.
                if (! string.IsNullOrEmpty(pathName) && Directory.Exists(pathName))
                {
                    return new DirectoryInfo(pathName);
                }

                string langSub = Owner.Host.UsedUILanguage2;
                return ResolveStationaryFolder(PackagingFolder, RootInstallationFolder, langSub);
            }
        }

        public static DirectoryInfo ResolveStationaryFolder(DirectoryInfo packaging, DirectoryInfo installation, string language)
        {
            DirectoryInfo StationaryFolderPath = new DirectoryInfo(Path.Combine(packaging.FullName, "Stationary", language));
            var fallbackInstallation = new DirectoryInfo(Path.Combine(installation.FullName, "Stationary", language));

            // Only the exact, case-sensitive codes "de" and "en" take the direct branch; "EN" or
            // "fr" go the other way. Those candidates must contain at least one *.ztproj file at
            // any depth. Example: "fr" with an empty Packaging\Stationary\fr and templates in
            // Packaging\Stationary\en returns the English packaging folder.
            bool hasTranslations = language == "de" || language == "en";
            if (!hasTranslations)
            {
                var englishPrimary = new DirectoryInfo(Path.Combine(packaging.FullName, "Stationary", "en"));
                var englishFallback = new DirectoryInfo(Path.Combine(installation.FullName, "Stationary", "en"));
                foreach (var candidate in new[] { StationaryFolderPath, fallbackInstallation, englishPrimary, englishFallback })
                {
                    if (candidate.Exists && candidate.EnumerateFiles("*.ztproj", SearchOption.AllDirectories).Any())
                    {
                        return candidate;
                    }
                }
            }
            else
            {
                if (StationaryFolderPath.Exists)
                {
                    return StationaryFolderPath;
                }
                if (fallbackInstallation.Exists)
                {
                    return fallbackInstallation;
                }
            }
            // If nothing qualifies, the packaging path for the requested language is used, even
            // for a language whose folder held no projects.
            return SybeNixFileHelper.CheckCreateFolder(StationaryFolderPath);
        }
    }
}
