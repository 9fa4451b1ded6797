/*
 * Runs a wizard that exports the current project into a chosen folder and can also send it by
 * e-mail, either through the support option or to a typed address. The welcome page collects the
 * options and enables Next only when they are valid. Next captures them in an
 * ExportProjectInformation, switches to the progress page and starts a BackgroundWorker that runs
 * ExportProjectController. Progress reports drive the label and whether Cancel is allowed.
 * Completion leads to the error page, the success page, or closes the form when cancelled.
 * UpdateUI is called after almost every change to recompute Back, Next and Cancel for the page
 * that is showing.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using System.ComponentModel;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Main.App;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Project.Exporting
{
    /// <summary>
    /// Its virtual members are the points where a subclass can swap the project source, the export
    /// work, the folder dialog and the call that opens Explorer.
    /// </summary>
    public class ExportProjectWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Client size the layout was designed for, used as the reference size by both
        /// DialogTableLayout.LoadWithOriginalSize and DialogMinimum.Fit.
        /// </summary>
        private static readonly System.Drawing.Size OriginalClient = new System.Drawing.Size(490, 411);

        /// <summary>
        /// Set only in the error branch of RunWorkerCompleted, so the detailed-errors item can
        /// later build a full trace from it.
        /// </summary>
        private Exception _exception;
        /// <summary>
        /// Written by DoWork on the worker thread and reset to null by doProcess before each run;
        /// FormClosing reads it to find the exported file.
        /// </summary>
        private ExportProjectResult _result;
        /// <summary>
        /// Becomes true only after a successful export; FormClosing then shows the exported file in
        /// Explorer.
        /// </summary>
        private bool _openFolderOnClose;
        /// <summary>
        /// Copied from the latest ExportProjectProgressInfo; while true, the progress page hides
        /// Cancel and CancelClick keeps the form open.
        /// </summary>
        private bool _disableCancel;

        /// <summary>
        /// Reachable only from the error page's options menu, after _exception has been stored;
        /// shows the full trace in a dialog titled with this item's caption.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string details = Logger.MakeTraceMessage(this._exception);
            using TextBoxForm dlg = new TextBoxForm();
            dlg.Initialize(false, details, this.detailedErrorsButton.Caption);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Despite its name, this handler is attached to
        /// destinationFolderPathTextBox.EditValueChanged, so editing the folder path re-checks
        /// whether Next is allowed.
        /// </summary>
        private void receiverEMailAddressTextBox_EditValueChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void includeAttachmentsCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void destinationFolderPathTextBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // The trimmed current text seeds the dialog; a null return means the dialog was
            // dismissed, and the text is then left as it was.
            string path = this.ChooseExportFolder(this.destinationFolderPathTextBox.Text.Trim());
            if (path != null)
            {
                this.destinationFolderPathTextBox.Text = path;
            }
        }

        private void sendByEMailCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void sendToSybeNixSupportRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void sendToEMailReceiverRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // UpdateUI runs first because it enables the address box, and a disabled control
            // cannot take focus.
            this.UpdateUI();
            if (this.sendToEMailReceiverRadioButton.Checked)
            {
                this.receiverEMailTextBox.Focus();
            }
        }

        private void receiverEMailTextBox_EditValueChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        /// <summary>
        /// Requests cancellation, then blocks the UI thread and polls every 200 ms. DoEvents keeps
        /// the message loop running so the worker's completion callback, which is posted back to
        /// this thread, can run and clear IsBusy. The request reaches the export through the
        /// cancelable made from the worker in ExecuteProjectExport.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            if (this.progressBackgroundWorker.IsBusy)
            {
                this.progressBackgroundWorker.CancelAsync();
                while (this.progressBackgroundWorker.IsBusy)
                {
                    Thread.Sleep(200);
                    Application.DoEvents();
                }
            }
        }

        private void wizardControl_CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On the progress page, Cancel either is refused outright (_disableCancel), or asks
            // for confirmation with No as the default button.
            if (this.wizardControl.SelectedPage == this.progressWizardPage)
            {
                if (this._disableCancel)
                {
                    e.Cancel = true;
                    // Setting DialogResult back to None together with e.Cancel keeps the form
                    // open.
                    this.DialogResult = DialogResult.None;
                }
                else
                {
                    DialogResult result = MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = SybeNix.Main.Properties.Resources.SR_ConfirmCancelCopying,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Question,
                        DefaultButton = MessageBoxDefaultButton.Button2
                    });
                    if (result == DialogResult.Yes)
                    {
                        // Stops the worker synchronously; RunWorkerCompleted then treats an
                        // OperationCanceledException from the export as cancellation and closes
                        // the form.
                        this.checkStopBackgroundWorker();
                    }
                    else
                    {
                        e.Cancel = true;
                        this.DialogResult = DialogResult.None;
                    }
                }
            }
            else if (this.wizardControl.SelectedPage == this.successWizardPage)
            {
                // CustomizeCommandButtons relabels Cancel as Close on the success page, so here it
                // ends the dialog with OK and suppresses the wizard's own cancel handling.
                e.Cancel = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }

            this.UpdateUI();
        }

        protected virtual SybeNix.Runtime.Code.BusinessLogic.Projects.Project GetExportProject()
        {
            // Exports whatever project the host currently has open; a subclass can override this
            // to export a different one.
            return AppHost.MainHost.Current.CurrentProject;
        }

        /// <summary>
        /// Runs on the worker thread, called from DoWork. Each progress object from the controller
        /// is forwarded as UserState with a percentage of 0. ProgressChanged reads only UserState,
        /// and the bar is a marquee bar.
        /// </summary>
        protected virtual ExportProjectResult ExecuteProjectExport(BackgroundWorker worker, ExportProjectInformation information)
        {
            ExportProjectController controller = new ExportProjectController(CancelHelper.ToCancelable(worker), progress =>
            {
                worker.ReportProgress(0, progress);
            });
            return controller.ExportProject(information);
        }

        protected virtual string ChooseExportFolder(string selectedPath)
        {
            using FolderBrowserDialog dlg = new FolderBrowserDialog
            {
                SelectedPath = selectedPath
            };

            // Returns null when the user does not confirm the dialog with OK.
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.SelectedPath : null;
        }

        protected virtual void ShowExportInFolder(string destinationFilePath)
        {
            // Called from FormClosing only after File.Exists has confirmed the path.
            ShellExecuteHelper.OpenExplorerAndSelectFile(new System.IO.FileInfo(destinationFilePath));
        }

        public ExportProjectWizardForm()
        {
            // InitializeExportLayout must follow InitializeComponent because it rearranges the
            // controls that InitializeComponent creates.
            this.InitializeComponent();
            this.InitializeExportLayout();

            // Folder auto-completion is attached only at run time, not inside the designer.
            if (!DesignModeHelper.IsDesignMode)
            {
                this.destinationFolderPathTextBox.MakeAutoComplete(AutoCompleteMode.Suggest, AutoCompleteSource.FileSystemDirectories);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportProjectWizardForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.components.Add(this.progressBackgroundWorker);
            this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            this.welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.receiverSelectionGroupBox = new ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl();
            this.receiverEMailTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.sendToEMailReceiverRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.sendToSybeNixSupportRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.sendByEMailCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.includeAttachmentsCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.destinationFolderPathTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.welcomeWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiverSelectionGroupBox)).BeginInit();
            this.receiverSelectionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiverEMailTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendToEMailReceiverRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendToSybeNixSupportRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendByEMailCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.includeAttachmentsCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.destinationFolderPathTextBox.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.detailedErrorsButton)});
            this.optionsPopupMenu.Manager = this.barManager;
            this.optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(this.detailedErrorsButton, "detailedErrorsButton");
            this.detailedErrorsButton.Id = 0;
            this.detailedErrorsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex")));
            this.detailedErrorsButton.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.LargeImageIndex")));
            this.detailedErrorsButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("detailedErrorsButton.ImageOptions.SvgImage")));
            this.detailedErrorsButton.Name = "detailedErrorsButton";
            this.detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.detailedErrorsButton_ItemClick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton});
            this.barManager.MaxItemId = 5;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // progressBackgroundWorker
            // 
            this.progressBackgroundWorker.WorkerReportsProgress = true;
            this.progressBackgroundWorker.WorkerSupportsCancellation = true;
            this.progressBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.progressBackgroundWorker_DoWork);
            this.progressBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.progressBackgroundWorker_ProgressChanged);
            this.progressBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.progressBackgroundWorker_RunWorkerCompleted);
            // 
            // wizardControl
            // 
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.welcomeWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Controls.Add(this.progressWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.welcomeWizardPage,
            this.progressWizardPage,
            this.errorOccurredWizardPage,
            this.successWizardPage});
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelClick);
            this.wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_FinishClick);
            this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
            this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
            this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
            // 
            // welcomeWizardPage
            // 
            resources.ApplyResources(this.welcomeWizardPage, "welcomeWizardPage");
            this.welcomeWizardPage.Controls.Add(this.receiverSelectionGroupBox);
            this.welcomeWizardPage.Controls.Add(this.sendByEMailCheckBox);
            this.welcomeWizardPage.Controls.Add(this.includeAttachmentsCheckEdit);
            this.welcomeWizardPage.Controls.Add(this.destinationFolderPathTextBox);
            this.welcomeWizardPage.Controls.Add(this.labelControl3);
            this.welcomeWizardPage.Name = "welcomeWizardPage";
            // 
            // receiverSelectionGroupBox
            // 
            resources.ApplyResources(this.receiverSelectionGroupBox, "receiverSelectionGroupBox");
            this.receiverSelectionGroupBox.Controls.Add(this.receiverEMailTextBox);
            this.receiverSelectionGroupBox.Controls.Add(this.sendToEMailReceiverRadioButton);
            this.receiverSelectionGroupBox.Controls.Add(this.sendToSybeNixSupportRadioButton);
            this.receiverSelectionGroupBox.HasPadding = true;
            this.receiverSelectionGroupBox.Name = "receiverSelectionGroupBox";
            this.receiverSelectionGroupBox.ShowCaption = false;
            // 
            // receiverEMailTextBox
            // 
            resources.ApplyResources(this.receiverEMailTextBox, "receiverEMailTextBox");
            this.receiverEMailTextBox.Bold = false;
            this.receiverEMailTextBox.Name = "receiverEMailTextBox";
            this.receiverEMailTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("receiverEMailTextBox.Properties.Appearance.Font")));
            this.receiverEMailTextBox.Properties.Appearance.Options.UseFont = true;
            this.receiverEMailTextBox.Properties.NullValuePrompt = resources.GetString("receiverEMailTextBox.Properties.NullValuePrompt");
            this.receiverEMailTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorNotActive;
            this.receiverEMailTextBox.EditValueChanged += new System.EventHandler(this.receiverEMailTextBox_EditValueChanged);
            // 
            // sendToEMailReceiverRadioButton
            // 
            resources.ApplyResources(this.sendToEMailReceiverRadioButton, "sendToEMailReceiverRadioButton");
            this.sendToEMailReceiverRadioButton.Name = "sendToEMailReceiverRadioButton";
            this.sendToEMailReceiverRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sendToEMailReceiverRadioButton.Properties.Appearance.Font")));
            this.sendToEMailReceiverRadioButton.Properties.Appearance.Options.UseFont = true;
            this.sendToEMailReceiverRadioButton.Properties.AutoWidth = true;
            this.sendToEMailReceiverRadioButton.Properties.Caption = resources.GetString("sendToEMailReceiverRadioButton.Properties.Caption");
            this.sendToEMailReceiverRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.sendToEMailReceiverRadioButton.Properties.DisplayValueChecked = resources.GetString("sendToEMailReceiverRadioButton.Properties.DisplayValueChecked");
            this.sendToEMailReceiverRadioButton.Properties.DisplayValueGrayed = resources.GetString("sendToEMailReceiverRadioButton.Properties.DisplayValueGrayed");
            this.sendToEMailReceiverRadioButton.Properties.DisplayValueUnchecked = resources.GetString("sendToEMailReceiverRadioButton.Properties.DisplayValueUnchecked");
            this.sendToEMailReceiverRadioButton.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("sendToEMailReceiverRadioButton.Properties.GlyphVerticalAlignment")));
            this.sendToEMailReceiverRadioButton.Properties.RadioGroupIndex = 1;
            this.sendToEMailReceiverRadioButton.TabStop = false;
            this.sendToEMailReceiverRadioButton.CheckedChanged += new System.EventHandler(this.sendToEMailReceiverRadioButton_CheckedChanged);
            // 
            // sendToSybeNixSupportRadioButton
            // 
            resources.ApplyResources(this.sendToSybeNixSupportRadioButton, "sendToSybeNixSupportRadioButton");
            this.sendToSybeNixSupportRadioButton.Name = "sendToSybeNixSupportRadioButton";
            this.sendToSybeNixSupportRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sendToSybeNixSupportRadioButton.Properties.Appearance.Font")));
            this.sendToSybeNixSupportRadioButton.Properties.Appearance.Options.UseFont = true;
            this.sendToSybeNixSupportRadioButton.Properties.AutoWidth = true;
            this.sendToSybeNixSupportRadioButton.Properties.Caption = resources.GetString("sendToSybeNixSupportRadioButton.Properties.Caption");
            this.sendToSybeNixSupportRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.sendToSybeNixSupportRadioButton.Properties.DisplayValueChecked = resources.GetString("sendToSybeNixSupportRadioButton.Properties.DisplayValueChecked");
            this.sendToSybeNixSupportRadioButton.Properties.DisplayValueGrayed = resources.GetString("sendToSybeNixSupportRadioButton.Properties.DisplayValueGrayed");
            this.sendToSybeNixSupportRadioButton.Properties.DisplayValueUnchecked = resources.GetString("sendToSybeNixSupportRadioButton.Properties.DisplayValueUnchecked");
            this.sendToSybeNixSupportRadioButton.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("sendToSybeNixSupportRadioButton.Properties.GlyphVerticalAlignment")));
            this.sendToSybeNixSupportRadioButton.Properties.RadioGroupIndex = 1;
            this.sendToSybeNixSupportRadioButton.CheckedChanged += new System.EventHandler(this.sendToSybeNixSupportRadioButton_CheckedChanged);
            // 
            // sendByEMailCheckBox
            // 
            resources.ApplyResources(this.sendByEMailCheckBox, "sendByEMailCheckBox");
            this.sendByEMailCheckBox.Name = "sendByEMailCheckBox";
            this.sendByEMailCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sendByEMailCheckBox.Properties.Appearance.Font")));
            this.sendByEMailCheckBox.Properties.Appearance.Options.UseFont = true;
            this.sendByEMailCheckBox.Properties.AutoWidth = true;
            this.sendByEMailCheckBox.Properties.Caption = resources.GetString("sendByEMailCheckBox.Properties.Caption");
            this.sendByEMailCheckBox.Properties.DisplayValueChecked = resources.GetString("sendByEMailCheckBox.Properties.DisplayValueChecked");
            this.sendByEMailCheckBox.Properties.DisplayValueGrayed = resources.GetString("sendByEMailCheckBox.Properties.DisplayValueGrayed");
            this.sendByEMailCheckBox.Properties.DisplayValueUnchecked = resources.GetString("sendByEMailCheckBox.Properties.DisplayValueUnchecked");
            this.sendByEMailCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("sendByEMailCheckBox.Properties.GlyphVerticalAlignment")));
            this.sendByEMailCheckBox.CheckedChanged += new System.EventHandler(this.sendByEMailCheckBox_CheckedChanged);
            // 
            // includeAttachmentsCheckEdit
            // 
            resources.ApplyResources(this.includeAttachmentsCheckEdit, "includeAttachmentsCheckEdit");
            this.includeAttachmentsCheckEdit.Name = "includeAttachmentsCheckEdit";
            this.includeAttachmentsCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("includeAttachmentsCheckEdit.Properties.Appearance.Font")));
            this.includeAttachmentsCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.includeAttachmentsCheckEdit.Properties.AutoWidth = true;
            this.includeAttachmentsCheckEdit.Properties.Caption = resources.GetString("includeAttachmentsCheckEdit.Properties.Caption");
            this.includeAttachmentsCheckEdit.Properties.DisplayValueChecked = resources.GetString("includeAttachmentsCheckEdit.Properties.DisplayValueChecked");
            this.includeAttachmentsCheckEdit.Properties.DisplayValueGrayed = resources.GetString("includeAttachmentsCheckEdit.Properties.DisplayValueGrayed");
            this.includeAttachmentsCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("includeAttachmentsCheckEdit.Properties.DisplayValueUnchecked");
            this.includeAttachmentsCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("includeAttachmentsCheckEdit.Properties.GlyphVerticalAlignment")));
            this.includeAttachmentsCheckEdit.CheckedChanged += new System.EventHandler(this.includeAttachmentsCheckEdit_CheckedChanged);
            // 
            // destinationFolderPathTextBox
            // 
            resources.ApplyResources(this.destinationFolderPathTextBox, "destinationFolderPathTextBox");
            this.destinationFolderPathTextBox.Bold = false;
            this.destinationFolderPathTextBox.Name = "destinationFolderPathTextBox";
            this.destinationFolderPathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("destinationFolderPathTextBox.Properties.Appearance.Font")));
            this.destinationFolderPathTextBox.Properties.Appearance.Options.UseFont = true;
            resources.ApplyResources(editorButtonImageOptions1, "editorButtonImageOptions1");
            this.destinationFolderPathTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons"))), resources.GetString("destinationFolderPathTextBox.Properties.Buttons1"), ((int)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons2"))), ((bool)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons3"))), ((bool)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons4"))), ((bool)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("destinationFolderPathTextBox.Properties.Buttons6"), resources.GetObject("destinationFolderPathTextBox.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("destinationFolderPathTextBox.Properties.Buttons9"))))});
            this.destinationFolderPathTextBox.Properties.NullValuePrompt = resources.GetString("destinationFolderPathTextBox.Properties.NullValuePrompt");
            this.destinationFolderPathTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorNotActive;
            this.destinationFolderPathTextBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.destinationFolderPathTextBox_ButtonClick);
            this.destinationFolderPathTextBox.EditValueChanged += new System.EventHandler(this.receiverEMailAddressTextBox_EditValueChanged);
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Name = "labelControl3";
            // 
            // successWizardPage
            // 
            resources.ApplyResources(this.successWizardPage, "successWizardPage");
            this.successWizardPage.AllowBack = false;
            this.successWizardPage.AllowNext = false;
            this.successWizardPage.Controls.Add(this.labelControl6);
            this.successWizardPage.Controls.Add(this.pictureBox1);
            this.successWizardPage.Name = "successWizardPage";
            // 
            // labelControl6
            // 
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
            this.labelControl6.Appearance.Options.UseFont = true;
            this.labelControl6.Appearance.Options.UseTextOptions = true;
            this.labelControl6.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl6.Name = "labelControl6";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // progressWizardPage
            // 
            resources.ApplyResources(this.progressWizardPage, "progressWizardPage");
            this.progressWizardPage.Controls.Add(this.progressBarControl);
            this.progressWizardPage.Controls.Add(this.progressLabel);
            this.progressWizardPage.Name = "progressWizardPage";
            // 
            // progressBarControl
            // 
            resources.ApplyResources(this.progressBarControl, "progressBarControl");
            this.progressBarControl.Name = "progressBarControl";
            this.progressBarControl.Properties.AutoHeight = ((bool)(resources.GetObject("progressBarControl.Properties.AutoHeight")));
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("progressLabel.Appearance.Font")));
            this.progressLabel.Appearance.Options.UseFont = true;
            this.progressLabel.Name = "progressLabel";
            // 
            // errorOccurredWizardPage
            // 
            resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
            this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
            this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl1);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl2);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl3);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl4);
            this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            // 
            // optionsButton
            // 
            resources.ApplyResources(this.optionsButton, "optionsButton");
            this.optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
            this.optionsButton.Appearance.Options.UseFont = true;
            this.optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.optionsButton.DropDownControl = this.optionsPopupMenu;
            this.optionsButton.ImageOptions.Image = null;
            this.optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.optionsButton.Name = "optionsButton";
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
            this.errorTextMemoEdit.Name = "errorTextMemoEdit";
            this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            this.errorTextMemoEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorNotActive;
            // 
            // barDockControl1
            // 
            resources.ApplyResources(this.barDockControl1, "barDockControl1");
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Manager = null;
            // 
            // barDockControl2
            // 
            resources.ApplyResources(this.barDockControl2, "barDockControl2");
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Manager = null;
            // 
            // barDockControl3
            // 
            resources.ApplyResources(this.barDockControl3, "barDockControl3");
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Manager = null;
            // 
            // barDockControl4
            // 
            resources.ApplyResources(this.barDockControl4, "barDockControl4");
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Manager = null;
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.wizardControl);
            this.panelControl1.Name = "panelControl1";
            // 
            // ExportProjectWizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportProjectWizardForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SendProjectWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.SendProjectWizardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.welcomeWizardPage.ResumeLayout(false);
            this.welcomeWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiverSelectionGroupBox)).EndInit();
            this.receiverSelectionGroupBox.ResumeLayout(false);
            this.receiverSelectionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiverEMailTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendToEMailReceiverRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendToSybeNixSupportRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sendByEMailCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.includeAttachmentsCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.destinationFolderPathTextBox.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.progressWizardPage.ResumeLayout(false);
            this.progressWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
            this.errorOccurredWizardPage.ResumeLayout(false);
            this.errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        /// <summary>
        /// Replaces the designed positions with WizardPageLayout tables. The welcome page holds the
        /// label, folder box, attachments check, send-by-e-mail check and the receiver group, which
        /// has its own table of two radio buttons and the address box. The progress page holds the
        /// bar and the label. The error page holds the memo (true on that row) and the options
        /// button. The success page holds the picture and the text.
        /// </summary>
        private void InitializeExportLayout()
        {
            this.panelControl1.Dock = this.wizardControl.Dock = DockStyle.Fill;
            foreach (BaseWizardPage page in this.wizardControl.Pages)
            {
                // Page padding is cleared so the tables built below can use the whole page.
                page.Padding = System.Windows.Forms.Padding.Empty;
            }

            this.exportWelcomeTablePanel = WizardPageLayout.CreateTable(this.welcomeWizardPage, true);
            WizardPageLayout.AddRow(this.exportWelcomeTablePanel, this.labelControl3, false);
            WizardPageLayout.AddRow(this.exportWelcomeTablePanel, this.destinationFolderPathTextBox, false);
            WizardPageLayout.AddRow(this.exportWelcomeTablePanel, this.includeAttachmentsCheckEdit, false);
            WizardPageLayout.AddRow(this.exportWelcomeTablePanel, this.sendByEMailCheckBox, false);

            // The extra bottom margins under the folder box and the attachments check separate
            // those rows from the options that follow.
            this.labelControl3.Margin = new Padding(0, 10, 8, 8);
            this.destinationFolderPathTextBox.Margin = new Padding(0, 0, 8, 23);
            this.includeAttachmentsCheckEdit.Margin = new Padding(0, 0, 8, 19);
            
            WizardPageLayout.AddRow(this.exportWelcomeTablePanel, this.receiverSelectionGroupBox, false);
            // With no padding and GrowAndShrink, the group takes the height of its inner table
            // instead of its designed size.
            this.receiverSelectionGroupBox.HasPadding = false;
            this.receiverSelectionGroupBox.AutoSize = true;
            this.receiverSelectionGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var optionsPanel = WizardPageLayout.CreateTable(this.receiverSelectionGroupBox, false);
            optionsPanel.Dock = DockStyle.Top;
            optionsPanel.AutoSize = true;
            WizardPageLayout.AddRow(optionsPanel, this.sendToSybeNixSupportRadioButton, false);
            WizardPageLayout.AddRow(optionsPanel, this.sendToEMailReceiverRadioButton, false);
            WizardPageLayout.AddRow(optionsPanel, this.receiverEMailTextBox, false);

            var progressPanel = WizardPageLayout.CreateTable(this.progressWizardPage, true);
            WizardPageLayout.AddRow(progressPanel, this.progressBarControl, false);
            WizardPageLayout.AddRow(progressPanel, this.progressLabel, false);

            var errorOccurredPanel = WizardPageLayout.CreateTable(this.errorOccurredWizardPage, false);
            WizardPageLayout.AddRow(errorOccurredPanel, this.errorTextMemoEdit, true);
            // The memo only displays the message that RunWorkerCompleted puts into it.
            this.errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorOccurredPanel, this.optionsButton, false);
            WizardPageLayout.ConfigureButton(this.optionsButton);
            // Both values are set again after ConfigureButton so the button ends up with no image
            // and the default drop-down arrow, whatever ConfigureButton applied.
            this.optionsButton.ImageOptions.Image = null;
            this.optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;

            WizardPageLayout.AddSuccessContent(WizardPageLayout.CreateTable(this.successWizardPage, true),
                this.pictureBox1, this.labelControl6);

            UpdateExportMinimumSize();
        }

        /// <summary>
        /// Recomputed from OriginalClient at layout time, on Load after state is restored, and
        /// after every DPI change.
        /// </summary>
        private void UpdateExportMinimumSize()
        {
            SybeNix.Main.Helper.Layout.DialogMinimum.Fit(
                this,
                typeof(ExportProjectWizardForm),
                OriginalClient,
                0,
                0);
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            this.UpdateExportMinimumSize();
        }

        protected override bool RestoreState()
        {
            bool result = base.RestoreState();

            // An unsaved folder path falls back to the user's Documents folder. The attachments
            // and address settings fall back to the current control values, so nothing changes
            // when no value has been saved.
            this.destinationFolderPathTextBox.Text = ConvertHelper.ToString(PersistanceHelper
                .RestoreValue(
                "exportProjectWizardForm.destinationFolderPathTextBox.Text",
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)));
            this.includeAttachmentsCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper
                .RestoreValue(
                "exportProjectWizardForm.includeAttachmentsCheckEdit.Checked",
                this.includeAttachmentsCheckEdit.Checked));
            this.receiverEMailTextBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue(
                "exportProjectWizardForm.receiverEMailTextBox.Text",
                this.receiverEMailTextBox.Text));

            return result;
        }

        /// <summary>
        /// Called from FormClosing on every close that is not refused. The address is saved trimmed
        /// and the folder path as typed.
        /// </summary>
        protected override void PersistState()
        {
            base.PersistState();

            PersistanceHelper.SaveValue(
                "exportProjectWizardForm.destinationFolderPathTextBox.Text",
                this.destinationFolderPathTextBox.Text);
            PersistanceHelper.SaveValue(
                "exportProjectWizardForm.includeAttachmentsCheckEdit.Checked",
                this.includeAttachmentsCheckEdit.Checked);
            PersistanceHelper.SaveValue(
                "exportProjectWizardForm.receiverEMailTextBox.Text",
                this.receiverEMailTextBox.Text.Trim());
        }

        private void SendProjectWizardForm_Load(object sender, EventArgs e)
        {
            // RestoreState is handed over as a callback so LoadWithOriginalSize controls when it
            // runs relative to sizing. The minimum size and centring are applied afterwards.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(ExportProjectWizardForm), OriginalClient, () => this.RestoreState());
            this.UpdateExportMinimumSize();
            this.CenterToParent();

            this.InitiallyFillLists();
            this.FillItemToControls();

            // Runs last so that Next reflects the restored folder path and address.
            this.UpdateUI();
        }

        private void SendProjectWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the worker is running, a close with reason UserClosing is refused outright.
            // Other close reasons fall through and stop the worker first.
            if (e.CloseReason == CloseReason.UserClosing && this.progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;

                return;
            }

            this.checkStopBackgroundWorker();

            this.PersistState();

            // The file is opened only after a successful run, and only if it still exists.
            if (this._openFolderOnClose && this._result != null && System.IO.File.Exists(this._result.DestinationFilePath))
            {
                this.ShowExportInFolder(this._result.DestinationFilePath);
            }
        }

        /// <summary>
        /// Recomputes button availability for the selected page. On the welcome page, Next needs an
        /// existing folder and, when sending is checked, either the support option or a valid
        /// address. For example, an existing folder with sending checked, the receiver option
        /// chosen and the address "abc" leaves Next disabled. Any page other than the four handled
        /// here throws.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();

            if (this.wizardControl.SelectedPage == this.welcomeWizardPage)
            {
                this.wizardControl.SelectedPage.AllowBack = false;

                this.wizardControl.SelectedPage.AllowNext =
                    ZspSafeFileOperations.SafeDirectoryExists(this.destinationFolderPathTextBox.Text.Trim())
                    &&
                    (!this.sendByEMailCheckBox.Checked
                        ||
                        this.sendToSybeNixSupportRadioButton.Checked
                        ||
                        (this.sendToEMailReceiverRadioButton.Checked && StringHelper.IsValidEMailAddress(this.receiverEMailTextBox.Text.Trim()))
                    );
                // The address box is editable only for the receiver option, and the whole receiver
                // group row is shown only while sending is checked.
                this.receiverEMailTextBox.Enabled = this.sendToEMailReceiverRadioButton.Checked;
                WizardPageLayout.SetAutoRowVisible(
                    this.receiverSelectionGroupBox, this.sendByEMailCheckBox.Checked);
            }
            else if (this.wizardControl.SelectedPage == this.progressWizardPage)
            {
                this.wizardControl.SelectedPage.AllowBack = false;
                this.wizardControl.SelectedPage.AllowNext = false;
                // Cancel on the progress page follows the latest progress report's DisableCancel.
                this.wizardControl.SelectedPage.AllowCancel = !this._disableCancel;
            }
            else if (this.wizardControl.SelectedPage == this.errorOccurredWizardPage)
            {
                this.wizardControl.SelectedPage.AllowNext = false;
            }
            else if (this.wizardControl.SelectedPage == this.successWizardPage)
            {
                this.wizardControl.SelectedPage.AllowBack = false;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Finish is hidden on every page, and the welcome page's Next reads Start. The progress
        /// page hides Next, and the success page shows Cancel relabelled Close, which CancelClick
        /// turns into an OK close. The first two branches test e.Page and the later ones test
        /// SelectedPage. The error page keeps the default buttons, so its Back goes through
        /// PrevClick.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            e.FinishButton.Visible = false;
            if (e.Page == this.welcomeWizardPage)
            {
                WizardPageLayout.ShowDisabledBack(e);
                e.NextButton.Text = SybeNix.Main.Properties.Resources.SR_Start;
            }
            else if (e.Page == this.progressWizardPage)
            {
                e.NextButton.Visible = false;
                WizardPageLayout.ShowDisabledBack(e);
            }
            else if (this.wizardControl.SelectedPage == this.errorOccurredWizardPage)
            {
            }
            else if (this.wizardControl.SelectedPage == this.successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = SybeNix.Main.Properties.Resources.SR_Close;
                WizardPageLayout.ShowDisabledBack(e);
                e.NextButton.Visible = false;
            }
            else
            {
                throw new Exception();
            }
        }

        private void wizardControl_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.DialogResult = DialogResult.OK;

            this.Close();

            this.UpdateUI();
        }

        private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            // Only Next on the welcome page acts. e.Handled stops the wizard's own navigation, and
            // the page is switched before doProcess so the UpdateUI calls inside it see the
            // progress page.
            if (e.Page == this.welcomeWizardPage)
            {
                e.Handled = true;
                this.wizardControl.SelectedPage = this.progressWizardPage;
                this.doProcess();
            }

            this.UpdateUI();
        }

        private void wizardControl_PrevClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            // Back from the error page jumps straight to the welcome page, skipping the progress
            // page that sits between them in Pages, so the user can change options and retry.
            if (e.Page == this.errorOccurredWizardPage)
            {
                this.wizardControl.SelectedPage = this.welcomeWizardPage;
                e.Handled = true;
            }

            this.UpdateUI();
        }

        private void doProcess()
        {
            // Per-run state is reset so that a retry after an error starts without the previous
            // run's result or flags.
            this._disableCancel = false;

            this._openFolderOnClose = false;
            this._result = null;

            this.progressLabel.Text = string.Empty;
            this.progressLabel.Visible = false;

            // All control values are read here on the UI thread, so the worker works only from
            // this snapshot. Note that UploadToZetaSupport is fed from the support radio button.
            ExportProjectInformation information = new ExportProjectInformation
            {
                Project = this.GetExportProject(),
                IncludeAttachments = this.includeAttachmentsCheckEdit.Checked,
                DestinationFolderPath = this.destinationFolderPathTextBox.Text.Trim(),
                AlsoUpload = this.sendByEMailCheckBox.Checked,
                UploadToZetaSupport = this.sendToSybeNixSupportRadioButton.Checked,
                DiscreteReceiverEMail = this.receiverEMailTextBox.Text.Trim()
            };

            this.UpdateUI();
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy; while
            // it runs, the progress page hides and disables Next.
            this.progressBackgroundWorker.RunWorkerAsync(information);
            this.UpdateUI();
        }

        /// <summary>
        /// Any exception from the export reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void progressBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            ExportProjectInformation information = (ExportProjectInformation)e.Argument;

            this._result = this.ExecuteProjectExport(worker, information);
        }

        /// <summary>
        /// UserState may be a plain string or an ExportProjectProgressInfo. A string sets the
        /// label, and an empty one hides it. A progress info sets the cancel flag, invokes
        /// ProxyProtect on the UI thread and sets the label. Only that second branch calls UpdateUI
        /// so that Cancel availability follows the flag.
        /// </summary>
        private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string userStateAsString = e.UserState as string;
            ExportProjectProgressInfo userStateInfo = e.UserState as ExportProjectProgressInfo;

            if (string.IsNullOrEmpty(userStateAsString))
            {
                this.progressLabel.Visible = false;
                this.progressLabel.Text = string.Empty;
            }
            else
            {
                this.progressLabel.Visible = true;
                this.progressLabel.Text = userStateAsString;
            }

            if (userStateInfo != null)
            {
                this._disableCancel = userStateInfo.DisableCancel;
                userStateInfo.ProxyProtect?.Invoke();
                this.progressLabel.Text = userStateInfo.Text;
                this.progressLabel.Visible = !string.IsNullOrWhiteSpace(userStateInfo.Text);

                this.UpdateUI();
            }
        }

        private void progressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancellation, either as a cancelled result or as an OperationCanceledException,
            // closes the form with Cancel instead of showing the error page.
            if (e.Cancelled || e.Error is System.OperationCanceledException)
            {
                this.DialogResult = DialogResult.Cancel;

                this.Close();
            }
            else if (e.Error != null)
            {
                // The error is kept for the detailed-errors view, while the memo shows the shorter
                // message.
                this._exception = e.Error;

                this.errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                this.wizardControl.SelectedPage = this.errorOccurredWizardPage;
                this.UpdateUI();
            }
            else
            {
                this.wizardControl.SelectedPage = this.successWizardPage;
                // Closing the form from the success page then makes FormClosing open Explorer at
                // the exported file.
                this._openFolderOnClose = true;
            }
        }

        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created by InitializeExportLayout as the welcome page's root table.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel exportWelcomeTablePanel;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        /// <summary>
        /// Configured to report progress and to support cancellation; its three events are wired to
        /// the DoWork, ProgressChanged and RunWorkerCompleted handlers above.
        /// </summary>
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit destinationFolderPathTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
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
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit includeAttachmentsCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit sendByEMailCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit sendToSybeNixSupportRadioButton;
        private ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl receiverSelectionGroupBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit sendToEMailReceiverRadioButton;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit receiverEMailTextBox;
    }
}
