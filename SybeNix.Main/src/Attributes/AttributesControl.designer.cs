namespace SybeNix.Main.Attributes {
    partial class AttributesControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisconnectPromotedAttributes();
                ClearNewMenu();
                if (components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributesControl));
            this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attributesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.attributesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.dummyEntryKeepItToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.newPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();

            ((System.ComponentModel.ISupportInitialize)(this.attributesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.attributesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPopupMenu)).BeginInit();

            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();

            this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();

            this.textRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();

            ((System.ComponentModel.ISupportInitialize)contentTablePanel).BeginInit();

            ((System.ComponentModel.ISupportInitialize)actionsTablePanel).BeginInit();

            ((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonEdit)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonEdit)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonEdit)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonEdit)).Appearance.Options.UseFont = true;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.WantDrawFocusRectangle = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonDelete)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonDelete)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonDelete)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonDelete)).Appearance.Options.UseFont = true;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.WantDrawFocusRectangle = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // attributesGridControl
            // 
            resources.ApplyResources(this.attributesGridControl, "attributesGridControl");
            // 
            // attributesGridControl.EmbeddedNavigator
            //
            this.attributesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("attributesGridControl.EmbeddedNavigator.AccessibleDescription");
            this.attributesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("attributesGridControl.EmbeddedNavigator.AccessibleName");
            this.attributesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("attributesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.attributesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("attributesGridControl.EmbeddedNavigator.Anchor")));
            this.attributesGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("attributesGridControl.EmbeddedNavigator.BackgroundImage")));
            this.attributesGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("attributesGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.attributesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("attributesGridControl.EmbeddedNavigator.ImeMode")));
            this.attributesGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("attributesGridControl.EmbeddedNavigator.MaximumSize")));
            this.attributesGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("attributesGridControl.EmbeddedNavigator.TextLocation")));
            this.attributesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("attributesGridControl.EmbeddedNavigator.ToolTip");
            this.attributesGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("attributesGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.attributesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("attributesGridControl.EmbeddedNavigator.ToolTipTitle");
            this.attributesGridControl.MainView = this.attributesGridView;
            this.attributesGridControl.Name = "attributesGridControl";
            this.attributesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.attributesGridView});
            // 
            // attributesGridView
            // 
            resources.ApplyResources(this.attributesGridView, "attributesGridView");
            this.attributesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3});
            this.attributesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.attributesGridView.GridControl = this.attributesGridControl;
            this.attributesGridView.GroupCount = 1;
            this.attributesGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.attributesGridView.Name = "attributesGridView";
            this.attributesGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.attributesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.attributesGridView.OptionsBehavior.Editable = false;
            this.attributesGridView.OptionsCustomization.AllowFilter = false;
            this.attributesGridView.OptionsCustomization.AllowGroup = false;
            this.attributesGridView.OptionsDetail.EnableMasterViewMode = false;
            this.attributesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.attributesGridView.OptionsSelection.MultiSelect = true;
            this.attributesGridView.OptionsView.ShowGroupPanel = false;
            this.attributesGridView.OptionsView.ShowIndicator = false;
            this.attributesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.attributesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(attributesGridView_SelectionChanged);
            this.attributesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(attributesGridView_FocusedRowChanged);
            this.attributesGridView.DoubleClick += new System.EventHandler(attributesListView_DoubleClick);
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
            this.gridColumn2.FieldName = "ValueFormatted";
            this.gridColumn2.Name = "gridColumn2";
            //
            // gridColumn3
            //
            resources.ApplyResources(this.gridColumn3, "gridColumn3");
            this.gridColumn3.FieldName = "Entail";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.FixedWidth = true;
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.dummyEntryKeepItToolStripMenuItem});
            this.barManager.MaxItemId = 1;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            // 
            // dummyEntryKeepItToolStripMenuItem
            // 
            resources.ApplyResources(this.dummyEntryKeepItToolStripMenuItem, "dummyEntryKeepItToolStripMenuItem");
            this.dummyEntryKeepItToolStripMenuItem.Id = 0;
            this.dummyEntryKeepItToolStripMenuItem.Name = "dummyEntryKeepItToolStripMenuItem";
            // 
            // newPopupMenu
            //
            this.newPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.dummyEntryKeepItToolStripMenuItem)});
            this.newPopupMenu.Manager = this.barManager;
            this.newPopupMenu.Name = "newPopupMenu";
            this.newPopupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.newContextMenuStrip_Opening);
            // 
            // buttonNew
            //
            resources.ApplyResources(this.buttonNew, "buttonNew");
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonNew)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonNew)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonNew.Appearance.GradientMode")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonNew)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonNew.Appearance.Image")));
            ((DevExpress.XtraEditors.BaseStyleControl)(this.buttonNew)).Appearance.Options.UseFont = true;
            this.buttonNew.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Show;
            this.buttonNew.DropDownControl = this.newPopupMenu;
            this.buttonNew.Image = null;
            this.buttonNew.ImageLocation = DevExpress.XtraEditors.ImageLocation.Default;
            this.buttonNew.MenuManager = this.barManager;
            this.buttonNew.Name = "buttonNew";
            // 
            // AttributesControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("AttributesControl.Appearance.Font")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributesControl.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AttributesControl.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.attributesGridControl);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "AttributesControl";
            this.Load += new System.EventHandler(this.AttributesControl_Load);
            this.VisibleChanged += new System.EventHandler(this.AttributesControl_VisibleChanged);

            this.Controls.Add(this.contentTablePanel);

            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.BeginUpdate();
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.contentTablePanel.Controls.Add(this.attributesGridControl);
            this.contentTablePanel.SetRow(this.attributesGridControl, 0);
            this.contentTablePanel.SetColumn(this.attributesGridControl, 0);
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.contentTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.attributesGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributesGridControl.Margin = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.attributesGridControl.TabIndex = 0;
            this.contentTablePanel.EndUpdate();

            this.contentTablePanel.Controls.Add(this.actionsTablePanel);
            this.contentTablePanel.SetRow(this.actionsTablePanel, 0);
            this.contentTablePanel.SetColumn(this.actionsTablePanel, 1);

            this.actionsTablePanel.Name = "actionsTablePanel";
            this.actionsTablePanel.BeginUpdate();
            this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsTablePanel.AutoSize = true;
            this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.actionsTablePanel.Margin = System.Windows.Forms.Padding.Empty;
            this.actionsTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.actionsTablePanel.TabIndex = 1;
            this.textRepositoryItemMemoEdit.Name = "textRepositoryItemMemoEdit";
            this.textRepositoryItemMemoEdit.ReadOnly = true;
            this.textRepositoryItemMemoEdit.WordWrap = true;
            this.gridColumn1.ColumnEdit = this.textRepositoryItemMemoEdit;
            this.gridColumn2.ColumnEdit = this.textRepositoryItemMemoEdit;
            this.gridColumn1.Width = 230;
            this.gridColumn2.Width = 340;
            this.gridColumn3.Width = 80;
            this.attributesGridView.OptionsView.RowAutoHeight = true;
            this.attributesGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
            this.attributesGridView.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.attributesGridView.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.attributesGridControl.RepositoryItems.Add(this.textRepositoryItemMemoEdit);

            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.actionsTablePanel.Controls.Add(this.buttonNew);
            this.actionsTablePanel.SetRow(this.buttonNew, 0);
            this.actionsTablePanel.SetColumn(this.buttonNew, 0);
            this.buttonNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNew.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonNew.TabIndex = 0;
            this.buttonNew.AutoSize = true;
            this.buttonNew.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonNew.MaximumSize = System.Drawing.Size.Empty;

            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.actionsTablePanel.Controls.Add(this.buttonEdit);
            this.actionsTablePanel.SetRow(this.buttonEdit, 1);
            this.actionsTablePanel.SetColumn(this.buttonEdit, 0);
            this.buttonEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonEdit.TabIndex = 1;
            this.buttonEdit.AutoSize = true;
            this.buttonEdit.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonEdit.MaximumSize = System.Drawing.Size.Empty;

            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.actionsTablePanel.Controls.Add(this.buttonDelete);
            this.actionsTablePanel.SetRow(this.buttonDelete, 2);
            this.actionsTablePanel.SetColumn(this.buttonDelete, 0);
            this.buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDelete.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonDelete.MaximumSize = System.Drawing.Size.Empty;
            this.actionsTablePanel.EndUpdate();

            ((System.ComponentModel.ISupportInitialize)contentTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)actionsTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.attributesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.attributesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPopupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit textRepositoryItemMemoEdit;

        #endregion
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl attributesGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView attributesGridView;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraBars.PopupMenu newPopupMenu;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem dummyEntryKeepItToolStripMenuItem;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonNew;
    }
}
