/*
 * Edits a planned test case in a dialog whose first tab shows the parent path, title and estimated
 * duration above a variant selector and a grid for the chosen variant, with description,
 * attachments, attributes and information on further tabs. On Load the form sizes and restores
 * itself; InitiallyFillLists then sets up tabs, variants and grid, FillItemToControls copies the
 * case into the controls, and UpdateUI decides which actions are enabled. OK copies the controls
 * back through FillControlsToItem. The designer-built controls are re-parented into table panels
 * inside a scrollable area, and one deferred, coalesced measurement recomputes their sizes after
 * size, text, visibility and DPI changes. Project, user and item access goes through protected
 * virtual methods that a derived form can override.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.Base;
using SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick;

/// <summary>
///     Quick edit form for a planned test case: the common metadata above a
///     grid that shows the selected variant.
/// </summary>
public class PlannedTestCaseQuickEditForm : BasePlannedTestCaseEditForm
{
    private System.ComponentModel.IContainer components;
    private TablePanel plannedQuickTablePanel;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private SybeNix.Main.Attachments.AttachmentsControl attachmentsControl;
    private SybeNix.Main.Attributes.AttributesControl attributesControl;
    private CombinedHtmlOrMarkdownEditorControl descriptionControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl plannedTestCaseEditTabControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage moreInformationTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
    private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl testCaseGroupBox;
    private SybeNix.Main.TestUnitsAndCases.TestCases.HourMinuteDurationControl estimatedDurationControl;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit parentPathTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl estimatedDurationLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl tasksGroupBox;
    private PlannedTestCaseQuickRawGridControl quickGridControl;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private PlannedTestCaseVariantsSelectControl variantsSelectControl;
    private MySimpleButton buttonEdit;

    /// <summary>
    /// True only while initializeQuick runs, so that PlannedQuickVariantChanged ignores the
    /// selection events that Initialize raises.
    /// </summary>
    bool _initializingPlannedQuick;
    /// <summary>
    /// The variant the grid currently shows. It is the fallback that PlannedQuickVariantChanged
    /// restores when switching to a new variant throws.
    /// </summary>
    PlannedTestCaseVariant? _displayedQuickVariant;
    /// <summary>
    /// Scrollable host created in InitializePlannedQuickLayout. It holds plannedQuickTablePanel,
    /// and MeasurePlannedQuickLayout sets its AutoScrollMinSize.
    /// </summary>
    private DevExpress.XtraEditors.XtraScrollableControl _plannedQuickScroll;
    /// <summary>
    /// Two-column label/editor table inside testCaseGroupBox. Row 2 holds the estimated duration
    /// pair.
    /// </summary>
    private TablePanel _plannedQuickMetadata;
    /// <summary>
    /// Table inside tasksGroupBox that stacks the variant selector above the grid.
    /// </summary>
    private TablePanel _plannedQuickTasks;
    /// <summary>
    /// Set while a layout measurement is posted with BeginInvoke but has not run yet, so that a
    /// burst of requests becomes one measurement.
    /// </summary>
    private bool _plannedQuickLayoutQueued;
    /// <summary>
    /// Set while MeasurePlannedQuickLayout runs, so that size events raised by the measurement
    /// itself do not queue another one.
    /// </summary>
    private bool _measuringPlannedQuick;

    /// <summary>
    /// Before a new attribute is created, the current edits are written to the item and
    /// StoreIfEmpty is called, so the attribute is added to a case that reflects the form's state.
    /// </summary>
    private void attributesControl_BeforeNew(object? sender, EventArgs e)
    {
        FillControlsToItem();
        StorePlannedQuickCaseIfEmpty();
    }

    /// <summary>
    /// Same preparation as for attributes: edits are copied to the item and StoreIfEmpty is called
    /// before the import begins.
    /// </summary>
    private void attachmentsControl_BeforeImport(object? sender, EventArgs e)
    {
        FillControlsToItem();
        StorePlannedQuickCaseIfEmpty();
    }

    /// <summary>
    /// Opens the result item of the selected variant in its own dialog. The lock and the dialog are
    /// both released when the method returns.
    /// </summary>
    private void buttonEdit_Click(object sender, EventArgs e)
    {
        var result = ReadPlannedQuickResult(variantsSelectControl.SelectedPlannedTestCaseVariant);
        using var locker = LockPlannedQuickResult(result);
        using var form = CreatePlannedQuickResultForm();

        // The && binds tighter than the ||. This is true when there is no planned test case, or
        // when the form is not read-only and its controls are writable.
        var locked = PlannedTestCase is not { } owner
            || !IsReadOnly && ControlsAreWritable(PlannedTestCase);
        form.IsReadOnly = !locked;
        form.PlannedTestCaseResultItem = result;
        // On OK the result is stored only when editing was allowed. On any other dialog result it
        // is reloaded, which drops the dialog's changes.
        if (ShowPlannedQuickResultForm(form) == DialogResult.OK)
        {
            if (locked)
            {
                result.Store();
            }
        }
        else
        {
            result.Reload();
        }
    }

    /// <summary>
    /// Runs the base copy first, then the description, then the grid.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        // Converts the editor's text to raw form using the case's inline-images folder as the
        // placeholder root. It may delete images that are no longer referenced.
        PlannedTestCase.DescriptionRaw = descriptionControl.GetRawText(
            ReadPlannedQuickImagesPath(),
            ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);

        fillControlsToQuick();
    }
    /// <summary>
    /// Pushes the grid's edits back into the variant it was initialized with.
    /// </summary>
    private void fillControlsToQuick() => quickGridControl.FillControlsToItem();

    /// <summary>
    /// Loads the grid from the variant it was initialized with. initializeQuick or
    /// PlannedQuickVariantChanged must have run first.
    /// </summary>
    private void fillQuickToControls() => quickGridControl.FillItemToControls();

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        // Fills the title placeholder in the caption. For example, "Edit {PlannedTestCaseTitle}"
        // with title "Login" becomes "Edit Login".
        Text = Text.Replace("{PlannedTestCaseTitle}", PlannedTestCase.Title);

        // With no planned test case, the fields default to writable.
        var controlsAreWritable = PlannedTestCase is { } ownerTestCase
            ? ControlsAreWritable(ownerTestCase)
            : true;

        // The parent path box stays read-only from the designer. Enabled only greys it out
        // together with the editable fields.
        estimatedDurationControl.Enabled = descriptionControl.Enabled = titleTextBox.Enabled = parentPathTextBox.Enabled = controlsAreWritable;

        if (PlannedTestCase is { } plannedTestCase)
        {
            parentPathTextBox.Text = ReadPlannedQuickParentPath();
            titleTextBox.Text = plannedTestCase.TestCaseTitle;
            estimatedDurationControl.ValueTimeSpan = plannedTestCase.TestCaseEstimatedDuration;

            // Passes both the folder path and the URL for inline images, so the editor can resolve
            // the placeholders in the stored text.
            descriptionControl.SetRawText(
                plannedTestCase.DescriptionRaw,
                ReadPlannedQuickImagesPath(),
                ReadPlannedQuickImagesUrl(), ImagesFolderPathPlaceHolderUsage.Use,
                OldImagesDeletion.CanDelete);
        }

        IncludePlannedQuickAttributes();

        // The property grid is bound only when the information tab is kept.
        if (IncludePlannedQuickInformation())
        {
            BindPlannedQuickInformation();
        }

        // Initialized after the fields are filled, so both controls see the current case.
        attachmentsControl.Initialize(PlannedTestCase);
        attributesControl.Initialize(PlannedTestCase, null, true);

        // The grid is filled last. InitiallyFillLists has already initialized it with the
        // displayed variant during Load.
        fillQuickToControls();
    }
    /// <summary>
    ///     Creates the form and registers the tab pages with the container so
    ///     that they are disposed together with it.
    /// </summary>
    public PlannedTestCaseQuickEditForm()
    {
        // InitializePlannedQuickLayout re-parents controls that InitializeComponent created, so
        // the order of these two calls matters.
        InitializeComponent();
        InitializePlannedQuickLayout();
        // Registering the tab pages in the container lets Dispose release them, including any that
        // were removed from the tab control.
        components ??= new System.ComponentModel.Container();
        foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
        {
            components.Add(page);
        }

        // Event wiring is skipped in the designer, where no planned test case is loaded.
        if (!DesignModeHelper.IsDesignMode)
        {
            variantsSelectControl.SelectedIndexChanged += PlannedQuickVariantChanged;
            attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
            attributesControl.BeforeNew += attributesControl_BeforeNew;
        }
    }

    /// <summary>
    /// Disposes the container, which holds the bar manager and the tab pages, before the base form
    /// is disposed.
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
    /// Creates and configures the controls from the form's resources. Five of the controls come
    /// from the virtual Create methods, so overrides run here before any derived constructor body.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(
            typeof(PlannedTestCaseQuickEditForm));
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        descriptionControl = (CombinedHtmlOrMarkdownEditorControl)CreatePlannedQuickDescription();
        attachmentsControl = CreatePlannedQuickAttachments();
        attributesControl = CreatePlannedQuickAttributes();
        plannedTestCaseEditTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        tasksGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        quickGridControl = CreatePlannedQuickGrid();
        variantsSelectControl = CreatePlannedQuickVariants();
        testCaseGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        estimatedDurationControl = new SybeNix.Main.TestUnitsAndCases.TestCases.HourMinuteDurationControl();
        titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        parentPathTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        estimatedDurationLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        moreInformationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        buttonEdit = new MySimpleButton();
        ((System.ComponentModel.ISupportInitialize)plannedTestCaseEditTabControl).BeginInit();
        plannedTestCaseEditTabControl.SuspendLayout();
        xtraTabPage1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)tasksGroupBox).BeginInit();
        tasksGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)testCaseGroupBox).BeginInit();
        testCaseGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)parentPathTextBox.Properties).BeginInit();
        moreInformationTabPage.SuspendLayout();
        attachmentsTabPage.SuspendLayout();
        attributesTabPage.SuspendLayout();
        informationTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();

        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        ((DevExpress.XtraEditors.BaseButton)buttonCancel).DialogResult = DialogResult.Cancel; buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);

        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        ((DevExpress.XtraEditors.BaseButton)buttonOK).DialogResult = DialogResult.OK; buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += new System.EventHandler(this.buttonOK_Click);

        descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
        resources.ApplyResources(descriptionControl, "descriptionControl");
        descriptionControl.Name = "descriptionControl";

        attachmentsControl.AllowEdit = false;
        attachmentsControl.AllowImport = true;
        attachmentsControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("attachmentsControl.Appearance.Font");
        attachmentsControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(attachmentsControl, "attachmentsControl");
        attachmentsControl.Name = "attachmentsControl";

        attributesControl.AllowEdit = true; attributesControl.AllowNew = true;
        attributesControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("attributesControl.Appearance.Font");
        attributesControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(attributesControl, "attributesControl");
        attributesControl.Name = "attributesControl";

        plannedTestCaseEditTabControl.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.Font");
        plannedTestCaseEditTabControl.AppearancePage.Header.Options.UseFont = true;
        resources.ApplyResources(plannedTestCaseEditTabControl, "plannedTestCaseEditTabControl");
        plannedTestCaseEditTabControl.Name = "plannedTestCaseEditTabControl";
        plannedTestCaseEditTabControl.SelectedTabPage = xtraTabPage1;
        plannedTestCaseEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            xtraTabPage1,
            moreInformationTabPage,
            attachmentsTabPage,
            attributesTabPage,
            informationTabPage});

        xtraTabPage1.Controls.Add(tasksGroupBox);
        xtraTabPage1.Controls.Add(variantsSelectControl);
        xtraTabPage1.Controls.Add(testCaseGroupBox);
        xtraTabPage1.Name = "xtraTabPage1";
        resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
        tasksGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        tasksGroupBox.Controls.Add(quickGridControl);
        resources.ApplyResources(tasksGroupBox, "tasksGroupBox");
        tasksGroupBox.Name = "tasksGroupBox";
        quickGridControl.Appearance.BackColor = System.Drawing.Color.Transparent;
        quickGridControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("quickGridControl.Appearance.Font");
        quickGridControl.Appearance.Options.UseBackColor = true;
        quickGridControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(quickGridControl, "quickGridControl");
        quickGridControl.Name = "quickGridControl";
        variantsSelectControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("variantsSelectControl.Appearance.Font");
        variantsSelectControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(variantsSelectControl, "variantsSelectControl");
        variantsSelectControl.Name = "variantsSelectControl";
        testCaseGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        testCaseGroupBox.Controls.Add(estimatedDurationControl);
        testCaseGroupBox.Controls.Add(titleTextBox);
        testCaseGroupBox.Controls.Add(parentPathTextBox);
        testCaseGroupBox.Controls.Add(estimatedDurationLabel);
        testCaseGroupBox.Controls.Add(label2);
        testCaseGroupBox.Controls.Add(label1);
        resources.ApplyResources(testCaseGroupBox, "testCaseGroupBox");
        testCaseGroupBox.Name = "testCaseGroupBox";
        estimatedDurationControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("estimatedDurationControl.Appearance.Font");
        estimatedDurationControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(estimatedDurationControl, "estimatedDurationControl");
        estimatedDurationControl.Name = "estimatedDurationControl";
        estimatedDurationControl.ValueTimeSpan = System.TimeSpan.Parse("00:00:00");
        resources.ApplyResources(titleTextBox, "titleTextBox");
        titleTextBox.Bold = false;
        titleTextBox.Name = "titleTextBox";
        titleTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("titleTextBox.Properties.Appearance.Font");
        titleTextBox.Properties.Appearance.Options.UseFont = true;
        titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
        titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
        resources.ApplyResources(parentPathTextBox, "parentPathTextBox");
        parentPathTextBox.Bold = false;
        parentPathTextBox.Name = "parentPathTextBox";
        parentPathTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("parentPathTextBox.Properties.Appearance.Font");
        parentPathTextBox.Properties.Appearance.Options.UseFont = true;
        parentPathTextBox.Properties.Mask.EditMask = resources.GetString("parentPathTextBox.Properties.Mask.EditMask");
        parentPathTextBox.Properties.NullValuePrompt = resources.GetString("parentPathTextBox.Properties.NullValuePrompt");
        parentPathTextBox.Properties.ReadOnly = true;
        parentPathTextBox.TabStop = false;
        estimatedDurationLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("estimatedDurationLabel.Appearance.Font");
        estimatedDurationLabel.Appearance.Options.UseFont = true;
        resources.ApplyResources(estimatedDurationLabel, "estimatedDurationLabel");
        estimatedDurationLabel.Name = "estimatedDurationLabel";
        label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
        label2.Appearance.Options.UseFont = true;
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        label1.Appearance.Font = (System.Drawing.Font)resources.GetObject("label1.Appearance.Font");
        label1.Appearance.Options.UseFont = true;
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";

        moreInformationTabPage.Controls.Add(descriptionControl);
        moreInformationTabPage.Name = "moreInformationTabPage";
        resources.ApplyResources(moreInformationTabPage, "moreInformationTabPage");
        attachmentsTabPage.Controls.Add(attachmentsControl);
        attachmentsTabPage.Name = "attachmentsTabPage";
        resources.ApplyResources(attachmentsTabPage, "attachmentsTabPage");
        attributesTabPage.Controls.Add(attributesControl);
        attributesTabPage.Name = "attributesTabPage";
        resources.ApplyResources(attributesTabPage, "attributesTabPage");
        informationTabPage.Controls.Add(propertyGrid);
        informationTabPage.Name = "informationTabPage";
        resources.ApplyResources(informationTabPage, "informationTabPage");
        propertyGrid.Appearance.Font = (System.Drawing.Font)resources.GetObject("propertyGrid.Appearance.Font");
        propertyGrid.Appearance.Options.UseFont = true;
        resources.ApplyResources(propertyGrid, "propertyGrid");
        propertyGrid.Name = "propertyGrid";
        propertyGrid.ShowCategories = true;

        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            buttonMenuImport,
            buttonMenuLink});
        barManager.MaxItemId = 2;
        barDockControlTop.CausesValidation = false;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Manager = barManager;
        barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Manager = barManager;
        barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Manager = barManager;
        barDockControlRight.CausesValidation = false;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Manager = barManager;
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.Name = "buttonMenuImport";
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.Name = "buttonMenuLink";
        formBottomPanel1.Controls.Add(buttonEdit);
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        resources.ApplyResources(buttonEdit, "buttonEdit");
        buttonEdit.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonEdit.Appearance.Font");
        buttonEdit.Appearance.Options.UseFont = true;
        buttonEdit.Name = "buttonEdit";
        buttonEdit.WantDrawFocusRectangle = true;
        buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(plannedTestCaseEditTabControl);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MinimizeBox = false;
        Name = "PlannedTestCaseQuickEditForm";
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlannedTestCaseQuickEditForm_FormClosing);
        Load += new System.EventHandler(this.PlannedTestCaseQuickEditForm_Load);
        ((System.ComponentModel.ISupportInitialize)plannedTestCaseEditTabControl).EndInit();
        plannedTestCaseEditTabControl.ResumeLayout(false);
        xtraTabPage1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)tasksGroupBox).EndInit();
        tasksGroupBox.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)testCaseGroupBox).EndInit();
        testCaseGroupBox.ResumeLayout(false);
        testCaseGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)parentPathTextBox.Properties).EndInit();
        moreInformationTabPage.ResumeLayout(false);
        attachmentsTabPage.ResumeLayout(false);
        attributesTabPage.ResumeLayout(false);
        informationTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// The designer code casts the result to CombinedHtmlOrMarkdownEditorControl, so an override
    /// must return that type or InitializeComponent throws InvalidCastException.
    /// </summary>
    protected virtual Control CreatePlannedQuickDescription() =>
        new CombinedHtmlOrMarkdownEditorControl();
    /// <summary>
    /// Overridable factory for the attachments control. Like the other factories, it is called
    /// during construction, so an override must not rely on fields that a derived constructor sets.
    /// </summary>
    protected virtual SybeNix.Main.Attachments.AttachmentsControl CreatePlannedQuickAttachments() =>
        new SybeNix.Main.Attachments.AttachmentsControl();
    protected virtual SybeNix.Main.Attributes.AttributesControl CreatePlannedQuickAttributes() =>
        new SybeNix.Main.Attributes.AttributesControl();
    protected virtual PlannedTestCaseQuickRawGridControl CreatePlannedQuickGrid() =>
        new();
    protected virtual PlannedTestCaseVariantsSelectControl CreatePlannedQuickVariants() =>
        new();
    /// <summary>
    /// Creates a new dialog on each Edit click. buttonEdit_Click disposes it.
    /// </summary>
    protected virtual PlannedTestCaseResultItemEditForm
        CreatePlannedQuickResultForm() => new();
    /// <summary>
    ///     Applies the project settings to the visible fields, then initializes
    ///     the variant selection and the grid.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        // Runs the base step first, then applies settings that can remove tabs or hide fields
        // before the case is shown.
        base.InitiallyFillLists();
        var settings = ReadPlannedQuickSettings();
        // With simple dialogs on, the description tab is removed.
        if (ReadSimplePlannedQuickDialogs())
        {
            plannedTestCaseEditTabControl.TabPages.Remove(moreInformationTabPage);
        }

        estimatedDurationLabel.Visible = estimatedDurationControl.Visible =
            settings.UseTestingTimer;
        // This assignment decides the outcome: the duration field is visible only when the testing
        // timer and the advanced fields are both enabled. MeasurePlannedQuickLayout hides the
        // matching table row under the same condition.
        estimatedDurationLabel.Visible = estimatedDurationControl.Visible =
            settings.UseTestingTimer && settings.ShowTestCaseAdvancedFields;
        // The layout is queued before the grid is initialized, but it runs later on the message
        // loop.
        QueuePlannedQuickLayout();
        initializeQuick();
    }
    /// <summary>
    ///     Initializes the variant selection and the grid while the
    ///     selection-changed handler is suppressed.
    /// </summary>
    void initializeQuick()
    {
        // The flag is reset in finally, so an exception from Initialize cannot leave selection
        // changes suppressed for good.
        _initializingPlannedQuick = true;
        try
        {
            // An explicit VariantToSelect takes precedence over the case's primary variant.
            variantsSelectControl.Initialize(
                PlannedTestCase, VariantToSelect ?? ReadPlannedQuickPrimaryVariant());
            // The assignment inside the call records the variant the grid shows, so a later failed
            // switch has a fallback.
            quickGridControl.Initialize(
                PlannedTestCase, _displayedQuickVariant = variantsSelectControl.SelectedPlannedTestCaseVariant);
        }
        finally
        {
            _initializingPlannedQuick = false;
        }
    }
    /// <summary>
    ///     Shows the currently selected variant in the grid; if that fails, the
    ///     previously displayed variant is restored.
    /// </summary>
    void PlannedQuickVariantChanged(object? sender, EventArgs e)
    {
        // Ignores the events raised while initializeQuick sets up the selector.
        if (_initializingPlannedQuick)
        {
            return;
        }

        var variant = variantsSelectControl.SelectedPlannedTestCaseVariant;
        try
        {
            quickGridControl.Initialize(PlannedTestCase, variant);
            quickGridControl.FillItemToControls();
        }
        catch (Exception)
        {
            // Restores the grid to the last variant that loaded, then rethrows.
            // _displayedQuickVariant is not changed on failure.
            quickGridControl.Initialize(PlannedTestCase, _displayedQuickVariant);
            throw;
        }
        _displayedQuickVariant = variant;
        // Refreshes button state, because the Edit button depends on whether the new variant has a
        // result item.
        UpdateUI();
    }
    protected virtual void IncludePlannedQuickAttributes() =>
        CheckHideAttributesTabPage(attributesTabPage);
    protected virtual bool IncludePlannedQuickInformation() =>
        CheckHideInformationTabPage(informationTabPage);
    protected virtual void BindPlannedQuickInformation() =>
        BindInformationsToPropertyGrid(PlannedTestCase, propertyGrid);
    /// <summary>
    /// Delegates to the case's own StoreIfEmpty. The BeforeNew and BeforeImport handlers use it.
    /// </summary>
    protected virtual void StorePlannedQuickCaseIfEmpty() =>
        PlannedTestCase.StoreIfEmpty();
    /// <summary>
    /// Returns null when no variant is selected or when the variant has no result item.
    /// </summary>
    protected virtual PlannedTestCaseResultItem? ReadPlannedQuickResult(
        PlannedTestCaseVariant? variant) => variant?.ResultItem;
    /// <summary>
    /// Takes a lock through the current project's lock manager. Disposing the returned object ends
    /// the lock.
    /// </summary>
    protected virtual IDisposable LockPlannedQuickResult(
        PlannedTestCaseResultItem result) =>
        MainHost.Current.CurrentProject.LockManager.Lock(result);
    protected virtual DialogResult ShowPlannedQuickResultForm(
        PlannedTestCaseResultItemEditForm form) => form.ShowDialog(this);
    /// <summary>
    ///     The common fields of this form are writable as decided by the base form.
    /// </summary>
    public override bool ControlsAreWritable(DBObjectBase obj) => base.ControlsAreWritable(obj);

    /// <summary>
    /// Recomputes enabled states from read-only mode, writability and the title text.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();
        // A title of only spaces counts as empty. For example, "  " trims to length 0, which
        // disables OK.
        buttonOK.Enabled = !IsReadOnly && ControlsAreWritable(PlannedTestCase) && titleTextBox.Text.Trim().Length > 0;
        // Attachments and attributes can be changed exactly when OK is enabled.
        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = buttonOK.Enabled;
        attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
        // Edit is enabled only when the selected variant carries a result item, so
        // ReadPlannedQuickResult returns non-null.
        buttonEdit.Enabled = ReadPlannedQuickResult(
            variantsSelectControl.SelectedPlannedTestCaseVariant) is not null;
    }

    /// <summary>
    ///     Arranges the generated controls in table panels inside a scrollable
    ///     area and sets up the footer.
    /// </summary>
    void InitializePlannedQuickLayout()
    {
        // Padding is cleared here so that the table panels alone decide spacing. Pages other than
        // the first get 16 pixels again further down.
        Padding = Padding.Empty;
        foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
        {
            page.Padding = Padding.Empty;
        }

        testCaseGroupBox.Padding = tasksGroupBox.Padding =
            variantsSelectControl.Padding = Padding.Empty;
        plannedTestCaseEditTabControl.Dock = DockStyle.Fill;
        // The first tab's content scrolls vertically once it is taller than the tab.
        _plannedQuickScroll = new DevExpress.XtraEditors.XtraScrollableControl
        {
            Name = "plannedQuickScroll",
            Dock = DockStyle.Fill,
            AutoScroll = true
        };
        xtraTabPage1.Controls.Add(_plannedQuickScroll);
        // Main table: the metadata group in an auto-sized row with a 12-pixel gap below, then the
        // tasks group in a stretching row.
        plannedQuickTablePanel = PlannedQuickTable(
            "plannedQuickTablePanel", autoSize: false, DockStyle.Top, new Padding(16));
        _plannedQuickScroll.Controls.Add(plannedQuickTablePanel);
        AddPlannedQuickRow(
            plannedQuickTablePanel, testCaseGroupBox, false, new Padding(0, 0, 0, 12));
        AddPlannedQuickRow(plannedQuickTablePanel, tasksGroupBox, true, Padding.Empty);

        _plannedQuickMetadata = PlannedQuickTable(
            "plannedQuickMetadata", autoSize: true, DockStyle.Top, Padding.Empty);
        // Replace the default column with a 30/70 label/editor split.
        _plannedQuickMetadata.Columns.Clear();
        _plannedQuickMetadata.Columns.Add(new TablePanelColumn(
            DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30));
        _plannedQuickMetadata.Columns.Add(new TablePanelColumn(
            DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 70));
        testCaseGroupBox.Controls.Add(_plannedQuickMetadata);

        var metadataRows = new[]
        {
            (label1, (Control)parentPathTextBox), (label2, titleTextBox),
            (estimatedDurationLabel, estimatedDurationControl)
        };
        // Each pair becomes an auto-sized row: label in column 0 with a 12-pixel right gap, editor
        // in column 1.
        for (var index = 0; index < metadataRows.Length; index++)
        {
            _plannedQuickMetadata.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(_plannedQuickMetadata,
                metadataRows[index].Item1, index, 0, new Padding(0, 4, 12, 8));
            DialogTableLayout.AddCell(_plannedQuickMetadata,
                metadataRows[index].Item2, index, 1, new Padding(0, 0, 2, 8));
        }

        // Keeps the group box exactly as tall as its auto-sized table.
        _plannedQuickMetadata.SizeChanged += (_, _) =>
            testCaseGroupBox.Height = _plannedQuickMetadata.Height;
        // Let the editors derive their height from their content.
        estimatedDurationControl.AutoSize =
            parentPathTextBox.Properties.AutoHeight =
            titleTextBox.Properties.AutoHeight = true;

        // Fills tasksGroupBox: the variant selector takes its own height, and the grid stretches
        // into the rest.
        _plannedQuickTasks = PlannedQuickTable(
            "plannedQuickTasks", autoSize: false, DockStyle.Fill, Padding.Empty);
        tasksGroupBox.Controls.Add(_plannedQuickTasks);
        AddPlannedQuickRow(_plannedQuickTasks, variantsSelectControl, false,
            new Padding(0, 0, 0, 12));
        AddPlannedQuickRow(
            _plannedQuickTasks, quickGridControl, true, Padding.Empty);
        variantsSelectControl.AutoSize = true;

        // The other tabs' controls fill their pages with no size limits.
        foreach (var control in new Control[]
            { descriptionControl, attachmentsControl, attributesControl,
                propertyGrid })
        {
            control.Dock = DockStyle.Fill;
            control.MinimumSize = control.MaximumSize = Size.Empty;
        }
        foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
        {
            if (!ReferenceEquals(page, xtraTabPage1))
            {
                page.Padding = new Padding(16);
            }
        }
        InitializePlannedQuickFooter();

        // Every change that can alter a height or a label's wrapping queues a remeasure. Repeated
        // requests collapse into one.
        _plannedQuickScroll.SizeChanged += (_, _) => QueuePlannedQuickLayout();
        HandleCreated += (_, _) => QueuePlannedQuickLayout();
        xtraTabPage1.VisibleChanged += (_, _) => QueuePlannedQuickLayout();
        variantsSelectControl.SizeChanged += (_, _) => QueuePlannedQuickLayout();
        // Also watches the labels inside the selector's own table panels, since their text changes
        // its preferred height.
        foreach (var label in new[]
            { label1, label2, estimatedDurationLabel }
            .Concat(variantsSelectControl.Controls.OfType<TablePanel>()
                .SelectMany(table => table.Controls.OfType<DevExpress.XtraEditors.LabelControl>())))
        {
            label.TextChanged += (_, _) => QueuePlannedQuickLayout();
            label.Appearance.Changed += (_, _) => QueuePlannedQuickLayout();
        }
        // Resizing is enabled because the scrolling layout adapts to any size.
        base.FormBorderStyle = FormBorderStyle.Sizable;
        UpdatePlannedQuickMetrics();
    }
    /// <summary>
    /// Builds a table panel with one full-width column that grows and shrinks with its content when
    /// autoSize is set.
    /// </summary>
    static TablePanel PlannedQuickTable(
        string name, bool autoSize, DockStyle dock, Padding padding)
    {
        var table = new TablePanel { Name = name, AutoSize = autoSize,
            AutoSizeMode = AutoSizeMode.GrowAndShrink, Dock = dock,
            Padding = padding, Margin = Padding.Empty };
        table.Columns.Add(new TablePanelColumn(
            DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
        return table;
    }
    /// <summary>
    /// Appends a row at the next index. Stretching rows share the leftover height, and the others
    /// size to their content.
    /// </summary>
    static void AddPlannedQuickRow(TablePanel table, Control child,
        bool stretch, Padding margin)
    {
        var row = table.Rows.Count;
        table.Rows.Add(new TablePanelRow(stretch
            ? DevExpress.Utils.Layout.TablePanelEntityStyle.Relative
            : DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100));
        DialogTableLayout.AddCell(table, child, row, 0, margin);
    }
    /// <summary>
    ///     Places the action buttons, including the edit button, in a
    ///     right-to-left flow panel inside the footer.
    /// </summary>
    void InitializePlannedQuickFooter()
    {
        // The footer docks at the bottom and takes its height from the table inside it.
        formBottomPanel1.Dock = DockStyle.Bottom;
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        formBottomPanel1.Padding = Padding.Empty;
        var table = PlannedQuickTable("plannedQuickFooterTable", true,
            DockStyle.Top, new Padding(16, 12, 16, 12));
        formBottomPanel1.Controls.Add(table);

        // In a right-to-left flow, the first button added sits rightmost. Cancel is therefore on
        // the right, OK next to it, and Edit on the left. The buttons wrap onto a new line when
        // the footer is too narrow.
        var flow = new FlowLayoutPanel
        {
            Name = "plannedQuickActions",
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            FlowDirection = FlowDirection.RightToLeft,
            WrapContents = true,
            Padding = new Padding(0, 0, 0, 2)
        };
        AddPlannedQuickRow(table, flow, false, Padding.Empty);
        foreach (var button in new[] { buttonCancel, buttonOK, buttonEdit })
        {
            flow.Controls.Add(button);
            button.Dock = DockStyle.None;
            button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            button.AutoSize = true;
            button.Margin = new Padding(8, 0, 0, 8);
        }
        // The flow panel's minimum height is taken from its visible buttons
        // after it has laid them out.
        var measurementQueued = false;
        // Defers measurement until the flow panel has finished its layout. BeginInvoke needs a
        // handle, so nothing is queued before one exists.
        void QueueFooterMeasurement()
        {
            if (!flow.IsHandleCreated || flow.IsDisposed || measurementQueued)
            {
                return;
            }
            measurementQueued = true;
            flow.BeginInvoke(new Action(() =>
            {
                measurementQueued = false;
                if (flow.IsDisposed || IsDisposed || Disposing)
                {
                    return;
                }
                // Height is the lowest visible bottom edge plus its margin, plus the panel
                // padding. For example, a button ending at 28 gives 28 + 8 + 2 = 38. With no
                // visible buttons it is 0 + 2 = 2.
                var height = flow.Controls.Cast<Control>().Where(control =>
                    control.Visible).Select(control => control.Bottom + control.Margin.Bottom)
                    .DefaultIfEmpty(0).Max() + flow.Padding.Vertical;
                // MinimumSize is set only on change, so the Layout event this triggers does not
                // requeue forever.
                if (flow.MinimumSize.Height != height)
                {
                    flow.MinimumSize = new Size(0, height);
                }
                table.PerformLayout();
                formBottomPanel1.NormalizeFooterLayout();
                // A new footer height changes the space left for the scroll area, so the main
                // layout is measured again.
                QueuePlannedQuickLayout();
            }));
        }
        flow.Layout += (_, _) => QueueFooterMeasurement();
        flow.HandleCreated += (_, _) => QueueFooterMeasurement();
        table.PerformLayout();

        AcceptButton = buttonOK;
        CancelButton = buttonCancel;
        // Cancel can close the dialog even while a field fails validation.
        buttonCancel.CausesValidation = false;
        DialogTableLayout.ConfigureDialogTabFrames(this);
    }
    /// <summary>
    ///     Queues a layout measurement; further requests are ignored while one
    ///     is pending or running.
    /// </summary>
    void QueuePlannedQuickLayout()
    {
        // BeginInvoke needs a window handle. The two flags keep at most one measurement pending
        // and none starting during a running one.
        if (!IsHandleCreated || IsDisposed || Disposing ||
            _plannedQuickLayoutQueued || _measuringPlannedQuick)
        {
            return;
        }
        _plannedQuickLayoutQueued = true;
        BeginInvoke(new Action(() =>
        {
            _plannedQuickLayoutQueued = false;
            // Skips measuring while the first tab is hidden. Its VisibleChanged handler queues
            // another measurement once it is shown.
            if (IsDisposed || Disposing || !xtraTabPage1.Visible)
            {
                return;
            }
            _measuringPlannedQuick = true;
            try
            {
                MeasurePlannedQuickLayout();
            }
            finally
            {
                _measuringPlannedQuick = false;
            }
        }));
    }
    /// <summary>
    ///     Sizes the labels from their text, the metadata group from its table
    ///     and the main table from its content plus room for the grid.
    /// </summary>
    void MeasurePlannedQuickLayout()
    {
        // Settings are read again on each pass, so the duration row follows the current settings.
        var settings = ReadPlannedQuickSettings();
        _plannedQuickMetadata.Rows[2].Visible = settings.UseTestingTimer && settings.ShowTestCaseAdvancedFields;

        foreach (var label in new[] { label1, label2, estimatedDurationLabel })
        {
            // The old minimum is cleared first so that it cannot inflate the preferred height. The
            // width is at least 1, so a label not yet laid out can still be measured.
            label.MinimumSize = Size.Empty;
            label.MinimumSize = new Size(
                0, label.GetPreferredSize(new Size(
                    Math.Max(1, label.Width), 0)).Height);
        }

        _plannedQuickMetadata.PerformLayout();
        testCaseGroupBox.Height = _plannedQuickMetadata.Height;
        var actionHeight = variantsSelectControl.GetPreferredSize(new Size(
            Math.Max(1, variantsSelectControl.Width), 0)).Height;
        // Content height plus 240 logical pixels reserved for the grid. For example, padding 32,
        // group 100, margin 12, selector 30 and margin 12 at 96 DPI give 32+100+12+30+12+240 =
        // 426.
        var required = plannedQuickTablePanel.Padding.Vertical +
            testCaseGroupBox.Height + testCaseGroupBox.Margin.Vertical +
            actionHeight + variantsSelectControl.Margin.Vertical +
            LogicalToDeviceUnits(240);
        // The table fills the visible area when that is larger. Otherwise it keeps the required
        // height and the scroll area scrolls. A 350-pixel viewport with 426 required scrolls,
        // while a 500-pixel viewport does not.
        plannedQuickTablePanel.Height = Math.Max(
            _plannedQuickScroll.ClientSize.Height, required);
        _plannedQuickScroll.AutoScrollMinSize =
            new Size(0, plannedQuickTablePanel.Height);
        plannedQuickTablePanel.PerformLayout();
        _plannedQuickTasks.PerformLayout();
    }
    /// <summary>
    ///     Sets the form's minimum size and the DPI-scaled button sizes.
    /// </summary>
    void UpdatePlannedQuickMetrics()
    {
        // The minimum size comes from ResourceFormSize for this form type, with 527 by 522 as the
        // logical default.
        MinimumSize = ResourceFormSize.Minimum(this,
            typeof(PlannedTestCaseQuickEditForm), new Size(527, 522));
        foreach (var button in new[] { buttonOK, buttonCancel, buttonEdit })
        {
            // Scales button metrics to the current DPI. At 192 DPI, 75 by 28 becomes 150 by 56 and
            // the padding becomes 24 and 8.
            button.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
            button.Padding = new Padding(LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4), LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4));
        }
        QueuePlannedQuickLayout();
    }
    /// <summary>
    /// Rescales the buttons and remeasures whenever the window moves to a monitor with a different
    /// DPI.
    /// </summary>
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        UpdatePlannedQuickMetrics();
    }
    private void PlannedTestCaseQuickEditForm_Load(object? sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            // The metrics must exist before the start size is applied. RestoreState can then
            // override the size and tab selection that were saved last time.
            UpdatePlannedQuickMetrics();
            ClientSize = ResourceFormSize.StartClient(this,
                typeof(PlannedTestCaseQuickEditForm), new Size(584, 562));
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(plannedTestCaseEditTabControl);
            CenterToParent();
            // Lists and the grid are initialized before FillItemToControls, which fills the grid
            // that initializeQuick set up.
            InitiallyFillLists();

            FillItemToControls();
            var noSelectableVariant = PlannedTestCase.IsEmpty;

            UpdateUI();
        }
    }
    private void PlannedTestCaseQuickEditForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        // Saves the same form and tab control state that Load restores.
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(plannedTestCaseEditTabControl);
    }
    /// <summary>
    /// Writes the controls back to the item before closing. The button's DialogResult of OK becomes
    /// the dialog's result.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
        FillControlsToItem();
        Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e) => Close();
    protected virtual ProjectSettings ReadPlannedQuickSettings() =>
        MainHost.Current.CurrentProject.Settings;
    /// <summary>
    /// Without a current user, simple dialogs are off and the description tab stays.
    /// </summary>
    protected virtual bool ReadSimplePlannedQuickDialogs() =>
        MainHost.Current.CurrentUser?.ProjectSettings.UseSimpleDialogsWhereApplicable ?? false;
    protected virtual PlannedTestCaseVariant? ReadPlannedQuickPrimaryVariant() =>
        PlannedTestCase.PrimaryVariant;
    /// <summary>
    /// Shown read-only in parentPathTextBox as the planned test unit's visual path.
    /// </summary>
    protected virtual string ReadPlannedQuickParentPath() =>
        PlannedTestCase.PlannedTestUnit.VisualPath;
    protected virtual string ReadPlannedQuickImagesPath() =>
        PlannedTestCase.HtmlEditorInlineImagesFolderPath.FullName;
    /// <summary>
    /// The images URL comes from the desktop resources for this case and is paired with the folder
    /// path in SetRawText.
    /// </summary>
    protected virtual string ReadPlannedQuickImagesUrl() =>
        MainHost.Current.DesktopResources.GetImagesUrl(PlannedTestCase);
}
