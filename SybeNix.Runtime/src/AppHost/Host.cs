/*
 * Provides the application host: one shared object that the rest of the runtime reaches through
 * Host.Current to get folders, settings, the current project, plug-ins, the thread pool and the UI
 * language. Subclasses supply the storage, project, plug-in and UI pieces through abstract
 * members, while this base class derives folder paths from a FolderStorageManager it creates in
 * its constructor. InitializeInstance must run at startup: it compares the stored first-start
 * version against the running version, hooks the logging macro resolver, and picks the UI culture.
 * ExitInstance writes those version values back so the next start compares against them.
 * ExpandPlaceHolders replaces $(Name) macros with language, folder, project and user values, and
 * records each macro name it handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using BugTrackerApi.Common;
using BugTrackerApi.Contracts;
using SybeNix.AppVersion;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.FolderStorages;
using SybeNix.Runtime.Code.PlugIns;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Logging;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.Sys.Security;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Logging;

namespace SybeNix.Runtime.Code.AppHost
{
  /// <summary>
  /// Base for the concrete hosts; only one instance is meant to be current, found through the
  /// static Current property.
  /// </summary>
  public abstract class Host :
    IPropertyGridInformationProvider
  {
    #region Events

    /// <summary>
    /// Raised by OnExceptionOccurred; FastSmartWeakEvent is the type the subscriptions are held in.
    /// </summary>
    public FastSmartWeakEvent<ExceptionOccurredEventHandler> ExceptionOccurred { get; } =
      new FastSmartWeakEvent<ExceptionOccurredEventHandler>();

    #endregion

    #region fields

    /// <summary>
    /// Per-thread guard, so a nested call to ExpandPlaceHolders on the same thread returns its text
    /// unchanged instead of recursing; other threads are not blocked by it.
    /// </summary>
    [ThreadStatic]
    private static bool _isInsideExpandPlaceHolders;
    /// <summary>
    /// Host set outside a web request; volatile so other threads see a new value without taking a
    /// lock.
    /// </summary>
    private static volatile Host _current;
    /// <summary>
    /// Read by GetExceptionForStoredLinkID; an id with no entry gives null.
    /// </summary>
    private readonly Dictionary<int, Exception> _exceptionLinkMap = new Dictionary<int, Exception>();
    /// <summary>
    /// Every macro name ExpandPlaceHolders has handled; also used as the lock object by
    /// FilePathMacroNames and doCollectMacro.
    /// </summary>
    private readonly List<string> _macroNames = new List<string>();

    // Critical section variable
    // ReSharper disable once InconsistentNaming
    private readonly object _thisLock = new object();
    /// <summary>
    /// Guard against re-entering resolveFilePathsMacro; unlike the expansion guard it is per
    /// instance, not per thread.
    /// </summary>
    private bool _insideResolveFilePathsMacros;
    private readonly FolderStorageManager _folderStorageManager;
    private bool _forcedApplicationExit;

    #endregion

    #region properties

    /// <summary>
    /// The abstract members below are what each concrete host must supply; this class only reads
    /// them.
    /// </summary>
    public abstract IPersistentPairStorage GlobalPersistentStorage { get; }

    public abstract IPersistentPairStorage UserPersistentStorage { get; }

    public abstract BugTrackerModuleBase BugTrackerModule { get; }

    public abstract Project CurrentProject { get; }

    public abstract IPlugInHost PlugInHost { get; set; }

    public abstract HostOptions Options { get; }

    public abstract DataCacheManager CacheManager { get; }

    public abstract IntPtr MainFormHandle { get; }

    public abstract bool IsLoggingActivated { get; }

    public abstract IInlineImageUrlConverter InlineImageUrlConverter { get; }

    #endregion

    #region actions

    public abstract void NotifyAboutException(Exception x);

    public abstract Process ShellExecute(string url);

    #endregion

    #region construction

    /// <summary>
    /// Sets up folder storage first, so folder properties work even before InitializeInstance runs.
    /// </summary>
    protected Host()
    {
      _folderStorageManager = new FolderStorageManager(this);

      // The field's own initial value (false) is the default when the setting is missing or
      // unparsable.
      _isWindowsVistaCompatibilityMode = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings[
        "isWindowsVistaCompatibilityMode"], _isWindowsVistaCompatibilityMode);
      bool disableWindowsVistaCompatibilityMode =
        ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["disableWindowsVistaCompatibilityMode"], false);
      // An explicit disable switch wins over the enable switch.
      if (disableWindowsVistaCompatibilityMode)
        _isWindowsVistaCompatibilityMode = false;
      // If neither switch turned the mode on, it is switched on here. The net result is that the
      // mode is on unless disableWindowsVistaCompatibilityMode is true. For example, with no
      // settings at all, the trace message is written and the flag ends up true.
      if (!_isWindowsVistaCompatibilityMode && !disableWindowsVistaCompatibilityMode)
      {
        Trace.Write("Automatically turning on Vista compatibility mode, " +
                    $"because of detected OS version '{Environment.OSVersion.Version}'.");
        _isWindowsVistaCompatibilityMode = true;
      }
    }

    #endregion

    #region properties of This

    /// <summary>
    /// Set to true whenever ForcedApplicationExit is set to true; subclasses may also set it.
    /// </summary>
    public bool IsExiting { get; protected set; }


    /// <summary>
    /// Both the read and the write go through _thisLock. Setting true also sets IsExiting, but
    /// setting false does not clear IsExiting again.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    public bool ForcedApplicationExit
    {
      get
      {
        lock (_thisLock)
        {
          return _forcedApplicationExit;
        }
      }
      set
      {
        lock (_thisLock)
        {
          _forcedApplicationExit = value;
          if (value)
            IsExiting = true;
        }
      }
    }

    #endregion

    #region macros

    /// <summary>
    /// Returns the macro names in sorted order.
    /// </summary>
    public string[] FilePathMacroNames
    {
      get
      {
        // The lock on _macroNames is taken again on the same thread inside doCollectMacro, which
        // Monitor allows. The dummy expansion makes collectMacro run for every known macro before
        // the list is copied. If this getter is reached from inside an expansion on the same
        // thread, the guard skips the expansion and only the names collected so far are returned.
        lock (_macroNames)
        {
          // make sure collected the names
          ExpandPlaceHolders("Just some text");

          _macroNames.Sort();
          return _macroNames.ToArray();
        }
      }
    }

    #endregion

    #region properties of Application

    /// <summary>
    /// Looked up anew on every access; see CurrentInstance for the order of the stores.
    /// </summary>
    public static Host Current => CurrentInstance;

    public FolderStorageManager FolderStorageManager => _folderStorageManager;

    /// <summary>
    /// A fixed value; it does not depend on how the assembly was built.
    /// </summary>
    public string ApplicationBuildFlavour => "RELEASE";

    /// <summary>
    /// Null when there is no managed entry assembly, for example when hosted by unmanaged code.
    /// </summary>
    public static string EntryAssemblyLocation => Assembly.GetEntryAssembly()?.Location;

    public static string CallingAssemblyLocation => Assembly.GetCallingAssembly().Location;

    public static string ExecutingAssemblyLocation => Assembly.GetExecutingAssembly().Location;

    /// <summary>
    /// Each of these switches is read from configuration on every access; a missing or unparsable
    /// value gives false.
    /// </summary>
    public static bool WantDisablePlugIns =>
      ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["disablePlugIns"], false);

    public static bool StoreWebHostInHttpApplication =>
      ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["storeWebHostInHttpApplication"], false);

    /// <summary>
    /// The getter tries three stores in turn: the static field, then the current HTTP request's
    /// application or session, then the thread's named data slot. The first non-null result wins.
    /// The setter never writes the thread slot; that slot is filled only through SetToTls.
    /// </summary>
    protected static Host CurrentInstance
    {
      get
      {
        Host candidate = null;
        if (_current != null)
          candidate = _current;
        if (candidate == null && HttpContext.Current != null)
          candidate = GetFromHttpContext(HttpContext.Current);
        if (candidate == null)
          candidate = GetFromTls();
        return candidate;
      }
      set
      {
        // Inside a web request, the host goes into the application or the session, depending on
        // "storeWebHostInHttpApplication"; a request without session state, such as application
        // start, uses the application. Outside a request, it goes into the static field.
        if (HttpContext.Current != null)
        {
          if (StoreWebHostInHttpApplication || HttpContext.Current.Session == null)
            HttpContext.Current.Application["Host.current"] = value;
          else
            HttpContext.Current.Session["Host.current"] = value;
        }
        else
          _current = value;
      }
    }

    /// <summary>
    /// Decided once in the constructor; see the switch handling there.
    /// </summary>
    private readonly bool _isWindowsVistaCompatibilityMode;
    public bool IsWindowsVistaCompatibilityMode => _isWindowsVistaCompatibilityMode;

    private bool _isFirstStart;
    /// <summary>
    /// True until ExitInstance has saved "FirstStart" as false; it is loaded in InitializeInstance.
    /// </summary>
    public bool IsFirstStart => _isFirstStart;

    private bool _isFirstStartAtNewVersion;
    /// <summary>
    /// A first start overall also counts as a first start at a new version.
    /// </summary>
    public bool IsFirstStartAtNewVersion
    {
      get { return _isFirstStart || _isFirstStartAtNewVersion; }
    }

    /// <summary>
    /// Created lazily by the ThreadPoolManager property; volatile so the double-checked lock below
    /// publishes it safely.
    /// </summary>
    private volatile ThreadPoolManager _threadPoolManager;
    public ThreadPoolManager ThreadPoolManager
    {
      // Double-checked locking: the outer check avoids the lock once the pool exists, and the
      // inner check stops two threads that both passed the outer check from creating two pools.
      get
      {
        if (_threadPoolManager == null)
        {
          lock (_thisLock)
          {
            if (_threadPoolManager == null)
              _threadPoolManager = CreateThreadPoolManager();
          }
        }
        return _threadPoolManager;
      }
    }

    /// <summary>
    /// The folder properties below pass straight through to the FolderStorageManager created in the
    /// constructor.
    /// </summary>
    public ZlpDirectoryInfo StationaryNewFolder => _folderStorageManager.StationaryNewFolder;

    public ZlpDirectoryInfo StationaryNewBlankFolder => _folderStorageManager.StationaryNewBlankFolder;

    public ZlpDirectoryInfo StationaryFirstStartFolder => _folderStorageManager.StationaryFirstStartFolder;

    public ZlpDirectoryInfo StationaryFolder => _folderStorageManager.StationaryFolder;

    public ZlpDirectoryInfo CurrentUserStorageBaseFolderPath =>
      _folderStorageManager.CurrentUserStorageBaseFolderPath;

    public virtual ZlpDirectoryInfo PackagingFolder => _folderStorageManager.PackagingFolder;

    public ZlpDirectoryInfo ProjectsFolder => _folderStorageManager.ProjectsFolder;

    public bool PerformFirstStartOperations => _folderStorageManager.PerformFirstStartOperations;

    public ZlpDirectoryInfo RootInstallationFolder => _folderStorageManager.RootInstallationFolder;

    public ZlpDirectoryInfo MiscSettingsFolderPath => _folderStorageManager.MiscSettingsFolderPath;

    public ZlpDirectoryInfo ApplicationsFolder => _folderStorageManager.ApplicationsFolder;

    /// <summary>
    /// Uses the current project's alternative resources folder only when a project is present, a
    /// path is set and that folder exists on disk; otherwise it falls back to the shared resources
    /// folder. The template path helpers below therefore resolve against whichever folder this
    /// returns.
    /// </summary>
    public ZlpDirectoryInfo ResourcesFolder
    {
      get
      {
        Project project = CurrentProject;
        if (DBObjectBase.IsNullOrEmpty(project))
          return _folderStorageManager.ResourcesFolder;
        ZlpDirectoryInfo alternativeResourcesFolder = project.Settings.AlternativeResourcesFolderPath;
        if (alternativeResourcesFolder != null && alternativeResourcesFolder.Exists)
          return alternativeResourcesFolder;
        return _folderStorageManager.ResourcesFolder;
      }
    }

    public ZlpDirectoryInfo LocalTemporaryResourcesFolder => _folderStorageManager.LocalTemporaryResourcesFolder;

    public ZlpDirectoryInfo ApplicationPlugInsFolder => _folderStorageManager.ApplicationPlugInsFolder;

    /// <summary>
    /// Created on first access without a lock, so concurrent first calls could each build a
    /// manager.
    /// </summary>
    public PlugInManager PlugInManager => _plugInManager ?? (_plugInManager = new PlugInManager());

    private PlugInManager _plugInManager;

    /// <summary>
    /// Before initializeLanguage has set a value, this falls back to the language derived from the
    /// UI thread's current culture.
    /// </summary>
    public string UsedUILanguage3
    {
      get
      {
        if (!string.IsNullOrEmpty(_usedUILanguage3))
          return _usedUILanguage3;
        return CultureHelper.GetSupportedLanguage3(Application.CurrentCulture);
      }
      private set { _usedUILanguage3 = value; }
    }

    /// <summary>
    ///   Deutsch: DE
    ///   English: EN
    /// </summary>
    public string UsedUILanguage2 => UsedUILanguage3.Substring(0, 2);

    /// <summary>
    /// Set by initializeLanguage from the chosen culture's ThreeLetterWindowsLanguageName.
    /// </summary>
    private string _usedUILanguage3;

    /// <summary>
    /// Fills the diagnostics grid with the first-start flag, the version, each resolved folder and
    /// the current value of every known configuration switch, followed by each switch described by
    /// the loaded plug-ins. The first-start entry reads the persisted value directly, defaulting to
    /// true when nothing is stored.
    /// </summary>
    public virtual void AddToPropertyGrid(ExtendedPropertyTable grid)
    {
      grid[Resources.SR_AddToPropertyGrid_IsFirstStart] =
        ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("FirstStart"), true)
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
      grid[Resources.SR_AddToPropertyGrid_IsPortable] = SybeNixCommandLineInfo.Current.IsPortable;
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "isWindowsVistaCompatibilityMode", // 
        Resources.SR_Host_AddToPropertyGrid_isWindowsVistaCompatibilityMode);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "disableWindowsVistaCompatibilityMode", // 
        Resources.SR_Host_AddToPropertyGrid_disableWindowsVistaCompatibilityMode);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "language", //
        Resources.SR_Host_AddToPropertyGrid_language);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "disablePlugIns", //
        Resources.SR_Host_AddToPropertyGrid_disablePlugIns);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "storeWebHostInHttpApplication", //
        Resources.SR_Host_AddToPropertyGrid_storeWebHostInHttpApplication);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "enableSupportOptionsOnForms", //
        Resources.SR_Host_AddToPropertyGrid_enableSupportOptionsOnForms);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.ObjectInCacheMaxLivetimeSeconds", //
        Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
      addAppConfigSwitchDescriptionToPropertyGrid(grid,
        "dataCache.BackgroundScavengerIntervalSeconds", //
        Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.MaximumObjectsInCacheBeforeScavening", //
        Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.ObjectsToRemoveWhenScavening", //
        Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "dataCache.IsActive", //
        Resources.SR_Host_AddToPropertyGrid_dataCache_ObjectInCacheMaxLivetimeSeconds);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "externalConfigurationFilePath", //
        Resources.SR_Host_AddToPropertyGrid_externalConfigurationFilePath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryNewFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryNewFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryNewBlankFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryNewBlankFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeStationaryFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeCurrentUserStorageBaseFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeCurrentUserStorageBaseFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativePackagingFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeProjectsFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeSettingsFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "alternativeResourcesFolderPath", //
        Resources.SR_Host_AddToPropertyGrid_alternativeStationaryFolderPath);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "licenseKey", //
        Resources.SR_Host_AddToPropertyGrid_licenseKey);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "disableRenderScripting", //
        Resources.SR_Host_AddToPropertyGrid_disableRenderScripting);
      addAppConfigSwitchDescriptionToPropertyGrid(grid, "portable", //
        Resources.SR_Host_AddToPropertyGrid_portable);
      // Plug-ins add their own setting keys; each is shown with the description the plug-in
      // supplies.
      foreach (IPlugInAssembly plugIn in PlugInManager.AllPlugInAssemblies)
      {
        foreach (string rawKey in plugIn.RawConfigurationFileAppSettingDescriptions.Keys)
        {
          addAppConfigSwitchDescriptionToPropertyGrid(grid, rawKey,
            plugIn.RawConfigurationFileAppSettingDescriptions[rawKey]);
        }
      }
    }

    #endregion

    #region get/make file path

    /// <summary>
    /// True only when the folder under ResourcesFolder exists; never throws for a missing folder.
    /// </summary>
    public bool CheckTemplateFolderPath(string relativeFolderPath)
    {
      var path = MakeTemplateFolderpathSilent(relativeFolderPath);
      return path.Exists;
    }

    /// <summary>
    /// Only builds the path under ResourcesFolder; nothing is checked on disk here.
    /// </summary>
    private ZlpDirectoryInfo MakeTemplateFolderpathSilent(string relativeFolderPath)
    {
      ZlpDirectoryInfo directoryPath =
        new ZlpDirectoryInfo(ZlpPathHelper.Combine(ResourcesFolder.FullName, relativeFolderPath));
      return directoryPath;
    }

    private static string GetMakeTemplateFolderPathExceptionMessage(ZlpDirectoryInfo fullDirectoryPath)
    {
      return string.Format(Resources.SR_Host_MakeTemplateFolderPath_TemplateFolderNotFound, fullDirectoryPath);
    }

    /// <summary>
    /// Gives the same "not found" message MakeTemplateFolderPath throws, so callers can report it
    /// without catching an exception.
    /// </summary>
    public string GetMakeTemplateFolderPathExceptionMessage(string relativeFolderPath)
    {
      var fullDirectoryPath = MakeTemplateFolderpathSilent(relativeFolderPath);
      return GetMakeTemplateFolderPathExceptionMessage(fullDirectoryPath);
    }

    /// <summary>
    /// Throws a plain Exception with the formatted message when the folder is absent.
    /// </summary>
    public ZlpDirectoryInfo MakeTemplateFolderPath(string relativeFolderPath)
    {
      var fullDirectoryPath = MakeTemplateFolderpathSilent(relativeFolderPath);
      if (fullDirectoryPath.Exists)
        return fullDirectoryPath;
      throw new Exception(GetMakeTemplateFolderPathExceptionMessage(fullDirectoryPath));
    }

    /// <summary>
    /// With throwIfNotFound false, the path is returned whether or not the file exists.
    /// </summary>
    public ZlpFileInfo MakeTemplateFilePath(string relativeFilePath, bool throwIfNotFound)
    {
      ZlpFileInfo filePath =
        new ZlpFileInfo(ZlpPathHelper.Combine(ResourcesFolder.FullName, relativeFilePath));
      if (!throwIfNotFound || filePath.Exists)
        return filePath;
      throw new Exception(string.Format(Resources.SR_Host_MakeTemplateFilePath_TemplateFileNotFound, filePath));
    }

    #endregion

    /// <summary>
    /// Sends the args to every subscriber of ExceptionOccurred; subclasses can override this to add
    /// handling.
    /// </summary>
    protected virtual void OnExceptionOccurred(ExceptionOccurredEventArgs args)
    {
      ExceptionOccurred?.Raise(this, args);
    }

    #region exceptions

    public Exception GetExceptionForStoredLinkID(int id)
    {
      Exception x;
      if (!_exceptionLinkMap.TryGetValue(id, out x))
        return null;
      return x;
    }

    #endregion

    #region macros

    /// <summary>
    /// Records the name and returns its token; for example, "ProjectsFolder" becomes
    /// "$(ProjectsFolder)".
    /// </summary>
    private string collectMacro(string macroName)
    {
      doCollectMacro(macroName);
      return $"$({macroName})";
    }

    private void doCollectMacro(string macroName)
    {
      // Null or empty names are ignored, and duplicates are not added twice.
      if (string.IsNullOrEmpty(macroName))
        return;
      lock (_macroNames)
      {
        if (!_macroNames.Contains(macroName))
          _macroNames.Add(macroName);
      }
    }

    /// <summary>
    /// Replaces each known $(Name) token with its current value, using ordinal, case-sensitive
    /// matching. For example, with UsedUILanguage3 "ENU", "$(Language3)\log" becomes "ENU\log", and
    /// "$(Language2)" becomes "EN". Null or empty text is returned as is. The result then goes
    /// through LogCentral.ExpandFilePathMacros, which may call back into resolveFilePathsMacro.
    /// </summary>
    public string ExpandPlaceHolders(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;
      // A nested call on the same thread, for example from a folder property that expands macros
      // itself, returns the text untouched.
      if (_isInsideExpandPlaceHolders)
        return text;
      _isInsideExpandPlaceHolders = true;
      try
      {
        // Every Replace runs even when the text holds no token, so collectMacro records all names
        // on each call; FilePathMacroNames relies on this.
        StringBuilder builder = new StringBuilder(text);
        builder.Replace(collectMacro("Language2"), UsedUILanguage2);
        builder.Replace(collectMacro("Language3"), UsedUILanguage3);

        builder.Replace(collectMacro("UsedUILanguage2"), UsedUILanguage2);
        builder.Replace(collectMacro("UsedUILanguage3"), UsedUILanguage3);

        builder.Replace(collectMacro("ApplicationPlugInsFolder"), FolderStorageManager.ApplicationPlugInsFolder.FullName);
        builder.Replace(collectMacro("ApplicationsFolder"), FolderStorageManager.ApplicationsFolder.FullName);
        builder.Replace(collectMacro("CurrentUserStorageBaseFolderPath"),
          FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName);
        builder.Replace(collectMacro("MiscSettingsFolderPath"), FolderStorageManager.MiscSettingsFolderPath.FullName);
        builder.Replace(collectMacro("PackagingFolder"), FolderStorageManager.PackagingFolder.FullName);
        builder.Replace(collectMacro("ProjectsFolder"), FolderStorageManager.ProjectsFolder.FullName);
        builder.Replace(collectMacro("ResourcesFolder"), FolderStorageManager.ResourcesFolder.FullName);
        builder.Replace(collectMacro("RootInstallationFolder"), FolderStorageManager.RootInstallationFolder.FullName);
        builder.Replace(collectMacro("StationaryFirstStartFolder"),
          FolderStorageManager.StationaryFirstStartFolder.FullName);
        builder.Replace(collectMacro("StationaryFolder"), FolderStorageManager.StationaryFolder.FullName);
        builder.Replace(collectMacro("StationaryNewFolder"), FolderStorageManager.StationaryNewFolder.FullName);
        builder.Replace(collectMacro("StationaryNewBlankFolder"),
          FolderStorageManager.StationaryNewBlankFolder.FullName);

        // Project tokens become empty strings unless a project exists and reports IsLoaded.
        Project project = CurrentProject;
        bool hasProject = project != null && project.IsLoaded;
        builder.Replace(collectMacro("CurrentProject.BaseFolderPath"),
          hasProject ? project.BaseFolderPath.FullName : string.Empty);
        builder.Replace(collectMacro("CurrentProject.Name"), hasProject ? project.Name : string.Empty);
        builder.Replace(collectMacro("CurrentProject.Title"), hasProject ? project.Title : string.Empty);

        // The user is taken only from a loaded project's settings; without one, every CurrentUser
        // token becomes empty.
        User user = project == null || !hasProject ? null : project.Settings.CurrentUser;
        bool hasUser = user != null;
        builder.Replace(collectMacro("CurrentUser.SamName"), hasUser ? user.SamName : string.Empty);
        builder.Replace(collectMacro("CurrentUser.Password"), hasUser ? user.Password : string.Empty);
        builder.Replace(collectMacro("CurrentUser.EMail"), hasUser ? user.EMail : string.Empty);
        builder.Replace(collectMacro("CurrentUser.Name"), hasUser ? user.NameIntelli : string.Empty);

        return LogCentral.ExpandFilePathMacros(builder.ToString());
      }
      finally
      {
        // Cleared in finally, so an exception from a folder or project property does not leave the
        // thread unable to expand macros later.
        _isInsideExpandPlaceHolders = false;
      }
    }

    /// <summary>
    /// Callback given to LogCentral as its macro resolver. It only sets a value for
    /// CurrentUserStorageBaseFolderPath or Language3, matched without regard to case. For any other
    /// name, or when called re-entrantly, the ref value is left unchanged.
    /// </summary>
    private void resolveFilePathsMacro(string macroName, ref string macroValueToReplaceWith)
    {
      if (_insideResolveFilePathsMacros)
        return;
      _insideResolveFilePathsMacros = true;
      try
      {
        if (macroName.EqualsNoCase("CurrentUserStorageBaseFolderPath"))
        {
          macroValueToReplaceWith = _folderStorageManager.CurrentUserStorageBaseFolderPath.FullName;
          return;
        }
        if (macroName.EqualsNoCase("Language3"))
        {
          // Here the language comes from the current thread's UI culture, not from UsedUILanguage3
          // as in ExpandPlaceHolders.
          macroValueToReplaceWith = CultureHelper.GetSupportedLanguage3(Thread.CurrentThread.CurrentUICulture);
        }
      }
      finally
      {
        _insideResolveFilePathsMacros = false;
      }
    }

    #endregion

    #region Language / culture

    /// <summary>
    /// Set by checkInitializeLanguage so that ApplyCulture initializes the language at most once
    /// through that path.
    /// </summary>
    private bool _isLanguageInitialized;
    /// <summary>
    /// The culture chosen by initializeLanguage; ApplyCulture applies it to the calling thread.
    /// </summary>
    private CultureInfo _mainCulture;

    private void checkInitializeLanguage()
    {
      if (_isLanguageInitialized)
        return;
      _isLanguageInitialized = true;
      initializeLanguage();
    }

    #endregion

    #region log

    /// <summary>
    /// Called from InitializeInstance after the macro resolver is set and before language setup;
    /// the base does nothing.
    /// </summary>
    protected virtual void InitializeLogging()
    {
    }

    /// <summary>
    /// Picks the UI culture in priority order: a three-letter language on the command line, then
    /// the "language" setting, then the best supported match for the current Windows culture. Any
    /// other length is ignored; for example, "de" falls through while "DEU" is looked up. A code
    /// that CultureHelper does not support also yields null and falls through.
    /// </summary>
    private void initializeLanguage()
    {
      LogCentral.Current.LogInfo("About to initialize languages.");

      CultureInfo culture = null;
      if (!string.IsNullOrEmpty(SybeNixCommandLineInfo.Current.Language3) && // 
          SybeNixCommandLineInfo.Current.Language3.Length == 3)
      {
        culture = CultureHelper.
          GetSupportedUICultureFromThreeLetterWindowsLanguageName(
            SybeNixCommandLineInfo.Current.Language3);
      }
      if (culture == null)
      {
        string language =
          FlexibleConfigurationManager.AppSettings["language"];
        if (!string.IsNullOrEmpty(language) && // 
            language.Length == 3)
        {
          culture = CultureHelper.
            GetSupportedUICultureFromThreeLetterWindowsLanguageName(language);
        }
      }

      // This will automatically select using current UI culture of Windows
      if (culture == null)
      {
        culture = CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures,
          Application.CurrentCulture);
      }

      // The chosen culture becomes both UsedUILanguage3 and _mainCulture, and is applied to all UI
      // elements.
      UsedUILanguage3 = culture.ThreeLetterWindowsLanguageName;
      CultureHelper.ApplyCultureToAllUIElements(culture);
      _mainCulture = culture;

      // The folder cache is emptied and refilled so that the cached folders are rebuilt with the
      // new language in effect.
      FolderStorageManager.FlushCache();
      FolderStorageManager.FillCache();
    }

    #endregion

    #region notification

    /// <summary>
    /// Wraps the state and user data in event args and passes them to OnStateChanged, which does
    /// nothing unless overridden.
    /// </summary>
    public void NotifyStateChanged(string newState, object userData)
    {
      HostStateChangedEventArgs args = new HostStateChangedEventArgs(newState, userData);
      OnStateChanged(args);
    }

    #endregion

    #region TLS

    /// <summary>
    /// Uses the same switch and the same session test as the CurrentInstance setter, so the read
    /// finds what was written. It reads HttpContext.Current rather than the context parameter.
    /// </summary>
    public static Host GetFromHttpContext(HttpContext context)
    {
      // The store must match the one the CurrentInstance setter used. Both are chosen by the same
      // switch and the same test for session state.
      if (StoreWebHostInHttpApplication || HttpContext.Current.Session == null)
        return HttpContext.Current.Application["Host.current"] as Host;
      return HttpContext.Current.Session["Host.current"] as Host;
    }

    /// <summary>
    /// Reads this thread's "Host" named data slot; an InvalidOperationException from the slot API
    /// gives null.
    /// </summary>
    public static Host GetFromTls()
    {
      lock (TlsLock)
      {
        try
        {
          return Thread.GetData(Thread.GetNamedDataSlot("Host")) as Host;
        }
        catch (InvalidOperationException)
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Stores the host in this thread's named slot, where CurrentInstance looks last.
    /// </summary>
    public static void SetToTls(Host host)
    {
      lock (TlsLock)
      {
        Thread.SetData(Thread.GetNamedDataSlot("Host"), host);
      }
    }

    /// <summary>
    /// Serializes the named-slot lookups in GetFromTls and SetToTls.
    /// </summary>
    private static readonly object TlsLock = new object();

    #endregion

    #region thread pool

    /// <summary>
    /// Used only from the ThreadPoolManager getter, under _thisLock.
    /// </summary>
    protected ThreadPoolManager CreateThreadPoolManager()
    {
      return new ThreadPoolManager(this);
    }

    #endregion

    #region standard folders

    /// <summary>
    /// Takes the folder holding this type's assembly and returns its parent, trimming trailing
    /// separators first so the parent is computed correctly. For example, an assembly in
    /// ...\App\bin gives ...\App. Returns null when the directory name cannot be determined.
    /// </summary>
    public virtual ZlpDirectoryInfo GetRootInstallationFolder()
    {
      string binPath = Path.GetDirectoryName(GetType().Assembly.Location);
      if (binPath == null)
        return null;
      return new ZlpDirectoryInfo(
        ZlpPathHelper.GetParentPath(binPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
    }

    #endregion

    /// <summary>
    /// Startup sequence: SSL setting check, first-start flags from persisted values, macro resolver
    /// hook, subclass logging, then language. The resolver must be set before InitializeLogging, in
    /// case logging paths use macros that need it.
    /// </summary>
    protected virtual void InitializeInstance()
    {
      BugTrackerApi.Common.BugTrackerApi.CheckEnableUnsafeSsl();

      // A missing "FirstStart" value defaults to true, so a fresh installation counts as a first
      // start.
      _isFirstStart = Convert.ToBoolean(
        PersistanceHelper.RestoreValue("FirstStart", true));
      string firstStartAtVersion =
        PersistanceHelper.RestoreValue("FirstStartAtVersion") as string;
      string firstStartAtFileVersion =
        PersistanceHelper.RestoreValue("FirstStartAtFileVersion") as string;
      // A missing stored version becomes 0.0, which is lower than any real version, so it counts
      // as new. A malformed stored string makes the Version constructor throw.
      Version firstStartVersion =
        string.IsNullOrEmpty(firstStartAtVersion) ? new Version() : new Version(firstStartAtVersion);
      Version firstStartFileVersion =
        string.IsNullOrEmpty(firstStartAtFileVersion) ? new Version() : new Version(firstStartAtFileVersion);
      Version currentVersion = AppVersionInfo.Version;
      Version currentFileVersion = AppVersionInfo.FileVersion;
      _isFirstStartAtNewVersion = firstStartVersion < currentVersion
                                  ||
                                  (firstStartVersion.Major == currentVersion.Major &&
                                   firstStartVersion.Minor == currentVersion.Minor &&
                                   firstStartVersion.Build == currentVersion.Build &&
                                   firstStartVersion.Revision != currentVersion.Revision);
      _isFirstStartAtNewVersion |= firstStartFileVersion < currentFileVersion
                                   ||
                                   (firstStartFileVersion.Major == currentFileVersion.Major &&
                                    firstStartFileVersion.Minor == currentFileVersion.Minor &&
                                    firstStartFileVersion.Build == currentFileVersion.Build &&
                                    firstStartFileVersion.Revision != currentFileVersion.Revision);

      // ReSharper disable once LocalizableElement
      LogCentral.MacroResolver = new ExpandFilePathMacrosResolverWrapper(resolveFilePathsMacro);
      InitializeLogging();
      LogCentral.Current.LogInfo($"Checking for first start results in: '{IsFirstStart}'.");
      LogCentral.Current.LogInfo(
        $"Checking for first start at new version results in: '{IsFirstStartAtNewVersion}' (current version is '{currentVersion}', previous version was '{firstStartAtVersion}').");
      // Runs without setting _isLanguageInitialized.
      initializeLanguage();
    }

    /// <summary>
    /// Saves the first-start values before finishing the thread pool. Reading ThreadPoolManager
    /// here creates a pool if none existed yet.
    /// </summary>
    protected virtual void ExitInstance()
    {
      saveSettings();
      ThreadPoolManager.Finish(null);
    }

    /// <summary>
    /// Records that the first start is done and stores the current version and file version, then
    /// flushes storage so they survive the exit.
    /// </summary>
    private static void saveSettings()
    {
      PersistanceHelper.SaveValue("FirstStart", false);
      PersistanceHelper.SaveValue("FirstStartAtVersion", AppVersionInfo.Version.ToString());
      PersistanceHelper.SaveValue("FirstStartAtFileVersion", AppVersionInfo.FileVersion.ToString());
      PersistanceHelper.Storage.Flush();
    }

    #region helpers

    /// <summary>
    /// Name-based dispatch for callers that cannot reference the typed API. Only
    /// "ExpandCommonBugTrackerPlaceHolders" is recognized; its first argument is taken as a string
    /// (a non-string gives null), and any other name throws ArgumentException.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedParameter.Global")]
    // ReSharper disable once UnusedParameter.Global
    // ReSharper disable once OptionalParameterHierarchyMismatch
    public virtual object ExecuteMethod(string methodName, params object[] arguments)
    {
      if (methodName == "ExpandCommonBugTrackerPlaceHolders")
        return new ProjectController(CurrentProject).ExpandCommonBugTrackerPlaceHolders(arguments[0] as string);

      throw new ArgumentException(string.Format(Resources.SR_Host_ExecuteMethod_UnknownMethodName, methodName),
        nameof(methodName));
    }

    /// <summary>
    /// The grid key is "description – key" in the configuration-file category. The value is the raw
    /// setting, which may be null when the key is not set.
    /// </summary>
    private static void addAppConfigSwitchDescriptionToPropertyGrid(ExtendedPropertyTable grid, string rawKey,
      string rawDescription)
    {
      var propertyName = $"{rawDescription} – {rawKey}";
      grid[propertyName, Resources.SR_Host_addAppConfigSwitchDescriptionToPropertyGrid_ConfigurationFile] = //
        FlexibleConfigurationManager.AppSettings[rawKey];
    }

    #endregion

    #region CultureHelper

    /// <summary>
    /// Makes sure a culture has been chosen, then applies it to the calling thread. This needs to
    /// run on each thread that should use the application's language.
    /// </summary>
    public void ApplyCulture()
    {
      checkInitializeLanguage();
      CultureHelper.ApplyCultureToCurrentThread(_mainCulture);
    }

    #endregion

    #region virtuals

    /// <summary>
    /// Hook for subclasses; NotifyStateChanged is its caller.
    /// </summary>
    protected virtual void OnStateChanged(HostStateChangedEventArgs args)
    {
    }

    #endregion
  }
}
