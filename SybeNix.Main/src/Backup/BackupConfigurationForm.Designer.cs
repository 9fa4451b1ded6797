namespace SybeNix.Main.Backup
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils.Layout;
    using DevExpress.XtraEditors;
    using DevExpress.XtraTab;
    using ExtendedControlsLibrary.Skinning;
    using ExtendedControlsLibrary.Skinning.CustomButton;
    using ExtendedControlsLibrary.Skinning.CustomButtonEdit;
    using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
    using ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide;
    using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
    using ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide;
    using ExtendedControlsLibrary.Skinning.CustomTabControl;
    using ExtendedControlsLibrary.Skinning.CustomTextEdit;
    using SybeNix.Main.Helper.Layout;

    public class BackupConfigurationForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        private bool _backupUiReady;
        private bool _backupSettingsClosing;
        private string _attachmentCaption;
        private System.Threading.SynchronizationContext _backupCalculationContext;
        private bool _everRunBw;
        private Size _minimumLogical;
        private bool _inDpiChange;
        private Action _remeasureFooter;
        private Size _logicalClient = new Size(524, 387);
        protected override void OnShown(EventArgs e)
        { base.OnShown(e); _attachmentCaption = this.BackupIncludeMediaControl.Text; _backupCalculationContext = new System.Windows.Forms.WindowsFormsSynchronizationContext(); _backupUiReady = true; this.StartBackupAttachmentSizeCalculation(); }
        private void createBackupForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        { _backupSettingsClosing = true; if (this.calculateSizesBackgroundWorker.IsBusy) { this.calculateSizesBackgroundWorker.CancelAsync(); } }
        private void calculateSizesBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                e.Result = this.CalculateBackupAttachmentSize(this.calculateSizesBackgroundWorker);
                e.Cancel = this.calculateSizesBackgroundWorker.CancellationPending;
            }
            catch (System.OperationCanceledException) when (this.calculateSizesBackgroundWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        private void calculateSizesBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.NotifyBackupCalculationError(e.Error);
                _everRunBw = false;
                return;
            }
            if (_backupSettingsClosing || this.IsDisposed || this.Disposing || e.Cancelled)
            {
                return;
            }
            if (e.Result is long size && size > 0)
            {
                var mb = Math.Max(1, (long)(size / 1024.0 / 1024.0));
                this.BackupIncludeMediaControl.Text = _attachmentCaption + $" ({mb} MB)";
            }
        }
        private void tabControl_SelectedPageChanging(object sender, TabPageChangingEventArgs e)
        { this.StartBackupAttachmentSizeCalculation(); }
        private void StartBackupAttachmentSizeCalculation()
        {
            if (_backupUiReady && !_backupSettingsClosing && !_everRunBw && !this.calculateSizesBackgroundWorker.IsBusy)
            {
                _everRunBw = true;
                var previous = System.Threading.SynchronizationContext.Current;
                try
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(_backupCalculationContext);
                    this.calculateSizesBackgroundWorker.RunWorkerAsync();
                }
                finally
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
        }
        protected virtual SybeNix.Runtime.Code.BackupAndRestore.Backup.ProjectBackupSettings GetBackupSettings() { return new SybeNix.Runtime.Code.BackupAndRestore.Backup.ProjectBackupSettings(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, (SybeNix.Runtime.Code.BackupAndRestore.Backup.IBackupEnvironment)SybeNix.Main.AppHost.MainHost.Current); }
        protected virtual string GetDefaultBackupFolderPath() { return ((SybeNix.Runtime.Code.BackupAndRestore.Backup.IBackupEnvironment)SybeNix.Main.AppHost.MainHost.Current).FolderStorageManager.BackupFolder.FullName; }
        protected virtual bool IsFirstBackupConfigurationCall() { return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(SybeNix.Main.AppHost.MainHost.Current.CurrentProject.Settings.DynamicSettings["FirstCall"], true); }
        protected virtual void CompleteFirstBackupConfigurationCall() { SybeNix.Main.AppHost.MainHost.Current.CurrentProject.Settings.DynamicSettings["FirstCall"] = false; }
        protected virtual void StoreBackupProjectSettings() { SybeNix.Main.AppHost.MainHost.Current.CurrentProject.Settings.Store(); }
        protected virtual string ChooseBackupDestinationPath(string currentPath)
        { var folderSelector = new SybeNix.Main.Helper.FolderSelector(this, currentPath); return folderSelector.ShowDialog() == System.Windows.Forms.DialogResult.OK ? folderSelector.FolderPath.FullName : null; }
        protected virtual void NotifyBackupCalculationError(System.Exception exception)
        { Ralvenor.VoyagerLibrary.Core.Logging.LoggerExtensions.Error(Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current, new System.InvalidOperationException("Could not calculate the backup attachment size.", exception)); }
        protected virtual long CalculateBackupAttachmentSize(System.ComponentModel.BackgroundWorker worker)
        { SybeNix.Main.AppHost.MainHost.Current.ApplyCulture(); return SybeNix.Runtime.Code.Sys.FolderSizeCalculator.CalculateSizeOfFolder(SybeNix.Main.AppHost.MainHost.Current.CurrentProject.AttachmentsBaseFolderPath.FullName, SybeNix.Runtime.Code.ThreadPooling.CancelHelper.ToCancelable(worker)); }

        private readonly System.Collections.Generic.Dictionary<System.Windows.Forms.Control, Padding> _backupMargins = new();
        private readonly System.Collections.Generic.Dictionary<TablePanel, Padding> _backupPagePaddings = new();

        public BackupConfigurationForm() { this.InitializeComponent(); this.InitializeBackupSettingsLayout(); }
        public override void DoUpdateUI(ExtendedControlsLibrary.General.UIUpdating.UpdateUIInformation information) { if (!DesignMode && !SybeNix.Main.AppHost.MainHost.Current.IsExiting && this.UuiController.ShouldProcess(information)) { base.DoUpdateUI(information); this.ElementsToBackupGroupBox.Enabled = this.BackupDestinationGroupBox.Enabled = this.BackupScheduleGroupBox.Enabled = this.BackupWantBackupControl.Checked; this.buttonOK.Enabled = this.checkForm(); } }
        private bool checkForm() { bool error = false; if (this.BackupWantBackupControl.Checked) { if (!System.IO.Directory.Exists(this.BackupDestinationFolderPathControl.Text)) error = true; int frequency; if (!this.TryGetBackupFrequency(out frequency)) error = true; } return !error; }
        private void backupWantBackupControl_CheckedChanged(object sender, EventArgs e) { this.PerformUpdateUI(null); }
        private void backupDestinationFolderPathControl_TextChanged(object sender, EventArgs e) { this.PerformUpdateUI(null); }
        private void backupFrequencyDaysControl_TextChanged(object sender, EventArgs e) { this.PerformUpdateUI(null); }
        private void BackupIncludeMediaControl_CheckedChanged(object sender, EventArgs e) { this.PerformUpdateUI(null); }
        private void backupCurrentLayoutCheckBox_CheckedChanged(object sender, EventArgs e) { this.PerformUpdateUI(null); }
        private void BackupDestinationFolderPathControl_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) { var path = this.ChooseBackupDestinationPath(this.BackupDestinationFolderPathControl.Text); if (path != null) { this.BackupDestinationFolderPathControl.Text = path; this.PerformUpdateUI(null); } }
        protected override void Dispose(bool disposing) { if (disposing && this.components != null) { this.components.Dispose(); } base.Dispose(disposing); }
        private System.ComponentModel.IContainer components;
        private TablePanel backupSettingsTablePanel;
        private MySimpleButton buttonOK;
        private MySimpleButton buttonCancel;
        private MyTabSideListBoxControl backupConfigurationTabPageSelectorControl;
        private MyXtraTabControl tabControl;
        private MyXtraTabPage optionsTabPage;
        private MyGroupControlForArrowDialogs groupControl5;
        private MyXtraTabPage actionsTabPage;
        private MyGroupControlForArrowDialogs BackupDestinationGroupBox;
        private MyXtraTabPage loggingTabPage;
        private MyGroupControlForArrowDialogs BackupScheduleGroupBox;
        private MyXtraTabPage proxyTabPage;
        private MyGroupControlForArrowDialogs ElementsToBackupGroupBox;
        private MySimpleButton CmdDefaults;
        private MyCheckEdit BackupWantBackupControl;
        private MyButtonEdit BackupDestinationFolderPathControl;
        private MyLabelControl labelControl3;
        private MyCheckEdit BackupDeleteOldBackupsControl;
        private MyLabelControl myLabelControl1;
        private MyLabelControl label6;
        private MyTextEdit BackupFrequencyDaysControl;
        private MyCheckEdit BackupIncludeRessourcesControl;
        private MyCheckEdit BackupIncludeMediaControl;
        private MyLabelControl myLabelControl2;
        private System.Windows.Forms.PictureBox okPictureBox;
        private System.ComponentModel.BackgroundWorker calculateSizesBackgroundWorker;
        private System.Windows.Forms.Timer hideOKTimer;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupConfigurationForm));
            this.tabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.optionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.groupControl5 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            this.okPictureBox = new System.Windows.Forms.PictureBox();
            this.BackupWantBackupControl = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.CmdDefaults = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.actionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.BackupDestinationGroupBox = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            this.BackupDestinationFolderPathControl = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.loggingTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.BackupScheduleGroupBox = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            this.BackupDeleteOldBackupsControl = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.BackupFrequencyDaysControl = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.proxyTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.ElementsToBackupGroupBox = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            this.BackupIncludeRessourcesControl = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.BackupIncludeMediaControl = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.myLabelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.backupConfigurationTabPageSelectorControl = new ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide.MyTabSideListBoxControl();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.calculateSizesBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.hideOKTimer = new System.Windows.Forms.Timer(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.optionsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
            this.groupControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.okPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupWantBackupControl.Properties)).BeginInit();
            this.actionsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupDestinationGroupBox)).BeginInit();
            this.BackupDestinationGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupDestinationFolderPathControl.Properties)).BeginInit();
            this.loggingTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupScheduleGroupBox)).BeginInit();
            this.BackupScheduleGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupDeleteOldBackupsControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupFrequencyDaysControl.Properties)).BeginInit();
            this.proxyTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ElementsToBackupGroupBox)).BeginInit();
            this.ElementsToBackupGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupIncludeRessourcesControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupIncludeMediaControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backupConfigurationTabPageSelectorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // tabControl
            //
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("tabControl.AppearancePage.Header.Font")));
            this.tabControl.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("tabControl.AppearancePage.Header.FontSizeDelta")));
            this.tabControl.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("tabControl.AppearancePage.Header.FontStyleDelta")));
            this.tabControl.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("tabControl.AppearancePage.Header.GradientMode")));
            this.tabControl.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("tabControl.AppearancePage.Header.Image")));
            this.tabControl.AppearancePage.Header.Options.UseFont = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.optionsTabPage;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.optionsTabPage,
            this.actionsTabPage,
            this.loggingTabPage,
            this.proxyTabPage});
            this.tabControl.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.tabControl_SelectedPageChanging);
            //
            // optionsTabPage
            //
            resources.ApplyResources(this.optionsTabPage, "optionsTabPage");
            this.optionsTabPage.Controls.Add(this.groupControl5);
            this.optionsTabPage.Name = "optionsTabPage";
            //
            // groupControl5
            //
            resources.ApplyResources(this.groupControl5, "groupControl5");
            this.groupControl5.Controls.Add(this.okPictureBox);
            this.groupControl5.Controls.Add(this.BackupWantBackupControl);
            this.groupControl5.Controls.Add(this.CmdDefaults);
            this.groupControl5.Name = "groupControl5";
            //
            // okPictureBox
            //
            resources.ApplyResources(this.okPictureBox, "okPictureBox");
            this.okPictureBox.Name = "okPictureBox";
            this.okPictureBox.TabStop = false;
            //
            // BackupWantBackupControl
            //
            resources.ApplyResources(this.BackupWantBackupControl, "BackupWantBackupControl");
            this.BackupWantBackupControl.Name = "BackupWantBackupControl";
            this.BackupWantBackupControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupWantBackupControl.Properties.AccessibleDescription")));
            this.BackupWantBackupControl.Properties.AccessibleName = ((string)(resources.GetString("BackupWantBackupControl.Properties.AccessibleName")));
            this.BackupWantBackupControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupWantBackupControl.Properties.Appearance.Font")));
            this.BackupWantBackupControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupWantBackupControl.Properties.Appearance.FontSizeDelta")));
            this.BackupWantBackupControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupWantBackupControl.Properties.Appearance.FontStyleDelta")));
            this.BackupWantBackupControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupWantBackupControl.Properties.Appearance.GradientMode")));
            this.BackupWantBackupControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupWantBackupControl.Properties.Appearance.Image")));
            this.BackupWantBackupControl.Properties.Appearance.Options.UseFont = true;
            this.BackupWantBackupControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupWantBackupControl.Properties.AutoHeight")));
            this.BackupWantBackupControl.Properties.AutoWidth = true;
            this.BackupWantBackupControl.Properties.Caption = resources.GetString("BackupWantBackupControl.Properties.Caption");
            this.BackupWantBackupControl.Properties.DisplayValueChecked = resources.GetString("BackupWantBackupControl.Properties.DisplayValueChecked");
            this.BackupWantBackupControl.Properties.DisplayValueGrayed = resources.GetString("BackupWantBackupControl.Properties.DisplayValueGrayed");
            this.BackupWantBackupControl.Properties.DisplayValueUnchecked = resources.GetString("BackupWantBackupControl.Properties.DisplayValueUnchecked");
            this.BackupWantBackupControl.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("BackupWantBackupControl.Properties.GlyphVerticalAlignment")));
            this.BackupWantBackupControl.CheckedChanged += new System.EventHandler(this.backupWantBackupControl_CheckedChanged);
            //
            // CmdDefaults
            //
            resources.ApplyResources(this.CmdDefaults, "CmdDefaults");
            this.CmdDefaults.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CmdDefaults.Appearance.Font")));
            this.CmdDefaults.Appearance.FontSizeDelta = ((int)(resources.GetObject("CmdDefaults.Appearance.FontSizeDelta")));
            this.CmdDefaults.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("CmdDefaults.Appearance.FontStyleDelta")));
            this.CmdDefaults.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("CmdDefaults.Appearance.GradientMode")));
            this.CmdDefaults.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("CmdDefaults.Appearance.Image")));
            this.CmdDefaults.Appearance.Options.UseFont = true;
            this.CmdDefaults.ImageOptions.ImageIndex = ((int)(resources.GetObject("CmdDefaults.ImageOptions.ImageIndex")));
            this.CmdDefaults.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("CmdDefaults.ImageOptions.SvgImage")));
            this.CmdDefaults.Name = "CmdDefaults";
            this.CmdDefaults.WantDrawFocusRectangle = true;
            this.CmdDefaults.Click += new System.EventHandler(this.cmdDefaults_Click);
            //
            // actionsTabPage
            //
            resources.ApplyResources(this.actionsTabPage, "actionsTabPage");
            this.actionsTabPage.Controls.Add(this.BackupDestinationGroupBox);
            this.actionsTabPage.Name = "actionsTabPage";
            //
            // BackupDestinationGroupBox
            //
            resources.ApplyResources(this.BackupDestinationGroupBox, "BackupDestinationGroupBox");
            this.BackupDestinationGroupBox.Controls.Add(this.BackupDestinationFolderPathControl);
            this.BackupDestinationGroupBox.Controls.Add(this.labelControl3);
            this.BackupDestinationGroupBox.Name = "BackupDestinationGroupBox";
            //
            // BackupDestinationFolderPathControl
            //
            resources.ApplyResources(this.BackupDestinationFolderPathControl, "BackupDestinationFolderPathControl");
            this.BackupDestinationFolderPathControl.Bold = false;
            this.BackupDestinationFolderPathControl.Name = "BackupDestinationFolderPathControl";
            this.BackupDestinationFolderPathControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupDestinationFolderPathControl.Properties.AccessibleDescription")));
            this.BackupDestinationFolderPathControl.Properties.AccessibleName = ((string)(resources.GetString("BackupDestinationFolderPathControl.Properties.AccessibleName")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Appearance.Font")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Appearance.FontSizeDelta")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Appearance.FontStyleDelta")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Appearance.GradientMode")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Appearance.Image")));
            this.BackupDestinationFolderPathControl.Properties.Appearance.Options.UseFont = true;
            this.BackupDestinationFolderPathControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.AutoHeight")));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            resources.ApplyResources(editorButtonImageOptions1, "editorButtonImageOptions1");
            resources.ApplyResources(serializableAppearanceObject1, "serializableAppearanceObject1");
            resources.ApplyResources(serializableAppearanceObject2, "serializableAppearanceObject2");
            resources.ApplyResources(serializableAppearanceObject3, "serializableAppearanceObject3");
            resources.ApplyResources(serializableAppearanceObject4, "serializableAppearanceObject4");
            this.BackupDestinationFolderPathControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons"))), resources.GetString("BackupDestinationFolderPathControl.Properties.Buttons1"), ((int)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons2"))), ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons3"))), ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons4"))), ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("BackupDestinationFolderPathControl.Properties.Buttons6"), resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Buttons9"))))});
            this.BackupDestinationFolderPathControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.AutoComplete")));
            this.BackupDestinationFolderPathControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.BeepOnError")));
            this.BackupDestinationFolderPathControl.Properties.Mask.EditMask = resources.GetString("BackupDestinationFolderPathControl.Properties.Mask.EditMask");
            this.BackupDestinationFolderPathControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.IgnoreMaskBlank")));
            this.BackupDestinationFolderPathControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.MaskType")));
            this.BackupDestinationFolderPathControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.PlaceHolder")));
            this.BackupDestinationFolderPathControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.SaveLiteral")));
            this.BackupDestinationFolderPathControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.ShowPlaceHolders")));
            this.BackupDestinationFolderPathControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.BackupDestinationFolderPathControl.Properties.NullValuePrompt = resources.GetString("BackupDestinationFolderPathControl.Properties.NullValuePrompt");
            this.BackupDestinationFolderPathControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("BackupDestinationFolderPathControl.Properties.NullValuePromptShowForEmptyValue")));
            this.BackupDestinationFolderPathControl.Properties.ReadOnly = true;
            this.BackupDestinationFolderPathControl.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.BackupDestinationFolderPathControl_ButtonClick);
            this.BackupDestinationFolderPathControl.TextChanged += new System.EventHandler(this.backupDestinationFolderPathControl_TextChanged);
            //
            // labelControl3
            //
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            this.labelControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl3.Appearance.FontSizeDelta")));
            this.labelControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl3.Appearance.FontStyleDelta")));
            this.labelControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl3.Appearance.GradientMode")));
            this.labelControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl3.Appearance.Image")));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Name = "labelControl3";
            //
            // loggingTabPage
            //
            resources.ApplyResources(this.loggingTabPage, "loggingTabPage");
            this.loggingTabPage.Controls.Add(this.BackupScheduleGroupBox);
            this.loggingTabPage.Name = "loggingTabPage";
            //
            // BackupScheduleGroupBox
            //
            resources.ApplyResources(this.BackupScheduleGroupBox, "BackupScheduleGroupBox");
            this.BackupScheduleGroupBox.Controls.Add(this.BackupDeleteOldBackupsControl);
            this.BackupScheduleGroupBox.Controls.Add(this.myLabelControl1);
            this.BackupScheduleGroupBox.Controls.Add(this.label6);
            this.BackupScheduleGroupBox.Controls.Add(this.BackupFrequencyDaysControl);
            this.BackupScheduleGroupBox.Name = "BackupScheduleGroupBox";
            //
            // BackupDeleteOldBackupsControl
            //
            resources.ApplyResources(this.BackupDeleteOldBackupsControl, "BackupDeleteOldBackupsControl");
            this.BackupDeleteOldBackupsControl.Name = "BackupDeleteOldBackupsControl";
            this.BackupDeleteOldBackupsControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupDeleteOldBackupsControl.Properties.AccessibleDescription")));
            this.BackupDeleteOldBackupsControl.Properties.AccessibleName = ((string)(resources.GetString("BackupDeleteOldBackupsControl.Properties.AccessibleName")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.Appearance.Font")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.Appearance.FontSizeDelta")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.Appearance.FontStyleDelta")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.Appearance.GradientMode")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.Appearance.Image")));
            this.BackupDeleteOldBackupsControl.Properties.Appearance.Options.UseFont = true;
            this.BackupDeleteOldBackupsControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.AutoHeight")));
            this.BackupDeleteOldBackupsControl.Properties.AutoWidth = true;
            this.BackupDeleteOldBackupsControl.Properties.Caption = resources.GetString("BackupDeleteOldBackupsControl.Properties.Caption");
            this.BackupDeleteOldBackupsControl.Properties.DisplayValueChecked = resources.GetString("BackupDeleteOldBackupsControl.Properties.DisplayValueChecked");
            this.BackupDeleteOldBackupsControl.Properties.DisplayValueGrayed = resources.GetString("BackupDeleteOldBackupsControl.Properties.DisplayValueGrayed");
            this.BackupDeleteOldBackupsControl.Properties.DisplayValueUnchecked = resources.GetString("BackupDeleteOldBackupsControl.Properties.DisplayValueUnchecked");
            this.BackupDeleteOldBackupsControl.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("BackupDeleteOldBackupsControl.Properties.GlyphVerticalAlignment")));
            //
            // myLabelControl1
            //
            resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
            this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            this.myLabelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl1.Appearance.FontSizeDelta")));
            this.myLabelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl1.Appearance.FontStyleDelta")));
            this.myLabelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl1.Appearance.GradientMode")));
            this.myLabelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl1.Appearance.Image")));
            this.myLabelControl1.Appearance.Options.UseFont = true;
            this.myLabelControl1.Name = "myLabelControl1";
            //
            // label6
            //
            resources.ApplyResources(this.label6, "label6");
            this.label6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label6.Appearance.Font")));
            this.label6.Appearance.FontSizeDelta = ((int)(resources.GetObject("label6.Appearance.FontSizeDelta")));
            this.label6.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label6.Appearance.FontStyleDelta")));
            this.label6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label6.Appearance.GradientMode")));
            this.label6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label6.Appearance.Image")));
            this.label6.Appearance.Options.UseFont = true;
            this.label6.Name = "label6";
            //
            // BackupFrequencyDaysControl
            //
            resources.ApplyResources(this.BackupFrequencyDaysControl, "BackupFrequencyDaysControl");
            this.BackupFrequencyDaysControl.Bold = false;
            this.BackupFrequencyDaysControl.Name = "BackupFrequencyDaysControl";
            this.BackupFrequencyDaysControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupFrequencyDaysControl.Properties.AccessibleDescription")));
            this.BackupFrequencyDaysControl.Properties.AccessibleName = ((string)(resources.GetString("BackupFrequencyDaysControl.Properties.AccessibleName")));
            this.BackupFrequencyDaysControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupFrequencyDaysControl.Properties.Appearance.Font")));
            this.BackupFrequencyDaysControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupFrequencyDaysControl.Properties.Appearance.FontSizeDelta")));
            this.BackupFrequencyDaysControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupFrequencyDaysControl.Properties.Appearance.FontStyleDelta")));
            this.BackupFrequencyDaysControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupFrequencyDaysControl.Properties.Appearance.GradientMode")));
            this.BackupFrequencyDaysControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupFrequencyDaysControl.Properties.Appearance.Image")));
            this.BackupFrequencyDaysControl.Properties.Appearance.Options.UseFont = true;
            this.BackupFrequencyDaysControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.AutoHeight")));
            this.BackupFrequencyDaysControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.AutoComplete")));
            this.BackupFrequencyDaysControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.BeepOnError")));
            this.BackupFrequencyDaysControl.Properties.Mask.EditMask = resources.GetString("BackupFrequencyDaysControl.Properties.Mask.EditMask");
            this.BackupFrequencyDaysControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.IgnoreMaskBlank")));
            this.BackupFrequencyDaysControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.MaskType")));
            this.BackupFrequencyDaysControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.PlaceHolder")));
            this.BackupFrequencyDaysControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.SaveLiteral")));
            this.BackupFrequencyDaysControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.ShowPlaceHolders")));
            this.BackupFrequencyDaysControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.BackupFrequencyDaysControl.Properties.NullValuePrompt = resources.GetString("BackupFrequencyDaysControl.Properties.NullValuePrompt");
            this.BackupFrequencyDaysControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("BackupFrequencyDaysControl.Properties.NullValuePromptShowForEmptyValue")));
            this.BackupFrequencyDaysControl.TextChanged += new System.EventHandler(this.backupFrequencyDaysControl_TextChanged);
            //
            // proxyTabPage
            //
            resources.ApplyResources(this.proxyTabPage, "proxyTabPage");
            this.proxyTabPage.Controls.Add(this.ElementsToBackupGroupBox);
            this.proxyTabPage.Name = "proxyTabPage";
            //
            // ElementsToBackupGroupBox
            //
            resources.ApplyResources(this.ElementsToBackupGroupBox, "ElementsToBackupGroupBox");
            this.ElementsToBackupGroupBox.Controls.Add(this.BackupIncludeRessourcesControl);
            this.ElementsToBackupGroupBox.Controls.Add(this.BackupIncludeMediaControl);
            this.ElementsToBackupGroupBox.Controls.Add(this.myLabelControl2);
            this.ElementsToBackupGroupBox.Name = "ElementsToBackupGroupBox";
            //
            // BackupIncludeRessourcesControl
            //
            resources.ApplyResources(this.BackupIncludeRessourcesControl, "BackupIncludeRessourcesControl");
            this.BackupIncludeRessourcesControl.Name = "BackupIncludeRessourcesControl";
            this.BackupIncludeRessourcesControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupIncludeRessourcesControl.Properties.AccessibleDescription")));
            this.BackupIncludeRessourcesControl.Properties.AccessibleName = ((string)(resources.GetString("BackupIncludeRessourcesControl.Properties.AccessibleName")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupIncludeRessourcesControl.Properties.Appearance.Font")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupIncludeRessourcesControl.Properties.Appearance.FontSizeDelta")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupIncludeRessourcesControl.Properties.Appearance.FontStyleDelta")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupIncludeRessourcesControl.Properties.Appearance.GradientMode")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupIncludeRessourcesControl.Properties.Appearance.Image")));
            this.BackupIncludeRessourcesControl.Properties.Appearance.Options.UseFont = true;
            this.BackupIncludeRessourcesControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupIncludeRessourcesControl.Properties.AutoHeight")));
            this.BackupIncludeRessourcesControl.Properties.AutoWidth = true;
            this.BackupIncludeRessourcesControl.Properties.Caption = resources.GetString("BackupIncludeRessourcesControl.Properties.Caption");
            this.BackupIncludeRessourcesControl.Properties.DisplayValueChecked = resources.GetString("BackupIncludeRessourcesControl.Properties.DisplayValueChecked");
            this.BackupIncludeRessourcesControl.Properties.DisplayValueGrayed = resources.GetString("BackupIncludeRessourcesControl.Properties.DisplayValueGrayed");
            this.BackupIncludeRessourcesControl.Properties.DisplayValueUnchecked = resources.GetString("BackupIncludeRessourcesControl.Properties.DisplayValueUnchecked");
            this.BackupIncludeRessourcesControl.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("BackupIncludeRessourcesControl.Properties.GlyphVerticalAlignment")));
            this.BackupIncludeRessourcesControl.CheckedChanged += new System.EventHandler(this.backupCurrentLayoutCheckBox_CheckedChanged);
            //
            // BackupIncludeMediaControl
            //
            resources.ApplyResources(this.BackupIncludeMediaControl, "BackupIncludeMediaControl");
            this.BackupIncludeMediaControl.Name = "BackupIncludeMediaControl";
            this.BackupIncludeMediaControl.Properties.AccessibleDescription = ((string)(resources.GetString("BackupIncludeMediaControl.Properties.AccessibleDescription")));
            this.BackupIncludeMediaControl.Properties.AccessibleName = ((string)(resources.GetString("BackupIncludeMediaControl.Properties.AccessibleName")));
            this.BackupIncludeMediaControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("BackupIncludeMediaControl.Properties.Appearance.Font")));
            this.BackupIncludeMediaControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupIncludeMediaControl.Properties.Appearance.FontSizeDelta")));
            this.BackupIncludeMediaControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupIncludeMediaControl.Properties.Appearance.FontStyleDelta")));
            this.BackupIncludeMediaControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupIncludeMediaControl.Properties.Appearance.GradientMode")));
            this.BackupIncludeMediaControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupIncludeMediaControl.Properties.Appearance.Image")));
            this.BackupIncludeMediaControl.Properties.Appearance.Options.UseFont = true;
            this.BackupIncludeMediaControl.Properties.AutoHeight = ((bool)(resources.GetObject("BackupIncludeMediaControl.Properties.AutoHeight")));
            this.BackupIncludeMediaControl.Properties.AutoWidth = true;
            this.BackupIncludeMediaControl.Properties.Caption = resources.GetString("BackupIncludeMediaControl.Properties.Caption");
            this.BackupIncludeMediaControl.Properties.DisplayValueChecked = resources.GetString("BackupIncludeMediaControl.Properties.DisplayValueChecked");
            this.BackupIncludeMediaControl.Properties.DisplayValueGrayed = resources.GetString("BackupIncludeMediaControl.Properties.DisplayValueGrayed");
            this.BackupIncludeMediaControl.Properties.DisplayValueUnchecked = resources.GetString("BackupIncludeMediaControl.Properties.DisplayValueUnchecked");
            this.BackupIncludeMediaControl.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("BackupIncludeMediaControl.Properties.GlyphVerticalAlignment")));
            this.BackupIncludeMediaControl.CheckedChanged += new System.EventHandler(this.BackupIncludeMediaControl_CheckedChanged);
            //
            // myLabelControl2
            //
            resources.ApplyResources(this.myLabelControl2, "myLabelControl2");
            this.myLabelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl2.Appearance.Font")));
            this.myLabelControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl2.Appearance.FontSizeDelta")));
            this.myLabelControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl2.Appearance.FontStyleDelta")));
            this.myLabelControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl2.Appearance.GradientMode")));
            this.myLabelControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl2.Appearance.Image")));
            this.myLabelControl2.Appearance.Options.UseFont = true;
            this.myLabelControl2.Name = "myLabelControl2";
            //
            // backupConfigurationTabPageSelectorControl
            //
            resources.ApplyResources(this.backupConfigurationTabPageSelectorControl, "backupConfigurationTabPageSelectorControl");
            this.backupConfigurationTabPageSelectorControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("backupConfigurationTabPageSelectorControl.Appearance.Font")));
            this.backupConfigurationTabPageSelectorControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("backupConfigurationTabPageSelectorControl.Appearance.FontSizeDelta")));
            this.backupConfigurationTabPageSelectorControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("backupConfigurationTabPageSelectorControl.Appearance.FontStyleDelta")));
            this.backupConfigurationTabPageSelectorControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("backupConfigurationTabPageSelectorControl.Appearance.GradientMode")));
            this.backupConfigurationTabPageSelectorControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("backupConfigurationTabPageSelectorControl.Appearance.Image")));
            this.backupConfigurationTabPageSelectorControl.Appearance.Options.UseFont = true;
            this.backupConfigurationTabPageSelectorControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.backupConfigurationTabPageSelectorControl.Name = "backupConfigurationTabPageSelectorControl";
            //
            // buttonOK
            //
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.cmdOK_Click);
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            //
            // calculateSizesBackgroundWorker
            //
            this.calculateSizesBackgroundWorker.WorkerSupportsCancellation = true;
            this.calculateSizesBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.calculateSizesBackgroundWorker_DoWork);
            this.calculateSizesBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.calculateSizesBackgroundWorker_RunWorkerCompleted);
            //
            // hideOKTimer
            //
            this.hideOKTimer.Interval = 3000;
            this.hideOKTimer.Tick += new System.EventHandler(this.hideOKTimer_Tick);
            //
            // barManager
            //
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            //
            // barDockControlTop
            //
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            //
            // barDockControlBottom
            //
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            //
            // barDockControlLeft
            //
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            //
            // barDockControlRight
            //
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            //
            // buttonMenuImport
            //
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            //
            // buttonMenuLink
            //
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            //
            // formBottomPanel1
            //
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            //
            // BackupConfigurationForm
            //
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackupConfigurationForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackupConfigurationForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackupConfigurationForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackupConfigurationForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.backupConfigurationTabPageSelectorControl);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupConfigurationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.createBackupForm_FormClosing);
            this.Load += new System.EventHandler(this.createBackupForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.optionsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
            this.groupControl5.ResumeLayout(false);
            this.groupControl5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.okPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupWantBackupControl.Properties)).EndInit();
            this.actionsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BackupDestinationGroupBox)).EndInit();
            this.BackupDestinationGroupBox.ResumeLayout(false);
            this.BackupDestinationGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupDestinationFolderPathControl.Properties)).EndInit();
            this.loggingTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BackupScheduleGroupBox)).EndInit();
            this.BackupScheduleGroupBox.ResumeLayout(false);
            this.BackupScheduleGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupDeleteOldBackupsControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupFrequencyDaysControl.Properties)).EndInit();
            this.proxyTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ElementsToBackupGroupBox)).EndInit();
            this.ElementsToBackupGroupBox.ResumeLayout(false);
            this.ElementsToBackupGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackupIncludeRessourcesControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BackupIncludeMediaControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backupConfigurationTabPageSelectorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitializeBackupSettingsLayout()
        {
            this.backupSettingsTablePanel = new TablePanel();
            this.backupSettingsTablePanel.Name = "backupSettingsTablePanel";
            this.backupSettingsTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.backupSettingsTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.backupSettingsTablePanel.Margin = System.Windows.Forms.Padding.Empty;
            this.backupSettingsTablePanel.TabIndex = 0;
            this.backupSettingsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            this.backupSettingsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            this.backupSettingsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
            this.Controls.Add(this.backupSettingsTablePanel);
            DialogTableLayout.AddCell(this.backupSettingsTablePanel, this.backupConfigurationTabPageSelectorControl, 0, 0, Padding.Empty);
            DialogTableLayout.AddCell(this.backupSettingsTablePanel, this.tabControl, 0, 1, Padding.Empty);
            this.backupSettingsTablePanel.BringToFront();
            DialogTableLayout.AddFooter(this, this.formBottomPanel1, this.buttonOK, this.buttonCancel, true, typeof(BackupConfigurationForm));

            var generalPage = CreateBackupPageLayout(this.optionsTabPage, this.groupControl5, "backupGeneralTablePanel");
            AddBackupRow(generalPage, this.BackupWantBackupControl, 12);
            var defaultsRow = new TablePanel();
            defaultsRow.Name = "backupDefaultsTablePanel";
            defaultsRow.Dock = System.Windows.Forms.DockStyle.Top;
            defaultsRow.AutoSize = true;
            defaultsRow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            defaultsRow.Padding = Padding.Empty;
            defaultsRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            defaultsRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            defaultsRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            defaultsRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(defaultsRow, this.CmdDefaults, 0, 0, new Padding(0, 0, 8, 0));
            this.CmdDefaults.AutoSize = true;
            this.CmdDefaults.MinimumSize = new System.Drawing.Size(75, 28);
            DialogTableLayout.AddCell(defaultsRow, this.okPictureBox, 0, 1, Padding.Empty);
            this.okPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.okPictureBox.MinimumSize = this.okPictureBox.MaximumSize = new System.Drawing.Size(24, 24);
            FillBackupPage(generalPage, defaultsRow);
            this._backupMargins[defaultsRow] = defaultsRow.Margin;

            var actionsLayout = CreateBackupPageLayout(this.actionsTabPage, this.BackupDestinationGroupBox, "backupDestinationTablePanel");
            AddBackupRow(actionsLayout, this.labelControl3, 2);
            AddBackupRow(actionsLayout, this.BackupDestinationFolderPathControl, 12);

            var scheduleLayout = CreateBackupPageLayout(this.loggingTabPage, this.BackupScheduleGroupBox, "backupScheduleTablePanel");
            var intervalRow = new TablePanel();
            intervalRow.Name = "backupIntervalTablePanel";
            intervalRow.Dock = System.Windows.Forms.DockStyle.Top;
            intervalRow.AutoSize = true;
            intervalRow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            intervalRow.Padding = Padding.Empty;
            intervalRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            intervalRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            intervalRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            intervalRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(intervalRow, this.label6, 0, 0, new Padding(0, 4, 6, 0));
            DialogTableLayout.AddCell(intervalRow, this.BackupFrequencyDaysControl, 0, 1, new Padding(0, 0, 6, 0));
            DialogTableLayout.AddCell(intervalRow, this.myLabelControl1, 0, 2, new Padding(0, 4, 0, 0));
            AddBackupRow(scheduleLayout, intervalRow, 19);
            this._backupMargins[intervalRow] = intervalRow.Margin;
            AddBackupRow(scheduleLayout, this.BackupDeleteOldBackupsControl, 12);

            var elementsLayout = CreateBackupPageLayout(this.proxyTabPage, this.ElementsToBackupGroupBox, "backupElementsTablePanel");
            AddBackupRow(elementsLayout, this.myLabelControl2, 16);
            AddBackupRow(elementsLayout, this.BackupIncludeMediaControl, 3);
            AddBackupRow(elementsLayout, this.BackupIncludeRessourcesControl, 12);

            this._remeasureFooter = ResourceButtonSizes.Bind(typeof(BackupConfigurationForm), new DevExpress.XtraEditors.SimpleButton[] { this.buttonOK, this.buttonCancel }, true, false);
            this.label6.TextChanged += (_, _) => this.UpdateBackupSettingsMinimumSize();
            this.label6.FontChanged += (_, _) => this.UpdateBackupSettingsMinimumSize();
            this.CmdDefaults.FontChanged += (_, _) => { this.UpdateBackupDefaultsHeight(); this.UpdateBackupSettingsMinimumSize(); };
            this.CmdDefaults.TextChanged += (_, _) => { this.UpdateBackupDefaultsHeight(); this.UpdateBackupSettingsMinimumSize(); };

            this.CaptureBackupMetrics(this.backupSettingsTablePanel);
            this.UpdateBackupSettingsMinimumSize();
        }

        private static TablePanel CreateBackupPageLayout(DevExpress.XtraTab.XtraTabPage page, DevExpress.XtraEditors.GroupControl group, string name)
        {
            group.Dock = System.Windows.Forms.DockStyle.Fill;
            group.Padding = Padding.Empty;
            var scroll = new DevExpress.XtraEditors.XtraScrollableControl();
            scroll.Name = name + "Scroll";
            scroll.Dock = System.Windows.Forms.DockStyle.Fill;
            scroll.AutoScroll = true;
            scroll.Padding = Padding.Empty;
            group.Controls.Add(scroll);
            scroll.BringToFront();
            var table = new TablePanel();
            table.Name = name;
            table.Dock = System.Windows.Forms.DockStyle.Top;
            table.AutoSize = true;
            table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            table.Padding = new Padding(14, 20, 16, 14);
            table.Margin = Padding.Empty;
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            scroll.Controls.Add(table);
            page.Padding = Padding.Empty;
            return table;
        }

        private static void AddBackupRow(TablePanel table, System.Windows.Forms.Control control, int gap = 12)
        {
            var row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, gap));
        }

        private static void FillBackupPage(TablePanel table, System.Windows.Forms.Control last)
        {
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
            AddBackupRow(table, last, 0);

            var scroll = (DevExpress.XtraEditors.XtraScrollableControl)table.Parent;

            void fill()
            {
                table.MinimumSize = new System.Drawing.Size(0, Math.Max(0, scroll.ClientSize.Height));
            }

            scroll.ClientSizeChanged += (_, _) => fill();
            table.ParentChanged += (_, _) => fill();
        }

        private void ApplyBackupStartSize()
        {
            var chrome = this.Size - this.ClientSize;
            this._minimumLogical = new Size(
                524 + (int)Math.Round(chrome.Width * 96.0 / this.DeviceDpi),
                387 + (int)Math.Round(chrome.Height * 96.0 / this.DeviceDpi));
            ResourceFormSize.ApplyStartAndMinimum(this, typeof(BackupConfigurationForm), new Size(524, 387), this._minimumLogical, () => { });
            this._logicalClient = new Size(
                (int)Math.Round(this.ClientSize.Width * 96.0 / this.DeviceDpi),
                (int)Math.Round(this.ClientSize.Height * 96.0 / this.DeviceDpi));
            this.ResizeEnd += (_, _) =>
            {
                if (!this._inDpiChange && this.DeviceDpi > 0)
                    this._logicalClient = new Size(
                        (int)Math.Round(this.ClientSize.Width * 96.0 / this.DeviceDpi),
                        (int)Math.Round(this.ClientSize.Height * 96.0 / this.DeviceDpi));
            };
        }

        private void CaptureBackupMetrics(System.Windows.Forms.Control root)
        {
            foreach (System.Windows.Forms.Control child in root.Controls)
            {
                if (child is TablePanel page && child.Name is "backupGeneralTablePanel" or "backupDestinationTablePanel" or "backupScheduleTablePanel" or "backupElementsTablePanel")
                    this._backupPagePaddings[page] = page.Padding;
                else if (child.Parent is TablePanel && child.Parent.Name != "backupSettingsTablePanel" && child is not DevExpress.XtraEditors.XtraScrollableControl)
                    this._backupMargins[child] = child.Margin;
                this.CaptureBackupMetrics(child);
            }
        }

        private Padding ScaleBackupPadding(Padding p)
        {
            return new Padding(this.LogicalToDeviceUnits(p.Left), this.LogicalToDeviceUnits(p.Top), this.LogicalToDeviceUnits(p.Right), this.LogicalToDeviceUnits(p.Bottom));
        }

        private void ApplyBackupMetrics()
        {
            foreach (var item in this._backupPagePaddings)
                item.Key.Padding = this.ScaleBackupPadding(item.Value);
            foreach (var item in this._backupMargins)
                item.Key.Margin = this.ScaleBackupPadding(item.Value);
        }

        private void UpdateBackupSettingsMinimumSize()
        {
            this.ApplyBackupMetrics();
            this.formBottomPanel1.Padding = new Padding(this.LogicalToDeviceUnits(15));
            this.buttonOK.Margin = new Padding(this.LogicalToDeviceUnits(6), 0, 0, 0);
            this.buttonCancel.Margin = new Padding(this.LogicalToDeviceUnits(6), 0, 0, 0);
            this._remeasureFooter?.Invoke();

            if (this._minimumLogical != Size.Empty)
                this.MinimumSize = ResourceFormSize.Minimum(this, typeof(BackupConfigurationForm), this._minimumLogical);

            var tabLabelWidth = this.tabControl.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().Select(page => System.Windows.Forms.TextRenderer.MeasureText(page.Text, GarravioSkinHelper.ArrowImageListBoxFont).Width).DefaultIfEmpty().Max();
            var selectorWidth = Math.Max(this.LogicalToDeviceUnits(112), tabLabelWidth + this.LogicalToDeviceUnits(24));
            this.backupConfigurationTabPageSelectorControl.MinimumSize = this.backupConfigurationTabPageSelectorControl.MaximumSize = new Size(selectorWidth, 0);
            this.BackupFrequencyDaysControl.MinimumSize = new Size(this.LogicalToDeviceUnits(48), this.LogicalToDeviceUnits(24));
            var labelText = System.Windows.Forms.TextRenderer.MeasureText(this.label6.Text, this.label6.Appearance.GetFont(), Size.Empty, System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.SingleLine);
            this.label6.MinimumSize = new Size(Math.Min(labelText.Width + this.LogicalToDeviceUnits(4), this.LogicalToDeviceUnits(150)), 0);
            this.okPictureBox.MinimumSize = this.okPictureBox.MaximumSize = this.LogicalToDeviceUnits(new Size(24, 24));
            this.CmdDefaults.MinimumSize = this.LogicalToDeviceUnits(new Size(75, 28));
            this.UpdateBackupDefaultsHeight();
            var buttonWidth = Math.Max(this.CmdDefaults.Width, this.CmdDefaults.GetPreferredSize(Size.Empty).Width) + this.LogicalToDeviceUnits(8);
            var checkWidth = buttonWidth + this.okPictureBox.MaximumSize.Width;
            var pages = this.ScaleBackupPadding(new Padding(14, 0, 16, 0));
            var content = pages.Horizontal + this.LogicalToDeviceUnits(4) + System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            var clientWidth = this.backupConfigurationTabPageSelectorControl.MinimumSize.Width + checkWidth + content;
            var totalWidth = clientWidth + (this.Width - this.ClientSize.Width);
            if (totalWidth > this.MinimumSize.Width)
                this.MinimumSize = new Size(Math.Min(totalWidth, Screen.FromControl(this).WorkingArea.Width), this.MinimumSize.Height);
        }

        private void UpdateBackupDefaultsHeight()
        {
            var row = (TablePanel)this.CmdDefaults.Parent;
            var height = Math.Max(this.CmdDefaults.MinimumSize.Height, this.CmdDefaults.GetPreferredSize(Size.Empty).Height);
            height = Math.Max(height, this.okPictureBox.MaximumSize.Height);
            row.MinimumSize = new Size(0, height);
            row.MaximumSize = new Size(int.MaxValue, height);
            row.Height = height;
        }

        protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
        {
            this._inDpiChange = true;
            this.MinimumSize = Size.Empty;
            base.OnDpiChanged(e);
            this.UpdateBackupSettingsMinimumSize();
            if (this._logicalClient != Size.Empty)
                this.ClientSize = this.LogicalToDeviceUnits(this._logicalClient);
            if (this.IsHandleCreated)
                this.BeginInvoke(new Action(() =>
                {
                    if (this.IsDisposed || this.Disposing)
                        return;
                    this.UpdateBackupSettingsMinimumSize();
                    if (this._logicalClient != Size.Empty)
                        this.ClientSize = this.LogicalToDeviceUnits(this._logicalClient);
                    this._inDpiChange = false;
                }));
            else
                this._inDpiChange = false;
        }

        private void storeFormValues()
        { var projectBackupSettings = this.GetBackupSettings();
            projectBackupSettings.WantScheduledBackup = this.BackupWantBackupControl.Checked; projectBackupSettings.ScheduledBackupIncludeAttachments = this.BackupIncludeMediaControl.Checked; projectBackupSettings.ScheduledBackupIncludeProjectResources = this.BackupIncludeRessourcesControl.Checked;
            if (System.IO.Directory.Exists(this.BackupDestinationFolderPathControl.Text)) { projectBackupSettings.SetDestinationFolderPath(new System.IO.DirectoryInfo(this.BackupDestinationFolderPathControl.Text)); }
            if (this.TryGetBackupFrequency(out var frequency)) { projectBackupSettings.ScheduledBackupFrequencyDays = frequency; }
            projectBackupSettings.ScheduledBackupDeleteOldBackups = this.BackupDeleteOldBackupsControl.Checked;
            this.StoreBackupProjectSettings(); }

        private bool TryGetBackupFrequency(out int frequency)
        { if (int.TryParse(this.BackupFrequencyDaysControl.Text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out frequency)) { return frequency >= 1 && frequency <= 50; } return false; }

        private void createBackupForm_Load(object sender, EventArgs e) { if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode) { this.ApplyBackupStartSize(); this.CenterToParent(); this.PutTabNavigationToListView(this.tabControl, this.backupConfigurationTabPageSelectorControl); this.RestoreTabPageSelector(); this.RefreshTabNavigationFromSelection(this.tabControl, this.backupConfigurationTabPageSelectorControl); this.UpdateBackupSettingsMinimumSize();
            var settings = this.GetBackupSettings();
            this.BackupWantBackupControl.Checked = settings.WantScheduledBackup; this.BackupIncludeMediaControl.Checked = settings.ScheduledBackupIncludeAttachments; this.BackupIncludeRessourcesControl.Checked = settings.ScheduledBackupIncludeProjectResources; this.BackupDestinationFolderPathControl.Text = settings.GetDestinationFolderPath(false) == null ? this.GetDefaultBackupFolderPath() : settings.GetDestinationFolderPath(false).FullName; this.BackupFrequencyDaysControl.Text = settings.ScheduledBackupFrequencyDays.ToString(System.Globalization.CultureInfo.InvariantCulture); this.BackupDeleteOldBackupsControl.Checked = settings.ScheduledBackupDeleteOldBackups;
            if (this.IsFirstBackupConfigurationCall()) { CmdDefaults.PerformClick(); this.CompleteFirstBackupConfigurationCall(); }
            this.PerformUpdateUI(null); } }


        private void cmdDefaults_Click(object sender, EventArgs e)
        {
            BackupWantBackupControl.Checked = true;
            BackupIncludeMediaControl.Checked = true;
            BackupIncludeRessourcesControl.Checked = false;
            BackupDestinationFolderPathControl.Text = this.GetDefaultBackupFolderPath();
            BackupFrequencyDaysControl.Text = 7.ToString(System.Globalization.CultureInfo.InvariantCulture);
            BackupDeleteOldBackupsControl.Checked = true;
            this.PerformUpdateUI(null);

            // Start the timer to hide the OK image after 3 seconds
            this.hideOKTimer.Start();
            this.CmdDefaults.Enabled = false;
            this.okPictureBox.Visible = true;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (this.checkForm())
            {
                // store form values
                this.storeFormValues();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.None;
            }
        }

        private void hideOKTimer_Tick(object sender, EventArgs e)
        {
            // Hide the OK image after 3 seconds
            this.hideOKTimer.Stop();
            this.CmdDefaults.Enabled = true;
            this.okPictureBox.Visible = false;
            this.PerformUpdateUI(null);
        }
    }
}
