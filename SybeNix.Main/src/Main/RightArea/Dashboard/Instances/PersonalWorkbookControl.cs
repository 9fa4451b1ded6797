/*
 * Shows the review items assigned to the current user in a grid and lets the user edit the
 * selected item or jump to the object it refers to, using buttons, toolbar items, a context menu
 * or a double-click. FillItemToControls and the RefreshReviewDisplay routed command reload the
 * grid from the project's review manager, and ClearFast empties it. UpdateUI enables the edit and
 * go-to actions only when exactly one data row is selected, and the handlers then read the first
 * selected row. After InitializeComponent the layout is rearranged once. Fonts and column widths
 * are then recomputed in a single deferred pass whenever the font, handle, DPI or data source
 * changes.
 */
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.RightArea.Dashboard.Common;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Main.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SybeNix.Main.Main.RightArea.Dashboard.Instances
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Registers with the command routing engine so that it receives RefreshReviewDisplay.
    /// </summary>
    public class PersonalWorkbookControl : MainWindowRightAreaDashboardBase, IUICommandRoutingTarget
    {
        /// <summary>
        /// True while a metrics pass is waiting on the message queue, so that several triggers in a
        /// row cause only one applyWorkbookMetrics call. The queued delegate clears it before doing
        /// its work.
        /// </summary>
        private bool _workbookMetricsQueued;

        /// <summary>
        /// InitializeComponent must run first because initializeWorkbookLayout moves the controls
        /// it creates. Registration with the routing engine is skipped in the designer.
        /// </summary>
        public PersonalWorkbookControl()
        {
            InitializeComponent();
            initializeWorkbookLayout();
            if (!DesignModeHelper.IsDesignMode)
            {
                UICommandRoutingEngine.Current.AddTarget(this);
            }
        }

        /// <summary>
        /// This handler is empty. The metrics pass that runs on Load is attached separately in
        /// initializeWorkbookLayout.
        /// </summary>
        private void PersonalWorkbookControl_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reloads the rows and then recomputes button states, so the enablement matches the new
        /// data.
        /// </summary>
        public override void FillItemToControls()
        {
            base.FillItemToControls();
            fill();
            UpdateUI();
        }

        /// <summary>
        /// Binds the grid to the items awaiting review by the current user. With no user the grid
        /// is cleared, and the project is then not dereferenced at all. Setting DataSource raises
        /// DataSourceChanged, which queues a metrics pass and calls UpdateUI.
        /// </summary>
        private void fill()
        {
            MainHost host = MainHost.Current;
            Project project = host.CurrentProject;
            User user = host.CurrentUser;

            workbookGridControl.DataSource = user == null ? null : project.ReviewManager.GetItemsToReviewForUser(user, null);
        }

        /// <summary>
        /// Empties the grid without querying the review manager.
        /// </summary>
        public override void ClearFast()
        {
            base.ClearFast();
            workbookGridControl.DataSource = null;
            UpdateUI();
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // The chained assignment gives the toolbar item and the button the same state: enabled
            // for exactly one selected data row, and disabled for zero rows or for two or more.
            bool selectionEnabled = this.buttonGoTo.Enabled = buttonGotoItem.Enabled =
                workbookGridView.GetSelectedDataRowCount() == 1;
            // Edit follows the same single-row rule as go-to.
            bool isEditEnabled = this.buttonEditItem.Enabled = buttonEdit.Enabled = selectionEnabled;
        }



        /// <summary>
        /// Toolbar and context-menu items forward to the button handlers, which ignore their sender
        /// and event arguments.
        /// </summary>
        private void buttonEditItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            buttonEdit_Click(null, null);
        }

        private void buttonGoTo_ItemClick(object sender, ItemClickEventArgs e)
        {
            buttonGotoItem_Click(null, null);
        }

        /// <summary>
        /// Acts on the first selected row, so at least one row must be selected; an empty selection
        /// makes the [0] index throw. ReadyForEdit opens the modal review form. Editing hands the
        /// item to ReviewEditHelper. Any other state throws, with the state included in the
        /// message.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            object dr = workbookGridView.GetRow(workbookGridView.GetSelectedRows()[0]);
            if (dr != null)
            {
                // Rows must implement IReviewable, otherwise this cast throws
                // InvalidCastException.
                IReviewable r = (IReviewable)dr;

                if (r.ReviewState == ReviewItemState.ReadyForEdit)
                {
                    using (PerformItemReviewForm f = new PerformItemReviewForm())
                    {
                        f.CoreLoad(r);
                        if (f.ShowDialog(this) == DialogResult.OK)
                        {
                            // Reloads only after OK, so the grid shows the result of the completed
                            // review. Cancel leaves the rows as they were.
                            fill();
                            UpdateUI();
                        }
                    }
                }
                else if (r.ReviewState == ReviewItemState.Editing)
                {
                    ReviewEditHelper.EditReviewable(r);
                }
                else
                {
                    throw new Exception(string.Format(Properties.Resources.UnexpectedReviewState, r.ReviewState));
                }
            }
        }

        /// <summary>
        /// Loads the object this review item refers to, by its ID and table name. If it is found,
        /// it is selected in the main form's tree; if not, nothing happens.
        /// </summary>
        private void buttonGotoItem_Click(object sender, EventArgs e)
        {
            object dr = workbookGridView.GetRow(workbookGridView.GetSelectedRows()[0]);
            if (dr != null)
            {
                IReviewable r = (IReviewable)dr;

                var relatedObject = MainHost.Current.CurrentProject.LoadDynamicDBObject(
                    r.ReviewItemID, r.ReviewItemTableName, false);

                if (relatedObject != null)
                {
                    // Gets the main form back from its stored window handle. The cast assumes that
                    // handle belongs to a MainForm.
                    MainForm mf = (MainForm) Control.FromHandle(MainHost.Current.MainFormHandle);

                    mf.MainTree.TreeView.SelectOneObjectIntelligent(relatedObject, null);
                }
            }
        }

        /// <summary>
        /// Focus changes and selection changes both re-evaluate button enablement.
        /// </summary>
        private void workbookGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void workbookGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Hit-tests the current cursor position converted to grid coordinates. Only clicks on a
        /// data cell count, so headers and empty space are ignored.
        /// </summary>
        private void workbookGridControl_DoubleClick(object sender, EventArgs e)
        {
            MyGridView g = this.workbookGridView;

            var p = workbookGridControl.PointToClient(MousePosition);
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = g.CalcHitInfo(p);

            if (hi.InRow && hi.InRowCell)
            {
                // This normally will select the clicked row because 
                // we are in an operation that is initiated after mouse down!
                g.GridControl.Focus();
                g.GridControl.Select();

                // Recomputes enablement so that the check below sees the selection made by the
                // click, not the earlier one.
                UpdateUI();

                if (buttonEdit.Enabled)
                {
                    buttonEdit.PerformClick();
                }
            }
        }

        #region IUICommandRoutingTarget Members

        Control IUICommandRoutingTarget.ObservableControl
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Never changes isEnabled and always lets routing continue.
        /// </summary>
        UICommandResultInformation IUICommandRoutingTarget.CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            return UICommandResultInformation.ContinueRouting;
        }

        /// <summary>
        /// A hidden control skips the query; FillItemToControls reloads it. Both paths continue
        /// routing, so other targets also receive the command.
        /// </summary>
        UICommandResultInformation IUICommandRoutingTarget.ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.RefreshReviewDisplay)
            {
                if (Visible)
                {
                    fill();
                }
                return UICommandResultInformation.ContinueRouting;
            }

            return UICommandResultInformation.ContinueRouting;
        }

        /// <summary>
        /// The routing engine's UpdateUI hook does nothing here. The control's own public UpdateUI
        /// is a separate method.
        /// </summary>
        void IUICommandRoutingTarget.UpdateUI()
        {
        }

        #endregion

        /// <summary>
        /// The menu appears only over a data cell. The row under the pointer is focused first so
        /// the menu's items relate to it. ShowPopup needs screen coordinates, so the view point is
        /// converted.
        /// </summary>
        private void workbookGridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            MyGridView g = this.workbookGridView;

            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = g.CalcHitInfo(e.Point);

            if (hi.InRow && hi.InRowCell)
            {
                g.GridControl.Focus();
                g.GridControl.Select();
                g.FocusedRowHandle = hi.RowHandle;

                gridPopupMenu.ShowPopup(barManager, g.GridControl.PointToScreen(e.Point));
            }
        }


        /// <summary>
        /// Disposes the designer container, which owns the bar manager and popup menu, before the
        /// base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PersonalWorkbookControl));
            workbookGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            workbookGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            idGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            statusGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            typeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            pathGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonGoTo = new DevExpress.XtraBars.BarButtonItem();
            buttonEditItem = new DevExpress.XtraBars.BarButtonItem();
            gridPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
            titleLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
            buttonGotoItem = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            ((System.ComponentModel.ISupportInitialize)workbookGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)workbookGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridPopupMenu).BeginInit();
            SuspendLayout();
            // 
            // workbookGridControl
            // 
            resources.ApplyResources(workbookGridControl, "workbookGridControl");
            workbookGridControl.MainView = workbookGridView;
            workbookGridControl.Name = "workbookGridControl";
            workbookGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { workbookGridView });
            workbookGridControl.DoubleClick += workbookGridControl_DoubleClick;
            // 
            // workbookGridView
            // 
            resources.ApplyResources(workbookGridView, "workbookGridView");
            workbookGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { idGridColumn, nameGridColumn, statusGridColumn, typeGridColumn, pathGridColumn });
            workbookGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            workbookGridView.GridControl = workbookGridControl;
            workbookGridView.Name = "workbookGridView";
            workbookGridView.OptionsBehavior.AllowIncrementalSearch = true;
            workbookGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.False;
            workbookGridView.OptionsBehavior.AutoExpandAllGroups = true;
            workbookGridView.OptionsBehavior.Editable = false;
            workbookGridView.OptionsCustomization.AllowFilter = false;
            workbookGridView.OptionsCustomization.AllowGroup = false;
            workbookGridView.OptionsDetail.EnableMasterViewMode = false;
            workbookGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            workbookGridView.OptionsSelection.EnableAppearanceHideSelection = false;
            workbookGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            workbookGridView.OptionsView.ShowGroupPanel = false;
            workbookGridView.OptionsView.ShowIndicator = false;
            workbookGridView.PopupMenuShowing += workbookGridView_PopupMenuShowing;
            workbookGridView.SelectionChanged += workbookGridView_SelectionChanged;
            workbookGridView.FocusedRowChanged += workbookGridView_FocusedRowChanged;
            // 
            // idGridColumn
            // 
            resources.ApplyResources(idGridColumn, "idGridColumn");
            idGridColumn.FieldName = "ReviewItemID";
            idGridColumn.MaxWidth = 60;
            idGridColumn.MinWidth = 60;
            idGridColumn.Name = "idGridColumn";
            idGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // nameGridColumn
            // 
            nameGridColumn.AppearanceCell.Options.UseTextOptions = true;
            nameGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(nameGridColumn, "nameGridColumn");
            nameGridColumn.FieldName = "ReviewItemName";
            nameGridColumn.Name = "nameGridColumn";
            nameGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // statusGridColumn
            // 
            statusGridColumn.AppearanceCell.Options.UseTextOptions = true;
            statusGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(statusGridColumn, "statusGridColumn");
            statusGridColumn.FieldName = "UserReadableReviewItemEditState";
            statusGridColumn.MaxWidth = 120;
            statusGridColumn.MinWidth = 120;
            statusGridColumn.Name = "statusGridColumn";
            statusGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // typeGridColumn
            // 
            resources.ApplyResources(typeGridColumn, "typeGridColumn");
            typeGridColumn.FieldName = "ReviewItemUserReadableType";
            typeGridColumn.MaxWidth = 160;
            typeGridColumn.MinWidth = 160;
            typeGridColumn.Name = "typeGridColumn";
            typeGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // pathGridColumn
            // 
            resources.ApplyResources(pathGridColumn, "pathGridColumn");
            pathGridColumn.FieldName = "ReviewItemVisualParentPath";
            pathGridColumn.Name = "pathGridColumn";
            // 
            // barManager
            // 
            barManager.AllowCustomization = false;
            barManager.AllowShowToolbarsPopup = false;
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonGoTo, buttonEditItem });
            barManager.MaxItemId = 8;
            barManager.StatusBar = null;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            // 
            // buttonGoTo
            // 
            resources.ApplyResources(buttonGoTo, "buttonGoTo");
            buttonGoTo.Id = 6;
            buttonGoTo.Name = "buttonGoTo";
            buttonGoTo.ItemClick += buttonGoTo_ItemClick;
            // 
            // buttonEditItem
            // 
            resources.ApplyResources(buttonEditItem, "buttonEditItem");
            buttonEditItem.Id = 7;
            buttonEditItem.Name = "buttonEditItem";
            buttonEditItem.ItemClick += buttonEditItem_ItemClick;
            // 
            // gridPopupMenu
            // 
            gridPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(buttonEditItem), new DevExpress.XtraBars.LinkPersistInfo(buttonGoTo) });
            gridPopupMenu.Manager = barManager;
            gridPopupMenu.Name = "gridPopupMenu";
            // 
            // titleLabel
            // 
            titleLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("titleLabel.Appearance.Font");
            resources.ApplyResources(titleLabel, "titleLabel");
            titleLabel.Name = "titleLabel";
            // 
            // buttonGotoItem
            // 
            resources.ApplyResources(buttonGotoItem, "buttonGotoItem");
            buttonGotoItem.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonGotoItem.Appearance.Font");
            buttonGotoItem.Appearance.Options.UseFont = true;
            buttonGotoItem.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.MiddleRight;
            buttonGotoItem.ImageToTextIndent = 6;
            buttonGotoItem.ImageOptions.Image = null;
            buttonGotoItem.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_right", false);
            buttonGotoItem.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonGotoItem.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonGotoItem.Name = "buttonGotoItem";
            buttonGotoItem.WantDrawFocusRectangle = true;
            buttonGotoItem.Click += buttonGotoItem_Click;
            // 
            // buttonEdit
            // 
            resources.ApplyResources(buttonEdit, "buttonEdit");
            buttonEdit.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonEdit.Appearance.Font");
            buttonEdit.Appearance.Options.UseFont = true;
            buttonEdit.Name = "buttonEdit";
            buttonEdit.WantDrawFocusRectangle = true;
            buttonEdit.Click += buttonEdit_Click;
            // 
            // PersonalWorkbookControl
            // 
            Appearance.BackColor = (System.Drawing.Color)resources.GetObject("PersonalWorkbookControl.Appearance.BackColor");
            Appearance.Font = (System.Drawing.Font)resources.GetObject("PersonalWorkbookControl.Appearance.Font");
            Appearance.Options.UseBackColor = true;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonEdit);
            Controls.Add(buttonGotoItem);
            Controls.Add(titleLabel);
            Controls.Add(workbookGridControl);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Name = "PersonalWorkbookControl";
            resources.ApplyResources(this, "$this");
            Load += PersonalWorkbookControl_Load;
            ((System.ComponentModel.ISupportInitialize)workbookGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)workbookGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridPopupMenu).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Stacks the title, grid and action buttons as rows of a table panel. It then configures
        /// wrapping text in the name and path columns, hooks every metrics trigger, and runs a
        /// first pass.
        /// </summary>
        private void initializeWorkbookLayout()
        {
            SuspendLayout();
            try
            {
                DevExpress.Utils.Layout.TablePanel panel = PresetLayout.Content(this, "workbookTablePanel", 12);
                PresetLayout.Row(panel, titleLabel, false, 8);
                PresetLayout.Row(panel, workbookGridControl, true, 8);
                FlowLayoutPanel actionsPanel = PresetLayout.Actions("workbookActions", buttonGotoItem, buttonEdit);
                // Tab order is set explicitly so that Edit comes before Go to, whatever order the
                // right-to-left flow draws them in.
                actionsPanel.FlowDirection = FlowDirection.RightToLeft;
                buttonEdit.TabIndex = 0;
                buttonGotoItem.TabIndex = 1;
                PresetLayout.Row(panel, actionsPanel, false, 0);

                // One shared read-only memo editor draws both the name and path cells. With word
                // wrap and RowAutoHeight, long text makes rows taller instead of being cut off.
                RepositoryItemMemoEdit pathMemo = new RepositoryItemMemoEdit { ReadOnly = true, AcceptsReturn = false, AcceptsTab = false };
                workbookGridControl.RepositoryItems.Add(pathMemo);
                foreach (GridColumn column in new[] { nameGridColumn, pathGridColumn })
                {
                    column.ColumnEdit = pathMemo;
                    column.AppearanceCell.Options.UseTextOptions = true;
                    column.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                    column.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                }
                // Auto width is off so the widths set by applyWorkbookMetrics are kept. Pixel
                // scrolling overrides the designer's False setting, since wrapped rows vary in
                // height.
                workbookGridView.OptionsView.ColumnAutoWidth = false;
                workbookGridView.OptionsView.RowAutoHeight = true;
                workbookGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            }
            finally
            {
                ResumeLayout(true);
            }

            // Every trigger goes through the queue, so bursts of events, such as handle creation
            // followed by Load, collapse into one pass.
            FontChanged += (_, _) => queueWorkbookMetrics();
            HandleCreated += (_, _) => queueWorkbookMetrics();
            Load += (_, _) => queueWorkbookMetrics();
            DpiChangedAfterParent += (_, _) => queueWorkbookMetrics();
            // New rows also need fresh button states, because the previous selection no longer
            // applies.
            workbookGridControl.DataSourceChanged += (_, _) =>
            {
                queueWorkbookMetrics();
                UpdateUI();
            };
            // This first pass runs directly because queueWorkbookMetrics does nothing until a
            // window handle exists.
            applyWorkbookMetrics();
            UpdateUI();
        }

        private void queueWorkbookMetrics()
        {
            // Skips the call when a pass is already pending, when there is no handle (BeginInvoke
            // needs one), or when the control is being disposed.
            if (_workbookMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _workbookMetricsQueued = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before applying, so a trigger raised during the pass can
                // queue another one. Disposal is checked again because the control may have gone
                // away while the delegate waited.
                _workbookMetricsQueued = false;
                if (!IsDisposed && !Disposing)
                {
                    applyWorkbookMetrics();
                }
            }));
        }

        /// <summary>
        /// Pushes the control's font to the title, the edit button, the grid, each bar item in all
        /// four visual states and the grid's empty-area text. It then resizes the columns: id,
        /// status and type to fit their text, name and path to a fixed width.
        /// </summary>
        private void applyWorkbookMetrics()
        {
            DashboardLayout.ApplyFont(this, titleLabel, buttonEdit, workbookGridView);
            buttonGotoItem.Font = Font;

            foreach (BarButtonItem item in new[] { buttonEditItem, buttonGoTo })
            {
                foreach (DevExpress.Utils.AppearanceObject app in new[]
                {
                    item.ItemAppearance.Normal,
                    item.ItemAppearance.Hovered,
                    item.ItemAppearance.Pressed,
                    item.ItemAppearance.Disabled
                })
                {
                    app.Font = Font;
                    app.Options.UseFont = true;
                }
            }

            workbookGridView.Appearance.Empty.Font = Font;
            workbookGridView.Appearance.Empty.Options.UseFont = true;
            // Size only the id, status and type columns from their text content; the name and path
            // columns get a fixed width and wrap their text.
            foreach (GridColumn column in new[] { idGridColumn, statusGridColumn, typeGridColumn })
            {
                int width = TextRenderer.MeasureText(column.Caption, Font).Width;
                // Measures only the first 100 rows to keep the pass cheap. Example at 96 DPI:
                // caption 40px, widest cell 90px, so width = max(60, 90+28) = 118. If the widest
                // text is 20px, the result is max(60, 48) = 60.
                for (int rowHandle = 0; rowHandle < Math.Min(100, workbookGridView.DataRowCount); rowHandle++)
                {
                    width = Math.Max(width, TextRenderer.MeasureText(workbookGridView.GetRowCellDisplayText(rowHandle, column), Font).Width);
                }
                // Clears the designer's fixed limits (60, 120 and 160) so the measured width is
                // not clamped back.
                column.MinWidth = column.MaxWidth = 0;
                column.Width = Math.Max(LogicalToDeviceUnits(60), width + LogicalToDeviceUnits(28));
            }
            // Example at 96 DPI with Font.Height 17: 17×12 = 204 is less than 240, so both columns
            // get 240.
            nameGridColumn.Width = pathGridColumn.Width = Math.Max(LogicalToDeviceUnits(240), Font.Height * 12);
        }


        #endregion
        private MyGridControl workbookGridControl;
        private MyGridView workbookGridView;
        private GridColumn nameGridColumn;
        private GridColumn statusGridColumn;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private PopupMenu gridPopupMenu;
        private BarButtonItem buttonGoTo;
        private GridColumn idGridColumn;
        private GridColumn pathGridColumn;
        private MyLabelBoldControl titleLabel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonGotoItem;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
        private BarButtonItem buttonEditItem;
        private System.ComponentModel.IContainer components;
        private GridColumn typeGridColumn;
    }
}
