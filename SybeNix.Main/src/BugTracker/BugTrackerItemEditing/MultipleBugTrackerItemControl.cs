/*
 * Shows the bug tracker items linked to one bug-tracker-aware object in a read-only grid, with
 * buttons to create, link, update, refresh, open and remove them. Initialize, or the control first
 * becoming visible, goes through checkAndInitialize into NotifyLoaded, which reloads Items,
 * reports the item count and refreshes the button states. Creating and updating show an optional
 * entry form on the UI thread, then hand the tracker call to a progress worker. The protected
 * virtual methods at the end wrap every call to MainHost.Current and the link and status dialogs,
 * so a subclass can replace them. _bugTrackerAware is the shared context, set by Initialize and
 * the Notify methods, and it must be set before any button handler runs, because most of those
 * wrappers dereference it with the null-forgiving operator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems;
using SybeNix.Main.BugTracker.Settings;
using SybeNix.Main.BugTracker.StatusSyncingFromBugTracker;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.BugTracker.BugTrackerItemEditing
{
    public class MultipleBugTrackerItemControl : ExtendedUserControlBase, IMultipleBugTrackerItemControl
    {
        #region Fields
        /// <summary>
        /// Set by NotifyTestResultChanged and read by NotifyStored, which decides from it whether
        /// to create an item on its own.
        /// </summary>
        private bool _wantAutomaticallyAddToBugTracker;
        private DBObjectBase? _elementToEdit;
        private IBugTrackerAware? _bugTrackerAware;
        /// <summary>
        /// Guards the one-time load in checkAndInitialize. Initialize resets it so that a new
        /// context is loaded again.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Backing value for AllowEdit. Every button stays disabled while it is false.
        /// </summary>
        private bool blp;
        /// <summary>
        /// Disposed in Dispose when not null.
        /// </summary>
        private IContainer? components;
        /// <summary>
        /// Built in InitializeMultipleBugLayout rather than in InitializeComponent, so it is null
        /// until the constructor has run that method.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel multipleBugTablePanel = default!;

        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl bugsGridControl = default!;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView bugsGridView = default!;
        private DevExpress.XtraGrid.Columns.GridColumn bugNumberGridColumn = default!;
        private DevExpress.XtraGrid.Columns.GridColumn bugDateGridColumn = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonUpdateBug = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNewBug = default!;
        private DevExpress.XtraGrid.Columns.GridColumn bugUserGridColumn = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOpenBug = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonLinkToExistingBug = default!;
        private DevExpress.XtraGrid.Columns.GridColumn stateGridColumn = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonUpdateStatus = default!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemove = default!;
        #endregion
        /// <summary>
        /// Shared by the Open button and a grid double-click. UpdateUI runs first so that the
        /// Enabled check reflects the current selection and URL. A double-click reaches this method
        /// even when the button is disabled, and this check stops it.
        /// </summary>
        private void doHandleButtonOpenBugClick()
        {
            UpdateUI();
            if (!buttonOpenBug.Enabled) return;
            var selitem = getSelectedItem();
            if (selitem == null) return;
            var url = GetTrackerItemUrl(selitem);
            if (!string.IsNullOrEmpty(url))
            {
                OpenTrackerUrl(url);
            }
        }

        /// <summary>
        /// Uses only the first selected row. The view row handle is mapped to a data source index,
        /// because sorting can make the displayed order differ from the order in Items.
        /// Out-of-range indexes give null.
        /// </summary>
        private BugTrackerItem? getSelectedItem()
        {
            if (bugsGridView.RowCount <= 0) return null;
            int[] selrows = bugsGridView.GetSelectedRows();
            if (selrows == null || selrows.Length <= 0) return null;
            var displres = bugsGridView.ViewRowHandleToDataSourceIndex(selrows[0]);
            if (Items != null && displres >= 0 && displres < Items.Count)
            {
                return Items[displres];
            }
            return null;
        }

        private void bugsGridView_DoubleClick(object sender, EventArgs e)
        {
            doHandleButtonOpenBugClick();
        }

        private void buttonLinkToExistingBug_Click(System.Object sender, System.EventArgs e)
        {
            // A confirmed link reloads the list through NotifyLoaded. A cancelled dialog changes
            // nothing.
            var changed = LinkExistingTrackerItem();
            if (changed)
            {
                NotifyLoaded(_bugTrackerAware);
                UpdateUI();
            }
        }

        private void buttonUpdateStatus_Click(System.Object sender, System.EventArgs e)
        {
            // The list is reloaded only when the status refresh reports a change. The buttons are
            // refreshed either way.
            var changed = RefreshTrackerStatus();
            if (changed)
            {
                fillItemToControls();
            }

            UpdateUI();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            var item = getSelectedItem();
            if (item != null)
            {
                // The dialog defaults to Button2, the No/Cancel choice, so pressing Enter does not
                // delete the item.
                var dlgres = MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.ConfirmDeleteBugTrackerItem,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }.SetButtonText(DialogResult.Yes, Resources.SR_Remove).SetButtonText(DialogResult.No, Resources.SR_Cancel));
                if (dlgres == DialogResult.Yes)
                {
                    item.Delete();
                    // Reloads the grid and the item count after the deletion.
                    NotifyLoaded(_bugTrackerAware);
                }
            }
        }

        /// <summary>
        /// Creates a new tracker item. NeedUpdateItem is raised before the editing data is read.
        /// ReadEditingFields also replaces placeholders in advancedSettings in place, so the form
        /// receives the substituted values.
        /// </summary>
        private void doHandleButtonNewBugClick()
        {
            invokeNeedUpdateItem();
            using (EditBugTrackerItemForm frm = new EditBugTrackerItemForm())
            {
                BugTrackerEditingData editingData = ReadEditingData();
                var summary = editingData.Summary;
                var description = editingData.Description;
                var attachments = editingData.Attachments;
                var advancedSettings = editingData.AdvancedSettings;
                ConfigureBugEnteringFieldInfoCollection fields = ReadEditingFields(advancedSettings);

                // The leading true sets the form up for a new item. The update path passes false.
                frm.SetAdvancedSettings(true, advancedSettings, fields, summary, description, attachments, _bugTrackerAware);

                bool canceled = false;
                // Without the entry form, the values extracted from the context are used as they
                // are, and nothing can cancel.
                if (editingData.UseEntryForm)
                {
                    if (ShowTrackerEditor(frm) == DialogResult.OK)
                    {
                        advancedSettings = frm.GetAdvancedSettings();
                        summary = frm.GetSummary();
                        description = frm.GetDescription();
                        attachments = frm.GetAttachments();
                    }
                    else
                    {
                        canceled = true;
                    }
                }

                if (!canceled)
                {
                    var autoUploadAttachments = new AttachmentCollection();
                    // Attachments are sent only when the project allows uploads without the form
                    // or the form was used. Otherwise an empty collection is passed.
                    if (editingData.UploadAttachmentsWithoutForm || editingData.UseEntryForm)
                    {
                        autoUploadAttachments = attachments;
                    }

                    BackgroundWorkerLongProgressGuiParameters param = new BackgroundWorkerLongProgressGuiParameters();
                    param.OwnerForm = this;
                    // The worker both adds the item and reloads the list. The reload assigns
                    // Items, whose setter hands the grid update to the UI thread through
                    // FormHelper.
                    param.Worker = new DoWorkEventHandler((a, args) =>
                    {
                        AddTrackerItem(summary, description, autoUploadAttachments, advancedSettings);
                        fillItemToControls();
                    });
                    param.CancellationMode = ProgressCancellationMode.NotCancelable;
                    param.Text = Resources.AddingIssue;
                    // The progress object receives the worker through its parameters when it is
                    // constructed. The empty using block only ensures that it is disposed.
                    using (new BackgroundWorkerLongProgressGui(param))
                    {
                    }

                    // Runs after the progress object is gone, so the tab caption or the
                    // subscribers see the count after the add.
                    invokeNeedUpdateItemCount();
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the layout step moves the controls it
        /// creates into the table panel.
        /// </summary>
        public MultipleBugTrackerItemControl()
        {
            InitializeComponent();
            InitializeMultipleBugLayout();
        }

        #region general

        /// <summary>
        /// Setting this refreshes the button states at once.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowEdit
        {
            get
            {
                return blp;
            }

            set
            {
                blp = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Declared here, but the shown code never raises it, because OnBeforeNew has no caller.
        /// </summary>
        public event EventHandler? BeforeNew;

        private void OnBeforeNew(EventArgs args)
        {
            BeforeNew?.Invoke(this, args);
        }

        #endregion
        #region interface IBugItec

        /// <summary>
        /// Counts the grid view's rows, not Items.Count. This is the number written into the tab
        /// caption.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BugTrackerItemCount
        {
            get
            {
                return bugsGridView.RowCount;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BugTrackerItemCollection Items
        {
            get
            {
                return (BugTrackerItemCollection)bugsGridControl.DataSource;
            }

            set
            {
                FormHelper.InvokeNonBlockingOnUiThread(this, () =>
                {
                    bugsGridControl.DataSource = value;
                });
            }
        }

        /// <summary>
        /// Forces a fresh load for the new context even if an earlier one was already loaded. The
        /// cast to DBObjectBase will throw if the object is not one.
        /// </summary>
        public void Initialize(IBugTrackerAware bugTrackerAware)
        {
            _elementToEdit = (DBObjectBase?)bugTrackerAware;
            _bugTrackerAware = bugTrackerAware;
            _initialized = false;
            checkAndInitialize();
            this.UpdateUI(); // in case AllowEdit is already set or visibility is controlled upstream
        }

        public event EventHandler? NeedUpdateItem;
        public event EventHandler? NeedUpdateItemCount;

        #endregion

        #region interface IPlannedTestCaseBugTrackerItemsControl

        /// <summary>
        /// Editing needs both a writable context and AllowEdit. Open and Update also need exactly
        /// one selected data row. Status and Remove need at least one row. Open is disabled further
        /// when the tracker returns no URL for the selected item.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            bool enabled = true;
            if (_bugTrackerAware != null)
            {
                // With no context yet, writability is assumed, and AllowEdit alone decides.
                enabled = ControlsAreWritable(_bugTrackerAware as DBObjectBase);
            }
            buttonLinkToExistingBug.Enabled = buttonNewBug.Enabled = enabled && AllowEdit;
            buttonOpenBug.Enabled = buttonUpdateBug.Enabled = enabled && AllowEdit && bugsGridView.GetSelectedDataRowCount() == 1;
            buttonUpdateStatus.Enabled = enabled && AllowEdit && bugsGridView.DataRowCount > 0;
            buttonRemove.Enabled = enabled && AllowEdit && bugsGridView.DataRowCount > 0;
            if (buttonOpenBug.Enabled)
            {
                var item = getSelectedItem();
                string url = GetTrackerItemUrl(item);
                buttonOpenBug.Enabled = !string.IsNullOrEmpty(url);
            }
        }

        #endregion

        /// <summary>
        /// Focus and selection changes both refresh the buttons, because the Open and Update states
        /// depend on the selection count.
        /// </summary>
        private void bugsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void bugsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void PlannedTestCaseBugTrackerItemsControl_Load(object sender, EventArgs e)
        {
            // Skipped in the designer, where no bug tracker module exists to answer URL lookups.
            if (!DesignModeHelper.IsDesignMode)
                UpdateUI();
        }

        private void buttonNewBug_Click(object sender, EventArgs e)
        {
            doHandleButtonNewBugClick();
        }

        private void buttonUpdateBug_Click(object sender, EventArgs e)
        {
            doHandleButtonUpdateBugClick();
        }

        private void buttonOpenBug_Click(object sender, EventArgs e)
        {
            doHandleButtonOpenBugClick();
        }

        #region Component Designer generated code

        /// <summary>
        /// Standard designer disposal. The components container is released only on explicit
        /// disposal, before the base class cleanup.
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
        /// The attribute tells nullable analysis that these fields are assigned here. The column
        /// FieldName strings must match property names on the bound items, or the cells stay empty.
        /// </summary>
        [MemberNotNull(nameof(bugsGridControl), nameof(bugsGridView), nameof(bugNumberGridColumn), nameof(bugDateGridColumn), nameof(bugUserGridColumn), nameof(buttonUpdateBug), nameof(buttonNewBug), nameof(buttonOpenBug), nameof(buttonLinkToExistingBug), nameof(stateGridColumn), nameof(buttonUpdateStatus), nameof(buttonRemove))]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MultipleBugTrackerItemControl));
            this.bugsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.bugsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.bugNumberGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.bugDateGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.stateGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.bugUserGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonUpdateBug = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonNewBug = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOpenBug = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonLinkToExistingBug = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonUpdateStatus = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            ((ISupportInitialize)(this.bugsGridControl)).BeginInit();
            ((ISupportInitialize)(this.bugsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // bugsGridControl
            // 
            resources.ApplyResources(this.bugsGridControl, "bugsGridControl");
            this.bugsGridControl.Cursor = Cursors.Default;
            // 
            // 
            // 
            resources.ApplyResources(this.bugsGridControl.EmbeddedNavigator, "bugsGridControl.EmbeddedNavigator");
            this.bugsGridControl.MainView = this.bugsGridView;
            this.bugsGridControl.Name = "bugsGridControl";
            this.bugsGridControl.ViewCollection.AddRange(new BaseView[] {
									this.bugsGridView});
            // 
            // bugsGridView
            // 
            this.bugsGridView.Columns.AddRange(new GridColumn[] {
									this.bugNumberGridColumn,
									this.bugDateGridColumn,
									this.stateGridColumn,
									this.bugUserGridColumn});
            resources.ApplyResources(this.bugsGridView, "bugsGridView");
            this.bugsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.bugsGridView.GridControl = this.bugsGridControl;
            this.bugsGridView.Name = "bugsGridView";
            this.bugsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.bugsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.bugsGridView.OptionsBehavior.Editable = false;
            this.bugsGridView.OptionsCustomization.AllowFilter = false;
            this.bugsGridView.OptionsCustomization.AllowGroup = false;
            this.bugsGridView.OptionsDetail.EnableMasterViewMode = false;
            this.bugsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.bugsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.bugsGridView.OptionsView.ShowGroupPanel = false;
            this.bugsGridView.OptionsView.ShowIndicator = false;
            this.bugsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.bugsGridView_SelectionChanged);
            this.bugsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.bugsGridView_FocusedRowChanged);
            this.bugsGridView.DoubleClick += new System.EventHandler(this.bugsGridView_DoubleClick);
            // 
            // bugNumberGridColumn
            // 
            resources.ApplyResources(this.bugNumberGridColumn, "bugNumberGridColumn");
            this.bugNumberGridColumn.FieldName = "AlternativeIssueIDIntelligent";
            this.bugNumberGridColumn.Name = "bugNumberGridColumn";
            this.bugNumberGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // bugDateGridColumn
            // 
            resources.ApplyResources(this.bugDateGridColumn, "bugDateGridColumn");
            this.bugDateGridColumn.FieldName = "DateCreated";
            this.bugDateGridColumn.Name = "bugDateGridColumn";
            this.bugDateGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // stateGridColumn
            // 
            resources.ApplyResources(this.stateGridColumn, "stateGridColumn");
            this.stateGridColumn.FieldName = "State";
            this.stateGridColumn.Name = "stateGridColumn";
            // 
            // bugUserGridColumn
            // 
            resources.ApplyResources(this.bugUserGridColumn, "bugUserGridColumn");
            this.bugUserGridColumn.FieldName = "UserSamNameCreatedIntelligent";
            this.bugUserGridColumn.Name = "bugUserGridColumn";
            // 
            // buttonUpdateBug
            // 
            resources.ApplyResources(this.buttonUpdateBug, "buttonUpdateBug");
            this.buttonUpdateBug.Appearance.Font = ((Font)(resources.GetObject("buttonUpdateBug.Appearance.Font")));
            this.buttonUpdateBug.Appearance.Options.UseFont = true;
            this.buttonUpdateBug.Name = "buttonUpdateBug";
            this.buttonUpdateBug.WantDrawFocusRectangle = true;
            this.buttonUpdateBug.Click += new System.EventHandler(this.buttonUpdateBug_Click);
            // 
            // buttonNewBug
            // 
            resources.ApplyResources(this.buttonNewBug, "buttonNewBug");
            this.buttonNewBug.Appearance.Font = ((Font)(resources.GetObject("buttonNewBug.Appearance.Font")));
            this.buttonNewBug.Appearance.Options.UseFont = true;
            this.buttonNewBug.Name = "buttonNewBug";
            this.buttonNewBug.WantDrawFocusRectangle = true;
            this.buttonNewBug.Click += new System.EventHandler(this.buttonNewBug_Click);
            // 
            // buttonOpenBug
            // 
            resources.ApplyResources(this.buttonOpenBug, "buttonOpenBug");
            this.buttonOpenBug.Appearance.Font = ((Font)(resources.GetObject("buttonOpenBug.Appearance.Font")));
            this.buttonOpenBug.Appearance.Options.UseFont = true;
            this.buttonOpenBug.Name = "buttonOpenBug";
            this.buttonOpenBug.WantDrawFocusRectangle = true;
            this.buttonOpenBug.Click += new System.EventHandler(this.buttonOpenBug_Click);
            // 
            // buttonLinkToExistingBug
            // 
            resources.ApplyResources(this.buttonLinkToExistingBug, "buttonLinkToExistingBug");
            this.buttonLinkToExistingBug.Appearance.Font = ((Font)(resources.GetObject("buttonLinkToExistingBug.Appearance.Font")));
            this.buttonLinkToExistingBug.Appearance.Options.UseFont = true;
            this.buttonLinkToExistingBug.Name = "buttonLinkToExistingBug";
            this.buttonLinkToExistingBug.WantDrawFocusRectangle = true;
            this.buttonLinkToExistingBug.Click += new System.EventHandler(this.buttonLinkToExistingBug_Click);
            // 
            // buttonUpdateStatus
            // 
            resources.ApplyResources(this.buttonUpdateStatus, "buttonUpdateStatus");
            this.buttonUpdateStatus.Appearance.Font = ((Font)(resources.GetObject("buttonUpdateStatus.Appearance.Font")));
            this.buttonUpdateStatus.Appearance.Options.UseFont = true;
            this.buttonUpdateStatus.Name = "buttonUpdateStatus";
            this.buttonUpdateStatus.WantDrawFocusRectangle = true;
            this.buttonUpdateStatus.Click += new System.EventHandler(this.buttonUpdateStatus_Click);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Appearance.Font = ((Font)(resources.GetObject("buttonRemove.Appearance.Font")));
            this.buttonRemove.Appearance.Options.UseFont = true;
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.WantDrawFocusRectangle = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // MultipleBugTrackerItemControl
            // 
            this.Appearance.Font = ((Font)(resources.GetObject("MultipleBugTrackerItemControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonOpenBug);
            this.Controls.Add(this.bugsGridControl);
            this.Controls.Add(this.buttonUpdateStatus);
            this.Controls.Add(this.buttonUpdateBug);
            this.Controls.Add(this.buttonLinkToExistingBug);
            this.Controls.Add(this.buttonNewBug);
            this.Name = "MultipleBugTrackerItemControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PlannedTestCaseBugTrackerItemsControl_Load);
            this.VisibleChanged += new EventHandler(this.MultipleBugTrackerItemControl_VisibleChanged);
            ((ISupportInitialize)(this.bugsGridControl)).EndInit();
            ((ISupportInitialize)(this.bugsGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Moves the grid and buttons into a one-column table. Row 0 stretches for the grid, and
        /// row 1 sizes itself to the action strip. ColumnAutoWidth is turned off so that the fixed
        /// widths set in UpdateMultipleBugMetrics take effect instead of columns being squeezed to
        /// fit.
        /// </summary>
        private void InitializeMultipleBugLayout()
        {
            multipleBugTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "multipleBugTablePanel",
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Margin = Padding.Empty
            };
            multipleBugTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            multipleBugTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            multipleBugTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            Controls.Add(multipleBugTablePanel);
            new HostedContentPadding(this, multipleBugTablePanel, 12);

            DialogTableLayout.AddCell(multipleBugTablePanel, bugsGridControl, 0, 0, new Padding(0, 0, 0, 10));
            var actions = BugTrackerSettingsLayout.Actions("multipleBugActions",
                buttonNewBug, buttonLinkToExistingBug, buttonUpdateBug, buttonUpdateStatus, buttonOpenBug, buttonRemove);
            DialogTableLayout.AddCell(multipleBugTablePanel, actions, 1, 0, Padding.Empty);

            bugsGridView.OptionsView.ColumnAutoWidth = false;
            bugsGridView.OptionsView.RowAutoHeight = true;
            UpdateMultipleBugMetrics();
        }

        /// <summary>
        /// Widths are given in logical pixels and scaled to the current DPI. For example, at 150%
        /// scaling the number column becomes 160 × 1.5 = 240 device pixels. The method returns
        /// early until the table panel exists.
        /// </summary>
        private void UpdateMultipleBugMetrics()
        {
            if (multipleBugTablePanel == null) return;
            bugNumberGridColumn.Width = LogicalToDeviceUnits(160);
            bugDateGridColumn.Width = LogicalToDeviceUnits(130);
            stateGridColumn.Width = LogicalToDeviceUnits(190);
            bugUserGridColumn.Width = LogicalToDeviceUnits(150);
        }

        /// <summary>
        /// Re-applies the column widths when the DPI changes, because fixed widths do not rescale
        /// on their own.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            UpdateMultipleBugMetrics();
        }

        #endregion



        #region interface IPlannedTestCaseBugTrackerItemsControl

        /// <summary>
        /// A null result turns automatic creation off. Otherwise the result's property grid default
        /// decides.
        /// </summary>
        public void NotifyTestResultChanged(TestResult? result)
        {
            if (result == null)
            {
                _wantAutomaticallyAddToBugTracker = false;
            }
            else
            {
                bool wantAlways = ReadAutomaticBugSetting(result);
                _wantAutomaticallyAddToBugTracker = wantAlways;
            }
        }

        /// <summary>
        /// Creates an item automatically only when that is wanted and the list is still empty.
        /// Storing the same object again does not add a second item.
        /// </summary>
        public void NotifyStored(IBugTrackerAware bugTrackerAware)
        {
            _bugTrackerAware = bugTrackerAware;
            if (_wantAutomaticallyAddToBugTracker)
            {
                if (Items.Count <= 0)
                {
                    doHandleButtonNewBugClick();
                }
            }
        }

        /// <summary>
        /// The common reload path: it refreshes the list, reports the count, and then updates the
        /// buttons for the new rows.
        /// </summary>
        public void NotifyLoaded(IBugTrackerAware bugTrackerAware)
        {
            _bugTrackerAware = bugTrackerAware;
            fillItemToControls();
            invokeNeedUpdateItemCount();
            UpdateUI();
        }

        #endregion

        private void fillItemToControls()
        {
            // The context must already be set. The null-forgiving operator hides a null, which
            // then reaches the tracker module.
            Items = ReadTrackerItems(_bugTrackerAware!);
        }

        /// <summary>
        /// Subscribers take over the count update if there are any. Otherwise the count goes into
        /// the caption of the enclosing tab page, if one exists. checkAndInitialize makes sure the
        /// list is loaded before it is counted.
        /// </summary>
        private void invokeNeedUpdateItemCount()
        {
            var eh = NeedUpdateItemCount;
            if (eh != null)
            {
                eh(this, new EventArgs());
            }
            else
            {
                var parent = findParentTab();
                if (parent != null)
                {
                    checkAndInitialize();
                    parent.Text = string.Format(Resources.BugTrackerCount, BugTrackerItemCount);
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns the nearest XtraTabPage, or null if none encloses
        /// the control.
        /// </summary>
        private Control? findParentTab()
        {
            Control? parent = Parent;
            while (parent != null)
            {
                if (parent is DevExpress.XtraTab.XtraTabPage)
                {
                    return parent;
                }
                parent = parent.Parent;
            }
            return null;
        }

        public void invokeNeedUpdateItem()
        {
            NeedUpdateItem?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Loads lazily the first time the control is shown, so hidden tabs do not query the
        /// tracker.
        /// </summary>
        private void MultipleBugTrackerItemControl_VisibleChanged(object? sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                if (Visible)
                {
                    checkAndInitialize();
                    this.UpdateUI(); // in case AllowEdit is set or visibility is controlled upstream outside this class
                }
            }
        }

        /// <summary>
        /// The flag is set before loading, so a nested call from invokeNeedUpdateItemCount during
        /// the load does not start a second load. If the load throws, the flag is cleared so that
        /// the next call tries again, and the exception is passed on.
        /// </summary>
        private void checkAndInitialize()
        {
            if (!_initialized)
            {
                _initialized = true;

                try
                {
                    NotifyLoaded(_bugTrackerAware);
                }
                catch (Exception)
                {
                    _initialized = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// The protected virtual methods from here on are the seams to the host and the tracker.
        /// Overrides can supply other data without touching the handlers.
        /// </summary>
        protected virtual BugTrackerItemCollection ReadTrackerItems(IBugTrackerAware context)
        {
            return (BugTrackerItemCollection)MainHost.Current.BugTrackerModule
                .GetDiscreteValue(DiscreteBugTrackerItem.ListOfBugTrackerIssues, context);
        }

        protected virtual string GetTrackerStartUrl()
        {
            return MainHost.Current.BugTrackerModule
                .GetBugTrackerStartPageUrl();
        }

        protected virtual string GetTrackerProjectUrl()
        {
            return MainHost.Current.BugTrackerModule
                .GetProjectStartPageUrl(_bugTrackerAware!);
        }

        /// <summary>
        /// A null item is sent as issue ID 0 with no alternative ID. The tracker module decides the
        /// URL for that case.
        /// </summary>
        protected virtual string GetTrackerItemUrl(BugTrackerItem? item)
        {
            return MainHost.Current.BugTrackerModule
                .GetBugTicketUrl(item?.IssueID ?? 0, item?.AlternativeIssueID, _bugTrackerAware!);
        }

        protected virtual void OpenTrackerUrl(string url)
        {
            MainHost.Current.ShellExecute(url);
        }

        /// <summary>
        /// Two providers are used: the context's provider supplies the advanced settings, and the
        /// project's provider supplies the form and upload flags. Summary, description and
        /// attachments are extracted from the context itself.
        /// </summary>
        protected virtual BugTrackerEditingData ReadEditingData()
        {
            var lpbtitem = MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware!);
            var bugTrackerPropertyGridProvider2 = (ProjectPropertyGridProvider)MainHost.Current.BugTrackerModule
                .GetPropertyGridProvider(_bugTrackerAware!.Project!);

            MainHost.Current.BugTrackerModule.ExtractInformation(_bugTrackerAware, out string summary, out string description, out AttachmentCollection attachments);

            return new BugTrackerEditingData(
                bugTrackerPropertyGridProvider2.BugTrackerUseFormToEnterBug,
                bugTrackerPropertyGridProvider2.BugTrackerUploadAttachmentsWithoutBugEnterForm,
                lpbtitem.LookupBugTrackerAdvancedSettings(),
                summary, description, attachments
            );
        }

        /// <summary>
        /// Side effect: the placeholders in the passed dictionary are replaced in place, so callers
        /// see the substituted values afterwards.
        /// </summary>
        protected virtual ConfigureBugEnteringFieldInfoCollection ReadEditingFields(Dictionary<string, string> advancedSettings)
        {
            var lpbtitem = MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware!);
            var fields = lpbtitem.LookupBugEnteringFieldInfos();

            AdvancedSettingsHelper.ReplaceAttributePlaceholders(advancedSettings, _bugTrackerAware!);

            return fields;
        }

        protected virtual bool ReadAutomaticBugSetting(TestResult result)
        {
            var trpgp = (TestResultPropertyGridProvider)MainHost.Current.BugTrackerModule
                .GetPropertyGridProvider(result);
            return trpgp.IsAddToBugTrackingCheckBoxCheckedByDefault;
        }

        protected virtual DialogResult ShowTrackerEditor(EditBugTrackerItemForm form)
        {
            return form.ShowDialog(this);
        }

        /// <summary>
        /// The LinkingController.GenerateLink delegate is handed to the module together with the
        /// item data.
        /// </summary>
        protected virtual void AddTrackerItem(string? summary, string description, AttachmentCollection attachments, Dictionary<string, string>? settings)
        {
            MainHost.Current.BugTrackerModule.DoAddBugTrackerItem(_bugTrackerAware!, summary, description, attachments, settings,
                SybeNix.Main.Linking.LinkingController.GenerateLink);
        }

        protected virtual void UpdateTrackerItem(BugTrackerItem item, string description, AttachmentCollection attachments, Dictionary<string, string>? settings)
        {
            MainHost.Current.BugTrackerModule.DoUpdateBugTrackerItem(item, description, attachments, settings);
        }

        /// <summary>
        /// Returns true only when the import dialog closes with OK.
        /// </summary>
        protected virtual bool LinkExistingTrackerItem()
        {
            using var form = new BugTrackerImportLinkForm();
            form.Initialize(_bugTrackerAware!);
            return form.ShowDialog(this) == DialogResult.OK;
        }

        protected virtual bool RefreshTrackerStatus()
        {
            return BugTrackerUIStatusController.RefreshStatusFromBugTracker(this, _bugTrackerAware!);
        }

        /// <summary>
        /// Updates the selected item and never changes its summary. Unlike the create path,
        /// ReadEditingFields, and with it the placeholder replacement, runs only when the entry
        /// form is used. The work is not followed by a reload or a count update.
        /// </summary>
        private void doHandleButtonUpdateBugClick()
        {
            var selitem = getSelectedItem();
            if (selitem == null) return;
            invokeNeedUpdateItem();
            BugTrackerEditingData editingData = ReadEditingData();
            var summary = editingData.Summary;
            var description = editingData.Description;
            var attachments = editingData.Attachments;
            var advancedSettings = editingData.AdvancedSettings;

            bool canceled = false;
            if (editingData.UseEntryForm)
            {
                using EditBugTrackerItemForm frm = new EditBugTrackerItemForm();
                ConfigureBugEnteringFieldInfoCollection fields = ReadEditingFields(advancedSettings);

                frm.SetAdvancedSettings(false, advancedSettings, fields, summary, description, attachments, _bugTrackerAware);
                if (ShowTrackerEditor(frm) == DialogResult.OK)
                {
                    advancedSettings = frm.GetAdvancedSettings();
                    description = frm.GetDescription();
                    attachments = frm.GetAttachments();
                }
                else
                {
                    canceled = true;
                }
            }

            if (!canceled)
            {
                var autoUploadAttachments = new AttachmentCollection();
                if (editingData.UploadAttachmentsWithoutForm || editingData.UseEntryForm)
                {
                    autoUploadAttachments = attachments;
                }

                BackgroundWorkerLongProgressGuiParameters param = new BackgroundWorkerLongProgressGuiParameters();
                param.OwnerForm = this;
                // The lambda captures selitem and the edited values. They must not change between
                // this point and the worker's run.
                param.Worker = new DoWorkEventHandler((a, args) =>
                {
                    UpdateTrackerItem(selitem, description, autoUploadAttachments, advancedSettings);
                });
                param.CancellationMode = ProgressCancellationMode.NotCancelable;
                param.Text = Resources.UpdatingIssue;
                using (new BackgroundWorkerLongProgressGui(param))
                {
                }
            }
        }
    }
}
