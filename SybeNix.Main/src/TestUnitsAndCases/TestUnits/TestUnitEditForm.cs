/*
 * Edits one TestUnit in a tabbed dialog: it binds the unit into the controls, writes them back
 * when OK is clicked, and keeps the dialog's layout sized to its font and DPI. Assigning TestUnit,
 * or the Load handler for a unit assigned earlier, runs BindLibraryUnit. BindLibraryUnit restores
 * every tab page, runs InitiallyFillLists to decide which pages and sections stay visible, then
 * FillItemToControls. OK, and adding a permission, run FillControlsToItem while a saving flag is
 * set. Three busy flags (binding, saving, acting), plus the quick style control's own busy state,
 * block rebinding, access changes and closing, and UpdateUI reads them to enable or disable
 * controls. Layout events post a single deferred MeasureLibraryUnitLayout, while font and DPI
 * changes rerun UpdateLibraryUnitMetrics.
 */
using System.Linq;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using ExtendedControlsLibrary;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Modules;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.TestUnitsAndCases.TestUnits;
using Main = SybeNix.Main;
/// <summary>
/// Every access to the unit, the project settings and the host modules goes through the protected
/// virtual Read, Write, Create and Include members at the end of the class, so a subclass can
/// replace them without touching the binding or layout logic.
/// </summary>
public class TestUnitEditForm : ExtendedFormBase
{
    /// <summary>
    /// Created in code and not by InitializeComponent. InitializeLibraryUnitLayout adds it as the
    /// row under the parent and title header, and reads its caption from the form resources.
    /// </summary>
    private readonly DevExpress.XtraEditors.CheckEdit archiveCheckBox = new();
    /// <summary>
    /// Each entry pairs a section panel on the first page with the auto-sized table inside it.
    /// MeasureLibraryUnitLayout pins each panel to its table's preferred height, and
    /// UpdateLibraryUnitMetrics sets the panel margins.
    /// </summary>
    private readonly List<(Control Panel, DevExpress.Utils.Layout.TablePanel Table)> _libraryUnitSections = [];
    /// <summary>
    /// Tables that fill a whole tab page: the first page's main table, the four fill pages and the
    /// bug tracker page. UpdateLibraryUnitMetrics gives each of them its padding.
    /// </summary>
    private readonly List<DevExpress.Utils.Layout.TablePanel> _libraryPageTables = [];
    private TestUnit? _testUnit;
    /// <summary>
    /// _libraryUnitReady becomes true only at the end of a successful BindLibraryUnit. The binding,
    /// saving and acting flags are the busy flags behind LibraryUnitBusy. _updatingLibraryUnitUi
    /// guards UpdateUI against reentry, and _libraryUnitLoaded is set by the Load handler.
    /// </summary>
    private bool _libraryUnitReady, _bindingLibraryUnit, _savingLibraryUnit, _actingLibraryUnit, _updatingLibraryUnitUi, _libraryUnitLoaded, _isReadOnly;
    /// <summary>
    /// Filled once in the constructor and never changed after that, which is why BindLibraryUnit
    /// and DisposeDetachedLibraryUnitPages can rely on it.
    /// </summary>
    private DevExpress.XtraTab.XtraTabPage[]? _libraryUnitPages;
    private System.Windows.Forms.TableLayoutPanel? _libraryUnitHeader;
    /// <summary>
    /// _libraryUnitLayoutQueued and _libraryUnitMetricsQueued each allow at most one pending
    /// BeginInvoke. _measuringLibraryUnit is true while MeasureLibraryUnitLayout runs.
    /// </summary>
    private bool _libraryUnitLayoutQueued, _measuringLibraryUnit, _libraryUnitMetricsQueued;

    private System.ComponentModel.IContainer? components;
    /// <summary>
    /// Not created in InitializeComponent. InitializeLibraryUnitLayout assigns it, and
    /// UpdateLibraryUnitMetrics and QueueLibraryUnitLayout do nothing while it is still null.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel libraryUnitTablePanel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit parentTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
    private Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit entailDefaultPresetCheckBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label4;
    private Main.TestUnitsAndCases.TestVariantPresets.TestVariantPresetsSelectControl presetControl;
    private Main.Permissions.ObjectPermissionsControl permissionsEditControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl variantPresetGroupBox;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage permissionsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
    private Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
    private Main.Attributes.AttributesControl attributesControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConfigureBugTracker;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl quickStylesPanel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label5;
    private Main.TestUnitsAndCases.QuickStyles.QuickStyleSelectControl defaultQuickStyleTestCaseControl;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl attributeStylesPanel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    private Main.Attributes.AttributeStyleSelectControl attributeStyleTestCaseControl;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonOptions;
    private DevExpress.XtraBars.PopupMenu selectPopupMenu;
    private DevExpress.XtraBars.BarButtonItem buttonApplyPresetsNow;
    private DevExpress.XtraBars.BarButtonItem buttonApplyPresetsNowRecursively;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl bugTrackerInfosLabel;
    /// <summary>
    /// Needs a bound TestUnit, and is only called by BindLibraryUnit after InitiallyFillLists. The
    /// preset control shows the effective preset, which may be inherited, rather than the unit's
    /// own one, so FillControlsToItem has to tell the two apart again.
    /// </summary>
    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        parentTextBox.Text = ReadLibraryUnitParentPath();
        titleTextBox.Text = TestUnit!.Title;
        // An empty (unsaved) unit always shows as not archived, whatever its flag holds.
        archiveCheckBox.Checked = !TestUnit.IsEmpty && TestUnit.IsArchive;
        // Uses the same images path and placeholder option that FillControlsToItem later passes to
        // GetRawText, so the text is read back the same way it was written in.
        descriptionControl.SetRawText(TestUnit.DescriptionRaw, ReadLibraryUnitImagesPath(), ReadLibraryUnitImagesUrl(),
            Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use, Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);

        presetControl.SelectedPreset = ReadLibraryUnitEffectivePreset();
        entailDefaultPresetCheckBox.Checked = TestUnit.EntailDefaultTestVariantPreset;
        // Each of the three controls receives the unit itself. The two style selectors also
        // receive the unit's current style from the Read members.
        attributesControl.Initialize(TestUnit, null, false);
        defaultQuickStyleTestCaseControl.Initialize(TestUnit, ReadLibraryUnitQuickStyle(), true);
        attributeStyleTestCaseControl.Initialize(TestUnit, ReadLibraryUnitChildAttributeStyle(), true);
    }
    /// <summary>
    /// Runs only inside buttonOK_Click or permissionsEditControl_BeforeAdd, after they have set
    /// _savingLibraryUnit. The base method runs before the guard below.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        // Rejects saving while unbound, during binding or an action, when read-only or not
        // writable, or with a blank title. This repeats the checks in CanSaveLibraryUnit, so
        // callers that skip those checks still fail loudly instead of writing partial data.
        if (!_libraryUnitReady || TestUnit is null || _bindingLibraryUnit || _actingLibraryUnit || IsReadOnly || !ControlsAreWritable(TestUnit) ||
            titleTextBox.Text.Trim().Length == 0)
        {
            throw new InvalidOperationException("Cannot save unavailable or read-only library unit details.");
        }

        // All control values are read into locals before any property of TestUnit is assigned, so
        // a failing read leaves the unit untouched.
        var title = titleTextBox.Text.Trim();
        // Reading the description can touch the images folder through its path and deletion
        // options, so it is read together with the other locals, before any property is written.
        var html = descriptionControl.GetRawText(ReadLibraryUnitImagesPath(), Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
            Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
        var entailDefaultPreset = entailDefaultPresetCheckBox.Checked;
        var quickStyle = defaultQuickStyleTestCaseControl.SelectedStyle;
        var attributeStyle = attributeStyleTestCaseControl.SelectedStyle;
        var selectedPreset = presetControl.SelectedPreset;
        // Both presets are read from the unit as it is before this save, so the comparison below
        // sees the inherited value and not the one about to be written.
        var effectivePreset = ReadLibraryUnitEffectivePreset();
        var ownPreset = ReadLibraryUnitOwnPreset();
        // Keeps the selected preset only when it differs from the inherited one, or when the unit
        // already owns a preset. Example: effective preset ID 7 comes from a parent, no own
        // preset, and the user leaves 7 selected, so null is written and the unit keeps
        // inheriting. If the unit owns ID 7, then 7 is written back. A null selection always
        // writes null.
        var preset = selectedPreset is not null && (effectivePreset is null || !(selectedPreset.ID == effectivePreset.ID && (ownPreset is null || ownPreset.ID <= 0))) ? selectedPreset : null;

        // IsArchive is only assigned when it actually differs, so an unchanged flag never goes
        // through its setter.
        if (archiveCheckBox.Checked != TestUnit.IsArchive)
        {
            TestUnit.IsArchive = archiveCheckBox.Checked;
        }

        // Title, description and the entail flag go straight onto the unit. The styles and the
        // preset go through the virtual writers, with the preset written last.
        TestUnit.Title = title;
        TestUnit.DescriptionRaw = html;
        TestUnit.EntailDefaultTestVariantPreset = entailDefaultPreset;
        WriteLibraryUnitQuickStyle(quickStyle);
        WriteLibraryUnitChildAttributeStyle(attributeStyle);
        WriteLibraryUnitPreset(preset);
    }
    /// <summary>
    /// The Create members called inside InitializeComponent are virtual, so overrides in a subclass
    /// run before that subclass's own constructor body.
    /// </summary>
    public TestUnitEditForm()
    {
        InitializeComponent();
        // Snapshots every tab page while all of them are still attached. BindLibraryUnit restores
        // the full set from this array after pages have been removed, and Dispose uses it to free
        // pages that are no longer parented.
        _libraryUnitPages = xtraTabControl1.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().ToArray();
        InitializeLibraryUnitLayout();

        // The BeforeAdd handler runs FillControlsToItem and stores the unit, so it is not wired in
        // the designer.
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
        }
        // No unit is bound yet, so this call hides the tab control and disables OK from the start.
        UpdateUI();
    }
    /// <summary>
    /// Read by UpdateUI and CanSaveLibraryUnit. When true, OK, the archive box and the preset
    /// options stay disabled, while the title of an empty unit stays editable.
    /// </summary>
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            // Changing access mid-operation would let UpdateUI enable writing while a save or
            // action is still running.
            if (LibraryUnitBusy)
            {
                throw new InvalidOperationException("Cannot change library unit access during binding or an action.");
            }
            _isReadOnly = value;
            UpdateUI();
        }
    }
    /// <summary>
    /// Assigning null unbinds the form: readiness is cleared and UpdateUI hides the tabs. Assigning
    /// a unit again after Load, even the same one, runs a full rebind.
    /// </summary>
    public TestUnit? TestUnit
    {
        get => _testUnit;
        set
        {
            if (LibraryUnitBusy)
            {
                throw new InvalidOperationException("Cannot rebind library unit during binding, saving or an action.");
            }
            _testUnit = value;
            // Any new unit starts as not ready, so the tabs stay hidden until binding completes.
            _libraryUnitReady = false;
            // Binding needs the form to be loaded. Before Load, only the reference is stored, and
            // testSuitEditForm_Load binds it later.
            if (_libraryUnitLoaded && value is not null)
            {
                BindLibraryUnit();
            }
            else
            {
                UpdateUI();
            }
        }
    }
    /// <summary>
    /// The quick style control counts as busy too, so its asynchronous work blocks rebinding,
    /// closing and saving. The null-conditional covers calls made before InitializeComponent has
    /// assigned it.
    /// </summary>
    private bool LibraryUnitBusy => _bindingLibraryUnit || _savingLibraryUnit || _actingLibraryUnit || defaultQuickStyleTestCaseControl?.IsBusy == true;
    /// <summary>
    /// Example: ready, not busy, not read-only, writable, but the title is only spaces, so the
    /// trimmed length is 0 and OK is disabled. The archive box stays enabled, because its check
    /// leaves out the title.
    /// </summary>
    public override void UpdateUI()
    {
        // UpdateUI is reached from TextChanged and other events that it triggers itself. The flag
        // stops that recursion, and the buttonOK null check covers calls made during
        // InitializeComponent.
        if (IsDisposed || Disposing || buttonOK is null || _updatingLibraryUnitUi)
        {
            return;
        }

        _updatingLibraryUnitUi = true;
        try
        {
            base.UpdateUI();

            // Readiness needs both the flag and a unit, because the TestUnit setter clears the
            // flag before deciding whether to bind.
            var ready = _libraryUnitReady && TestUnit is not null;
            var editable = ready && !LibraryUnitBusy;
            // canWrite does not depend on being busy. editable carries the busy check, so OK needs
            // both.
            var canWrite = ready && !IsReadOnly && ControlsAreWritable(TestUnit!);
            // While unbound or while binding, the whole tab control is hidden. While saving or
            // running an action it stays visible but disabled.
            xtraTabControl1.Visible = ready;
            xtraTabControl1.Enabled = editable;
            buttonOK.Enabled = editable && canWrite && titleTextBox.Text.Trim().Length > 0;
            // Cancel ignores readiness, so an unbound form or one whose binding failed can still
            // be dismissed.
            buttonCancel.Enabled = !LibraryUnitBusy;
            archiveCheckBox.Enabled = editable && canWrite;

            // Permission entries can be added or edited exactly when OK is enabled, since adding
            // one saves the unit first.
            permissionsEditControl.AllowNew = permissionsEditControl.AllowEdit = buttonOK.Enabled;
            // The title of an empty, new unit stays editable even when the form is read-only or
            // the controls are not writable, so a title can be entered before the first store.
            titleTextBox.Properties.ReadOnly = !ready || (!TestUnit!.IsEmpty && (IsReadOnly || !ControlsAreWritable(TestUnit)));
            // A new, empty unit gets no preset options button. When it is visible, it is enabled
            // only with a selected preset, and presetControl_SelectedIndexChanged refreshes that.
            buttonOptions.Visible = ready && !TestUnit!.IsEmpty;
            buttonOptions.Enabled = editable && canWrite && presetControl.SelectedPreset is not null;
        }
        finally
        {
            _updatingLibraryUnitUi = false;
        }
    }
    #region Permissions-Funktionalität
    /// <summary>
    /// Adding a permission needs a stored unit. The form fields are written into the unit and the
    /// unit is stored before the permissions control creates its entry. Throwing here aborts the
    /// add.
    /// </summary>
    private void permissionsEditControl_BeforeAdd(object? sender, System.EventArgs e)
    {
        // Uses the same save conditions as the OK button, so a permission cannot be created where
        // OK would refuse the save.
        if (!CanSaveLibraryUnit())
        {
            throw new InvalidOperationException("Cannot create permissions for an unavailable or read-only library unit.");
        }
        // The busy flag is set before FillControlsToItem, which is why FillControlsToItem does not
        // test _savingLibraryUnit itself. Reentrant rebinds and closing are blocked until the
        // finally clears it.
        _savingLibraryUnit = true;
        UpdateUI();
        try
        {
            FillControlsToItem();
            // Storing happens after the fields are written, so the stored unit already carries the
            // title and settings entered in the form.
            StoreLibraryUnitIfEmpty();
        }
        finally
        {
            _savingLibraryUnit = false;
            UpdateUI();
        }
    }
    #endregion

    /// <summary>
    /// Unlike the guard in FillControlsToItem, this also treats a running save and a busy quick
    /// style control as blocking, through LibraryUnitBusy. It is the check OK and BeforeAdd run
    /// before setting _savingLibraryUnit.
    /// </summary>
    private bool CanSaveLibraryUnit() =>
        _libraryUnitReady && TestUnit is not null && !LibraryUnitBusy && !IsReadOnly && ControlsAreWritable(TestUnit) &&
        titleTextBox.Text.Trim().Length > 0;
    /// <summary>
    /// The designer container is disposed first, then the snapshot pages that are no longer
    /// attached, and the base form last. The base form then disposes the tab control together with
    /// the pages still attached to it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components is not null))
        {
            components.Dispose();
        }

        if (disposing)
        {
            // Tab pages removed from the tab control are no longer disposed with it, so they are
            // freed here explicitly.
            DisposeDetachedLibraryUnitPages();
        }

        base.Dispose(disposing);
    }
    /// <summary>
    /// Creates the controls and applies sizes, fonts and texts from the form resources. Five
    /// editors come from the virtual Create members. InitializeLibraryUnitLayout later moves most
    /// of these controls into layout tables, so the positions set here do not decide the final
    /// layout.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(TestUnitEditForm));
        buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        descriptionControl = (Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)CreateLibraryUnitDescription();
        titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        parentTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
        label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        presetControl = CreateLibraryUnitPresets();
        entailDefaultPresetCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        permissionsEditControl = CreateLibraryUnitPermissions();
        xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        attributeStylesPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        attributeStyleTestCaseControl = CreateLibraryUnitAttributeStyles();
        quickStylesPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        label5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        defaultQuickStyleTestCaseControl = CreateLibraryUnitQuickStyles();
        variantPresetGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        buttonOptions = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
        selectPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
        buttonApplyPresetsNow = new DevExpress.XtraBars.BarButtonItem();
        buttonApplyPresetsNowRecursively = new DevExpress.XtraBars.BarButtonItem();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        permissionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        attributesControl = CreateLibraryUnitAttributes();
        bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        propertyGrid = new Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)parentTextBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)entailDefaultPresetCheckBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
        xtraTabControl1.SuspendLayout();
        xtraTabPage1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)attributeStylesPanel).BeginInit();
        attributeStylesPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)quickStylesPanel).BeginInit();
        quickStylesPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)variantPresetGroupBox).BeginInit();
        variantPresetGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)selectPopupMenu).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        xtraTabPage2.SuspendLayout();
        permissionsTabPage.SuspendLayout();
        attributesTabPage.SuspendLayout();
        bugTrackerTabPage.SuspendLayout();
        informationTabPage.SuspendLayout();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += new System.EventHandler(buttonOK_Click);
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // label1
        // 
        label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
        label1.Appearance.Options.UseFont = true;
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // descriptionControl
        // 
        descriptionControl.BackColor = SystemColors.ControlDark;
        resources.ApplyResources(descriptionControl, "descriptionControl");
        descriptionControl.Name = "descriptionControl";
        // 
        // titleTextBox
        // 
        resources.ApplyResources(titleTextBox, "titleTextBox");
        titleTextBox.Bold = false;
        titleTextBox.Name = "titleTextBox";
        titleTextBox.Properties.Appearance.Font = (Font)resources.GetObject("titleTextBox.Properties.Appearance.Font");
        titleTextBox.Properties.Appearance.Options.UseFont = true;
        titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
        titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
        titleTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
        titleTextBox.TextChanged += new System.EventHandler(textBox2_TextChanged);
        // 
        // parentTextBox
        // 
        resources.ApplyResources(parentTextBox, "parentTextBox");
        parentTextBox.Name = "parentTextBox";
        parentTextBox.Properties.Appearance.Font = (Font)resources.GetObject("parentTextBox.Properties.Appearance.Font");
        parentTextBox.Properties.Appearance.Options.UseFont = true;
        parentTextBox.Properties.Mask.EditMask = resources.GetString("parentTextBox.Properties.Mask.EditMask");
        parentTextBox.Properties.NullValuePrompt = resources.GetString("parentTextBox.Properties.NullValuePrompt");
        parentTextBox.Properties.ReadOnly = true;
        parentTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
        parentTextBox.TabStop = false;
        // 
        // label2
        // 
        label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
        label2.Appearance.Options.UseFont = true;
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // presetControl
        // 
        resources.ApplyResources(presetControl, "presetControl");
        presetControl.Appearance.Font = (Font)resources.GetObject("presetControl.Appearance.Font");
        presetControl.Appearance.Options.UseFont = true;
        presetControl.Name = "presetControl";
        presetControl.SelectedIndexChanged += new System.EventHandler(presetControl_SelectedIndexChanged);
        // 
        // entailDefaultPresetCheckBox
        // 
        resources.ApplyResources(entailDefaultPresetCheckBox, "entailDefaultPresetCheckBox");
        entailDefaultPresetCheckBox.Name = "entailDefaultPresetCheckBox";
        entailDefaultPresetCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("entailDefaultPresetCheckBox.Properties.Appearance.Font");
        entailDefaultPresetCheckBox.Properties.Appearance.Options.UseFont = true;
        entailDefaultPresetCheckBox.Properties.AutoWidth = true;
        entailDefaultPresetCheckBox.Properties.Caption = resources.GetString("entailDefaultPresetCheckBox.Properties.Caption");
        // 
        // label4
        // 
        label4.Appearance.Font = (Font)resources.GetObject("label4.Appearance.Font");
        label4.Appearance.Options.UseFont = true;
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        // 
        // permissionsEditControl
        // 
        permissionsEditControl.AllowEdit = false;
        permissionsEditControl.AllowNew = false;
        permissionsEditControl.Appearance.Font = (Font)resources.GetObject("permissionsEditControl.Appearance.Font");
        permissionsEditControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(permissionsEditControl, "permissionsEditControl");
        permissionsEditControl.Name = "permissionsEditControl";
        // 
        // xtraTabControl1
        // 
        xtraTabControl1.AppearancePage.Header.Font = (Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
        xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
        resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
        xtraTabControl1.Name = "xtraTabControl1";
        xtraTabControl1.SelectedTabPage = xtraTabPage1;
        xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
        {
            xtraTabPage1, xtraTabPage2, permissionsTabPage, attributesTabPage, bugTrackerTabPage, informationTabPage
        });
        // 
        // xtraTabPage1
        // 
        xtraTabPage1.Controls.Add(attributeStylesPanel);
        xtraTabPage1.Controls.Add(quickStylesPanel);
        xtraTabPage1.Controls.Add(variantPresetGroupBox);
        xtraTabPage1.Controls.Add(parentTextBox);
        xtraTabPage1.Controls.Add(titleTextBox);
        xtraTabPage1.Controls.Add(label1);
        xtraTabPage1.Controls.Add(label2);
        xtraTabPage1.Name = "xtraTabPage1";
        resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
        // 
        // attributeStylesPanel
        // 
        resources.ApplyResources(attributeStylesPanel, "attributeStylesPanel");
        attributeStylesPanel.BorderStyle = BorderStyles.NoBorder;
        attributeStylesPanel.Controls.Add(myLabelControl1);
        attributeStylesPanel.Controls.Add(attributeStyleTestCaseControl);
        attributeStylesPanel.Name = "attributeStylesPanel";
        // 
        // myLabelControl1
        // 
        myLabelControl1.Appearance.Font = (Font)resources.GetObject("myLabelControl1.Appearance.Font");
        myLabelControl1.Appearance.Options.UseFont = true;
        resources.ApplyResources(myLabelControl1, "myLabelControl1");
        myLabelControl1.Name = "myLabelControl1";
        // 
        // attributeStyleTestCaseControl
        // 
        resources.ApplyResources(attributeStyleTestCaseControl, "attributeStyleTestCaseControl");
        attributeStyleTestCaseControl.Appearance.Font = (Font)resources.GetObject("attributeStyleTestCaseControl.Appearance.Font");
        attributeStyleTestCaseControl.Appearance.Options.UseFont = true;
        attributeStyleTestCaseControl.Name = "attributeStyleTestCaseControl";
        // 
        // quickStylesPanel
        // 
        resources.ApplyResources(quickStylesPanel, "quickStylesPanel");
        quickStylesPanel.BorderStyle = BorderStyles.NoBorder;
        quickStylesPanel.Controls.Add(label5);
        quickStylesPanel.Controls.Add(defaultQuickStyleTestCaseControl);
        quickStylesPanel.Name = "quickStylesPanel";
        // 
        // label5
        // 
        label5.Appearance.Font = (Font)resources.GetObject("label5.Appearance.Font");
        label5.Appearance.Options.UseFont = true;
        resources.ApplyResources(label5, "label5");
        label5.Name = "label5";
        // 
        // defaultQuickStyleTestCaseControl
        // 
        resources.ApplyResources(defaultQuickStyleTestCaseControl, "defaultQuickStyleTestCaseControl");
        defaultQuickStyleTestCaseControl.Appearance.Font = (Font)resources.GetObject("defaultQuickStyleTestCaseControl.Appearance.Font");
        defaultQuickStyleTestCaseControl.Appearance.Options.UseFont = true;
        defaultQuickStyleTestCaseControl.Name = "defaultQuickStyleTestCaseControl";
        // 
        // variantPresetGroupBox
        // 
        resources.ApplyResources(variantPresetGroupBox, "variantPresetGroupBox");
        variantPresetGroupBox.BorderStyle = BorderStyles.NoBorder;
        variantPresetGroupBox.Controls.Add(buttonOptions);
        variantPresetGroupBox.Controls.Add(entailDefaultPresetCheckBox);
        variantPresetGroupBox.Controls.Add(presetControl);
        variantPresetGroupBox.Controls.Add(label4);
        variantPresetGroupBox.Name = "variantPresetGroupBox";
        // 
        // buttonOptions
        // 
        resources.ApplyResources(buttonOptions, "buttonOptions");
        buttonOptions.Appearance.Font = (Font)resources.GetObject("buttonOptions.Appearance.Font");
        buttonOptions.Appearance.Options.UseFont = true;
        buttonOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
        buttonOptions.DropDownControl = selectPopupMenu;
        buttonOptions.ImageOptions.Image = null;
        buttonOptions.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
        buttonOptions.MenuManager = barManager;
        buttonOptions.Name = "buttonOptions";
        // 
        // selectPopupMenu
        // 
        selectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
        {
            new DevExpress.XtraBars.LinkPersistInfo(buttonApplyPresetsNow),
            new DevExpress.XtraBars.LinkPersistInfo(buttonApplyPresetsNowRecursively)
        });
        selectPopupMenu.Manager = barManager;
        selectPopupMenu.Name = "selectPopupMenu";
        // 
        // buttonApplyPresetsNow
        // 
        resources.ApplyResources(buttonApplyPresetsNow, "buttonApplyPresetsNow");
        buttonApplyPresetsNow.Id = 2;
        buttonApplyPresetsNow.Name = "buttonApplyPresetsNow";
        buttonApplyPresetsNow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(buttonApplyPresetsNow_ItemClick);
        // 
        // buttonApplyPresetsNowRecursively
        // 
        resources.ApplyResources(buttonApplyPresetsNowRecursively, "buttonApplyPresetsNowRecursively");
        buttonApplyPresetsNowRecursively.Id = 3;
        buttonApplyPresetsNowRecursively.Name = "buttonApplyPresetsNowRecursively";
        buttonApplyPresetsNowRecursively.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(buttonApplyPresetsNowRecursively_ItemClick);
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[]
        {
            buttonMenuImport, buttonMenuLink, buttonApplyPresetsNow, buttonApplyPresetsNowRecursively
        });
        barManager.MaxItemId = 4;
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
        // xtraTabPage2
        // 
        xtraTabPage2.Controls.Add(descriptionControl);
        xtraTabPage2.Name = "xtraTabPage2";
        resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
        // 
        // permissionsTabPage
        // 
        permissionsTabPage.Controls.Add(permissionsEditControl);
        permissionsTabPage.Name = "permissionsTabPage";
        resources.ApplyResources(permissionsTabPage, "permissionsTabPage");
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
        // bugTrackerTabPage
        // 
        bugTrackerTabPage.Controls.Add(bugTrackerInfosLabel);
        bugTrackerTabPage.Controls.Add(buttonConfigureBugTracker);
        bugTrackerTabPage.Name = "bugTrackerTabPage";
        resources.ApplyResources(bugTrackerTabPage, "bugTrackerTabPage");
        // 
        // bugTrackerInfosLabel
        // 
        resources.ApplyResources(bugTrackerInfosLabel, "bugTrackerInfosLabel");
        bugTrackerInfosLabel.Appearance.Font = (Font)resources.GetObject("bugTrackerInfosLabel.Appearance.Font");
        bugTrackerInfosLabel.Appearance.ForeColor = Color.FromArgb(40, 40, 40);
        bugTrackerInfosLabel.Appearance.Options.UseFont = true;
        bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
        bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
        bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
        // 
        // buttonConfigureBugTracker
        // 
        buttonConfigureBugTracker.Appearance.Font = (Font)resources.GetObject("buttonConfigureBugTracker.Appearance.Font");
        buttonConfigureBugTracker.Appearance.Options.UseFont = true;
        resources.ApplyResources(buttonConfigureBugTracker, "buttonConfigureBugTracker");
        buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
        buttonConfigureBugTracker.WantDrawFocusRectangle = true;
        buttonConfigureBugTracker.Click += new System.EventHandler(buttonConfigureBugTracker_Click);
        // 
        // informationTabPage
        // 
        informationTabPage.Controls.Add(propertyGrid);
        informationTabPage.Name = "informationTabPage";
        resources.ApplyResources(informationTabPage, "informationTabPage");
        // 
        // propertyGrid
        // 
        propertyGrid.Appearance.Font = (Font)resources.GetObject("propertyGrid.Appearance.Font");
        propertyGrid.Appearance.Options.UseFont = true;
        resources.ApplyResources(propertyGrid, "propertyGrid");
        propertyGrid.Name = "propertyGrid";
        propertyGrid.ShowCategories = true;
        // 
        // formBottomPanel1
        // 
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // TestUnitEditForm
        // 
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(xtraTabControl1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        IconOptions.ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "TestUnitEditForm";
        ShowInTaskbar = false;
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(testSuitEditForm_FormClosing);
        Load += new System.EventHandler(testSuitEditForm_Load);
        Shown += new System.EventHandler(TestSuitEditForm_Shown);
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)parentTextBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)entailDefaultPresetCheckBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
        xtraTabControl1.ResumeLayout(false);
        xtraTabPage1.ResumeLayout(false);
        xtraTabPage1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)attributeStylesPanel).EndInit();
        attributeStylesPanel.ResumeLayout(false);
        attributeStylesPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)quickStylesPanel).EndInit();
        quickStylesPanel.ResumeLayout(false);
        quickStylesPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)variantPresetGroupBox).EndInit();
        variantPresetGroupBox.ResumeLayout(false);
        variantPresetGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)selectPopupMenu).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        xtraTabPage2.ResumeLayout(false);
        permissionsTabPage.ResumeLayout(false);
        attributesTabPage.ResumeLayout(false);
        bugTrackerTabPage.ResumeLayout(false);
        informationTabPage.ResumeLayout(false);
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
    /// <summary>
    /// Sets _libraryUnitLoaded first, so a TestUnit assigned from now on binds right away in the
    /// setter and no longer waits for this handler.
    /// </summary>
    private void testSuitEditForm_Load(object? sender, System.EventArgs e)
    {
        _libraryUnitLoaded = true;
        // The minimum size is cleared before state is restored, so a saved smaller size is not
        // clamped. MeasureLibraryUnitLayout sets the real minimum size later.
        MinimumSize = Size.Empty;
        var designerSize = ClientSize;
        WinFormsPersistanceHelper.RestoreState(this);
        // A restored state is detected only by a changed client size. When nothing was restored,
        // the designer size is used and the dialog is centered.
        bool restoredState = ClientSize != designerSize;
        // The 579 by 481 size is the same base size MeasureLibraryUnitLayout passes to
        // ResourceMinimumOuter.
        Main.Helper.Layout.DialogTableLayout.ApplyOriginalClient(this, typeof(TestUnitEditForm), new Size(579, 481), restoredState, ClientSize);
        if (!restoredState)
        {
            CenterToParent();
        }
        // Covers a TestUnit that was assigned before Load, when the setter deferred binding.
        if (TestUnit is not null)
        {
            BindLibraryUnit();
        }

        // BindLibraryUnit already ends with this call, but it is also needed when no unit has been
        // assigned yet.
        UpdateLibraryUnitMetrics();
        titleTextBox.Focus();
    }
    /// <summary>
    /// Focus is set again once the form is shown, since a focus request made in Load, before the
    /// form is visible, may not take effect.
    /// </summary>
    private void TestSuitEditForm_Shown(object? sender, System.EventArgs e)
    {
        titleTextBox.Focus();
    }
    /// <summary>
    /// The OK button depends on the trimmed title being non-empty, so every edit of the title
    /// updates the UI.
    /// </summary>
    private void textBox2_TextChanged(object? sender, System.EventArgs e)
    {
        UpdateUI();
    }
    /// <summary>
    /// The options button is enabled only with a selected preset, so every change of selection
    /// updates the UI.
    /// </summary>
    private void presetControl_SelectedIndexChanged(object? sender, System.EventArgs e)
    {
        UpdateUI();
    }
    /// <summary>
    /// Bound to the designer button whose DialogResult is OK, which would otherwise close the
    /// dialog even when the save below is refused or fails.
    /// </summary>
    private void buttonOK_Click(object? sender, System.EventArgs e)
    {
        // Clears the designer DialogResult.OK, so that a refused or failing save does not close
        // the dialog. The result is set back to OK only after FillControlsToItem succeeds.
        DialogResult = DialogResult.None;
        if (!CanSaveLibraryUnit())
        {
            return;
        }

        _savingLibraryUnit = true;
        UpdateUI();
        try
        {
            // If this throws, the finally block still clears the flag and the exception leaves the
            // handler before DialogResult is set, so the dialog stays open with None.
            FillControlsToItem();
        }
        finally
        {
            _savingLibraryUnit = false;
            UpdateUI();
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// The window state is saved only when closing goes ahead, so a refused close saves nothing.
    /// </summary>
    private void testSuitEditForm_FormClosing(object? sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        // Closing during a save or an action is refused, because the running work still uses the
        // form's controls and the unit.
        if (LibraryUnitBusy)
        {
            e.Cancel = true;
            DialogResult = DialogResult.None;
            return;
        }
        // Saved here and restored in the Load handler, which detects a restored state by a changed
        // client size.
        WinFormsPersistanceHelper.SaveState(this);
    }

    /// <summary>
    /// Runs inside RunLibraryUnitAction, so the tab control and OK are disabled and closing is
    /// refused while the bug tracker is being configured.
    /// </summary>
    private void buttonConfigureBugTracker_Click(object? sender, System.EventArgs e)
    {
        // Also checks Enabled, because an Enter key or a queued click can reach the handler after
        // the button was disabled.
        if (!_libraryUnitReady || LibraryUnitBusy || !buttonConfigureBugTracker.Enabled)
        {
            return;
        }

        RunLibraryUnitAction(() =>
        {
            ConfigureLibraryUnitBugTracker();
            // The summary and the enabled state are reread, because configuring can change both.
            bugTrackerInfosLabel.Text = ReadLibraryUnitBugSummary();
            buttonConfigureBugTracker.Enabled = ReadLibraryUnitBugConfigurable();
        });
    }
    private void buttonApplyPresetsNow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        ApplyLibraryUnitSelection(recursive: false);
    }
    private void buttonApplyPresetsNowRecursively_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        ApplyLibraryUnitSelection(recursive: true);
    }

    /// <summary>
    /// The pattern captures the selected preset into a local before the action starts, so the
    /// action applies the preset that was checked here even if the selection changes afterwards.
    /// </summary>
    private void ApplyLibraryUnitSelection(bool recursive)
    {
        // Repeats every condition UpdateUI uses for the options button, since menu items can still
        // fire after the button became hidden or disabled.
        if (!_libraryUnitReady || LibraryUnitBusy || !buttonOptions.Visible || !buttonOptions.Enabled || presetControl.SelectedPreset is not { } preset)
        {
            return;
        }
        RunLibraryUnitAction(() => ApplyLibraryUnitPreset(preset, recursive));
    }

    /// <summary>
    /// Sets the acting flag, which disables the tab control and OK and makes closing refuse, and
    /// clears it in finally, so an exception from the action still re-enables the form before it
    /// propagates.
    /// </summary>
    private void RunLibraryUnitAction(Action action)
    {
        _actingLibraryUnit = true;
        UpdateUI();
        try
        {
            action();
        }
        finally
        {
            _actingLibraryUnit = false;
            UpdateUI();
        }
    }

    /// <summary>
    /// A two-column, two-row table: labels in column 0, parent path and title editors in column 1.
    /// The 46 px label column only holds until UpdateLibraryUnitHeaderWidth sets the measured
    /// width.
    /// </summary>
    private void InitializeLibraryUnitHeader()
    {
        var header = _libraryUnitHeader = new()
        {
            Name = "libraryUnitHeader", AutoSize = true, AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
            ColumnCount = 2, RowCount = 2, Padding = Padding.Empty, Margin = Padding.Empty
        };
        header.ColumnStyles.Add(new(System.Windows.Forms.SizeType.Absolute, 46F));
        header.ColumnStyles.Add(new(System.Windows.Forms.SizeType.Percent, 100F));
        header.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        header.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        (Control Control, int Column, int Row)[] fields =
        [
            (label1, 0, 0), (parentTextBox, 1, 0), (label2, 0, 1), (titleTextBox, 1, 1)
        ];
        foreach (var item in fields)
        {
            header.Controls.Add(item.Control, item.Column, item.Row);
            item.Control.Dock = System.Windows.Forms.DockStyle.Fill;
            // Size limits from the resources are cleared, so that the docked controls fill their
            // cells. Only parentTextBox gets its limits set again later, in
            // MeasureLibraryUnitLayout.
            item.Control.MinimumSize = item.Control.MaximumSize = Size.Empty;
            // Tab order runs row by row: label, then editor. Example: titleTextBox at column 1,
            // row 1 gets 1*2+1 = 3.
            item.Control.TabIndex = item.Row * 2 + item.Column;
            // Labels grow vertically and wrap at the top of their cell, so a long caption in a
            // narrow label column takes more lines instead of being cut off.
            if (item.Control is DevExpress.XtraEditors.LabelControl label)
            {
                label.AutoSizeMode = LabelAutoSizeMode.Vertical;
                label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                label.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            }
        }
        SybeNix.Main.Helper.WizardPageLayout.AddRow(libraryUnitTablePanel, header);
        // AddRow may assign its own margin, so the margin is reset after the row has been added.
        header.Margin = Padding.Empty;
        // The label column is capped at 40 percent of the header width, so any resize of the
        // header has to recompute it.
        header.SizeChanged += (_, __) => UpdateLibraryUnitHeaderWidth();
    }

    /// <summary>
    /// Called from the header's SizeChanged, from UpdateLibraryUnitMetrics and from
    /// MeasureLibraryUnitLayout. It does nothing before the header exists or after it is disposed.
    /// </summary>
    private void UpdateLibraryUnitHeaderWidth()
    {
        var header = _libraryUnitHeader;
        if (header is null || header.IsDisposed)
        {
            return;
        }

        // The label column width is the widest single-line label text, with mnemonic ampersands
        // removed. It is capped at 40% of the header width and then gets 6 logical pixels of
        // spacing. Example: labels of 70 and 90 px in a 500 px header give min(90, 200) + 6 = 96.
        var required = Math.Min(new[] { label1, label2 }.Max(label => TextRenderer.MeasureText(
            label.Text.Replace("&", string.Empty), label.Font, Size.Empty,
            TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width)
            , Math.Max(1, (int)(header.ClientSize.Width * .4)))
            + LogicalToDeviceUnits(6);
        // The width is only reassigned when it changes by more than half a pixel. This avoids
        // layout loops, because SizeChanged calls back into this method.
        if (Math.Abs(header.ColumnStyles[0].Width - required) > .5F)
        {
            header.ColumnStyles[0].Width = required;
        }
    }
    /// <summary>
    /// Runs on every bind, inside BindLibraryUnit, after all pages have been restored. It must run
    /// before FillItemToControls, which relies on the permissions and information controls already
    /// set up here.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // The three first-page sections are shown or hidden by the current project's settings,
        // which are read again on every bind.
        SybeNix.Main.Helper.WizardPageLayout.SetAutoRowVisible(variantPresetGroupBox, ReadLibraryUnitUseVariants());
        SybeNix.Main.Helper.WizardPageLayout.SetAutoRowVisible(quickStylesPanel, ReadLibraryUnitUseQuickStyles());
        SybeNix.Main.Helper.WizardPageLayout.SetAutoRowVisible(attributeStylesPanel, ReadLibraryUnitUseAttributeStyles());
        buttonConfigureBugTracker.Enabled = ReadLibraryUnitBugConfigurable();
        bugTrackerInfosLabel.Text = ReadLibraryUnitBugSummary();

        // Removing the page here is undone by the next BindLibraryUnit, which restores all pages
        // from _libraryUnitPages.
        if (!ReadLibraryUnitCanEditPermissions())
        {
            // This removal comes before IncludeLibraryUnitPermissionsPage, so the global hide
            // check sees the page already gone when permissions cannot be edited.
            xtraTabControl1.TabPages.Remove(permissionsTabPage);
        }

        IncludeLibraryUnitBugPage();

        // Permissions are only initialized when the page survives both the permission check and
        // the global hide check.
        if (IncludeLibraryUnitPermissionsPage())
        {
            permissionsEditControl.Initialize(TestUnit!);
        }

        IncludeLibraryUnitAttributesPage();
        if (IncludeLibraryUnitInformationPage())
        {
            BindLibraryUnitInformation();
        }
    }
    /// <summary>
    /// If InitiallyFillLists or FillItemToControls throws, readiness stays false, the tabs stay
    /// hidden, the metrics update is skipped and the exception reaches the TestUnit setter or the
    /// Load handler.
    /// </summary>
    private void BindLibraryUnit()
    {
        _bindingLibraryUnit = true;
        // The readiness flag is cleared before the work starts, so a failure while filling leaves
        // the tabs hidden and OK disabled.
        _libraryUnitReady = false;
        UpdateUI();
        try
        {
            // The page set is rebuilt from the full snapshot each time, so pages hidden for a
            // previous unit can reappear for this one.
            xtraTabControl1.TabPages.Clear();
            xtraTabControl1.TabPages.AddRange(_libraryUnitPages!);
            InitiallyFillLists();
            FillItemToControls();
            _libraryUnitReady = true;
        }
        finally
        {
            _bindingLibraryUnit = false;
            UpdateUI();
        }

        // Runs after the finally block, so metrics are measured with the final visibility and
        // readiness state.
        UpdateLibraryUnitMetrics();
    }
    /// <summary>
    /// Uses the constructor snapshot. A page whose Parent is null was removed by InitiallyFillLists
    /// or by one of the Include checks and would otherwise never be disposed.
    /// </summary>
    private void DisposeDetachedLibraryUnitPages()
    {
        if (_libraryUnitPages is null)
        {
            return;
        }

        foreach (var page in _libraryUnitPages)
        {
            // Only detached pages are disposed here. Attached pages are disposed together with the
            // tab control.
            if (page.Parent is null && !page.IsDisposed)
            {
                page.Dispose();
            }
        }
    }
    /// <summary>
    /// Called once from the constructor, before the window handle exists, so the
    /// QueueLibraryUnitLayout calls it triggers return early until then. On the first page the rows
    /// follow the AddRow order: header, archive box, then the preset, quick style and attribute
    /// style sections.
    /// </summary>
    private void InitializeLibraryUnitLayout()
    {
        Padding = Padding.Empty;
        xtraTabControl1.Dock = DockStyle.Fill;
        xtraTabControl1.TabIndex = 0;
        foreach (DevExpress.XtraTab.XtraTabPage page in xtraTabControl1.TabPages)
        {
            page.Padding = Padding.Empty;
        }

        libraryUnitTablePanel = SybeNix.Main.Helper.WizardPageLayout.CreateTable(xtraTabPage1, growHeight: true);
        libraryUnitTablePanel.Name = "libraryUnitTablePanel";
        _libraryPageTables.Add(libraryUnitTablePanel);

        InitializeLibraryUnitHeader();
        // A separate resource manager reads the archive caption, because InitializeComponent's
        // resource manager is a local that is not kept.
        archiveCheckBox.Text = new System.ComponentModel.ComponentResourceManager(
            typeof(TestUnitEditForm)).GetString("ArchiveTestUnit");
        SybeNix.Main.Helper.WizardPageLayout.AddRow(libraryUnitTablePanel, archiveCheckBox);

        titleTextBox.UseContentBasedHeight = true;
        titleTextBox.Properties.AutoHeight = true;
        parentTextBox.Properties.ReadOnly = true;
        // Word wrap is needed for the wrapped-text height that MeasureLibraryUnitLayout computes
        // for this box.
        parentTextBox.Properties.WordWrap = true;
        var presetSection = AddLibraryUnitSection(variantPresetGroupBox);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(presetSection, label4);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(presetSection, presetControl);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(presetSection, entailDefaultPresetCheckBox);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(presetSection, buttonOptions);
        SybeNix.Main.Helper.WizardPageLayout.ConfigureButton(buttonOptions);
        // These two are set again after ConfigureButton, so the dropdown keeps no image and the
        // default arrow whatever ConfigureButton sets.
        buttonOptions.ImageOptions.Image = null;
        buttonOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;

        var quickSection = AddLibraryUnitSection(quickStylesPanel);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(quickSection, label5);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(quickSection, defaultQuickStyleTestCaseControl);

        var attributeSection = AddLibraryUnitSection(attributeStylesPanel);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(attributeSection, myLabelControl1);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(attributeSection, attributeStyleTestCaseControl);

        AddLibraryUnitFillPage(xtraTabPage2, descriptionControl);
        AddLibraryUnitFillPage(permissionsTabPage, permissionsEditControl);
        AddLibraryUnitFillPage(attributesTabPage, attributesControl);
        AddLibraryUnitFillPage(informationTabPage, propertyGrid);
        var bugTable = SybeNix.Main.Helper.WizardPageLayout.CreateTable(bugTrackerTabPage, true);
        _libraryPageTables.Add(bugTable);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(bugTable, bugTrackerInfosLabel);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(bugTable, buttonConfigureBugTracker);
        SybeNix.Main.Helper.WizardPageLayout.ConfigureButton(buttonConfigureBugTracker);

        // Skin indents are turned off on every table, so spacing comes only from the paddings and
        // margins set in UpdateLibraryUnitMetrics.
        foreach (var table in _libraryPageTables.Concat(_libraryUnitSections.Select(section => section.Table)))
        {
            table.UseSkinIndents = false;
        }
        SybeNix.Main.Helper.Layout.DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, sizeGrip: true, typeof(TestUnitEditForm));
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

        // The four buttons size themselves to their text, and any change of text or size queues a
        // new measurement of the form's minimum size.
        foreach (var button in new DevExpress.XtraEditors.SimpleButton[] { buttonOK, buttonCancel, buttonOptions, buttonConfigureBugTracker })
        {
            Control control = button;
            control.AutoSize = true;
            control.TextChanged += (_, __) => QueueLibraryUnitLayout();
            control.SizeChanged += (_, __) => QueueLibraryUnitLayout();
        }
        foreach (var label in new DevExpress.XtraEditors.LabelControl[] { label1, label2, label4, label5, myLabelControl1, bugTrackerInfosLabel })
        {
            label.TextChanged += (_, __) => QueueLibraryUnitLayout();
        }
        entailDefaultPresetCheckBox.TextChanged += (_, __) => QueueLibraryUnitLayout();
        SizeChanged += (_, __) => QueueLibraryUnitLayout();
        xtraTabControl1.SelectedPageChanged += (_, __) => QueueLibraryUnitLayout();
        // Measuring is skipped while the form is hidden, so this Shown handler makes sure it
        // happens once the form is visible.
        Shown += (_, __) => UpdateLibraryUnitMetrics();
        UpdateLibraryUnitMetrics();
    }
    /// <summary>
    /// The section panel becomes one row of the main table, and its inner table docks to the top
    /// and sizes itself to its content. MeasureLibraryUnitLayout later pins the panel's height to
    /// that table's preferred height.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel AddLibraryUnitSection(DevExpress.XtraEditors.PanelControl panel)
    {
        var table = SybeNix.Main.Helper.WizardPageLayout.CreateTable(panel, false);
        table.Dock = DockStyle.Top;
        table.AutoSize = true;
        table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        table.Padding = System.Windows.Forms.Padding.Empty;
        panel.BorderStyle = BorderStyles.NoBorder;
        SybeNix.Main.Helper.WizardPageLayout.AddRow(libraryUnitTablePanel, panel);
        _libraryUnitSections.Add((panel, table));
        return table;
    }
    /// <summary>
    /// The content fills a single growing row, and its size limits are cleared so the page decides
    /// its size. A size change of the content queues a new measurement.
    /// </summary>
    private void AddLibraryUnitFillPage(Control page, Control content)
    {
        var table = SybeNix.Main.Helper.WizardPageLayout.CreateTable(page, false);
        _libraryPageTables.Add(table);
        SybeNix.Main.Helper.WizardPageLayout.AddRow(table, content, grow: true);
        content.Margin = Padding.Empty;
        content.MinimumSize = content.MaximumSize = Size.Empty;
        content.SizeChanged += (_, __) => QueueLibraryUnitLayout();
    }
    /// <summary>
    /// All spacing is given in logical pixels and scaled by LogicalToDeviceUnits. Example: at 144
    /// DPI the 16 logical pixel page padding becomes 16 * 144 / 96 = 24 device pixels. It ends by
    /// queueing a full measurement.
    /// </summary>
    private void UpdateLibraryUnitMetrics()
    {
        if (libraryUnitTablePanel is null || IsDisposed)
        {
            return;
        }

        // The font is pushed down only through the tab control's subtree. The footer buttons get
        // it in the loop below.
        ApplyLibraryUnitFont(xtraTabControl1);
        xtraTabControl1.AppearancePage.Header.Font = Font;
        xtraTabControl1.AppearancePage.Header.Options.UseFont = true;

        foreach (var button in new DevExpress.XtraEditors.SimpleButton[] { buttonOK, buttonCancel, buttonOptions, buttonConfigureBugTracker })
        {
            button.Font = Font;
            button.Appearance.Font = Font;
            button.Appearance.Options.UseFont = true;
            button.MaximumSize = Size.Empty;
            // The resource button size is taken as logical units and scaled. The maximum size is
            // cleared first, so the auto-sized button can grow past that minimum.
            button.MinimumSize = LogicalToDeviceUnits(
                SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceButtonSize(typeof(TestUnitEditForm), button));
            button.Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0);
        }

        foreach (var table in _libraryPageTables)
        {
            // A table whose content supplies its own inset, as reported by SuppliesInset, gets no
            // padding, so the inset is not doubled.
            table.Padding = SybeNix.Main.Helper.Layout.DialogTabContent.SuppliesInset(table) ? System.Windows.Forms.Padding.Empty
                : new System.Windows.Forms.Padding(LogicalToDeviceUnits(16));
        }
        formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
        foreach (var button in new[] { buttonOK, buttonCancel })
        {
            button.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
        }

        foreach (var label in new[] { label1, label2 })
        {
            label.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
        }
        foreach (Control control in new Control[] { parentTextBox, titleTextBox })
        {
            control.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(6));
        }
        foreach (var section in _libraryUnitSections)
        {
            section.Panel.Margin = new Padding(0, LogicalToDeviceUnits(8), 1, LogicalToDeviceUnits(4));
        }
        foreach (var label in new[] { label4, label5, myLabelControl1 })
        {
            label.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(3));
        }
        foreach (Control control in new Control[] { presetControl, defaultQuickStyleTestCaseControl, attributeStyleTestCaseControl })
        {
            control.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(4));
        }
        UpdateLibraryUnitHeaderWidth();
        formBottomPanel1.NormalizeFooterLayout();
        QueueLibraryUnitLayout();
    }
    /// <summary>
    /// Called from many size, text and page events, and at the end of UpdateLibraryUnitMetrics.
    /// Before the handle exists BeginInvoke cannot post anything, so those early calls are simply
    /// dropped.
    /// </summary>
    private void QueueLibraryUnitLayout()
    {
        // Several events queue layout. The queued flag merges them into a single posted
        // measurement, and _measuringLibraryUnit ignores the size events that the measurement
        // itself raises.
        if (_libraryUnitLayoutQueued || _measuringLibraryUnit || !IsHandleCreated || IsDisposed || Disposing || libraryUnitTablePanel is null)
        {
            return;
        }

        _libraryUnitLayoutQueued = true;
        BeginInvoke(new Action(() =>
        {
            // The queued flag is cleared before the visibility check, so a call skipped here does
            // not block later requests.
            _libraryUnitLayoutQueued = false;
            // A hidden form is skipped, because measuring at that point would use unsettled sizes.
            // The Shown handler measures again.
            if (IsDisposed || Disposing || !Visible)
            {
                return;
            }

            _measuringLibraryUnit = true;
            try
            {
                MeasureLibraryUnitLayout();
            }
            finally
            {
                _measuringLibraryUnit = false;
            }
        }));
    }
    /// <summary>
    /// Runs only from QueueLibraryUnitLayout's posted callback. Order matters: the selectors are
    /// pinned before the sections, because each section's preferred height includes its selector,
    /// and the form's minimum size is computed last from the finished sizes.
    /// </summary>
    private void MeasureLibraryUnitLayout()
    {
        UpdateLibraryUnitHeaderWidth();
        foreach (var label in new[] { label1, label2, label4, label5, myLabelControl1, bugTrackerInfosLabel })
        {
            Main.Helper.Layout.EditorLabelAlignment.FitHeight(label);
        }

        foreach (var control in new Control[] { presetControl, defaultQuickStyleTestCaseControl, attributeStyleTestCaseControl })
        {
            // The limits are cleared before measuring, so the preferred height is not clamped by
            // the last measurement. The control is then pinned to exactly that height.
            control.MaximumSize = control.MinimumSize = Size.Empty;
            // The current width, at least 1, is passed, so that the preferred height accounts for
            // wrapping at this width.
            var h = control.GetPreferredSize(new Size(Math.Max(1, control.Width), 0)).Height;
            control.MinimumSize = new Size(0, h); control.MaximumSize = new Size(int.MaxValue, h); control.Height = h;
        }

        // A 12 logical pixel allowance is taken off the box width before wrapping. Example: at 96
        // DPI a 300 px box wraps its text at 288 px.
        var textBounds = parentTextBox.Width - LogicalToDeviceUnits(12);
        var textSize = TextRenderer.MeasureText(parentTextBox.Text, parentTextBox.Font,
            new Size(Math.Max(1, textBounds), int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.WordBreak);
        // The title editor's preferred height serves as the height of a single-line editor and is
        // the floor for the parent box.
        var parentSize = titleTextBox.GetPreferredSize(Size.Empty);
        // The parent path box grows with wrapped text up to three lines, plus 8 logical pixels,
        // but never gets shorter than a single-line editor. Example: with a 15 px font and 45 px
        // of text, the height is max(editor, 45 + 8).
        var parentHeight = Math.Max(parentSize.Height, Math.Min(textSize.Height, Font.Height * 3) + LogicalToDeviceUnits(8));
        parentTextBox.MinimumSize = new Size(0, parentHeight);
        parentTextBox.MaximumSize = new Size(int.MaxValue, parentHeight);
        // The height is assigned only when it changes, so no extra size events come back from this
        // measurement.
        if (parentTextBox.Height != parentHeight)
        {
            parentTextBox.Height = parentHeight;
        }
        foreach (var section in _libraryUnitSections)
        {
            // Pinned the same way as the selectors, so the main table cannot stretch or squeeze a
            // section.
            var h = section.Table.GetPreferredSize(new Size(Math.Max(1, section.Panel.Width), 0)).Height;
            section.Panel.MinimumSize = new Size(0, h); section.Panel.MaximumSize = new Size(int.MaxValue, h); section.Panel.Height = h;
        }
        // The footer's minimum width and height come from the larger of each button's resource
        // minimum size and its preferred size, plus margins and padding.
        var buttonHeight = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) + formBottomPanel1.Padding.Vertical;
        // Example: OK with minimum 75 and preferred 80 plus a 6 px margin gives 86, Cancel with
        // minimum 75 and preferred 70 plus 6 gives 81, and 24 px of footer padding makes 86 + 81 +
        // 24 = 191.
        var footerWidth = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(Size.Empty).Width) + buttonOK.Margin.Horizontal +
            Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(Size.Empty).Width)
            + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
        // Pages need at least 480 logical pixels by 16 font lines, widened by any fill control's
        // own minimum size.
        var pageWidth = LogicalToDeviceUnits(480);
        var pageHeight = Font.Height * 16;
        foreach (var control in new Control[] { descriptionControl, permissionsEditControl, attributesControl, propertyGrid })
        {
            // Each of these controls sits directly in its fill page's table, so Parent here is
            // that table and its padding counts toward the page size.
            pageWidth = Math.Max(pageWidth, control.MinimumSize.Width + control.Margin.Horizontal + control.Parent!.Padding.Horizontal);
            pageHeight = Math.Max(pageHeight, control.MinimumSize.Height + control.Margin.Vertical + control.Parent!.Padding.Vertical);
        }

        // CalcSizeByPageClient converts the page client size into the size of the whole tab
        // control, including tab headers and borders.
        var pageSize = xtraTabControl1.CalcSizeByPageClient(new Size(pageWidth, pageHeight));
        var minimumOuterSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceMinimumOuter(this, typeof(TestUnitEditForm), new Size(579, 481));
        // The frame is the current difference between outer size and client size, and is added to
        // client-based needs to get outer sizes.
        var frameSize = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
        // The form's minimum size is the largest of the resource minimum, the tab page's needs and
        // the footer's needs, each converted to outer size by adding the window frame.
        MinimumSize = new Size(Math.Max(minimumOuterSize.Width, Math.Max(pageSize.Width, footerWidth) + frameSize.Width),
            Math.Max(minimumOuterSize.Height, pageSize.Height + buttonHeight + frameSize.Height));
        // Lays out the main table now, so the pinned heights and the new header width take effect
        // at once.
        libraryUnitTablePanel.PerformLayout();
    }
    /// <summary>
    /// Only one of these callbacks is pending at a time, and the callback checks for disposal
    /// again, since the form can be closed before it runs.
    /// </summary>
    private void QueueLibraryUnitMetrics()
    {
        if (_libraryUnitMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }
        _libraryUnitMetricsQueued = true;
        // Runs the metrics update again after the font change has been processed, so controls that
        // take on the new font late are measured.
        BeginInvoke(new Action(() => { _libraryUnitMetricsQueued = false; if (!IsDisposed && !Disposing) UpdateLibraryUnitMetrics(); }));
    }
    /// <summary>
    /// Metrics are updated at once for the new font, and once more after the posted callback runs.
    /// </summary>
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdateLibraryUnitMetrics();
        QueueLibraryUnitMetrics();
    }
    /// <summary>
    /// The base call runs first, so LogicalToDeviceUnits already uses the new DPI when the metrics
    /// are recomputed.
    /// </summary>
    protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        UpdateLibraryUnitMetrics();
    }

    /// <summary>
    /// These factories run inside InitializeComponent, during this class's constructor, so an
    /// override must not depend on fields its own class initializes in its constructor body.
    /// </summary>
    protected virtual System.Windows.Forms.Control CreateLibraryUnitDescription() => new Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
    protected virtual Main.Permissions.ObjectPermissionsControl CreateLibraryUnitPermissions() => new();
    protected virtual Main.Attributes.AttributesControl CreateLibraryUnitAttributes() => new();
    protected virtual Main.TestUnitsAndCases.TestVariantPresets.TestVariantPresetsSelectControl CreateLibraryUnitPresets() => new();
    protected virtual Main.TestUnitsAndCases.QuickStyles.QuickStyleSelectControl CreateLibraryUnitQuickStyles() => new();
    protected virtual Main.Attributes.AttributeStyleSelectControl CreateLibraryUnitAttributeStyles() => new();
    /// <summary>
    /// Read in InitiallyFillLists on every bind, so a changed project setting takes effect at the
    /// next rebind.
    /// </summary>
    protected virtual bool ReadLibraryUnitUseVariants() => MainHost.Current.CurrentProject.Settings.UseTestVariants;
    protected virtual bool ReadLibraryUnitUseQuickStyles() => MainHost.Current.CurrentProject.Settings.SettingsQuickStyles.AllowQuickTestCases;
    protected virtual bool ReadLibraryUnitUseAttributeStyles() => MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.AttributesEnabled;
    /// <summary>
    /// Assumes a current user exists. The result decides whether the permissions page is removed
    /// before the global hide check runs.
    /// </summary>
    protected virtual bool ReadLibraryUnitCanEditPermissions() =>
        new PermissionUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser!).CanEditPermissions(TestUnit!);
    /// <summary>
    /// Requires an enabled bug tracker module before casting. ReadLibraryUnitBugSummary yields an
    /// empty string when the module is null.
    /// </summary>
    protected virtual bool ReadLibraryUnitBugConfigurable() => MainHost.Current.BugTrackerModule is { IsEnabled: true } module && ((BugTrackerModule)MainHost.Current.BugTrackerModule).IsConfigurable(TestUnit!);
    protected virtual string ReadLibraryUnitBugSummary() => ((BugTrackerModule)MainHost.Current.BugTrackerModule)?.GetTextualSummary(this, TestUnit!) ?? string.Empty;
    /// <summary>
    /// Of the four Include members, only the permissions and information ones return a result,
    /// which InitiallyFillLists uses to decide whether to initialize that page's control.
    /// </summary>
    protected virtual void IncludeLibraryUnitBugPage() => ExtendedFormBase.CheckHideBugTrackerTabPage(bugTrackerTabPage);
    protected virtual bool IncludeLibraryUnitPermissionsPage() => ExtendedFormBase.CheckHidePermissionsTabPage(permissionsTabPage);
    protected virtual void IncludeLibraryUnitAttributesPage() => ExtendedFormBase.CheckHideAttributesTabPage(attributesTabPage);
    protected virtual bool IncludeLibraryUnitInformationPage() => ExtendedFormBase.CheckHideInformationTabPage(informationTabPage);
    /// <summary>
    /// Called only when IncludeLibraryUnitInformationPage kept the information page.
    /// </summary>
    protected virtual void BindLibraryUnitInformation() =>
        ExtendedFormBase.BindInformationsToPropertyGrid(TestUnit!, propertyGrid);
    protected virtual string ReadLibraryUnitParentPath() => TestUnit!.VisualParentPath;
    protected virtual string ReadLibraryUnitImagesPath() => TestUnit!.HtmlEditorInlineImagesFolderPath.FullName;
    protected virtual string ReadLibraryUnitImagesUrl() => MainHost.Current.DesktopResources.GetImagesUrl(TestUnit!);
    /// <summary>
    /// The effective preset may come from a parent, while the own preset below is the unit's own
    /// one. FillControlsToItem compares both to decide whether the selection is written or the unit
    /// keeps inheriting.
    /// </summary>
    protected virtual Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset? ReadLibraryUnitEffectivePreset() => TestUnit!.EffectiveDefaultTestVariantPreset;
    protected virtual Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset? ReadLibraryUnitOwnPreset() => TestUnit!.DefaultTestVariantPreset;
    /// <summary>
    /// Receives the preset chosen by FillControlsToItem, which is null when the unit should keep
    /// inheriting.
    /// </summary>
    protected virtual void WriteLibraryUnitPreset(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset? preset) => TestUnit!.DefaultTestVariantPreset = preset;
    protected virtual Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyle? ReadLibraryUnitQuickStyle() => TestUnit!.DefaultQuickStyleForNewTestCases;
    protected virtual void WriteLibraryUnitQuickStyle(Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyle? style) => TestUnit!.DefaultQuickStyleForNewTestCases = style;
    protected virtual Runtime.Code.BusinessLogic.Attributes.AttributeStyle? ReadLibraryUnitChildAttributeStyle() => TestUnit!.DefaultAttributeStyleForChildElements;
    protected virtual void WriteLibraryUnitChildAttributeStyle(Runtime.Code.BusinessLogic.Attributes.AttributeStyle? style) => TestUnit!.DefaultAttributeStyleForChildElements = style;
    /// <summary>
    /// Called only from permissionsEditControl_BeforeAdd, after FillControlsToItem has written the
    /// form fields into the unit.
    /// </summary>
    protected virtual void StoreLibraryUnitIfEmpty() => TestUnit!.StoreIfEmpty();
    /// <summary>
    /// Reached only while the configure button is enabled, and ReadLibraryUnitBugConfigurable
    /// enables it only with an enabled bug tracker module, so the cast has a module to work on.
    /// </summary>
    protected virtual void ConfigureLibraryUnitBugTracker() => ((BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, TestUnit!);
    /// <summary>
    /// Called through RunLibraryUnitAction with the preset captured in ApplyLibraryUnitSelection,
    /// and recursive set by the menu item that was clicked.
    /// </summary>
    protected virtual void ApplyLibraryUnitPreset(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPreset preset, bool recursive) =>
        TestVariantPresetApplier.Apply(this, TestUnit!, preset, recursive);
    /// <summary>
    /// Pushes the form font recursively into DevExpress appearances, which do not inherit it on
    /// their own. The description editor's subtree is skipped, so its own content fonts are kept.
    /// </summary>
    private void ApplyLibraryUnitFont(Control parent)
    {
        // Recursion goes depth first through the whole subtree of the given control.
        foreach (Control child in parent.Controls)
        {
            child.Font = this.Font;
            if (child is DevExpress.XtraEditors.BaseEdit baseEdit)
            {
                baseEdit.Properties.Appearance.Font = this.Font;
                baseEdit.Properties.Appearance.Options.UseFont = true;
            }
            if (child is DevExpress.XtraEditors.LabelControl labelControl)
            {
                labelControl.Appearance.Font = this.Font;
                labelControl.Appearance.Options.UseFont = true;
            }
            // Grid rows and column headers have their own appearances, so setting the control font
            // alone does not change them.
            if (child is DevExpress.XtraGrid.GridControl grid && grid.MainView is DevExpress.XtraGrid.Views.Grid.GridView gridView)
            {
                gridView.Appearance.Row.Font = gridView.Appearance.HeaderPanel.Font = this.Font;
                gridView.Appearance.Row.Options.UseFont = gridView.Appearance.HeaderPanel.Options.UseFont = true;
            }
            // The description control itself still gets the form font above. Only its children are
            // skipped.
            if (child != descriptionControl)
            {
                ApplyLibraryUnitFont(child);
            }
        }
    }
}
