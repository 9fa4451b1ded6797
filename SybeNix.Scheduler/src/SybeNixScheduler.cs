/*
 * The scheduler console program loads one project from a path given on the command line, runs each
 * maintenance task whose flag is present, and then closes the project. Main creates the
 * ServerSchedulerHost, which stores itself in Current and answers plug-in and frontend lookups.
 * process then initializes the host, prints the usage text and hands control to Runner. Runner
 * chooses a scheduled-maintenance context when recalculation or bug tracker sync is requested,
 * loads the project, and lets doRun call the tasks in a fixed order. A failure in process sets
 * exit code 1 and goes to doHandleException, which logs it by kind.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.App;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.RuntimeFrontend.Environment;
using SybeNix.Scheduler.Properties;
using SybeNix.Scheduler.Code.AppHost;
using SybeNix.Scheduler.Code.Tasks;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Scheduler.Properties
{
    /// <summary>
    /// Strongly typed accessor for the scheduler's error message strings; each property looks up
    /// its key through one shared ResourceManager.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        /// <summary>
        /// Created on first use of ResourceManager and kept for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Null until Culture is set; ResourceManager.GetString with a null culture falls back to
        /// the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The lazy creation takes no lock, so two threads arriving together may each build
                // a manager; the later assignment replaces the earlier one.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.Scheduler.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Setting this changes the language of every later string lookup in this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// ExecuteMethod uses this as a format string, passing the rejected method name.
        /// </summary>
        internal static string ServerScheduler_SR_Host_UnknownExecuteMethodName
        {
            get
            {
                return ResourceManager.GetString("ServerScheduler_SR_Host_UnknownExecuteMethodName", resourceCulture);
            }
        }

        /// <summary>
        /// GetObjectByName uses this as a format string, passing the unknown name.
        /// </summary>
        internal static string ServerScheduler_SR_Host_UnknownName
        {
            get
            {
                return ResourceManager.GetString("ServerScheduler_SR_Host_UnknownName", resourceCulture);
            }
        }

        /// <summary>
        /// GetObjectByType uses this as a format string, passing the unknown type.
        /// </summary>
        internal static string ServerScheduler_SR_Host_UnknownType
        {
            get
            {
                return ResourceManager.GetString("ServerScheduler_SR_Host_UnknownType", resourceCulture);
            }
        }

        /// <summary>
        /// Runner uses this as a format string, passing the rejected project path.
        /// </summary>
        internal static string ServerScheduler_SR_Runner_CannotLoadProject
        {
            get
            {
                return ResourceManager.GetString("ServerScheduler_SR_Runner_CannotLoadProject", resourceCulture);
            }
        }

        /// <summary>
        /// doRun throws with this text when no task flag matched.
        /// </summary>
        internal static string ServerScheduler_SR_Runner_InvalidParams
        {
            get
            {
                return ResourceManager.GetString("ServerScheduler_SR_Runner_InvalidParams", resourceCulture);
            }
        }
    }
}

namespace SybeNix.Scheduler.Code.Tasks
{
    /// <summary>
    /// Adjusts the inline image URLs of an already loaded project; the project stays open after
    /// Run, and Runner closes it.
    /// </summary>
    public sealed class AdjustInlineImagesTask
    {
        #region Constructors (1) 

        public AdjustInlineImagesTask(Project project)
        {
            _project = project;
        }

        #endregion Constructors 

        #region Methods (1) 

        public void Run()
        {
            Console.WriteLine("Starting inline-image-adjustment task.");
            // The finish message is printed in finally, so it appears even when the adjuster
            // throws; the exception still propagates to Runner.
            try
            {
                var adjuster = new ProjectInlineImagesUrlAdjuster(_project);
                adjuster.AdjustImageUrls();
            }
            finally
            {
                Console.WriteLine("Finished inline-image-adjustment task.");
            }
        }

        #endregion Methods 

        #region Properties (2)

        /// <summary>
        /// doRun compares this value with the command line through cli.HasFlag.
        /// </summary>
        public const string CommandLineFlag = "adjust-inline-images";

        #endregion Properties 

        #region Fields (1) 

        private Project _project;

        #endregion Fields 
    }

    /// <summary>
    /// Imports users and groups from each LDAP import configuration in the project settings, one
    /// after another, and logs the counts for each.
    /// </summary>
    public sealed class AdSyncTask
    {
        #region Constructors (1) 

        public AdSyncTask(Project project)
        {
            _project = project;
        }

        #endregion Constructors 

        #region Methods (1) 

        public void Run()
        {
            Console.WriteLine("Starting ad-sync task.");
            LogCentral.Current.Info("Starting ad-sync task.");
            try
            {
                // With an empty list the loop body never runs, and only the start and finish
                // messages are logged.
                var configList = _project.Settings.LdapImportConfigurations;
                LogCentral.Current.Info($"About to import from '{configList.Count}' LDAP import configurations.");

                int importNumber = 0;
                // There is no per-item catch, so an exception from one configuration stops the
                // remaining ones; the finally block still logs the finish.
                foreach (var configurationOfImport in configList)
                {
                    importNumber++;
                    LogCentral.Current.Info($"Importing LDAP configuration '{configurationOfImport.Name}', {importNumber} of {configList.Count}.");

                    // A new controller is built for each configuration, so no controller state
                    // carries over between imports.
                    var importController = new UserLdapImportController(_project.UserManager);
                    // The cancel callback always answers CancelMode.None, so nothing here ever
                    // cancels the import.
                    var result = importController.ImportFromLdap(configurationOfImport, new Cancelable(p => CancelMode.None));

                    // Builds a multi-line summary of the result counts; Trim removes only the
                    // surrounding whitespace and leaves the inner CRLF separators in place.
                    var resultInfo = $"New imported groups: {result.NewImportedGroupCount}\r\nUpdated groups: {result.UpdatedGroupCount}\r\n\r\nNew imported users: {result.NewImportedUserCount}\r\nUpdated users: {result.UpdatedUserCount}\r\n\r\nConnected users with groups: {result.ConnectUsersWithGroupCount}\r\nDeactivated users: {result.DeactivateNotFoundUserCount}\r\nRemoved users from groups: {result.DisconnectUsersFromNonMemberGroupsCount}"
                        .Trim();
                    LogCentral.Current.Info($"Finished importing LDAP configuration '{configurationOfImport.Name}', {importNumber} of {configList.Count}. Result:");
                    LogCentral.Current.Info(resultInfo);
                }
            }
            finally
            {
                Console.WriteLine("Finished ad-sync task.");
                LogCentral.Current.Info("Finished ad-sync task.");
            }
        }

        #endregion Methods 

        #region Properties (1) 

        public const string CommandLineFlag = "ad-sync";

        #endregion Properties 

        #region Fields (1) 

        private Project _project;

        #endregion Fields 
    }

    /// <summary>
    /// Recomputes the project's calculated values through ProjectRecalculator in synchronous mode,
    /// so Run returns only when the work is done.
    /// </summary>
    public sealed class RecalculateProjectTask
    {
        #region Constructors (1) 

        public RecalculateProjectTask(Project project, BugTrackerModuleBase bugTrackerModule)
        {
            _project = project;
            _bugTrackerModule = bugTrackerModule;
        }

        #endregion Constructors 

        #region Methods (1) 

        public void Run()
        {
            Console.WriteLine("Starting recalculation task. This may take several hours, depending on your project size.");
            // The proxy and the proxy-protect setting are taken from the same bug tracker module
            // that is passed in.
            var recalculator = new ProjectRecalculator(_project, _bugTrackerModule, _bugTrackerModule.Proxy, _bugTrackerModule.DoProxyProtect, VelbeLio.AsynchronousMode.Synchronous, null, null);
            recalculator.RecalculateCalculatedValues();
            // This line is not in a finally block, so the message is not printed when
            // recalculation throws.
            Console.WriteLine("Finished recalculation task.");
        }

        #endregion Methods 

        #region Properties (2) 

        public const string CommandLineFlag = "recalculate";

        #endregion Properties 

        #region Fields (2) 

        private BugTrackerModuleBase _bugTrackerModule;

        private Project _project;

        #endregion Fields 
    }

    /// <summary>
    /// Validates the project path from the command line, loads the project, runs the requested
    /// tasks and closes the project whether or not they succeed.
    /// </summary>
    public sealed class Runner
    {
        #region Methods (2) 

        // Public Methods (1) 

        public void Run()
        {
            var host = ServerSchedulerHost.Current;
            var cli = new SybeNixCommandLineInfo(host);

            var projectFileOrFolderPath = cli.ProjectFileOrFolderPath;
            // An invalid path skips loading altogether and throws with the CannotLoadProject text
            // and the path.
            if (new ProjectHelper().IsValidFileOrFolderPath(projectFileOrFolderPath))
            {
                // Recalculation and bug tracker sync get the scheduled-maintenance context; every
                // other run, including password verifier enabling, uses the ordinary context.
                var context = (cli.HasFlag(RecalculateProjectTask.CommandLineFlag) || cli.HasFlag(SyncBugTrackerStatusTask.CommandLineFlag))
                    ? ProjectContext.CreateForScheduledMaintenance(host)
                    : ProjectContext.Create(host);

                var project = new Project(new ProjectCreationInformation { Context = context });
                // The path, which may name a file or a folder, is converted by
                // MakeLoadableFolderPath before loading.
                project.Load(ProjectHelper.MakeLoadableFolderPath(projectFileOrFolderPath), ProjectLoadMode.Default);

                try
                {
                    doRun(project, cli);
                }
                finally
                {
                    // Closing in finally means the project is closed even when a task throws; the
                    // exception still reaches process.
                    project.Close(null, true);
                }
            }
            else
            {
                throw new Exception(string.Format(Resources.ServerScheduler_SR_Runner_CannotLoadProject, projectFileOrFolderPath));
            }
        }

        // Private Methods (1) 

        private static void doRun(Project project, SybeNixCommandLineInfo cli)
        {
            // This flag is handled on its own: doRun returns right after enabling the verifiers,
            // so any task flags given with it are ignored and the no-action check is skipped.
            const string EnablePasswordVerifiersFlag = "enable-project-password-verifiers";
            if (cli.HasFlag(EnablePasswordVerifiersFlag))
            {
                ProjectWriteProtocol.EnablePasswordVerifiers(project);
                LogCentral.Current.Info("Project password verifier pilot enabled.");
                return;
            }

            // Counts the tasks that ran. Tasks execute in the fixed order below whatever the
            // argument order, and flags can be combined; recalculate plus ad-sync runs two tasks
            // and leaves actions at 2.
            int actions = 0;
            if (cli.HasFlag(RecalculateProjectTask.CommandLineFlag))
            {
                // Each task that needs one gets its own ScheduledBugTrackerModule instance.
                var task = new RecalculateProjectTask(project, new ScheduledBugTrackerModule(project));
                task.Run();
                actions++;
            }

            if (cli.HasFlag(AdjustInlineImagesTask.CommandLineFlag))
            {
                var task = new AdjustInlineImagesTask(project);
                task.Run();
                actions++;
            }

            if (cli.HasFlag(AdSyncTask.CommandLineFlag))
            {
                var task = new AdSyncTask(project);
                task.Run();
                actions++;
            }

            if (cli.HasFlag(SyncBugTrackerStatusTask.CommandLineFlag))
            {
                var task = new SyncBugTrackerStatusTask(project, new ScheduledBugTrackerModule(project));
                task.Run();
                actions++;
            }

            // Zero means no known flag was given, which is reported as invalid parameters.
            if (actions <= 0)
            {
                throw new Exception(Resources.ServerScheduler_SR_Runner_InvalidParams);
            }
        }

        /// <summary>
        /// Bug tracker module for runs without a user. It uses HttpClient.DefaultProxy, its second
        /// delegate throws InvalidOperationException whenever called, and actions passed to the
        /// third delegate run inline on the calling thread.
        /// </summary>
        private sealed class ScheduledBugTrackerModule : BugTrackerModuleBase
        {
            public ScheduledBugTrackerModule(Project project)
                : base(() => HttpClient.DefaultProxy, () => throw new InvalidOperationException("Scheduled maintenance has no interactive user."), action => action(), project)
            {
            }
        }

        #endregion Methods 
    }

    /// <summary>
    /// Synchronizes bug tracker status into the project through
    /// ProjectRecalculator.SyncBugTrackerStatus, running synchronously with the same setup as
    /// RecalculateProjectTask.
    /// </summary>
    public sealed class SyncBugTrackerStatusTask
    {
        #region Constructors (1) 

        public SyncBugTrackerStatusTask(Project project, BugTrackerModuleBase bugTrackerModule)
        {
            _project = project;
            _bugTrackerModule = bugTrackerModule;
        }

        #endregion Constructors 

        #region Methods (1) 

        public void Run()
        {
            Console.WriteLine("Starting bug tracker sync task. This may take some time, depending on your project size.");
            var recalculator = new ProjectRecalculator(_project, _bugTrackerModule, _bugTrackerModule.Proxy, _bugTrackerModule.DoProxyProtect, VelbeLio.AsynchronousMode.Synchronous, null, null);
            recalculator.SyncBugTrackerStatus();
            Console.WriteLine("Finished bug tracker sync task.");
        }

        #endregion Methods 

        #region Properties (2) 

        public const string CommandLineFlag = "bugtracker-sync";

        #endregion Properties 

        #region Fields (2) 

        private BugTrackerModuleBase _bugTrackerModule;

        private Project _project;

        #endregion Fields 
    }
}

namespace SybeNix.Scheduler.Code.AppHost
{
    /// <summary>
    /// Host for the scheduler process. It holds the static Current instance, serves configuration
    /// values, named objects and logging to plug-ins and frontend code, and sets up the settings
    /// storage. CurrentProject, CurrentUser, the cache, the bug tracker module and the main form
    /// handle all return null or IntPtr.Zero.
    /// </summary>
    public sealed class ServerSchedulerHost : RuntimeAppBaseHost, IPlugInHost, IFrontendEnvironment
    {
        #region Constructors (1)

        private ServerSchedulerHost()
            : base(null)
        {
            // Current is set first because Main and the logging path handler reach the host only
            // through it.
            Current = this;
            PlugInHost = this;
            // The options object receives this host, after PlugInHost has been assigned.
            _options = new ServerSchedulerHostOptions(this);
        }

        #endregion Constructors

        #region Events (1)

        /// <summary>
        /// Gets raised on any state change.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged;

        #endregion Events

        #region Methods (26)

        // Public Methods (9) 
        public void RegisterStateChangedEventHandler(EventHandler<EventArgs> handler)
        {
            // Both methods only forward to the StateChanged event, which OnStateChanged raises
            // after the base handling.
            StateChanged += handler;
        }

        public void UnregisterStateChangedEventHandler(EventHandler<EventArgs> handler)
        {
            StateChanged -= handler;
        }

        /// <summary>
        /// This method should only be called from within another ThreadFunction.
        /// </summary>
        public void CheckAsynchronousStopProcessing()
        {
        }

        /// <summary>
        /// The three logging methods forward to LogCentral at info, error and warning level.
        /// </summary>
        public void Log(string text)
        {
            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo(text);
        }

        public void LogError(string text)
        {
            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogError(text);
        }

        public void LogWarning(string text)
        {
            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(text);
        }

        // IFrontendEnvironment

        string IFrontendEnvironment.GetValue(string key)
        {
            // Sources are tried in this order: command-line name/value pairs, app settings, the
            // user persisted storage, then the registry, and the first non-empty value wins. A key
            // set both on the command line and in app settings returns the command-line value. The
            // command line is parsed again on every call, and keys are compared with EqualsNoCase.
            var configurationFileValue = new SybeNixCommandLineInfo(this).NameValuePairs.FirstOrDefault(v => v.Key.EqualsNoCase(key)).Value;
            if (!string.IsNullOrEmpty(configurationFileValue))
            {
                return configurationFileValue;
            }

            var appSettingsValue = FlexibleConfigurationManager.AppSettings[key];
            if (!string.IsNullOrEmpty(appSettingsValue))
            {
                return appSettingsValue;
            }

            // PersistanceHelper.Storage is the per-user storage assigned in InitializeInstance.
            var userLocalValue = PersistanceHelper.RestoreValue(key)?.ToString();
            if (!string.IsNullOrEmpty(userLocalValue))
            {
                return userLocalValue;
            }

            // Only the registry value is checked for whitespace and trimmed; a value made only of
            // spaces falls through to the empty result.
            string? registryValue = RegistryConfigurationManager.GetValue(key);
            if (!string.IsNullOrWhiteSpace(registryValue))
            {
                return registryValue.Trim();
            }

            // No source had a value, so callers get an empty string, not null.
            return string.Empty;
        }

        public object GetObjectByType(string typeName)
        {
            // Both flags are true: an unknown type name throws instead of returning null, and the
            // name is matched ignoring case.
            var realType = Type.GetType(typeName, true, true);
            return this.GetObjectByType(realType);
        }

        public object GetObjectByType(Type type)
        {
            // Only the host's exact type and Project are known. CurrentProject is null here, so
            // asking for Project returns null.
            if (type == this.GetType())
            {
                return this;
            }
            else if (type == typeof(Project))
            {
                return CurrentProject;
            }

            throw new Exception(string.Format(Resources.ServerScheduler_SR_Host_UnknownType, type));
        }

        public object GetObjectByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name also raises ArgumentNullException, not only a null one.
                throw new ArgumentNullException(nameof(name));
            }

            // The name is lowercased first, so "Host" and "HOST" both match.
            return name.ToLowerInvariant() switch
            {
                "host" => this,
                "project" => CurrentProject,
                "mainform" => null,
                _ => throw new Exception(string.Format(Resources.ServerScheduler_SR_Host_UnknownName, name)),
            };
        }

        void SybeNix.RuntimeFrontend.Environment.IFrontendEnvironment.SetValue(string key, string value)
        {
            // The flush writes the value to the per-user settings file before the call returns.
            PersistanceHelper.SaveValue(key, value);
            PersistanceHelper.Storage.Flush();
        }

        public override object ExecuteMethod(string methodName, params object[] arguments)
        {
            // The scheduler exposes no executable methods, so every name is rejected.
            throw new ArgumentException(string.Format(Resources.ServerScheduler_SR_Host_UnknownExecuteMethodName, methodName), nameof(methodName));
        }

        protected override void OnStateChanged(HostStateChangedEventArgs args)
        {
            // Base handling runs before outside subscribers are notified.
            base.OnStateChanged(args);
            StateChanged?.Invoke(this, args);
        }

        private static Ralvenor.VoyagerLibrary.Core.Logging.LogCentralFindConfigurationFilePathResult logCentralFindConfigurationFilePath(object sender)
        {
            // For an entry assembly named sybenix-scheduler.dll, this gives
            // sybenix-scheduler.logging.config inside the misc settings folder.
            return new Ralvenor.VoyagerLibrary.Core.Logging.LogCentralFindConfigurationFilePathResult
            {
                LogFileConfigurationPath = Current.MiscSettingsFolderPath.CombineFile(applicationBaseName + ".logging.config").FullName
            };
        }

        [STAThread]
        private static void Main()
        {
            // Registers the code-page encodings, which .NET Core does not include by default, so
            // legacy encodings can be used afterwards.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The constructor stores the instance in Current; the new object is not kept anywhere
            // else.
            new ServerSchedulerHost();

            // Subscribed before InitializeInstance, whose first log entry configures logging: the
            // handler names the logging configuration in Current.MiscSettingsFolderPath.
            LogCentral.FindConfigurationFilePath += logCentralFindConfigurationFilePath;
            Current.InitializeInstance();
            LogCentral.Current.Info($"Started Server Scheduler application {AppVersionInfo.Version}.");
            // process does the actual work and sets the exit code on failure.
            Current.process();
        }

        private static void currentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception; null is then passed and ends up in the
            // error branch.
            doHandleException(e.ExceptionObject as Exception);
        }

        private static void doHandleException(Exception e)
        {
            // A cancellation is rethrown instead of logged. Coming from the catch in process, it
            // leaves Main after the exit code has been set.
            if (e is OperationCanceledException)
            {
                throw e;
            }
            else if (e is System.Data.DBConcurrencyException)
            {
                // Concurrency conflicts are logged only as warnings; every other exception is
                // logged as an error.
                LogCentral.Current.LogWarn("DBConcurrencyException occurred.", e);
            }
            else
            {
                LogCentral.Current.LogError("Exception occurred during exception handling.", e);
            }
        }

        private static void logCopyright()
        {
            // Printed on every run before the runner starts, not only when arguments are wrong.
            Console.WriteLine("SybeNix Management Scheduler. (c) 2009-{0}. www.product-site.example", DateTime.Now.Year);
            Console.WriteLine();
            Console.WriteLine("Usage example:");
            Console.WriteLine(@"    sybenix-scheduler.exe -recalculate <path to project>");
            Console.WriteLine();
            Console.WriteLine("See reference manual for all parameters.");
            Console.WriteLine("Use \"sybenix-scheduler.dll.config\" for configuring logging.");
            Console.WriteLine();
        }

        protected override void InitializeInstance()
        {
            // Global settings are kept in settings.xml in the misc settings folder.
            var fileStorage = new FileInfo(ZspPathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml"));
            _globalPersistentStorage = new PersistentXmlFilePairStorage();
            ((PersistentXmlFilePairStorage)_globalPersistentStorage).FilePath = fileStorage.FullName;

            _userPersistentStorage = new PersistentXmlFilePairStorage();
            ((PersistentXmlFilePairStorage)_userPersistentStorage).FilePath = new FileInfo(ZspPathHelper.Combine(MiscSettingsFolderPath.FullName, string.Format("settings-{0}@{1}.xml", Environment.UserName.ToLowerInvariant(), Environment.UserDomainName.ToLowerInvariant()))).FullName;
            // Values that GetValue reads and SetValue writes through PersistanceHelper therefore
            // go to the per-user file.
            PersistanceHelper.Storage = UserPersistentStorage;

            // Exceptions from pool threads take the same handling path as unhandled ones.
            ThreadPoolManager.Instance.ExceptionOccurred += (_, e) => doHandleException(e.Exception);
            // Each thread function starts by applying the UI culture chosen from UsedUILanguage2.
            ThreadPoolManager.Instance.ThreadFunctionStarted += (e, v) => CultureHelper.ApplyCultureToAllUIElements(CultureHelper.GetSupportedUICultureFromTwoLetterWindowsLanguageName(UsedUILanguage2));
            // Base initialization runs last, after the storages and pool handlers are in place.
            base.InitializeInstance();
        }

        private void process()
        {
            // Subscribed before anything else, so exceptions raised on other threads during the
            // run are handled as well.
            AppDomain.CurrentDomain.UnhandledException += currentDomainUnhandledException;

            try
            {
                InitializeInstance();

                // Names the main thread so it can be told apart in logs and debuggers.
                Thread.CurrentThread.Name = "SybeNix Management scheduler thread";
                logCopyright();

                var runner = new Runner();
                runner.Run();

                // ExitInstance runs only when the runner succeeds; on failure the catch block runs
                // instead.
                ExitInstance();
            }
            catch (Exception ex)
            {
                // A nonzero exit code marks the run as failed for whatever started the process.
                Environment.ExitCode = 1;
                doHandleException(ex);
            }
        }

        #endregion Methods

        #region Properties (8)

        /// <summary>
        /// The entry assembly's file name without its extension, used to name the logging
        /// configuration file.
        /// </summary>
        private static string applicationBaseName => Path.GetFileNameWithoutExtension(EntryAssemblyLocation);
        public override IInlineImageUrlConverter InlineImageUrlConverter => null;

        /// <summary>
        /// Set once by the private constructor; it stays null before Main creates the host.
        /// </summary>
        public static ServerSchedulerHost Current { get; private set; }

        /// <summary>
        /// Tells the base host to parse the command line.
        /// </summary>
        public override bool WantParseCommandLine => true;

        public override SybeNix.Runtime.Code.BusinessLogic.BugTracker.LinkToDBObjectGenerator LinkToDBObjectGenerator => null;

        #endregion Properties

        #region Properties : Overrides (7)

        public override IPersistentPairStorage GlobalPersistentStorage => _globalPersistentStorage;

        public override IPersistentPairStorage UserPersistentStorage => _userPersistentStorage;

        public override BugTrackerModuleBase BugTrackerModule => null;

        /// <summary>
        /// Always null, so GetObjectByType and GetObjectByName return null for the project; the
        /// project Runner loads is never exposed through the host.
        /// </summary>
        public override Runtime.Code.BusinessLogic.Projects.Project CurrentProject => null;

        public override Runtime.Code.BusinessLogic.UserManagement.User CurrentUser => null;

        public override IPlugInHost PlugInHost { get; set; }

        public override RuntimeAppBaseHostOptions Options => _options;

        public override DataCacheManager CacheManager => null;

        public override IntPtr MainFormHandle => IntPtr.Zero;

        #endregion Properties : Overrides

        #region Fields (2)

        /// <summary>
        /// Created once in the constructor and returned by Options.
        /// </summary>
        private readonly ServerSchedulerHostOptions _options;

        /// <summary>
        /// Both storages are assigned in InitializeInstance and stay null until then.
        /// </summary>
        private IPersistentPairStorage _globalPersistentStorage;
        private IPersistentPairStorage _userPersistentStorage;

        #endregion Fields
    }

    /// <summary>
    /// Adds nothing to the base options; it only passes the host through to the base constructor.
    /// </summary>
    public sealed class ServerSchedulerHostOptions : RuntimeAppBaseHostOptions
    {
        #region Constructors (1)

        public ServerSchedulerHostOptions(RuntimeAppBaseHost host)
            : base(host)
        {
        }

        #endregion Constructors
    }
}
