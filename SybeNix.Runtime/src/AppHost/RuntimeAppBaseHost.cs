using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BugTrackerApi.Common;
using Microsoft.AspNetCore.Http;
using SybeNix.PlugInConnector.Common;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;
using ZetaShortPaths;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.FolderStorages;
using SybeNix.Runtime.Code.PlugIns;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.AppVersion;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

using Convert=System.Convert;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.AppHost;

/// <summary>
/// Comes as a singleton, specifying first instance as singleton.
/// Consider use of "ApplicationContext.Current" if you need access to the application host
/// from platform independent / platform depending boundaries.
/// </summary>
public abstract class RuntimeAppBaseHost : IPropertyGridInformationProvider, IPlaceholdersExpander
{
    #region ctor

    protected RuntimeAppBaseHost(IHttpContextAccessor? webContext)
    {
        _webContext = webContext;
        FolderStorageManager = new FolderStorageManager(this);

        IsWindowsVistaCompatibilityMode = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["isWindowsVistaCompatibilityMode"], IsWindowsVistaCompatibilityMode);
        bool? disableWindowsVistaCompatibilityMode = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["disableWindowsVistaCompatibilityMode"], false);
        if(disableWindowsVistaCompatibilityMode == true)
        {
            IsWindowsVistaCompatibilityMode = false;
        }

        // Only automatically set vista mode, if it is not disabled
        if(!IsWindowsVistaCompatibilityMode && disableWindowsVistaCompatibilityMode != true)
        {
            Trace.TraceInformation("Automatically turning on Vista compatibility mode, " +
                    $"because of detected OS version '{Environment.OSVersion.Version}'.");
            IsWindowsVistaCompatibilityMode = true;
        }
    }

    #endregion

    #region Abstract members

    public abstract bool WantParseCommandLine { get; }

    public abstract LinkToDBObjectGenerator LinkToDBObjectGenerator { get; }

    public abstract IPersistentPairStorage GlobalPersistentStorage { get; }

    public abstract IPersistentPairStorage UserPersistentStorage { get; }

    public abstract BugTrackerModuleBase BugTrackerModule { get; }

    public abstract Project CurrentProject { get; }

    public abstract User CurrentUser { get; }

    public abstract IPlugInHost PlugInHost { get; set; }

    public abstract RuntimeAppBaseHostOptions Options { get; }

    public abstract DataCacheManager CacheManager { get; }

    public abstract IntPtr MainFormHandle { get; }

    public abstract IInlineImageUrlConverter InlineImageUrlConverter { get; }

    #endregion

    #region OS compatibility switches

    public bool IsWindowsVistaCompatibilityMode
    {
        get;
    }
    #endregion

    /// <summary>
    /// Used to close swallowed excel process.
    /// If set to true, the your app is meant to be exited thoroughly
    /// </summary>
    public bool IsExiting
    {
        get; set;
    }

    /// <summary>
    /// Can be set by derived classes to indicate that the application was forced to close by the user.
    /// If set, the derived class / the running app can set this to let code react appropriately
    /// </summary>
    public bool ForcedApplicationExit
    {
        get
        {
            using (_thisLock.EnterScope())
                return _forcedApplicationExit;
        }
        set
        {
            using (_thisLock.EnterScope())
            {
                _forcedApplicationExit = value;
                if (value)
                {
                    IsExiting = true;
                }
            }
        }
    }

    public string[] FilePathMacroNames
    {
        get
        {
            lock (_macroNames)
            {
                // ensure at least one round to see all the used macros
                ((IPlaceholdersExpander) this).ExpandPlaceHolders("Just some text");
                _macroNames.Sort();
                return _macroNames.ToArray();
            }
        }
    }

    public FolderStorageManager FolderStorageManager { get; }

    #region Current build flavour

    public string ApplicationBuildFlavour
    {
        get
        {
            #if DEBUG
            return "DEBUG";
            #else
            return "RELEASE";
            #endif
        }
    }

    #endregion

    #region Static methods

    // ReSharper disable once MemberCanBePrivate.Global
    #pragma warning disable ZSTDX2001
    // ReSharper disable once SuspiciousTypeConversion.Global
    public static string EntryAssemblyLocation => System.Reflection.Assembly.GetEntryAssembly()?.Location ?? string.Empty;
    #pragma warning restore ZSTDX2001

    public static string CallingAssemblyLocation => System.Reflection.Assembly.GetCallingAssembly().Location;

    public static string ExecutingAssemblyLocation => System.Reflection.Assembly.GetExecutingAssembly().Location;

    public static bool WantDisablePlugIns => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["disablePlugIns"], false);
    #endregion
    #region Current host initialization
    /// <summary>
    /// If true, always store the web host into the HttpApplicationObject,
    /// if also the desktop application is simultaneously running.
    /// This is dangerous and often wrong, but can be necessary for debugging
    /// </summary>
    private static bool StoreWebHostInHttpApplication
    {
        get
        {
            return ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["storeWebHostInHttpApplication"]);
        }
    }

    protected RuntimeAppBaseHost CurrentInstance
    {
        get
        {
            RuntimeAppBaseHost? current = null;
            if (_current != null)
                current = _current;
            return current;
        }
        set
        {
            // We create such instances only once on first use
            if (_webContext == null)
            {
                _current = value;
            }
        }
    }
    #endregion

    #region Folders

    /// <summary>
    /// Indicates, if this is a first startup ever since a new version was installed or we
    /// started in a new account.
    /// </summary>
    public bool IsFirstStart { get; private set; }

    /// <summary>
    /// Indicates whether this is a first start ever since installing a new version of the
    /// bug tracker
    /// </summary>
    public bool IsFirstStartAtNewVersion => IsFirstStart || _isFirstStartAtNewVersion;

    /// <summary>
    /// The stationary folder for creating new projects.
    /// </summary>
    public DirectoryInfo StationaryNewFolder => FolderStorageManager.StationaryNewFolder;

    /// <summary>
    /// The stationary folder for creating new blank projects.
    /// </summary>
    public DirectoryInfo StationaryNewBlankFolder => FolderStorageManager.StationaryNewBlankFolder;

    /// <summary>
    /// The stationary folder for first startup.
    /// </summary>
    public DirectoryInfo StationaryFirstStartFolder => FolderStorageManager.StationaryFirstStartFolder;

    /// <summary>
    /// This is our first start folder.
    /// </summary>
    public DirectoryInfo StationaryFolder => FolderStorageManager.StationaryFolder;

    /// <summary>
    /// This is the base folder for all common user settings for the bug tracker.
    /// This folder does not need to exist.
    /// </summary>
    public DirectoryInfo CurrentUserStorageBaseFolderPath => FolderStorageManager.CurrentUserStorageBaseFolderPath;

    /// <summary>
    /// A path where the users can create self-contained packages as described by the license
    /// agreement of the bug tracker.
    /// This folder does not need to exist.
    /// </summary>
    public DirectoryInfo PackagingFolder => FolderStorageManager.PackagingFolder;

    /// <summary>
    /// A path where the user can place and access projects. We recommend that the users
    /// have this folder somewhere in their document folder.
    /// This folder does not need to exist.
    /// </summary>
    public DirectoryInfo ProjectsFolder => FolderStorageManager.ProjectsFolder;

    /// <summary>
    /// Flags, if first start operations should be peformed.
    /// </summary>
    public bool PerformFirstStartOperations => FolderStorageManager.PerformFirstStartOperations;

    /// <summary>
    /// This is the root folder, where the PowerEditorTest is physically installed
    /// </summary>
    public DirectoryInfo RootInstallationFolder => FolderStorageManager.RootInstallationFolder;

    /// <summary>
    /// This is the base folder for all settings for the miscellaneous settings/entities. Each single setting/entity
    /// can be made persistent individually through saving files in this folder
    /// </summary>
    public DirectoryInfo MiscSettingsFolderPath => FolderStorageManager.MiscSettingsFolderPath;

    /// <summary>
    /// This is the base folder for all registered applications. Each single application has a subfolder
    /// in this folder!
    /// </summary>
    public DirectoryInfo ApplicationsFolder => FolderStorageManager.ApplicationsFolder;

    /// <summary>
    /// This is the base folder for all common application resources. Normally, the templates etc.
    /// should be saved here.
    /// </summary>
    public DirectoryInfo ResourcesFolder
    {
        get
        {
            // it is possible that we have project based parameters that can overwrite the
            // resources folder
            var project = CurrentProject;
            if (DBObjectBase.IsNullOrEmpty(project))
                return FolderStorageManager.ResourcesFolder;

            var alternativeResourcesFolder = project.Settings.AlternativeResourcesFolderPath;
            if (alternativeResourcesFolder is {Exists: true})
                return new DirectoryInfo(alternativeResourcesFolder.FullName);

            // return default resources folder
            return FolderStorageManager.ResourcesFolder;
        }
    }

    /// <summary>
    /// Returns the local temporary resources folder. When you read something from your network place you can store it in this folder,
    /// so you can do the reading operation only once per session!
    /// </summary>
    protected DirectoryInfo LocalTemporaryResourcesFolder => FolderStorageManager.LocalTemporaryResourcesFolder;

    /// <summary>
    /// This is the base folder for all installed (associated with this app instance) plugins!
    /// </summary>
    public DirectoryInfo ApplicationPlugInsFolder => FolderStorageManager.ApplicationPlugInsFolder;
    #endregion

    #region PlugIns

    public PlugInManager PlugInManager => _plugInManager ??= new PlugInManager(this);
    #endregion

    #region Informations

    public virtual void AddToPropertyGrid(ExtendedPropertyTable grid)
    {
        grid[Resources.SR_AddToPropertyGrid_IsFirstStart] =
            ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("FirstStart"),true)
                ? Resources.SR_BooleanLocalizedConverter_True
                : Resources.SR_BooleanLocalizedConverter_False;

        grid[Resources.SR_AddToPropertyGrid_ApplicationVersion] = AppVersionInfo.Version;
        grid[Resources.SR_AddToPropertyGrid_StationaryNewFolder] = StationaryNewFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_StationaryNewBlankFolder] = StationaryNewBlankFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_StationaryFirstStartFolder] = StationaryFirstStartFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_CurrentUserStorageBaseFolder] = CurrentUserStorageBaseFolderPath.FullName;
        grid[Resources.SR_AddToPropertyGrid_PackagingFolder] = PackagingFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_ProjectsFolder] = ProjectsFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_RootInstallationFolder] = RootInstallationFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_SettingsFolder] = MiscSettingsFolderPath.FullName;
        grid[Resources.SR_AddToPropertyGrid_ResourcesFolder] = ResourcesFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_LocalTemporaryResourcesFolder] = LocalTemporaryResourcesFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_PlugInsFolder] = ApplicationPlugInsFolder.FullName;
        grid[Resources.SR_AddToPropertyGrid_IsPortable] = new SybeNixCommandLineInfo(this).IsPortable;

        addAppConfigSwitchDescriptionToPropertyGrid(grid, "isWindowsVistaCompatibilityMode", Resources.SR_Host_AddToPropertyGrid_isWindowsVistaCompatibilityMode);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "disableWindowsVistaCompatibilityMode", Resources.SR_Host_AddToPropertyGrid_disableWindowsVistaCompatibilityMode);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "language"
            , Resources.SR_Host_AddToPropertyGrid_language);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "disablePlugIns"
            , Resources.SR_Host_AddToPropertyGrid_disablePlugIns);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "storeWebHostInHttpApplication"
            , Resources.SR_Host_AddToPropertyGrid_storeWebHostInHttpApplication);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "enableSupportOptionsOnForms"
            , Resources.SR_Host_AddToPropertyGrid_enableSupportOptionsOnForms);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.ObjectInCacheMaxLivetimeSeconds"
            , Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.BackgroundScavengerIntervalSeconds"
            , Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.MaximumObjectsInCacheBeforeScavening"
            , Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.ObjectsToRemoveWhenScavening"
            , Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.IsActive"
            , Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "externalConfigurationFilePath"
            , Resources.SR_Host_AddToPropertyGrid_externalConfigurationFilePath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryNewFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryNewFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryNewBlankFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryNewBlankFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeCurrentUserStorageBaseFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeCurrentUserStorageBaseFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativePackagingFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeProjectsFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeSettingsFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeResourcesFolderPath"
            , Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "licenseKey"
            , Resources.SR_Host_AddToPropertyGrid_licenseKey);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "disableRenderScripting"
            , Resources.SR_Host_AddToPropertyGrid_disableRenderScripting);
        addAppConfigSwitchDescriptionToPropertyGrid(grid, "portable"
            , Resources.SR_Host_AddToPropertyGrid_portable);

        // Now append descriptions for all the plugins!
        foreach (var plugInAssembly in PlugInManager.AllPlugInAssemblies)
        {
            foreach (var rawKey in plugInAssembly.RawConfigurationFileAppSettingDescriptions.Keys)
            {
                addAppConfigSwitchDescriptionToPropertyGrid(
                    grid, rawKey, plugInAssembly.RawConfigurationFileAppSettingDescriptions[rawKey]);
            }
        }
    }

    private DirectoryInfo makeTemplateFolderpathSilent(string relativeFolderPath)
    {
        return new DirectoryInfo(ZspPathHelper.Combine(ResourcesFolder.FullName, relativeFolderPath) ?? string.Empty);
    }

    public bool CheckTemplateFolderPath(string relativeFolderPath) => makeTemplateFolderpathSilent(relativeFolderPath).Exists;

    public string GetMakeTemplateFolderPathExceptionMessage(string relativeFolderPath) => GetMakeTemplateFolderPathExceptionMessage(makeTemplateFolderpathSilent(relativeFolderPath));

    private static string GetMakeTemplateFolderPathExceptionMessage(DirectoryInfo fullDirectoryPath)
    {
        return string.Format(Resources.SR_Host_MakeTemplateFolderPath_TemplateFolderNotFound, fullDirectoryPath);

    }
    public DirectoryInfo MakeTemplateFolderPath(string relativeFolderPath)
    {
        var directoryInfo = makeTemplateFolderpathSilent(relativeFolderPath);
        if (directoryInfo.Exists)
            return directoryInfo;

        // if it does not exist, throw an exception telling that the templates folder is not accessible!
        var msg = GetMakeTemplateFolderPathExceptionMessage( directoryInfo);
        throw new Exception(msg);
    }

    /// <summary>
    /// Builds the template file path from a relative path. Example: Passing
    /// "Export\ExcelToursTrainingsuebersicht_TEMPLATE.xls" returns the full path to the template file.
    /// </summary>
    public FileInfo MakeTemplateFilePath(string relativeFilePath, bool throwIfNotFound)
    {
        var resultFile = ResourcesFolder.CombineFile( relativeFilePath);
        if (!throwIfNotFound || (resultFile is not null && resultFile.Exists)) return resultFile!;

        throw new Exception(string.Format(Resources.SR_Host_MakeTemplateFilePath_TemplateFileNotFound, resultFile));
    }

    protected void OnExceptionOccurred(ExceptionOccurredEventArgs args)
    {
        ExceptionOccurred?.Raise(this, args);
    }

    private string collectMacro(string macroName)
    {
        doCollectMacro(macroName);
        return "$(" + macroName + ")";
    }

    /// <summary>
    /// Adds a macro to the list of used macros, if not yet in this list.
    /// </summary>
    private void doCollectMacro(string macroName)
    {
        if (string.IsNullOrEmpty(macroName))
            return;

        lock (_macroNames)
        {
            if (!_macroNames.Contains(macroName))
                _macroNames.Add(macroName);
        }
    }

    public string ExpandPlaceHolders(string text) => ((IPlaceholdersExpander)this).ExpandPlaceHolders(text);

    string IPlaceholdersExpander.ExpandPlaceHolders(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        // Ensure we do not rec the call to here!
        if(_isInsideExpandPlaceHolders)
            return text;

        _isInsideExpandPlaceHolders = true;
        try
        {
            var result = new StringBuilder(text);
            result.Replace(collectMacro("Language2"), UsedUILanguage2);
            result.Replace(collectMacro("UsedUILanguage2"), UsedUILanguage2);
            result.Replace(collectMacro("ApplicationPlugInsFolder"), FolderStorageManager.ApplicationPlugInsFolder.FullName);
            result.Replace(collectMacro("ApplicationsFolder"), FolderStorageManager.ApplicationsFolder.FullName);
            result.Replace(collectMacro("CurrentUserStorageBaseFolderPath"), FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName);
            result.Replace(collectMacro("MiscSettingsFolderPath"), FolderStorageManager.MiscSettingsFolderPath.FullName);
            result.Replace(collectMacro("PackagingFolder"), FolderStorageManager.PackagingFolder.FullName);
            result.Replace(collectMacro("ProjectsFolder"), FolderStorageManager.ProjectsFolder.FullName);
            result.Replace(collectMacro("ResourcesFolder"), FolderStorageManager.ResourcesFolder.FullName);
            result.Replace(collectMacro("RootInstallationFolder"), FolderStorageManager.RootInstallationFolder.FullName);
            result.Replace(collectMacro("StationaryFirstStartFolder"), FolderStorageManager.StationaryFirstStartFolder.FullName);
            result.Replace(collectMacro("StationaryFolder"), FolderStorageManager.StationaryFolder.FullName);
            result.Replace(collectMacro("StationaryNewFolder"), FolderStorageManager.StationaryNewFolder.FullName);
            result.Replace(collectMacro("StationaryNewBlankFolder"), FolderStorageManager.StationaryNewBlankFolder.FullName);

            var project = CurrentProject;
            var hasProject = project?.IsLoaded == true;
            result.Replace(collectMacro("CurrentProject.BaseFolderPath"), hasProject ? project!.BaseFolderPath.FullName : string.Empty);
            result.Replace(collectMacro("CurrentProject.Name"), hasProject  ? project!.Name : string.Empty);
            result.Replace(collectMacro("CurrentProject.Title"), hasProject ? project!.Title : string.Empty);

            var user = project is null || !hasProject ? null : CurrentUser;
            var hasUser = user is not null;
            result.Replace(collectMacro("CurrentUser.SamName"), hasUser ? user!.SamName : string.Empty);
            result.Replace(collectMacro("CurrentUser.Password"), hasUser ? user!.Password : string.Empty);
            result.Replace(collectMacro("CurrentUser.EMail"), hasUser ? user!.EMail : string.Empty);
            result.Replace(collectMacro("CurrentUser.Name"), hasUser ? user!.NameIntelli : string.Empty);

            // Now let the log concentrator finish the whole job, this is probably necessary for the rest of the placeholders
            // that were not handled above
            return LogCentral.ExpandFilePathMacros(result.ToString());
        }
        finally
        {
            _isInsideExpandPlaceHolders = false;
        }
    }

    /// <summary>
    /// This is a template method! Called once, right before first log messages are written
    /// </summary>
    protected virtual void InitializeLogging()
    {
    }

    protected virtual void OnStateChanged(HostStateChangedEventArgs args)
    {
    }

    ///<summary>
    /// Detects the root installation folder by several methods, depending on the detected OS
    /// platform type.
    ///</summary>
    public virtual DirectoryInfo? GetRootInstallationFolder()
    {
        var location = Path.GetDirectoryName(GetType().Assembly.Location);
        if (location == null)
            return null;

        return new DirectoryInfo(ZspPathHelper.GetParentPath(location.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
    }

    /// <summary>
    /// <see cref="ApplicationContext.InitializeHostPartially"/>
    /// </summary>
    protected virtual void InitializeInstance()
    {
        BugTrackerApi.Common.BugTrackerApi.CheckEnableUnsafeSsl();
        BugTrackerApi.Common.BugTrackerApi.CheckEnableSecurityProtocols(ConvertHelper.ToString(PersistanceHelper.RestoreValue("securityProtocols")));

        IsFirstStart = Convert.ToBoolean(PersistanceHelper.RestoreValue("FirstStart", true));
        var previousAppVersion = PersistanceHelper.RestoreValue("FirstStartAtVersion") as string;
        var previousFileVersion = PersistanceHelper.RestoreValue("FirstStartAtFileVersion") as string;

        var version = string.IsNullOrEmpty(previousAppVersion) ? new Version() : new Version(previousAppVersion);
        var storedFileVersion = string.IsNullOrEmpty(previousFileVersion) ? new Version() : new Version(previousFileVersion);
        var actualVersion = AppVersionInfo.Version;
        var actualFileVersion = AppVersionInfo.FileVersion;
        _isFirstStartAtNewVersion =
            version < actualVersion ||
            (version.Major == actualVersion.Major &&
             version.Minor == actualVersion.Minor &&
             version.Build == actualVersion.Build &&
             version.Revision != actualVersion.Revision);

        _isFirstStartAtNewVersion |=
            storedFileVersion < actualFileVersion ||
            (storedFileVersion.Major == actualFileVersion.Major &&
             storedFileVersion.Minor == actualFileVersion.Minor &&
             storedFileVersion.Build == actualFileVersion.Build &&
             storedFileVersion.Revision != actualFileVersion.Revision);

        LogCentral.MacroResolver = new ExpandFilePathMacrosResolverWrapper(resolveFilePathsMacros);
        InitializeLogging();

        LogCentral.Current.LogInfo($"Checking for first start results in: '{IsFirstStart}'.");
        LogCentral.Current.LogInfo($"Checking for first start at new version results in: '{IsFirstStartAtNewVersion}' (current version is '{actualVersion}', previous version was '{previousAppVersion}').");

        // Initialize language after logging is avaiable. We want to see the log entries ;-)
        initializeLanguage();
    }

    /// <summary>
    /// <see cref="ApplicationContext.CleanupHostPartially"/>
    /// </summary>
    protected virtual void ExitInstance()
    {
        saveSettings();
    }

    private static void saveSettings()
    {
        // When we exit successfully so far, mark us as "already ran"
        PersistanceHelper.SaveValue("FirstStart", false);
        PersistanceHelper.SaveValue("FirstStartAtVersion",
            AppVersionInfo.Version.ToString());
        PersistanceHelper.SaveValue("FirstStartAtFileVersion",
            AppVersionInfo.FileVersion.ToString());
        PersistanceHelper.Storage.Flush();
    }

    public virtual object? ExecuteMethod(string methodName, params object[] arguments)
    {
        #pragma warning disable IDE0010
        switch (methodName)
        {
            case "ExpandCommonBugTrackerPlaceHolders":
                var projectController = new ProjectController(CurrentProject);
                return projectController.ExpandCommonBugTrackerPlaceHolders(arguments[0] as string);

            default:
                throw new ArgumentException(
                    string.Format(Resources.SR_Host_ExecuteMethod_UnknownMethodName, methodName), nameof(methodName));
        }
        #pragma warning restore IDE0010
    }

    private static void addAppConfigSwitchDescriptionToPropertyGrid(ExtendedPropertyTable grid, string rawKey, string rawDescription)
    {
        var categoryDescription = Resources.SR_Host_addAppConfigSwitchDescriptionToPropertyGrid_ConfigurationFile;
        var propertyText = rawDescription + " – " + rawKey;
        grid[propertyText, categoryDescription] = FlexibleConfigurationManager.AppSettings[rawKey];
    }

    #endregion

    #region Fields

    private readonly List<string> _macroNames = new();
    private readonly IHttpContextAccessor? _webContext;
    private bool _insideResolveFilePathsMacros;
    private bool _isFirstStartAtNewVersion;
    private bool _forcedApplicationExit;
    private PlugInManager? _plugInManager;
    private CultureInfo? _mainCulture;
    [ThreadStatic]
    private static bool _isInsideExpandPlaceHolders;
    #pragma warning disable SA1401
    private static volatile RuntimeAppBaseHost? _current;
    #pragma warning restore SA1401
    private bool _isLanguageInitialized;
    /// <summary>
    /// This is a critical section used for locking pretty complicated sections of code only.
    /// </summary>
    private readonly Lock _thisLock = new();
    private static readonly Lock TlsLock = new();

    private FastSmartWeakEvent<ExceptionOccurredEventHandler> ExceptionOccurred { get; } = new ();
    #endregion

    #region Properties
    /// <summary>
    /// The two-letter UI language in use. If not set, the current UI culture is used.
    /// </summary>
    [AllowNull, MaybeNull]
    private string _usedUILanguage2;
    public string UsedUILanguage2
    {
        get
        {
            if (!string.IsNullOrEmpty(_usedUILanguage2))
                return _usedUILanguage2;

            return CultureHelper.GetSupportedLanguage2(CultureInfo.CurrentUICulture);
        }
        private set => _usedUILanguage2 = value;
    }

    #endregion
    #region Localization


    private void checkInitializeLanguage()
    {
        if (!_isLanguageInitialized)
        {
            _isLanguageInitialized = true;
            initializeLanguage();
        }
    }

    /// <summary>
    /// Initializes the language the requirements set in the app.config.
    /// </summary>
    private void initializeLanguage()
    {
        LogCentral.Current.LogInfo("About to initialize languages.");
        CultureInfo? usedCulture = null;
        var cmdlineArgs = new SybeNixCommandLineInfo(this);
        if (!string.IsNullOrWhiteSpace(cmdlineArgs.Language2))
        {
            var supportedUiCulture = CultureHelper.GetSupportedUICultureFromTwoLetterWindowsLanguageName(cmdlineArgs.Language2);
            if (supportedUiCulture is not null)
                usedCulture = supportedUiCulture;
        }

        var fixedLanguage = FlexibleConfigurationManager.AppSettings["language"];
        if (usedCulture is null && !string.IsNullOrEmpty(fixedLanguage))
        {
            if (fixedLanguage!.Length >= 2)
            {
                var supportedUiCulture = CultureHelper.GetSupportedUICultureFromTwoLetterWindowsLanguageName(fixedLanguage);
                if (supportedUiCulture is not null)
                    usedCulture = supportedUiCulture;
            }
        }

        usedCulture ??= CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures,Thread.CurrentThread.CurrentCulture);
        UsedUILanguage2 = CultureHelper.GetSupportedLanguage2(usedCulture);
        CultureHelper.ApplyCultureToAllUIElements(usedCulture);
        _mainCulture = usedCulture;
        FolderStorageManager.FlushCache();
        FolderStorageManager.FillCache();
    }

    public void ApplyCulture()
    {
        checkInitializeLanguage();
        CultureHelper.ApplyCultureToCurrentThread(_mainCulture);
    }
    #endregion

    private void resolveFilePathsMacros(string macroName, ref string? macroValueToReplaceWith)
    {
        if (_insideResolveFilePathsMacros)
            return;

        _insideResolveFilePathsMacros = true;
        try
        {
            if (macroName.EqualsNoCase("CurrentUserStorageBaseFolderPath"))
            {
                macroValueToReplaceWith = FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName;
                return;
            }

            if (macroName.EqualsNoCase("Language2"))
            {
                macroValueToReplaceWith =
                    CultureHelper.GetSupportedLanguage2(Thread.CurrentThread.CurrentUICulture);
                return;
            }

        }
        finally
        {
            _insideResolveFilePathsMacros = false;
        }
    }
}
