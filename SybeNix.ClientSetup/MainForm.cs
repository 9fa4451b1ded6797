/*
 * Drives the client setup dialog. On load, command-line options and the presence of files in the
 * sibling Applications folder decide which checkboxes are ticked and enabled. A silent run then
 * starts the actions at once; otherwise the button starts them. The actions run on a
 * BackgroundWorker from a snapshot of the UI values. They register a file extension and URL
 * scheme, then adjust the security policy and the application configuration, then create or remove
 * shortcuts. The _state field switches the visible panel and blocks closing while work runs.
 * Completion either closes the form or reports the error.
 */
using System.Windows.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using SybeNixSetupHelperLibrary.Helper;
using SpecialFolders = SybeNixSetupHelperLibrary.Helper.SpecialFolders;
using SybeNixSetupHelperLibrary.Work;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;
using SybeNix.AppVersion;
using SybeNix.ClientSetup.Properties;

namespace SybeNix.ClientSetup
{
    /// <summary>
    /// Hauptfenster der Anwendung.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Chooses which of the two panels updateUI shows and whether FormClosing is cancelled.
        /// </summary>
        private enum ActionState
        {
            Running,
            NonRunning,
        }

        private ActionState _state = ActionState.NonRunning;

        /// <summary>
        /// Example: for an entry assembly in C:\X\Setup this gives C:\X\Applications\. Trimming and
        /// re-adding the backslash guarantees exactly one trailing separator, so callers append
        /// file names directly.
        /// </summary>
        private static string applicationsFolderPath => Path.GetFullPath((Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location)?.TrimEnd('\\')) + "\\..\\Applications\\").TrimEnd('\\') + "\\";

        private static bool hasConfig => File.Exists(applicationsFolderPath + "sybenix.dll.config");

        /// <summary>
        /// True only when sybenix.dll exists and its alternativeSettingsFolderPath app setting is
        /// missing or empty. performActionAdjustConfig fills that key, so after an adjustment this
        /// turns false.
        /// </summary>
        private static bool shouldAdjustConfig
        {
            get
            {
                var path = applicationsFolderPath + "sybenix.dll";
                var doesApplicationFileExitst = File.Exists(path);
                if (!doesApplicationFileExitst)
                    return false;

                // OpenExeConfiguration opens the file at the given path with ".config" appended,
                // which here is sybenix.dll.config.
                var configuration = ConfigurationManager.OpenExeConfiguration(path);
                var value = configuration.AppSettings.Settings["alternativeSettingsFolderPath"]?.Value;
                return string.IsNullOrEmpty(value);
            }
        }
        
        private static bool hasShortcutTarget => File.Exists(applicationsFolderPath + "sybenix.exe");

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        private void mainForm_Load(object sender, EventArgs e)
        {
            // Every argument is logged one per line, so a failed silent run can be traced from the
            // log.
            QuickLogger.Log("Starting Ralvenor Scheduler Client Setup.");
            QuickLogger.Log("Detected raw command line arguments started with are:");
            foreach (var arg in Environment.GetCommandLineArgs())
                QuickLogger.Log("    {0}", arg);

            CenterToScreen();
            panelNonRunning.Dock = DockStyle.Fill;
            panelRunning.Dock = DockStyle.Fill;

            // Filling the checkboxes before updateUI lets the button and text box enabled states
            // reflect the prefilled values.
            fillItemToControls();
            updateUI();

            QuickLogger.Log($"hasConfig: '{hasConfig}'.");
            QuickLogger.Log($"hasShortcutTarget: '{hasShortcutTarget}'.");
            QuickLogger.Log($"shouldAdjustConfig: '{shouldAdjustConfig}'.");
            QuickLogger.Log("applicationsFolderPath: '" + applicationsFolderPath + "'.");
            if (CommandLineHelper.IsInvisible)
            {
                QuickLogger.Log("Running in invisible mode.");
                // Because /hidden also counts as silent, an invisible run always continues into
                // performActions below.
                Visible = false;
                ShowInTaskbar = false;
            }
            else
            {
                QuickLogger.Log("Running in visible mode.");
            }

            if (CommandLineHelper.IsSilent)
            {
                QuickLogger.Log("Running in silent mode.");
                performActions();
                // performActions has already set _state to Running, so FormClosing cancels this
                // Close. The form actually closes from actionBackgroundWorker_RunWorkerCompleted
                // once the work succeeds.
                Close();
                return;
            }
            else
            {
                QuickLogger.Log("Running in interactive mode.");
            }
        }

        private void updateUI()
        {
            if (_state == ActionState.NonRunning)
            {
                panelNonRunning.Visible = true;
                panelRunning.Visible = false;

                // The button needs at least one checked action, and the parameter text box only
                // matters when shortcuts are created.
                buttonPerformActions.Enabled = adjustConfigCheckBox.Checked || createShortcutsCheckBox.Checked;
                shortcutParametersTextBox.Enabled = createShortcutsCheckBox.Checked;

                // A checkbox is disabled when the file it acts on is missing, so it cannot be
                // switched on.
                adjustConfigCheckBox.Enabled = hasConfig;
                createShortcutsCheckBox.Enabled = hasShortcutTarget;
            }
            else
            {
                panelNonRunning.Visible = false;
                panelRunning.Visible = true;
            }
        }

        private void fillItemToControls()
        {
            shortcutParametersTextBox.Text = CommandLineHelper.ShortcutParameters;
            // The config box is ticked whenever the config is not yet adjusted. /config=false only
            // unticks it when shouldAdjustConfig is false. Example: with an empty
            // alternativeSettingsFolderPath, /config=false still leaves it ticked.
            adjustConfigCheckBox.Checked = hasConfig && (shouldAdjustConfig || CommandLineHelper.WantAdjustConfig);
            createShortcutsCheckBox.Checked = hasShortcutTarget && CommandLineHelper.WantCreateShortcuts;
        }

        /// <summary>
        /// Immutable snapshot of the choices, taken on the UI thread so the worker never reads
        /// controls.
        /// </summary>
        sealed class ActionInfo
        {
            public bool AdjustCasPol { get; init; }
            public bool AdjustConfig { get; init; }
            public bool CreateShortcuts { get; init; }
            public bool UninstallShortcuts { get; init; }
            public string ShortcutParameters { get; init; }
        }

        private void performActions()
        {
            QuickLogger.Log("Starting asynchronous to perform actions.");

            var actionInfo = new ActionInfo
            {
                AdjustCasPol = true,
                AdjustConfig = adjustConfigCheckBox.Checked,
                CreateShortcuts = createShortcutsCheckBox.Checked,
                UninstallShortcuts = CommandLineHelper.WantRemoveShortcuts,
                ShortcutParameters = shortcutParametersTextBox.Text.Trim()
            };
            actionBackgroundWorker.RunWorkerAsync(actionInfo);

            // Setting Running after RunWorkerAsync is safe because RunWorkerCompleted is raised on
            // the UI thread and cannot run before this method returns. The hidden options panel
            // prevents a second start while the worker is busy.
            _state = ActionState.Running;
            updateUI();
        }

        private static void performActionAdjustConfig()
        {
            var applicationFilePath = applicationsFolderPath + @"sybenix.dll";

            QuickLogger.Log(@"Opening configuration of file '{0}'.", applicationFilePath);
            // The opened configuration is used only to find the .config file path; the edit itself
            // goes through XmlDocument.
            var configurationController = ConfigurationManager.OpenExeConfiguration(applicationFilePath);
            QuickLogger.Log(@"Configuration of file '{0}' successfully opened.", applicationFilePath);

            var configurationFilePath = configurationController.FilePath;
            var configuration = new XmlDocument();
            configuration.Load(configurationFilePath);
            QuickLogger.Log(@"Configuration file '{0}' successfully loaded.", configurationFilePath);

            XmlHelper.SetAppSettings(configuration, "alternativeResourcesBaseFolderPath", @"${SpecialFolder.ExecutingAssembly}\..\Packaging\Resources");
            XmlHelper.SetAppSettings(configuration, "alternativeResourcesFolderPath", String.Empty);
            // A non-empty value here makes shouldAdjustConfig false on later runs.
            XmlHelper.SetAppSettings(configuration, "alternativeSettingsFolderPath", @"${SpecialFolder.ExecutingAssembly}\..\Settings");
            XmlHelper.SetAppSettings(configuration, "alternativeStationaryFolderPath", String.Empty);

            // The file is deleted and then written fresh from the loaded document.
            File.Delete(configurationFilePath);
            configuration.Save(configurationFilePath);
        }

        private static void performActionCreateShortcuts(string additionalParameters)
        {
            var targetFilePath = applicationsFolderPath + @"sybenix.exe";

            var locationFolderPaths = getShortcutLocationFolderPaths();
            QuickLogger.Log(@"Found '{0}' locations to create shortcuts.", locationFolderPaths.Count);
            foreach (var locationFolderPath in locationFolderPaths)
            {
                var shortcutFilePath = Path.Combine(locationFolderPath, @"SybeNix Management.lnk");
                // Missing folders are created, and any old shortcut is replaced rather than kept.
                if (!Directory.Exists(locationFolderPath))
                {
                    Directory.CreateDirectory(locationFolderPath);
                }
                if (File.Exists(shortcutFilePath))
                {
                    File.Delete(shortcutFilePath);
                }

                var shortcut = new ShellLink
                {
                    Target = targetFilePath,
                    WorkingDirectory = applicationsFolderPath
                };

                // Arguments are set only when text was given; an empty text box yields a shortcut
                // without arguments.
                if (!String.IsNullOrEmpty(additionalParameters))
                    shortcut.Arguments = additionalParameters;

                QuickLogger.Log($"Creating shortcut in file '{shortcutFilePath}' for file '{targetFilePath}' width additional parameters '{additionalParameters}'.");
                shortcut.Save(shortcutFilePath);
            }
        }

        private static void performActionUninstallShortcuts()
        {
            var locationFolderPaths = getShortcutLocationFolderPaths();
            QuickLogger.Log(@"Found '{0}' locations to uninstall shortcuts.", locationFolderPaths.Count);
            foreach (var locationFolderPath in locationFolderPaths)
            {
                // Only the SybeNix Management.lnk file is deleted; the folders themselves remain,
                // and locations that do not exist are skipped.
                var fileName = Path.Combine(locationFolderPath, @"SybeNix Management.lnk");
                if (Directory.Exists(locationFolderPath))
                {
                    Directory.CreateDirectory(locationFolderPath);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// The locations are the common programs folder, the user programs folder, and a subfolder
        /// of the user programs folder named after AppName, for example "SybeNix Management 3".
        /// Locations that resolve to an empty path are left out.
        /// </summary>
        private static IList<string> getShortcutLocationFolderPaths()
        {
            var result = new List<string>();
            checkAdd(result, SpecialFolders.GetSpecialFolderPath(SpecialFolders.PhysicalLocation.ProgramsCommon));
            checkAdd(result, SpecialFolders.GetSpecialFolderPath(SpecialFolders.PhysicalLocation.Programs));
            checkAdd(result, SpecialFolders.GetSpecialFolderPath(SpecialFolders.PhysicalLocation.Programs), AppVersionInfo.AppName);
            return result;
        }

        /// <summary>
        /// An empty base path adds nothing. A non-empty subfolderName is appended as a subfolder.
        /// </summary>
        private static void checkAdd(ICollection<string> result, string folderPath, string subfolderName = null)
        {
            if (String.IsNullOrEmpty(folderPath)) return;
            if (!String.IsNullOrEmpty(subfolderName))
            {
                folderPath = Path.Combine(folderPath, subfolderName);
            }

            result.Add(folderPath);
        }

        private void buttonPerformActions_Click(object sender, EventArgs e)
        {
            performActions();
        }

        private void createShortcutsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            updateUI();
        }

        private void adjustConfigCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            updateUI();
        }

        private void mainForm_Shown(object sender, EventArgs e)
        {
            // Pulls the window to the front and gives it focus when it first appears.
            BringToFront();
            Activate();
            Focus();
        }

        private void actionBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            QuickLogger.Log("About to perform actions.");
            // Runs on a worker thread, so it uses only the snapshot and static helpers. Each step
            // logs and rethrows, so the first failure skips all later steps and reaches
            // RunWorkerCompleted as e.Error.
            var actionInfo = (ActionInfo)e.Argument;

            QuickLogger.Log("Starting to register file extension.");
            try
            {
                // File extension and URL scheme registration run on every run, independent of the
                // checkboxes.
                RegisterFileExtensionController.DoRegisterFileExtension(applicationsFolderPath);
                QuickLogger.Log("Finished registering file extension.");
            }
            catch (Exception ex)
            {
                QuickLogger.Log("Error registering file extension: {0}", ex);
                throw;
            }

            QuickLogger.Log("Starting to register URL scheme.");
            try
            {
                UrlSchemeRegistrationController.Register(applicationsFolderPath);
                QuickLogger.Log("Finished registering URL scheme.");
            }
            catch (Exception ex)
            {
                QuickLogger.Log("Error registering URL scheme: {0}", ex);
                throw;
            }

            // A null argument makes every optional step count as not requested.
            if (actionInfo?.AdjustCasPol ?? false)
            {
                QuickLogger.Log("Starting to adjust CasPol.");
                try
                {
                    CasPolController.PerformActionAdjustCasPol(applicationsFolderPath);
                    QuickLogger.Log("Finished adjusting CasPol.");
                }
                catch (Exception ex)
                {
                    QuickLogger.Log("Error adjusting CasPol: {0}", ex);
                    throw;
                }
            }
            else
            {
                QuickLogger.Log("Not adjusting .NET security policy.");
            }

            if (actionInfo?.AdjustConfig ?? false)
            {
                try
                {
                    QuickLogger.Log("Adjusting application configuration.");
                    performActionAdjustConfig();
                    QuickLogger.Log("Finished adjusting application configuration.");
                }
                catch (Exception ex)
                {
                    QuickLogger.Log("Error adjusting application configuration: {0}", ex);
                    throw;
                }
            }
            else
            {
                QuickLogger.Log("Not adjusting application configuration.");
            }

            if (actionInfo?.CreateShortcuts ?? false)
            {
                try
                {
                    QuickLogger.Log("Creating shortcuts.");
                    performActionCreateShortcuts(actionInfo.ShortcutParameters);
                    QuickLogger.Log("Finished creating shortcuts.");
                }
                catch (Exception ex)
                {
                    QuickLogger.Log("Error creating shortcuts: {0}", ex);
                    throw;
                }
            }
            else
            {
                QuickLogger.Log("Not creating shortcuts.");
            }

            // Uninstalling runs after creation, so when both are requested the shortcuts just
            // created are removed again.
            if (actionInfo?.UninstallShortcuts ?? false)
            {
                try
                {
                    QuickLogger.Log("Uninstalling shortcuts.");
                    performActionUninstallShortcuts();
                    QuickLogger.Log("Finished uninstalling shortcuts.");
                }
                catch (Exception ex)
                {
                    QuickLogger.Log("Error uninstalling shortcuts: {0}", ex);
                    throw;
                }
            }
            else
            {
                QuickLogger.Log("Not uninstalling shortcuts.");
            }

            QuickLogger.Log("Finished performing actions.");
        }

        private void actionBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The state is reset before Close so that FormClosing no longer cancels it. On error
            // the form stays open with the options panel visible again.
            _state = ActionState.NonRunning;
            updateUI();

        if (e.Error != null)
            {
                Program.NotifyAboutError(e.Error);
            }
            else
            {
                Close();
            }
        }

        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close attempt while the worker runs is refused, whether from the user or from
            // the silent path in mainForm_Load.
            if (_state == ActionState.Running)
                e.Cancel = true;
        }

        private void helpLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Shows the localized help text and title from the resources as an information box
            // owned by this form.
            MessageBox.Show(this, Resources.ClientSetup_SR_HelpMessage, Resources.ClientSetup_SR_HelpMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
