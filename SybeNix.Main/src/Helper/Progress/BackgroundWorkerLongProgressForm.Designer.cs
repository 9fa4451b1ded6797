using DevExpress.Utils.Layout;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using System.Windows.Forms;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Helper.Progress;

public partial class BackgroundWorkerLongProgressForm : ExtendedFormBase
{
    private bool _cancelPossible;

    // Set to 1 once a cancellation has been requested.
    private int _cancelRequested;

    private readonly BackgroundWorkerLongProgressGuiParameters _information;

    private BackgroundWorkerLongProgress? _backgroundWorker;

    private System.ComponentModel.IContainer components;

    // Handle returned by the consumer's cancel callback.
    internal System.Threading.ManualResetEvent? ConsumerCancelHandle { get; private set; }

    // UI thread only. Returns false when another cancellation has already been handled.
    internal bool RequestCancellation()
    {
        if (Interlocked.Exchange(ref _cancelRequested, 1) != 0)
            return false;

        CmdCancel.Enabled = false;

        if (BackgroundWorker.WorkerSupportsCancellation)
            BackgroundWorker.CancelAsync();

        try
        {
            ConsumerCancelHandle = CancelButtonClicked?.Invoke();
        }
        catch (Exception ex)
        {
            LogCentral.Current.Warn(ex, "[BackgroundWorkerLongProgress] The cancel callback of the caller failed.");
        }

        if (cancelGuardTimer?.Enabled == false)
            cancelGuardTimer.Start();

        return true;
    }

    // Cancellation is only possible when the backgroundworker supports cancelation
    public bool IsCancelable
        {
            private get { return BackgroundWorker.WorkerSupportsCancellation; }
            set
            {
            if (BackgroundWorker.WorkerSupportsCancellation != value)
                {
                    BackgroundWorker.WorkerSupportsCancellation = value;
                    PerformUpdateUI();
                }
            }
        }

    internal CancelButtonClickedHandler? CancelButtonClicked { private get; set; }

    public void DisableCancelButton()
    {
        if (InvokeRequired)
        {
            Invoke(coreDisableCancelButton);
            return;
        }

        coreDisableCancelButton();
    }

    public void EnableCancelButton()
    {
        if (InvokeRequired)
        {
            Invoke(coreEnableCancelButton);
            return;
        }

        coreEnableCancelButton();
    }

    private void coreDisableCancelButton()
    {
        CmdCancel.Enabled = false;

        // Transition from cancelable to non-cancelable: reset DialogResult
        ControlBox = false;
        setCancelButtonVisible(false);
        CmdCancel.DialogResult = DialogResult.None;
        _cancelPossible = false;
            
        // We have to set this last because it overwrites private changes made in this function
        this.IsCancelable = false;
    }

    private void coreEnableCancelButton()
    {
        CmdCancel.Enabled = true;

        // Transition from non-cancelable to cancelable: reset DialogResult
        ControlBox = true;
        setCancelButtonVisible(true);
        CmdCancel.DialogResult = DialogResult.None;
        _cancelPossible = true;

        // We have to set this last because it overwrites private changes made in this function
        this.IsCancelable = true;

        this.PerformUpdateUI();
    }

    private void setCancelButtonVisible(bool visible)
    {
        CmdCancel.Visible = visible;
        footerTablePanel.SetColumnSpan(ProgressBarControl, visible ? 1 : 2);
        if (IsHandleCreated)
            adjustSize();
    }

    private void CmdCancel_Click(object sender, EventArgs e)
    {
        RequestCancellation();
    }

    private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (!BackgroundWorker.IsBusy)
        {
            e.Cancel = false;
            DialogResult = DialogResult.Cancel;
            return;
        }

        if (!IsCancelable || !_cancelPossible)
        {
            e.Cancel = true;
            DialogResult = DialogResult.None;
            return;
        }

        bool extraordinaryCloseEvent = e.CloseReason is
            CloseReason.WindowsShutDown or
            CloseReason.TaskManagerClosing or
            CloseReason.ApplicationExitCall;

        if (extraordinaryCloseEvent)
        {
            stopProgressBarAnimation();
            BackgroundWorker.CancelAsync();
            e.Cancel = false;
            DialogResult = DialogResult.Cancel;
            return;
        }

        RequestCancellation();
        e.Cancel = true;
        DialogResult = DialogResult.None;
    }

    private void cancelGuardTimer_Tick(object sender, EventArgs e)
    {
        cancelGuardTimer?.Stop();

        // The form stays open until the worker has actually ended.
        LogCentral.Current.Warn("[BackgroundWorkerLongProgress] The background worker did not finish within the guard time after " +
            "the cancellation request; the dialog stays open until the worker has actually ended.");
    }

    // Has be called by the attached backgroundWorker if the callback function for completition has been notified
    public void NotifyWorkerCompleted()
    {
        cancelGuardTimer?.Stop();
    }

    #region Update UI Function
    public override void UpdateUI()
    {
        base.UpdateUI();
        coreDoUpdateUI();
    }

    public override void DoUpdateUI(ExtendedControlsLibrary.General.UIUpdating.UpdateUIInformation information)
    {
        base.DoUpdateUI(information);
        coreDoUpdateUI();
    }
    #endregion UpdateUI

    #region c'tor
    public BackgroundWorkerLongProgressForm(BackgroundWorkerLongProgress bw, BackgroundWorkerLongProgressGuiParameters information)
    {
        _cancelPossible = true;
        _information = information;

        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started c'tor BackgroundWorkerLongProgressForm.");

        try
        {
            InitializeComponent();

            if (!DesignModeHelper.IsDesignMode)
            {
                _backgroundWorker = bw;
                _backgroundWorker.OwningForm = this;
                Text = Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
            }
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished c'tor BackgroundWorkerLongProgressForm.");
        }
    }
    #endregion c'tor

    // Trace-Ausgaben für nicht nachvollziehbare Prozesstermine
    #region Logged versions of ShowDialog and Close
    public new void ShowDialog()
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::ShowDialog().");
        try
        {
            base.ShowDialog();
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::ShowDialog().");
        }
    }

    public new void ShowDialog(IWin32Window owner)
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::ShowDialog(owner).");
        try
        {
            base.ShowDialog(owner);
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::ShowDialog(owner).");
        }
    }

    public new void Close()
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::Close().");
        try
        {
            base.Close();
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::Close().");
        }
    }
    #endregion Logged versions of ShowDialog and Close

    #region Properties
    internal BackgroundWorkerLongProgress BackgroundWorker
    {
        get => _backgroundWorker!;
        set
        {
            _backgroundWorker = value;
            _backgroundWorker.OwningForm = this;
        }
    }

    public object? AsyncArgument { get; set; }

    internal NeedCenterWindowDelegate? NeedCenterWindow { private get; set; }

    internal CenterMode CenterMode { private get; set; }

    internal TopMode TopMode { private get; set; }
    #endregion Properties

    #region Wndproc
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.contentScrollPanel = new System.Windows.Forms.Panel();
        this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
        this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackgroundWorkerLongProgressForm));
        this.ProgressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
        this.textControl = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.CmdCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.cancelGuardTimer = new System.Windows.Forms.Timer(this.components);
        this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)(this.ProgressBarControl.Properties)).BeginInit();
        this.formBottomPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // ProgressBarControl
        // 
        resources.ApplyResources(this.ProgressBarControl, "ProgressBarControl");
        this.ProgressBarControl.Name = "ProgressBarControl";
        this.ProgressBarControl.Properties.AccessibleDescription = resources.GetString("ProgressBarControl.Properties.AccessibleDescription");
        this.ProgressBarControl.Properties.AccessibleName = resources.GetString("ProgressBarControl.Properties.AccessibleName");
        this.ProgressBarControl.Properties.AutoHeight = ((bool)(resources.GetObject("ProgressBarControl.Properties.AutoHeight")));
        // 
        // textControl
        // 
        resources.ApplyResources(this.textControl, "textControl");
        this.textControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("textControl.Appearance.Font")));
        this.textControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("textControl.Appearance.FontSizeDelta")));
        this.textControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("textControl.Appearance.FontStyleDelta")));
        this.textControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("textControl.Appearance.GradientMode")));
        this.textControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("textControl.Appearance.Image")));
        this.textControl.Appearance.Options.UseFont = true;
        this.textControl.Appearance.Options.UseTextOptions = true;
        this.textControl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.textControl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.textControl.Name = "textControl";
        // 
        // CmdCancel
        // 
        resources.ApplyResources(this.CmdCancel, "CmdCancel");
        this.CmdCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CmdCancel.Appearance.Font")));
        this.CmdCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("CmdCancel.Appearance.FontSizeDelta")));
        this.CmdCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("CmdCancel.Appearance.FontStyleDelta")));
        this.CmdCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("CmdCancel.Appearance.GradientMode")));
        this.CmdCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("CmdCancel.Appearance.Image")));
        this.CmdCancel.Appearance.Options.UseFont = true;
        this.CmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
        this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CmdCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("CmdCancel.ImageOptions.ImageIndex")));
        this.CmdCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("CmdCancel.ImageOptions.SvgImage")));
        this.CmdCancel.Name = "CmdCancel";
        this.CmdCancel.WantDrawFocusRectangle = true;
        this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
        // 
        // cancelGuardTimer
        // 
        this.cancelGuardTimer.Interval = 5000;
        this.cancelGuardTimer.Tick += new System.EventHandler(this.cancelGuardTimer_Tick);
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
        this.formBottomPanel1.Controls.Add(this.ProgressBarControl);
        this.formBottomPanel1.Controls.Add(this.CmdCancel);
        // 
        // formBottomPanel1
        // 
        this.formBottomPanel1.Name = "formBottomPanel1";
        // 
        // BackgroundWorkerProgressForm
        // 
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("BackgroundWorkerLongProgressForm.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BackgroundWorkerLongProgressForm.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BackgroundWorkerLongProgressForm.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BackgroundWorkerLongProgressForm.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.ControlBox = false;
        this.Controls.Add(this.contentScrollPanel);
        this.Controls.Add(this.formBottomPanel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "BackgroundWorkerLongProgressForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
        this.Load += new System.EventHandler(this.ProgressForm_Load);
        this.Shown += new System.EventHandler(this.BackgroundWorkerProgressForm_Shown);
        ((System.ComponentModel.ISupportInitialize)(this.ProgressBarControl.Properties)).EndInit();
        this.formBottomPanel1.ResumeLayout(false);
        //
        // contentScrollPanel
        //
        this.contentScrollPanel.Name = "contentScrollPanel";
        this.contentScrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.contentScrollPanel.Controls.Add(this.contentTablePanel);
        //
        // contentTablePanel
        //
        this.contentTablePanel.Name = "contentTablePanel";
        this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.contentTablePanel.Controls.Add(this.textControl);
        this.contentTablePanel.SetColumn(this.textControl, 0);
        this.contentTablePanel.SetRow(this.textControl, 0);
        this.contentTablePanel.AutoSize = true;
        this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
        this.textControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
        this.textControl.Dock = System.Windows.Forms.DockStyle.Top;
        this.textControl.Margin = new System.Windows.Forms.Padding(0);
        this.textControl.Padding = new System.Windows.Forms.Padding(0);
        //
        // footerTablePanel
        //
        this.footerTablePanel.Name = "footerTablePanel";
        this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.footerTablePanel.Controls.Add(this.ProgressBarControl);
        this.footerTablePanel.Controls.Add(this.CmdCancel);
        this.footerTablePanel.SetColumn(this.ProgressBarControl, 0);
        this.footerTablePanel.SetRow(this.ProgressBarControl, 0);
        this.footerTablePanel.SetColumn(this.CmdCancel, 1);
        this.footerTablePanel.SetRow(this.CmdCancel, 0);
        this.ProgressBarControl.Properties.AutoHeight = true;
        this.ProgressBarControl.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.ProgressBarControl.Margin = new System.Windows.Forms.Padding(3);
        this.CmdCancel.AutoSize = true;
        this.CmdCancel.MinimumSize = new System.Drawing.Size(75, 28);
        this.CmdCancel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.CmdCancel.Margin = new System.Windows.Forms.Padding(3);
        this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.footerTablePanel.Appearance.Options.UseBackColor = true;
        this.footerTablePanel.AutoSize = true;
        this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.formBottomPanel1.Controls.Add(this.footerTablePanel);
        this.formBottomPanel1.AutoSize = true;
        this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
        this.MinimumSize = new System.Drawing.Size(420, 0);
        ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        resources.ApplyResources(this, "$this");
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private DevExpress.XtraEditors.MarqueeProgressBarControl ProgressBarControl;
    private MyLabelControl textControl;
    private MySimpleButton CmdCancel;
    private System.Windows.Forms.Timer cancelGuardTimer;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private System.Windows.Forms.Panel contentScrollPanel;
    private TablePanel contentTablePanel;
    private TablePanel footerTablePanel;

    private void coreDoUpdateUI()
    {
        bool backgroundWorkerSupportsCancellation = BackgroundWorker.WorkerSupportsCancellation;

        ControlBox = backgroundWorkerSupportsCancellation && _information.WindowHasCloseButton;
        CmdCancel.DialogResult = DialogResult.None;
        setCancelButtonVisible(backgroundWorkerSupportsCancellation);
    }

    #region SetProgressText
    public void SetProgressText(string value)
    {
        if (IsHandleCreated && InvokeRequired)
        {
            Invoke(() => SetProgressText(value));
            return;
        }

        textControl.Text = value;
        if (IsHandleCreated)
            adjustSize();
    }
    #endregion SetProgressText

    #region HideText
    public void HideText()
    {
        _wasHidden = true;
        contentScrollPanel.Visible = false;
        if (IsHandleCreated)
            adjustSize();
    }
    #endregion HideText

    #region Private helper
    private bool _wasHidden;
    private bool _adjustingLayout;
    private bool _shownOnce;
    private bool _closeRequested;

    private void adjustSize()
    {
        if (_adjustingLayout || IsDisposed) return;
        _adjustingLayout = true;
        try
        {
            var workingArea = Screen.FromControl(Owner ?? this).WorkingArea;
            float dpiScale = ExtendedControlsLibrary.General.HighDpiHelper.GarravioHighDpiBootstrap.IsEnabled
                ? DeviceDpi / 96f
                : 1f;
            float textScale = Math.Max(1f, Font.SizeInPoints / 10f);
            var maximumSize = new System.Drawing.Size(
                (int)(workingArea.Width * 0.9),
                (int)(workingArea.Height * 0.85));
            var chromeSize = Size - ClientSize;
            textControl.Font = textControl.Appearance.Font = Font;
            textControl.Appearance.Options.UseFont = true;
            CmdCancel.MinimumSize = Size.Empty;
            CmdCancel.Font = CmdCancel.Appearance.Font = Font;
            CmdCancel.Appearance.Options.UseFont = true;
            CmdCancel.Padding = new Padding(
                LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4),
                LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4));
            int resourceDesignMinimumWidth = LogicalToDeviceUnits(SybeNix.Main.Helper.Layout.DialogTableLayout
                .ResourceButtonSize(typeof(BackgroundWorkerLongProgressForm), CmdCancel).Width);
            var preferredCancelSize = CmdCancel.GetPreferredSize(Size.Empty);
            CmdCancel.MinimumSize = new System.Drawing.Size(
                Math.Max(resourceDesignMinimumWidth, preferredCancelSize.Width),
                Math.Max(LogicalToDeviceUnits(28), preferredCancelSize.Height));
            int preferredWidth = Math.Min(maximumSize.Width,
                (int)Math.Ceiling(420f * dpiScale * textScale));
            MinimumSize = new System.Drawing.Size(preferredWidth, 0);
            Width = Math.Min(maximumSize.Width, Math.Max(Width, preferredWidth));
            footerTablePanel.PerformLayout();
            formBottomPanel1.PerformLayout();
            if (_wasHidden)
            {
                ClientSize = new System.Drawing.Size(ClientSize.Width, formBottomPanel1.Height);
                return;
            }
            else
            {
                ExtendedControlsLibrary.Specialized.DialogTextOverflow.SetOverflow(contentTablePanel, textControl, false);
                PerformLayout();
                contentTablePanel.PerformLayout();
                int requiredTextHeight = contentTablePanel.Height;
                Height = Math.Min(maximumSize.Height, requiredTextHeight + formBottomPanel1.Height + chromeSize.Height);
                PerformLayout();
                ExtendedControlsLibrary.Specialized.DialogTextOverflow.SetOverflow(
                    contentTablePanel,
                    textControl,
                    requiredTextHeight > contentScrollPanel.ClientSize.Height ||
                        textControl.Text.Length > 4096);
            }
            Location = new System.Drawing.Point(
                Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
                Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
        }
        finally
        {
            _adjustingLayout = false;
        }
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        if (IsHandleCreated) adjustSize();
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        if (IsHandleCreated) BeginInvoke(new Action(adjustSize));
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::OnHandleCreated(e).");
        try
        {
            base.OnHandleCreated(e);
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::OnHandleCreated(e).");
        }
    }

    protected override void WndProc(ref Message message)
    {
        const int WM_SYSCOMMAND = 0x0112;

        // WParam: Contains the type of system command requested.

        if (!_information.WindowIsMovable)
        {
            if (message.Msg == WM_SYSCOMMAND)
            {
                // SC_MOVE = 0xF010, SC_MASK = 0xFFF0
                if ((message.WParam.ToInt32() & 0xFFF0) == 0xF010)
                {
                    return;
                }
            }
        }

        base.WndProc(ref message);
    }
    #endregion Wndproc

    #region Progress Animation
    private void startProgressBarAnimation()
    {
        ProgressBarControl.Enabled = true;
        ProgressBarControl.Refresh();
    }

    private void stopProgressBarAnimation()
    {
        ProgressBarControl.Enabled = false;
        ProgressBarControl.Refresh();
    }
    #endregion Progress Animation

    #region Events
    private void ProgressForm_Load(object sender, EventArgs e)
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::_Load().");
        try
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                if (!_information.WindowHasCloseButton)
                {
                    ControlBox = false;
                }

                PerformUpdateUI();
                adjustSize();

                switch (CenterMode)
                {
                    case CenterMode.Auto:
                        if (NeedCenterWindow is not null)
                            NeedCenterWindow(this);
                        else if (Owner is null)
                            CenterToScreen();
                        else
                            CenterToParent();
                        break;
                    case CenterMode.Parent:
                        CenterToParent();
                        break;
                    case CenterMode.Screen:
                        CenterToScreen();
                        break;
                    case CenterMode.Delegate:
                        NeedCenterWindow?.Invoke(this);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                PerformUpdateUI();

                TopMost = TopMode switch
                {
                    TopMode.Auto => Owner is null,
                    TopMode.TopMost => true,
                    TopMode.Normal => false,
                    _ => throw new ArgumentOutOfRangeException()
                };

                startProgressBarAnimation();
            }
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::_Load().");
        }
    }

    private void BackgroundWorkerProgressForm_Shown(object sender, EventArgs e)
    {
        LogCentral.Current.Info("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::_Shown().");
        try
        {
            _shownOnce = true;
            if (!_backgroundWorker!.IsBusy || _closeRequested)
            {
                Close();
                DialogResult = DialogResult.Cancel;
            }
        }
        finally
        {
            LogCentral.Current.Info("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::_Shown().");
        }
    }

    internal void CloseWhenPossible()
    {
        if (IsDisposed) return;
        if (!_shownOnce)
        {
            _closeRequested = true;
            return;
        }

        DialogResult = DialogResult.Cancel;
        Close();
    }

    #endregion Events

    #region Force show and hide
    /// <summary>
    /// Marks the window as visible. This can be used for background work without an immediately visible progress indicator.
    /// </summary>
    public void ForceShow()
    {
        Activate();
        Visible = true;
        Opacity = 1;
    }

    /// <summary>
    /// Hides the window.
    /// </summary>
    public void ForceHide()
    {
        if (!IsDisposed)
        {
            Opacity = 0;
            Visible = false;
        }
    }
    #endregion Force show and hide
}
