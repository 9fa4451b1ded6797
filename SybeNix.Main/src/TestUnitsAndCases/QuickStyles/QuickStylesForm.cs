/*
 * A dialog with two tabs: one edits quick styles, the other picks the style that new test cases
 * start with. Load restores the saved window state and then runs LoadQuickManagement, which fills
 * the lists and puts the project's current default into the selector. After each add, edit or
 * delete in the editor, and on each close, refillDropDowns refills the selector, writes its
 * selection into the project settings and stores them. Three flags, _loadingManagement,
 * _savingManagement and _managementReady, decide whether OK, the tabs, closing and F9 are allowed.
 * Font, DPI, text and size changes queue one layout pass, which sets the window's minimum size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Main.App;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.TestUnitsAndCases.QuickStyles;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class QuickStylesForm : ExtendedFormBase
{
    /// <summary>
    /// _loadingManagement is set only inside LoadQuickManagement and _savingManagement only inside
    /// refillDropDowns. Both are cleared in finally blocks. _managementReady turns true only after
    /// a fill finishes without throwing.
    /// </summary>
    bool _loadingManagement, _savingManagement, _managementReady;
    /// <summary>
    /// True while this form loads or saves, or while either child control reports work in progress.
    /// </summary>
    bool ManagementBusy { get { return _loadingManagement || _savingManagement || quickStylesControl1.IsBusy || defaultQuickStyleTestCaseControl.IsBusy; } }
    /// <summary>
    /// InitializeComponent must run first, because the layout code and the BusyChanged subscription
    /// use the controls it creates. Only the editor's BusyChanged triggers a refresh here. The
    /// selector's busy state is read whenever UpdateUI runs.
    /// </summary>
    public QuickStylesForm()
    {
        InitializeComponent();
        InitializeQuickManagementLayout();
        quickStylesControl1.BusyChanged += (_, _) => UpdateUI();
        UpdateUI();
    }
    /// <summary>
    /// Reentrancy guard for UpdateUI, which is public and can be reached again through
    /// base.UpdateUI.
    /// </summary>
    bool _updatingManagement;
    public override void UpdateUI()
    {
        // The null check covers calls made before InitializeComponent has created the button. The
        // flag stops base.UpdateUI from recursing back into this method.
        if (buttonOK == null || IsDisposed || Disposing || _updatingManagement)
            return;
        _updatingManagement = true;
        try
        {
            base.UpdateUI();
            // OK needs a completed fill and no busy work anywhere. The tabs are disabled only by
            // this form's own load or save, not by a busy child control.
            buttonOK.Enabled = _managementReady && !ManagementBusy;
            xtraTabControl1.Enabled = !_loadingManagement && !_savingManagement;
        }
        finally
        {
            _updatingManagement = false;
        }
    }
    /// <summary>
    /// The selector is refilled after the base lists, so a style that was just added or deleted
    /// shows up in its list.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        defaultQuickStyleTestCaseControl.Refill();
    }
    protected override void FillItemToControls()
    {
        base.FillItemToControls();

        // Takes a fresh project and default from the overridable readers on every fill, so a
        // reload picks up settings changed elsewhere.
        defaultQuickStyleTestCaseControl.Initialize(ReadManagedQuickStylesProject(), ReadManagedDefaultStyle(), withOrWithoutNoQuickStyle: false);
    }
    protected override void FillControlsToItem()
    {
        // The base runs first so its own values are written before the default style is set and
        // the settings are stored.
        base.FillControlsToItem();
        // The selection is written into the settings before Store, so the stored file holds the
        // new default.
        WriteManagedDefaultStyle(defaultQuickStyleTestCaseControl.SelectedStyle);
        StoreManagedDefaults();
    }

    /// <summary>
    /// Writes the chosen default back to the project settings and stores them after each add, edit
    /// or delete of a style. Reentry throws rather than nesting a second save.
    /// </summary>
    private void refillDropDowns()
    {
        // The busy check comes before the readiness check, so reentry throws even when the form is
        // not ready. When not ready, for example after a failed load, editor changes return
        // silently and nothing is stored.
        if (_loadingManagement || _savingManagement || defaultQuickStyleTestCaseControl.IsBusy)
            throw new InvalidOperationException("Cannot reenter quick style default binding or persistence.");
        if (!_managementReady)
            return;
        // Setting this before UpdateUI disables OK and the tabs for the whole save.
        _savingManagement = true;
        try
        {
            UpdateUI();
            InitiallyFillLists();
            FillControlsToItem();
            _managementReady = true;
        }
        finally
        {
            // The flag is cleared even when filling or storing throws, so OK and the tabs come
            // back. The exception still reaches the caller: the editor event or the FormClosing
            // handler.
            _savingManagement = false;
            UpdateUI();
            UpdateQuickManagementMetrics();
        }
    }

    /// <summary>
    /// A new selection can change the selector's busy state, so the OK state is worked out again.
    /// </summary>
    private void quickStyleSelectControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// New, edit and delete all lead to the same refill and store, so every editor change is saved
    /// to the project at once.
    /// </summary>
    private void quickStylesControl1_AfterNew(object sender, EventArgs e)
    {
        refillDropDowns();
    }

    private void quickStylesControl1_AfterEdit(object sender, EventArgs e)
    {
        refillDropDowns();
    }

    private void quickStylesControl1_AfterDelete(object sender, EventArgs e)
    {
        refillDropDowns();
    }

    
    #region private void InitializeComponent()
    /// <summary>
    /// Disposes the designer's component container, which owns barManager, before the base form
    /// releases the rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The buttonOK is both AcceptButton and CancelButton, and its DialogResult is OK, so Escape
    /// also ends the dialog with OK and goes through the same save on close. The controls'
    /// positions from resources are later replaced by the table layouts built in
    /// InitializeQuickManagementLayout.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStylesForm));
        buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        quickStylesControl1 = new QuickStylesControl();
        defaultQuickStyleTestCaseControl = new QuickStyleSelectControl();
        label5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
        xtraTabControl1.SuspendLayout();
        xtraTabPage1.SuspendLayout();
        xtraTabPage2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
        buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
        buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
        buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
        buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
        buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        // 
        // quickStylesControl1
        // 
        resources.ApplyResources(quickStylesControl1, "quickStylesControl1");
        quickStylesControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("quickStylesControl1.Appearance.Font")));
        quickStylesControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("quickStylesControl1.Appearance.FontSizeDelta")));
        quickStylesControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickStylesControl1.Appearance.FontStyleDelta")));
        quickStylesControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickStylesControl1.Appearance.GradientMode")));
        quickStylesControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("quickStylesControl1.Appearance.Image")));
        quickStylesControl1.Appearance.Options.UseFont = true;
        quickStylesControl1.Name = "quickStylesControl1";
        quickStylesControl1.AfterNew += quickStylesControl1_AfterNew;
        quickStylesControl1.AfterDelete += quickStylesControl1_AfterDelete;
        quickStylesControl1.AfterEdit += quickStylesControl1_AfterEdit;
        // 
        // defaultQuickStyleTestCaseControl
        // 
        resources.ApplyResources(defaultQuickStyleTestCaseControl, "defaultQuickStyleTestCaseControl");
        defaultQuickStyleTestCaseControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.Font")));
        defaultQuickStyleTestCaseControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.FontSizeDelta")));
        defaultQuickStyleTestCaseControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.FontStyleDelta")));
        defaultQuickStyleTestCaseControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.GradientMode")));
        defaultQuickStyleTestCaseControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.Image")));
        defaultQuickStyleTestCaseControl.Appearance.Options.UseFont = true;
        defaultQuickStyleTestCaseControl.Name = "defaultQuickStyleTestCaseControl";
        defaultQuickStyleTestCaseControl.SelectedIndexChanged += quickStyleSelectControl_SelectedIndexChanged;
        // 
        // label5
        // 
        resources.ApplyResources(label5, "label5");
        label5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label5.Appearance.Font")));
        label5.Appearance.FontSizeDelta = ((int)(resources.GetObject("label5.Appearance.FontSizeDelta")));
        label5.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label5.Appearance.FontStyleDelta")));
        label5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label5.Appearance.GradientMode")));
        label5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label5.Appearance.Image")));
        label5.Appearance.Options.UseFont = true;
        label5.Name = "label5";
        // 
        // xtraTabControl1
        // 
        resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
        xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
        xtraTabControl1.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta")));
        xtraTabControl1.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta")));
        xtraTabControl1.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode")));
        xtraTabControl1.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Image")));
        xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
        xtraTabControl1.Name = "xtraTabControl1";
        xtraTabControl1.SelectedTabPage = xtraTabPage1;
        xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { xtraTabPage1, xtraTabPage2 });
        // 
        // xtraTabPage1
        // 
        resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
        xtraTabPage1.Controls.Add(quickStylesControl1);
        xtraTabPage1.Name = "xtraTabPage1";
        // 
        // xtraTabPage2
        // 
        resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
        xtraTabPage2.Controls.Add(label5);
        xtraTabPage2.Controls.Add(defaultQuickStyleTestCaseControl);
        xtraTabPage2.Name = "xtraTabPage2";
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
        barManager.MaxItemId = 2;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
        barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
        barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
        barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Manager = barManager;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
        barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
        barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
        barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Manager = barManager;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
        barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
        barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
        barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Manager = barManager;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
        barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
        barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
        barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Manager = barManager;
        // 
        // buttonMenuImport
        // 
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
        buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
        buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
        buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
        buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Controls.Add(buttonOK);
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // QuickStylesForm
        // 
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("QuickStylesForm.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("QuickStylesForm.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("QuickStylesForm.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("QuickStylesForm.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = buttonOK;
        Controls.Add(xtraTabControl1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "QuickStylesForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += quickStylesForm_FormClosing;
        Load += quickStylesForm_Load;
        Shown += QuickStylesForm_Shown;
        ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
        xtraTabControl1.ResumeLayout(false);
        xtraTabPage1.ResumeLayout(false);
        xtraTabPage2.ResumeLayout(false);
        xtraTabPage2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Created in InitializeQuickManagementLayout, not in InitializeComponent. Until then it is
    /// null, and the metrics and queue methods use that null to skip work.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel managementTablePanel;
    private DevExpress.Utils.Layout.TablePanel _managementDefaults;
    private QuickStyleSelectControl defaultQuickStyleTestCaseControl;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label5;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private QuickStylesControl quickStylesControl1;
    #endregion

    #region Designer-related
    private void quickStylesForm_Load(object sender, EventArgs e)
    {
        // Skipped in the designer, so the designer never restores state or reads the host project.
        if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            return;

        // Cleared so RestoreState can apply a saved size below the designer minimum. A restore is
        // detected only by a changed ClientSize, so a saved size equal to the default is treated
        // as not restored and the dialog is centered.
        MinimumSize = Size.Empty;
        var beforeState = ClientSize;
        WinFormsPersistanceHelper.RestoreState(this);
        var restored = ClientSize != beforeState;
        // The form's design client size, 528 x 462, is passed along with whether a restore
        // happened and the resulting client size.
        DialogTableLayout.ApplyOriginalClient(this, typeof(QuickStylesForm), new Size(528, 462), restored, ClientSize);
        if (!restored)
            CenterToParent();

        // Runs after sizing, so the controls are filled at their final size.
        LoadQuickManagement();
    }

    /// <summary>
    /// _managementReady only becomes true when filling succeeds. After a failed fill, OK stays
    /// disabled and closing skips the save.
    /// </summary>
    void LoadQuickManagement()
    {
        // Readiness is cleared first, so a retry through F9 after an earlier failure leaves OK
        // disabled unless this fill succeeds. A thrown exception leaves Load after the finally
        // block has reset the busy flag.
        _loadingManagement = true;
        _managementReady = false;
        try
        {
            UpdateUI();
            InitiallyFillLists();
            FillItemToControls();
            _managementReady = true;
        }
        finally
        {
            _loadingManagement = false;
            UpdateUI();
            // Filling may change fonts and content, so metrics and the minimum size are worked out
            // again.
            UpdateQuickManagementMetrics();
        }
    }
    private void quickStylesForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // While a load or save is running, the close is refused and DialogResult is cleared so the
        // modal loop keeps the dialog open.
        if (ManagementBusy)
        {
            e.Cancel = true;
            DialogResult = DialogResult.None;
            return;
        }

        // Saves the default style on every close. Cancel stays true and DialogResult stays None
        // until refillDropDowns returns, so a throwing save leaves the dialog open instead of
        // closing with a result.
        if (_managementReady)
        {
            e.Cancel = true;
            var keepResult = DialogResult;
            DialogResult = DialogResult.None;
            refillDropDowns();
            e.Cancel = false;
            DialogResult = keepResult;
        }
        // Reached only when neither branch above cancels or throws. When the form was never ready,
        // the close still saves window state but does not touch the default style.
        WinFormsPersistanceHelper.SaveState(this);
    }

    /// <summary>
    /// The queued layout pass needs a created handle and a visible form, so metrics are recomputed
    /// once both hold.
    /// </summary>
    private void QuickStylesForm_Shown(object sender, EventArgs e)
    {
        UpdateQuickManagementMetrics();
        ShowManagedQuickStylesInformation();
    }

    /// <summary>
    /// Only F9 is handled here. Every other key goes through the base handling unchanged.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (keyData != Keys.F9)
            return base.ProcessCmdKey(ref msg, keyData);
        // F9 is swallowed while busy so it cannot start a nested load or save.
        if (ManagementBusy)
            return true;
        if (!_managementReady)
        {
            // After a failed or missing fill, F9 retries the load and then reloads the editor.
            LoadQuickManagement();
            quickStylesControl1.FillItemToControls();
            return true;
        }
        // Read before FillItemToControls, which may clear it. When edits were pending, F9 only
        // reloads and does not store the defaults.
        var before = quickStylesControl1.HasPendingChanges;
        quickStylesControl1.FillItemToControls();
        if (before)
            return true;
        refillDropDowns();
        return true;
    }

    /// <summary>
    /// Replaces the designer positions with table panels: one row holding the editor on the first
    /// tab, and a label above the selector on the second. Before the handle exists,
    /// QueueQuickManagementLayout returns early, so the metrics call at the end only sets fonts and
    /// paddings. The real minimum size is first computed after Shown.
    /// </summary>
    void InitializeQuickManagementLayout()
    {
        Padding = Padding.Empty;
        xtraTabControl1.Dock = DockStyle.Fill;
        xtraTabControl1.TabIndex = 0;
        xtraTabPage1.Padding = xtraTabPage2.Padding = Padding.Empty;

        managementTablePanel = WizardPageLayout.CreateTable(xtraTabPage1, roundCorners: false);
        WizardPageLayout.AddRow(managementTablePanel, quickStylesControl1, true);

        _managementDefaults = WizardPageLayout.CreateTable(xtraTabPage2, roundCorners: false);
        WizardPageLayout.AddRow(_managementDefaults, label5);
        WizardPageLayout.AddRow(_managementDefaults, defaultQuickStyleTestCaseControl);
        // The trailing relative row absorbs extra height and keeps the label and selector at the
        // top.
        _managementDefaults.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));

        InitializeQuickManagementFooter();
        FormBorderStyle = FormBorderStyle.Sizable;
        // Text or size changes in these four controls, or in the form itself, queue a relayout, so
        // the minimum size follows changes in content.
        foreach (Control child in new Control[] { buttonOK, label5, quickStylesControl1, defaultQuickStyleTestCaseControl })
        {
            child.TextChanged += (_, _) => QueueQuickManagementLayout();
            child.SizeChanged += (_, _) => QueueQuickManagementLayout();
        }
        SizeChanged += (_, _) => QueueQuickManagementLayout();
        UpdateQuickManagementMetrics();
    }
    void InitializeQuickManagementFooter()
    {
        formBottomPanel1.Dock = DockStyle.Bottom;
        // Replaced by the DPI-scaled 12 logical px from UpdateQuickManagementMetrics.
        formBottomPanel1.Padding = new Padding(15);
        formBottomPanel1.CausesValidation = false;
        formBottomPanel1.TabIndex = 1;
        var footer = new DevExpress.Utils.Layout.TablePanel
        {
            Name = "managementFooterTablePanel",
            Dock = DockStyle.Top,
            AutoSize = true,
            BackColor = Color.Transparent,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
            CausesValidation = false
        };
        // The relative first column takes the spare width, so the autosized button in column 1
        // sits at the right edge.
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
        footer.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
        formBottomPanel1.Controls.Add(footer);
        DialogTableLayout.AddCell(footer, buttonOK, 0, 1, Padding.Empty);
        buttonOK.AutoSize = true;
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        AcceptButton = buttonOK;
    }

    /// <summary>
    /// Paddings are given in logical units and converted per DPI, e.g. 16 becomes 24 px at 150 %.
    /// Fonts are pushed into the DevExpress appearances with UseFont so they follow the form font.
    /// </summary>
    void UpdateQuickManagementMetrics()
    {
        // Can be reached before the layout exists, for example when applying resources changes the
        // font during InitializeComponent. The null check covers that case.
        if (managementTablePanel == null || IsDisposed || Disposing)
            return;
        quickStylesControl1.Font = defaultQuickStyleTestCaseControl.Font = Font;
        label5.Font = Font;
        label5.Appearance.Font = Font;
        label5.Appearance.Options.UseFont = true;
        buttonOK.Font = Font;
        buttonOK.Appearance.Font = Font;
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0);
        managementTablePanel.Padding = new Padding(LogicalToDeviceUnits(16));
        if (_managementDefaults != null)
            _managementDefaults.Padding = new Padding(LogicalToDeviceUnits(16));
        formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
        buttonOK.Margin = Padding.Empty;
        // The resource button size is scaled to the current DPI. The queued pass can only enlarge
        // it.
        buttonOK.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(QuickStylesForm), buttonOK));
        // Cleared so the queued pass can size the button from its preferred size before capping
        // its height.
        buttonOK.MaximumSize = System.Drawing.Size.Empty;
        xtraTabControl1.AppearancePage.Header.Font = Font;
        xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
        formBottomPanel1.NormalizeFooterLayout();
        QueueQuickManagementLayout();
    }

    bool _managementLayoutQueued;
    bool _measuringManagement;
    /// <summary>
    /// The window minimum is set from the measured content. Example at 100 % with a 75 x 28 button:
    /// the footer is 99 px wide and the bar 52 px high. If the editor needs 300 px, the panel
    /// padding is 32 and the margin 6, the inner width is 338. With the editor's 250 px taller than
    /// the second tab's label and selector, the page client becomes 338 x 288, and the tab chrome,
    /// the 52 px bar and the frame are added to that.
    /// </summary>
    void QueueQuickManagementLayout()
    {
        if (_managementLayoutQueued || _measuringManagement || !IsHandleCreated || IsDisposed || Disposing || managementTablePanel == null)
            return;
        // Cleared at the start of the callback, including when the form is hidden, so later events
        // can queue a new pass.
        _managementLayoutQueued = true;
        // Runs once per message-loop turn no matter how many text, size or DPI events queued it.
        // _measuringManagement stops the SizeChanged events raised by setting MinimumSize here
        // from queuing another pass. The window minimum is the larger of the design floor and the
        // measured content (tab chrome, the taller of the two pages, the footer bar) plus the
        // frame border. The button is at least 28 logical px high, e.g. 42 px at 150 % scaling.
        BeginInvoke(new Action(() => { _managementLayoutQueued = false; if (IsDisposed || Disposing || !Visible) return; _measuringManagement = true; try { var b = buttonOK.GetPreferredSize(Size.Empty); buttonOK.MinimumSize = new Size(Math.Max(buttonOK.MinimumSize.Width, b.Width), Math.Max(LogicalToDeviceUnits(28), b.Height)); buttonOK.MaximumSize = new Size(int.MaxValue, buttonOK.MinimumSize.Height); var barHeight = buttonOK.MinimumSize.Height + formBottomPanel1.Padding.Vertical; var footerWidth = buttonOK.MinimumSize.Width + buttonOK.Margin.Horizontal + formBottomPanel1.Padding.Horizontal; var chrome = xtraTabControl1.CalcSizeByPageClient(Size.Empty); var innerWidth = Math.Max(footerWidth - chrome.Width, Math.Max(quickStylesControl1.MinimumSize.Width, quickStylesControl1.GetEditorMinimumSize(0).Width) + managementTablePanel.Padding.Horizontal + quickStylesControl1.Margin.Horizontal); var innerRequested = innerWidth - managementTablePanel.Padding.Horizontal - quickStylesControl1.Margin.Horizontal; var actualColumn = Math.Max(label5.GetPreferredSize(new Size(innerRequested, 0)).Height + label5.Margin.Vertical + defaultQuickStyleTestCaseControl.GetPreferredSize(new Size(innerRequested, 0)).Height + defaultQuickStyleTestCaseControl.Margin.Vertical, quickStylesControl1.GetEditorMinimumSize(innerRequested).Height); var adjustedChrome = xtraTabControl1.CalcSizeByPageClient(new Size(innerWidth, actualColumn + managementTablePanel.Padding.Vertical + quickStylesControl1.Margin.Vertical)); var designFloor = DialogTableLayout.ResourceMinimumOuter(this, typeof(QuickStylesForm), new Size(528, 462)); var dpiBorder = new Size(Width - ClientSize.Width, Height - ClientSize.Height); MinimumSize = new Size(Math.Max(designFloor.Width, Math.Max(footerWidth, adjustedChrome.Width) + dpiBorder.Width), Math.Max(designFloor.Height, adjustedChrome.Height + barHeight + dpiBorder.Height)); managementTablePanel.PerformLayout(); } finally { _measuringManagement = false; } }));
    }
    /// <summary>
    /// Logical-unit paddings and minimum sizes must be recomputed whenever the font or DPI changes.
    /// </summary>
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdateQuickManagementMetrics();
    }
    /// <summary>
    /// A DPI change also changes LogicalToDeviceUnits, so the paddings and minimum sizes are scaled
    /// again.
    /// </summary>
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        UpdateQuickManagementMetrics();
    }

    /// <summary>
    /// Every read and write of the default goes through the current host project.
    /// </summary>
    protected virtual Project ReadManagedQuickStylesProject()
    {
        // Looked up on each call, not cached, so every reader and writer below acts on whichever
        // project the host currently has. Being virtual, these methods let a derived form supply a
        // different source.
        return MainHost.Current.CurrentProject;
    }
    protected virtual QuickStyle ReadManagedDefaultStyle()
    {
        return ReadManagedQuickStylesProject().Settings.SettingsQuickStyles.QuickStyleForNewTestCases;
    }
    protected virtual void WriteManagedDefaultStyle(QuickStyle style)
    {
        // Changes only the value held in memory. Nothing is persisted until StoreManagedDefaults
        // runs.
        ReadManagedQuickStylesProject().Settings.SettingsQuickStyles.QuickStyleForNewTestCases = style;
    }
    protected virtual void StoreManagedDefaults()
    {
        ReadManagedQuickStylesProject().Settings.Store();
    }
    /// <summary>
    /// Called from Shown, so any message appears over the visible dialog.
    /// </summary>
    protected virtual void ShowManagedQuickStylesInformation()
    {
        FirstShowItemsCountController.CheckShowMessage(MainHost.Current, this, ShowItem.Quicks);
    }
    #endregion
}
