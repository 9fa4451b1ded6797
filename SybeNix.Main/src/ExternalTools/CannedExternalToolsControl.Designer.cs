namespace SybeNix.Main.ExternalTools
{
    partial class CannedExternalToolsControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel actionsTablePanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CannedExternalToolsControl));
            this.gridControl1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.gridView1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DeleteButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.EditButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.CreateButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            resources.ApplyResources(this.gridControl1, "gridControl1");
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1});
            resources.ApplyResources(this.gridView1, "gridView1");
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridView1.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView1_SelectionChanged);
            this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "Name";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // DeleteButton
            // 
            resources.ApplyResources(this.DeleteButton, "DeleteButton");
            this.DeleteButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("DeleteButton.Appearance.Font")));
            this.DeleteButton.Appearance.Options.UseFont = true;
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.WantDrawFocusRectangle = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // EditButton
            // 
            resources.ApplyResources(this.EditButton, "EditButton");
            this.EditButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("EditButton.Appearance.Font")));
            this.EditButton.Appearance.Options.UseFont = true;
            this.EditButton.Name = "EditButton";
            this.EditButton.WantDrawFocusRectangle = true;
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // CreateButton
            // 
            resources.ApplyResources(this.CreateButton, "CreateButton");
            this.CreateButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CreateButton.Appearance.Font")));
            this.CreateButton.Appearance.Options.UseFont = true;
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.WantDrawFocusRectangle = true;
            this.CreateButton.Click += new System.EventHandler(this.NewButton_Click);
            // 
            // CannedExternalToolsControl
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CannedExternalToolsControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.EditButton);
            this.Controls.Add(this.CreateButton);
            this.Name = "CannedExternalToolsControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.EMailTextsControl_Load);
            this.VisibleChanged += new System.EventHandler(this.EMailTextsControl_VisibleChanged);
            this.Controls.Add(this.contentTablePanel);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Controls.Add(this.gridControl1);
            this.contentTablePanel.SetRow(this.gridControl1, 0);
            this.contentTablePanel.SetColumn(this.gridControl1, 0);
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.MinimumSize = System.Drawing.Size.Empty;
            this.gridControl1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.actionsTablePanel);
            this.actionsTablePanel.Name = "actionsTablePanel";
            this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsTablePanel.AutoSize = true;
            this.actionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.actionsTablePanel.TabIndex = 0;
            this.contentTablePanel.Controls.Add(this.actionsTablePanel);
            this.contentTablePanel.SetRow(this.actionsTablePanel, 0);
            this.contentTablePanel.SetColumn(this.actionsTablePanel, 1);
            this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.actionsTablePanel.TabIndex = 1;
            this.actionsTablePanel.MinimumSize = System.Drawing.Size.Empty;
            this.actionsTablePanel.MaximumSize = System.Drawing.Size.Empty;
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.CreateButton);
            this.actionsTablePanel.SetRow(this.CreateButton, 0);
            this.actionsTablePanel.SetColumn(this.CreateButton, 0);
            this.CreateButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CreateButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.CreateButton.TabIndex = 0;
            this.CreateButton.MinimumSize = System.Drawing.Size.Empty;
            this.CreateButton.MaximumSize = System.Drawing.Size.Empty;
            this.CreateButton.AutoSize = true;
            this.CreateButton.MinimumSize = new System.Drawing.Size(75, 28);
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.EditButton);
            this.actionsTablePanel.SetRow(this.EditButton, 1);
            this.actionsTablePanel.SetColumn(this.EditButton, 0);
            this.EditButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EditButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.EditButton.TabIndex = 1;
            this.EditButton.MinimumSize = System.Drawing.Size.Empty;
            this.EditButton.MaximumSize = System.Drawing.Size.Empty;
            this.EditButton.AutoSize = true;
            this.EditButton.MinimumSize = new System.Drawing.Size(75, 28);
            this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.actionsTablePanel.Controls.Add(this.DeleteButton);
            this.actionsTablePanel.SetRow(this.DeleteButton, 2);
            this.actionsTablePanel.SetColumn(this.DeleteButton, 0);
            this.DeleteButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeleteButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.DeleteButton.TabIndex = 2;
            this.DeleteButton.MinimumSize = System.Drawing.Size.Empty;
            this.DeleteButton.MaximumSize = System.Drawing.Size.Empty;
            this.DeleteButton.AutoSize = true;
            this.DeleteButton.MinimumSize = new System.Drawing.Size(75, 28);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private void ApplyOriginalLayout()
        {
            contentTablePanel.Padding = new System.Windows.Forms.Padding(8);
            this.gridControl1.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { CreateButton, EditButton, DeleteButton })
            {
                button.AutoSize = false;
                button.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
                KeepOriginalSize(button, SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceButtonSize(typeof(CannedExternalToolsControl), button));
            }
        }

        private static void KeepOriginalSize(DevExpress.XtraEditors.SimpleButton button, System.Drawing.Size logical)
        {
            bool adjusting = false;
            void update()
            {
                if (adjusting || button.IsDisposed) return;
                adjusting = true;
                try
                {
                    System.Drawing.Size minimum = button.LogicalToDeviceUnits(logical);
                    int textWidth = System.Windows.Forms.TextRenderer.MeasureText(button.Text.Replace("&", string.Empty), button.Appearance.GetFont(),
                        System.Drawing.Size.Empty, System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.SingleLine).Width;
                    button.MinimumSize = new System.Drawing.Size(textWidth > minimum.Width - button.LogicalToDeviceUnits(14)
                        ? System.Math.Max(minimum.Width, button.GetPreferredSize(System.Drawing.Size.Empty).Width) : minimum.Width, minimum.Height);
                    if (button.Width != button.MinimumSize.Width && button.Width > minimum.Width) button.Width = button.MinimumSize.Width;
                }
                finally { adjusting = false; }
            }
            void deferredUpdate()
            {
                update();
                if (button.IsHandleCreated) button.BeginInvoke(new System.Action(update));
            }
            button.TextChanged += (_, _) => deferredUpdate();
            button.FontChanged += (_, _) => deferredUpdate();
            button.Appearance.Changed += (_, _) => deferredUpdate();
            button.HandleCreated += (_, _) => deferredUpdate();
            button.DpiChangedAfterParent += (_, _) => deferredUpdate();
        }

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton DeleteButton;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton EditButton;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CreateButton;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl gridControl1;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
    }
}
