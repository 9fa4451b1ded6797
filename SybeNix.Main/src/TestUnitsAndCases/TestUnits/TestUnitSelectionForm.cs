/*
 * Shows a modal dialog where the user picks test units and cases from a tree tab or a filterable
 * list tab, and optionally variant values on a third tab. Two check edits act as radio buttons and
 * decide which of the two controls is the active source; `selectControl` resolves it, and
 * `SelectedItems` and the OK button both read from it. Any selection change in either control or
 * the variants control calls `UpdateUI`, which enables OK only while the active source has checked
 * items and any shown variant list is not empty. Load fills the controls with `_isInsideLoad` set,
 * so selection events raised during that fill don't switch the source.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.TestUnitsAndCases.TestUnits;

/// <summary>provide the ability to select test units, test cases and variants</summary>
public class TestUnitSelectionForm : ExtendedFormBase
{
    /// <summary>
    /// Re-entrancy guard. Setting the other check edit's `Checked` inside the handler raises that
    /// edit's `CheckedChanged`, which calls the handler again. The nested call sees the flag and
    /// skips straight to `UpdateUI`.
    /// </summary>
    bool _insideCheckChangeHandling;
    /// <summary>
    /// True only while the Load handler runs, so `SelectionChanged` events raised by the initial
    /// fill are not taken as the user choosing a source.
    /// </summary>
    bool _isInsideLoad;

    /// <summary>
    /// `InitializeComponent` must run first because it creates the controls that the following
    /// lines configure and subscribe to.
    /// </summary>
    public TestUnitSelectionForm()
    {
        this.InitializeComponent();

        if (!DesignModeHelper.IsDesignMode)
        {
            this.DisplayTestCaseVariants = false;
            this.DisplayTestCaseVariantsTab = true;

            this.selectedTestUnitsAndCasesControl.NeedUpdateUI.Add(this.testSuitSelectControl1_NeedUpdateUI);
            this.selectedTestCasesListFilterControl.NeedUpdateUI.Add(this.selectedTestCasesListFilterControl_NeedUpdateUI);
        }
    }

    /// <summary>
    /// Falls back to the list control whenever the tree check edit is unchecked, including when
    /// neither edit is checked.
    /// </summary>
    ITestSuitSelectControl selectControl =>
        this.useTreeSelectionRadioButton.Checked
            ? this.selectedTestUnitsAndCasesControl
            : this.selectedTestCasesListFilterControl;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITree<TestUnitOrCaseOrVariantHolder> SelectedItems
    {
        // Any result other than OK, such as Cancel or closing the window, yields a new empty tree.
        // Callers can therefore read this property without checking `DialogResult` first.
        get
        {
            return
                this.DialogResult != DialogResult.OK
                    ? NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree()
                    : this.selectControl.SelectedItems;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCaseVariantValueCollectionCollection? SelectedVariantValues
    {
        // Passes straight through to the variants control, so reads and writes act on that
        // control's own value.
        get { return this.selectedVariantsControl.SelectedVariantValues; }
        set { this.selectedVariantsControl.SelectedVariantValues = value; }
    }

    [DefaultValue(true)]
    public bool DisplayTestCases
    {
        get { return this.selectedTestUnitsAndCasesControl.DisplayTestCases; }
        set { this.selectedTestUnitsAndCasesControl.DisplayTestCases = value; }
    }

    [DefaultValue(false)]
    public bool DisplayTestCaseVariants
    {
        get { return this.selectedTestUnitsAndCasesControl.DisplayTestCaseVariants; }
        set { this.selectedTestUnitsAndCasesControl.DisplayTestCaseVariants = value; }
    }

    [DefaultValue(true)]
    public bool DisplayTestCaseVariantsTab { get; set; }

    [DefaultValue(false)]
    public bool MustHaveParentTestUnitForTestCase
    {
        // The getter reads only the active control, while the setter writes both so the value
        // stays consistent when the user switches source.
        get { return this.selectControl.MustHaveParentTestSuitForTestCase; }
        set
        {
            this.selectedTestUnitsAndCasesControl.MustHaveParentTestSuitForTestCase = value;
            this.selectedTestCasesListFilterControl.MustHaveParentTestSuitForTestCase = value;
        }
    }

    [DefaultValue(true)]
    bool ShowVariants
    {
        // The getter recomputes from the setting and the project flag rather than checking whether
        // the tab page is present.
        get { return this.DisplayTestCaseVariantsTab && this.ReadUseTestVariants(); }
        set
        {
            // Acts only when the page's presence differs from the requested state, so setting the
            // same value twice neither adds a duplicate page nor removes a missing one.
            if (this.tabControl.TabPages.Contains(this.variantsTabPage) != value)
            {
                if (value)
                {
                    this.tabControl.TabPages.Add(this.variantsTabPage);
                }
                else
                {
                    this.tabControl.TabPages.Remove(this.variantsTabPage);
                }
            }
        }
    }

    [DefaultValue(false)]
    public bool CheckDependencies
    {
        // This is a write-only chained assignment that gives the list control and then the tree
        // control the same value.
        set { this.selectedTestUnitsAndCasesControl.CheckDependencies
                           = this.selectedTestCasesListFilterControl.CheckDependencies = value; }
    }

    /// <summary>
    /// Write-only; the chained assignment sets the same id on the list control and the tree
    /// control.
    /// </summary>
    public int CheckDependenciesTestCaseID
    {
        set { this.selectedTestUnitsAndCasesControl.CheckDependenciesTestCaseId
                           = this.selectedTestCasesListFilterControl.CheckDependenciesTestCaseId = value; }
    }

    #region Form Designer Code

    //Required by the Windows Form Designer
    private System.ComponentModel.IContainer? components;

    private TablePanel selectionTreeTablePanel;
    private TablePanel selectionListTablePanel;
    private TablePanel selectionVariantsTablePanel;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private TestUnitSelectTreeControl selectedTestUnitsAndCasesControl;
    private TestCaseVariantsSequenceControlNew selectedVariantsControl;
    private MyCheckEdit useTreeSelectionRadioButton;
    private MyCheckEdit useListSelectionRadioButton;
    private TestUnitSelectListChooserControl selectedTestCasesListFilterControl;
    private MyXtraTabControl tabControl;
    private MyXtraTabPage testUnitsAndCasesTabPage;
    private MyXtraTabPage testCasesListTabPage;
    private MyXtraTabPage variantsTabPage;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestUnitSelectionForm));
        this.buttonCancel = new MySimpleButton();
        this.buttonOK = new MySimpleButton();
        this.selectedTestUnitsAndCasesControl = this.CreateSelectionTree();
        this.useTreeSelectionRadioButton = new MyCheckEdit();
        this.useListSelectionRadioButton = new MyCheckEdit();
        this.selectedTestCasesListFilterControl = this.CreateSelectionList();
        this.selectedVariantsControl = this.CreateSelectionVariants();
        this.tabControl = new MyXtraTabControl();
        this.testUnitsAndCasesTabPage = new MyXtraTabPage();
        this.testCasesListTabPage = new MyXtraTabPage();
        this.variantsTabPage = new MyXtraTabPage();
        this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)(this.useTreeSelectionRadioButton.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.useListSelectionRadioButton.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
        this.tabControl.SuspendLayout();
        this.testUnitsAndCasesTabPage.SuspendLayout();
        this.testCasesListTabPage.SuspendLayout();
        this.variantsTabPage.SuspendLayout();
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
        this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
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
        this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.WantDrawFocusRectangle = true;
        this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
        // 
        // selectedTestUnitsAndCasesControl
        // 
        resources.ApplyResources(this.selectedTestUnitsAndCasesControl, "selectedTestUnitsAndCasesControl");
        this.selectedTestUnitsAndCasesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.Font")));
        this.selectedTestUnitsAndCasesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.FontSizeDelta")));
        this.selectedTestUnitsAndCasesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.FontStyleDelta")));
        this.selectedTestUnitsAndCasesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.GradientMode")));
        this.selectedTestUnitsAndCasesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.Image")));
        this.selectedTestUnitsAndCasesControl.Appearance.Options.UseFont = true;
        this.selectedTestUnitsAndCasesControl.AutoInitialize = true;
        this.selectedTestUnitsAndCasesControl.CheckDependenciesTestCaseId = 0;
        this.selectedTestUnitsAndCasesControl.DisplayTestCases = false;
        this.selectedTestUnitsAndCasesControl.DisplayTestCaseVariants = false;
        this.selectedTestUnitsAndCasesControl.Name = "selectedTestUnitsAndCasesControl";
        this.selectedTestUnitsAndCasesControl.SelectionChanged += new System.EventHandler(this.selectedTestUnitsAndCasesControl_SelectionChanged);
        // 
        // useTreeSelectionRadioButton
        // 
        resources.ApplyResources(this.useTreeSelectionRadioButton, "useTreeSelectionRadioButton");
        this.useTreeSelectionRadioButton.Name = "useTreeSelectionRadioButton";
        this.useTreeSelectionRadioButton.Properties.AccessibleDescription = resources.GetString("useTreeSelectionRadioButton.Properties.AccessibleDescription");
        this.useTreeSelectionRadioButton.Properties.AccessibleName = resources.GetString("useTreeSelectionRadioButton.Properties.AccessibleName");
        this.useTreeSelectionRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.Font")));
        this.useTreeSelectionRadioButton.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.FontSizeDelta")));
        this.useTreeSelectionRadioButton.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.FontStyleDelta")));
        this.useTreeSelectionRadioButton.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.GradientMode")));
        this.useTreeSelectionRadioButton.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.Image")));
        this.useTreeSelectionRadioButton.Properties.Appearance.Options.UseFont = true;
        this.useTreeSelectionRadioButton.Properties.AutoHeight = ((bool)(resources.GetObject("useTreeSelectionRadioButton.Properties.AutoHeight")));
        this.useTreeSelectionRadioButton.Properties.Caption = resources.GetString("useTreeSelectionRadioButton.Properties.Caption");
        this.useTreeSelectionRadioButton.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        this.useTreeSelectionRadioButton.Properties.DisplayValueChecked = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueChecked");
        this.useTreeSelectionRadioButton.Properties.DisplayValueGrayed = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueGrayed");
        this.useTreeSelectionRadioButton.Properties.DisplayValueUnchecked = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueUnchecked");
        this.useTreeSelectionRadioButton.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("useTreeSelectionRadioButton.Properties.GlyphVerticalAlignment")));
        this.useTreeSelectionRadioButton.Properties.RadioGroupIndex = 1;
        this.useTreeSelectionRadioButton.CheckedChanged += new System.EventHandler(this.useTreeSelectionRadioButton_CheckedChanged);
        // 
        // useListSelectionRadioButton
        // 
        resources.ApplyResources(this.useListSelectionRadioButton, "useListSelectionRadioButton");
        this.useListSelectionRadioButton.Name = "useListSelectionRadioButton";
        this.useListSelectionRadioButton.Properties.AccessibleDescription = resources.GetString("useListSelectionRadioButton.Properties.AccessibleDescription");
        this.useListSelectionRadioButton.Properties.AccessibleName = resources.GetString("useListSelectionRadioButton.Properties.AccessibleName");
        this.useListSelectionRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useListSelectionRadioButton.Properties.Appearance.Font")));
        this.useListSelectionRadioButton.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("useListSelectionRadioButton.Properties.Appearance.FontSizeDelta")));
        this.useListSelectionRadioButton.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("useListSelectionRadioButton.Properties.Appearance.FontStyleDelta")));
        this.useListSelectionRadioButton.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("useListSelectionRadioButton.Properties.Appearance.GradientMode")));
        this.useListSelectionRadioButton.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("useListSelectionRadioButton.Properties.Appearance.Image")));
        this.useListSelectionRadioButton.Properties.Appearance.Options.UseFont = true;
        this.useListSelectionRadioButton.Properties.AutoHeight = ((bool)(resources.GetObject("useListSelectionRadioButton.Properties.AutoHeight")));
        this.useListSelectionRadioButton.Properties.Caption = resources.GetString("useListSelectionRadioButton.Properties.Caption");
        this.useListSelectionRadioButton.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        this.useListSelectionRadioButton.Properties.DisplayValueChecked = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueChecked");
        this.useListSelectionRadioButton.Properties.DisplayValueGrayed = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueGrayed");
        this.useListSelectionRadioButton.Properties.DisplayValueUnchecked = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueUnchecked");
        this.useListSelectionRadioButton.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("useListSelectionRadioButton.Properties.GlyphVerticalAlignment")));
        this.useListSelectionRadioButton.CheckedChanged += new System.EventHandler(this.useListSelectionRadioButton_CheckedChanged);
        // 
        // selectedTestCasesListFilterControl
        // 
        resources.ApplyResources(this.selectedTestCasesListFilterControl, "selectedTestCasesListFilterControl");
        this.selectedTestCasesListFilterControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectedTestCasesListFilterControl.Appearance.Font")));
        this.selectedTestCasesListFilterControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("selectedTestCasesListFilterControl.Appearance.FontSizeDelta")));
        this.selectedTestCasesListFilterControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("selectedTestCasesListFilterControl.Appearance.FontStyleDelta")));
        this.selectedTestCasesListFilterControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("selectedTestCasesListFilterControl.Appearance.GradientMode")));
        this.selectedTestCasesListFilterControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("selectedTestCasesListFilterControl.Appearance.Image")));
        this.selectedTestCasesListFilterControl.Appearance.Options.UseFont = true;
        this.selectedTestCasesListFilterControl.AutoInitialize = true;
        this.selectedTestCasesListFilterControl.CheckDependenciesTestCaseId = 0;
        this.selectedTestCasesListFilterControl.Name = "selectedTestCasesListFilterControl";
        this.selectedTestCasesListFilterControl.SelectionChanged += new System.EventHandler(this.selectedTestCasesListFilterControl_SelectionChanged);
        // 
        // selectedVariantsControl
        // 
        resources.ApplyResources(this.selectedVariantsControl, "selectedVariantsControl");
        this.selectedVariantsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectedVariantsControl.Appearance.Font")));
        this.selectedVariantsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("selectedVariantsControl.Appearance.FontSizeDelta")));
        this.selectedVariantsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("selectedVariantsControl.Appearance.FontStyleDelta")));
        this.selectedVariantsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("selectedVariantsControl.Appearance.GradientMode")));
        this.selectedVariantsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("selectedVariantsControl.Appearance.Image")));
        this.selectedVariantsControl.Appearance.Options.UseFont = true;
        this.selectedVariantsControl.Name = "selectedVariantsControl";
        this.selectedVariantsControl.CheckChanged += new System.EventHandler(this.selectedVariantsControl_CheckChanged);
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
        this.tabControl.SelectedTabPage = this.testUnitsAndCasesTabPage;
        this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.testUnitsAndCasesTabPage,
            this.testCasesListTabPage,
            this.variantsTabPage});
        // 
        // testUnitsAndCasesTabPage
        // 
        resources.ApplyResources(this.testUnitsAndCasesTabPage, "testUnitsAndCasesTabPage");
        this.testUnitsAndCasesTabPage.Controls.Add(this.selectedTestUnitsAndCasesControl);
        this.testUnitsAndCasesTabPage.Controls.Add(this.useTreeSelectionRadioButton);
        this.testUnitsAndCasesTabPage.Name = "testUnitsAndCasesTabPage";
        // 
        // testCasesListTabPage
        // 
        resources.ApplyResources(this.testCasesListTabPage, "testCasesListTabPage");
        this.testCasesListTabPage.Controls.Add(this.selectedTestCasesListFilterControl);
        this.testCasesListTabPage.Controls.Add(this.useListSelectionRadioButton);
        this.testCasesListTabPage.Name = "testCasesListTabPage";
        // 
        // variantsTabPage
        // 
        resources.ApplyResources(this.variantsTabPage, "variantsTabPage");
        this.variantsTabPage.Controls.Add(this.selectedVariantsControl);
        this.variantsTabPage.Name = "variantsTabPage";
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
        // TestUnitSelectionForm
        // 
        this.AcceptButton = this.buttonOK;
        resources.ApplyResources(this, "$this");
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("TestUnitSelectionForm.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("TestUnitSelectionForm.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("TestUnitSelectionForm.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("TestUnitSelectionForm.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.formBottomPanel1);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.MinimizeBox = false;
        this.Name = "TestUnitSelectionForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.testSuitSelectionForm_FormClosing);
        this.Load += new System.EventHandler(this.testSuitSelectionForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.useTreeSelectionRadioButton.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.useListSelectionRadioButton.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
        this.tabControl.ResumeLayout(false);
        this.testUnitsAndCasesTabPage.ResumeLayout(false);
        this.testCasesListTabPage.ResumeLayout(false);
        this.variantsTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        this.formBottomPanel1.ResumeLayout(false);
        this.InitializeSelectionLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Runs inside `InitializeComponent` before `ResumeLayout`, so the table panels are built while
    /// layout is still suspended. The radio row keeps its own height with 8 spacing, and the
    /// selection control fills the remaining space.
    /// </summary>
    void InitializeSelectionLayout()
    {
        this.tabControl.Dock = DockStyle.Fill;

        // Selection tabs use the two-frame pattern: the structural radio
        // switcher anchors top, the selection control fills the rest.
        this.selectionTreeTablePanel = PresetLayout.Content(this.testUnitsAndCasesTabPage, nameof(this.selectionTreeTablePanel), 16);
        PresetLayout.Row(this.selectionTreeTablePanel, this.useTreeSelectionRadioButton, false, 8);
        PresetLayout.Row(this.selectionTreeTablePanel, this.selectedTestUnitsAndCasesControl, true, 0);

        this.selectionListTablePanel = PresetLayout.Content(this.testCasesListTabPage, nameof(this.selectionListTablePanel), 16);
        PresetLayout.Row(this.selectionListTablePanel, this.useListSelectionRadioButton, false, 8);
        PresetLayout.Row(this.selectionListTablePanel, this.selectedTestCasesListFilterControl, true, 0);

        this.selectionVariantsTablePanel = PresetLayout.Content(this.variantsTabPage, nameof(this.selectionVariantsTablePanel), 16);
        PresetLayout.Row(this.selectionVariantsTablePanel, this.selectedVariantsControl, true, 0);

        PresetLayout.Footer(this.formBottomPanel1, typeof(TestUnitSelectionForm), this.buttonCancel, this.buttonOK);

        // Reassigned after `Footer` has placed the buttons. `CausesValidation` is false on Cancel
        // so it still closes the dialog when a field fails validation.
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.buttonCancel.CausesValidation = false;
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        // Runs after the base fill and decides once whether the variants page is kept in the tab
        // control.
        this.ShowVariants = this.DisplayTestCaseVariantsTab && this.ReadUseTestVariants();
    }

    private void testSuitSelectionForm_Load(object? sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            this._isInsideLoad = true;
            try
            {
                // Applies the start and minimum sizes with fallback values, and restores the
                // persisted window state through the callback.
                ResourceFormSize.ApplyStartAndMinimum(this, typeof(TestUnitSelectionForm),
                    new System.Drawing.Size(599, 549), new System.Drawing.Size(615, 588),
                    () => WinFormsPersistanceHelper.RestoreState(this));
                PresetLayout.RemeasureActions(this);

                this.CenterToParent();

                // The order matters here. Filling the lists sets `ShowVariants`, which `UpdateUI`
                // reads. The title markers are drawn last, once the check edits hold their final
                // state.
                this.InitiallyFillLists();
                this.FillItemToControls();
                this.UpdateUI();
                this.updateShownChecks();
            }
            finally
            {
                this._isInsideLoad = false;
            }
        }
    }

    private void buttonOK_Click(object? sender, EventArgs e)
    {
        // The OK button's `DialogResult` closes the dialog as OK, after which `SelectedItems`
        // returns the active control's selection.
        this.FillControlsToItem();
    }

    private void testSuitSelectionForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        // Window state is saved on every close, including Cancel.
        WinFormsPersistanceHelper.SaveState(this);
    }

    #endregion

    private void useTreeSelectionRadioButton_CheckedChanged(object? sender, EventArgs e)
    {
        this.handleSelectionTypeRadioButtonChanged(this.useTreeSelectionRadioButton, this.useListSelectionRadioButton);
    }

    private void useListSelectionRadioButton_CheckedChanged(object? sender, EventArgs e)
    {
        this.handleSelectionTypeRadioButtonChanged(this.useListSelectionRadioButton, this.useTreeSelectionRadioButton);
    }

    /// <summary>
    /// `rb1` is the edit whose state just changed. Checking it clears `rb2`, and the nested event
    /// this raises is skipped because of the guard. `UpdateUI` sits outside the guard, so it runs
    /// for both the outer and the nested call.
    /// </summary>
    private void handleSelectionTypeRadioButtonChanged(MyCheckEdit rb1, MyCheckEdit rb2)
    {
        if (!this._insideCheckChangeHandling)
        {
            this._insideCheckChangeHandling = true;
            try
            {
                if (rb1.Checked)
                {
                    rb2.Checked = false;
                }

                if (rb2.Checked)
                {
                    rb1.Checked = false;
                }

                this.updateShownChecks();
            }
            finally
            {
                this._insideCheckChangeHandling = false;
            }
        }

        this.UpdateUI();
    }

    private void updateShownChecks()
    {
        showCheck(this.testUnitsAndCasesTabPage, this.useTreeSelectionRadioButton);
        showCheck(this.testCasesListTabPage, this.useListSelectionRadioButton);
    }

    /// <summary>
    /// The trim strips spaces, asterisks, parentheses and bullets from both ends before appending
    /// the marker, so repeated calls never stack markers. For example, "Cases (•)" trims to "Cases"
    /// and becomes "Cases (•)" again when checked, or stays "Cases" when unchecked.
    /// </summary>
    private void showCheck(Control tabPage, MyCheckEdit radioButton)
    {
        tabPage.Text = tabPage.Text.Trim(' ', '*', '(', ')', '•');
        if (radioButton.Checked)
        {
            tabPage.Text = tabPage.Text + " (•)";
            radioButton.Properties.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
        }
        else
        {
            radioButton.Properties.Appearance.FontStyleDelta = System.Drawing.FontStyle.Regular;
        }
    }

    /// <summary>
    /// A real user selection in the tree makes the tree the active source. The check edit's handler
    /// then unchecks the list edit and refreshes the tab titles.
    /// </summary>
    private void selectedTestUnitsAndCasesControl_SelectionChanged(object? sender, EventArgs e)
    {
        if (!this._isInsideLoad)
        {
            this.useTreeSelectionRadioButton.Checked = true;
            this.UpdateUI();
        }
    }

    private void selectedTestCasesListFilterControl_SelectionChanged(object? sender, EventArgs e)
    {
        if (!this._isInsideLoad)
        {
            this.useListSelectionRadioButton.Checked = true;
            this.UpdateUI();
        }
    }

    /// <summary>
    /// These factory methods are called from `InitializeComponent` during this class's constructor,
    /// so an override runs before any derived constructor body has executed.
    /// </summary>
    protected virtual TestUnitSelectTreeControl CreateSelectionTree()
    {
        return new TestUnitSelectTreeControl();
    }

    protected virtual TestUnitSelectListChooserControl CreateSelectionList()
    {
        return new TestUnitSelectListChooserControl();
    }

    protected virtual TestCaseVariantsSequenceControlNew CreateSelectionVariants()
    {
        return new TestCaseVariantsSequenceControlNew();
    }

    /// <summary>
    /// Reads the project-wide flag from the current host; subclasses can override it to supply a
    /// different source.
    /// </summary>
    protected virtual bool ReadUseTestVariants()
    {
        return MainHost.Current.CurrentProject.Settings.UseTestVariants;
    }

    public override void UpdateUI()
    {
        base.UpdateUI();

        // For example, with 3 items checked in the active control and the variants tab shown, OK
        // is disabled when the variant collection has 0 entries. It is enabled when that
        // collection is null or holds at least one entry. With 0 checked items, OK is always
        // disabled.
        this.buttonOK.Enabled = this.selectControl.CheckCount > 0
                                && (!this.ShowVariants
                                    || this.selectedVariantsControl.SelectedVariantValues == null
                                    || this.selectedVariantsControl.SelectedVariantValues.Count > 0);
    }

    private void testSuitSelectControl1_NeedUpdateUI(object? sender, EventArgs e)
    {
        this.UpdateUI();
    }

    private void selectedVariantsControl_CheckChanged(object? sender, EventArgs e)
    {
        this.UpdateUI();
    }

    private void selectedTestCasesListFilterControl_NeedUpdateUI(object? sender, EventArgs e)
    {
        this.UpdateUI();
    }
}
