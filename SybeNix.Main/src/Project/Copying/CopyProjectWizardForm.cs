/*
 * Runs a wizard dialog that copies the current project into a chosen folder, with an optional
 * destination database configuration. The user picks an existing folder on the welcome page and a
 * database option on the database page. Next on the database page switches to the progress page
 * and starts a BackgroundWorker, which calls ExecuteProjectCopy with values captured on the UI
 * thread. RunWorkerCompleted then shows the error page or the success page, or closes the dialog.
 * The run's outcome is kept in _result, _exception, _openFolderOnClose and
 * _closeAfterBackgroundWorkerStopped, which closing and error reporting read later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Project.Moving;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Project.Copying
{
    public class CopyProjectWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Baseline client size handed to DialogTableLayout.LoadWithOriginalSize and
        /// DialogMinimum.Fit, so restored and minimum sizes are scaled from it.
        /// </summary>
        private static readonly Size OriginalClient = new Size(518, 488);
        /// <summary>
        /// Set in RunWorkerCompleted when the copy fails. The detailed-errors button reads it with
        /// a null-forgiving operator; that button is only reachable from the options drop-down on
        /// the error page.
        /// </summary>
        private Exception? _exception;
        /// <summary>
        /// Assigned on the worker thread in DoWork and read on close to find the folder to open;
        /// doProcess resets it before each run.
        /// </summary>
        private CopyProjectResult? _result;
        /// <summary>
        /// Set only when a run succeeds, so closing opens the copied folder only after success.
        /// </summary>
        private bool _openFolderOnClose;
        /// <summary>
        /// Accumulated with |= in requestStopBackgroundWorker and consumed in RunWorkerCompleted,
        /// which decides there whether a stopped run closes the dialog.
        /// </summary>
        private bool _closeAfterBackgroundWorkerStopped;

        private System.ComponentModel.IContainer components;
        private DevExpress.Utils.Layout.TablePanel copyDatabaseTablePanel;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit destinationFolderPathTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevExpress.XtraWizard.WizardPage progressWizardPage;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl progressLabel;
        private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private DevExpress.XtraWizard.WizardPage databaseWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit radioCopyToSqlServer;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit radioCopyToVistaDB;
        private NewConfigureSqlServerConnectionUserControl destinationSqlServerConfigurationControl;
        private ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl groupBox1;

        public CopyProjectWizardForm()
        {
            InitializeComponent();
            InitializeCopyLayout();

            // Only at run time: the SQL control accepts only empty databases, and its changes
            // re-run UpdateUI so the database page's Next button follows its validity.
            if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode == false)
            {
                destinationSqlServerConfigurationControl.AllowOnlyEmptyDatabases = true;
                destinationSqlServerConfigurationControl.NeedUpdateUI.Add(newConfigureSqlServerConnectionUserControl1_NeedUpdateUI);
            }
        }

        private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Builds the full trace text of the stored exception; the error page memo shows only a
            // short message.
            string message = Logger.MakeTraceMessage(_exception!);
            using (TextBoxForm form = new TextBoxForm())
            {
                form.Initialize(false, message, detailedErrorsButton.Caption);
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Wired to destinationFolderPathTextBox.EditValueChanged, so that typing or picking a
        /// folder re-evaluates whether the welcome page may go Next.
        /// </summary>
        private void receiverEMailAddressTextBox_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void destinationFolderPathTextBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Starts the browser at the current trimmed path. A null result means the dialog was
            // not confirmed, and the text is left unchanged.
            string? path = ChooseCopyFolder(destinationFolderPathTextBox.Text.Trim());
            if (path != null)
            {
                destinationFolderPathTextBox.Text = path;
                UpdateUI();
            }
        }

        private void radioCopyToVistaDB_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void radioCopyToSqlServer_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void newConfigureSqlServerConnectionUserControl1_NeedUpdateUI(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        private void requestStopBackgroundWorker(bool closeAfterStopped)
        {
            // Returns early when no run is active, so the close flag is never left set for a later
            // run.
            if (progressBackgroundWorker.IsBusy == false)
            {
                return;
            }
            // OR-ing keeps an earlier close request alive even if a later call passes false.
            _closeAfterBackgroundWorkerStopped |= closeAfterStopped;
            progressBackgroundWorker.CancelAsync();
        }

        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            // While copying, cancelling is always suppressed and the dialog stays open. On Yes the
            // worker is only asked to stop, and the actual close happens in RunWorkerCompleted
            // once the worker has finished.
            if (wizardControl.SelectedPage == progressWizardPage)
            {
                DialogResult result =
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = Resources.SR_ConfirmCancelCopying,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Question,
                        DefaultButton = MessageBoxDefaultButton.Button2
                    });
                if (result == DialogResult.Yes)
                {
                    requestStopBackgroundWorker(true);
                    e.Cancel = true;
                    // DialogResult.None keeps the modal form open; any other value would close it
                    // while the worker is still running.
                    DialogResult = DialogResult.None;
                }
                else
                {
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // On the success page the Cancel button is relabelled Close (see
                // CustomizeCommandButtons), so it ends the dialog with OK instead of Cancel.
                e.Cancel = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            UpdateUI();
        }

        protected virtual SybeNix.Runtime.Code.BusinessLogic.Projects.Project GetCopyProject()
        {
            return MainHost.Current.CurrentProject;
        }

        protected virtual NewConfigureSqlServerConnectionUserControl CreateCopySqlConfiguration()
        {
            return new NewConfigureSqlServerConnectionUserControl();
        }

        /// <summary>
        /// Runs on the worker thread. Cancellation is tied to the worker through
        /// CancelHelper.ToCancelable, so CancelAsync reaches the controller, and the folder path
        /// the controller reports is returned.
        /// </summary>
        protected virtual string ExecuteProjectCopy(BackgroundWorker worker, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string destinationFolderPath, IMoveConfiguration? databaseConfiguration)
        {
            CopyProjectInformation data = new CopyProjectInformation
            {
                Project = project,
                DestinationFolderPath = destinationFolderPath,
                DestinationDatabaseConfiguration = databaseConfiguration
            };
            CopyProjectController controller = new CopyProjectController(CancelHelper.ToCancelable(worker));
            CopyProjectResult result = controller.CopyProject(data);
            return result.DestinationFolderPath;
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is dismissed without OK.
        /// </summary>
        protected virtual string? ChooseCopyFolder(string selectedPath)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = selectedPath;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// UseShellExecute lets the shell open the folder path with its default handler instead of
        /// treating it as an executable.
        /// </summary>
        protected virtual void ShowCopiedProjectFolder(string destinationFolderPath)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = destinationFolderPath;
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the SQL control through the virtual CreateCopySqlConfiguration. That call runs
        /// during the base constructor chain, before a derived constructor body, so an override
        /// must not rely on fields that constructor sets. Pages are ordered welcome, database,
        /// progress, error, success.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyProjectWizardForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
            detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            components.Add(progressBackgroundWorker);
            wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            destinationFolderPathTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            databaseWizardPage = new DevExpress.XtraWizard.WizardPage();
            groupBox1 = new ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl();
            destinationSqlServerConfigurationControl = CreateCopySqlConfiguration();
            radioCopyToSqlServer = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            radioCopyToVistaDB = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
            wizardControl.SuspendLayout();
            welcomeWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)destinationFolderPathTextBox.Properties).BeginInit();
            successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
            databaseWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupBox1).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)radioCopyToSqlServer.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)radioCopyToVistaDB.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            SuspendLayout();
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton)});
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 0;
            detailedErrorsButton.ImageOptions.ImageIndex = (int)resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex");
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(detailedErrorsButton_ItemClick);
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                detailedErrorsButton});
            barManager.MaxItemId = 5;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = barManager;
            // 
            // progressBackgroundWorker
            // 
            progressBackgroundWorker.WorkerReportsProgress = true;
            progressBackgroundWorker.WorkerSupportsCancellation = true;
            progressBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(progressBackgroundWorker_DoWork);
            progressBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(progressBackgroundWorker_ProgressChanged);
            progressBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(progressBackgroundWorker_RunWorkerCompleted);
            // 
            // wizardControl
            // 
            wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(welcomeWizardPage);
            wizardControl.Controls.Add(successWizardPage);
            wizardControl.Controls.Add(progressWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            wizardControl.Controls.Add(databaseWizardPage);
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
                welcomeWizardPage,
                databaseWizardPage,
                progressWizardPage,
                errorOccurredWizardPage,
                successWizardPage});
            wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(wizardControl_SelectedPageChanged);
            wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(wizardControl_SelectedPageChanging);
            wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(wizardControl_CancelClick);
            wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(wizardControl_FinishClick);
            wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(wizardControl_NextClick);
            wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(wizardControl_PrevClick);
            wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(wizardControl_CustomizeCommandButtons);
            // 
            // welcomeWizardPage
            // 
            welcomeWizardPage.Controls.Add(destinationFolderPathTextBox);
            welcomeWizardPage.Controls.Add(labelControl3);
            welcomeWizardPage.Name = "welcomeWizardPage";
            resources.ApplyResources(welcomeWizardPage, "welcomeWizardPage");
            // 
            // destinationFolderPathTextBox
            // 
            resources.ApplyResources(destinationFolderPathTextBox, "destinationFolderPathTextBox");
            destinationFolderPathTextBox.Bold = false;
            destinationFolderPathTextBox.Name = "destinationFolderPathTextBox";
            destinationFolderPathTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("destinationFolderPathTextBox.Properties.Appearance.Font");
            destinationFolderPathTextBox.Properties.Appearance.Options.UseFont = true;
            resources.ApplyResources(editorButtonImageOptions1, "editorButtonImageOptions1");
            destinationFolderPathTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(
                    (DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons"),
                    resources.GetString("destinationFolderPathTextBox.Properties.Buttons1"),
                    (int)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons2"),
                    (bool)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons3"),
                    (bool)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons4"),
                    (bool)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons5"),
                    editorButtonImageOptions1,
                    new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None),
                    serializableAppearanceObject1,
                    serializableAppearanceObject2,
                    serializableAppearanceObject3,
                    serializableAppearanceObject4,
                    resources.GetString("destinationFolderPathTextBox.Properties.Buttons6"),
                    resources.GetObject("destinationFolderPathTextBox.Properties.Buttons7"),
                    (DevExpress.Utils.SuperToolTip)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons8"),
                    (DevExpress.Utils.ToolTipAnchor)resources.GetObject("destinationFolderPathTextBox.Properties.Buttons9"))});
            destinationFolderPathTextBox.Properties.NullValuePrompt = resources.GetString("destinationFolderPathTextBox.Properties.NullValuePrompt");
            destinationFolderPathTextBox.Properties.ReadOnly = true;
            destinationFolderPathTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            destinationFolderPathTextBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(destinationFolderPathTextBox_ButtonClick);
            destinationFolderPathTextBox.EditValueChanged += new System.EventHandler(receiverEMailAddressTextBox_EditValueChanged);
            // 
            // labelControl3
            // 
            labelControl3.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl3.Appearance.Font");
            labelControl3.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl3, "labelControl3");
            labelControl3.Name = "labelControl3";
            // 
            // successWizardPage
            // 
            successWizardPage.AllowBack = false;
            successWizardPage.AllowNext = false;
            successWizardPage.Controls.Add(labelControl6);
            successWizardPage.Controls.Add(pictureBox1);
            successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(successWizardPage, "successWizardPage");
            // 
            // labelControl6
            // 
            resources.ApplyResources(labelControl6, "labelControl6");
            labelControl6.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl6.Appearance.Font");
            labelControl6.Appearance.Options.UseFont = true;
            labelControl6.Appearance.Options.UseTextOptions = true;
            labelControl6.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl6.Name = "labelControl6";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BackColor = System.Drawing.Color.Transparent;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // progressWizardPage
            // 
            progressWizardPage.Controls.Add(progressBarControl);
            progressWizardPage.Controls.Add(progressLabel);
            progressWizardPage.Name = "progressWizardPage";
            resources.ApplyResources(progressWizardPage, "progressWizardPage");
            // 
            // progressBarControl
            // 
            resources.ApplyResources(progressBarControl, "progressBarControl");
            progressBarControl.Name = "progressBarControl";
            // 
            // progressLabel
            // 
            progressLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("progressLabel.Appearance.Font");
            progressLabel.Appearance.Options.UseFont = true;
            resources.ApplyResources(progressLabel, "progressLabel");
            progressLabel.Name = "progressLabel";
            // 
            // errorOccurredWizardPage
            // 
            errorOccurredWizardPage.Controls.Add(optionsButton);
            errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
            errorOccurredWizardPage.Controls.Add(barDockControl1);
            errorOccurredWizardPage.Controls.Add(barDockControl2);
            errorOccurredWizardPage.Controls.Add(barDockControl3);
            errorOccurredWizardPage.Controls.Add(barDockControl4);
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = (System.Drawing.Font)resources.GetObject("optionsButton.Appearance.Font");
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            optionsButton.Name = "optionsButton";
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font");
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            errorTextMemoEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // barDockControl1
            // 
            barDockControl1.CausesValidation = false;
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.Manager = null;
            // 
            // barDockControl2
            // 
            barDockControl2.CausesValidation = false;
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.Manager = null;
            // 
            // barDockControl3
            // 
            barDockControl3.CausesValidation = false;
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.Manager = null;
            // 
            // barDockControl4
            // 
            barDockControl4.CausesValidation = false;
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.Manager = null;
            // 
            // databaseWizardPage
            // 
            databaseWizardPage.Controls.Add(groupBox1);
            databaseWizardPage.Controls.Add(radioCopyToSqlServer);
            databaseWizardPage.Controls.Add(radioCopyToVistaDB);
            databaseWizardPage.Name = "databaseWizardPage";
            resources.ApplyResources(databaseWizardPage, "databaseWizardPage");
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(destinationSqlServerConfigurationControl);
            groupBox1.HasPadding = true;
            groupBox1.Name = "groupBox1";
            groupBox1.ShowCaption = false;
            // 
            // destinationSqlServerConfigurationControl
            // 
            destinationSqlServerConfigurationControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("destinationSqlServerConfigurationControl.Appearance.Font");
            destinationSqlServerConfigurationControl.Appearance.Options.UseFont = true;
            destinationSqlServerConfigurationControl.Configuration = null;
            resources.ApplyResources(destinationSqlServerConfigurationControl, "destinationSqlServerConfigurationControl");
            destinationSqlServerConfigurationControl.Name = "destinationSqlServerConfigurationControl";
            // 
            // radioCopyToSqlServer
            // 
            resources.ApplyResources(radioCopyToSqlServer, "radioCopyToSqlServer");
            radioCopyToSqlServer.Name = "radioCopyToSqlServer";
            radioCopyToSqlServer.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("radioCopyToSqlServer.Properties.Appearance.Font");
            radioCopyToSqlServer.Properties.Appearance.Options.UseFont = true;
            radioCopyToSqlServer.Properties.AutoWidth = true;
            radioCopyToSqlServer.Properties.Caption = resources.GetString("radioCopyToSqlServer.Properties.Caption");
            radioCopyToSqlServer.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
            radioCopyToSqlServer.Properties.RadioGroupIndex = 2;
            radioCopyToSqlServer.TabStop = false;
            radioCopyToSqlServer.CheckedChanged += new System.EventHandler(radioCopyToSqlServer_CheckedChanged);
            // 
            // radioCopyToVistaDB
            // 
            resources.ApplyResources(radioCopyToVistaDB, "radioCopyToVistaDB");
            radioCopyToVistaDB.Name = "radioCopyToVistaDB";
            radioCopyToVistaDB.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("radioCopyToVistaDB.Properties.Appearance.Font");
            radioCopyToVistaDB.Properties.Appearance.Options.UseFont = true;
            radioCopyToVistaDB.Properties.AutoWidth = true;
            radioCopyToVistaDB.Properties.Caption = resources.GetString("radioCopyToVistaDB.Properties.Caption");
            radioCopyToVistaDB.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
            radioCopyToVistaDB.Properties.RadioGroupIndex = 2;
            radioCopyToVistaDB.CheckedChanged += new System.EventHandler(radioCopyToVistaDB_CheckedChanged);
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(wizardControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // CopyProjectWizardForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CopyProjectWizardForm";
            ShowInTaskbar = false;
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(SendProjectWizardForm_FormClosing);
            Load += new System.EventHandler(SendProjectWizardForm_Load);
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)wizardControl).EndInit();
            wizardControl.ResumeLayout(false);
            welcomeWizardPage.ResumeLayout(false);
            welcomeWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)destinationFolderPathTextBox.Properties).EndInit();
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            progressWizardPage.ResumeLayout(false);
            progressWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
            databaseWizardPage.ResumeLayout(false);
            databaseWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)groupBox1).EndInit();
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)radioCopyToSqlServer.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)radioCopyToVistaDB.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Reorganises the designer-placed controls into table layouts. It must run after
        /// InitializeComponent, because it moves the controls that method creates.
        /// </summary>
        private void InitializeCopyLayout()
        {
            panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
            foreach (BaseWizardPage page in wizardControl.Pages)
            {
                // Page padding is cleared so the tables built below control all spacing.
                page.Padding = Padding.Empty;
            }

            var welcomeTable = WizardPageLayout.CreateTable(welcomeWizardPage, true);
            WizardPageLayout.AddRow(welcomeTable, labelControl3);
            WizardPageLayout.AddRow(welcomeTable, destinationFolderPathTextBox);
            destinationFolderPathTextBox.Margin = new Padding(0, 10, 8, 8);

            // The database table is kept in a field. Its SQL group row is a fill row, so the
            // connection control takes the remaining height.
            copyDatabaseTablePanel = WizardPageLayout.CreateTable(databaseWizardPage);
            WizardPageLayout.AddRow(copyDatabaseTablePanel, radioCopyToVistaDB);
            WizardPageLayout.AddRow(copyDatabaseTablePanel, radioCopyToSqlServer);
            WizardPageLayout.AddRow(copyDatabaseTablePanel, groupBox1, fillRow: true);
            // Designer sizing is reset so the docked SQL control follows its table row, not its
            // designed minimum size.
            groupBox1.HasPadding = false;
            destinationSqlServerConfigurationControl.Dock = DockStyle.Fill;
            destinationSqlServerConfigurationControl.MinimumSize = Size.Empty;
            destinationSqlServerConfigurationControl.Margin = Padding.Empty;

            var progressTable = WizardPageLayout.CreateTable(progressWizardPage, true);
            WizardPageLayout.AddRow(progressTable, progressBarControl);
            WizardPageLayout.AddRow(progressTable, progressLabel);

            var errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage);
            WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, fillRow: true);
            errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorTable, optionsButton);
            WizardPageLayout.ConfigureButton(optionsButton);
            // Image and arrow style are set after ConfigureButton so these values are the ones
            // that remain.
            optionsButton.ImageOptions.Image = null;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;

            var successTable = WizardPageLayout.CreateTable(successWizardPage, true);
            WizardPageLayout.AddSuccessContent(successTable, pictureBox1, labelControl6);

            // The minimum size is computed only after every page has its final layout.
            UpdateCopyMinimumSize();
        }

        private void UpdateCopyMinimumSize()
        {
            DialogMinimum.Fit(this, typeof(CopyProjectWizardForm), OriginalClient);
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            // The minimum size depends on DPI, so it is recomputed after each DPI change.
            UpdateCopyMinimumSize();
        }

        protected override bool RestoreState()
        {
            bool result = base.RestoreState();

            // The folder falls back in order: the saved value, then My Documents, then empty. For
            // example, a saved folder on a drive that is gone yields My Documents. An empty result
            // keeps Next disabled on the welcome page.
            destinationFolderPathTextBox.Text = ConvertHelper.ToString(
                PersistanceHelper.RestoreValue("CopyProjectWizardForm.destinationFolderPathTextBox.Text", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)));
            if (ZspSafeFileOperations.SafeDirectoryExists(destinationFolderPathTextBox.Text) == false)
            {
                destinationFolderPathTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            if (ZspSafeFileOperations.SafeDirectoryExists(destinationFolderPathTextBox.Text) == false)
            {
                destinationFolderPathTextBox.Text = string.Empty;
            }
            // Each radio defaults to its current state when nothing was saved.
            radioCopyToVistaDB.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("CopyProjectWizardForm.radioCopyToVistaDB.Checked", radioCopyToVistaDB.Checked));
            radioCopyToSqlServer.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("CopyProjectWizardForm.radioCopyToSqlServer.Checked", radioCopyToSqlServer.Checked));
            destinationSqlServerConfigurationControl.RestoreSettings();

            return result;
        }

        protected override void PersistState()
        {
            base.PersistState();

            // Keys must match those read in RestoreState.
            PersistanceHelper.SaveValue("CopyProjectWizardForm.destinationFolderPathTextBox.Text", destinationFolderPathTextBox.Text);
            PersistanceHelper.SaveValue("CopyProjectWizardForm.radioCopyToVistaDB.Checked", radioCopyToVistaDB.Checked);
            PersistanceHelper.SaveValue("CopyProjectWizardForm.radioCopyToSqlServer.Checked", radioCopyToSqlServer.Checked);
            destinationSqlServerConfigurationControl.SaveSettings();
        }

        private void SendProjectWizardForm_Load(object sender, EventArgs e)
        {
            // RestoreState runs inside the layout restore. UpdateUI comes last so the Next state
            // matches the restored folder and radio choice.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(CopyProjectWizardForm), OriginalClient, () => RestoreState());
            UpdateCopyMinimumSize();
            CenterToParent();
            this.InitiallyFillLists();
            this.FillItemToControls();
            UpdateUI();
        }

        private void SendProjectWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While copying, a user close (title bar, Alt+F4) is simply refused; the user must
            // cancel through the wizard's Cancel button, which asks first.
            if (e.CloseReason == CloseReason.UserClosing &&
                progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // Other close reasons while busy defer the close: the worker is stopped with the close
            // flag set, and RunWorkerCompleted closes the form.
            if (progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                requestStopBackgroundWorker(true);
            }
            else
            {
                // State is persisted only when no run is active. The folder opens only after a
                // success whose destination still exists.
                PersistState();
                if (_openFolderOnClose &&
                    _result != null &&
                    Directory.Exists(_result.DestinationFolderPath))
                {
                    ShowCopiedProjectFolder(_result.DestinationFolderPath);
                }
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // Uses the currently selected page. During SelectedPageChanging this is still the old
            // page, which is why the page handlers also pass the target page.
            coreUpdateUI(wizardControl.SelectedPage);
        }

        /// <summary>
        /// Sets Back/Next per page. Any page not listed throws, so a new page must be added here
        /// and in CustomizeCommandButtons.
        /// </summary>
        private void coreUpdateUI(BaseWizardPage page)
        {
            if (page == welcomeWizardPage)
            {
                page.AllowBack = false;
                // Next requires the trimmed path to be an existing directory; an empty path fails
                // this check.
                page.AllowNext = ZspSafeFileOperations.SafeDirectoryExists(destinationFolderPathTextBox.Text.Trim());
            }
            else if (page == databaseWizardPage)
            {
                page.AllowBack = true;
                page.AllowNext = checkIsValidDestinationDatabase();
                // The SQL settings are shown only for the SQL Server option.
                groupBox1.Visible = radioCopyToSqlServer.Checked;
            }
            else if (page == progressWizardPage)
            {
                page.AllowBack = false;
                page.AllowNext = false;
            }
            else if (page == errorOccurredWizardPage)
            {
                // AllowBack is left enabled; PrevClick redirects Back to the database page.
                page.AllowNext = false;
            }
            else if (page == successWizardPage)
            {
                page.AllowBack = false;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns false when neither radio is checked, for example on first use with nothing
        /// restored.
        /// </summary>
        private bool checkIsValidDestinationDatabase()
        {
            if (radioCopyToVistaDB.Checked)
            {
                return true;
            }

            if (radioCopyToSqlServer.Checked)
            {
                return destinationSqlServerConfigurationControl.IsValid(false);
            }

            return false;
        }

        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            // Finish is hidden on every page. The copy starts from the database page's Next
            // button, relabelled Start, and the dialog ends through Cancel/Close.
            e.FinishButton.Visible = false;
            if (e.Page == welcomeWizardPage)
            {
                WizardPageLayout.ShowDisabledBack(e);
            }
            else if (e.Page == databaseWizardPage)
            {
                e.NextButton.Text = Resources.SR_Start;
            }
            else if (e.Page == progressWizardPage)
            {
                e.NextButton.Visible = false;
                WizardPageLayout.ShowDisabledBack(e);
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Resources.SR_Close;
                WizardPageLayout.ShowDisabledBack(e);
                e.NextButton.Visible = false;
            }
            else
            {
                throw new Exception();
            }
            UpdateUI();
        }

        private void wizardControl_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
            UpdateUI();
        }

        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Default navigation is suppressed. The progress page is selected before the worker
            // starts, so its Back/Next are disabled during the run.
            if (e.Page == databaseWizardPage)
            {
                e.Handled = true;
                wizardControl.SelectedPage = progressWizardPage;
                doProcess();
            }
            UpdateUI();
        }

        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Back from the error page returns to the database page for changed settings and a
            // retry, instead of the progress page that precedes it in Pages.
            if (e.Page == errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = databaseWizardPage;
                e.Handled = true;
            }
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            UpdateUI();
            coreUpdateUI(e.Page);
        }

        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // e.Page is the target page, so its buttons are set before it is shown.
            UpdateUI();
            coreUpdateUI(e.Page);
        }

        private void doProcess()
        {
            // Clears the state left by an earlier run, such as a retry after an error, so stale
            // results or close requests do not leak into this one.
            _closeAfterBackgroundWorkerStopped = false;
            _openFolderOnClose = false;
            _result = null;
            progressLabel.Text = string.Empty;
            progressLabel.Visible = false;
            // Control values are captured here on the UI thread, because the worker must not read
            // controls. A null configuration means the SQL Server option was not chosen.
            CopyProjectInformation data = new CopyProjectInformation
            {
                Project = GetCopyProject(),
                DestinationFolderPath = destinationFolderPathTextBox.Text.Trim(),
                DestinationDatabaseConfiguration = radioCopyToSqlServer.Checked ? destinationSqlServerConfigurationControl.Configuration : null
            };
            UpdateUI();
            progressBackgroundWorker.RunWorkerAsync(data);
            UpdateUI();
        }

        private void progressBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            CopyProjectInformation data = (CopyProjectInformation)e.Argument!;

            // An exception thrown here reaches RunWorkerCompleted as e.Error, and _result then
            // stays null.
            _result = new CopyProjectResult
            {
                DestinationFolderPath = ExecuteProjectCopy(worker, data.Project, data.DestinationFolderPath, data.DestinationDatabaseConfiguration)
            };
        }

        private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string? message = e.UserState as string;
            // Null, empty or non-string progress states hide the label.
            if (string.IsNullOrEmpty(message))
            {
                progressLabel.Visible = false;
                progressLabel.Text = string.Empty;
            }
            else
            {
                progressLabel.Visible = true;
                progressLabel.Text = message;
            }
        }

        private void progressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When a stop was requested for closing, a cancelled or successful run closes with
            // Cancel, even if the copy had finished. A genuine error falls through, so it is still
            // shown on the error page.
            if (_closeAfterBackgroundWorkerStopped)
            {
                if (e.Cancelled || e.Error is OperationCanceledException || e.Error == null)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }
            }
            // Cleared so a later run does not inherit the close request.
            _closeAfterBackgroundWorkerStopped = false;

            // A cancellation without a close request also closes the dialog with Cancel rather
            // than returning to a page.
            if (e.Cancelled ||
                e.Error is OperationCanceledException)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                // The exception is kept for the detailed-errors button; the memo gets the shorter
                // message text.
                _exception = e.Error;
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();

                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                wizardControl.SelectedPage = successWizardPage;
                // Marks the copied folder to be opened once the user closes the dialog from the
                // success page.
                _openFolderOnClose = true;
            }
        }
    }
}
