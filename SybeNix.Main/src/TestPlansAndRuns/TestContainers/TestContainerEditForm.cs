/*
 * Edits one test container in a dialog: the designer builds the controls, and the constructor
 * snapshots the tab pages and moves the controls into nested TablePanels. Binding, from the
 * TestContainer setter when the form is shown or else from Load, restores every page, lets
 * InitiallyFillLists remove pages that do not apply and fill the web column list, and then copies
 * the item into the controls with FillItemToControls; OK writes them back through
 * FillControlsToItem. UpdateUI derives every enabled state from the ready, loading and busy flags
 * plus write access and the title, and most handlers call it again before acting. Actions that
 * write or show dialogs hold the busy flag through a disposable guard, which blocks closing and
 * rebinding until released. Size, text and font changes are merged into one posted measurement
 * pass that sets the form minimum and sizes the scrolling tables, and host, project and module
 * reads go through protected virtual methods.
 */
using DevExpress.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Main.Attributes;
using SybeNix.Main.ErrorHandling;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.ExtendedControl;
using Ralvenor.VoyagerLibrary.Core.Tools.Imaging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Main.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.TestPlansAndRuns.TestContainers
{
    /// <summary>
    /// Edit-Dialog for a TestContainer
    /// </summary>
    public class TestContainerEditForm : ExtendedFormBase
    {
        /// <summary>
        /// The bound item, null until the TestContainer setter runs. Only the setter writes it, and
        /// the setter refuses null and refuses rebinding during a load or an operation.
        /// </summary>
        private TestContainer _testContainer;
        /// <summary>
        /// Every tab page as the designer created it, in designer order. It is captured once in the
        /// constructor, before any page is removed.
        /// </summary>
        private XtraTabPage[] _containerPages;
        /// <summary>
        /// The IsPackage value at the moment the container was assigned. It is the baseline that
        /// FillControlsToItem compares against to set PackageChanged.
        /// </summary>
        private bool _containerInitialPackage;
        /// <summary>
        /// True only after BindContainerEditor filled both the lists and the controls without
        /// throwing. The setter resets it, so a newly assigned container is not editable until it
        /// has been bound.
        /// </summary>
        private bool _containerReady;
        /// <summary>
        /// Set while BindContainerEditor fills the controls. UpdateUI returns early while it is
        /// set, so change events raised during filling cannot enable anything.
        /// </summary>
        private bool _loadingContainer;
        /// <summary>
        /// Busy flag. BeginContainerOperation sets it and ContainerOperation.Dispose clears it;
        /// while it is set, tabs, OK and Cancel are disabled, FormClosing cancels and the setter
        /// throws.
        /// </summary>
        private bool _containerOperationInProgress;
        /// <summary>
        /// Cached result of ReadContainerBugTrackerConfigurable, refreshed in InitiallyFillLists
        /// and after each configuration. It stays false until the first binding, so the configure
        /// button starts disabled.
        /// </summary>
        private bool _containerBugTrackerConfigurable;
        /// <summary>
        /// Owns the popup menu and the bar manager, which are created with it, and is disposed in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConfigureBugTracker;
        private ObjectPermissionsControl permissionsEditControl;
        private SybeNix.Main.Attachments.AttachmentsControl attachmentsControl;
        private SybeNix.Main.Attributes.AttributesControl attributesControl;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isActiveCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isArchiveCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl testContainerEditTabControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testFolderTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage permissionsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage settingsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage environmentsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isPackageCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit enableBatchFinishTestCasesCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage packageTabPage;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit enableInlineFinishCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit displayOptionalColumnsCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectAllWebColumns;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonInvertWebColumns;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectNoWebColumns;
        private ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl webColumnsDisplayCheckedListBox;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private CombinedHtmlOrMarkdownEditorControl descriptionControl;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedAttributesGroupBox;
        private LineUserControl lineUserControl1;
        private LineUserControl lineUserControl2;
        private PromotedAttributesControl promotedAttributesControl;
        private SybeNix.Main.TestPlansAndRuns.TestEnvironments.AllowedTestEnvironmentsUserControl allowedTestEnvironmentsUserControl;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl attributeStylesPanel;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
        private AttributeStyleSelectControl attributeStyleTestRunResultItemsControl;
        private TablePanel containerEditorTablePanel;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit boldCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit doCumulateCheckEdit;
        private ImagePreviewUserControl imageControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl2;
        private PopupMenu textColorOptionsPopupMenu;
        private BarButtonItem buttonDefaultImage;
        private BarButtonItem buttonSelectImage;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonImageSelect;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl bugTrackerInfosLabel;
        /// <summary>
        /// Scroll host on the first tab. MeasureContainerEditorLayout sets its AutoScrollMinSize so
        /// the page scrolls vertically when the content is taller than the view.
        /// </summary>
        private DevExpress.XtraEditors.XtraScrollableControl _containerScroll;
        /// <summary>
        /// Two-column table for the title row: the label column sizes to the text and the text box
        /// takes the remaining width.
        /// </summary>
        private TablePanel _containerTitleTable;
        /// <summary>
        /// Holds a separator line, the promoted attributes and a second line. Its height is set
        /// explicitly during measurement, not left to auto-size.
        /// </summary>
        private TablePanel _containerPromotedTable;
        /// <summary>
        /// Fill-docked table inside the description panel: the label sits above an editor row that
        /// stretches.
        /// </summary>
        private TablePanel _containerDescriptionTable;
        /// <summary>
        /// Auto-sized, top-docked table on the settings page. Its horizontal padding also counts
        /// toward the form's minimum width.
        /// </summary>
        private TablePanel _containerOptionsTable;
        /// <summary>
        /// Auto-sized table inside the attribute style panel. The panel's height is copied from
        /// this table after each layout pass.
        /// </summary>
        private TablePanel _containerStyleTable;
        /// <summary>
        /// True while a posted layout pass is pending. Further requests are dropped until that pass
        /// starts.
        /// </summary>
        private bool _containerLayoutQueued;
        /// <summary>
        /// True while MeasureContainerEditorLayout runs, so the size changes it makes do not post
        /// another pass.
        /// </summary>
        private bool _measuringContainerLayout;
        /// <summary>
        /// Top-docked table on the package page. Its height is computed in
        /// MeasureContainerPackageLayout rather than auto-sized.
        /// </summary>
        private TablePanel _containerPackageTable;
        /// <summary>
        /// Scroll host on the package page. Its AutoScrollMinSize follows the package table's
        /// computed height.
        /// </summary>
        private DevExpress.XtraEditors.XtraScrollableControl _containerPackageScroll;
        /// <summary>
        /// Holds the select-all, select-none and invert buttons and wraps them onto further lines
        /// when the page is narrow. Its preferred height at the current width is part of the
        /// package height.
        /// </summary>
        private FlowLayoutPanel _containerColumnButtons;

        /// <summary>
        /// Scope guard for a running operation. Dispose clears the busy flag and refreshes the
        /// enabled states. With "using var _" this happens even when the operation throws. The
        /// IsDisposed check covers a form that was disposed while the operation showed UI.
        /// </summary>
        private sealed class ContainerOperation(TestContainerEditForm form) : IDisposable
        {
            public void Dispose()
            {
                // The flag is cleared before the refresh because UpdateUI reads it. With the order
                // reversed, the tabs, OK and Cancel would stay disabled after every operation.
                form._containerOperationInProgress = false;
                if (!form.IsDisposed)
                    form.UpdateUI();
            }
        }

        /// <summary>
        /// The three child-control hooks share one preparation step. They are attached in the
        /// constructor only outside design mode.
        /// </summary>
        private void permissionsEditControl_BeforeAdd(object sender, EventArgs e)
        {
            PrepareContainerChild();
        }

        private void attributesControl_BeforeNew(object sender, EventArgs e)
        {
            PrepareContainerChild();
        }

        private void attachmentsControl_BeforeImport(object sender, EventArgs e)
        {
            PrepareContainerChild();
        }

        /// <summary>
        /// Runs before a child control adds an attachment, attribute or permission. The current
        /// control values are written to the container, and StoreContainerIfEmpty is called, before
        /// the child is created. An exception here propagates to the child control's event.
        /// </summary>
        private void PrepareContainerChild()
        {
            // Enabled states are re-evaluated first, so the OK state reflects the current title,
            // write access and readiness rather than a stale value.
            UpdateUI();
            // The rule for adding children is the same as for saving: ready, writable and a
            // non-blank title.
            if (!buttonOK.Enabled)
                throw new InvalidOperationException("Cannot prepare a child of an unavailable or read-only test container.");
            // The guard keeps the editor disabled while values are written and the container is
            // stored, and it re-enables the editor on leaving, also when either step throws.
            using var _ = BeginContainerOperation();
            // The control values are written first, so the container that may be stored next
            // already carries the current title and options.
            FillControlsToItem();
            StoreContainerIfEmpty();
        }

        /// <summary>
        /// buttonOK has DialogResult.OK, so a click closes the dialog unless DialogResult is reset
        /// to None. That reset keeps the form open when saving is not allowed or when writing the
        /// values fails.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Enabled is recomputed first, so the check uses the current title and write access
            // rather than the state from the last refresh.
            UpdateUI();
            if (!buttonOK.Enabled)
            {
                DialogResult = DialogResult.None;
                return;
            }
            // The guard is released when the handler returns, on the normal path and also after
            // the rethrow below.
            using var _ = BeginContainerOperation();
            try
            {
                // This throws when the editor is not ready, not writable or the title is blank,
                // and it lets validation and description errors escape.
                FillControlsToItem();
            }
            catch
            {
                // The reset comes before rethrowing, so the dialog stays open while the exception
                // propagates.
                DialogResult = DialogResult.None;
                throw;
            }
        }

        
        /// <summary>
        /// The configure button needs write access and a module that reports the container as
        /// configurable. The check is repeated here because the button state may be stale.
        /// </summary>
        private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
        {
            UpdateUI();
            if (!buttonConfigureBugTracker.Enabled)
                return;
            using var _ = BeginContainerOperation();
            // This runs under the busy guard, so the form cannot be closed or rebound while the
            // module shows its own UI with this form as owner.
            ConfigureContainerBugTracker();

            // The summary and the configurable flag are read again because configuring can change
            // both. The guard's Dispose runs after this line, so its UpdateUI already applies the
            // new flag.
            bugTrackerInfosLabel.Text = ReadContainerBugTrackerSummary();
            _containerBugTrackerConfigurable = ReadContainerBugTrackerConfigurable();
        }        

        /// <summary>
        /// The busy flag is set and applied before the guard is returned. UpdateUI then disables
        /// the tabs, OK and Cancel for the whole operation, and FormClosing refuses to close.
        /// </summary>
        private IDisposable BeginContainerOperation()
        {
            // The flag is set before the refresh, so this UpdateUI call disables the tabs, OK and
            // Cancel at once.
            _containerOperationInProgress = true;
            UpdateUI();
            // Callers hold the guard with "using var _", so the flag is cleared when the caller's
            // scope ends.
            return new ContainerOperation(this);
        }

        #region FillControlsToItem

        /// <summary>
        /// The checks run before any property is written. ValidateControl and GetRawText also run
        /// before the assignments, so a failure in either leaves the container's properties as they
        /// were.
        /// </summary>
        protected override void FillControlsToItem()
        {
            // Base behaviour runs before the checks, so it happens even when the guard below
            // throws.
            base.FillControlsToItem();
            // These are the conditions UpdateUI calls "complete", minus the busy flag. Every
            // caller shown holds the busy guard at this point, so including that flag would reject
            // every save.
            if (!_containerReady || !ReadContainerWritable() || string.IsNullOrWhiteSpace(titleTextBox.Text))
                throw new InvalidOperationException("Cannot save an unavailable or read-only test container editor.");
            promotedAttributesControl.ValidateControl();
            // The description is read back against the container's inline-images folder, with the
            // same placeholder and deletion options used to load it in FillItemToControls.
            var desc = descriptionControl.GetRawText(ReadContainerImagesPath(), ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);
            // The title is stored trimmed. UpdateUI and the guard above reject a title that is
            // empty or whitespace only.
            TestContainer.Name = titleTextBox.Text.Trim();
            TestContainer.IsActive = isActiveCheckBox.Checked;
            TestContainer.IsArchive = isArchiveCheckBox.Checked;
            TestContainer.IsPackage = isPackageCheckBox.Checked;
            TestContainer.EnableBatchFinishTestCases = enableBatchFinishTestCasesCheckEdit.Checked;
            TestContainer.EnableInlineFinishTestCases = enableInlineFinishCheckEdit.Checked;
            TestContainer.DisplayOptionalWebViewColumns = displayOptionalColumnsCheckEdit.Checked;
            // The stored column list is taken whole from the checked list, whose items were filled
            // in InitiallyFillLists.
            TestContainer.WebViewColumnsToDisplay = webColumnsDisplayCheckedListBox.GetChecks();
            TestContainer.DoParticipateInResultCumulation = doCumulateCheckEdit.Checked;
            TestContainer.Bold = boldCheckEdit.Checked;
            TestContainer.Image = imageControl.Image;
            TestContainer.DescriptionRaw = desc;
            // The environments control writes its own selection into the container it was
            // initialized with during binding.
            allowedTestEnvironmentsUserControl.FillControlsToItem();
            // PackageChanged is true only when the package flag now differs from its state when
            // the container was assigned. Toggling it on and off again gives false.
            PackageChanged = _containerInitialPackage != TestContainer.IsPackage;
            // Promoted attributes are stored after all container properties have been assigned.
            promotedAttributesControl.Store();
            // The style goes through the virtual writer, the counterpart of the reader used when
            // the selector was initialized.
            WriteContainerChildAttributeStyle(attributeStyleTestRunResultItemsControl.SelectedStyle);
        }

        /// <summary>
        /// Both accessors reach the child-element default style through IAttributeAware, so the
        /// container must implement that interface or the cast throws. They are virtual so a
        /// derived form can redirect them.
        /// </summary>
        protected virtual AttributeStyle ReadContainerChildAttributeStyle() => ((IAttributeAware)TestContainer).DefaultAttributeStyleForChildElements;
        protected virtual void WriteContainerChildAttributeStyle(AttributeStyle style) => ((IAttributeAware)TestContainer).DefaultAttributeStyleForChildElements = style;

        #endregion

        #region FillItemToControls

        /// <summary>
        /// Called only from BindContainerEditor, under the loading flag and after
        /// InitiallyFillLists. Change events from the writes below therefore do not run UpdateUI,
        /// and the web column list already has its items when SetChecks applies the stored ones.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            // Write access is read once and used both for the provisional enabled states and for
            // the promoted attributes' read-only mode.
            var canWrite = ReadContainerWritable();
            // Provisional. UpdateUI recomputes these enabled states once loading ends.
            titleTextBox.Enabled = buttonOK.Enabled = canWrite;
            titleTextBox.Text = TestContainer.Name;
            isActiveCheckBox.Checked = TestContainer.IsActive;
            isArchiveCheckBox.Checked = TestContainer.IsArchive;
            isPackageCheckBox.Checked = TestContainer.IsPackage;

            enableBatchFinishTestCasesCheckEdit.Checked = TestContainer.EnableBatchFinishTestCases;
            enableInlineFinishCheckEdit.Checked = TestContainer.EnableInlineFinishTestCases;
            displayOptionalColumnsCheckEdit.Checked = TestContainer.DisplayOptionalWebViewColumns;
            webColumnsDisplayCheckedListBox.SetChecks(TestContainer.WebViewColumnsToDisplay);

            doCumulateCheckEdit.Checked = TestContainer.DoParticipateInResultCumulation;
            boldCheckEdit.Checked = TestContainer.Bold;

            // The image is assigned through ReplaceContainerPreview, so a different bitmap that
            // was shown before is disposed once the new one is in place.
            ReplaceContainerPreview(() => imageControl.Image = TestContainer.Image);

            // Loaded with the container's images path and images URL; FillControlsToItem later
            // reads the text back with the same path.
            descriptionControl.SetRawText(TestContainer.DescriptionRaw, ReadContainerImagesPath(), ReadContainerImagesUrl(), ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);

            // Each child control is bound to this same container. Adding items in them raises the
            // Before handlers that prepare the container first.
            attachmentsControl.Initialize(TestContainer);
            attributesControl.Initialize(TestContainer, promotedAttributesControl, true);
            allowedTestEnvironmentsUserControl.Initialize(TestContainer);
            promotedAttributesControl.IsReadOnly = !canWrite;
            // The last but one argument comes from the runtime type: "TestContainerEditForm." for
            // this class, or a derived form's type name followed by a dot.
            promotedAttributesControl.Initialize(promotedAttributesGroupBox, titleTextBox, panelControl1, true, TestContainer, false, false, GetType().Name + ".", null);
            // The style selector starts from the child-element style read through the virtual
            // reader.
            attributeStyleTestRunResultItemsControl.Initialize(TestContainer, ReadContainerChildAttributeStyle(), true);
        }
        #endregion

        /// <summary>
        /// The web column list is usable only when the optional-columns option is on and the
        /// container is writable. Example: with 5 columns and 5 checked, "select all" is off. With
        /// 0 checked, "select none" is off. "Invert" needs at least one column.
        /// </summary>
        private void UpdateContainerWebColumns(bool writable)
        {
            var enabled = writable && displayOptionalColumnsCheckEdit.Checked;
            // Both counts come from the list itself. Example: 4 items with 1 checked enables all
            // three buttons when the list is enabled.
            var total = webColumnsDisplayCheckedListBox.Items.Count;
            var checkedCount = webColumnsDisplayCheckedListBox.CheckedItems.Count;
            webColumnsDisplayCheckedListBox.Enabled = enabled;
            buttonSelectAllWebColumns.Enabled = enabled && checkedCount < total;
            buttonSelectNoWebColumns.Enabled = enabled && checkedCount > 0;
            buttonInvertWebColumns.Enabled = enabled && total > 0;
        }

        /// <summary>
        /// Turning optional columns on or off changes whether the list and its three buttons are
        /// usable, so the enabled states are recomputed.
        /// </summary>
        private void displayOptionalColumnsCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The three buttons share SetContainerColumnChecks: (true, false) checks every item,
        /// (false, false) unchecks every item and (false, true) flips each item.
        /// </summary>
        private void buttonSelectAllWebColumns_Click(object sender, EventArgs e)
        {
            SetContainerColumnChecks(true, false);
        }

        private void buttonSelectNoWebColumns_Click(object sender, EventArgs e)
        {
            SetContainerColumnChecks(false, false);
        }

        private void buttonInvertWebColumns_Click(object sender, EventArgs e)
        {
            SetContainerColumnChecks(false, true);
        }

        private void SetContainerColumnChecks(bool check, bool invert)
        {
            // The button state may be stale, so enabled states are recomputed, and nothing happens
            // if the list is now disabled.
            UpdateUI();
            if (!webColumnsDisplayCheckedListBox.Enabled)
                return;
            foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in webColumnsDisplayCheckedListBox.Items)
                item.CheckState = (invert ? item.CheckState != CheckState.Checked : check) ? CheckState.Checked : CheckState.Unchecked;
            // Checked counts changed, so the select, none and invert buttons are refreshed.
            UpdateUI();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public TestContainerEditForm()
        {
            // InitializeComponent takes several child editors from the protected Create methods,
            // so a derived form can supply its own instances.
            InitializeComponent();
            // Snapshot of every tab page, taken before anything is removed. BindContainerEditor
            // restores the page set from it, and Dispose uses it to find pages that were removed
            // and never put back.
            _containerPages = testContainerEditTabControl.TabPages.Cast<XtraTabPage>().ToArray();
            // The layout setup needs the designer controls, so it runs after InitializeComponent.
            // No window handle exists yet, so layout requests raised here are dropped.
            InitializeContainerEditorLayout();
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
                attributesControl.BeforeNew += attributesControl_BeforeNew;
                permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
            }
            // No container is bound yet, so ready is false: the tabs and OK are disabled and only
            // Cancel is usable.
            UpdateUI();
        }

        /// <summary>
        /// Test container to be edited
        /// </summary>
        public TestContainer TestContainer
        {
            // Reading is private, so only this class reads the bound item; others can only assign
            // it.
            private get => _testContainer;
            set
            {
                // A null value is rejected before any state changes.
                ArgumentNullException.ThrowIfNull(value);
                // Rebinding while a load or an operation is running would swap the item under code
                // that is still writing to it, so it is refused outright.
                if (_loadingContainer || _containerOperationInProgress)
                    throw new InvalidOperationException("Cannot rebind a test container editor during an active operation.");
                _testContainer = value;
                // The package state at assignment is the baseline. FillControlsToItem compares
                // against it to set PackageChanged, so it must be captured before any editing.
                _containerInitialPackage = value.IsPackage;
                // The result of a previous binding's save is cleared, so PackageChanged describes
                // only the new container.
                PackageChanged = false;
                // Until binding finishes, the editor counts as not ready, so the UpdateUI in the
                // finally block below disables the tabs and OK.
                _containerReady = false;
                try
                {
                    // The container is bound at once only when the form is already shown.
                    // Otherwise testContainerEditForm_Load binds it. UpdateUI in finally runs
                    // whether or not binding happens, or throws.
                    if (IsHandleCreated && Visible)
                        BindContainerEditor();
                }
                finally
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Set only by FillControlsToItem. After the dialog closes with OK, it tells the caller
        /// whether the package flag was flipped relative to the assigned state.
        /// </summary>
        internal bool PackageChanged { get; private set; }

        /// <summary>
        /// UpdateUI (used as Invoke-Target)
        /// </summary>
        public override void UpdateUI()
        {
            // The base refresh runs first, before the guards below can return early.
            base.UpdateUI();
            // UpdateUI can be called before the designer controls exist, when buttonOK is still
            // null. It does nothing while a container is loading.
            if (buttonOK is null || _loadingContainer)
                return;
            // There are three levels. "Ready" means bound and idle. "Writable" also needs write
            // access. "Complete" also needs a non-blank title. Each level is a subset of the one
            // before.
            var ready = _containerReady && !_containerOperationInProgress;
            var writable = ready && ReadContainerWritable();
            var complete = writable && !string.IsNullOrWhiteSpace(titleTextBox.Text);
            // The whole tab control follows "ready", so every page is disabled during loading
            // errors and operations. OK needs "complete".
            testContainerEditTabControl.Enabled = ready;
            buttonOK.Enabled = complete;
            // Cancel depends only on the busy flag and not on ready, so an editor that never bound
            // or failed to bind can still be closed.
            buttonCancel.Enabled = !_containerOperationInProgress;
            titleTextBox.Enabled = descriptionControl.Enabled = writable;
            promotedAttributesControl.Enabled = writable;
            allowedTestEnvironmentsUserControl.Enabled = attributeStyleTestRunResultItemsControl.Enabled = writable;
            // Adding and editing children needs "complete", matching the OK-enabled check in
            // PrepareContainerChild. A child action can then not start while PrepareContainerChild
            // would refuse.
            attachmentsControl.AllowImport = attachmentsControl.AllowEdit = complete;
            attributesControl.AllowNew = attributesControl.AllowEdit = complete;
            permissionsEditControl.AllowNew = permissionsEditControl.AllowEdit = complete;
            // The bug-tracker button also needs the module to report the container as
            // configurable. That value is cached at load time and after each configuration.
            buttonConfigureBugTracker.Enabled = writable && _containerBugTrackerConfigurable;
            // All eight option checks follow "writable", including the package checks on the
            // package page.
            foreach (var check in ContainerOptionChecks())
                check.Enabled = writable;
            buttonImageSelect.Enabled = writable;
            // Resetting to the default image is offered only when an image is set.
            buttonDefaultImage.Enabled = writable && imageControl.Image != null;
            // The web column list applies its own extra rule on top of "writable": the
            // optional-columns option must be on.
            UpdateContainerWebColumns(writable);
        }

        /// <summary>
        /// Every edit of the title recomputes the states, so clearing the title immediately
        /// disables OK and adding children.
        /// </summary>
        private void titleTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The preview bitmap is released while imageControl still exists. It is detached
                // from the control first, so the control never holds a disposed image.
                DisposeContainerPreview();
                // Pages removed from the tab control are no longer children of the form, so base
                // disposal would not reach them.
                DisposeDetachedContainerPages();
            }
            
            // Disposing the components releases the popup menu and the bar manager that were
            // created with this container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TestContainerEditForm));
            titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            attachmentsControl = CreateContainerAttachments();
            permissionsEditControl = CreateContainerPermissions();
            isArchiveCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            isActiveCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            attributesControl = CreateContainerAttributes();
            testContainerEditTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            testFolderTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            descriptionControl = (CombinedHtmlOrMarkdownEditorControl)CreateContainerDescription();
            label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            promotedAttributesControl = CreateContainerPromotedAttributes();
            attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            permissionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            settingsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            buttonImageSelect = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            textColorOptionsPopupMenu = new PopupMenu(components);
            buttonDefaultImage = new BarButtonItem();
            buttonSelectImage = new BarButtonItem();
            barManager = new BarManager(components);
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            imageControl = new ImagePreviewUserControl();
            myLabelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            attributeStylesPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            attributeStyleTestRunResultItemsControl = CreateContainerAttributeStyle();
            doCumulateCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            boldCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            packageTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            buttonSelectAllWebColumns = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonInvertWebColumns = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonSelectNoWebColumns = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            webColumnsDisplayCheckedListBox = new ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl();
            isPackageCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            enableInlineFinishCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            displayOptionalColumnsCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            enableBatchFinishTestCasesCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            environmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            allowedTestEnvironmentsUserControl = CreateContainerEnvironments();
            attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            propertyGrid = new ExtendedPropertyGridControl();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((ISupportInitialize)titleTextBox.Properties).BeginInit();
            ((ISupportInitialize)isArchiveCheckBox.Properties).BeginInit();
            ((ISupportInitialize)isActiveCheckBox.Properties).BeginInit();
            ((ISupportInitialize)testContainerEditTabControl).BeginInit();
            testContainerEditTabControl.SuspendLayout();
            testFolderTabPage.SuspendLayout();
            ((ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((ISupportInitialize)promotedAttributesGroupBox).BeginInit();
            promotedAttributesGroupBox.SuspendLayout();
            attachmentsTabPage.SuspendLayout();
            permissionsTabPage.SuspendLayout();
            bugTrackerTabPage.SuspendLayout();
            settingsTabPage.SuspendLayout();
            ((ISupportInitialize)textColorOptionsPopupMenu).BeginInit();
            ((ISupportInitialize)barManager).BeginInit();
            ((ISupportInitialize)attributeStylesPanel).BeginInit();
            attributeStylesPanel.SuspendLayout();
            ((ISupportInitialize)doCumulateCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)boldCheckEdit.Properties).BeginInit();
            packageTabPage.SuspendLayout();
            ((ISupportInitialize)webColumnsDisplayCheckedListBox).BeginInit();
            ((ISupportInitialize)isPackageCheckBox.Properties).BeginInit();
            ((ISupportInitialize)enableInlineFinishCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)displayOptionalColumnsCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)enableBatchFinishTestCasesCheckEdit.Properties).BeginInit();
            environmentsTabPage.SuspendLayout();
            attributesTabPage.SuspendLayout();
            informationTabPage.SuspendLayout();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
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
            titleTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            titleTextBox.TextChanged += titleTextBox_TextChanged;
            // 
            // label2
            // 
            label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
            label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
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
            // attachmentsControl
            // 
            attachmentsControl.AllowEdit = false;
            attachmentsControl.AllowImport = true;
            attachmentsControl.Appearance.Font = (Font)resources.GetObject("attachmentsControl.Appearance.Font");
            attachmentsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(attachmentsControl, "attachmentsControl");
            attachmentsControl.Name = "attachmentsControl";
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
            // isArchiveCheckBox
            // 
            resources.ApplyResources(isArchiveCheckBox, "isArchiveCheckBox");
            isArchiveCheckBox.Name = "isArchiveCheckBox";
            isArchiveCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("isArchiveCheckBox.Properties.Appearance.Font");
            isArchiveCheckBox.Properties.Appearance.Options.UseFont = true;
            isArchiveCheckBox.Properties.AutoWidth = true;
            isArchiveCheckBox.Properties.Caption = resources.GetString("isArchiveCheckBox.Properties.Caption");
            // 
            // isActiveCheckBox
            // 
            resources.ApplyResources(isActiveCheckBox, "isActiveCheckBox");
            isActiveCheckBox.Name = "isActiveCheckBox";
            isActiveCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("isActiveCheckBox.Properties.Appearance.Font");
            isActiveCheckBox.Properties.Appearance.Options.UseFont = true;
            isActiveCheckBox.Properties.AutoWidth = true;
            isActiveCheckBox.Properties.Caption = resources.GetString("isActiveCheckBox.Properties.Caption");
            // 
            // buttonConfigureBugTracker
            // 
            buttonConfigureBugTracker.Appearance.Font = (Font)resources.GetObject("buttonConfigureBugTracker.Appearance.Font");
            buttonConfigureBugTracker.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonConfigureBugTracker, "buttonConfigureBugTracker");
            buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
            buttonConfigureBugTracker.WantDrawFocusRectangle = true;
            buttonConfigureBugTracker.Click += buttonConfigureBugTracker_Click;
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
            // testContainerEditTabControl
            // 
            testContainerEditTabControl.AppearancePage.Header.Font = (Font)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.Font");
            testContainerEditTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(testContainerEditTabControl, "testContainerEditTabControl");
            testContainerEditTabControl.Name = "testContainerEditTabControl";
            testContainerEditTabControl.SelectedTabPage = testFolderTabPage;
            testContainerEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            testFolderTabPage,
            attachmentsTabPage,
            permissionsTabPage,
            bugTrackerTabPage,
            settingsTabPage,
            packageTabPage,
            environmentsTabPage,
            attributesTabPage,
            informationTabPage});
            // 
            // testFolderTabPage
            // 
            testFolderTabPage.Controls.Add(panelControl1);
            testFolderTabPage.Controls.Add(promotedAttributesGroupBox);
            testFolderTabPage.Controls.Add(titleTextBox);
            testFolderTabPage.Controls.Add(label2);
            resources.ApplyResources(testFolderTabPage, "testFolderTabPage");
            testFolderTabPage.Name = "testFolderTabPage";
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(descriptionControl);
            panelControl1.Controls.Add(label3);
            panelControl1.Name = "panelControl1";
            // 
            // descriptionControl
            // 
            descriptionControl.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(descriptionControl, "descriptionControl");
            descriptionControl.Name = "descriptionControl";
            // 
            // label3
            // 
            label3.Appearance.Font = (Font)resources.GetObject("label3.Appearance.Font");
            label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // promotedAttributesGroupBox
            // 
            resources.ApplyResources(promotedAttributesGroupBox, "promotedAttributesGroupBox");
            promotedAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            promotedAttributesGroupBox.Controls.Add(lineUserControl1);
            promotedAttributesGroupBox.Controls.Add(lineUserControl2);
            promotedAttributesGroupBox.Controls.Add(promotedAttributesControl);
            promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
            // 
            // lineUserControl1
            // 
            lineUserControl1.Appearance.Font = (Font)resources.GetObject("lineUserControl1.Appearance.Font");
            lineUserControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(lineUserControl1, "lineUserControl1");
            lineUserControl1.Name = "lineUserControl1";
            lineUserControl1.TabStop = false;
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
            // attachmentsTabPage
            // 
            attachmentsTabPage.Controls.Add(attachmentsControl);
            attachmentsTabPage.Name = "attachmentsTabPage";
            resources.ApplyResources(attachmentsTabPage, "attachmentsTabPage");
            // 
            // permissionsTabPage
            // 
            permissionsTabPage.Controls.Add(permissionsEditControl);
            permissionsTabPage.Name = "permissionsTabPage";
            resources.ApplyResources(permissionsTabPage, "permissionsTabPage");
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
            bugTrackerInfosLabel.Appearance.ForeColor = Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            bugTrackerInfosLabel.Appearance.Options.UseFont = true;
            bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
            bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
            bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
            // 
            // settingsTabPage
            // 
            settingsTabPage.Controls.Add(buttonImageSelect);
            settingsTabPage.Controls.Add(imageControl);
            settingsTabPage.Controls.Add(myLabelControl2);
            settingsTabPage.Controls.Add(attributeStylesPanel);
            settingsTabPage.Controls.Add(isActiveCheckBox);
            settingsTabPage.Controls.Add(doCumulateCheckEdit);
            settingsTabPage.Controls.Add(boldCheckEdit);
            settingsTabPage.Controls.Add(isArchiveCheckBox);
            resources.ApplyResources(settingsTabPage, "settingsTabPage");
            settingsTabPage.Name = "settingsTabPage";
            // 
            // buttonImageSelect
            // 
            buttonImageSelect.Appearance.Font = (Font)resources.GetObject("buttonImageSelect.Appearance.Font");
            buttonImageSelect.Appearance.Options.UseFont = true;
            buttonImageSelect.DropDownControl = textColorOptionsPopupMenu;
            buttonImageSelect.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            resources.ApplyResources(buttonImageSelect, "buttonImageSelect");
            buttonImageSelect.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            buttonImageSelect.ImageOptions.Image = null;
            buttonImageSelect.Name = "buttonImageSelect";
            // 
            // textColorOptionsPopupMenu
            // 
            textColorOptionsPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(buttonDefaultImage),
            new LinkPersistInfo(buttonSelectImage)});
            textColorOptionsPopupMenu.Manager = barManager;
            textColorOptionsPopupMenu.Name = "textColorOptionsPopupMenu";
            textColorOptionsPopupMenu.BeforePopup += textColorOptionsPopupMenu_BeforePopup;
            // 
            // buttonDefaultImage
            // 
            resources.ApplyResources(buttonDefaultImage, "buttonDefaultImage");
            buttonDefaultImage.Id = 2;
            buttonDefaultImage.Name = "buttonDefaultImage";
            buttonDefaultImage.ItemClick += buttonDefaultImage_ItemClick;
            // 
            // buttonSelectImage
            // 
            resources.ApplyResources(buttonSelectImage, "buttonSelectImage");
            buttonSelectImage.Id = 3;
            buttonSelectImage.Name = "buttonSelectImage";
            buttonSelectImage.ItemClick += buttonSelectImage_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            buttonDefaultImage,
            buttonSelectImage});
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
            // imageControl
            // 
            imageControl.Appearance.Font = (Font)resources.GetObject("imageControl.Appearance.Font");
            imageControl.Appearance.Options.UseFont = true;
            imageControl.Image = null;
            resources.ApplyResources(imageControl, "imageControl");
            imageControl.Name = "imageControl";
            // 
            // myLabelControl2
            // 
            myLabelControl2.Appearance.Font = (Font)resources.GetObject("myLabelControl2.Appearance.Font");
            myLabelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(myLabelControl2, "myLabelControl2");
            myLabelControl2.Name = "myLabelControl2";
            // 
            // attributeStylesPanel
            // 
            resources.ApplyResources(attributeStylesPanel, "attributeStylesPanel");
            attributeStylesPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            attributeStylesPanel.Controls.Add(myLabelControl1);
            attributeStylesPanel.Controls.Add(attributeStyleTestRunResultItemsControl);
            attributeStylesPanel.Name = "attributeStylesPanel";
            // 
            // myLabelControl1
            // 
            myLabelControl1.Appearance.Font = (Font)resources.GetObject("myLabelControl1.Appearance.Font");
            myLabelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Name = "myLabelControl1";
            // 
            // attributeStyleTestRunResultItemsControl
            // 
            resources.ApplyResources(attributeStyleTestRunResultItemsControl, "attributeStyleTestRunResultItemsControl");
            attributeStyleTestRunResultItemsControl.Appearance.Font = (Font)resources.GetObject("attributeStyleTestRunResultItemsControl.Appearance.Font");
            attributeStyleTestRunResultItemsControl.Appearance.Options.UseFont = true;
            attributeStyleTestRunResultItemsControl.Name = "attributeStyleTestRunResultItemsControl";
            // 
            // doCumulateCheckEdit
            // 
            resources.ApplyResources(doCumulateCheckEdit, "doCumulateCheckEdit");
            doCumulateCheckEdit.Name = "doCumulateCheckEdit";
            doCumulateCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("doCumulateCheckEdit.Properties.Appearance.Font");
            doCumulateCheckEdit.Properties.Appearance.Options.UseFont = true;
            doCumulateCheckEdit.Properties.AutoWidth = true;
            doCumulateCheckEdit.Properties.Caption = resources.GetString("doCumulateCheckEdit.Properties.Caption");
            // 
            // boldCheckEdit
            // 
            resources.ApplyResources(boldCheckEdit, "boldCheckEdit");
            boldCheckEdit.Name = "boldCheckEdit";
            boldCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("boldCheckEdit.Properties.Appearance.Font");
            boldCheckEdit.Properties.Appearance.Options.UseFont = true;
            boldCheckEdit.Properties.AutoWidth = true;
            boldCheckEdit.Properties.Caption = resources.GetString("boldCheckEdit.Properties.Caption");
            // 
            // packageTabPage
            // 
            packageTabPage.Controls.Add(buttonSelectAllWebColumns);
            packageTabPage.Controls.Add(buttonInvertWebColumns);
            packageTabPage.Controls.Add(buttonSelectNoWebColumns);
            packageTabPage.Controls.Add(webColumnsDisplayCheckedListBox);
            packageTabPage.Controls.Add(isPackageCheckBox);
            packageTabPage.Controls.Add(enableInlineFinishCheckEdit);
            packageTabPage.Controls.Add(displayOptionalColumnsCheckEdit);
            packageTabPage.Controls.Add(enableBatchFinishTestCasesCheckEdit);
            packageTabPage.Name = "packageTabPage";
            resources.ApplyResources(packageTabPage, "packageTabPage");
            // 
            // buttonSelectAllWebColumns
            // 
            resources.ApplyResources(buttonSelectAllWebColumns, "buttonSelectAllWebColumns");
            buttonSelectAllWebColumns.Appearance.Font = (Font)resources.GetObject("buttonSelectAllWebColumns.Appearance.Font");
            buttonSelectAllWebColumns.Appearance.Options.UseFont = true;
            buttonSelectAllWebColumns.Name = "buttonSelectAllWebColumns";
            buttonSelectAllWebColumns.WantDrawFocusRectangle = true;
            buttonSelectAllWebColumns.Click += buttonSelectAllWebColumns_Click;
            // 
            // buttonInvertWebColumns
            // 
            resources.ApplyResources(buttonInvertWebColumns, "buttonInvertWebColumns");
            buttonInvertWebColumns.Appearance.Font = (Font)resources.GetObject("buttonInvertWebColumns.Appearance.Font");
            buttonInvertWebColumns.Appearance.Options.UseFont = true;
            buttonInvertWebColumns.Name = "buttonInvertWebColumns";
            buttonInvertWebColumns.WantDrawFocusRectangle = true;
            buttonInvertWebColumns.Click += buttonInvertWebColumns_Click;
            // 
            // buttonSelectNoWebColumns
            // 
            resources.ApplyResources(buttonSelectNoWebColumns, "buttonSelectNoWebColumns");
            buttonSelectNoWebColumns.Appearance.Font = (Font)resources.GetObject("buttonSelectNoWebColumns.Appearance.Font");
            buttonSelectNoWebColumns.Appearance.Options.UseFont = true;
            buttonSelectNoWebColumns.Name = "buttonSelectNoWebColumns";
            buttonSelectNoWebColumns.WantDrawFocusRectangle = true;
            buttonSelectNoWebColumns.Click += buttonSelectNoWebColumns_Click;
            // 
            // webColumnsDisplayCheckedListBox
            // 
            resources.ApplyResources(webColumnsDisplayCheckedListBox, "webColumnsDisplayCheckedListBox");
            webColumnsDisplayCheckedListBox.Appearance.Font = (Font)resources.GetObject("webColumnsDisplayCheckedListBox.Appearance.Font");
            webColumnsDisplayCheckedListBox.Appearance.Options.UseFont = true;
            webColumnsDisplayCheckedListBox.Name = "webColumnsDisplayCheckedListBox";
            // 
            // isPackageCheckBox
            // 
            resources.ApplyResources(isPackageCheckBox, "isPackageCheckBox");
            isPackageCheckBox.Name = "isPackageCheckBox";
            isPackageCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("isPackageCheckBox.Properties.Appearance.Font");
            isPackageCheckBox.Properties.Appearance.Options.UseFont = true;
            isPackageCheckBox.Properties.AutoWidth = true;
            isPackageCheckBox.Properties.Caption = resources.GetString("isPackageCheckBox.Properties.Caption");
            // 
            // enableInlineFinishCheckEdit
            // 
            resources.ApplyResources(enableInlineFinishCheckEdit, "enableInlineFinishCheckEdit");
            enableInlineFinishCheckEdit.Name = "enableInlineFinishCheckEdit";
            enableInlineFinishCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("enableInlineFinishCheckEdit.Properties.Appearance.Font");
            enableInlineFinishCheckEdit.Properties.Appearance.Options.UseFont = true;
            enableInlineFinishCheckEdit.Properties.AutoWidth = true;
            enableInlineFinishCheckEdit.Properties.Caption = resources.GetString("enableInlineFinishCheckEdit.Properties.Caption");
            // 
            // displayOptionalColumnsCheckEdit
            // 
            resources.ApplyResources(displayOptionalColumnsCheckEdit, "displayOptionalColumnsCheckEdit");
            displayOptionalColumnsCheckEdit.Name = "displayOptionalColumnsCheckEdit";
            displayOptionalColumnsCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("displayOptionalColumnsCheckEdit.Properties.Appearance.Font");
            displayOptionalColumnsCheckEdit.Properties.Appearance.Options.UseFont = true;
            displayOptionalColumnsCheckEdit.Properties.AutoWidth = true;
            displayOptionalColumnsCheckEdit.Properties.Caption = resources.GetString("displayOptionalColumnsCheckEdit.Properties.Caption");
            displayOptionalColumnsCheckEdit.CheckedChanged += displayOptionalColumnsCheckEdit_CheckedChanged;
            // 
            // enableBatchFinishTestCasesCheckEdit
            // 
            resources.ApplyResources(enableBatchFinishTestCasesCheckEdit, "enableBatchFinishTestCasesCheckEdit");
            enableBatchFinishTestCasesCheckEdit.Name = "enableBatchFinishTestCasesCheckEdit";
            enableBatchFinishTestCasesCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("enableBatchFinishTestCasesCheckEdit.Properties.Appearance.Font");
            enableBatchFinishTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
            enableBatchFinishTestCasesCheckEdit.Properties.AutoWidth = true;
            enableBatchFinishTestCasesCheckEdit.Properties.Caption = resources.GetString("enableBatchFinishTestCasesCheckEdit.Properties.Caption");
            // 
            // environmentsTabPage
            // 
            environmentsTabPage.Controls.Add(allowedTestEnvironmentsUserControl);
            environmentsTabPage.Name = "environmentsTabPage";
            resources.ApplyResources(environmentsTabPage, "environmentsTabPage");
            // 
            // allowedTestEnvironmentsUserControl
            // 
            allowedTestEnvironmentsUserControl.Appearance.BackColor = Color.Transparent;
            allowedTestEnvironmentsUserControl.Appearance.Font = (Font)resources.GetObject("allowedTestEnvironmentsUserControl.Appearance.Font");
            allowedTestEnvironmentsUserControl.Appearance.Options.UseBackColor = true;
            allowedTestEnvironmentsUserControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(allowedTestEnvironmentsUserControl, "allowedTestEnvironmentsUserControl");
            allowedTestEnvironmentsUserControl.Name = "allowedTestEnvironmentsUserControl";
            // 
            // attributesTabPage
            // 
            attributesTabPage.Controls.Add(attributesControl);
            attributesTabPage.Name = "attributesTabPage";
            resources.ApplyResources(attributesTabPage, "attributesTabPage");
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
            // TestContainerEditForm
            // 
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(testContainerEditTabControl);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestContainerEditForm";
            ShowInTaskbar = false;
            FormClosing += testContainerEditForm_FormClosing;
            Load += testContainerEditForm_Load;
            Shown += testContainerEditForm_Shown;
            ((ISupportInitialize)titleTextBox.Properties).EndInit();
            ((ISupportInitialize)isArchiveCheckBox.Properties).EndInit();
            ((ISupportInitialize)isActiveCheckBox.Properties).EndInit();
            ((ISupportInitialize)testContainerEditTabControl).EndInit();
            testContainerEditTabControl.ResumeLayout(false);
            testFolderTabPage.ResumeLayout(false);
            testFolderTabPage.PerformLayout();
            ((ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            panelControl1.PerformLayout();
            ((ISupportInitialize)promotedAttributesGroupBox).EndInit();
            promotedAttributesGroupBox.ResumeLayout(false);
            attachmentsTabPage.ResumeLayout(false);
            permissionsTabPage.ResumeLayout(false);
            bugTrackerTabPage.ResumeLayout(false);
            settingsTabPage.ResumeLayout(false);
            settingsTabPage.PerformLayout();
            ((ISupportInitialize)textColorOptionsPopupMenu).EndInit();
            ((ISupportInitialize)barManager).EndInit();
            ((ISupportInitialize)attributeStylesPanel).EndInit();
            attributeStylesPanel.ResumeLayout(false);
            attributeStylesPanel.PerformLayout();
            ((ISupportInitialize)doCumulateCheckEdit.Properties).EndInit();
            ((ISupportInitialize)boldCheckEdit.Properties).EndInit();
            packageTabPage.ResumeLayout(false);
            packageTabPage.PerformLayout();
            ((ISupportInitialize)webColumnsDisplayCheckedListBox).EndInit();
            ((ISupportInitialize)isPackageCheckBox.Properties).EndInit();
            ((ISupportInitialize)enableInlineFinishCheckEdit.Properties).EndInit();
            ((ISupportInitialize)displayOptionalColumnsCheckEdit.Properties).EndInit();
            ((ISupportInitialize)enableBatchFinishTestCasesCheckEdit.Properties).EndInit();
            environmentsTabPage.ResumeLayout(false);
            attributesTabPage.ResumeLayout(false);
            informationTabPage.ResumeLayout(false);
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        /// <summary>
        /// Factory hooks called from InitializeComponent. The description factory returns Control,
        /// but the designer casts it, so an override must return a
        /// CombinedHtmlOrMarkdownEditorControl or a subclass, or construction fails with an
        /// InvalidCastException.
        /// </summary>
        protected virtual Control CreateContainerDescription() => new CombinedHtmlOrMarkdownEditorControl();
        protected virtual SybeNix.Main.Attachments.AttachmentsControl CreateContainerAttachments() => new();
        protected virtual ObjectPermissionsControl CreateContainerPermissions() => new();
        protected virtual SybeNix.Main.Attributes.AttributesControl CreateContainerAttributes() => new();
        protected virtual PromotedAttributesControl CreateContainerPromotedAttributes() => new();
        protected virtual AttributeStyleSelectControl CreateContainerAttributeStyle() => new();
        protected virtual SybeNix.Main.TestPlansAndRuns.TestEnvironments.AllowedTestEnvironmentsUserControl CreateContainerEnvironments() => new();


        /// <summary>
        /// Returns null when the dialog is cancelled. The last folder is remembered per small/large
        /// flag. It falls back to My Pictures when the stored folder is missing or empty.
        /// </summary>
        private System.IO.FileInfo? browseForImageFile(bool small)
        {
            // This folder serves both as the default for the restore call and as the fallback when
            // the stored folder is unusable.
            string myPicturesDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);

            // The key includes the flag as text, "True" or "False", so small and large images
            // remember separate folders.
            var lastFileDir = (string?) PersistanceHelper.RestoreValue($"TestResultEditForm.InitialDirectory.{small}", myPicturesDir);
            if (string.IsNullOrEmpty(lastFileDir) || !System.IO.Directory.Exists(lastFileDir))
            {
                lastFileDir = myPicturesDir;
            }

            using OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Resources.PngFiles + "|*.png",
                FilterIndex = 0,
                InitialDirectory = lastFileDir,
                CheckFileExists = true
            };

            // The dialog is shown through the virtual method, so a derived form can replace the
            // file picker.
            if (ShowContainerImageDialog(dialog) == DialogResult.OK)
            {
                // The dimensions are read from the chosen file before anything is accepted or
                // remembered.
                var dimension = ImageHelper.GetImageDimensions(dialog.FileName);

                // Only images of exactly 16 by 16 pixels are accepted. Any other size throws a
                // message exception before the folder is remembered.
                if (dimension != new Size(16,16))
                    throw new MessageBoxException(this, string.Format(Resources.ImageDimensions16x16, dimension.Width, dimension.Height), MessageBoxIcon.Warning);

                // The folder is remembered only after the size check passed, so a rejected file
                // does not change the start folder.
                PersistanceHelper.SaveValue($"TestResultEditForm.InitialDirectory.{small}", System.IO.Path.GetDirectoryName(dialog.FileName));
                return new System.IO.FileInfo(dialog.FileName);
            }
            // null for Cancel or any dialog result other than OK.
            return null;
        }

        /// <summary>
        /// Clearing the image goes through ReplaceContainerPreview, so the old bitmap is disposed.
        /// </summary>
        private void buttonDefaultImage_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The menu item is enabled only when the editor is writable and an image is set. The
            // check is repeated because the state may be stale.
            UpdateUI();
            if (!buttonDefaultImage.Enabled)
                return;
            ReplaceContainerPreview(() =>
            {
                // Clearing leaves the control with null, which differs from the previous image, so
                // ReplaceContainerPreview disposes the old bitmap.
                imageControl.DisplayImage(null);
            });
            // With no image set, the refresh now disables the default-image item.
            UpdateUI();
        }

        private void buttonSelectImage_ItemClick(object sender, ItemClickEventArgs e)
        {
            UpdateUI();
            // The drop-down button's enabled state equals "writable", so the check stands for
            // write access even though this handler belongs to a menu item.
            if (!buttonImageSelect.Enabled)
                return;
            // The busy flag holds while the file dialog is open, so the form cannot be closed or
            // rebound meanwhile.
            using var _ = BeginContainerOperation();
            // true selects the folder key for small images.
            var filePath = browseForImageFile(true);
            // The file's existence is checked again just before it is loaded.
            if (filePath != null && ZetaShortPaths.ZspSafeFileOperations.SafeFileExists(filePath.FullName))
            {
                // Example: with a 16 by 16 file chosen, DisplayFile loads it, the old preview is
                // disposed, and the guard's refresh then enables the default-image item.
                ReplaceContainerPreview(() =>
                {
                    imageControl.DisplayFile(filePath);
                });
            }
        }

        /// <summary>
        /// Enabled states are refreshed before the image menu opens, so its items reflect the
        /// current image and write access.
        /// </summary>
        private void textColorOptionsPopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PerformUpdateUI(null);
        }

        /// <summary>
        /// Runs an image change and then disposes the previous preview image, but only if the
        /// control now holds a different instance. Without the reference check, an update that
        /// keeps the same image would dispose the bitmap that is still on display. The dispose sits
        /// in finally, so the old image is released even if the update throws after it has already
        /// swapped the image.
        /// </summary>
        private void ReplaceContainerPreview(Action update)
        {
            // The current image is captured before the update so that it can be compared with the
            // control's image afterwards.
            var previous = imageControl?.Image;
            try
            {
                update();
            }
            finally
            {
                // Example: an update that leaves the same instance disposes nothing; one that
                // loads a new bitmap or clears to null disposes the captured one.
                if (!ReferenceEquals(previous, imageControl.Image))
                    previous?.Dispose();
            }
        }

        private void DisposeContainerPreview()
        {
            // The image is taken from the control and the control is cleared before the bitmap is
            // disposed.
            var image = imageControl?.Image;
            if (image is null)
                return;
            imageControl.Image = null;
            image.Dispose();
        }

        /// <summary>
        /// Runs once from the constructor. It moves the designer-placed controls into nested
        /// TablePanels, hooks every size source to the layout queue, and ends by applying fonts and
        /// sizes.
        /// </summary>
        private void InitializeContainerEditorLayout()
        {
            // The form and its pages get no padding; all spacing comes from table padding and cell
            // margins.
            Padding = Padding.Empty;
            testContainerEditTabControl.Dock = DockStyle.Fill;
            testContainerEditTabControl.TabIndex = 0;
            foreach (XtraTabPage page in testContainerEditTabControl.TabPages)
                page.Padding = Padding.Empty;

            _containerScroll = new DevExpress.XtraEditors.XtraScrollableControl
            {
                Name = "containerEditorScroll",
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            testFolderTabPage.Controls.Add(_containerScroll);
            // The outer table is top-docked but not auto-sized; MeasureContainerEditorLayout sets
            // its height, at least the visible height of the scroll area.
            containerEditorTablePanel = CreateContainerTable("containerEditorTablePanel", false, true,
                new Padding(19, 19, 23, 16));
            _containerScroll.Controls.Add(containerEditorTablePanel);

            _containerTitleTable = CreateContainerTable("containerTitleTable", true, true, Padding.Empty);
            // The title table uses two columns: the label sizes to its text and the text box takes
            // the rest.
            _containerTitleTable.Columns.Clear();
            _containerTitleTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _containerTitleTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            _containerTitleTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            // The label gets 3 pixels of top margin to line up with the text box and 6 pixels of
            // gap before it.
            DialogTableLayout.AddCell(_containerTitleTable, label2, 0, 0, new Padding(0, 3, 6, 0));
            DialogTableLayout.AddCell(_containerTitleTable, titleTextBox, 0, 1, Padding.Empty);
            label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            label2.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            titleTextBox.Properties.AutoHeight = true;
            titleTextBox.UseContentBasedHeight = true;

            // Outer rows in order: 0 title, 1 promoted attributes, 2 description (stretching).
            // MeasureContainerEditorLayout addresses the promoted row by index 1, so this order
            // must be kept.
            AddContainerRow(containerEditorTablePanel, _containerTitleTable, false,
                new Padding(0, 0, 0, 12));
            AddContainerRow(containerEditorTablePanel, promotedAttributesGroupBox, false,
                new Padding(0, 0, 0, 12));
            AddContainerRow(containerEditorTablePanel, panelControl1, true, Padding.Empty);

            // The promoted table holds a line, the attributes and a second line, with 8 pixel gaps
            // after the first two.
            _containerPromotedTable = CreateContainerTable("containerPromotedTable", false, true, Padding.Empty);
            promotedAttributesGroupBox.Controls.Add(_containerPromotedTable);
            AddContainerRow(_containerPromotedTable, lineUserControl1, false, new Padding(0, 0, 0, 8));
            AddContainerRow(_containerPromotedTable, promotedAttributesControl, false, new Padding(0, 0, 0, 8));
            AddContainerRow(_containerPromotedTable, lineUserControl2, false, Padding.Empty);

            // The description table is fill-docked inside its panel, and the editor row takes
            // whatever height is left below the label.
            _containerDescriptionTable = CreateContainerTable("containerDescriptionTable", false, false, Padding.Empty);
            panelControl1.Controls.Add(_containerDescriptionTable);
            AddContainerRow(_containerDescriptionTable, label3, false, new Padding(0, 0, 0, 4));
            AddContainerRow(_containerDescriptionTable, descriptionControl, true, Padding.Empty);

            // The bug tracker page fills with a padded table: the summary label stretches and the
            // button sits below it.
            var bugTrackerTable = CreateContainerTable("containerBugTrackerTable", false, false,
                new Padding(16));
            bugTrackerTabPage.Controls.Add(bugTrackerTable);
            AddContainerRow(bugTrackerTable, bugTrackerInfosLabel, true, new Padding(0, 0, 0, 12));
            AddContainerRow(bugTrackerTable, buttonConfigureBugTracker, false, Padding.Empty);
            // The button is undocked and anchored top-left, so it keeps its own size instead of
            // filling the cell.
            buttonConfigureBugTracker.Dock = DockStyle.None;
            buttonConfigureBugTracker.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            InitializeContainerOptionsLayout();

            // Each of these pages hosts one control, which fills the page.
            foreach (var control in new Control[] { attachmentsControl, permissionsEditControl, attributesControl,
                allowedTestEnvironmentsUserControl, propertyGrid })
            {
                control.Dock = DockStyle.Fill;
                // Designer size limits are cleared so these fill-docked controls follow their
                // pages.
                control.MinimumSize = control.MaximumSize = Size.Empty;
            }

            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, false, null);
            foreach (var button in ContainerEditorButtons())
            {
                // Buttons grow to their caption; MeasureContainerEditorLayout later fixes their
                // minimum and maximum sizes.
                button.AutoSize = true;
                // A button's size change, for example after a font change, affects the minimum
                // form size, so a layout pass is queued.
                button.SizeChanged += (_, _) => QueueContainerEditorLayout();
            }

            // Padding is removed from the host panels because the tables inside them supply the
            // spacing.
            foreach (var panel in new[] { panelControl1, promotedAttributesGroupBox, attributeStylesPanel })
                panel.Padding = Padding.Empty;
            // The promoted attributes can add or remove child controls, so their whole subtree is
            // watched for layout changes.
            ObserveContainerContent(promotedAttributesControl);
            // Resizing the scroll area, switching tabs or resizing the form each changes the
            // available space, so each queues a measurement.
            _containerScroll.SizeChanged += (_, _) => QueueContainerEditorLayout();
            testContainerEditTabControl.SelectedPageChanged += (_, _) => QueueContainerEditorLayout();
            SizeChanged += (_, _) => QueueContainerEditorLayout();
            // Font and DPI changes reapply fonts and sizes before the layout is queued again.
            FontChanged += (_, _) => UpdateContainerEditorMetrics();
            DpiChanged += (_, _) => UpdateContainerEditorMetrics();
            // The form is resizable; the MinimumSize computed during measurement limits how far it
            // can shrink.
            FormBorderStyle = FormBorderStyle.Sizable;
            // All tables exist at this point, so fonts and metrics are applied now; the layout
            // request at its end is dropped because there is no handle yet.
            UpdateContainerEditorMetrics();
        }

        /// <summary>
        /// Each table starts with one full-width relative column. "top" chooses between top docking
        /// and fill docking.
        /// </summary>
        private static TablePanel CreateContainerTable(string name, bool autoSize, bool top, Padding padding)
        {
            // "autoSize" makes the table grow and shrink to its content. Tables that are not
            // auto-sized get their height set during measurement.
            var table = new TablePanel { Name = name, AutoSize = autoSize, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = top ? DockStyle.Top : DockStyle.Fill, Padding = padding, Margin = Padding.Empty };
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            return table;
        }

        /// <summary>
        /// Appends a row at the next index. Stretch rows share the remaining height; other rows
        /// size to their content.
        /// </summary>
        private static void AddContainerRow(TablePanel table, Control control, bool stretch, Padding margin)
        {
            // The new row's index is the row count before adding. Example: the third row added to
            // a table gets index 2.
            var row = table.Rows.Count;
            // All relative rows weigh 100, so two stretch rows in one table would split the
            // remaining height evenly.
            table.Rows.Add(new TablePanelRow(stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, 100));
            DialogTableLayout.AddCell(table, control, row, 0, margin);
        }

        /// <summary>
        /// The seven buttons that get fonts, padding and size limits together. A new array is built
        /// on each call.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton[] ContainerEditorButtons() => new DevExpress.XtraEditors.SimpleButton[]
        {
            buttonOK, buttonCancel, buttonConfigureBugTracker, buttonSelectAllWebColumns,
            buttonSelectNoWebColumns, buttonInvertWebColumns, buttonImageSelect
        };

        /// <summary>
        /// Subscribes to this control and, recursively, to every child, including children added
        /// later, so any change in the promoted attributes queues a layout pass.
        /// </summary>
        private void ObserveContainerContent(Control control)
        {
            // Controls added later are hooked when they arrive, so the subtree stays fully
            // observed.
            control.ControlAdded += (_, args) =>
            {
                ObserveContainerContent(args.Control);
                QueueContainerEditorLayout();
            };
            control.ControlRemoved += (_, _) => QueueContainerEditorLayout();
            control.SizeChanged += (_, _) => QueueContainerEditorLayout();
            control.VisibleChanged += (_, _) => QueueContainerEditorLayout();
            // Labels also change size when their text or appearance changes, so both queue a
            // measurement.
            if (control is DevExpress.XtraEditors.LabelControl label)
            {
                label.TextChanged += (_, _) => QueueContainerEditorLayout();
                label.Appearance.Changed += (_, _) => QueueContainerEditorLayout();
            }
            foreach (Control child in control.Controls)
                ObserveContainerContent(child);
        }

        private void UpdateContainerEditorMetrics()
        {
            // Font and DPI events can arrive before the layout tables exist, and they are ignored
            // then.
            if (containerEditorTablePanel is null)
                return;
            // The form font is set on both the control and its appearance, and UseFont is turned
            // on so the appearance font takes effect.
            foreach (var label in new[] { label2, label3, myLabelControl1, myLabelControl2, bugTrackerInfosLabel })
            {
                label.Font = Font;
                label.Appearance.Font = Font;
                label.Appearance.Options.UseFont = true;
            }
            titleTextBox.Font = Font;
            titleTextBox.Properties.Appearance.Font = Font;
            titleTextBox.Properties.Appearance.Options.UseFont = true;
            foreach (Control control in new Control[] { descriptionControl, promotedAttributesControl,
                attachmentsControl, attributesControl, permissionsEditControl, allowedTestEnvironmentsUserControl,
                attributeStyleTestRunResultItemsControl, propertyGrid, testContainerEditTabControl })
                control.Font = Font;
            testContainerEditTabControl.AppearancePage.Header.Font = Font;
            testContainerEditTabControl.AppearancePage.Header.Options.UseFont = true;
            foreach (var button in ContainerEditorButtons())
            {
                button.Font = Font;
                button.Appearance.Font = Font;
                button.Appearance.Options.UseFont = true;
                // The padding is 12 logical pixels horizontally and 3 vertically, scaled to the
                // current DPI.
                button.Padding = new Padding(LogicalToDeviceUnits(12),
                    LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), LogicalToDeviceUnits(3));
                button.MaximumSize = Size.Empty;
                // The resource-defined button size, scaled to device units, serves as the starting
                // minimum; measurement may raise it.
                button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(TestContainerEditForm), button));
            }
            foreach (var line in new[] { lineUserControl1, lineUserControl2 })
            {
                // Separator lines are exactly 1 logical pixel high and may be any width.
                line.MinimumSize = new Size(0, LogicalToDeviceUnits(1));
                line.MaximumSize = new Size(int.MaxValue, LogicalToDeviceUnits(1));
            }
            // Option fonts and glyph sizes are applied before the layout request, so the
            // measurement sees the new sizes.
            UpdateContainerOptionMetrics();
            QueueContainerEditorLayout();
        }

        /// <summary>
        /// Many size, text and visibility events collapse into one posted measurement. The queued
        /// flag stops duplicates. The measuring flag stops size changes made during measurement
        /// from queuing another pass in a loop. BeginInvoke needs a window handle, so nothing is
        /// queued before the handle exists.
        /// </summary>
        private void QueueContainerEditorLayout()
        {
            // Requests are dropped while a pass is pending or running, before the handle exists,
            // during disposal, or before the layout tables are built.
            if (_containerLayoutQueued || _measuringContainerLayout || !IsHandleCreated || IsDisposed || Disposing ||
                containerEditorTablePanel is null)
                return;
            _containerLayoutQueued = true;
            // BeginInvoke posts the pass to the message loop, so it runs after the current burst
            // of events has been handled.
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before measuring, so a change that arrives after this pass
                // can queue a new one.
                _containerLayoutQueued = false;
                // A hidden form is not measured. The Shown handler queues a pass once the form is
                // visible.
                if (IsDisposed || Disposing || !Visible)
                    return;
                _measuringContainerLayout = true;
                try
                {
                    MeasureContainerEditorLayout();
                }
                finally
                {
                    _measuringContainerLayout = false;
                }
            }));
        }

        /// <summary>
        /// First sets button limits and the form minimum, then sizes the option, package and
        /// first-tab tables. The first-tab part is skipped when that tab is not visible.
        /// </summary>
        private void MeasureContainerEditorLayout()
        {
            foreach (var button in ContainerEditorButtons())
            {
                // The control's own preferred size is one lower bound for each button.
                var preferred = button.GetPreferredSize(Size.Empty);
                var textSize = TextRenderer.MeasureText(button.Text, button.Font, Size.Empty,
                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                // Buttons are at least 28 logical pixels high, and their height is fixed by
                // setting the same maximum height.
                var height = Math.Max(preferred.Height, LogicalToDeviceUnits(28));
                // The minimum width covers the preferred width and also the single-line text plus
                // horizontal padding, so the caption is not clipped.
                button.MinimumSize = new Size(Math.Max(preferred.Width, textSize.Width + button.Padding.Horizontal),
                    height);
                button.MaximumSize = new Size(int.MaxValue, height);
            }
            formBottomPanel1.NormalizeFooterLayout();
            var footerHeight = formBottomPanel1.GetPreferredSize(Size.Empty).Height;
            var requiredFooterWidth = buttonOK.MinimumSize.Width + buttonOK.Margin.Horizontal +
                buttonCancel.MinimumSize.Width + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
            // The widest button plus the options table padding. Example: a widest button of 150
            // with padding 16 on each side needs 182.
            var requiredOptionsWidth = ContainerEditorButtons().Max(button => button.MinimumSize.Width) +
                _containerOptionsTable.Padding.Horizontal;
            // The tallest requirement among the fill-docked pages, at least 220 logical pixels.
            var requiredPageHeight = RequiredContainerPageHeight();
            // The tab header and border height is the control height minus its display area, at
            // least 40 logical pixels. Example at 100 % scaling: 400 minus 370 gives 30, so 40 is
            // used.
            var tabChrome = Math.Max(LogicalToDeviceUnits(40), testContainerEditTabControl.Height -
                testContainerEditTabControl.DisplayRectangle.Height);
            // The client area is at least 540 by 340 logical pixels, and wider if the footer
            // buttons or the widest button plus options padding need more. Example: OK and Cancel
            // at 90 each with margins of 6 and footer padding of 16 need 208, so 540 applies.
            MinimumSize = SizeFromClientSize(new Size(
                Math.Max(LogicalToDeviceUnits(540), Math.Max(requiredFooterWidth, requiredOptionsWidth)),
                Math.Max(LogicalToDeviceUnits(340), requiredPageHeight + tabChrome) + footerHeight));
            // The style table is laid out first, so its height is current when it is copied to the
            // panel.
            _containerStyleTable.PerformLayout();
            attributeStylesPanel.Height = _containerStyleTable.Height;
            _containerOptionsTable.PerformLayout();
            // The package page is measured before the first-tab check, so it is sized even when
            // another tab is selected.
            MeasureContainerPackageLayout();
            if (!testFolderTabPage.Visible)
                return;
            // The preferred height is measured at the group box's current width, at least 1, so
            // wrapping is taken into account.
            var promoted = promotedAttributesControl.GetPreferredSize(new Size(
                Math.Max(1, promotedAttributesGroupBox.Width), 0)).Height;
            // Row 1 holds the promoted attributes, added second in the layout setup. The row is
            // hidden when the control asks to be hidden or measures zero height.
            containerEditorTablePanel.Rows[1].Visible = !promotedAttributesControl.WantHide && promoted > 0;
            // The bottom margin of the second line is empty and so is not added. Example:
            // attributes of 60, margins of 8 each and lines of 1 give 60 + 8 + 1 + 8 + 1 = 78.
            _containerPromotedTable.Height = promoted + promotedAttributesControl.Margin.Vertical +
                lineUserControl1.Height + lineUserControl1.Margin.Vertical + lineUserControl2.Height;
            promotedAttributesGroupBox.Height = _containerPromotedTable.Height;
            _containerTitleTable.PerformLayout();
            // The description area gets its label height plus 220 logical pixels for the editor.
            var descriptionHeight = label3.GetPreferredSize(new Size(
                Math.Max(1, label3.Width), 0)).Height + label3.Margin.Vertical + LogicalToDeviceUnits(220);
            // Content height is the padding plus the title row plus the description area, plus the
            // promoted block when its row is visible. Example: padding 35, title 30 plus margin 12
            // and description 250 give 327.
            var contentHeight = containerEditorTablePanel.Padding.Vertical + _containerTitleTable.Height +
                _containerTitleTable.Margin.Vertical + descriptionHeight;
            if (containerEditorTablePanel.Rows[1].Visible)
                contentHeight += promotedAttributesGroupBox.Height + promotedAttributesGroupBox.Margin.Vertical;
            // The table is at least as tall as the visible area, so the description stretches to
            // fill it. When the content is taller, AutoScrollMinSize makes the page scroll.
            containerEditorTablePanel.Height = Math.Max(_containerScroll.ClientSize.Height, contentHeight);
            // Only the height is forced, width 0, so the page scrolls vertically but never
            // horizontally.
            _containerScroll.AutoScrollMinSize = new Size(0, containerEditorTablePanel.Height);
            containerEditorTablePanel.PerformLayout();
            _containerPromotedTable.PerformLayout();
            _containerDescriptionTable.PerformLayout();
        }

        /// <summary>
        /// Minimum page height: at least 220 logical pixels. For each fill-docked page control, it
        /// also covers every auto-sized, top-docked table inside it, plus the padding of each
        /// ancestor up to that control. Example: a table of 180 with ancestor padding of 8 and 16
        /// needs 204, so 220 still applies.
        /// </summary>
        private int RequiredContainerPageHeight()
        {
            var required = LogicalToDeviceUnits(220);
            foreach (var control in new Control[] { attachmentsControl, permissionsEditControl, attributesControl,
                allowedTestEnvironmentsUserControl, propertyGrid })
            {
                required = Math.Max(required, control.MinimumSize.Height);
                foreach (var table in ContainerDescendants(control).OfType<TablePanel>()
                    .Where(table => table.AutoSize && table.Dock == DockStyle.Top))
                {
                    // Each auto-sized, top-docked table counts with its preferred height plus its
                    // own vertical margin.
                    var height = table.GetPreferredSize(Size.Empty).Height + table.Margin.Vertical;
                    // The walk stops at the page control, so padding outside it is not counted.
                    for (var ancestor = table.Parent; ancestor is not null; ancestor = ancestor.Parent)
                    {
                        height += ancestor.Padding.Vertical;
                        if (ancestor == control)
                            break;
                    }
                    required = Math.Max(required, height);
                }
            }
            return required;
        }

        /// <summary>
        /// Depth-first, lazy listing of all descendants. The parent itself is not included.
        /// </summary>
        private static IEnumerable<Control> ContainerDescendants(Control parent)
        {
            // Each child is yielded before its own descendants, so the order is depth-first
            // pre-order.
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var descendant in ContainerDescendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The eight option checks handled together for enabling, fonts and wrapping. A new array
        /// is built on each call.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit[] ContainerOptionChecks() => new[]
        {
            isActiveCheckBox, isArchiveCheckBox, boldCheckEdit, doCumulateCheckEdit, isPackageCheckBox,
            enableBatchFinishTestCasesCheckEdit, enableInlineFinishCheckEdit, displayOptionalColumnsCheckEdit
        };

        private void InitializeContainerOptionsLayout()
        {
            // The options table is auto-sized with 16 pixels of padding; the settings page itself
            // scrolls when the table outgrows it.
            _containerOptionsTable = CreateContainerTable("containerOptionsTable", true, true,
                new Padding(16));
            settingsTabPage.AutoScroll = true;
            settingsTabPage.Controls.Add(_containerOptionsTable);
            // Each of these checks gets a 12 pixel gap below it, except the result cumulation
            // check, which gets 18 to set it apart from the image row.
            foreach (var check in new[] { isActiveCheckBox, isArchiveCheckBox, doCumulateCheckEdit })
                AddContainerRow(_containerOptionsTable, check, false, new Padding(0, 0, 0,
                    check == doCumulateCheckEdit ? 18 : 12));
            AddContainerRow(_containerOptionsTable, myLabelControl2, false, new Padding(0, 0, 0, 4));
            // Image row: the fixed-size preview on the left and the image drop-down next to it,
            // anchored top-left.
            var imageTable = CreateContainerTable("containerImageTable", true, true, Padding.Empty);
            imageTable.Columns.Clear();
            imageTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            imageTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            imageTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(imageTable, imageControl, 0, 0, new Padding(0, 0, 12, 0));
            DialogTableLayout.AddCell(imageTable, buttonImageSelect, 0, 1, Padding.Empty);
            buttonImageSelect.Dock = DockStyle.None;
            buttonImageSelect.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            AddContainerRow(_containerOptionsTable, imageTable, false, new Padding(0, 0, 0, 10));
            AddContainerRow(_containerOptionsTable, boldCheckEdit, false, new Padding(0, 0, 0, 16));
            AddContainerRow(_containerOptionsTable, attributeStylesPanel, false, Padding.Empty);
            _containerStyleTable = CreateContainerTable("containerStyleTable", true, true, Padding.Empty);
            attributeStylesPanel.Controls.Add(_containerStyleTable);
            AddContainerRow(_containerStyleTable, myLabelControl1, false, new Padding(0, 0, 0, 4));
            AddContainerRow(_containerStyleTable, attributeStyleTestRunResultItemsControl, false, Padding.Empty);

            _containerPackageScroll = new DevExpress.XtraEditors.XtraScrollableControl
            {
                Name = "containerPackageScroll",
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            packageTabPage.Controls.Add(_containerPackageScroll);
            _containerPackageTable = CreateContainerTable("containerPackageTable", false, true,
                new Padding(16));
            _containerPackageScroll.Controls.Add(_containerPackageTable);
            foreach (var check in new[] { isPackageCheckBox, enableBatchFinishTestCasesCheckEdit,
                enableInlineFinishCheckEdit, displayOptionalColumnsCheckEdit })
                AddContainerRow(_containerPackageTable, check, false, new Padding(0, 0, 0, 12));
            // The column list is the package table's only stretch row, so it takes the height left
            // over by the option checks and buttons.
            AddContainerRow(_containerPackageTable, webColumnsDisplayCheckedListBox, true, new Padding(0, 0, 0, 8));
            _containerColumnButtons = new FlowLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = true,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            AddContainerRow(_containerPackageTable, _containerColumnButtons, false, Padding.Empty);
            foreach (var button in new[] { buttonSelectAllWebColumns, buttonSelectNoWebColumns, buttonInvertWebColumns })
            {
                button.Dock = DockStyle.None;
                // An 8 pixel gap to the right of each button, including the last one.
                button.Margin = new Padding(0, 0, 8, 0);
                _containerColumnButtons.Controls.Add(button);
                DialogTableLayout.ConfigureSelectionAction(button);
            }
            foreach (var check in ContainerOptionChecks())
            {
                check.AutoSize = true;
                // With AutoWidth off and word wrap on, captions wrap at the table width and
                // AutoSize grows the height instead of the width.
                check.Properties.AutoWidth = false;
                check.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                check.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Top;
                check.Properties.GlyphVerticalAlignment = VertAlignment.Top;
                check.TextChanged += (_, _) => QueueContainerEditorLayout();
                check.SizeChanged += (_, _) => QueueContainerEditorLayout();
            }
            webColumnsDisplayCheckedListBox.ItemAutoHeight = true;
            webColumnsDisplayCheckedListBox.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            // Checking items by hand changes the counts that decide the select-all, select-none
            // and invert states.
            webColumnsDisplayCheckedListBox.ItemCheck += (_, _) => UpdateUI();
            CheckedListVectorGlyphs.Apply(webColumnsDisplayCheckedListBox);
            _containerPackageScroll.SizeChanged += (_, _) => QueueContainerEditorLayout();
        }

        private void UpdateContainerOptionMetrics()
        {
            // Toggle glyph size: the font's point size times 1.5, rounded up, and never below 18.
            // Example: 9pt gives 13.5, rounded to 14, so 18 is used. 14pt gives 21.
            var svgSize = Math.Max(18, (int)Math.Ceiling(Font.SizeInPoints * 1.5));
            foreach (var check in ContainerOptionChecks())
            {
                check.Font = Font;
                check.Properties.Appearance.Font = Font;
                check.Properties.Appearance.Options.UseFont = true;
                // Every option check is drawn as a vector toggle with the computed glyph size.
                check.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgToggle3;
                check.Properties.CheckBoxOptions.SvgImageSize = new Size(svgSize, svgSize);
            }
            webColumnsDisplayCheckedListBox.Font = Font;
            webColumnsDisplayCheckedListBox.Appearance.Font = Font;
            webColumnsDisplayCheckedListBox.Appearance.Options.UseFont = true;
            webColumnsDisplayCheckedListBox.ImageOptions.SvgImageSize = new Size(svgSize, svgSize);
            // Each list row fits the taller of the text and the glyph, plus 8 logical pixels.
            webColumnsDisplayCheckedListBox.ItemHeight = Math.Max(Font.Height,
                LogicalToDeviceUnits(svgSize)) + LogicalToDeviceUnits(8);
            // The icon preview is fixed at 64 by 64 logical pixels.
            imageControl.MinimumSize = imageControl.MaximumSize =
                LogicalToDeviceUnits(new Size(64, 64));
        }

        /// <summary>
        /// Sizes the package page: the four options measured at the current width, so wrapped
        /// captions count, plus at least 160 logical pixels for the column list, plus the button
        /// row. The table is at least as tall as the visible area.
        /// </summary>
        private void MeasureContainerPackageLayout()
        {
            // Nothing is measured before the table exists or while the package page is not shown;
            // switching to that tab queues a new pass.
            if (_containerPackageTable is null || !packageTabPage.Visible)
                return;
            // The options are measured at the table width inside its padding, at least 1.
            var width = Math.Max(1, _containerPackageTable.ClientSize.Width - _containerPackageTable.Padding.Horizontal);
            var height = _containerPackageTable.Padding.Vertical + LogicalToDeviceUnits(160) +
                webColumnsDisplayCheckedListBox.Margin.Vertical;
            foreach (var check in new[] { isPackageCheckBox, enableBatchFinishTestCasesCheckEdit,
                enableInlineFinishCheckEdit, displayOptionalColumnsCheckEdit })
                height += check.GetPreferredSize(new Size(width, int.MaxValue)).Height + check.Margin.Vertical;
            height += _containerColumnButtons.GetPreferredSize(new Size(width, int.MaxValue)).Height;
            // The table is at least as tall as the scroll area's visible part, so the column list
            // stretches into any extra space.
            _containerPackageTable.Height = Math.Max(_containerPackageScroll.ClientSize.Height, height);
            _containerPackageScroll.AutoScrollMinSize = new Size(0, _containerPackageTable.Height);
            _containerPackageTable.PerformLayout();
        }
        /// <summary>
        /// Called from the setter when the form is already shown, otherwise from the Load handler;
        /// the setter blocks calls during a load or an operation.
        /// </summary>
        private void BindContainerEditor()
        {
            // Readiness is cleared and applied before loading starts, so a rebind first disables
            // the editor.
            _containerReady = false;
            UpdateUI();
            // The flag is set after the UpdateUI above, so that call still disables the editor.
            // While the flag is set, UpdateUI returns early. TextChanged and CheckedChanged events
            // raised while FillItemToControls writes the controls then cannot re-enable parts of a
            // half-loaded editor.
            _loadingContainer = true;
            try
            {
                // All pages are put back from the snapshot before InitiallyFillLists removes the
                // ones that do not apply. Rebinding to another container therefore starts from the
                // full set, and a page hidden for the previous container can appear again.
                testContainerEditTabControl.TabPages.Clear();
                testContainerEditTabControl.TabPages.AddRange(_containerPages);
                InitiallyFillLists();
                FillItemToControls();
                // Ready is set only after lists and controls are both filled. If either throws,
                // the finally block still runs UpdateUI, and the editor stays disabled with OK
                // off.
                _containerReady = true;
            }
            finally
            {
                _loadingContainer = false;
                UpdateUI();
            }
            // Fonts and sizes are reapplied after binding, because loading can change captions and
            // content heights.
            UpdateContainerEditorMetrics();
        }

        /// <summary>
        /// Fill controls
        /// </summary>
        protected override void InitiallyFillLists()
        {
            // The base lists are filled before this form's own pages and list are prepared.
            base.InitiallyFillLists();
            // The column names are read once into an array before the list is rebuilt.
            var fields = ReadContainerWebColumns().ToArray();

            // The flag is cached here and applied by the UpdateUI that runs when binding ends.
            _containerBugTrackerConfigurable = ReadContainerBugTrackerConfigurable();
            bugTrackerInfosLabel.Text = ReadContainerBugTrackerSummary();

            var settings = ReadContainerSettings();
            // Pages are removed when packages are hidden, when test environments cannot be
            // disabled in the project settings, or when the user cannot edit permissions.
            if (!ReadContainerShowPackages())
                testContainerEditTabControl.TabPages.Remove(packageTabPage);
            if (!settings.AllowDisablingTestEnvironments)
                testContainerEditTabControl.TabPages.Remove(environmentsTabPage);
            if (!ReadContainerCanEditPermissions())
                testContainerEditTabControl.TabPages.Remove(permissionsTabPage);
            // Permissions are initialized only if the page survived both the edit-permission check
            // and the hide check.
            if (IncludeContainerPermissionsPage() && testContainerEditTabControl.TabPages.Contains(permissionsTabPage))
                permissionsEditControl.Initialize(TestContainer);
            IncludeContainerBugTrackerPage();

            IncludeContainerAttributesPage();
            
            if (IncludeContainerInformationPage())
                BindContainerInformation();

            // The attribute style panel is shown only when attribute styles are enabled in the
            // project settings.
            attributeStylesPanel.Visible = settings.SettingsAttributeStyles.AttributesEnabled;

            // The list must be filled before FillItemToControls applies the stored checks.
            // BindContainerEditor calls this method first for that reason.
            webColumnsDisplayCheckedListBox.Items.Clear();
            // Items are added in the order of the default style's displayable fields; an empty
            // source leaves the list empty.
            foreach (string name in fields)
                webColumnsDisplayCheckedListBox.Items.Add(name);
        }

        /// <summary>
        /// The default size is applied first, so restored window state can override it. The form is
        /// then centered.
        /// </summary>
        private void testContainerEditForm_Load(object sender, EventArgs e)
        {
            // The default client size is 584 by 479 logical pixels, scaled to the current DPI.
            ClientSize = LogicalToDeviceUnits(new Size(584, 479));
            WinFormsPersistanceHelper.RestoreState(this);
            CenterToParent();
            // If no container was assigned, the editor stays not ready: tabs and OK stay disabled
            // and only Cancel works.
            if (TestContainer != null)
                BindContainerEditor();
            // Metrics are applied here as well, so they are set when no container was assigned and
            // binding did not run.
            UpdateContainerEditorMetrics();
        }

        private void testContainerEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while an operation runs, and window state is saved only when
            // closing goes ahead.
            if (_containerOperationInProgress)
            {
                e.Cancel = true;
                return;
            }
            WinFormsPersistanceHelper.SaveState(this);
        }

        /// <summary>
        /// Metrics are applied again now that the form is visible, because queued layout passes are
        /// skipped while the form is hidden.
        /// </summary>
        private void testContainerEditForm_Shown(object sender, EventArgs e)
        {
            UpdateContainerEditorMetrics();
            // CanFocus is false when the title box is disabled, for example when not writable, and
            // focus is then left alone.
            if (titleTextBox.CanFocus)
                titleTextBox.Focus();
        }

        /// <summary>
        /// Pages removed from the tab control have no parent, so disposing the control tree does
        /// not reach them. Only those detached, not yet disposed pages are disposed here. Pages
        /// still in the tab control are left to the normal control disposal.
        /// </summary>
        private void DisposeDetachedContainerPages()
        {
            if (_containerPages is null)
                return;
            // Only pages without a parent that are not yet disposed are selected; pages still in
            // the tab control are left out.
            foreach (var page in _containerPages.Where(page => page.Parent is null && !page.IsDisposed))
                page.Dispose();
        }

        protected virtual ProjectSettings ReadContainerSettings() => MainHost.Current.CurrentProject.Settings;
        protected virtual bool ReadContainerShowPackages() => ExtendedUserControlBase.ShowPackages;
        /// <summary>
        /// Write access comes from the base form's check for this container.
        /// </summary>
        protected virtual bool ReadContainerWritable() => ControlsAreWritable(TestContainer);
        /// <summary>
        /// A new permissions controller is built for the current project and user on each call.
        /// </summary>
        protected virtual bool ReadContainerCanEditPermissions() => new PermissionUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanEditPermissions(TestContainer);
        protected virtual bool ReadContainerBugTrackerConfigurable()
        {
            BugTrackerModuleBase? module = MainHost.Current.BugTrackerModule;
            // Returns false when there is no module or it is disabled. Otherwise the module must
            // be the concrete BugTrackerModule type, or the cast throws.
            return module is not null && module.IsEnabled && ((SybeNix.Main.Modules.BugTrackerModule)module).IsConfigurable(TestContainer);
        }
        /// <summary>
        /// Returns an empty string when no module is present, so the label is simply blank.
        /// </summary>
        protected virtual string ReadContainerBugTrackerSummary() => ((SybeNix.Main.Modules.BugTrackerModule?)MainHost.Current.BugTrackerModule)?.GetTextualSummary(this, TestContainer) ?? string.Empty;
        /// <summary>
        /// Reached only from the configure button, which is enabled only when the cached flag was
        /// true, meaning a module was present and enabled at the last read.
        /// </summary>
        protected virtual void ConfigureContainerBugTracker() => ((SybeNix.Main.Modules.BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, TestContainer);
        protected virtual bool IncludeContainerPermissionsPage() => CheckHidePermissionsTabPage(permissionsTabPage);
        protected virtual void IncludeContainerBugTrackerPage() => CheckHideBugTrackerTabPage(bugTrackerTabPage);
        protected virtual void IncludeContainerAttributesPage() => CheckHideAttributesTabPage(attributesTabPage);
        protected virtual bool IncludeContainerInformationPage() => CheckHideInformationTabPage(informationTabPage);
        protected virtual void BindContainerInformation() => BindInformationsToPropertyGrid(TestContainer, propertyGrid);
        /// <summary>
        /// Called from PrepareContainerChild after the control values were written, so a child can
        /// be added to the container.
        /// </summary>
        protected virtual void StoreContainerIfEmpty() => TestContainer.StoreIfEmpty(null);
        /// <summary>
        /// The full path of the container's inline-images folder, used both when loading and when
        /// reading back the description.
        /// </summary>
        protected virtual string ReadContainerImagesPath() => TestContainer.HtmlEditorInlineImagesFolderPath.FullName;
        protected virtual string ReadContainerImagesUrl() => MainHost.Current.DesktopResources.GetImagesUrl(TestContainer);
        /// <summary>
        /// When no default style exists, the list is empty.
        /// </summary>
        protected virtual IEnumerable<string> ReadContainerWebColumns() => MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestRun)?.ListDisplayableFields.Select(field => field.Name) ?? Array.Empty<string>();
        /// <summary>
        /// Shows the file dialog with this form as owner and returns its result unchanged.
        /// </summary>
        protected virtual System.Windows.Forms.DialogResult ShowContainerImageDialog(System.Windows.Forms.OpenFileDialog dialog) => dialog.ShowDialog(this);
    }
}
