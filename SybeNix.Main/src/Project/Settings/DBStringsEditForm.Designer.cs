#nullable disable
namespace SybeNix.Main.Project.Settings
{
    partial class DBStringsEditForm
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton OKButton;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl stringsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView stringsGridView;
        private DevExpress.XtraGrid.Columns.GridColumn nameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn valueEnGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn valueDeGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
        private DevExpress.Utils.SvgImageCollection htmlImages;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBStringsEditForm));
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            stringsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            stringsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            valueEnGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            valueDeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            htmlImages = new DevExpress.Utils.SvgImageCollection(components);
            OKButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)stringsGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)stringsGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)htmlImages).BeginInit();
            formBottomPanel1.SuspendLayout();
            footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();
            SuspendLayout();
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Appearance.BackColor = ((System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor"));
            panelControl1.Appearance.FontSizeDelta = ((int)resources.GetObject("panelControl1.Appearance.FontSizeDelta"));
            panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("panelControl1.Appearance.FontStyleDelta"));
            panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("panelControl1.Appearance.GradientMode"));
            panelControl1.Appearance.Image = ((System.Drawing.Image)resources.GetObject("panelControl1.Appearance.Image"));
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(stringsGridControl);
            panelControl1.Name = "panelControl1";
            // 
            // stringsGridControl
            // 
            resources.ApplyResources(stringsGridControl, "stringsGridControl");
            stringsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("stringsGridControl.EmbeddedNavigator.AccessibleDescription");
            stringsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("stringsGridControl.EmbeddedNavigator.AccessibleName");
            stringsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)resources.GetObject("stringsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip"));
            stringsGridControl.EmbeddedNavigator.Anchor = (System.Windows.Forms.AnchorStyles)resources.GetObject("stringsGridControl.EmbeddedNavigator.Anchor");
            stringsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)resources.GetObject("stringsGridControl.EmbeddedNavigator.BackgroundImage"));
            stringsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)resources.GetObject("stringsGridControl.EmbeddedNavigator.BackgroundImageLayout"));
            stringsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)resources.GetObject("stringsGridControl.EmbeddedNavigator.ImeMode"));
            stringsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)resources.GetObject("stringsGridControl.EmbeddedNavigator.MaximumSize"));
            stringsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)resources.GetObject("stringsGridControl.EmbeddedNavigator.TextLocation"));
            stringsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("stringsGridControl.EmbeddedNavigator.ToolTip");
            stringsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)resources.GetObject("stringsGridControl.EmbeddedNavigator.ToolTipIconType"));
            stringsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("stringsGridControl.EmbeddedNavigator.ToolTipTitle");
            stringsGridControl.MainView = stringsGridView;
            stringsGridControl.Name = "stringsGridControl";
            stringsGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemTextEdit1, repositoryItemTextEdit2 });
            stringsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { stringsGridView });
            // 
            // stringsGridView
            // 
            resources.ApplyResources(stringsGridView, "stringsGridView");
            stringsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { nameGridColumn, valueEnGridColumn, valueDeGridColumn });
            stringsGridView.GridControl = stringsGridControl;
            stringsGridView.Name = "stringsGridView";
            stringsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            stringsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            stringsGridView.OptionsCustomization.AllowFilter = false;
            stringsGridView.OptionsCustomization.AllowGroup = false;
            stringsGridView.OptionsDetail.EnableMasterViewMode = false;
            stringsGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            stringsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            stringsGridView.OptionsView.ShowGroupPanel = false;
            stringsGridView.OptionsView.ShowIndicator = false;
            stringsGridView.RowUpdated += stringsGridView_RowUpdated;
            // 
            // nameGridColumn
            // 
            resources.ApplyResources(nameGridColumn, "nameGridColumn");
            nameGridColumn.FieldName = "Name";
            nameGridColumn.ImageOptions.ImageIndex = ((int)resources.GetObject("nameGridColumn.ImageOptions.ImageIndex"));
            nameGridColumn.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("nameGridColumn.ImageOptions.SvgImage");
            nameGridColumn.Name = "nameGridColumn";
            nameGridColumn.OptionsColumn.AllowEdit = false;
            nameGridColumn.OptionsColumn.AllowFocus = false;
            nameGridColumn.OptionsColumn.AllowMove = false;
            nameGridColumn.OptionsColumn.ReadOnly = true;
            nameGridColumn.OptionsColumn.TabStop = false;
            // 
            // valueEnGridColumn
            // 
            resources.ApplyResources(valueEnGridColumn, "valueEnGridColumn");
            valueEnGridColumn.ColumnEdit = repositoryItemTextEdit1;
            valueEnGridColumn.FieldName = "ValueEN";
            valueEnGridColumn.ImageOptions.ImageIndex = ((int)resources.GetObject("valueEnGridColumn.ImageOptions.ImageIndex"));
            valueEnGridColumn.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("valueEnGridColumn.ImageOptions.SvgImage");
            valueEnGridColumn.Name = "valueEnGridColumn";
            valueEnGridColumn.OptionsColumn.AllowMove = false;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(repositoryItemTextEdit1, "repositoryItemTextEdit1");
            repositoryItemTextEdit1.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("repositoryItemTextEdit1.Mask.AutoComplete"));
            repositoryItemTextEdit1.Mask.BeepOnError = ((bool)resources.GetObject("repositoryItemTextEdit1.Mask.BeepOnError"));
            repositoryItemTextEdit1.Mask.EditMask = resources.GetString("repositoryItemTextEdit1.Mask.EditMask");
            repositoryItemTextEdit1.Mask.IgnoreMaskBlank = ((bool)resources.GetObject("repositoryItemTextEdit1.Mask.IgnoreMaskBlank"));
            repositoryItemTextEdit1.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("repositoryItemTextEdit1.Mask.MaskType"));
            repositoryItemTextEdit1.Mask.PlaceHolder = ((char)resources.GetObject("repositoryItemTextEdit1.Mask.PlaceHolder"));
            repositoryItemTextEdit1.Mask.SaveLiteral = ((bool)resources.GetObject("repositoryItemTextEdit1.Mask.SaveLiteral"));
            repositoryItemTextEdit1.Mask.ShowPlaceHolders = ((bool)resources.GetObject("repositoryItemTextEdit1.Mask.ShowPlaceHolders"));
            repositoryItemTextEdit1.Mask.UseMaskAsDisplayFormat = ((bool)resources.GetObject("repositoryItemTextEdit1.Mask.UseMaskAsDisplayFormat"));
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // valueDeGridColumn
            // 
            resources.ApplyResources(valueDeGridColumn, "valueDeGridColumn");
            valueDeGridColumn.ColumnEdit = repositoryItemTextEdit2;
            valueDeGridColumn.FieldName = "ValueDE";
            valueDeGridColumn.ImageOptions.ImageIndex = ((int)resources.GetObject("valueDeGridColumn.ImageOptions.ImageIndex"));
            valueDeGridColumn.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("valueDeGridColumn.ImageOptions.SvgImage");
            valueDeGridColumn.Name = "valueDeGridColumn";
            valueDeGridColumn.OptionsColumn.AllowMove = false;
            // 
            // repositoryItemTextEdit2
            // 
            resources.ApplyResources(repositoryItemTextEdit2, "repositoryItemTextEdit2");
            repositoryItemTextEdit2.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("repositoryItemTextEdit2.Mask.AutoComplete"));
            repositoryItemTextEdit2.Mask.BeepOnError = ((bool)resources.GetObject("repositoryItemTextEdit2.Mask.BeepOnError"));
            repositoryItemTextEdit2.Mask.EditMask = resources.GetString("repositoryItemTextEdit2.Mask.EditMask");
            repositoryItemTextEdit2.Mask.IgnoreMaskBlank = ((bool)resources.GetObject("repositoryItemTextEdit2.Mask.IgnoreMaskBlank"));
            repositoryItemTextEdit2.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("repositoryItemTextEdit2.Mask.MaskType"));
            repositoryItemTextEdit2.Mask.PlaceHolder = ((char)resources.GetObject("repositoryItemTextEdit2.Mask.PlaceHolder"));
            repositoryItemTextEdit2.Mask.SaveLiteral = ((bool)resources.GetObject("repositoryItemTextEdit2.Mask.SaveLiteral"));
            repositoryItemTextEdit2.Mask.ShowPlaceHolders = ((bool)resources.GetObject("repositoryItemTextEdit2.Mask.ShowPlaceHolders"));
            repositoryItemTextEdit2.Mask.UseMaskAsDisplayFormat = ((bool)resources.GetObject("repositoryItemTextEdit2.Mask.UseMaskAsDisplayFormat"));
            repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // labelControl2
            // 
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.AllowHtmlString = true;
            labelControl2.Appearance.Font = ((System.Drawing.Font)resources.GetObject("labelControl2.Appearance.Font"));
            labelControl2.Appearance.FontSizeDelta = ((int)resources.GetObject("labelControl2.Appearance.FontSizeDelta"));
            labelControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("labelControl2.Appearance.FontStyleDelta"));
            labelControl2.Appearance.ForeColor = ((System.Drawing.Color)resources.GetObject("labelControl2.Appearance.ForeColor"));
            labelControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("labelControl2.Appearance.GradientMode"));
            labelControl2.Appearance.Image = ((System.Drawing.Image)resources.GetObject("labelControl2.Appearance.Image"));
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Appearance.Options.UseForeColor = true;
            labelControl2.HtmlImages = htmlImages;
            labelControl2.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            labelControl2.Name = "labelControl2";
            // 
            // htmlImages
            // 
            htmlImages.ImageSize = new System.Drawing.Size(16, 16);
            htmlImages.Add("information", ExtendedControlsLibrary.Skinning.SemanticIcons.Get("information").Clone());
            // 
            // OKButton
            // 
            resources.ApplyResources(OKButton, "OKButton");
            OKButton.Appearance.Font = ((System.Drawing.Font)resources.GetObject("OKButton.Appearance.Font"));
            OKButton.Appearance.FontSizeDelta = ((int)resources.GetObject("OKButton.Appearance.FontSizeDelta"));
            OKButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("OKButton.Appearance.FontStyleDelta"));
            OKButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("OKButton.Appearance.GradientMode"));
            OKButton.Appearance.Image = ((System.Drawing.Image)resources.GetObject("OKButton.Appearance.Image"));
            OKButton.Appearance.Options.UseFont = true;
            OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            OKButton.ImageOptions.ImageIndex = ((int)resources.GetObject("OKButton.ImageOptions.ImageIndex"));
            OKButton.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("OKButton.ImageOptions.SvgImage");
            OKButton.Name = "OKButton";
            OKButton.WantDrawFocusRectangle = true;
            OKButton.Click += OKButton_Click;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font"));
            buttonCancel.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta"));
            buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta"));
            buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode"));
            buttonCancel.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image"));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex"));
            buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Controls.Add(labelControl2);
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(OKButton);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // DBStringsEditForm
            // 
            AcceptButton = OKButton;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = ((int)resources.GetObject("DBStringsEditForm.Appearance.FontSizeDelta"));
            Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("DBStringsEditForm.Appearance.FontStyleDelta"));
            Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("DBStringsEditForm.Appearance.GradientMode"));
            Appearance.Image = ((System.Drawing.Image)resources.GetObject("DBStringsEditForm.Appearance.Image"));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DBStringsEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += DBStringsEditForm_Load;
            panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            panelControl1.Padding = new System.Windows.Forms.Padding(16);
            panelControl1.TabIndex = 0;
            stringsGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            stringsGridControl.TabIndex = 0;
            formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            formBottomPanel1.AutoSize = true;
            formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            formBottomPanel1.TabIndex = 1;
            formBottomPanel1.Controls.Add(footerTablePanel);
            footerTablePanel.Name = "footerTablePanel";
            footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            footerTablePanel.AutoSize = true;
            footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
            footerTablePanel.TabIndex = 0;
            footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Controls.Add(labelControl2);
            footerTablePanel.SetRow(labelControl2, 0);
            footerTablePanel.SetColumn(labelControl2, 0);
            labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            labelControl2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            labelControl2.TabIndex = 0;
            labelControl2.MinimumSize = System.Drawing.Size.Empty;
            labelControl2.MaximumSize = System.Drawing.Size.Empty;
            footerTablePanel.SetColumnSpan(labelControl2, 3);
            labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            footerTablePanel.Controls.Add(OKButton);
            footerTablePanel.SetRow(OKButton, 1);
            footerTablePanel.SetColumn(OKButton, 1);
            OKButton.Dock = System.Windows.Forms.DockStyle.Fill;
            OKButton.Margin = new System.Windows.Forms.Padding(3);
            OKButton.TabIndex = 1;
            OKButton.MinimumSize = System.Drawing.Size.Empty;
            OKButton.MaximumSize = System.Drawing.Size.Empty;
            footerTablePanel.Controls.Add(buttonCancel);
            footerTablePanel.SetRow(buttonCancel, 1);
            footerTablePanel.SetColumn(buttonCancel, 2);
            buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            buttonCancel.TabIndex = 2;
            buttonCancel.MinimumSize = System.Drawing.Size.Empty;
            buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            OKButton.AutoSize = true;
            OKButton.MinimumSize = new System.Drawing.Size(75, 28);
            buttonCancel.AutoSize = true;
            buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            MinimumSize = new System.Drawing.Size(680, 500);
            ClientSize = new System.Drawing.Size(800, 560);
            AcceptButton = OKButton;
            CancelButton = buttonCancel;
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)stringsGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)stringsGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit2).EndInit();
            ((System.ComponentModel.ISupportInitialize)htmlImages).EndInit();
            formBottomPanel1.ResumeLayout(false);
            formBottomPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
            ResumeLayout(false);
        }
    }
}
