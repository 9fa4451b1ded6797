/*
 * A quick-edit dialog for one test case. On Load it restores the saved window state, applies DPI
 * metrics, builds tab visibility from project and user settings, and copies the item into the
 * controls. On OK it copies the controls back and persists the test case, any visited variants,
 * promoted attributes, variant selection and, when enabled, the review. The designer layout is
 * rebuilt into nested TablePanels inside a scrollable host. Size and content changes funnel into
 * one deferred measuring pass, guarded by two flags. Virtual Create*, Read*, Store* and Include*
 * hooks let a subclass replace child controls and data access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.App;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Reviews;
using SybeNix.Main.TestUnitsAndCases.TestCases;
using SybeNix.Main.TestUnitsAndCases.TestCases.Base;
using SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using SybeNix.Main.Tools;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick;

public class TestCaseQuickEditForm : BaseTestCaseEditForm
{
    /// <summary>
    /// Caption template captured from Text in InitiallyFillLists; updateTitle substitutes the title
    /// into it, so it must be set before the first title change is handled.
    /// </summary>
    private string _initialTitle;
    private IContainer components;
    private TablePanel quickEditorTablePanel;
    private MyXtraTabControl testCaseEditTabControl;
    private MyXtraTabPage tabPage1;
    private MyPanelControl tasksGroupBox;
    private MyPanelControl testCaseGroupBox;
    private HourMinuteDurationControl estimatedDurationControl;
    private MyTextEdit titleTextBox;
    private MyTextEdit testSuitTextBox;
    private MyLabelControl estimatedDurationLabel;
    private MyLabelControl titleLabel;
    private MyLabelControl label1;
    private MyXtraTabPage moreSettingsTab;
    private MyLabelControl labelControl1;
    private MyTextEdit tagsTextEdit;
    private CombinedHtmlOrMarkdownEditorControl descriptionControl;
    private MyXtraTabPage attachmentsTabPage;
    private AttachmentsControl attachmentsControl;
    private MyXtraTabPage attributesTabPage;
    private AttributesControl attributesControl;
    private MyXtraTabPage reviewTabPage;
    private ItemReviewControl testCaseReviewControl;
    private MyXtraTabPage informationTabPage;
    private ExtendedPropertyGridControl extendedPropertyGridControl1;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private TestCaseQuickRawGridControl quickGridControl;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem buttonMenuImport;
    private BarButtonItem buttonMenuLink;
    private FormBottomPanel formBottomPanel1;
    private MyXtraTabPage dependencyTabPage;
    private TestCaseDependencySelectControlNew testCaseDependencySelectControlNew;
    private TestCaseVariantsSelectControl variantsSelectControl;
    private PictureEdit variantsInfoPictureBox;
    private MyPanelControl variantPanelControl;
    private LineUserControl lineUserControl1;
    private MyPanelControl promotedAttributesGroupBox;
    private LineUserControl lineUserControl2;
    private PromotedAttributesControl promotedAttributesControl;
    private XtraScrollableControl _quickEditorScroll;
    private TablePanel _quickMetadataTable;
    private TablePanel _quickTasksTable;
    private TablePanel _quickFooterActions;
    /// <summary>
    /// Delegate returned by ResourceButtonSizes.Bind; null until InitializeQuickEditorFooter runs,
    /// hence the null-conditional call.
    /// </summary>
    private Action _remeasureQuickFooter;
    /// <summary>
    /// True while a deferred layout pass is posted but not yet run, so repeated triggers collapse
    /// into one pass.
    /// </summary>
    private bool _quickLayoutQueued;
    /// <summary>
    /// True during MeasureQuickEditorLayout, so size events raised by the measurement itself do not
    /// queue another pass.
    /// </summary>
    private bool _measuringQuickLayout;

    /// <summary>
    /// Copies the controls into the test case and persists it. Grid edits for the current variant
    /// are captured before the test case is stored, and the test case is stored before the queued
    /// variants, which are pointed at it. The pending set is then emptied, so a later call stores
    /// only variants queued again. The review is stored only when the project enables reviews.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();

        promotedAttributesControl.ValidateControl();

        TestCase.Title = titleTextBox.Text;
        // The images folder path and placeholder usage match those passed to SetRawText when
        // loading, so inline image references convert back consistently.
        TestCase.DescriptionRaw = descriptionControl.GetRawText(
            ReadQuickImagesPath(),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
        TestCase.EstimatedDuration = estimatedDurationControl.ValueTimeSpan;
        StoreQuickTags(tagsTextEdit.Text.Trim());

        // Captures the grid into the selected variant and queues it; variants left earlier were
        // queued by variantsSelectControl_SelectedIndexChanging.
        fillControlsToVariant();

        StoreQuickCase();

        foreach (var variant in _variantsToStore)
        {
            variant.TestCase = TestCase;
            StoreQuickVariant(variant);
        }
        _variantsToStore.Clear();

        promotedAttributesControl.Store();
        variantsSelectControl.FillControlsToItem();

        if (ReadQuickProjectSettings().ReviewSettings.EnableReview)
        {
            StoreQuickReview();
        }
    }

    /// <summary>
    /// Loads the test case into the controls. One ControlsAreWritable result sets the initial
    /// enabled state, and UpdateUI later narrows buttonOK further by requiring a title.
    /// </summary>
    protected override void FillItemToControls()
    {
        base.FillItemToControls();

        testSuitTextBox.Enabled =
            titleTextBox.Enabled =
            descriptionControl.Enabled =
            estimatedDurationControl.Enabled =
            attachmentsControl.Enabled =
            attributesControl.Enabled =
            buttonOK.Enabled =
            tagsTextEdit.Enabled = ControlsAreWritable(TestCase);

        testSuitTextBox.Text = ReadQuickParentPath();
        titleTextBox.Text = TestCase.Title;
        descriptionControl.SetRawText(
            TestCase.DescriptionRaw,
            ReadQuickImagesPath(),
            ReadQuickImagesUrl(),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
        estimatedDurationControl.ValueTimeSpan = TestCase.EstimatedDuration;

        fillVariantToControls();

        tagsTextEdit.Text = ReadQuickTags();

        attachmentsControl.Initialize(TestCase);
        attributesControl.Initialize(TestCase, promotedAttributesControl, true);
        // The three group boxes are handed to the promoted attributes editor together with the
        // test case; the string ends with the form's runtime type name.
        promotedAttributesControl.Initialize(
            promotedAttributesGroupBox,
            testCaseGroupBox,
            tasksGroupBox,
            true,
            TestCase,
            false,
            false,
            GetType().Name + " – Quick-Testfall.",
            null);
    }

    /// <summary>
    /// The variants, attachments and attributes controls raise these before an action that needs
    /// the test case persisted: the controls are copied and stored first, and StoreIfEmpty then
    /// runs as a further step.
    /// </summary>
    private void variantsSelectControl_NeedStoreTestCase(object sender, EventArgs e)
    {
        FillControlsToItem();
        StoreQuickCaseIfEmpty();
    }

    private void attachmentsControl_BeforeImport(object sender, EventArgs e)
    {
        FillControlsToItem();
        StoreQuickCaseIfEmpty();
    }

    private void attributesControl_BeforeNew(object sender, EventArgs e)
    {
        FillControlsToItem();
        StoreQuickCaseIfEmpty();
    }

    /// <summary>
    /// A set, so a variant visited several times before saving is stored once per save, as judged
    /// by the variant type's equality.
    /// </summary>
    private readonly HashSet<TestCaseVariant> _variantsToStore = new HashSet<TestCaseVariant>();
    /// <summary>
    /// Holds the logical metrics of the "quick" tables, captured once after the layout is built and
    /// reapplied by UpdateQuickEditorMetrics.
    /// </summary>
    private readonly LogicalMetrics _quickMetrics = new LogicalMetrics();

    /// <summary>
    /// Every tab page is added to the components container, so a page later removed from the tab
    /// control is still disposed with the form. Event hooks and the removal of the review and
    /// dependency tabs are skipped in design mode.
    /// </summary>
    public TestCaseQuickEditForm()
    {
        InitializeComponent();

        if (components == null)
        {
            components = new Container();
        }

        foreach (XtraTabPage page in testCaseEditTabControl.TabPages)
        {
            components.Add(page);
        }

        if (!DesignModeHelper.IsDesignMode)
        {
            attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
            attributesControl.BeforeNew += attributesControl_BeforeNew;
            variantsSelectControl.NeedStoreTestCase += variantsSelectControl_NeedStoreTestCase;

            var settings = ReadQuickProjectSettings();
            if (!settings.ReviewSettings.EnableReview)
            {
                testCaseEditTabControl.TabPages.Remove(reviewTabPage);
            }
            if (!settings.EnableTestCaseDependencies)
            {
                testCaseEditTabControl.TabPages.Remove(dependencyTabPage);
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected override bool WantSetGlobalIcon => false;

    /// <summary>
    /// Disposing the container also disposes the bar manager and all tab pages registered in the
    /// constructor.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the controls, several through virtual Create* hooks, applies the resource layout,
    /// and then replaces it via InitializeQuickEditorLayout. Because this runs from the
    /// constructor, a derived override of a Create* hook runs before the derived constructor body.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(TestCaseQuickEditForm));
        testCaseEditTabControl = new MyXtraTabControl();
        tabPage1 = new MyXtraTabPage();
        tasksGroupBox = new MyPanelControl();
        quickGridControl = CreateQuickGrid();
        variantPanelControl = new MyPanelControl();
        variantsSelectControl = CreateQuickVariants();
        lineUserControl1 = new LineUserControl();
        promotedAttributesGroupBox = new MyPanelControl();
        lineUserControl2 = new LineUserControl();
        promotedAttributesControl = CreateQuickPromotedAttributes();
        testCaseGroupBox = new MyPanelControl();
        estimatedDurationControl = new HourMinuteDurationControl();
        titleTextBox = new MyTextEdit();
        testSuitTextBox = new MyTextEdit();
        estimatedDurationLabel = new MyLabelControl();
        titleLabel = new MyLabelControl();
        label1 = new MyLabelControl();
        moreSettingsTab = new MyXtraTabPage();
        descriptionControl = (CombinedHtmlOrMarkdownEditorControl)CreateQuickDescription();
        labelControl1 = new MyLabelControl();
        tagsTextEdit = new MyTextEdit();
        attachmentsTabPage = new MyXtraTabPage();
        attachmentsControl = CreateQuickAttachments();
        attributesTabPage = new MyXtraTabPage();
        attributesControl = CreateQuickAttributes();
        reviewTabPage = new MyXtraTabPage();
        testCaseReviewControl = CreateQuickReview();
        informationTabPage = new MyXtraTabPage();
        extendedPropertyGridControl1 = new ExtendedPropertyGridControl();
        dependencyTabPage = new MyXtraTabPage();
        testCaseDependencySelectControlNew = CreateQuickDependencies();
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        barManager = new BarManager(components);
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        buttonMenuImport = new BarButtonItem();
        buttonMenuLink = new BarButtonItem();
        formBottomPanel1 = new FormBottomPanel();
        variantsInfoPictureBox = new PictureEdit();
        ((ISupportInitialize)testCaseEditTabControl).BeginInit();
        testCaseEditTabControl.SuspendLayout();
        tabPage1.SuspendLayout();
        ((ISupportInitialize)tasksGroupBox).BeginInit();
        tasksGroupBox.SuspendLayout();
        ((ISupportInitialize)variantPanelControl).BeginInit();
        variantPanelControl.SuspendLayout();
        ((ISupportInitialize)promotedAttributesGroupBox).BeginInit();
        promotedAttributesGroupBox.SuspendLayout();
        ((ISupportInitialize)testCaseGroupBox).BeginInit();
        testCaseGroupBox.SuspendLayout();
        ((ISupportInitialize)titleTextBox.Properties).BeginInit();
        ((ISupportInitialize)testSuitTextBox.Properties).BeginInit();
        moreSettingsTab.SuspendLayout();
        ((ISupportInitialize)tagsTextEdit.Properties).BeginInit();
        attachmentsTabPage.SuspendLayout();
        attributesTabPage.SuspendLayout();
        reviewTabPage.SuspendLayout();
        informationTabPage.SuspendLayout();
        dependencyTabPage.SuspendLayout();
        ((ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        ((ISupportInitialize)variantsInfoPictureBox.Properties).BeginInit();
        SuspendLayout();
        // 
        // testCaseEditTabControl
        // 
        testCaseEditTabControl.AppearancePage.Header.Font = (Font)resources.GetObject("testCaseEditTabControl.AppearancePage.Header.Font");
        testCaseEditTabControl.AppearancePage.Header.Options.UseFont = true;
        resources.ApplyResources(testCaseEditTabControl, "testCaseEditTabControl");
        testCaseEditTabControl.Name = "testCaseEditTabControl";
        testCaseEditTabControl.SelectedTabPage = tabPage1;
        testCaseEditTabControl.TabPages.AddRange(new XtraTabPage[]
        {
            tabPage1,
            moreSettingsTab,
            attachmentsTabPage,
            attributesTabPage,
            reviewTabPage,
            informationTabPage,
            dependencyTabPage
        });
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(tasksGroupBox);
        tabPage1.Controls.Add(variantPanelControl);
        tabPage1.Controls.Add(promotedAttributesGroupBox);
        tabPage1.Controls.Add(testCaseGroupBox);
        tabPage1.Name = "tabPage1";
        resources.ApplyResources(tabPage1, "tabPage1");
        // 
        // tasksGroupBox
        // 
        tasksGroupBox.BorderStyle = BorderStyles.NoBorder;
        tasksGroupBox.Controls.Add(quickGridControl);
        resources.ApplyResources(tasksGroupBox, "tasksGroupBox");
        tasksGroupBox.Name = "tasksGroupBox";
        // 
        // quickGridControl
        // 
        quickGridControl.Appearance.BackColor = Color.Transparent;
        quickGridControl.Appearance.Font = (Font)resources.GetObject("quickGridControl.Appearance.Font");
        quickGridControl.Appearance.Options.UseBackColor = true;
        quickGridControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(quickGridControl, "quickGridControl");
        quickGridControl.Name = "quickGridControl";
        // 
        // variantPanelControl
        // 
        variantPanelControl.BorderStyle = BorderStyles.NoBorder;
        variantPanelControl.Controls.Add(variantsSelectControl);
        variantPanelControl.Controls.Add(lineUserControl1);
        resources.ApplyResources(variantPanelControl, "variantPanelControl");
        variantPanelControl.Name = "variantPanelControl";
        // 
        // variantsSelectControl
        // 
        variantsSelectControl.AllowEdit = false;
        variantsSelectControl.AllowPreset = false;
        variantsSelectControl.Appearance.Font = (Font)resources.GetObject("variantsSelectControl.Appearance.Font");
        variantsSelectControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(variantsSelectControl, "variantsSelectControl");
        variantsSelectControl.Name = "variantsSelectControl";
        variantsSelectControl.SelectedIndexChanging += variantsSelectControl_SelectedIndexChanging;
        variantsSelectControl.SelectedIndexChanged += variantsSelectControl_SelectedIndexChanged;
        // 
        // lineUserControl1
        // 
        lineUserControl1.Appearance.Font = (Font)resources.GetObject("lineUserControl1.Appearance.Font");
        lineUserControl1.Appearance.Options.UseFont = true;
        resources.ApplyResources(lineUserControl1, "lineUserControl1");
        lineUserControl1.Name = "lineUserControl1";
        lineUserControl1.TabStop = false;
        // 
        // promotedAttributesGroupBox
        // 
        promotedAttributesGroupBox.BorderStyle = BorderStyles.NoBorder;
        promotedAttributesGroupBox.Controls.Add(lineUserControl2);
        promotedAttributesGroupBox.Controls.Add(promotedAttributesControl);
        resources.ApplyResources(promotedAttributesGroupBox, "promotedAttributesGroupBox");
        promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
        // 
        // lineUserControl2
        // 
        lineUserControl2.Appearance.Font = (Font)resources.GetObject("lineUserControl2.Appearance.Font");
        lineUserControl2.Appearance.Options.UseFont = true;
        resources.ApplyResources(lineUserControl2, "lineUserControl2");
        lineUserControl2.Name = "lineUserControl2";
        lineUserControl2.TabStop = false;
        // 
        // promotedAttributesControl
        // 
        resources.ApplyResources(promotedAttributesControl, "promotedAttributesControl");
        promotedAttributesControl.Appearance.Font = (Font)resources.GetObject("promotedAttributesControl.Appearance.Font");
        promotedAttributesControl.Appearance.Options.UseFont = true;
        promotedAttributesControl.ItemToEdit = null;
        promotedAttributesControl.Name = "promotedAttributesControl";
        // 
        // testCaseGroupBox
        // 
        testCaseGroupBox.BorderStyle = BorderStyles.NoBorder;
        testCaseGroupBox.Controls.Add(estimatedDurationControl);
        testCaseGroupBox.Controls.Add(titleTextBox);
        testCaseGroupBox.Controls.Add(testSuitTextBox);
        testCaseGroupBox.Controls.Add(estimatedDurationLabel);
        testCaseGroupBox.Controls.Add(titleLabel);
        testCaseGroupBox.Controls.Add(label1);
        resources.ApplyResources(testCaseGroupBox, "testCaseGroupBox");
        testCaseGroupBox.Name = "testCaseGroupBox";
        // 
        // estimatedDurationControl
        // 
        estimatedDurationControl.Appearance.Font = (Font)resources.GetObject("estimatedDurationControl.Appearance.Font");
        estimatedDurationControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(estimatedDurationControl, "estimatedDurationControl");
        estimatedDurationControl.Name = "estimatedDurationControl";
        estimatedDurationControl.ValueTimeSpan = TimeSpan.Parse("00:00:00");
        // 
        // titleTextBox
        // 
        resources.ApplyResources(titleTextBox, "titleTextBox");
        titleTextBox.Bold = false;
        titleTextBox.Name = "titleTextBox";
        titleTextBox.Properties.Appearance.Font = (Font)resources.GetObject("titleTextBox.Properties.Appearance.Font");
        titleTextBox.Properties.Appearance.Options.UseFont = true;
        titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
        titleTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank");
        titleTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral");
        titleTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders");
        titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
        titleTextBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
        titleTextBox.TextChanged += titleTextBox_TextChanged;
        // 
        // testSuitTextBox
        // 
        resources.ApplyResources(testSuitTextBox, "testSuitTextBox");
        testSuitTextBox.Bold = false;
        testSuitTextBox.Name = "testSuitTextBox";
        testSuitTextBox.Properties.Appearance.Font = (Font)resources.GetObject("testSuitTextBox.Properties.Appearance.Font");
        testSuitTextBox.Properties.Appearance.Options.UseFont = true;
        testSuitTextBox.Properties.AutoHeight = (bool)resources.GetObject("testSuitTextBox.Properties.AutoHeight");
        testSuitTextBox.Properties.Mask.EditMask = resources.GetString("testSuitTextBox.Properties.Mask.EditMask");
        testSuitTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("testSuitTextBox.Properties.Mask.IgnoreMaskBlank");
        testSuitTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("testSuitTextBox.Properties.Mask.SaveLiteral");
        testSuitTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("testSuitTextBox.Properties.Mask.ShowPlaceHolders");
        testSuitTextBox.Properties.NullValuePrompt = resources.GetString("testSuitTextBox.Properties.NullValuePrompt");
        testSuitTextBox.Properties.ReadOnly = true;
        testSuitTextBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
        testSuitTextBox.TabStop = false;
        // 
        // estimatedDurationLabel
        // 
        estimatedDurationLabel.Appearance.Font = (Font)resources.GetObject("estimatedDurationLabel.Appearance.Font");
        estimatedDurationLabel.Appearance.Options.UseFont = true;
        resources.ApplyResources(estimatedDurationLabel, "estimatedDurationLabel");
        estimatedDurationLabel.Name = "estimatedDurationLabel";
        // 
        // titleLabel
        // 
        titleLabel.Appearance.Font = (Font)resources.GetObject("titleLabel.Appearance.Font");
        titleLabel.Appearance.Options.UseFont = true;
        resources.ApplyResources(titleLabel, "titleLabel");
        titleLabel.Name = "titleLabel";
        // 
        // label1
        // 
        label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
        label1.Appearance.Options.UseFont = true;
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // moreSettingsTab
        // 
        moreSettingsTab.Controls.Add(descriptionControl);
        moreSettingsTab.Controls.Add(labelControl1);
        moreSettingsTab.Controls.Add(tagsTextEdit);
        moreSettingsTab.Name = "moreSettingsTab";
        resources.ApplyResources(moreSettingsTab, "moreSettingsTab");
        // 
        // descriptionControl
        // 
        descriptionControl.BackColor = SystemColors.ControlDark;
        resources.ApplyResources(descriptionControl, "descriptionControl");
        descriptionControl.Name = "descriptionControl";
        // 
        // labelControl1
        // 
        labelControl1.Appearance.Font = (Font)resources.GetObject("labelControl1.Appearance.Font");
        labelControl1.Appearance.Options.UseFont = true;
        resources.ApplyResources(labelControl1, "labelControl1");
        labelControl1.Name = "labelControl1";
        // 
        // tagsTextEdit
        // 
        tagsTextEdit.Bold = false;
        resources.ApplyResources(tagsTextEdit, "tagsTextEdit");
        tagsTextEdit.Name = "tagsTextEdit";
        tagsTextEdit.Properties.Appearance.Font = (Font)resources.GetObject("tagsTextEdit.Properties.Appearance.Font");
        tagsTextEdit.Properties.Appearance.Options.UseFont = true;
        tagsTextEdit.Properties.AutoHeight = (bool)resources.GetObject("tagsTextEdit.Properties.AutoHeight");
        tagsTextEdit.Properties.Mask.EditMask = resources.GetString("tagsTextEdit.Properties.Mask.EditMask");
        tagsTextEdit.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("tagsTextEdit.Properties.Mask.IgnoreMaskBlank");
        tagsTextEdit.Properties.Mask.SaveLiteral = (bool)resources.GetObject("tagsTextEdit.Properties.Mask.SaveLiteral");
        tagsTextEdit.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("tagsTextEdit.Properties.Mask.ShowPlaceHolders");
        tagsTextEdit.Properties.NullValuePrompt = resources.GetString("tagsTextEdit.Properties.NullValuePrompt");
        tagsTextEdit.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
        // 
        // attachmentsTabPage
        // 
        attachmentsTabPage.Controls.Add(attachmentsControl);
        attachmentsTabPage.Name = "attachmentsTabPage";
        resources.ApplyResources(attachmentsTabPage, "attachmentsTabPage");
        // 
        // attachmentsControl
        // 
        attachmentsControl.AllowEdit = true;
        attachmentsControl.AllowImport = true;
        attachmentsControl.Appearance.Font = (Font)resources.GetObject("attachmentsControl.Appearance.Font");
        attachmentsControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(attachmentsControl, "attachmentsControl");
        attachmentsControl.Name = "attachmentsControl";
        // 
        // attributesTabPage
        // 
        attributesTabPage.Controls.Add(attributesControl);
        attributesTabPage.Name = "attributesTabPage";
        resources.ApplyResources(attributesTabPage, "attributesTabPage");
        // 
        // attributesControl
        // 
        attributesControl.AllowEdit = true;
        attributesControl.AllowNew = true;
        attributesControl.Appearance.Font = (Font)resources.GetObject("attributesControl.Appearance.Font");
        attributesControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(attributesControl, "attributesControl");
        attributesControl.Name = "attributesControl";
        // 
        // reviewTabPage
        // 
        reviewTabPage.Controls.Add(testCaseReviewControl);
        reviewTabPage.Name = "reviewTabPage";
        resources.ApplyResources(reviewTabPage, "reviewTabPage");
        // 
        // testCaseReviewControl
        // 
        testCaseReviewControl.Appearance.Font = (Font)resources.GetObject("testCaseReviewControl.Appearance.Font");
        testCaseReviewControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(testCaseReviewControl, "testCaseReviewControl");
        testCaseReviewControl.Name = "testCaseReviewControl";
        // 
        // informationTabPage
        // 
        informationTabPage.Controls.Add(extendedPropertyGridControl1);
        informationTabPage.Name = "informationTabPage";
        resources.ApplyResources(informationTabPage, "informationTabPage");
        // 
        // extendedPropertyGridControl1
        // 
        extendedPropertyGridControl1.Appearance.Font = (Font)resources.GetObject("extendedPropertyGridControl1.Appearance.Font");
        extendedPropertyGridControl1.Appearance.Options.UseFont = true;
        resources.ApplyResources(extendedPropertyGridControl1, "extendedPropertyGridControl1");
        extendedPropertyGridControl1.Name = "extendedPropertyGridControl1";
        extendedPropertyGridControl1.ShowCategories = true;
        // 
        // dependencyTabPage
        // 
        dependencyTabPage.Controls.Add(testCaseDependencySelectControlNew);
        dependencyTabPage.Name = "dependencyTabPage";
        resources.ApplyResources(dependencyTabPage, "dependencyTabPage");
        // 
        // testCaseDependencySelectControlNew
        // 
        testCaseDependencySelectControlNew.Appearance.Font = (Font)resources.GetObject("testCaseDependencySelectControlNew.Appearance.Font");
        testCaseDependencySelectControlNew.Appearance.Options.UseFont = true;
        resources.ApplyResources(testCaseDependencySelectControlNew, "testCaseDependencySelectControlNew");
        testCaseDependencySelectControlNew.Name = "testCaseDependencySelectControlNew";
        testCaseDependencySelectControlNew.SelectedItem = null;
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        buttonCancel.Click += buttonCancel_Click;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new BarItem[]
        {
            buttonMenuImport,
            buttonMenuLink
        });
        barManager.MaxItemId = 2;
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
        // buttonMenuImport
        // 
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        formBottomPanel1.Controls.Add(variantsInfoPictureBox);
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // variantsInfoPictureBox
        // 
        resources.ApplyResources(variantsInfoPictureBox, "variantsInfoPictureBox");
        SemanticIcons.ConfigureIndicator(variantsInfoPictureBox);
        SemanticIcons.Apply(variantsInfoPictureBox, "information", 16);
        variantsInfoPictureBox.BackColor = Color.Transparent;
        variantsInfoPictureBox.Cursor = Cursors.Hand;
        variantsInfoPictureBox.Name = "variantsInfoPictureBox";
        variantsInfoPictureBox.TabStop = false;
        variantsInfoPictureBox.Click += variantsInfoPictureBox_Click;
        // 
        // TestCaseQuickEditForm
        // 
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(testCaseEditTabControl);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        IconOptions.Icon = (Icon)resources.GetObject("TestCaseQuickEditForm.IconOptions.Icon");
        MinimizeBox = false;
        Name = "TestCaseQuickEditForm";
        FormClosing += testCaseQuickEditForm_FormClosing;
        Load += testCaseQuickEditForm_Load;
        Shown += testCaseQuickEditForm_Shown;
        ((ISupportInitialize)testCaseEditTabControl).EndInit();
        testCaseEditTabControl.ResumeLayout(false);
        tabPage1.ResumeLayout(false);
        ((ISupportInitialize)tasksGroupBox).EndInit();
        tasksGroupBox.ResumeLayout(false);
        ((ISupportInitialize)variantPanelControl).EndInit();
        variantPanelControl.ResumeLayout(false);
        ((ISupportInitialize)promotedAttributesGroupBox).EndInit();
        promotedAttributesGroupBox.ResumeLayout(false);
        ((ISupportInitialize)testCaseGroupBox).EndInit();
        testCaseGroupBox.ResumeLayout(false);
        testCaseGroupBox.PerformLayout();
        ((ISupportInitialize)titleTextBox.Properties).EndInit();
        ((ISupportInitialize)testSuitTextBox.Properties).EndInit();
        moreSettingsTab.ResumeLayout(false);
        moreSettingsTab.PerformLayout();
        ((ISupportInitialize)tagsTextEdit.Properties).EndInit();
        attachmentsTabPage.ResumeLayout(false);
        attributesTabPage.ResumeLayout(false);
        reviewTabPage.ResumeLayout(false);
        informationTabPage.ResumeLayout(false);
        dependencyTabPage.ResumeLayout(false);
        ((ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        formBottomPanel1.PerformLayout();
        ((ISupportInitialize)variantsInfoPictureBox.Properties).EndInit();
        ResumeLayout(false);
        PerformLayout();

        InitializeQuickEditorLayout();
    }

    /// <summary>
    /// The Create* hooks below return the controls that InitializeComponent places into the form.
    /// </summary>
    protected virtual TestCaseQuickRawGridControl CreateQuickGrid()
    {
        return new TestCaseQuickRawGridControl();
    }

    protected virtual TestCaseVariantsSelectControl CreateQuickVariants()
    {
        return new TestCaseVariantsSelectControl();
    }

    protected virtual PromotedAttributesControl CreateQuickPromotedAttributes()
    {
        return new PromotedAttributesControl();
    }

    /// <summary>
    /// InitializeComponent casts this result to CombinedHtmlOrMarkdownEditorControl, so an override
    /// must return that type or a subclass, or construction throws InvalidCastException.
    /// </summary>
    protected virtual Control CreateQuickDescription()
    {
        return new CombinedHtmlOrMarkdownEditorControl();
    }

    protected virtual AttachmentsControl CreateQuickAttachments()
    {
        return new AttachmentsControl();
    }

    protected virtual AttributesControl CreateQuickAttributes()
    {
        return new AttributesControl();
    }

    protected virtual ItemReviewControl CreateQuickReview()
    {
        return new ItemReviewControl();
    }

    protected virtual TestCaseDependencySelectControlNew CreateQuickDependencies()
    {
        return new TestCaseDependencySelectControlNew();
    }

    /// <summary>
    /// Called from Load before FillItemToControls. It drops tabs by settings, sets the visibility
    /// of the duration editor, binds the information grid when its page is kept, initializes the
    /// variants and dependencies, and queues a layout pass.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        // The resource caption is kept as a template containing the {TestCaseTitle} placeholder
        // for updateTitle.
        _initialTitle = Text;

        var settings = ReadQuickProjectSettings();

        if (ReadUseSimpleQuickDialogs())
        {
            testCaseEditTabControl.TabPages.Remove(moreSettingsTab);
        }

        if (!ReadUseQuickVariants())
        {
            variantPanelControl.Visible = false;
        }

        // The same condition drives row 2 of the metadata table in MeasureQuickEditorLayout; both
        // must change together.
        estimatedDurationLabel.Visible =
            estimatedDurationControl.Visible =
                settings.UseTestingTimer && settings.ShowTestCaseAdvancedFields;

        IncludeQuickAttributesPage();

        if (settings.ReviewSettings.EnableReview)
        {
            InitializeQuickReview();
        }
        else
        {
            testCaseEditTabControl.TabPages.Remove(reviewTabPage);
        }

        // The information grid is bound only when the check returns true.
        if (IncludeQuickInformationPage())
        {
            BindQuickInformation();
        }

        variantsSelectControl.Initialize(TestCase, VariantToSelect);
        testCaseDependencySelectControlNew.Initialize(TestCase);

        QueueQuickEditorLayout();
    }

    /// <summary>
    /// Rebuilds the first tab as a scroll host holding quickEditorTablePanel with three rows:
    /// metadata (0), promoted attributes (1) and tasks (2, stretched). The tasks box holds a table
    /// with variants (0) and the grid (1). Row indexes used by MeasureQuickEditorLayout depend on
    /// this order.
    /// </summary>
    private void InitializeQuickEditorLayout()
    {
        Padding = Padding.Empty;

        foreach (var control in new Control[]
                 {
                     testCaseGroupBox, tasksGroupBox, promotedAttributesGroupBox, variantPanelControl,
                     variantsSelectControl
                 })
        {
            control.Padding = Padding.Empty;
        }

        foreach (XtraTabPage page in testCaseEditTabControl.TabPages)
        {
            page.Padding = Padding.Empty;
        }

        testCaseEditTabControl.Dock = DockStyle.Fill;
        testCaseEditTabControl.TabIndex = 0;

        _quickEditorScroll = new XtraScrollableControl
        {
            Name = "quickEditorScroll",
            Dock = DockStyle.Fill,
            AutoScroll = true
        };
        tabPage1.Controls.Add(_quickEditorScroll);

        // Docked top and not auto-sized: MeasureQuickEditorLayout sets its height explicitly.
        quickEditorTablePanel = CreateQuickTable("quickEditorTablePanel", false, true, new Padding(16));
        _quickEditorScroll.Controls.Add(quickEditorTablePanel);
        AddQuickRow(quickEditorTablePanel, testCaseGroupBox, 0, false, new Padding(0, 0, 0, 12));
        AddQuickRow(quickEditorTablePanel, promotedAttributesGroupBox, 1, false, new Padding(0, 0, 0, 12));
        AddQuickRow(quickEditorTablePanel, tasksGroupBox, 2, true, Padding.Empty);

        // Two columns: an auto-sized label column and an editor column that takes the remaining
        // width.
        _quickMetadataTable = CreateQuickTable("quickMetadataTable", true, true, Padding.Empty);
        _quickMetadataTable.Columns.Clear();
        _quickMetadataTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        _quickMetadataTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        FitQuickPanel(testCaseGroupBox, _quickMetadataTable);

        // Row order fixes indexes 0 to 2; row 2 is the duration row that MeasureQuickEditorLayout
        // shows or hides.
        var metadataRows = new (Control Label, Control Editor)[]
        {
            (label1, testSuitTextBox),
            (titleLabel, titleTextBox),
            (estimatedDurationLabel, estimatedDurationControl)
        };
        for (var row = 0; row < metadataRows.Length; row++)
        {
            _quickMetadataTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(_quickMetadataTable, metadataRows[row].Label, row, 0, new Padding(0, 0, 6, 8));
            DialogTableLayout.AddCell(_quickMetadataTable, metadataRows[row].Editor, row, 1, new Padding(0, 0, 2, 8));
        }

        // Row 3 holds the separator line, spanning both columns.
        _quickMetadataTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        DialogTableLayout.AddCell(_quickMetadataTable, lineUserControl1, 3, 0, new Padding(0, 0, 2, 0));
        _quickMetadataTable.SetColumnSpan(lineUserControl1, 2);

        estimatedDurationControl.Dock = DockStyle.Fill;
        estimatedDurationControl.AutoSize = true;
        testSuitTextBox.Properties.AutoHeight = tagsTextEdit.Properties.AutoHeight = true;

        FitQuickPromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2, "quickPromotedTable");

        _quickTasksTable = CreateQuickTable("quickTasksTable", false, false, Padding.Empty);
        tasksGroupBox.Controls.Add(_quickTasksTable);
        AddQuickRow(_quickTasksTable, variantPanelControl, 0, false, new Padding(0, 0, 0, 12));
        AddQuickRow(_quickTasksTable, quickGridControl, 1, true, Padding.Empty);

        var variantTable = CreateQuickTable("quickVariantTable", false, true, Padding.Empty);
        AddQuickRow(variantTable, variantsSelectControl, 0, false, Padding.Empty);
        FitQuickPanel(variantPanelControl, variantTable);
        variantsSelectControl.AutoSize = true;

        // Hooks are attached recursively so content these controls add later also triggers a
        // relayout.
        ObserveQuickPromotedContent(promotedAttributesControl);
        ObserveQuickPromotedContent(variantsSelectControl);

        var descriptionTable = CreateQuickTable("quickDescriptionTable", false, false, new Padding(16));
        moreSettingsTab.Controls.Add(descriptionTable);
        AddQuickRow(descriptionTable, descriptionControl, 0, true, Padding.Empty);
        AddQuickRow(descriptionTable, labelControl1, 1, false, Padding.Empty);
        AddQuickRow(descriptionTable, tagsTextEdit, 2, false, Padding.Empty);

        // These controls fill their tab pages, and their size limits are cleared so the pages
        // alone decide their size.
        foreach (var control in new Control[]
                 {
                     attachmentsControl, attributesControl, testCaseReviewControl, extendedPropertyGridControl1,
                     testCaseDependencySelectControlNew
                 })
        {
            control.Dock = DockStyle.Fill;
            control.MinimumSize = control.MaximumSize = Size.Empty;
        }

        InitializeQuickEditorFooter();

        // Every trigger only queues a pass; QueueQuickEditorLayout collapses repeats into one.
        _quickEditorScroll.SizeChanged += (_, _) => QueueQuickEditorLayout();
        _quickEditorScroll.HandleCreated += (_, _) => QueueQuickEditorLayout();
        tabPage1.VisibleChanged += (_, _) => QueueQuickEditorLayout();

        foreach (var control in new Control[]
                 {
                     testCaseGroupBox, promotedAttributesGroupBox, variantPanelControl, variantsSelectControl
                 })
        {
            control.SizeChanged += (_, _) => QueueQuickEditorLayout();
            control.VisibleChanged += (_, _) => QueueQuickEditorLayout();
        }

        foreach (var label in new[] { label1, titleLabel, estimatedDurationLabel, labelControl1 })
        {
            label.TextChanged += (_, _) => QueueQuickEditorLayout();
            label.Appearance.Changed += (_, _) => QueueQuickEditorLayout();
        }

        FormBorderStyle = FormBorderStyle.Sizable;
        // The predicate selects tables whose names start with "quick", which every TablePanel
        // created in this file does.
        _quickMetrics.Capture(this, table => table.Name.StartsWith("quick", StringComparison.Ordinal));
        UpdateQuickEditorMetrics();
    }

    /// <summary>
    /// Builds a table with a single full-width column. top docks it to the top so its height comes
    /// from content or explicit measuring, and otherwise it fills its parent.
    /// </summary>
    private static TablePanel CreateQuickTable(string name, bool autoSize, bool top, Padding padding)
    {
        var table = new TablePanel
        {
            Name = name,
            UseSkinIndents = false,
            Dock = top ? DockStyle.Top : DockStyle.Fill,
            AutoSize = autoSize,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = padding,
            Margin = Padding.Empty
        };
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        return table;
    }

    /// <summary>
    /// A stretched row is Relative 100 and takes the leftover height; any other row is auto-sized.
    /// row must equal the index of the row just added.
    /// </summary>
    private static void AddQuickRow(TablePanel table, Control child, int row, bool stretch, Padding margin)
    {
        table.Rows.Add(new TablePanelRow(
            stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize,
            stretch ? 100 : 1));
        DialogTableLayout.AddCell(table, child, row, 0, margin);
    }

    /// <summary>
    /// Keeps the panel's height equal to its table's height on every later resize, and syncs it
    /// once now after forcing a layout.
    /// </summary>
    private static void FitQuickPanel(Control panel, TablePanel table)
    {
        panel.Controls.Add(table);
        table.SizeChanged += (_, _) => panel.Height = table.Height;
        table.PerformLayout();
        panel.Height = table.Height;
    }

    /// <summary>
    /// Two rows: the editor with an 8 px bottom gap, then the separator line.
    /// </summary>
    private static void FitQuickPromotedPanel(Control panel, Control editor, Control line, string name)
    {
        var table = CreateQuickTable(name, false, true, Padding.Empty);
        AddQuickRow(table, editor, 0, false, new Padding(0, 0, 0, 8));
        AddQuickRow(table, line, 1, false, Padding.Empty);
        FitQuickPanel(panel, table);
    }

    /// <summary>
    /// Walks the control and all current descendants, attaching ControlAdded to each so newly added
    /// children are walked too; labels also relayout on text or appearance changes.
    /// </summary>
    private void ObserveQuickPromotedContent(Control control)
    {
        control.ControlAdded += (_, e) =>
        {
            ObserveQuickPromotedContent(e.Control);
            QueueQuickEditorLayout();
        };

        if (control is LabelControl label)
        {
            label.TextChanged += (_, _) => QueueQuickEditorLayout();
            label.Appearance.Changed += (_, _) => QueueQuickEditorLayout();
        }

        foreach (Control child in control.Controls)
        {
            ObserveQuickPromotedContent(child);
        }
    }

    /// <summary>
    /// Does nothing until the footer table exists. Logical pixels are scaled to the current DPI;
    /// for example 12 becomes 18 at 144 DPI. The button sizes are then remeasured.
    /// </summary>
    private void ApplyQuickFooterMetrics()
    {
        if (_quickFooterActions == null)
        {
            return;
        }

        formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
        buttonOK.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
        buttonCancel.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
        variantsInfoPictureBox.Margin = new Padding(0, LogicalToDeviceUnits(6), LogicalToDeviceUnits(12), 0);
        _remeasureQuickFooter?.Invoke();
    }

    /// <summary>
    /// The footer is a one-row table: info icon, a stretching spacer column, OK and Cancel, so the
    /// buttons stay right-aligned while the icon stays left.
    /// </summary>
    private void InitializeQuickEditorFooter()
    {
        formBottomPanel1.Dock = DockStyle.Bottom;
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        formBottomPanel1.CausesValidation = false;
        formBottomPanel1.TabIndex = 1;

        var actions = new TablePanel
        {
            Name = "quickEditorActions",
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            UseSkinIndents = false,
            CausesValidation = false,
            Margin = Padding.Empty,
            Padding = Padding.Empty,
            BackColor = Color.Transparent
        };
        actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        actions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        _quickFooterActions = actions;

        DialogTableLayout.AddCell(actions, variantsInfoPictureBox, 0, 0, Padding.Empty);
        variantsInfoPictureBox.Dock = DockStyle.None;
        variantsInfoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        VariantInformationPicture.Configure(variantsInfoPictureBox);

        DialogTableLayout.AddCell(actions, buttonOK, 0, 2, Padding.Empty);
        DialogTableLayout.AddCell(actions, buttonCancel, 0, 3, Padding.Empty);
        formBottomPanel1.Controls.Add(actions);

        foreach (var button in new[] { buttonOK, buttonCancel })
        {
            button.Dock = DockStyle.Top;
            button.AutoSize = true;
        }

        _remeasureQuickFooter = ResourceButtonSizes.Bind(
            typeof(TestCaseQuickEditForm),
            new SimpleButton[] { buttonOK, buttonCancel },
            true,
            true);

        buttonOK.TabIndex = 0;
        buttonCancel.TabIndex = 1;
        // Cancel does not trigger validation, so the dialog can close while an editor holds
        // invalid input.
        buttonCancel.CausesValidation = false;

        variantsInfoPictureBox.VisibleChanged += (_, _) => actions.PerformLayout();

        AcceptButton = buttonOK;
        CancelButton = buttonCancel;

        ApplyQuickFooterMetrics();
        DialogTableLayout.ConfigureDialogTabFrames(this);
    }

    /// <summary>
    /// Posts at most one layout pass. It returns when there is no handle yet (BeginInvoke needs
    /// one), during disposal, when a pass is already queued or measuring, or before the layout is
    /// built. The posted pass clears the queued flag first and skips when the first tab is hidden;
    /// tabPage1.VisibleChanged queues it again once visible.
    /// </summary>
    private void QueueQuickEditorLayout()
    {
        if (!IsHandleCreated || IsDisposed || Disposing || _quickLayoutQueued || _measuringQuickLayout ||
            quickEditorTablePanel == null)
        {
            return;
        }

        _quickLayoutQueued = true;
        BeginInvoke(new Action(() =>
        {
            _quickLayoutQueued = false;
            if (IsDisposed || Disposing || !tabPage1.Visible)
            {
                return;
            }

            _measuringQuickLayout = true;
            try
            {
                MeasureQuickEditorLayout();
            }
            finally
            {
                _measuringQuickLayout = false;
            }
        }));
    }

    /// <summary>
    /// Sets row visibility, aligns the label widths shared by the three editors, sizes each panel
    /// from its content's preferred height, and then sizes the outer table so the grid gets the
    /// remaining space or the host scrolls.
    /// </summary>
    private void MeasureQuickEditorLayout()
    {
        var settings = ReadQuickProjectSettings();
        _quickMetadataTable.Rows[2].Visible = settings.UseTestingTimer && settings.ShowTestCaseAdvancedFields;

        // The promoted row appears only if the editor does not ask to hide and reports a positive
        // preferred height at the current width; a width of at least 1 avoids measuring at 0.
        quickEditorTablePanel.Rows[1].Visible =
            !promotedAttributesControl.WantHide &&
            promotedAttributesControl.GetPreferredSize(
                new Size(Math.Max(1, promotedAttributesGroupBox.Width), 0)).Height > 0;

        _quickTasksTable.Rows[0].Visible = ReadUseQuickVariants();
        variantPanelControl.Visible = ReadUseQuickVariants();

        var labels = new[] { label1, titleLabel, estimatedDurationLabel };
        // Widest measured label; the duration label is skipped while its row is hidden.
        var labelWidth = labels
            .Where(label => label != estimatedDurationLabel || _quickMetadataTable.Rows[2].Visible)
            .Select(label => EditorLabelAlignment.Measure(label))
            .Max();

        if (quickEditorTablePanel.Rows[1].Visible)
        {
            labelWidth = Math.Max(labelWidth, promotedAttributesControl.PreferredLabelWidth);
        }
        if (ReadUseQuickVariants())
        {
            labelWidth = Math.Max(labelWidth, variantsSelectControl.PreferredLabelWidth);
        }

        // Capped at two fifths of the metadata width, for example 200 for a 500 px table, and at
        // least 1.
        labelWidth = Math.Min(labelWidth, Math.Max(1, _quickMetadataTable.ClientSize.Width * 2 / 5));

        foreach (var label in labels)
        {
            EditorLabelAlignment.Fit(label, labelWidth);
        }
        promotedAttributesControl.SharedLabelWidth = labelWidth;
        variantsSelectControl.SharedLabelWidth = labelWidth;

        EditorLabelAlignment.FitHeight(labelControl1);

        foreach (var line in new Control[] { lineUserControl1, lineUserControl2 })
        {
            // Separator lines get a fixed height of 6 logical pixels; width 0 leaves the width
            // unconstrained.
            var lineSize = new Size(0, LogicalToDeviceUnits(6));
            line.MaximumSize = lineSize;
            line.MinimumSize = lineSize;
        }

        MeasureQuickPromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2);

        // Single requires exactly the one table that FitQuickPanel put into the variant panel, and
        // throws otherwise.
        var variantTable = variantPanelControl.Controls.OfType<TablePanel>().Single();
        variantTable.Height = variantsSelectControl.GetPreferredSize(
            new Size(Math.Max(1, variantPanelControl.ClientSize.Width), 0)).Height;
        variantPanelControl.Height = variantTable.Height;
        variantTable.PerformLayout();

        _quickMetadataTable.PerformLayout();
        testCaseGroupBox.Height = _quickMetadataTable.Height;

        // Reserves 240 logical pixels for the grid beneath the variants; for example, a 40 px
        // variant panel with a 12 px bottom margin gives 292 at 96 DPI.
        var tasksHeight = GetOuterHeight(variantPanelControl) + LogicalToDeviceUnits(240);
        var contentHeight =
            quickEditorTablePanel.Padding.Vertical +
            GetOuterHeight(testCaseGroupBox) +
            (quickEditorTablePanel.Rows[1].Visible
                ? promotedAttributesGroupBox.Height + promotedAttributesGroupBox.Margin.Vertical
                : 0) +
            tasksHeight;

        // At least the viewport height, so the stretched grid row fills the window; with a 400 px
        // viewport and 650 px content the table is 650 and AutoScrollMinSize enables scrolling.
        quickEditorTablePanel.Height = Math.Max(_quickEditorScroll.ClientSize.Height, contentHeight);
        _quickEditorScroll.AutoScrollMinSize = new Size(0, quickEditorTablePanel.Height);
        quickEditorTablePanel.PerformLayout();
        _quickTasksTable.PerformLayout();
    }

    /// <summary>
    /// Height is the editor's preferred height at the panel width plus margins, line and padding;
    /// for example 60 + 8 + 6 + 0 + 0 = 74.
    /// </summary>
    private static void MeasureQuickPromotedPanel(Control panel, Control editor, Control line)
    {
        var table = panel.Controls.OfType<TablePanel>().Single();
        var editorSize = editor.GetPreferredSize(new Size(Math.Max(1, panel.ClientSize.Width), 0));
        table.Height = editorSize.Height + editor.Margin.Vertical + line.Height + line.Margin.Vertical +
                       table.Padding.Vertical;
        panel.Height = table.Height;
        table.PerformLayout();
    }

    /// <summary>
    /// Reapplies every DPI-dependent size: minimum form size from resources (527×522 as the
    /// fallback), form and tab paddings, captured table metrics and the footer, and then requeues
    /// layout.
    /// </summary>
    private void UpdateQuickEditorMetrics()
    {
        MinimumSize = ResourceFormSize.Minimum(this, typeof(TestCaseQuickEditForm), new Size(527, 522));
        Padding = new Padding(0, LogicalToDeviceUnits(9), 0, 0);
        _quickMetrics.Apply(this);
        labelControl1.Padding = new Padding(0, LogicalToDeviceUnits(9), 0, LogicalToDeviceUnits(1));

        foreach (var page in new[] { attachmentsTabPage, attributesTabPage, informationTabPage, dependencyTabPage })
        {
            page.Padding = new Padding(LogicalToDeviceUnits(16));
        }

        ApplyQuickFooterMetrics();
        VariantInformationPicture.Configure(variantsInfoPictureBox);
        QueueQuickEditorLayout();
    }

    /// <summary>
    /// With a handle, the update is posted to run after the current DPI change has been processed;
    /// otherwise it runs immediately.
    /// </summary>
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);

        if (IsHandleCreated)
        {
            BeginInvoke(new Action(UpdateQuickEditorMetrics));
            return;
        }

        UpdateQuickEditorMetrics();
    }

    /// <summary>
    /// InitiallyFillLists must precede FillItemToControls, because setting the title text raises
    /// TextChanged, and updateTitle needs _initialTitle. The explicit call then refreshes the
    /// caption and buttons even when the title stayed empty and no TextChanged fired.
    /// </summary>
    private void testCaseQuickEditForm_Load(object sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            ResourceFormSize.ApplyStartAndMinimum(
                this,
                typeof(TestCaseQuickEditForm),
                new Size(584, 562),
                new Size(527, 522),
                () => WinFormsPersistanceHelper.RestoreState(this));
            UpdateQuickEditorMetrics();
            CenterToParent();

            InitiallyFillLists();
            FillItemToControls();

            titleTextBox_TextChanged(null, null);
            UpdateUI();
        }
    }

    private void testCaseQuickEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
    }

    /// <summary>
    /// Stores before closing; the button's DialogResult is OK.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
        FillControlsToItem();
        Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void testCaseQuickEditForm_Shown(object sender, EventArgs e)
    {
        ShowQuickEditorIntroduction();
        titleTextBox.Focus();
    }

    /// <summary>
    /// Settings are read anew on each call, from the current project of the main host.
    /// </summary>
    protected virtual ProjectSettings ReadQuickProjectSettings()
    {
        return MainHost.Current.CurrentProject.Settings;
    }

    protected virtual bool ReadUseQuickVariants()
    {
        return ReadQuickProjectSettings().UseTestVariants;
    }

    protected virtual bool ReadUseSimpleQuickDialogs()
    {
        // False when there is no current user.
        return MainHost.Current.CurrentUser?.ProjectSettings.UseSimpleDialogsWhereApplicable ?? false;
    }

    protected virtual void IncludeQuickAttributesPage()
    {
        ExtendedFormBase.CheckHideAttributesTabPage(attributesTabPage);
    }

    protected virtual bool IncludeQuickInformationPage()
    {
        return ExtendedFormBase.CheckHideInformationTabPage(informationTabPage);
    }

    protected virtual void BindQuickInformation()
    {
        ExtendedFormBase.BindInformationsToPropertyGrid(TestCase, extendedPropertyGridControl1);
    }

    protected virtual void InitializeQuickReview()
    {
        testCaseReviewControl.Initialize(TestCase);
    }

    protected virtual void StoreQuickReview()
    {
        testCaseReviewControl.Store();
    }

    /// <summary>
    /// The Store* hooks pass null to the store calls.
    /// </summary>
    protected virtual void StoreQuickCaseIfEmpty()
    {
        TestCase.StoreIfEmpty(null);
    }

    protected virtual void StoreQuickCase()
    {
        TestCase.Store(null);
    }

    protected virtual void StoreQuickVariant(TestCaseVariant variant)
    {
        variant.Store(null);
    }

    protected virtual void StoreQuickTags(string text)
    {
        TagHelper.SetTags(text, TestCase);
    }

    protected virtual string ReadQuickTags()
    {
        // Tags are read through the ITaggable interface.
        ITaggable taggable = TestCase;
        return taggable.Tags.GetUserReadable();
    }

    protected virtual string ReadQuickParentPath()
    {
        return TestCase.TestUnit.VisualPath;
    }

    protected virtual string ReadQuickImagesPath()
    {
        return TestCase.HtmlEditorInlineImagesFolderPath.FullName;
    }

    protected virtual string ReadQuickImagesUrl()
    {
        return MainHost.Current.DesktopResources.GetImagesUrl(TestCase);
    }

    protected virtual void ShowQuickEditorIntroduction()
    {
        FirstShowItemsCountController.CheckShowMessage(MainHost.Current, this, ShowItem.Quicks);
    }

    /// <summary>
    /// A read-only form is never writable, whatever the base decides.
    /// </summary>
    public override bool ControlsAreWritable(DBObjectBase obj)
    {
        return !IsReadOnly && base.ControlsAreWritable(obj);
    }

    /// <summary>
    /// OK needs writable controls and a title that is not blank after trimming, so "  " disables
    /// it. Edit rights of the attachments, review, attributes and variants controls follow
    /// buttonOK.Enabled, so a blank title also locks them.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();

        var writable = ControlsAreWritable(TestCase);
        quickGridControl.AllowEdit = writable;
        testCaseDependencySelectControlNew.Enabled = writable;
        promotedAttributesControl.IsReadOnly = !writable;

        buttonOK.Enabled = ControlsAreWritable(TestCase) && titleTextBox.Text.Trim().Length > 0;

        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = buttonOK.Enabled;
        testCaseReviewControl.AllowEdit = buttonOK.Enabled;
        attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
        variantsSelectControl.AllowEdit = variantsSelectControl.AllowPreset = buttonOK.Enabled;
    }

    private void titleTextBox_TextChanged(object sender, EventArgs e)
    {
        updateTitle();
        UpdateUI();
    }

    /// <summary>
    /// For example, with ID 42, title "Login" and IDs shown, "42 – Login" replaces {TestCaseTitle};
    /// a new, empty case shows the title alone.
    /// </summary>
    private void updateTitle()
    {
        var title = titleTextBox.Text.Trim();

        if (!TestCase.IsEmpty && ReadQuickProjectSettings().ShowTestCaseIDs)
        {
            title = $"{TestCase.ID} – {title}";
        }

        Text = _initialTitle.Replace("{TestCaseTitle}", title);
    }

    /// <summary>
    /// Changing fires before the index moves, so grid edits are saved into the outgoing variant;
    /// Changed then loads the incoming one.
    /// </summary>
    private void variantsSelectControl_SelectedIndexChanging(object sender, EventArgs e)
    {
        fillControlsToVariant();
    }

    private void variantsSelectControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        fillVariantToControls();
    }

    private void fillVariantToControls()
    {
        var variant = variantsSelectControl.SelectedTestCaseVariant;
        if (variant != null)
        {
            quickGridControl.DoFillVariantToControls(TestCase, variant);
        }
    }

    /// <summary>
    /// A variant is queued only when one is selected; FillControlsToItem stores the queued ones.
    /// </summary>
    private void fillControlsToVariant()
    {
        var variant = variantsSelectControl.SelectedTestCaseVariant;
        if (variant != null)
        {
            quickGridControl.DoFillControlsToVariant(variant);
            _variantsToStore.Add(variant);
        }
    }

    /// <summary>
    /// Shows property information for the selected variant, or for the test case when none is
    /// selected.
    /// </summary>
    private void variantsInfoPictureBox_Click(object sender, EventArgs e)
    {
        using (var form = new GenericPropertyInformationForm())
        {
            IPropertyGridInformationProvider provider = variantsSelectControl.SelectedTestCaseVariant;
            if (provider == null)
            {
                provider = TestCase;
            }

            form.Initialize(provider);
            form.ShowDialog(this);
        }
    }

    /// <summary>
    /// A hidden control counts as 0; otherwise its height plus vertical margin, for example 40 + 0
    /// + 12 = 52.
    /// </summary>
    internal static int GetOuterHeight(Control control)
    {
        if (!control.Visible)
        {
            return 0;
        }

        return control.Height + control.Margin.Vertical;
    }
}
