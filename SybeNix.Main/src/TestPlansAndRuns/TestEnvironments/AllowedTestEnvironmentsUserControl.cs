/*
 * A WinForms user control edits which predefined test environments an element allows. It offers an
 * allow-all or allow-certain radio pair over a checked list of environments. Initialize binds a
 * provider, and checkAndInitialize fills the list once a handle exists, either at Load or straight
 * away if the handle is already there. User edits raise dirty flags, and FillControlsToItem writes
 * back to the provider only when something changed or a revert to the parent was requested. A
 * separate menu action walks a container's descendants and reverts their settings to the parent
 * while a progress GUI runs, and layout sizes are recomputed in a deferred pass driven by font and
 * DPI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.ThreadPooling;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomListBox;

namespace SybeNix.Main.TestPlansAndRuns.TestEnvironments
{
    /// <summary>
    /// The six private flags below form the editing state; every handler and UpdateUI reads them to
    /// decide what is enabled and what gets written back.
    /// </summary>
    public class AllowedTestEnvironmentsUserControl : ExtendedUserControlBase
    {
        /// <summary>
        /// Set by any user edit, through AllowedEnvironmentEdited or
        /// ChangeAllowedEnvironmentSelection; with _wantRevertToParent it gates FillControlsToItem.
        /// </summary>
        private bool _everChangedEnv;
        /// <summary>
        /// Set by the revert menu item and cleared by any later edit, so whichever of the two
        /// happened last decides what FillControlsToItem does.
        /// </summary>
        private bool _wantRevertToParent;
        /// <summary>
        /// Holds the provider cast to DBObjectBase; it is cast back to IAllowedEnvironmentsProvider
        /// wherever settings are read or written.
        /// </summary>
        private DBObjectBase _elementToEdit;
        /// <summary>
        /// False until checkAndInitialize has filled the list; until then edit handlers, the menu
        /// items and FillControlsToItem do nothing.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// True while code changes checks or radios itself, so those changes are not counted as
        /// user edits and UpdateUI skips its enabling pass.
        /// </summary>
        private bool _loadingEnvironments;
        /// <summary>
        /// True while the reset-children work runs; it disables the inputs and makes Initialize
        /// throw.
        /// </summary>
        private bool _resettingChildren;

        public AllowedTestEnvironmentsUserControl()
        {
            // The designer controls must exist before the layout method moves them into the table
            // panel.
            InitializeComponent();
            InitializeAllowedEnvironmentLayout();
        }

        public void Initialize(IAllowedEnvironmentsProvider provider)
        {
            // Checked before the cast so a null provider fails with ArgumentNullException rather
            // than being stored.
            ArgumentNullException.ThrowIfNull(provider);
            // Rebinding mid-reset would swap _elementToEdit while the reset still works on the old
            // container.
            if (_resettingChildren)
                throw new InvalidOperationException("Cannot rebind environment settings while child reset is running.");   
            
            // A provider that is not a DBObjectBase throws InvalidCastException here.
            _elementToEdit = (DBObjectBase) provider;
            // Clearing these forces a reload for the new provider and drops pending edits, so one
            // element's changes are never written to another.
            _initialized = false;
            _everChangedEnv = _wantRevertToParent = false;

            try
            {
                // Without a handle, the Load handler performs the loading later.
                if (IsHandleCreated)
                    checkAndInitialize();
            }
            finally
            {
                // Runs even if loading throws, so the controls reflect the reset _initialized
                // state.
                UpdateUI();
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // The loaders call UpdateUI again in their finally blocks after clearing this flag, so
            // skipping here loses nothing.
            if (_loadingEnvironments)
                return;

            radioButtonAllowAll.Enabled = radioAllowCertain.Enabled = _initialized && !_resettingChildren;
            // The list is editable only in allow-certain mode; in allow-all mode its checks are
            // kept but frozen.
            allowedTestEnvironmentsListView.Enabled = _initialized && !_resettingChildren && radioAllowCertain.Checked;

            // With 3 items all checked the All button is disabled, and with none checked the None
            // button is disabled.
            buttonAllEnvironments.Enabled = allowedTestEnvironmentsListView.Enabled && allowedTestEnvironmentsListView.CheckedItems.Count < allowedTestEnvironmentsListView.Items.Count;
            buttonNoEnvironments.Enabled = allowedTestEnvironmentsListView.Enabled && allowedTestEnvironmentsListView.CheckedItems.Count > 0;
            buttonInvertAllowedEnvironments.Enabled = allowedTestEnvironmentsListView.Enabled && allowedTestEnvironmentsListView.Items.Count > 0;
            buttonOptions.Enabled = _initialized && !_resettingChildren;

            // Resetting children applies only to containers, so the menu item is hidden for other
            // element types.
            buttonResetChildren.SetVisible(_elementToEdit is TestContainer);
            QueueAllowedEnvironmentLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two check edits share RadioGroupIndex 2, so checking one unchecks the other, and
        /// buttonOptions drops down a menu holding the revert and reset-children items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllowedTestEnvironmentsUserControl));
            this.radioButtonAllowAll = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.radioAllowCertain = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.allowedTestEnvironmentsListView = new ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl();
            this.buttonAllEnvironments = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonInvertAllowedEnvironments = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonNoEnvironments = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControl5 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl6 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl7 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl8 = new DevExpress.XtraBars.BarDockControl();
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.buttonRevertToParent = new DevExpress.XtraBars.BarButtonItem();
            this.buttonResetChildren = new DevExpress.XtraBars.BarButtonItem();
            this.buttonOptions = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.selectPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAllowAll.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioAllowCertain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowedTestEnvironmentsListView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectPopupMenu)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.radioButtonAllowAll, "radioButtonAllowAll");
            this.radioButtonAllowAll.Name = "radioButtonAllowAll";
            this.radioButtonAllowAll.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonAllowAll.Properties.Appearance.Font")));
            this.radioButtonAllowAll.Properties.Appearance.Options.UseFont = true;
            this.radioButtonAllowAll.Properties.AutoWidth = false;
            this.radioButtonAllowAll.Properties.Caption = resources.GetString("radioButtonAllowAll.Properties.Caption");
            this.radioButtonAllowAll.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Style15;
            this.radioButtonAllowAll.Properties.RadioGroupIndex = 2;
            this.radioButtonAllowAll.TabStop = false;
            this.radioButtonAllowAll.CheckedChanged += new System.EventHandler(this.radioButtonAllowAll_CheckedChanged);
            // 
            // radioAllowCertain
            // 
            resources.ApplyResources(this.radioAllowCertain, "radioAllowCertain");
            this.radioAllowCertain.Name = "radioAllowCertain";
            this.radioAllowCertain.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioAllowCertain.Properties.Appearance.Font")));
            this.radioAllowCertain.Properties.Appearance.Options.UseFont = true;
            this.radioAllowCertain.Properties.AutoWidth = false;
            this.radioAllowCertain.Properties.Caption = resources.GetString("radioAllowCertain.Properties.Caption");
            this.radioAllowCertain.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Style15;
            this.radioAllowCertain.Properties.RadioGroupIndex = 2;
            this.radioAllowCertain.TabStop = false;
            this.radioAllowCertain.CheckedChanged += new System.EventHandler(this.radioAllowCertain_CheckedChanged);
            // 
            // allowedTestEnvironmentsListView
            // 
            resources.ApplyResources(this.allowedTestEnvironmentsListView, "allowedTestEnvironmentsListView");
            this.allowedTestEnvironmentsListView.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("allowedTestEnvironmentsListView.Appearance.Font")));
            this.allowedTestEnvironmentsListView.Appearance.Options.UseFont = true;
            this.allowedTestEnvironmentsListView.CheckOnClick = true;
            this.allowedTestEnvironmentsListView.Name = "allowedTestEnvironmentsListView";
            this.allowedTestEnvironmentsListView.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.allowedTestEnvironmentsListView_ItemCheck);
            this.allowedTestEnvironmentsListView.SelectedIndexChanged += new System.EventHandler(this.allowedTestEnvironmentsListView_SelectedIndexChanged);
            // 
            // buttonAllEnvironments
            // 
            resources.ApplyResources(this.buttonAllEnvironments, "buttonAllEnvironments");
            this.buttonAllEnvironments.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAllEnvironments.Appearance.Font")));
            this.buttonAllEnvironments.Appearance.Options.UseFont = true;
            this.buttonAllEnvironments.Name = "buttonAllEnvironments";
            this.buttonAllEnvironments.WantDrawFocusRectangle = true;
            this.buttonAllEnvironments.Click += new System.EventHandler(this.buttonAllEnvironments_Click);
            // 
            // buttonInvertAllowedEnvironments
            // 
            resources.ApplyResources(this.buttonInvertAllowedEnvironments, "buttonInvertAllowedEnvironments");
            this.buttonInvertAllowedEnvironments.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonInvertAllowedEnvironments.Appearance.Font")));
            this.buttonInvertAllowedEnvironments.Appearance.Options.UseFont = true;
            this.buttonInvertAllowedEnvironments.Name = "buttonInvertAllowedEnvironments";
            this.buttonInvertAllowedEnvironments.WantDrawFocusRectangle = true;
            this.buttonInvertAllowedEnvironments.Click += new System.EventHandler(this.buttonInvertAllowedEnvironments_Click);
            // 
            // buttonNoEnvironments
            // 
            resources.ApplyResources(this.buttonNoEnvironments, "buttonNoEnvironments");
            this.buttonNoEnvironments.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNoEnvironments.Appearance.Font")));
            this.buttonNoEnvironments.Appearance.Options.UseFont = true;
            this.buttonNoEnvironments.Name = "buttonNoEnvironments";
            this.buttonNoEnvironments.WantDrawFocusRectangle = true;
            this.buttonNoEnvironments.Click += new System.EventHandler(this.buttonNoEnvironments_Click);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControl5);
            this.barManager.DockControls.Add(this.barDockControl6);
            this.barManager.DockControls.Add(this.barDockControl7);
            this.barManager.DockControls.Add(this.barDockControl8);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton,
            this.buttonRevertToParent,
            this.buttonResetChildren});
            this.barManager.MaxItemId = 7;
            // 
            // barDockControl5
            // 
            this.barDockControl5.CausesValidation = false;
            resources.ApplyResources(this.barDockControl5, "barDockControl5");
            // 
            // barDockControl6
            // 
            this.barDockControl6.CausesValidation = false;
            resources.ApplyResources(this.barDockControl6, "barDockControl6");
            // 
            // barDockControl7
            // 
            this.barDockControl7.CausesValidation = false;
            resources.ApplyResources(this.barDockControl7, "barDockControl7");
            // 
            // barDockControl8
            // 
            this.barDockControl8.CausesValidation = false;
            resources.ApplyResources(this.barDockControl8, "barDockControl8");
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(this.detailedErrorsButton, "detailedErrorsButton");
            this.detailedErrorsButton.Id = 0;
            this.detailedErrorsButton.ImageIndex = 1;
            this.detailedErrorsButton.Name = "detailedErrorsButton";
            // 
            // buttonRevertToParent
            // 
            resources.ApplyResources(this.buttonRevertToParent, "buttonRevertToParent");
            this.buttonRevertToParent.Id = 5;
            this.buttonRevertToParent.Name = "buttonRevertToParent";
            this.buttonRevertToParent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonRevertToParent_ItemClick);
            // 
            // buttonResetChildren
            // 
            resources.ApplyResources(this.buttonResetChildren, "buttonResetChildren");
            this.buttonResetChildren.Id = 6;
            this.buttonResetChildren.Name = "buttonResetChildren";
            this.buttonResetChildren.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonResetChildren_ItemClick);
            // 
            // buttonOptions
            // 
            resources.ApplyResources(this.buttonOptions, "buttonOptions");
            this.buttonOptions.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOptions.Appearance.Font")));
            this.buttonOptions.Appearance.Options.UseFont = true;
            this.buttonOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.buttonOptions.DropDownControl = this.selectPopupMenu;
            this.buttonOptions.ImageOptions.Image = null;
            this.buttonOptions.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.buttonOptions.MenuManager = this.barManager;
            this.buttonOptions.Name = "buttonOptions";
            // 
            // selectPopupMenu
            // 
            this.selectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonRevertToParent),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonResetChildren)});
            this.selectPopupMenu.Manager = this.barManager;
            this.selectPopupMenu.Name = "selectPopupMenu";
            // 
            // AllowedTestEnvironmentsUserControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("AllowedTestEnvironmentsUserControl.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("AllowedTestEnvironmentsUserControl.Appearance.Font")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonOptions);
            this.Controls.Add(this.radioButtonAllowAll);
            this.Controls.Add(this.radioAllowCertain);
            this.Controls.Add(this.allowedTestEnvironmentsListView);
            this.Controls.Add(this.buttonAllEnvironments);
            this.Controls.Add(this.buttonInvertAllowedEnvironments);
            this.Controls.Add(this.buttonNoEnvironments);
            this.Controls.Add(this.barDockControl7);
            this.Controls.Add(this.barDockControl8);
            this.Controls.Add(this.barDockControl6);
            this.Controls.Add(this.barDockControl5);
            this.Name = "AllowedTestEnvironmentsUserControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.AllowedTestEnvironmentsUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAllowAll.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioAllowCertain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowedTestEnvironmentsListView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectPopupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void InitializeAllowedEnvironmentGlyphs()
        {
            CheckedListVectorGlyphs.Apply(allowedTestEnvironmentsListView);
        }

        /// <summary>
        /// Lists the four action buttons in flow order; the layout, font metrics and minimum-size
        /// calculations all iterate this same set.
        /// </summary>
        private SimpleButton[] AllowedEnvironmentButtons()
        {
            return
            [
                buttonAllEnvironments,
                buttonNoEnvironments,
                buttonInvertAllowedEnvironments,
                buttonOptions
            ];
        }

        /// <summary>
        /// Builds a one-column table: auto-sized rows for the two radios, a relative row that gives
        /// the list all remaining height, and an auto-sized row for the action buttons.
        /// </summary>
        private void InitializeAllowedEnvironmentLayout()
        {
            Padding = Padding.Empty;

            TablePanel root = allowedEnvironmentTablePanel = new TablePanel { Name = "allowedEnvironmentTablePanel", Dock = DockStyle.Fill, Padding = new Padding(12) };
            root.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            root.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            root.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            root.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            root.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            Controls.Add(root);
            // The object is not kept; only its construction is used.
            _ = new HostedContentPadding(this, root, 12);

            DialogTableLayout.AddCell(root, radioButtonAllowAll, 0, 0, new Padding(0, 0, 0, 8));
            DialogTableLayout.AddCell(root, radioAllowCertain, 1, 0, new Padding(0, 0, 0, 8));
            // The designer sets TabStop to false; it is turned back on so keyboard users can reach
            // the radios.
            radioButtonAllowAll.TabStop = radioAllowCertain.TabStop = true;
            DialogTableLayout.AddCell(root, allowedTestEnvironmentsListView, 2, 0, new Padding(0, 0, 0, 8));
            allowedTestEnvironmentsListView.ItemAutoHeight = true;
            allowedTestEnvironmentsListView.HorizontalScrollbar = false;
            // Long names stay on one line and are clipped, since the horizontal scrollbar is off.
            allowedTestEnvironmentsListView.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            allowedTestEnvironmentsListView.Appearance.Options.UseTextOptions = true;
            InitializeAllowedEnvironmentGlyphs();

            FlowLayoutPanel actions = allowedEnvironmentActions = new FlowLayoutPanel
            {
                Name = "allowedEnvironmentActions",
                AutoSize = false,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
                Margin = Padding.Empty
            };
            // Adding each button to the flow panel reparents it out of the user control itself.
            foreach (SimpleButton button in AllowedEnvironmentButtons())
            {
                actions.Controls.Add(button);
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                button.AutoSize = true;
                button.TabStop = true;
            }
            DialogTableLayout.AddCell(root, actions, 3, 0, Padding.Empty);
            // Layout and resize only queue a recompute; the queued flag merges bursts of these
            // events into one deferred pass.
            actions.Layout += (_, _) => QueueAllowedEnvironmentLayout();
            SizeChanged += (_, _) => QueueAllowedEnvironmentLayout();
            // Device-unit sizes depend on DPI, so metrics are rebuilt when the handle appears and
            // when DPI changes.
            HandleCreated += (_, _) => UpdateAllowedEnvironmentMetrics();
            DpiChangedAfterParent += (_, _) => UpdateAllowedEnvironmentMetrics();
            // This runs before a handle exists, so its final queue call returns early; the real
            // layout pass comes after HandleCreated.
            UpdateAllowedEnvironmentMetrics();
        }

        private void UpdateAllowedEnvironmentMetrics()
        {
            // Guards calls that arrive before InitializeAllowedEnvironmentLayout has created the
            // table panel.
            if (allowedEnvironmentTablePanel == null)
                return;

            foreach (MyCheckEdit edit in new[] { radioButtonAllowAll, radioAllowCertain })
            {
                edit.Properties.CheckBoxOptions.Style = CheckBoxStyle.SvgColorful3;
                // Check size scales with font: 10pt gives ceil(15)=15, raised to the floor of 18;
                // 14pt gives 21.
                int logicalCheckSize = Math.Max(18, (int)Math.Ceiling(Font.SizeInPoints * 1.5));
                edit.Properties.CheckBoxOptions.SvgImageSize = new Size(logicalCheckSize, logicalCheckSize);
                edit.Font = Font;
                edit.Properties.Appearance.Font = Font;
                edit.Properties.Appearance.Options.UseFont = true;
            }
            foreach (SimpleButton button in AllowedEnvironmentButtons())
            {
                button.Font = Font;
                // The drop-down button gets explicit scaled padding; the other buttons are styled
                // by DialogTableLayout.
                if (button != buttonOptions)
                    DialogTableLayout.ConfigureSelectionAction(button);
                else
                    buttonOptions.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
                // The right and bottom margins space out wrapped buttons, and the bottom margin is
                // counted in the action-row height.
                button.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), LogicalToDeviceUnits(8));
            }
            MyCheckedListBoxControl environments = allowedTestEnvironmentsListView;
            environments.Font = Font;
            environments.Appearance.Font = Font;
            environments.Appearance.Options.UseFont = true;
            int selection = Math.Max(18, (int)Math.Ceiling(Font.SizeInPoints * 1.5));
            environments.ImageOptions.SvgImageSize = new Size(selection, selection);
            // At 96 DPI with Font.Height 17 and selection 18, the row height is max(17, 18) + 8 =
            // 26.
            environments.ItemHeight = Math.Max(Font.Height, LogicalToDeviceUnits(selection)) + LogicalToDeviceUnits(8);
            QueueAllowedEnvironmentLayout();
        }

        private void QueueAllowedEnvironmentLayout()
        {
            // Only one pass may be pending, and BeginInvoke needs a live handle, so both cases
            // return early.
            if (_environmentLayoutQueued || allowedEnvironmentActions == null || !IsHandleCreated || IsDisposed)
                return;
            _environmentLayoutQueued = true;
            // Deferred so the flow panel has finished wrapping at the new width before button
            // bounds are read.
            BeginInvoke(new Action(() =>
            {
                try
                {
                    // Rechecked because the control can be disposed or hidden between queueing and
                    // running.
                    if (IsDisposed || !Visible)
                        return;
                    FlowLayoutPanel actions = allowedEnvironmentActions;
                    SimpleButton[] buttons = AllowedEnvironmentButtons();
                    // Forces the wrap now so each button's Bottom reflects the current width.
                    actions.PerformLayout();
                    // With two wrapped rows of 30px buttons and 8px bottom margins, the second row
                    // ends at 68, so the height is 76.
                    int neededActionHeight = buttons.Max(button => button.Bottom + button.Margin.Bottom);
                    Size actionSize = new(0, neededActionHeight);
                    // Pins the row to exactly that height with width left unconstrained; assigning
                    // only on change avoids raising another Layout event that would queue again.
                    if (actions.MinimumSize != actionSize) actions.MinimumSize = actionSize;
                    if (actions.MaximumSize != actionSize) actions.MaximumSize = actionSize;
                    MyCheckedListBoxControl environments = allowedTestEnvironmentsListView;
                    int rowHeight = environments.ItemHeight;
                    // ItemAutoHeight can make rows taller than ItemHeight, so the tallest actual
                    // row is used.
                    for (int item = 0; item < environments.Items.Count; item++)
                        rowHeight = Math.Max(rowHeight, environments.GetItemRectangle(item).Height);
                    // Width is the larger of 320 logical units and the widest button with margins,
                    // plus panel padding: 320 + 24 = 344 at 96 DPI. Height adds the action row,
                    // both radios and a list area of at least 120 units.
                    MinimumSize = new Size(
                        Math.Max(LogicalToDeviceUnits(320), buttons.Max(button => button.Width + button.Margin.Horizontal)) + allowedEnvironmentTablePanel.Padding.Horizontal,
                        neededActionHeight + radioButtonAllowAll.Height + radioButtonAllowAll.Margin.Vertical + radioAllowCertain.Height + radioAllowCertain.Margin.Vertical +
                        Math.Max(LogicalToDeviceUnits(120), rowHeight + LogicalToDeviceUnits(16)) + environments.Margin.Vertical + allowedEnvironmentTablePanel.Padding.Vertical);
                }
                finally
                {
                    // Cleared in finally so an exception cannot block all later layout passes.
                    _environmentLayoutQueued = false;
                }
            }));
        }

        private void AllowedTestEnvironmentsUserControl_Load(object sender, EventArgs e)
        {
            // Design mode has no bound element, so loading is skipped.
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            // The menu is bound to the form before the data loads, and metrics and enabling are
            // refreshed after it.
            BindAllowedEnvironmentMenu();
            checkAndInitialize();
            UpdateAllowedEnvironmentMetrics();
            UpdateUI();
        }

        /// <summary>
        /// The popup menu's BarManager is re-pointed at the hosting form, which can change when the
        /// control is reparented or shown.
        /// </summary>
        private void BindAllowedEnvironmentMenu()
        {
            if (barManager != null && !IsDisposed)
                barManager.Form = FindForm();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            BindAllowedEnvironmentMenu();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Hidden controls skip the work; it is redone when they become visible.
            if (!Visible || allowedEnvironmentTablePanel == null)
                return;
            BindAllowedEnvironmentMenu();
            UpdateAllowedEnvironmentMetrics();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateAllowedEnvironmentMetrics();
        }

        private void checkAndInitialize()
        {
            // Loads at most once per binding; Initialize clears _initialized so a new provider
            // reloads.
            if (_initialized || _elementToEdit == null)
                return;

            // Materialized before the list is touched, so a read failure leaves the list as it
            // was.
            PredefinedTestEnvironment[] allEnvs = ReadPredefinedEnvironments().ToArray();
            IAllowedEnvironmentsProvider provider = (IAllowedEnvironmentsProvider)_elementToEdit;
            // A set gives fast name lookups, and duplicate names collapse.
            HashSet<string> direct = [.. provider.AllowedEnvironmentNames];
            bool allowAll = provider.AllowAll;

            _loadingEnvironments = true;
            allowedTestEnvironmentsListView.BeginUpdate();
            try
            {
                allowedTestEnvironmentsListView.Items.Clear();

                foreach (PredefinedTestEnvironment env in allEnvs)
                {
                    int index = allowedTestEnvironmentsListView.Items.Add(env);
                    // An empty name list checks every item: names {"A"} with environments A and B
                    // checks only A, while no names checks both.
                    allowedTestEnvironmentsListView.SetItemChecked(index, direct.Count == 0 || direct.Contains(env.Name));
                }

                // These raise CheckedChanged, but _loadingEnvironments keeps that from counting as
                // an edit.
                radioButtonAllowAll.Checked = allowAll;
                radioAllowCertain.Checked = !allowAll;

                // Loading itself is not an edit, so the dirty flags are cleared.
                _everChangedEnv = _wantRevertToParent = false;
                _initialized = true;
            }
            finally
            {
                _loadingEnvironments = false;
                allowedTestEnvironmentsListView.EndUpdate();
                UpdateUI();
            }
        }

        public override void FillControlsToItem()
        {
            base.FillControlsToItem();

            // && binds tighter than ||, so this returns when not loaded, or when nothing changed
            // and no revert was requested.
            if (!_initialized || !_everChangedEnv && !_wantRevertToParent)
                return;

            StoreEnvironmentOwnerIfEmpty();

            // A pending revert wins over list contents; any edit made after the revert would
            // already have cleared it.
            if (_wantRevertToParent)
            {
                ((IAllowedEnvironmentsProvider)_elementToEdit).RevertAllowedEnvironmentSettingsToParent();
            }
            else
            {
                // The checked names are written even when allow-all is chosen, so the specific
                // selection is kept for later.
                List<PredefinedTestEnvironment> selectedEnvs = [];
                foreach (CheckedListBoxItem item in allowedTestEnvironmentsListView.CheckedItems)
                {
                    selectedEnvs.Add((PredefinedTestEnvironment)item.Value);
                }

                ((IAllowedEnvironmentsProvider)_elementToEdit).AllowAll = radioButtonAllowAll.Checked;
                ((IAllowedEnvironmentsProvider)_elementToEdit).AllowedEnvironmentNames = [.. selectedEnvs.Select(item => item.Name)];
            }

            // Cleared so a second call without new edits writes nothing.
            _everChangedEnv = _wantRevertToParent = false;
        }

        private void buttonResetChildren_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Ignores re-entry while a reset runs and any element that is not a TestContainer.
            if (!_initialized || _resettingChildren || _elementToEdit is not TestContainer container)
                return;

            // The flag is set and the UI refreshed before the work starts, so the controls are
            // disabled during it.
            _resettingChildren = true;
            UpdateUI();
            try
            {
                using WaitCursor waitCursor = new(this, WaitCursorOption.ShortSleep);
                BackgroundWorkerLongProgressGuiParameters parameters = new();
                parameters.OwnerForm = FindForm();
                // The root is passed with self=false, so the edited container keeps its own
                // settings and only its descendants revert.
                parameters.Worker = (worker, _) => coreDoProcess(container, (BackgroundWorker)worker, false);
                parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                parameters.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
                using BackgroundWorkerLongProgressGui progressGui = new(parameters);
            }
            finally
            {
                // Runs after the progress object has been disposed at the end of the try block.
                _resettingChildren = false;
                UpdateUI();
            }
        }

        /// <summary>
        /// Walks depth first, reverting a container only when self is true, then recursing into
        /// child containers before reverting direct child plans. For root R with container C
        /// holding plan P, and plan Q under R: C, P, then Q revert and R is left unchanged.
        /// </summary>
        private void coreDoProcess(TestContainer tc, BackgroundWorker bw, bool self)
        {
            // The cancellation check runs once for each container visited.
            CancelHelper.CheckThrowCancel(bw);

            if (self)
            {
                ((IAllowedEnvironmentsProvider)tc).RevertAllowedEnvironmentSettingsToParent();
            }

            foreach (TestContainer childTc in ReadChildEnvironmentContainers(tc))
            {
                coreDoProcess(childTc, bw, true);
            }

            foreach (TestPlan childTp in ReadChildEnvironmentPlans(tc))
            {
                ((IAllowedEnvironmentsProvider)childTp).RevertAllowedEnvironmentSettingsToParent();
            }
        }

        /// <summary>
        /// Bulk changes run with _loadingEnvironments set, so per-item ItemCheck events are ignored
        /// and the whole change counts as one edit.
        /// </summary>
        private void ChangeAllowedEnvironmentSelection(Action change)
        {
            if (!_initialized)
                return;
            _loadingEnvironments = true;
            allowedTestEnvironmentsListView.BeginUpdate();
            try
            {
                // If change throws, the dirty flags are not set, but the finally block still
                // restores the loading state.
                change();
                _everChangedEnv = true;
                _wantRevertToParent = false;
            }
            finally
            {
                _loadingEnvironments = false;
                allowedTestEnvironmentsListView.EndUpdate();
                UpdateUI();
            }
        }

        private void buttonAllEnvironments_Click(object sender, EventArgs e)
        {
            ChangeAllowedEnvironmentSelection(() => allowedTestEnvironmentsListView.CheckAll());
        }

        private void buttonNoEnvironments_Click(object sender, EventArgs e)
        {
            ChangeAllowedEnvironmentSelection(() => allowedTestEnvironmentsListView.UnCheckAll());
        }

        private void buttonInvertAllowedEnvironments_Click(object sender, EventArgs e)
        {
            ChangeAllowedEnvironmentSelection(() =>
            {
                // Any state other than Checked, including Indeterminate, becomes Checked.
                foreach (CheckedListBoxItem item in allowedTestEnvironmentsListView.Items)
                {
                    item.CheckState = item.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
                }
            });
        }

        /// <summary>
        /// Refreshes which selection buttons are enabled.
        /// </summary>
        private void allowedTestEnvironmentsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Switching modes fires CheckedChanged on both radios; the handler is harmless to run
        /// twice.
        /// </summary>
        private void radioButtonAllowAll_CheckedChanged(object sender, EventArgs e)
        {
            AllowedEnvironmentEdited();
        }

        private void radioAllowCertain_CheckedChanged(object sender, EventArgs e)
        {
            AllowedEnvironmentEdited();
        }

        /// <summary>
        /// Fires for user clicks only once loading is over; bulk changes are filtered by the
        /// loading flag.
        /// </summary>
        private void allowedTestEnvironmentsListView_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            AllowedEnvironmentEdited();
        }

        private void AllowedEnvironmentEdited()
        {
            // Programmatic changes and changes before loading are not user edits.
            if (_loadingEnvironments || !_initialized)
                return;
            _everChangedEnv = true;
            _wantRevertToParent = false;
            UpdateUI();
        }

        /// <summary>
        /// Only records the request; the list keeps its old checks and nothing changes until
        /// FillControlsToItem runs.
        /// </summary>
        private void buttonRevertToParent_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!_initialized)
                return;
            _wantRevertToParent = true;
        }

        /// <summary>
        /// These virtual readers and writers let a subclass replace data access without touching
        /// the editing logic.
        /// </summary>
        protected virtual IEnumerable<PredefinedTestEnvironment> ReadPredefinedEnvironments()
        {
            return _elementToEdit.Project.TestEnvironmentManager.GetAllPredefinedEnvironments();
        }

        protected virtual void StoreEnvironmentOwnerIfEmpty()
        {
            _elementToEdit.StoreIfEmpty(null);
        }

        protected virtual IEnumerable<TestContainer> ReadChildEnvironmentContainers(TestContainer parent)
        {
            return parent.ChildTestContainers;
        }

        protected virtual IEnumerable<TestPlan> ReadChildEnvironmentPlans(TestContainer parent)
        {
            return parent.ChildTestPlans;
        }

        private IContainer components;
        private TablePanel allowedEnvironmentTablePanel;
        private BarManager barManager;
        private BarDockControl barDockControl5;
        private BarDockControl barDockControl6;
        private BarDockControl barDockControl7;
        private BarDockControl barDockControl8;
        private MyDropDownButton buttonOptions;
        private PopupMenu selectPopupMenu;
        private BarButtonItem buttonRevertToParent;
        private BarButtonItem detailedErrorsButton;
        private BarButtonItem buttonResetChildren;
        private MyCheckEdit radioButtonAllowAll;
        private MyCheckEdit radioAllowCertain;
        private MyCheckedListBoxControl allowedTestEnvironmentsListView;
        private MySimpleButton buttonAllEnvironments;
        private MySimpleButton buttonInvertAllowedEnvironments;
        private MySimpleButton buttonNoEnvironments;
        private FlowLayoutPanel allowedEnvironmentActions;
        /// <summary>
        /// Set while a deferred layout pass is pending, so QueueAllowedEnvironmentLayout never
        /// stacks more than one.
        /// </summary>
        private bool _environmentLayoutQueued;
    }
}
