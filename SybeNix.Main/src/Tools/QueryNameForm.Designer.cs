using System.ComponentModel;
using DevExpress.Utils.Layout;

namespace SybeNix.Main.Tools;

partial class QueryNameForm
{
    private IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryNameForm));
        panel1 = new DevExpress.Utils.Layout.TablePanel();
        nameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
        panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)nameTextBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();
        footerTablePanel.SuspendLayout();
        SuspendLayout();
        // 
        // panel1
        // 
        resources.ApplyResources(panel1, "panel1");
        panel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(TablePanelEntityStyle.Relative, 100F) });
        panel1.Controls.Add(nameTextBox);
        panel1.Dock = DockStyle.Fill;
        panel1.Name = "panel1";
        panel1.Padding = new Padding(12);
        panel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(TablePanelEntityStyle.Relative, 100F) });
        panel1.SetColumn(nameTextBox, 0);
        // 
        // nameTextBox
        // 
        resources.ApplyResources(nameTextBox, "nameTextBox");
        nameTextBox.MinimumSize = Size.Empty;
        nameTextBox.MaximumSize = Size.Empty;
        nameTextBox.Bold = false;
        nameTextBox.Dock = DockStyle.Top;
        nameTextBox.Margin = new Padding(0);
        nameTextBox.Name = "nameTextBox";
        nameTextBox.Properties.AccessibleDescription = resources.GetString("nameTextBox.Properties.AccessibleDescription");
        nameTextBox.Properties.AccessibleName = resources.GetString("nameTextBox.Properties.AccessibleName");
        nameTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("nameTextBox.Properties.Appearance.FontSizeDelta");
        nameTextBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("nameTextBox.Properties.Appearance.FontStyleDelta");
        nameTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("nameTextBox.Properties.Appearance.GradientMode");
        nameTextBox.Properties.Appearance.Image = (Image)resources.GetObject("nameTextBox.Properties.Appearance.Image");
        nameTextBox.Properties.Appearance.Options.UseFont = true;
        nameTextBox.Properties.AutoHeight = true;
        nameTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("nameTextBox.Properties.Mask.AutoComplete");
        nameTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("nameTextBox.Properties.Mask.BeepOnError");
        nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
        nameTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("nameTextBox.Properties.Mask.IgnoreMaskBlank");
        nameTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("nameTextBox.Properties.Mask.MaskType");
        nameTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("nameTextBox.Properties.Mask.PlaceHolder");
        nameTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("nameTextBox.Properties.Mask.SaveLiteral");
        nameTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("nameTextBox.Properties.Mask.ShowPlaceHolders");
        nameTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("nameTextBox.Properties.Mask.UseMaskAsDisplayFormat");
        nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
        nameTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("nameTextBox.Properties.NullValuePromptShowForEmptyValue");
        panel1.SetRow(nameTextBox, 0);
        nameTextBox.TextChanged += nameTextBox_TextChanged;
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.AutoSize = true;
        buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
        buttonCancel.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
        buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
        buttonCancel.Appearance.Image = (Image)resources.GetObject("buttonCancel.Appearance.Image");
        buttonCancel.Appearance.Options.UseFont = true;
        footerTablePanel.SetColumn(buttonCancel, 2);
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Dock = DockStyle.Fill;
        buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
        buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
        buttonCancel.Margin = new Padding(0);
        buttonCancel.MinimumSize = new Size(75, 28);
        buttonCancel.Name = "buttonCancel";
        footerTablePanel.SetRow(buttonCancel, 0);
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.AutoSize = true;
        buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
        buttonOK.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
        buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
        buttonOK.Appearance.Image = (Image)resources.GetObject("buttonOK.Appearance.Image");
        buttonOK.Appearance.Options.UseFont = true;
        footerTablePanel.SetColumn(buttonOK, 1);
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Dock = DockStyle.Fill;
        buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
        buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
        buttonOK.Margin = new Padding(0, 0, 6, 0);
        buttonOK.MinimumSize = new Size(75, 28);
        buttonOK.Name = "buttonOK";
        footerTablePanel.SetRow(buttonOK, 0);
        buttonOK.WantDrawFocusRectangle = true;
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
        barManager.MaxItemId = 2;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
        barDockControlTop.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
        barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
        barDockControlTop.Appearance.Image = (Image)resources.GetObject("barDockControlTop.Appearance.Image");
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Manager = barManager;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
        barDockControlBottom.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
        barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
        barDockControlBottom.Appearance.Image = (Image)resources.GetObject("barDockControlBottom.Appearance.Image");
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Manager = barManager;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
        barDockControlLeft.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
        barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
        barDockControlLeft.Appearance.Image = (Image)resources.GetObject("barDockControlLeft.Appearance.Image");
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Manager = barManager;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
        barDockControlRight.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
        barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
        barDockControlRight.Appearance.Image = (Image)resources.GetObject("barDockControlRight.Appearance.Image");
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
        formBottomPanel1.Controls.Add(footerTablePanel);
        formBottomPanel1.Name = "formBottomPanel1";
        formBottomPanel1.Padding = new Padding(12);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        // 
        // footerTablePanel
        // 
        footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        footerTablePanel.Appearance.Options.UseBackColor = true;
        footerTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(TablePanelEntityStyle.Relative, 100F), new DevExpress.Utils.Layout.TablePanelColumn(TablePanelEntityStyle.Absolute, 75F), new DevExpress.Utils.Layout.TablePanelColumn(TablePanelEntityStyle.Absolute, 75F) });
        footerTablePanel.Controls.Add(buttonOK);
        footerTablePanel.Controls.Add(buttonCancel);
        footerTablePanel.Dock = DockStyle.Top;
        footerTablePanel.AutoSize = true;
        footerTablePanel.AutoSizeDefaultTableElementLength = 0;
        footerTablePanel.Location = new Point(12, 12);
        footerTablePanel.Name = "footerTablePanel";
        footerTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(TablePanelEntityStyle.Absolute, 1F) });
        footerTablePanel.Size = new Size(338, 34);
        footerTablePanel.TabIndex = 0;
        // 
        // QueryNameForm
        // 
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        Appearance.FontSizeDelta = (int)resources.GetObject("QueryNameForm.Appearance.FontSizeDelta");
        Appearance.FontStyleDelta = (FontStyle)resources.GetObject("QueryNameForm.Appearance.FontStyleDelta");
        Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("QueryNameForm.Appearance.GradientMode");
        Appearance.Image = (Image)resources.GetObject("QueryNameForm.Appearance.Image");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(panel1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "QueryNameForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += QueryNameForm_FormClosing;
        Load += QueryNameForm_Load;
        Shown += QueryNameForm_Shown;
        ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
        panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)nameTextBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
        footerTablePanel.ResumeLayout(false);
        footerTablePanel.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
