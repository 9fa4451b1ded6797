/*
 * Hosts the designer process. Main sets up logging, script restrictions, the XML settings store
 * under the user's local application data, global exception handlers, skins and the UI culture,
 * then runs the main form. Settings such as first start, last version and the backup switch go
 * through PersistanceHelper, so they only work after Main has installed the storage.
 * DoHandleException is the common end point for unhandled errors from the UI thread and the app
 * domain, and callers can also pass exceptions to it directly. Online commands are opened as shell
 * URLs built on a fixed dispatch address.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Data;
using DevExpress.XtraReports.Security;
using DevExpress.XtraRichEdit;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ZetaShortPaths;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SybeNix.AppVersion;
using SybeNix.ReportDesigner.UI.Helper;
using SybeNix.ReportDesigner.UI.MainNewInherited;
using SybeNix.ReportingHelpers;
using SybeNix.RuntimeBase.Code.App;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;

namespace SybeNix.ReportDesigner.Code
{
    internal static class ReportDesignerHost
    {
        #region Private Fields

        private static Version _applicationBuildVersion;

        private static DateTime? _applicationBuildDate;

        [AllowNull]
        [MaybeNull]
        private static DirectoryInfo currentUserStorageBaseFolderPath;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Holds the instance of MainFormNewInherited.
        /// </summary>
        private static MainFormNewInherited MainForm { get; set; }

        public static Version ApplicationBuildVersion
        {
            get
            {
                // Reads AppVersionInfo.Version once and keeps it in the field; later reads return
                // the cached object.
                return _applicationBuildVersion ?? (_applicationBuildVersion = AppVersionInfo.Version);
            }
        }

        public static string ApplicationBuildVersionShort
        {
            get
            {
                var version = ApplicationBuildVersion.ToString();
                while (version.EndsWith(".0"))
                {
                    version = version.Substring(0, version.Length - ".0".Length);
                }
                return version;
            }
        }

        public static DateTime ApplicationBuildDate
        {
            get
            {
                // Computed once: the last write time of the program file, or the time of the first
                // read when no location is known. Later calls return the same value.
                if (!_applicationBuildDate.HasValue)
                {
                    if (string.IsNullOrEmpty(AppVersionInfo.Location))
                    {
                        _applicationBuildDate = DateTime.Now;
                    }
                    else
                    {
                        var fileInfo = new FileInfo(AppVersionInfo.Location);
                        _applicationBuildDate = fileInfo.LastWriteTime;
                    }
                }
                return _applicationBuildDate.Value;
            }
        }
        #endregion

        private static DirectoryInfo CurrentUserStorageBaseFolderPath
        {
            get
            {
                // Built and created on first use, under the user's local application data. Main
                // relies on the folder existing before it places the settings file there.
                if (currentUserStorageBaseFolderPath == null)
                {
                    currentUserStorageBaseFolderPath = CheckCreateFolder(new DirectoryInfo(ZspPathHelper.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SybeNix Management Report Designer")));
                }
                return currentUserStorageBaseFolderPath;
            }
        }

        /// <summary>
        /// This is the URL to the website's dispatching entry page.
        /// </summary>
        private static string dispatchUrl
        {
            get
            {
                return "https://www.dispatch.example/modules/6.0/Backend/Dispatch";
            }
        }

        #region Public Properties

        public static bool IsFirstStart
        {
            // A missing stored value counts as true, so a new installation reports a first start
            // until StoreNewVersion clears it.
            get { return ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ReportDesigner.IsFirstStart", true), true); }
            set { PersistanceHelper.SaveValue("ReportDesigner.IsFirstStart", value); }
        }

        public static bool WantCreateBackups
        {
            // Backups are on by default; FileBackupController.CheckCreateBackupOfFile reads this
            // before every copy.
            get { return ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ReportDesigner.WantCreateBackups"), true); }
            set { PersistanceHelper.SaveValue("ReportDesigner.WantCreateBackups", value); }
        }

        public static bool IsFirstStartAtNewVersion
        {
            get
            {
                if (IsFirstStart)
                {
                    return true;
                }
                // Compares the stored last version with the running one. A stored 5.1 with a
                // running 5.2 gives true, and equal versions give false. A missing stored value
                // also gives true.
                var lastVersionString = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ReportDesigner.LastVersion"));
                if (string.IsNullOrEmpty(lastVersionString))
                {
                    return true;
                }
                return new Version(lastVersionString) < AppVersionInfo.Version;
            }
        }
        #endregion

        /// <summary>
        /// Order matters: logging is configured before anything logs, and the settings storage is
        /// installed before code reads persisted values. Handlers, skins and culture are set before
        /// the main form is created, so the form starts with them. Application.Run blocks until the
        /// main form closes.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            LogCentral.FindConfigurationFilePath += logCentral_FindConfigurationFilePath;
            LogCentral.Current.ConfigureLogging();
            // Report scripts get a deny-mode permission manager for the whole process.
            ScriptPermissionManager.GlobalInstance = new ScriptPermissionManager(ExecutionMode.Deny);
            Loader.Load();
            LoggerExtensions.Info(LogCentral.Current, $"Started Windows Report Designer application {AppVersionInfo.Version}.");
            DesignModeHelper.TurnOffDesignMode();
            var storage = new PersistentXmlFilePairStorage();
            storage.FilePath = new FileInfo(ZspPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "sybenix-report-designer-settings.xml")).FullName;
            storage.Error += storage_Error;
            PersistanceHelper.Storage = storage;
            Application.ThreadException += application_ThreadException;
            // CatchException sends UI-thread exceptions to the ThreadException handler instead of
            // ending the process; exceptions on other threads reach the app-domain
            // UnhandledException handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += currentDomain_UnhandledException;
            GarravioSkinHelper.InitializeAll(null, false);
            WindowsFormsSettings.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            initializeLanguage();
            ensureReferences();
            MainForm = new MainFormNewInherited();
            Application.Run(MainForm);
        }

        /// <summary>
        /// Naming one type from each listed library makes its assembly load at startup, and each
        /// type name is written to the log.
        /// </summary>
        private static void ensureReferences()
        {
            var references = new[]
            {
                typeof (AggregateFunction),
                typeof (DevExpress.CodeParser.Abort),
                typeof (DevExpress.DataAccess.CustomFilterExpressionEventArgs),
                typeof (DevExpress.DataAccess.Native.ActionTypeData),
                typeof (DevExpress.Office.BatchInitAdapter),
                typeof (DevExpress.PivotGrid.BaseCalculationCreator),
                typeof (DevExpress.XtraRichEdit.Argument),
                typeof (DevExpress.Sparkline.AreaSparklineView),
                typeof (DevExpress.Charts.ChartData.InteractionManager),
                typeof (CheckedTreeViewControl),
                typeof (DevExpress.Utils.Action0),
                typeof (RichTextEdit),
                typeof (AdomdMetaGetter),
                typeof (CopyPasteOptions),
                typeof (DevExpress.Utils.UI.CollectionEditor),
                typeof (DevExpress.Xpo.AggregatedAttribute),
                typeof (AggregateFunction),
                typeof (AnchorPointSeriesPointEditor),
                typeof (AppearanceTypeConverter),
                typeof (DevExpress.XtraCharts.Wizard.AnnotationPageTab),
                typeof (DevExpress.XtraNavBar.Collection),
                typeof (AdomdMetaGetter),
                typeof (DevExpress.XtraRichEdit.Argument),
                typeof (DevExpress.XtraTreeList.AppearanceName),
                typeof (DevExpress.XtraVerticalGrid.BandInfo),
            };
            foreach (var reference in references)
            {
                LogCentral.Current.LogInfo($"Required Reporting DLL type '{reference}'.");
            }
        }

        private static void initializeLanguage()
        {
            LogCentral.Current.LogInfo("About to initialize languages.");
            var culture = (CultureInfo)null;
            string language;
            var commandLineReader = new CommandLineInfoBase();
            commandLineReader.NameValuePairs.TryGetValue("language", out language);
            // The culture comes from the first source that yields one: the "language" command-line
            // value, then the "language" app setting, then the best supported match for the
            // current culture. Values shorter than two letters are skipped, and a value with no
            // supported culture leaves culture null, so the next source is tried.
            if (!string.IsNullOrEmpty(language) && language.Length >= 2)
            {
                culture = CultureHelper.GetSupportedUICultureFromTwoLetterWindowsLanguageName(language);
            }
            if (culture == null)
            {
                var checkLanguage = FlexibleConfigurationManager.AppSettings["language"];
                if (!string.IsNullOrEmpty(checkLanguage) && checkLanguage.Length >= 2)
                {
                    culture = CultureHelper.GetSupportedUICultureFromTwoLetterWindowsLanguageName(checkLanguage);
                }
            }
            if (culture == null)
            {
                culture = CultureHelper.GetMatchingCulture(CultureHelper.SupportedUICultures, Application.CurrentCulture);
            }
            CultureHelper.ApplyCultureToAllUIElements(culture);
        }

        private static void storage_Error(object sender, PersistentPairStorageErrorEventArgs args)
        {
            LogCentral.Current.LogWarn("PersistentPairStorageException occurred.", args.Exception);
            // While RetryCount is at most 2, the main form gets a repaint and the thread yields,
            // then the failed storage operation is retried. After that the result is Ignore.
            if (args.RetryCount <= 2)
            {
                MainForm?.Update();
                System.Threading.Thread.Yield();
                args.Result = CheckHandleExceptionResult.Retry;
                return;
            }
            args.Result = CheckHandleExceptionResult.Ignore;
        }
        
        /// <summary>
        /// Checks if the folder (and its parents) are there, then retuns it.
        /// </summary>
        /// <param name="folderPath">The folder to verify.</param>
        /// <returns>The folder.</returns>
        private static DirectoryInfo CheckCreateFolder(DirectoryInfo folderPath)
        {
            // A null folder is returned unchanged; Create also makes any missing parent folders.
            if (folderPath != null)
            {
                if (!folderPath.Exists)
                {
                    folderPath.Create();
                }
            }
            return folderPath;
        }
        
        private static void application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            DoHandleException(e.Exception);
        }

        private static void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DoHandleException(e.ExceptionObject as Exception);
        }

        private static LogCentralFindConfigurationFilePathResult logCentral_FindConfigurationFilePath(object sender)
        {
            // Gives the logging setup an empty configuration path.
            return new LogCentralFindConfigurationFilePathResult
            {
                LogFileConfigurationPath = string.Empty
            };
        }

        /// <summary>
        /// Sorts the exception by type. defaultBehavior stays -1 until a case handles it and sets
        /// it to 0. Object-disposed exceptions are dropped. SilentException runs its PerformAction
        /// at the end with no dialog. MessageBoxException shows its own message box.
        /// Settings-storage exceptions are logged as warnings. Anything else is logged as an error
        /// and shown in ErrorForm.
        /// </summary>
        internal static void DoHandleException(Exception e)
        {
            var actionAfterMessageBoxIsClosed = (Action)null;
            var defaultBehavior = -1;
            var isUnauthorizedOrIO = false;
            if (e is ObjectDisposedException)
            { // Sometimes a object disposed exception is raised randomly. We just ignore that.
                defaultBehavior = 0;
            }
            if (defaultBehavior == -1)
            {
                var silentException = e as SilentException;
                if (silentException != null)
                {
                    defaultBehavior = 0;
                    actionAfterMessageBoxIsClosed = silentException.PerformAction;
                }
            }
            if (defaultBehavior == -1)
            {
                var ex = e as MessageBoxException;
                if (ex != null)
                {
                    var exception = ex;
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = exception.Parent,
                        Text = exception.Message,
                        Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                        Buttons = exception.Buttons,
                        Icon = exception.Icon
                    });
                    defaultBehavior = 0;
                }
            }
            if (defaultBehavior == -1)
            {
                if (e is PersistentPairStorageException)
                {
                    LogCentral.Current.LogWarn("PersistentPairStorageException occurred.", e);
                    defaultBehavior = 0;
                    var innerException = e.InnerException;
                    // Storage failures caused by access or I/O problems stay silent; any other
                    // inner exception also falls through to the error dialog below.
                    if (innerException is UnauthorizedAccessException || innerException is IOException)
                    {
                        isUnauthorizedOrIO = true;
                    }
                }
            }
            if (defaultBehavior == -1 || (e is PersistentPairStorageException && !isUnauthorizedOrIO))
            {
                LogCentral.Current.LogError("Exception occurred.", e);
                try
                {
                    using (var form = new ErrorForm(e))
                    {
                        // Choosing Abort in the error dialog ends the process at once.
                        if (form.ShowDialog(Form.ActiveForm) == DialogResult.Abort)
                        {
                            Process.GetCurrentProcess().Kill();
                            Application.Exit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If showing the error dialog itself fails, a plain message box shows both the
                    // new message and the original one.
                    LogCentral.Current.LogError("Exception occurred during exception handling.", ex);
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = Form.ActiveForm,
                        Text = $"{ex.Message}{Environment.NewLine}{Environment.NewLine}{e.Message}",
                        Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Error
                    });
                }
            }
            // Set only for SilentException; it runs after every other step of the handling.
            actionAfterMessageBoxIsClosed?.Invoke();
        }

        /// <summary>
        /// Executes the online command, and does not assume a wait - so it returns immediately.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        public static void ExecuteOnlineCommand(string command)
        {
            ShellExecute(getOnlineCommandUrl(command));
        }

        private static void ShellExecute(string url)
        {
            // UseShellExecute lets the system open the URL with its default handler, and the call
            // returns without waiting.
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Builds the URL for the online command.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        private static string getOnlineCommandUrl(string command)
        {
            // The trimmed command becomes the Cmd query value, and "&{DefaultAppParams}" is
            // appended as written; " help " gives the dispatch address plus
            // "?Cmd=help&{DefaultAppParams}".
            return dispatchUrl + "?Cmd=" + command.Trim() + "&{DefaultAppParams}";
        }

        public static void StoreNewVersion()
        {
            // Clears the first-start flag and stores the running version, so IsFirstStart and
            // IsFirstStartAtNewVersion both read false until a newer version runs.
            IsFirstStart = false;
            PersistanceHelper.SaveValue("ReportDesigner.LastVersion", AppVersionInfo.Version.ToString());
        }
    }
}
