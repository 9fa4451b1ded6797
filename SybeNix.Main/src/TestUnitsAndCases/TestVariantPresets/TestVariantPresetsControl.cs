/*
 * Shows the current project's test variant presets in a grid grouped by UI category and offers
 * New, Edit, Delete and Clone buttons for them. The constructor first builds the designer controls
 * and then calls InitializePresetListLayout. That method moves the grid and the buttons into a
 * table panel and computes the control's MinimumSize, raising EditorMinimumChanged each time. On
 * Load, outside design mode, the grid is filled and button enablement is refreshed, and every
 * later selection or focus change refreshes it again. New, Edit and Clone persist through Store
 * and Delete through Delete, and each then re-reads the whole grid through the protected virtual
 * data-access methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.QuickStyles;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets
{
    public class TestVariantPresetsControl : SybeNix.Main.Helper.Base.ExtendedUserControlBase
    {
        private DevExpress.Utils.Layout.TablePanel presetsTablePanel;
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonClone;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl presetsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView presetsGridView;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        /// <summary>
        /// Stays null until InitializePresetListLayout assigns it, and UpdatePresetListMinimum does
        /// nothing while it is null.
        /// </summary>
        private PresetLayout.VariantActionsPanel _presetListActions;

        #region Init

        /// <summary>
        /// Raised after every MinimumSize recalculation so that a hosting editor can resize to fit.
        /// </summary>
        internal event EventHandler EditorMinimumChanged;

        /// <summary>
        /// Must run after InitializeComponent, because it reuses the grid and buttons created there
        /// and only re-parents them into the table panel.
        /// </summary>
        private void InitializePresetListLayout()
        {
            this.presetsTablePanel = PresetLayout.Content(this, nameof(this.presetsTablePanel), 16);
            this.presetsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            this.presetsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));

            DialogTableLayout.AddCell(
                this.presetsTablePanel,
                this.presetsGridControl,
                0,
                0,
                new Padding(0, 0, 7, 0));

            // Buttons are stacked as New, Edit, Delete, Clone, and the 13-unit gap sets Clone
            // apart from the other three; the second, empty array means no secondary buttons.
            PresetLayout.VariantActionsPanel actions = this._presetListActions = PresetLayout.VariantActions(
                    "presetListActions",
                    new SimpleButton[] { this.buttonNew, this.buttonEdit, this.buttonDelete, this.buttonClone },
                    Array.Empty<SimpleButton>(),
                    typeof(TestVariantPresetsControl))
                .WithGapBefore(this.buttonClone, 13);

            this.presetsTablePanel.Controls.Add(actions);
            this.presetsTablePanel.SetCell(actions, 0, 1);

            this.presetsGridView.OptionsView.RowAutoHeight = true;
            // The action column's width and preferred height feed into the minimum size, so any
            // text or font change on a button recomputes it.
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { this.buttonNew, this.buttonEdit, this.buttonClone, this.buttonDelete })
            {
                button.TextChanged += (_, _) => this.UpdatePresetListMinimum();
                button.FontChanged += (_, _) => this.UpdatePresetListMinimum();
            }
            this.UpdatePresetListMinimum();
        }

        private void UpdatePresetListMinimum()
        {
            if (this._presetListActions == null)
            {
                return;
            }

            // Width is the panel padding plus 207 logical pixels for the grid plus the action
            // column, and height is at least 120 logical pixels. For example, at 100% scaling with
            // a horizontal padding of 32 and a column width of 110, the minimum width is 32 + 207
            // + 110 = 349; at 150% the 207 scales to about 310.
            this.MinimumSize = new Size(
                this.presetsTablePanel.Padding.Horizontal + base.LogicalToDeviceUnits(207) + this._presetListActions.ColumnWidth,
                this.presetsTablePanel.Padding.Vertical + Math.Max(this._presetListActions.GetPreferredSize(Size.Empty).Height, base.LogicalToDeviceUnits(120)));
            this.EditorMinimumChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Datenzugriff

        /// <summary>
        /// This region's methods are the only places that reach MainHost.Current or open the
        /// editor, so a subclass can override them to supply other data or dialogs.
        /// </summary>
        protected virtual TestVariantPresetCollection ReadPresets()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariantPresets();
        }

        protected virtual TestVariantPreset CreatePreset()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.CreateNewTestVariantPreset();
        }
        /// <summary>
        /// A true result makes buttonDelete_Click refuse the whole deletion.
        /// </summary>
        protected virtual bool HavePresetReferences(TestVariantPresetCollection presets)
        {
            return MainHost.Current.CurrentProject.TestVariantManager.HasElementReferences(presets);
        }

        /// <summary>
        /// Only the copy's name is changed afterwards, in buttonClone_Click.
        /// </summary>
        protected virtual TestVariantPreset ClonePreset(TestVariantPreset preset)
        {
            return preset.DeepClone();
        }

        protected virtual TestVariantPresetEditFormNew CreatePresetEditor()
        {
            return new TestVariantPresetEditFormNew();
        }

        /// <summary>
        /// Opens modally with this control as owner; only DialogResult.OK counts as acceptance.
        /// </summary>
        protected virtual DialogResult ShowPresetEditor(TestVariantPresetEditFormNew form)
        {
            return form.ShowDialog(this);
        }

        #endregion

        #region Events
        /// <summary>
        /// The preset is created before the dialog opens but is stored only on OK. UpdateUI follows
        /// the refill because replacing the data source can change the selection.
        /// </summary>
        private void buttonNew_Click(object sender, EventArgs e)
        {
            TestVariantPreset newPreset = this.CreatePreset();
            using TestVariantPresetEditFormNew doc = this.CreatePresetEditor();
            doc.Initialize(newPreset);
            if (this.ShowPresetEditor(doc) == DialogResult.OK)
            {
                newPreset.Store();
                this.fillGrid();
                this.UpdateUI();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Edit is enabled only when exactly one data row is selected, so the first selected
            // handle is that row.
            TestVariantPreset preset = (TestVariantPreset)this.presetsGridView.GetRow(this.presetsGridView.GetSelectedRows()[0]);

            using TestVariantPresetEditFormNew doc = this.CreatePresetEditor();
            doc.Initialize(preset);
            if (this.ShowPresetEditor(doc) == DialogResult.OK)
            {
                preset.Store();
                this.fillGrid();
            }
            else
            {
                // Any result other than OK reloads the preset instead of storing it, returning
                // this instance to its persisted state.
                preset.Reload();
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            TestVariantPresetCollection selection = new TestVariantPresetCollection();
            selection.AddRange(this.presetsGridView.GetSelectedRows()
                .Select(item => (TestVariantPreset)this.presetsGridView.GetRow(item)));
            // The check covers the whole selection, so if it reports references nothing is deleted
            // and only the warning is shown.
            if (selection.Count > 0 && this.HavePresetReferences(selection))
            {
                _ = MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = SybeNix.Main.Properties.Resources.SR_TestVariantsControl_buttonDeleteClick_Cannot06,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Exclamation
                });
                return;
            }

            // The default button is No, so pressing Enter cancels the deletion.
            if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = SybeNix.Main.Properties.Resources.SR_TestVariantPresetsControl_buttonDeleteClick_DeleteTheSelectedPreset,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Delete)
             .SetButtonText(DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel)) == DialogResult.Yes)
            {
                // The selected rows are read again from the grid, and each preset is deleted
                // before a single refill at the end.
                foreach (TestVariantPreset item in this.presetsGridView.GetSelectedRows().Select(
                    item => (TestVariantPreset)this.presetsGridView.GetRow(item)))
                {
                    item.Delete();
                }

                this.fillGrid();
            }
        }

        private void buttonClone_Click(object sender, EventArgs e)
        {
            TestVariantPreset preset = (TestVariantPreset)this.presetsGridView.GetRow(
                this.presetsGridView.GetSelectedRows()[0]);
            TestVariantPreset clone = this.ClonePreset(preset);
            // The copy's name is made by formatting its current name into the resource string. It
            // is then stored at once, without opening the editor.
            clone.Name = string.Format(SybeNix.Main.Properties.Resources.SR_UserManagementForm_CopyOf, clone.Name);
            clone.Store();
            this.fillGrid();
            this.UpdateUI();
        }

        #endregion

        public TestVariantPresetsControl() : base()
        {
            this.InitializeComponent();
            this.InitializePresetListLayout();
        }

        /// <summary>
        /// UpdateUI runs first so that the Edit button's enabled state matches the selection before
        /// the click is forwarded.
        /// </summary>
        private void attributeStylesListView_DoubleClick(object sender, EventArgs e)
        {
            this.UpdateUI();

            if (this.presetsGridView.GetSelectedDataRowCount() > 0)
            {
                _ = this.buttonEdit.PerformClick();
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Edit and Clone act on exactly one preset, while Delete accepts any number greater
            // than zero.
            bool singleSelected = this.presetsGridView.GetSelectedDataRowCount() == 1;
            this.buttonEdit.Enabled = this.buttonClone.Enabled = singleSelected;
            this.buttonDelete.Enabled = this.presetsGridView.GetSelectedDataRowCount() > 0;
        }

        public override void FillItemToControls()
        {
            base.FillItemToControls();

            this.fillGrid();
        }

        /// <summary>
        /// Each call replaces the data source with a fresh collection from the manager. The view is
        /// grouped and sorted by the category column, and the helper hides that grouping when only
        /// one category value is present.
        /// </summary>
        private void fillGrid()
        {
            TestVariantPresetCollection pairs = this.ReadPresets();
            this.presetsGridControl.DataSource = pairs;
            XtraGridViewGroupingHelper.HideGroupingWhenOnlyOneValue(this.presetsGridView, this.gridColumn10);
        }

        /// <summary>
        /// Skipped in the designer, because filling the grid goes through MainHost.Current.
        /// </summary>
        private void testVariantsControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                this.InitiallyFillLists();
                this.FillItemToControls();
                this.UpdateUI();
            }
        }

        /// <summary>
        /// Focus changes can happen without a selection change, so both events refresh the buttons.
        /// </summary>
        private void presetsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            this.UpdateUI();
        }

        private void presetsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateUI();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal; finalization skips it.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestVariantPresetsControl));
            this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonClone = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.presetsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.presetsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.presetsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.presetsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
            this.buttonEdit.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
            this.buttonEdit.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
            this.buttonEdit.Appearance.Options.UseFont = true;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.WantDrawFocusRectangle = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
            this.buttonDelete.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
            this.buttonDelete.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
            this.buttonDelete.Appearance.Options.UseFont = true;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.WantDrawFocusRectangle = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonNew
            // 
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font")));
            this.buttonNew.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonNew.Appearance.GradientMode")));
            this.buttonNew.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonNew.Appearance.Image")));
            this.buttonNew.Appearance.Options.UseFont = true;
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.WantDrawFocusRectangle = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonClone
            // 
            resources.ApplyResources(this.buttonClone, "buttonClone");
            this.buttonClone.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonClone.Appearance.Font")));
            this.buttonClone.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonClone.Appearance.GradientMode")));
            this.buttonClone.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonClone.Appearance.Image")));
            this.buttonClone.Appearance.Options.UseFont = true;
            this.buttonClone.Name = "buttonClone";
            this.buttonClone.WantDrawFocusRectangle = true;
            this.buttonClone.Click += new System.EventHandler(this.buttonClone_Click);
            // 
            // presetsGridControl
            // 
            resources.ApplyResources(this.presetsGridControl, "presetsGridControl");
            this.presetsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("presetsGridControl.EmbeddedNavigator.AccessibleDescription");
            this.presetsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("presetsGridControl.EmbeddedNavigator.AccessibleName");
            this.presetsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("presetsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.presetsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("presetsGridControl.EmbeddedNavigator.Anchor")));
            this.presetsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("presetsGridControl.EmbeddedNavigator.BackgroundImage")));
            this.presetsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("presetsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.presetsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("presetsGridControl.EmbeddedNavigator.ImeMode")));
            this.presetsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("presetsGridControl.EmbeddedNavigator.MaximumSize")));
            this.presetsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("presetsGridControl.EmbeddedNavigator.TextLocation")));
            this.presetsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("presetsGridControl.EmbeddedNavigator.ToolTip");
            this.presetsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("presetsGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.presetsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("presetsGridControl.EmbeddedNavigator.ToolTipTitle");
            this.presetsGridControl.MainView = this.presetsGridView;
            this.presetsGridControl.Name = "presetsGridControl";
            this.presetsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.presetsGridView});
            // 
            // presetsGridView
            // 
            resources.ApplyResources(this.presetsGridView, "presetsGridView");
            this.presetsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1,
            this.gridColumn2});
            this.presetsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.presetsGridView.GridControl = this.presetsGridControl;
            this.presetsGridView.GroupCount = 1;
            this.presetsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.presetsGridView.Name = "presetsGridView";
            this.presetsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.presetsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.presetsGridView.OptionsBehavior.Editable = false;
            this.presetsGridView.OptionsCustomization.AllowFilter = false;
            this.presetsGridView.OptionsCustomization.AllowGroup = false;
            this.presetsGridView.OptionsDetail.EnableMasterViewMode = false;
            this.presetsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.presetsGridView.OptionsSelection.MultiSelect = true;
            this.presetsGridView.OptionsView.ShowGroupPanel = false;
            this.presetsGridView.OptionsView.ShowIndicator = false;
            this.presetsGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.presetsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.presetsGridView_SelectionChanged);
            this.presetsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.presetsGridView_FocusedRowChanged);
            this.presetsGridView.DoubleClick += new System.EventHandler(this.attributeStylesListView_DoubleClick);
            // 
            // gridColumn10
            // 
            resources.ApplyResources(this.gridColumn10, "gridColumn10");
            this.gridColumn10.FieldName = "UICategoryName";
            this.gridColumn10.Name = "gridColumn10";
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "Name";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // gridColumn2
            // 
            resources.ApplyResources(this.gridColumn2, "gridColumn2");
            this.gridColumn2.FieldName = "PresetValueGroupsCount";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowEdit = false;
            this.gridColumn2.OptionsColumn.AllowMove = false;
            this.gridColumn2.OptionsColumn.FixedWidth = true;
            // 
            // TestVariantPresetsControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestVariantPresetsControl.Appearance.Font")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("TestVariantPresetsControl.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("TestVariantPresetsControl.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.presetsGridControl);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonClone);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonNew);
            this.Name = "TestVariantPresetsControl";
            this.Load += new System.EventHandler(this.testVariantsControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.presetsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.presetsGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
