namespace SybeNix.Main.EMail
{
    partial class EMailTextEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.Utils.Layout.TablePanel templateEditorTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit NameControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit SubjectControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit ContentControl;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton OKButton;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        //------------------------------------------------------------------
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EMailTextEditForm));
            NameControl = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            SubjectControl = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            ContentControl = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            OKButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)NameControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)SubjectControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ContentControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // NameControl
            // 
            resources.ApplyResources(NameControl, "NameControl");
            NameControl.Bold = false;
            NameControl.Name = "NameControl";
            NameControl.Properties.AccessibleDescription = resources.GetString("NameControl.Properties.AccessibleDescription");
            NameControl.Properties.AccessibleName = resources.GetString("NameControl.Properties.AccessibleName");
            NameControl.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("NameControl.Properties.Appearance.Font");
            NameControl.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("NameControl.Properties.Appearance.FontSizeDelta");
            NameControl.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("NameControl.Properties.Appearance.FontStyleDelta");
            NameControl.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("NameControl.Properties.Appearance.GradientMode");
            NameControl.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("NameControl.Properties.Appearance.Image");
            NameControl.Properties.Appearance.Options.UseFont = true;
            NameControl.Properties.AutoHeight = (bool)resources.GetObject("NameControl.Properties.AutoHeight");
            NameControl.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("NameControl.Properties.Mask.AutoComplete");
            NameControl.Properties.Mask.BeepOnError = (bool)resources.GetObject("NameControl.Properties.Mask.BeepOnError");
            NameControl.Properties.Mask.EditMask = resources.GetString("NameControl.Properties.Mask.EditMask");
            NameControl.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("NameControl.Properties.Mask.IgnoreMaskBlank");
            NameControl.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("NameControl.Properties.Mask.MaskType");
            NameControl.Properties.Mask.PlaceHolder = (char)resources.GetObject("NameControl.Properties.Mask.PlaceHolder");
            NameControl.Properties.Mask.SaveLiteral = (bool)resources.GetObject("NameControl.Properties.Mask.SaveLiteral");
            NameControl.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("NameControl.Properties.Mask.ShowPlaceHolders");
            NameControl.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("NameControl.Properties.Mask.UseMaskAsDisplayFormat");
            NameControl.Properties.NullValuePrompt = resources.GetString("NameControl.Properties.NullValuePrompt");
            NameControl.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("NameControl.Properties.NullValuePromptShowForEmptyValue");
            NameControl.EditValueChanged += NameControl_EditValueChanged;
            NameControl.Validating += NameControl_Validating;
            // 
            // labelControl1
            // 
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl1.Appearance.Font");
            labelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("labelControl1.Appearance.FontSizeDelta");
            labelControl1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("labelControl1.Appearance.FontStyleDelta");
            labelControl1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("labelControl1.Appearance.GradientMode");
            labelControl1.Appearance.Image = (System.Drawing.Image)resources.GetObject("labelControl1.Appearance.Image");
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl2.Appearance.Font");
            labelControl2.Appearance.FontSizeDelta = (int)resources.GetObject("labelControl2.Appearance.FontSizeDelta");
            labelControl2.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("labelControl2.Appearance.FontStyleDelta");
            labelControl2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("labelControl2.Appearance.GradientMode");
            labelControl2.Appearance.Image = (System.Drawing.Image)resources.GetObject("labelControl2.Appearance.Image");
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Name = "labelControl2";
            // 
            // SubjectControl
            // 
            resources.ApplyResources(SubjectControl, "SubjectControl");
            SubjectControl.Bold = false;
            SubjectControl.Name = "SubjectControl";
            SubjectControl.Properties.AccessibleDescription = resources.GetString("SubjectControl.Properties.AccessibleDescription");
            SubjectControl.Properties.AccessibleName = resources.GetString("SubjectControl.Properties.AccessibleName");
            SubjectControl.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("SubjectControl.Properties.Appearance.Font");
            SubjectControl.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("SubjectControl.Properties.Appearance.FontSizeDelta");
            SubjectControl.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("SubjectControl.Properties.Appearance.FontStyleDelta");
            SubjectControl.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("SubjectControl.Properties.Appearance.GradientMode");
            SubjectControl.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("SubjectControl.Properties.Appearance.Image");
            SubjectControl.Properties.Appearance.Options.UseFont = true;
            SubjectControl.Properties.AutoHeight = (bool)resources.GetObject("SubjectControl.Properties.AutoHeight");
            SubjectControl.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("SubjectControl.Properties.Mask.AutoComplete");
            SubjectControl.Properties.Mask.BeepOnError = (bool)resources.GetObject("SubjectControl.Properties.Mask.BeepOnError");
            SubjectControl.Properties.Mask.EditMask = resources.GetString("SubjectControl.Properties.Mask.EditMask");
            SubjectControl.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("SubjectControl.Properties.Mask.IgnoreMaskBlank");
            SubjectControl.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("SubjectControl.Properties.Mask.MaskType");
            SubjectControl.Properties.Mask.PlaceHolder = (char)resources.GetObject("SubjectControl.Properties.Mask.PlaceHolder");
            SubjectControl.Properties.Mask.SaveLiteral = (bool)resources.GetObject("SubjectControl.Properties.Mask.SaveLiteral");
            SubjectControl.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("SubjectControl.Properties.Mask.ShowPlaceHolders");
            SubjectControl.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("SubjectControl.Properties.Mask.UseMaskAsDisplayFormat");
            SubjectControl.Properties.NullValuePrompt = resources.GetString("SubjectControl.Properties.NullValuePrompt");
            SubjectControl.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("SubjectControl.Properties.NullValuePromptShowForEmptyValue");
            SubjectControl.EditValueChanged += SubjectControl_EditValueChanged;
            // 
            // labelControl3
            // 
            resources.ApplyResources(labelControl3, "labelControl3");
            labelControl3.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl3.Appearance.Font");
            labelControl3.Appearance.FontSizeDelta = (int)resources.GetObject("labelControl3.Appearance.FontSizeDelta");
            labelControl3.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("labelControl3.Appearance.FontStyleDelta");
            labelControl3.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("labelControl3.Appearance.GradientMode");
            labelControl3.Appearance.Image = (System.Drawing.Image)resources.GetObject("labelControl3.Appearance.Image");
            labelControl3.Appearance.Options.UseFont = true;
            labelControl3.Name = "labelControl3";
            // 
            // ContentControl
            // 
            resources.ApplyResources(ContentControl, "ContentControl");
            ContentControl.Name = "ContentControl";
            ContentControl.Properties.AccessibleDescription = resources.GetString("ContentControl.Properties.AccessibleDescription");
            ContentControl.Properties.AccessibleName = resources.GetString("ContentControl.Properties.AccessibleName");
            ContentControl.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("ContentControl.Properties.Appearance.Font");
            ContentControl.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("ContentControl.Properties.Appearance.FontSizeDelta");
            ContentControl.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ContentControl.Properties.Appearance.FontStyleDelta");
            ContentControl.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ContentControl.Properties.Appearance.GradientMode");
            ContentControl.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("ContentControl.Properties.Appearance.Image");
            ContentControl.Properties.Appearance.Options.UseFont = true;
            ContentControl.Properties.NullValuePrompt = resources.GetString("ContentControl.Properties.NullValuePrompt");
            ContentControl.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("ContentControl.Properties.NullValuePromptShowForEmptyValue");
            ContentControl.EditValueChanged += ContentControl_EditValueChanged;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
            buttonCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
            buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
            buttonCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
            buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // OKButton
            // 
            resources.ApplyResources(OKButton, "OKButton");
            OKButton.Appearance.Font = (System.Drawing.Font)resources.GetObject("OKButton.Appearance.Font");
            OKButton.Appearance.FontSizeDelta = (int)resources.GetObject("OKButton.Appearance.FontSizeDelta");
            OKButton.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("OKButton.Appearance.FontStyleDelta");
            OKButton.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("OKButton.Appearance.GradientMode");
            OKButton.Appearance.Image = (System.Drawing.Image)resources.GetObject("OKButton.Appearance.Image");
            OKButton.Appearance.Options.UseFont = true;
            OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            OKButton.ImageOptions.ImageIndex = (int)resources.GetObject("OKButton.ImageOptions.ImageIndex");
            OKButton.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("OKButton.ImageOptions.SvgImage");
            OKButton.Name = "OKButton";
            OKButton.WantDrawFocusRectangle = true;
            OKButton.Click += OKButton_Click;
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
            panelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("panelControl1.Appearance.FontSizeDelta");
            panelControl1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("panelControl1.Appearance.FontStyleDelta");
            panelControl1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("panelControl1.Appearance.GradientMode");
            panelControl1.Appearance.Image = (System.Drawing.Image)resources.GetObject("panelControl1.Appearance.Image");
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(labelControl1);
            panelControl1.Controls.Add(NameControl);
            panelControl1.Controls.Add(SubjectControl);
            panelControl1.Controls.Add(ContentControl);
            panelControl1.Controls.Add(labelControl2);
            panelControl1.Controls.Add(labelControl3);
            panelControl1.Name = "panelControl1";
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
                                              buttonMenuImport,
                                              buttonMenuLink
                                          });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
            barDockControlTop.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
            barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
            barDockControlTop.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image");
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
            barDockControlBottom.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
            barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
            barDockControlBottom.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image");
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
            barDockControlLeft.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
            barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
            barDockControlLeft.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image");
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
            barDockControlRight.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
            barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
            barDockControlRight.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image");
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
            buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
            buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(OKButton);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // EMailTextEditForm
            // 
            AcceptButton = OKButton;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = (int)resources.GetObject("EMailTextEditForm.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("EMailTextEditForm.Appearance.FontStyleDelta");
            Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("EMailTextEditForm.Appearance.GradientMode");
            Appearance.Image = (System.Drawing.Image)resources.GetObject("EMailTextEditForm.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = false;
            Name = "EMailTextEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += EMailTextEditForm_FormClosing;
            Load += EMailTextEditForm_Load;
            Shown += EMailTextEditForm_Shown;
            ((System.ComponentModel.ISupportInitialize)NameControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)SubjectControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)ContentControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private void InitializeTemplateEditorLayout()
        {
            panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            templateEditorTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "templateEditorTablePanel",
                Dock = System.Windows.Forms.DockStyle.Fill,
                Padding = new System.Windows.Forms.Padding(16),
                Margin = System.Windows.Forms.Padding.Empty
            };
            panelControl1.Controls.Add(templateEditorTablePanel);

            Helper.Layout.DialogTableLayout.BuildLabelFieldGrid(
                templateEditorTablePanel,
                [
                    (labelControl1, NameControl, 12),
                    (labelControl2, SubjectControl, 12),
                    (labelControl3, ContentControl, 0)
                ],
                0.4);
            templateEditorTablePanel.Rows[2].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.Relative;
            templateEditorTablePanel.Rows[2].Height = 100;

            templateEditorTablePanel.BringToFront();

            Helper.Layout.DialogTableLayout.AddFooter(this, formBottomPanel1, OKButton, buttonCancel, true,
                typeof(EMailTextEditForm));

            templateEditorTablePanel.Layout += (_, _) => QueueTemplateMinimum();
            UpdateTemplateEditorMinimumSize();
        }

        private bool _templateMinimumQueued;

        private void QueueTemplateMinimum()
        {
            if (_templateMinimumQueued || !IsHandleCreated || IsDisposed)
            {
                return;
            }

            _templateMinimumQueued = true;
            BeginInvoke(() =>
            {
                _templateMinimumQueued = false;
                UpdateTemplateEditorMinimumSize();
            });
        }

        private void UpdateTemplateEditorMinimumSize()
        {
            int rest = templateEditorTablePanel.Height - ContentControl.Height;

            Helper.Layout.DialogMinimum.Fit(this, typeof(EMailTextEditForm), new(473, 348),
                rest + ContentControl.Font.Height * 4 + LogicalToDeviceUnits(12) + formBottomPanel1.Height, 0);
        }

        protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateTemplateEditorMinimumSize();
        }
    }
}
