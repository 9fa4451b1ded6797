/*
 * Lists the current project's attribute styles in a grid grouped and sorted by category, and lets
 * the user create, edit and delete them with three buttons beside it. Loading binds the grid
 * through GetAttributeStyles, and selection or focus changes re-run UpdateUI so the buttons track
 * what is selected. New and Edit open a modal edit form and store the style only on OK, then
 * rebind the grid, raising Before and After events around that step; Delete confirms once and then
 * deletes every selected style. Protected virtual hooks let a subclass replace the source, the
 * creation, the dialog and the persistence of styles. A separate layout path keeps each button's
 * minimum size at its designer size scaled to the current DPI: the sizes are read in the
 * constructor, reapplied on every layout pass, and font or DPI changes force a new pass.
 */
namespace SybeNix.Main.Attributes
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.Data;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Helpers;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.Utils.Layout;

    using ExtendedControlsLibrary.DevexpressEx;
    using ExtendedControlsLibrary.Skinning.CustomButton;
    using ExtendedControlsLibrary.Skinning.CustomDataEdit;
    using ExtendedControlsLibrary.Skinning.CustomFormAndControl;
    using ExtendedControlsLibrary.Skinning.CustomGrid;
    using SybeNix.Main.Helper;
    using SybeNix.Main.Helper.Base;
    using SybeNix.Main.TestUnitsAndCases.QuickStyles;
    using SybeNix.Runtime.Code.BusinessLogic;
    using SybeNix.Runtime.Code.BusinessLogic.Attributes;
    using ExtendedControlsLibrary;
    using ExtendedControlsLibrary.Specialized.MessageBox;
    using SybeNix.AppVersion;
    using SybeNix.RuntimeWindowsMain.Code.UI;

    #region Using

    using DevExpress.XtraEditors.Container;
    using ExtendedControlsLibrary.Skinning;

    using DevExpress.XtraReports.UI;

    using ExtendedControlsLibrary.Skinning.CustomInput;

    using ExtendedControlsLibrary.Disposers;
    using VelbeLio;
    using Ralvenor.VoyagerLibrary.Core.Tools;
    using ExtendedControlsLibrary.Controls.TreeListControls;
    using Ralvenor.VoyagerLibrary.Core.Data;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ExtendedControlsLibrary.Skinning.CustomUserControl;
    using SybeNix.Main.AppHost;
    using Ralvenor.VoyagerLibrary.Core.Common;
    using SybeNix.Runtime.Code;
    using SybeNix.Main.Properties;

    #endregion Using

    public partial class AttributeStylesControl : ExtendedUserControlBase
    {
        #region Fields

        private IContainer components;

        private MySimpleButton buttonEdit;
        private MySimpleButton buttonDelete;
        private MySimpleButton buttonNew;
        /// <summary>
        /// The grid's only view is stylesGridView; it is read-only, allows multi-selection and has
        /// one group level on gridColumn10.
        /// </summary>
        private MyGridControl stylesGridControl;
        private MyGridView stylesGridView;
        /// <summary>
        /// Binds UICategoryName; it is the single group column (GroupCount is 1) and is sorted
        /// ascending, so groups appear in category order.
        /// </summary>
        private GridColumn gridColumn10;
        /// <summary>
        /// Binds Name through the read-only, word-wrapping memo editor; with RowAutoHeight on, long
        /// names make taller rows instead of being cut off.
        /// </summary>
        private GridColumn gridColumn1;
        /// <summary>
        /// Two columns: the grid takes the relative column and fills the rest, while the auto-sized
        /// second column holds actionsTablePanel with the buttons stacked top to bottom.
        /// </summary>
        private TablePanel contentTablePanel;
        private TablePanel actionsTablePanel;
        private RepositoryItemMemoEdit nameRepositoryItemMemoEdit;
        /// <summary>
        /// Designer button sizes in logical (96 DPI) units, read once in the constructor; stays
        /// null until then, and the layout and font/DPI handlers rely on that to skip work.
        /// </summary>
        private readonly (Control Control, Size Size)[] _attributeButtonMetrics;
        /// <summary>
        /// Reentrancy guard: setting MinimumSize can trigger another layout pass, which would call
        /// back into UpdateAttributeButtonMinimums.
        /// </summary>
        private bool _updatingAttributeButtonMetrics;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised after the new-style dialog returns OK but before the style is stored.
        /// </summary>
        public event EventHandler BeforeNew;

        private void OnBeforeNew(EventArgs args)
        {
            this.BeforeNew?.Invoke(this, args);
        }

        /// <summary>
        /// Raised after the new style is stored and the grid is rebound, so handlers see the
        /// refreshed list.
        /// </summary>
        public event EventHandler AfterNew;

        private void OnAfterNew(EventArgs args)
        {
            this.AfterNew?.Invoke(this, args);
        }

        /// <summary>
        /// Raised once per confirmed delete, after every selected style is deleted and the grid is
        /// rebound.
        /// </summary>
        public event EventHandler AfterDelete;

        private void OnAfterDelete(EventArgs args)
        {
            this.AfterDelete?.Invoke(this, args);
        }

        /// <summary>
        /// Raised after the edit dialog returns OK and before the style is stored; a cancelled edit
        /// raises neither edit event.
        /// </summary>
        public event EventHandler BeforeEdit;

        private void OnBeforeEdit(EventArgs args)
        {
            this.BeforeEdit?.Invoke(this, args);
        }

        public event EventHandler AfterEdit;

        private void OnAfterEdit(EventArgs args)
        {
            this.AfterEdit?.Invoke(this, args);
        }


        #endregion Events

        #region Event Handling

        private void attributesListView_DoubleClick(object sender, EventArgs e)
        {
            // Refreshes button state first; with no selected row the double-click does nothing.
            this.UpdateUI();

            // buttonEdit_Click repeats the single-selection check, so with several rows selected
            // the click returns without opening the dialog.
            if (this.stylesGridView.GetSelectedDataRowCount() > 0)
            {
                this.buttonEdit.PerformClick();
            }
        }

        private void AttributeStylesControl_Load(object sender, EventArgs e)
        {
            // Loading reads from the current project, so it is skipped in the designer.
            if (!DesignModeHelper.IsDesignMode)
            {
                // FillItemToControls is overridden below to bind the grid, so the list is filled
                // before UpdateUI sets the button states.
                this.InitiallyFillLists();
                this.FillItemToControls();
                this.UpdateUI();
            }
        }

        #endregion Event Handling

        #region Overrides

        public override void UpdateUI()
        {
            base.UpdateUI();

            int selectedRowCount = this.stylesGridView.GetSelectedDataRowCount();
            // Edit needs exactly one selected row; Delete accepts one or more.
            this.buttonEdit.Enabled = selectedRowCount == 1;
            this.buttonDelete.Enabled = selectedRowCount > 0;
        }

        public override void FillItemToControls()
        {
            base.FillItemToControls();

            // Runs the base fill first so that base state is in place before the grid is bound.
            this.fillGrid();
        }

        #endregion Overrides

        #region Methods

        /// <summary>
        /// Fills the grid
        /// </summary>
        private void fillGrid()
        {
            IEnumerable<AttributeStyle> filteredList = this.GetAttributeStyles();
            // Every create, edit and delete calls fillGrid, so the grid is rebound from the source
            // after each change.
            this.stylesGridControl.DataSource = filteredList;

            // Styles are grouped by category; the group row is hidden when all styles share one
            // category.
            XtraGridViewGroupingHelper.HideGroupingWhenOnlyOneValue(this.stylesGridView, this.gridColumn10);

            // Rebinding can change the selected rows, so button states are recomputed here.
            this.UpdateUI();
        }

        /// <summary>
        /// Overridable so a subclass can supply styles from another source; the default reads every
        /// style of the current project.
        /// </summary>
        protected virtual IEnumerable<AttributeStyle> GetAttributeStyles()
        {
            return MainHost.Current.CurrentProject.AttributeManager.GetAllAttributeStyles();
        }

        /// <summary>
        /// The returned style is stored only if the edit dialog returns OK.
        /// </summary>
        protected virtual AttributeStyle CreateAttributeStyle()
        {
            return MainHost.Current.CurrentProject.AttributeManager.CreateNewAttributeStyle();
        }

        /// <summary>
        /// Callers treat only DialogResult.OK as acceptance; any other result counts as a cancel.
        /// </summary>
        protected virtual DialogResult EditAttributeStyle(AttributeStyle style)
        {
            using (AttributeStyleEditForm form = new AttributeStyleEditForm())
            {
                form.Initialize(style);
                // The form is disposed once the dialog closes; only its result is returned.
                return form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Called only after the edit dialog returns OK, between the Before and After event of New
        /// or Edit.
        /// </summary>
        protected virtual void SaveAttributeStyle(AttributeStyle style)
        {
            style.Store();
        }

        /// <summary>
        /// Called only when editing an existing style is cancelled; a cancelled new style is
        /// dropped without any call here.
        /// </summary>
        protected virtual void ReloadAttributeStyle(AttributeStyle style)
        {
            style.Reload();
        }

        /// <summary>
        /// Called once for each selected style after confirmation; the grid is rebound only after
        /// the whole loop.
        /// </summary>
        protected virtual void DeleteAttributeStyle(AttributeStyle style)
        {
            style.Delete();
        }

        /// <summary>
        /// Only DialogResult.Yes leads to deletion; No or closing the box leaves the styles
        /// untouched.
        /// </summary>
        protected virtual DialogResult ConfirmDeleteAttributeStyles()
        {
            // No is the default button, so pressing Enter does not delete.
            return MyMessageBox.Show(
                new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_AttributeStylesControl_buttonDeleteClick_SelectedAttributeStyles,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2,

                }.SetButtonText(DialogResult.Yes, Resources.SR_Delete)
                .SetButtonText(DialogResult.No, Resources.SR_Cancel));
        }



        #endregion Methods

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AttributeStylesControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the buttons; the PerformLayout
            // then applies the scaled minimums for the current DPI.
            this._attributeButtonMetrics = this.ReadAttributeButtonMetrics();
            this.PerformLayout();
        }

        #endregion Constructors

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer

        /// <summary>
        /// Controls are first added directly to this control and later added to the table panels;
        /// adding a control to a new parent removes it from the old one, so the final tree is this
        /// control, then contentTablePanel, then the grid and actionsTablePanel, which holds the
        /// buttons. Each button's MinimumSize starts at its unscaled designer size and is replaced
        /// by the scaled value from UpdateAttributeButtonMinimums.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeStylesControl));
            this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.stylesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.stylesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.stylesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stylesGridView)).BeginInit();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            this.nameRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameRepositoryItemMemoEdit)).BeginInit();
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
            // stylesGridControl
            //
            resources.ApplyResources(this.stylesGridControl, "stylesGridControl");
            //
            // stylesGridControl.EmbeddedNavigator
            //
            this.stylesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("stylesGridControl.EmbeddedNavigator.AccessibleDescription");
            this.stylesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("stylesGridControl.EmbeddedNavigator.AccessibleName");
            this.stylesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("stylesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.stylesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("stylesGridControl.EmbeddedNavigator.Anchor")));
            this.stylesGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("stylesGridControl.EmbeddedNavigator.BackgroundImage")));
            this.stylesGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("stylesGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.stylesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("stylesGridControl.EmbeddedNavigator.ImeMode")));
            this.stylesGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("stylesGridControl.EmbeddedNavigator.MaximumSize")));
            this.stylesGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("stylesGridControl.EmbeddedNavigator.TextLocation")));
            this.stylesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("stylesGridControl.EmbeddedNavigator.ToolTip");
            this.stylesGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("stylesGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.stylesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("stylesGridControl.EmbeddedNavigator.ToolTipTitle");
            this.stylesGridControl.MainView = this.stylesGridView;
            this.stylesGridControl.Name = "stylesGridControl";
            this.stylesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.stylesGridView});
            //
            // stylesGridView
            //
            resources.ApplyResources(this.stylesGridView, "stylesGridView");
            this.stylesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1});
            this.stylesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.stylesGridView.GridControl = this.stylesGridControl;
            this.stylesGridView.GroupCount = 1;
            this.stylesGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.stylesGridView.Name = "stylesGridView";
            this.stylesGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.stylesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.stylesGridView.OptionsBehavior.Editable = false;
            this.stylesGridView.OptionsCustomization.AllowFilter = false;
            this.stylesGridView.OptionsCustomization.AllowGroup = false;
            this.stylesGridView.OptionsDetail.EnableMasterViewMode = false;
            this.stylesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.stylesGridView.OptionsSelection.MultiSelect = true;
            this.stylesGridView.OptionsView.ShowGroupPanel = false;
            this.stylesGridView.OptionsView.ShowIndicator = false;
            this.stylesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.stylesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.stylesGridView_SelectionChanged);
            this.stylesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.stylesGridView_FocusedRowChanged);
            this.stylesGridView.DoubleClick += new System.EventHandler(this.attributesListView_DoubleClick);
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
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("AttributeStylesControl.Appearance.Font")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributeStylesControl.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AttributeStylesControl.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.stylesGridControl);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonNew);
            this.Name = "AttributeStylesControl";
            this.Load += new System.EventHandler(this.AttributeStylesControl_Load);
            this.Controls.Add(this.contentTablePanel);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Controls.Add(this.stylesGridControl);
            this.contentTablePanel.SetRow(this.stylesGridControl, 0);
            this.contentTablePanel.SetColumn(this.stylesGridControl, 0);
            this.stylesGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stylesGridControl.Margin = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.stylesGridControl.TabIndex = 0;
            this.contentTablePanel.Controls.Add(this.actionsTablePanel);
            this.contentTablePanel.SetRow(this.actionsTablePanel, 0);
            this.contentTablePanel.SetColumn(this.actionsTablePanel, 1);
            this.actionsTablePanel.Name = "actionsTablePanel";
            this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsTablePanel.AutoSize = true;
            this.actionsTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.actionsTablePanel.Margin = System.Windows.Forms.Padding.Empty;
            this.actionsTablePanel.TabIndex = 1;
            this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            //
            // stylesGridControl.RepositoryItems
            //
            this.stylesGridControl.RepositoryItems.Add(this.nameRepositoryItemMemoEdit);
            //
            // nameRepositoryItemMemoEdit
            //
            this.nameRepositoryItemMemoEdit.Name = "nameRepositoryItemMemoEdit";
            this.nameRepositoryItemMemoEdit.ReadOnly = true;
            this.nameRepositoryItemMemoEdit.WordWrap = true;
            this.gridColumn1.ColumnEdit = this.nameRepositoryItemMemoEdit;
            //
            // view
            //
            this.stylesGridView.OptionsView.RowAutoHeight = true;
            //
            // Row 0 - New button
            //
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.buttonNew);
            this.actionsTablePanel.SetRow(this.buttonNew, 0);
            this.actionsTablePanel.SetColumn(this.buttonNew, 0);
            this.buttonNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNew.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonNew.TabIndex = 0;
            this.buttonNew.AutoSize = true;
            this.buttonNew.MinimumSize = ((System.Drawing.Size)(resources.GetObject("buttonNew.Size")));
            this.buttonNew.MaximumSize = System.Drawing.Size.Empty;
            //
            // Row 1 - Edit button
            //
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.buttonEdit);
            this.actionsTablePanel.SetRow(this.buttonEdit, 1);
            this.actionsTablePanel.SetColumn(this.buttonEdit, 0);
            this.buttonEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonEdit.TabIndex = 1;
            this.buttonEdit.AutoSize = true;
            this.buttonEdit.MinimumSize = ((System.Drawing.Size)(resources.GetObject("buttonEdit.Size")));
            this.buttonEdit.MaximumSize = System.Drawing.Size.Empty;
            //
            // Row 2 - Delete button
            //
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.buttonDelete);
            this.actionsTablePanel.SetRow(this.buttonDelete, 2);
            this.actionsTablePanel.SetColumn(this.buttonDelete, 0);
            this.buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDelete.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.MinimumSize = ((System.Drawing.Size)(resources.GetObject("buttonDelete.Size")));
            this.buttonDelete.MaximumSize = System.Drawing.Size.Empty;
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameRepositoryItemMemoEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stylesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stylesGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Designer
        #region Additional methods

        private void buttonNew_Click(object sender, EventArgs e)
        {
            AttributeStyle style = this.CreateAttributeStyle();
            if (this.EditAttributeStyle(style) == DialogResult.OK)
            {
                // BeforeNew fires only after the dialog is confirmed; a cancelled dialog raises no
                // events and the new style is never stored.
                this.OnBeforeNew(EventArgs.Empty);

                this.SaveAttributeStyle(style);

                // The grid is rebound before AfterNew fires, so handlers already see the stored
                // style in the list.
                this.fillGrid();
                this.UpdateUI();

                this.OnAfterNew(EventArgs.Empty);
            }
        }

        /// <summary>
        /// GetSelectedRows returns row handles; OfType drops any handle whose row is not an
        /// AttributeStyle, such as a group row, so a selection of one group row and two style rows
        /// gives an array of length 2.
        /// </summary>
        private AttributeStyle[] GetSelectedAttributeStyles() =>
            stylesGridView.GetSelectedRows().Select(rowHandle => stylesGridView.GetRow(rowHandle)).OfType<AttributeStyle>().ToArray();

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            var selectedStyles = this.GetSelectedAttributeStyles();
            // Edit works on exactly one style, matching the rule in UpdateUI.
            if (selectedStyles.Length != 1)
            {
                return;
            }

            AttributeStyle style = selectedStyles[0];
            if (this.EditAttributeStyle(style) == DialogResult.OK)
            {
                this.OnBeforeEdit(EventArgs.Empty);

                this.SaveAttributeStyle(style);

                // Rebinding after the store means the grid shows the saved name and category,
                // including a move to another group.
                this.fillGrid();
                this.UpdateUI();

                this.OnAfterEdit(EventArgs.Empty);
            }
            else
            {
                // The dialog edits the style object in place, so a cancelled edit reloads it to
                // drop unsaved changes.
                this.ReloadAttributeStyle(style);
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            var selectedStyles = this.GetSelectedAttributeStyles();
            // An empty selection returns before the confirmation box is shown.
            if (selectedStyles.Length == 0)
            {
                return;
            }

            DialogResult dr = this.ConfirmDeleteAttributeStyles();
            if (dr == DialogResult.Yes)
            {
                // All selected styles are deleted before a single grid refresh, and AfterDelete
                // fires once however many were removed.
                foreach (AttributeStyle style in selectedStyles)
                {
                    this.DeleteAttributeStyle(style);
                }

                this.fillGrid();
                this.UpdateUI();

                // Handlers run after the grid is rebound, so the deleted styles no longer appear
                // in the list.
                this.OnAfterDelete(EventArgs.Empty);
            }
        }

        #endregion Additional methods

        #region Event Handling

        /// <summary>
        /// Focus and selection can change separately, so both events refresh the button states.
        /// </summary>
        private void stylesGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void stylesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        #endregion Event Handling

        /// <summary>
        /// Uses the same resource keys as the designer sizes. A missing key makes GetObject return
        /// null, and the unboxing cast then throws, so construction fails rather than sizing a
        /// button to zero.
        /// </summary>
        private (Control Control, Size Size)[] ReadAttributeButtonMetrics()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AttributeStylesControl));

            // Keys must match the ones InitializeComponent uses for each button's initial
            // MinimumSize.
            return
            [
                (this.buttonNew, (Size)resources.GetObject("buttonNew.Size")!),
                (this.buttonEdit, (Size)resources.GetObject("buttonEdit.Size")!),
                (this.buttonDelete, (Size)resources.GetObject("buttonDelete.Size")!),
            ];
        }

        /// <summary>
        /// Runs on every layout pass, including passes started by assigning MinimumSize; the
        /// reentrancy flag turns those nested calls into no-ops.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            // Minimums are updated before the base layout so this same pass already sizes the
            // buttons from them.
            this.UpdateAttributeButtonMinimums();
            base.OnLayout(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Font changes can arrive while InitializeComponent applies resources, before the
            // metrics are read, so the layout is deferred until they exist.
            if (this._attributeButtonMetrics != null)
            {
                // PerformLayout reaches OnLayout, which recomputes the minimums for the new font.
                this.PerformLayout();
            }
        }

        /// <summary>
        /// After a DPI change, DeviceDpi holds the new value, so the forced layout rescales the
        /// minimums with it.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);

            if (this._attributeButtonMetrics != null)
            {
                this.PerformLayout();
            }
        }

        private void UpdateAttributeButtonMinimums()
        {
            // Also skipped during disposal, when the buttons may already be gone.
            if (this._attributeButtonMetrics == null || this._updatingAttributeButtonMetrics
                || this.IsDisposed || this.Disposing)
            {
                return;
            }

            // Set before any MinimumSize assignment so that a layout pass triggered by that
            // assignment returns at the guard above.
            this._updatingAttributeButtonMetrics = true;
            try
            {
                // Each entry pairs a button with its logical designer size, so every pass scales
                // from the original values and never from an already scaled size.
                foreach ((Control ctrl, Size designerSize) in this._attributeButtonMetrics)
                {
                    // Scales by DeviceDpi / 96, e.g. a 100x30 designer size becomes 150x45 at 144
                    // DPI.
                    Size scaled = this.LogicalToDeviceUnits(designerSize);
                    // Assigning only on change avoids a needless relayout on every pass.
                    if (ctrl.MinimumSize != scaled)
                    {
                        ctrl.MinimumSize = scaled;
                    }
                }
            }
            finally
            {
                // Cleared in finally so that an exception while resizing does not block every
                // later layout pass.
                this._updatingAttributeButtonMetrics = false;
            }
        }
    }
}
