/*
 * Shows a planned test unit in a dialog: its parent path and title, a rich description editor, and
 * an optional information page with a property grid. Setting PlannedTestUnit binds the unit at
 * once if the form is already shown; otherwise the Load handler binds it. Binding rebuilds the tab
 * pages, fills lists and copies the unit's values into the controls. UpdateUI turns the ready,
 * binding, saving and read-only flags into enabled and read-only states, and OK writes the
 * description back only when UpdateUI left it enabled. Font, DPI, size and text changes queue one
 * posted measurement that sets the form's minimum size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitEditForm : ExtendedFormBase
{
    /// <summary>
    /// Holds the unit being edited. It stays null until the setter runs, so callers must assign it
    /// before the form can bind.
    /// </summary>
    private PlannedTestUnit _plannedTestUnit = null!;
    /// <summary>
    /// Snapshot of every designer tab page, taken in the constructor. Each bind restores this full
    /// set before the lists are filled.
    /// </summary>
    private DevExpress.XtraTab.XtraTabPage[] _unitPages = null!;
    /// <summary>
    /// Set only after a bind completes without throwing; UpdateUI and FillControlsToItem both
    /// refuse edits while it is false.
    /// </summary>
    private bool _unitReady;
    /// <summary>
    /// These two flags mark a bind or save in progress; while either is set, closing is cancelled
    /// and rebinding throws.
    /// </summary>
    private bool _bindingUnit;
    private bool _savingUnit;
    private bool _isReadOnly;
    private IContainer components = null!;
    private DevExpress.Utils.Layout.TablePanel unitDetailsTablePanel = null!;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel = null!;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK = null!;
    private CombinedHtmlOrMarkdownEditorControl descriptionControl = null!;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox = null!;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit parentTextBox = null!;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2 = null!;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1 = null!;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1 = null!;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage tabPage1 = null!;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2 = null!;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage = null!;
    private ExtendedPropertyGridControl propertyGrid = null!;
    private DevExpress.XtraBars.BarManager barManager = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlTop = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlRight = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink = null!;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1 = null!;

    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        // Repeats the UpdateUI conditions, so a direct call cannot save while the unit is unbound,
        // read-only or not writable.
        if (!_unitReady || IsReadOnly || !ControlsAreWritable(PlannedTestUnit))
        {
            throw new InvalidOperationException("Cannot save unavailable or read-only planned unit details.");
        }

        // Only the description is written back. The title and parent boxes are never copied into
        // the unit here.
        PlannedTestUnit.DescriptionRaw = descriptionControl.GetRawText(
            ReadUnitImagesPath(),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // The information page is bound only when the hook allows it; a subclass can override
        // either hook.
        if (IncludeUnitInformationPage())
        {
            BindUnitInformation();
        }
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        var title = ReadUnitTitle();
        var parent = ReadUnitParentPath();
        var rawDescription = PlannedTestUnit.DescriptionRaw;
        var imagesPath = ReadUnitImagesPath();
        var imagesUrl = ReadUnitImagesUrl();
        // Loads the raw description with the images folder and URL, so inline image placeholders
        // resolve for display.
        descriptionControl.SetRawText(
            rawDescription,
            imagesPath,
            imagesUrl,
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
        parentTextBox.Text = parent;
        titleTextBox.Text = title;
    }

    private void BindUnitDetails()
    {
        // Clears the ready flag and raises the binding flag before any work, so UpdateUI disables
        // the tabs and both buttons for the whole bind.
        _unitReady = false;
        _bindingUnit = true;
        UpdateUI();
        try
        {
            // Clearing the pages and re-adding the snapshot means each bind starts from the same
            // three pages.
            xtraTabControl1.TabPages.Clear();
            xtraTabControl1.TabPages.AddRange(_unitPages);
            InitiallyFillLists();
            FillItemToControls();
            // This line is reached only if filling succeeded. If filling throws, the finally block
            // still lowers the binding flag but leaves the form not ready.
            _unitReady = true;
        }
        finally
        {
            _bindingUnit = false;
            UpdateUI();
        }
        // Runs after the flags settle, because the measuring code needs the bound text sizes.
        UpdateUnitDetailsMetrics();
    }

    private void plannedtestSuitEditForm_Load(object sender, EventArgs e)
    {
        // Sets a base size of 501×408 in logical units, scaled for DPI, before the saved state is
        // restored. A saved size therefore overrides it.
        ClientSize = LogicalToDeviceUnits(new Size(501, 408));
        WinFormsPersistanceHelper.RestoreState(this);
        CenterToParent();
        // When the unit was assigned before the handle existed, the setter skipped binding, and
        // this call performs it.
        if (PlannedTestUnit is not null)
        {
            BindUnitDetails();
        }

        UpdateUnitDetailsMetrics();
    }

    private void plannedtestSuitEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Cancelling here keeps the form open until a bind or save finishes, so the saved window
        // state never covers a half-finished operation.
        if (_bindingUnit || _savingUnit)
        {
            e.Cancel = true;
            return;
        }

        WinFormsPersistanceHelper.SaveState(this);
    }

    private void DisposeDetachedUnitPages()
    {
        if (_unitPages is null)
        {
            return;
        }
        foreach (var page in _unitPages)
        {
            // Pages left without a parent belong to no control, so disposing the tab control would
            // not reach them. This loop disposes them instead, and skips pages that are still
            // attached or already disposed.
            if (page.Parent is null && !page.IsDisposed)
            {
                page.Dispose();
            }
        }
    }

    public PlannedTestUnitEditForm()
    {
        InitializeComponent();
        // Must run after InitializeComponent, because it copies the designer's page list;
        // BindUnitDetails later restores that list.
        _unitPages = xtraTabControl1.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().ToArray();
        InitializeUnitDetailsLayout();
        UpdateUI();
    }

    public PlannedTestUnit PlannedTestUnit
    {
        get => _plannedTestUnit;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            // Rejects a new unit while a bind or save is running, so the form never mixes two
            // units.
            if (_bindingUnit || _savingUnit)
            {
                throw new InvalidOperationException("Cannot rebind planned unit details during an active operation.");
            }
            _plannedTestUnit = value;
            _unitReady = false;
            try
            {
                // Before the form is visible, only the field changes; the Load handler does the
                // bind later.
                if (IsHandleCreated && Visible)
                {
                    BindUnitDetails();
                }
            }
            finally
            {
                // Runs even if the bind throws, so the controls always reflect the reset ready
                // flag.
                UpdateUI();
            }
        }
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            UpdateUI();
        }
    }

    public override bool ControlsAreWritable(DBObjectBase obj) => false;

    public override void UpdateUI()
    {
        base.UpdateUI();
        // Fields are null until InitializeComponent runs, so any earlier call returns after the
        // base update.
        if (buttonOK is null)
        {
            return;
        }

        // The form counts as settled only when a bind has finished and no bind or save is running.
        // The tabs stay disabled until then.
        var settled = _unitReady && !_bindingUnit && !_savingUnit;
        var writable = settled && !IsReadOnly && ControlsAreWritable(PlannedTestUnit);
        xtraTabControl1.Enabled = settled;
        titleTextBox.Enabled = descriptionControl.Enabled = writable;
        titleTextBox.Properties.ReadOnly = !writable;
        parentTextBox.Properties.ReadOnly = true;
        // OK also needs a non-blank title. The title box's TextChanged handler calls UpdateUI, so
        // the button tracks typing.
        buttonOK.Enabled = writable && !string.IsNullOrWhiteSpace(titleTextBox.Text);
        // Cancel is blocked only during a bind or save, so a read-only or unbound form can still
        // be dismissed.
        buttonCancel.Enabled = !_bindingUnit && !_savingUnit;
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        // The designer sets buttonOK's DialogResult to OK, so setting it to None here keeps the
        // form open whenever the refreshed state disallows saving.
        UpdateUI();
        if (!buttonOK.Enabled)
        {
            DialogResult = DialogResult.None;
            return;
        }
        // Raising the saving flag disables both buttons and makes closing cancel until the write
        // finishes.
        _savingUnit = true;
        UpdateUI();
        try
        {
            FillControlsToItem();
            DialogResult = DialogResult.OK;
        }
        catch
        {
            // A failed write keeps the dialog open and passes the exception up to the caller.
            DialogResult = DialogResult.None;
            throw;
        }
        finally
        {
            _savingUnit = false;
            UpdateUI();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Runs before components are disposed and before the base Dispose, while the page
            // snapshot is still intact.
            DisposeDetachedUnitPages();
        }

        if (disposing && (components is not null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestUnitEditForm));
        this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.descriptionControl = (CombinedHtmlOrMarkdownEditorControl)(object)CreateUnitDescription();
        this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        this.parentTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        this.tabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.propertyGrid = new ExtendedPropertyGridControl();
        this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.parentTextBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
        this.xtraTabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.xtraTabPage2.SuspendLayout();
        this.informationTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        this.formBottomPanel1.SuspendLayout();
        this.SuspendLayout();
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
        this.buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.WantDrawFocusRectangle = true;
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
        this.buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.WantDrawFocusRectangle = true;
        this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
        // 
        // descriptionControl
        // 
        resources.ApplyResources(this.descriptionControl, "descriptionControl");
        this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
        this.descriptionControl.Name = "descriptionControl";
        // 
        // titleTextBox
        // 
        resources.ApplyResources(this.titleTextBox, "titleTextBox");
        this.titleTextBox.Bold = false;
        this.titleTextBox.Name = "titleTextBox";
        this.titleTextBox.Properties.AccessibleDescription = resources.GetString("titleTextBox.Properties.AccessibleDescription");
        this.titleTextBox.Properties.AccessibleName = resources.GetString("titleTextBox.Properties.AccessibleName");
        this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
        this.titleTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("titleTextBox.Properties.Appearance.FontSizeDelta")));
        this.titleTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("titleTextBox.Properties.Appearance.FontStyleDelta")));
        this.titleTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("titleTextBox.Properties.Appearance.GradientMode")));
        this.titleTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("titleTextBox.Properties.Appearance.Image")));
        this.titleTextBox.Properties.Appearance.Options.UseFont = true;
        this.titleTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("titleTextBox.Properties.AutoHeight")));
        this.titleTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("titleTextBox.Properties.Mask.AutoComplete")));
        this.titleTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.BeepOnError")));
        this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
        this.titleTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank")));
        this.titleTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("titleTextBox.Properties.Mask.MaskType")));
        this.titleTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("titleTextBox.Properties.Mask.PlaceHolder")));
        this.titleTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral")));
        this.titleTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders")));
        this.titleTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
        this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
        this.titleTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("titleTextBox.Properties.NullValuePromptShowForEmptyValue")));
        this.titleTextBox.TabStop = false;
        // 
        // parentTextBox
        // 
        resources.ApplyResources(this.parentTextBox, "parentTextBox");
        this.parentTextBox.Bold = false;
        this.parentTextBox.Name = "parentTextBox";
        this.parentTextBox.Properties.AccessibleDescription = resources.GetString("parentTextBox.Properties.AccessibleDescription");
        this.parentTextBox.Properties.AccessibleName = resources.GetString("parentTextBox.Properties.AccessibleName");
        this.parentTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("parentTextBox.Properties.Appearance.Font")));
        this.parentTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("parentTextBox.Properties.Appearance.FontSizeDelta")));
        this.parentTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("parentTextBox.Properties.Appearance.FontStyleDelta")));
        this.parentTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("parentTextBox.Properties.Appearance.GradientMode")));
        this.parentTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("parentTextBox.Properties.Appearance.Image")));
        this.parentTextBox.Properties.Appearance.Options.UseFont = true;
        this.parentTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("parentTextBox.Properties.AutoHeight")));
        this.parentTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("parentTextBox.Properties.Mask.AutoComplete")));
        this.parentTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("parentTextBox.Properties.Mask.BeepOnError")));
        this.parentTextBox.Properties.Mask.EditMask = resources.GetString("parentTextBox.Properties.Mask.EditMask");
        this.parentTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("parentTextBox.Properties.Mask.IgnoreMaskBlank")));
        this.parentTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("parentTextBox.Properties.Mask.MaskType")));
        this.parentTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("parentTextBox.Properties.Mask.PlaceHolder")));
        this.parentTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("parentTextBox.Properties.Mask.SaveLiteral")));
        this.parentTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("parentTextBox.Properties.Mask.ShowPlaceHolders")));
        this.parentTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("parentTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
        this.parentTextBox.Properties.NullValuePrompt = resources.GetString("parentTextBox.Properties.NullValuePrompt");
        this.parentTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("parentTextBox.Properties.NullValuePromptShowForEmptyValue")));
        this.parentTextBox.TabStop = false;
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
        this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
        this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
        this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
        this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
        this.label2.Appearance.Options.UseFont = true;
        this.label2.Name = "label2";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
        this.label1.Appearance.FontSizeDelta = ((int)(resources.GetObject("label1.Appearance.FontSizeDelta")));
        this.label1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label1.Appearance.FontStyleDelta")));
        this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
        this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
        this.label1.Appearance.Options.UseFont = true;
        this.label1.Name = "label1";
        // 
        // xtraTabControl1
        // 
        resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
        this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
        this.xtraTabControl1.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta")));
        this.xtraTabControl1.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta")));
        this.xtraTabControl1.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode")));
        this.xtraTabControl1.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Image")));
        this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
        this.xtraTabControl1.Name = "xtraTabControl1";
        this.xtraTabControl1.SelectedTabPage = this.tabPage1;
        this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabPage1,
            this.xtraTabPage2,
            this.informationTabPage});
        // 
        // tabPage1
        // 
        resources.ApplyResources(this.tabPage1, "tabPage1");
        this.tabPage1.Controls.Add(this.titleTextBox);
        this.tabPage1.Controls.Add(this.parentTextBox);
        this.tabPage1.Controls.Add(this.label1);
        this.tabPage1.Controls.Add(this.label2);
        this.tabPage1.Name = "tabPage1";
        // 
        // xtraTabPage2
        // 
        resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
        this.xtraTabPage2.Controls.Add(this.descriptionControl);
        this.xtraTabPage2.Name = "xtraTabPage2";
        // 
        // informationTabPage
        // 
        resources.ApplyResources(this.informationTabPage, "informationTabPage");
        this.informationTabPage.Controls.Add(this.propertyGrid);
        this.informationTabPage.Name = "informationTabPage";
        // 
        // propertyGrid
        // 
        resources.ApplyResources(this.propertyGrid, "propertyGrid");
        this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
        this.propertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("propertyGrid.Appearance.FontSizeDelta")));
        this.propertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("propertyGrid.Appearance.FontStyleDelta")));
        this.propertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("propertyGrid.Appearance.GradientMode")));
        this.propertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("propertyGrid.Appearance.Image")));
        this.propertyGrid.Appearance.Options.UseFont = true;
        this.propertyGrid.Name = "propertyGrid";
        this.propertyGrid.ShowCategories = true;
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
        resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
        this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
        this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
        this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
        this.barDockControlTop.CausesValidation = false;
        this.barDockControlTop.Manager = this.barManager;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
        this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
        this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
        this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
        this.barDockControlBottom.CausesValidation = false;
        this.barDockControlBottom.Manager = this.barManager;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
        this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
        this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
        this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
        this.barDockControlLeft.CausesValidation = false;
        this.barDockControlLeft.Manager = this.barManager;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
        this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
        this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
        this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
        this.barDockControlRight.CausesValidation = false;
        this.barDockControlRight.Manager = this.barManager;
        // 
        // buttonMenuImport
        // 
        resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
        this.buttonMenuImport.Id = 0;
        this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
        this.buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
        this.buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
        this.buttonMenuLink.Id = 1;
        this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
        this.buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
        this.buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
        this.formBottomPanel1.Controls.Add(this.buttonCancel);
        this.formBottomPanel1.Controls.Add(this.buttonOK);
        this.formBottomPanel1.Name = "formBottomPanel1";
        // 
        // PlannedTestUnitEditForm
        // 
        this.AcceptButton = this.buttonOK;
        resources.ApplyResources(this, "$this");
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("PlannedTestUnitEditForm.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("PlannedTestUnitEditForm.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("PlannedTestUnitEditForm.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("PlannedTestUnitEditForm.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.xtraTabControl1);
        this.Controls.Add(this.formBottomPanel1);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "PlannedTestUnitEditForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.plannedtestSuitEditForm_FormClosing);
        this.Load += new System.EventHandler(this.plannedtestSuitEditForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.parentTextBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
        this.xtraTabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.tabPage1.PerformLayout();
        this.xtraTabPage2.ResumeLayout(false);
        this.informationTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        this.formBottomPanel1.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Replaces the designer layout. The tab control fills the form, and a two-column auto-sizing
    /// table hosts the parent and title rows on the first page.
    /// </summary>
    private void InitializeUnitDetailsLayout()
    {
        Padding = Padding.Empty;
        xtraTabControl1.Dock = DockStyle.Fill;
        xtraTabControl1.TabIndex = 0;
        foreach (DevExpress.XtraTab.XtraTabPage page in xtraTabControl1.TabPages)
        {
            page.Padding = Padding.Empty;
        }

        // The vertical padding (19 + 16 = 35) is the starting value for the details height in
        // MeasureUnitDetailsLayout.
        unitDetailsTablePanel = new DevExpress.Utils.Layout.TablePanel
        {
            Name = nameof(unitDetailsTablePanel),
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(20, 19, 19, 16),
            Margin = Padding.Empty,
        };
        // Column 0 sizes to the widest label, and column 1 takes all remaining width for the
        // editors.
        unitDetailsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(
            DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,
            1));
        unitDetailsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(
            DevExpress.Utils.Layout.TablePanelEntityStyle.Relative,
            100));
        tabPage1.Controls.Add(unitDetailsTablePanel);
        AddUnitField(label1, parentTextBox, 0);
        AddUnitField(label2, titleTextBox, 1);
        parentTextBox.UseContentBasedHeight = titleTextBox.UseContentBasedHeight = true;
        parentTextBox.Properties.AutoHeight = titleTextBox.Properties.AutoHeight = true;
        descriptionControl.Dock = propertyGrid.Dock = DockStyle.Fill;
        descriptionControl.MinimumSize = propertyGrid.MinimumSize = Size.Empty;
        descriptionControl.MaximumSize = propertyGrid.MaximumSize = Size.Empty;
        xtraTabPage2.Padding = new Padding(16);

        DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, false, null);
        foreach (var button in new[]
        {
            buttonOK,
            buttonCancel,
        })
        {
            button.AutoSize = true;
            // Each change only queues a measurement, so a burst of events leads to one layout
            // pass.
            button.TextChanged += (_, _) => QueueUnitDetailsLayout();
            button.SizeChanged += (_, _) => QueueUnitDetailsLayout();
        }

        foreach (var label in new[]
        {
            label1,
            label2,
        })
        {
            label.TextChanged += (_, _) => QueueUnitDetailsLayout();
            label.SizeChanged += (_, _) => QueueUnitDetailsLayout();
        }
        // Refreshes the OK button's enabled state while the title is typed.
        titleTextBox.TextChanged += (_, _) => UpdateUI();
        SizeChanged += (_, _) => QueueUnitDetailsLayout();
        FontChanged += (_, _) => UpdateUnitDetailsMetrics();
        DpiChanged += (_, _) => UpdateUnitDetailsMetrics();
        FormBorderStyle = FormBorderStyle.Sizable;
        UpdateUnitDetailsMetrics();
    }

    private static void PlainLabel(Control label)
    {
        if (label is DevExpress.XtraEditors.LabelControl plain)
        {
            plain.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
            plain.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        }
    }

    /// <summary>
    /// Adds one auto-sized row, with the label in column 0 and the editor in column 1. The label's
    /// top padding of 3 lines its text up with the editor.
    /// </summary>
    private void AddUnitField(Control label, Control edit, int row)
    {
        unitDetailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(
            DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,
            1));
        DialogTableLayout.AddCell(unitDetailsTablePanel, label, row, 0,
            new Padding(0, 3, 6, 6));
        DialogTableLayout.AddCell(unitDetailsTablePanel, edit, row, 1,
            new Padding(0, 0, 0, 6));
        PlainLabel(label);
    }

    /// <summary>
    /// Pushes the form font into every label, editor, tab header and button, and scales the button
    /// padding. Font and DPI changes call it again, then it queues a new measurement.
    /// </summary>
    private void UpdateUnitDetailsMetrics()
    {
        if (unitDetailsTablePanel is null)
        {
            return;
        }
        foreach (var label in new[] { label1, label2 })
        {
            label.Font = Font;
            label.Appearance.Font = Font;
            label.Appearance.Options.UseFont = true;
            // Caps label width at 140 logical units, scaled for DPI; a height of 0 leaves the
            // height unbounded.
            label.MaximumSize = new Size(LogicalToDeviceUnits(140), 0);
        }
        foreach (var edit in new[] { parentTextBox, titleTextBox })
        {
            edit.Font = Font;
            edit.Properties.Appearance.Font = Font;
            edit.Properties.Appearance.Options.UseFont = true;
        }
        foreach (Control editor in new Control[] { descriptionControl, propertyGrid, xtraTabControl1 })
        {
            editor.Font = Font;
        }
        xtraTabControl1.AppearancePage.Header.Font = Font;
        xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
        foreach (var button in new[] { buttonOK, buttonCancel })
        {
            button.Font = Font;
            button.Appearance.Font = Font;
            button.Appearance.Options.UseFont = true;
            button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(3),
                LogicalToDeviceUnits(12), LogicalToDeviceUnits(3));
            button.MaximumSize = Size.Empty;
            // Gives each button a minimum size taken from its resource size, scaled to device
            // units.
            button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(
                typeof(PlannedTestUnitEditForm), button));
        }
        QueueUnitDetailsLayout();
    }

    private void QueueUnitDetailsLayout()
    {
        // Skips the call if a pass is already queued or one is running now. The running check
        // matters because setting MinimumSize can resize the form and raise SizeChanged again.
        if (_unitLayoutQueued || _measuringUnitLayout || !IsHandleCreated ||
            IsDisposed || Disposing || unitDetailsTablePanel is null)
        {
            return;
        }
        _unitLayoutQueued = true;
        // Posting through BeginInvoke lets the pending layout and text changes settle before
        // measuring. Hidden or disposed forms drop the pass.
        BeginInvoke(new Action(() =>
        {
            _unitLayoutQueued = false;
            if (IsDisposed || Disposing || !Visible)
            {
                return;
            }
            _measuringUnitLayout = true;
            try
            {
                MeasureUnitDetailsLayout();
            }
            finally
            {
                _measuringUnitLayout = false;
            }
        }));
    }

    private void MeasureUnitDetailsLayout()
    {
        foreach (var button in new[] { buttonOK, buttonCancel })
        {
            var preferred = button.GetPreferredSize(Size.Empty);
            var textWidth = System.Windows.Forms.TextRenderer.MeasureText(button.Text, button.Font,
                Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
            // Buttons are at least 28 logical units tall. Min and max heights are equal, so the
            // height is fixed while the width can grow.
            var buttonHeight = Math.Max(preferred.Height, LogicalToDeviceUnits(28));
            // Width covers both the preferred width and the text width plus padding. For example,
            // text 40 px wide with padding 12 on each side needs at least 64 px.
            button.MinimumSize = new Size(Math.Max(
                preferred.Width, textWidth + button.Padding.Horizontal), buttonHeight);
            button.MaximumSize = new Size(int.MaxValue, buttonHeight);
        }
        formBottomPanel1.NormalizeFooterLayout();
        var footer = formBottomPanel1.GetPreferredSize(Size.Empty).Height;
        // The footer needs both buttons' minimum widths plus their margins and the panel padding.
        // For example, 90+6+90+6+20 = 212, which is below 501, so width stays 501.
        var footerWidth = buttonOK.MinimumSize.Width + buttonOK.Margin.Horizontal +
            buttonCancel.MinimumSize.Width + buttonCancel.Margin.Horizontal +
            formBottomPanel1.Padding.Horizontal;
        unitDetailsTablePanel.PerformLayout();
        // Chrome is the space the tabs take outside their page area, at least 40 logical units.
        var chrome = Math.Max(LogicalToDeviceUnits(40),
            xtraTabControl1.Height - xtraTabControl1.DisplayRectangle.Height);
        var width = Math.Max(LogicalToDeviceUnits(501), footerWidth);
        var details = unitDetailsTablePanel.Padding.Vertical;
        foreach (var item in new[] { (label1, parentTextBox), (label2, titleTextBox) })
        {
            // Each row counts as the taller of label and editor, margins included. For example, a
            // 20 px label and a 26 px editor add 26, so two rows give 35+52 = 87.
            var labelWidth = Math.Max(1, item.Item1.GetPreferredSize(Size.Empty).Width);
            var labelHeight = item.Item1.GetPreferredSize(new Size(labelWidth, 0)).Height +
                item.Item1.Margin.Vertical;
            var editorHeight = item.Item2.GetPreferredSize(Size.Empty).Height + item.Item2.Margin.Vertical;
            details += Math.Max(labelHeight, editorHeight);
        }
        // The description page needs 240 units plus its 16-unit padding on top and bottom, so at
        // 96 DPI this is 240+32 = 272.
        var tabs = LogicalToDeviceUnits(240) + xtraTabPage2.Padding.Vertical;
        // At 96 DPI, with the example values above, height = max(87, max(280, 272)) = 280. The
        // chrome and footer heights are then added on top.
        var height = Math.Max(details, Math.Max(LogicalToDeviceUnits(280), tabs));
        MinimumSize = SizeFromClientSize(new Size(width, height + chrome + footer));
    }

    private bool _unitLayoutQueued, _measuringUnitLayout;
    /// <summary>
    /// Virtual hooks that let a subclass supply a different description control or source the
    /// displayed values elsewhere. InitializeComponent casts the created control to
    /// CombinedHtmlOrMarkdownEditorControl, so an override must return that type.
    /// </summary>
    protected virtual Control CreateUnitDescription() => new CombinedHtmlOrMarkdownEditorControl();
    protected virtual string ReadUnitTitle() => PlannedTestUnit.TestUnitTitle;
    protected virtual string ReadUnitParentPath() => PlannedTestUnit.VisualParentPath;
    protected virtual string ReadUnitImagesPath() => PlannedTestUnit.HtmlEditorInlineImagesFolderPath.FullName;
    protected virtual string ReadUnitImagesUrl() => AppHost.MainHost.Current.DesktopResources.GetImagesUrl(PlannedTestUnit);
    protected virtual bool IncludeUnitInformationPage() =>
        CheckHideInformationTabPage(informationTabPage);
    protected virtual void BindUnitInformation() =>
        BindInformationsToPropertyGrid(PlannedTestUnit, propertyGrid);
}
