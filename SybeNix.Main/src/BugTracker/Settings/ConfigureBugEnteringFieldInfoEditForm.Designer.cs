using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;

namespace SybeNix.Main.BugTracker.Settings;

public partial class ConfigureBugEnteringFieldInfoEditForm
{
    private IContainer? components = null;
    private MyPanelControl panel1 = null!;
    private MySimpleButton buttonCancel = null!;
    private MySimpleButton buttonOK = null!;
    private MyLabelControl label3 = null!;
    private MyLabelControl label2 = null!;
    private MyLabelControl label1 = null!;
    private MyCheckEdit readOnlyCheckBox = null!;
    private MyMemoEdit defaultValueTextBox = null!;
    private MyCheckEdit visibleCheckBox = null!;
    private MyLabelControl label4 = null!;
    private MyMemoEdit listValuesTextBox = null!;
    private MyLabelControl label6 = null!;
    private MyLabelControl label5 = null!;
    private MyTextEdit nameTextBox = null!;
    private MyLabelControl label8 = null!;
    private MyLabelControl label7 = null!;
    private MyHyperLinkEdit fillListValuesHyperLinkEdit = null!;
    private MyComboBoxEdit typeComboBox = null!;
    private MyComboBoxEdit fieldComboBox = null!;
    private MySpinEdit lineHeightControl = null!;
    private MyCheckEdit inputRequiredCheckEdit = null!;
    private BarManager barManager = null!;
    private BarDockControl barDockControlTop = null!;
    private BarDockControl barDockControlBottom = null!;
    private BarDockControl barDockControlLeft = null!;
    private BarDockControl barDockControlRight = null!;
    private BarButtonItem buttonMenuImport = null!;
    private BarButtonItem buttonMenuLink = null!;
    private FormBottomPanel formBottomPanel1 = null!;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new ComponentResourceManager(typeof(ConfigureBugEnteringFieldInfoEditForm));
        panel1 = new MyPanelControl();
        lineHeightControl = new MySpinEdit();
        fieldComboBox = new MyComboBoxEdit();
        typeComboBox = new MyComboBoxEdit();
        fillListValuesHyperLinkEdit = new MyHyperLinkEdit();
        nameTextBox = new MyTextEdit();
        listValuesTextBox = new MyMemoEdit();
        defaultValueTextBox = new MyMemoEdit();
        label1 = new MyLabelControl();
        inputRequiredCheckEdit = new MyCheckEdit();
        visibleCheckBox = new MyCheckEdit();
        label7 = new MyLabelControl();
        readOnlyCheckBox = new MyCheckEdit();
        label8 = new MyLabelControl();
        label2 = new MyLabelControl();
        label4 = new MyLabelControl();
        label6 = new MyLabelControl();
        label3 = new MyLabelControl();
        label5 = new MyLabelControl();
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        barManager = new BarManager(components);
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        buttonMenuImport = new BarButtonItem();
        buttonMenuLink = new BarButtonItem();
        formBottomPanel1 = new FormBottomPanel();
        ((ISupportInitialize)panel1).BeginInit();
        panel1.SuspendLayout();
        ((ISupportInitialize)lineHeightControl.Properties).BeginInit();
        ((ISupportInitialize)fieldComboBox.Properties).BeginInit();
        ((ISupportInitialize)typeComboBox.Properties).BeginInit();
        ((ISupportInitialize)fillListValuesHyperLinkEdit.Properties).BeginInit();
        ((ISupportInitialize)nameTextBox.Properties).BeginInit();
        ((ISupportInitialize)listValuesTextBox.Properties).BeginInit();
        ((ISupportInitialize)defaultValueTextBox.Properties).BeginInit();
        ((ISupportInitialize)inputRequiredCheckEdit.Properties).BeginInit();
        ((ISupportInitialize)visibleCheckBox.Properties).BeginInit();
        ((ISupportInitialize)readOnlyCheckBox.Properties).BeginInit();
        ((ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // panel1
        // 
        panel1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panel1.Appearance.BackColor");
        panel1.Appearance.Options.UseBackColor = true;
        panel1.BorderStyle = BorderStyles.NoBorder;
        panel1.Controls.Add(lineHeightControl);
        panel1.Controls.Add(fieldComboBox);
        panel1.Controls.Add(typeComboBox);
        panel1.Controls.Add(fillListValuesHyperLinkEdit);
        panel1.Controls.Add(nameTextBox);
        panel1.Controls.Add(listValuesTextBox);
        panel1.Controls.Add(defaultValueTextBox);
        panel1.Controls.Add(label1);
        panel1.Controls.Add(inputRequiredCheckEdit);
        panel1.Controls.Add(visibleCheckBox);
        panel1.Controls.Add(label7);
        panel1.Controls.Add(readOnlyCheckBox);
        panel1.Controls.Add(label8);
        panel1.Controls.Add(label2);
        panel1.Controls.Add(label4);
        panel1.Controls.Add(label6);
        panel1.Controls.Add(label3);
        panel1.Controls.Add(label5);
        resources.ApplyResources(panel1, "panel1");
        panel1.Name = "panel1";
        // 
        // lineHeightControl
        // 
        resources.ApplyResources(lineHeightControl, "lineHeightControl");
        lineHeightControl.Name = "lineHeightControl";
        lineHeightControl.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("lineHeightControl.Properties.Appearance.Font");
        lineHeightControl.Properties.Appearance.Options.UseFont = true;
        lineHeightControl.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
        lineHeightControl.Properties.IsFloatValue = false;
        lineHeightControl.Properties.Mask.EditMask = resources.GetString("lineHeightControl.Properties.Mask.EditMask");
        lineHeightControl.Properties.MaxValue = new decimal(new int[] { 10, 0, 0, 0 });
        lineHeightControl.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
        lineHeightControl.Properties.NullValuePrompt = resources.GetString("lineHeightControl.Properties.NullValuePrompt");
        lineHeightControl.Properties.ValueChanged += lineHeightControl_ValueChanged;
        // 
        // fieldComboBox
        // 
        resources.ApplyResources(fieldComboBox, "fieldComboBox");
        fieldComboBox.Name = "fieldComboBox";
        fieldComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("fieldComboBox.Properties.Appearance.Font");
        fieldComboBox.Properties.Appearance.Options.UseFont = true;
        fieldComboBox.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("fieldComboBox.Properties.Buttons")) });
        fieldComboBox.Properties.DropDownRows = 14;
        fieldComboBox.Properties.NullValuePrompt = resources.GetString("fieldComboBox.Properties.NullValuePrompt");
        fieldComboBox.SelectedIndexChanged += fieldTextBox_TextChanged;
        fieldComboBox.TextChanged += fieldTextBox_TextChanged;
        // 
        // typeComboBox
        // 
        resources.ApplyResources(typeComboBox, "typeComboBox");
        typeComboBox.Name = "typeComboBox";
        typeComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("typeComboBox.Properties.Appearance.Font");
        typeComboBox.Properties.Appearance.Options.UseFont = true;
        typeComboBox.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("typeComboBox.Properties.Buttons")) });
        typeComboBox.Properties.DropDownRows = 14;
        typeComboBox.Properties.NullValuePrompt = resources.GetString("typeComboBox.Properties.NullValuePrompt");
        typeComboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        typeComboBox.SelectedIndexChanged += typeComboBox_SelectedIndexChanged;
        // 
        // fillListValuesHyperLinkEdit
        // 
        fillListValuesHyperLinkEdit.AllowAutoWidth = true;
        resources.ApplyResources(fillListValuesHyperLinkEdit, "fillListValuesHyperLinkEdit");
        fillListValuesHyperLinkEdit.CausesValidation = false;
        fillListValuesHyperLinkEdit.Name = "fillListValuesHyperLinkEdit";
        fillListValuesHyperLinkEdit.Properties.AllowFocused = false;
        fillListValuesHyperLinkEdit.Properties.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("fillListValuesHyperLinkEdit.Properties.Appearance.BackColor");
        fillListValuesHyperLinkEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("fillListValuesHyperLinkEdit.Properties.Appearance.Font");
        fillListValuesHyperLinkEdit.Properties.Appearance.Options.UseBackColor = true;
        fillListValuesHyperLinkEdit.Properties.Appearance.Options.UseFont = true;
        fillListValuesHyperLinkEdit.Properties.BorderStyle = BorderStyles.NoBorder;
        fillListValuesHyperLinkEdit.Properties.Mask.EditMask = resources.GetString("fillListValuesHyperLinkEdit.Properties.Mask.EditMask");
        fillListValuesHyperLinkEdit.Properties.NullValuePrompt = resources.GetString("fillListValuesHyperLinkEdit.Properties.NullValuePrompt");
        fillListValuesHyperLinkEdit.Properties.ReadOnly = true;
        fillListValuesHyperLinkEdit.OpenLink += fillListValuesHyperLinkEdit_OpenLink;
        // 
        // nameTextBox
        // 
        resources.ApplyResources(nameTextBox, "nameTextBox");
        nameTextBox.Bold = false;
        nameTextBox.Name = "nameTextBox";
        nameTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("nameTextBox.Properties.Appearance.Font");
        nameTextBox.Properties.Appearance.Options.UseFont = true;
        nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
        nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
        nameTextBox.TextChanged += nameTextBox_TextChanged;
        // 
        // listValuesTextBox
        // 
        resources.ApplyResources(listValuesTextBox, "listValuesTextBox");
        listValuesTextBox.Name = "listValuesTextBox";
        listValuesTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("listValuesTextBox.Properties.Appearance.Font");
        listValuesTextBox.Properties.Appearance.Options.UseFont = true;
        listValuesTextBox.Properties.NullValuePrompt = resources.GetString("listValuesTextBox.Properties.NullValuePrompt");
        listValuesTextBox.TextChanged += listValuesTextBox_TextChanged;
        // 
        // defaultValueTextBox
        // 
        resources.ApplyResources(defaultValueTextBox, "defaultValueTextBox");
        defaultValueTextBox.Name = "defaultValueTextBox";
        defaultValueTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("defaultValueTextBox.Properties.Appearance.Font");
        defaultValueTextBox.Properties.Appearance.Options.UseFont = true;
        defaultValueTextBox.Properties.NullValuePrompt = resources.GetString("defaultValueTextBox.Properties.NullValuePrompt");
        defaultValueTextBox.TextChanged += defaultValueTextBox_TextChanged;
        // 
        // label1
        // 
        label1.Appearance.Font = (System.Drawing.Font)resources.GetObject("label1.Appearance.Font");
        label1.Appearance.Options.UseFont = true;
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // inputRequiredCheckEdit
        // 
        resources.ApplyResources(inputRequiredCheckEdit, "inputRequiredCheckEdit");
        inputRequiredCheckEdit.Name = "inputRequiredCheckEdit";
        inputRequiredCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("inputRequiredCheckEdit.Properties.Appearance.Font");
        inputRequiredCheckEdit.Properties.Appearance.Options.UseFont = true;
        inputRequiredCheckEdit.Properties.AutoWidth = true;
        inputRequiredCheckEdit.Properties.Caption = resources.GetString("inputRequiredCheckEdit.Properties.Caption");
        inputRequiredCheckEdit.CheckedChanged += inputRequiredCheckEdit_CheckedChanged;
        // 
        // visibleCheckBox
        // 
        resources.ApplyResources(visibleCheckBox, "visibleCheckBox");
        visibleCheckBox.Name = "visibleCheckBox";
        visibleCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("visibleCheckBox.Properties.Appearance.Font");
        visibleCheckBox.Properties.Appearance.Options.UseFont = true;
        visibleCheckBox.Properties.AutoWidth = true;
        visibleCheckBox.Properties.Caption = resources.GetString("visibleCheckBox.Properties.Caption");
        visibleCheckBox.CheckedChanged += visibleCheckBox_CheckedChanged;
        // 
        // label7
        // 
        label7.Appearance.Font = (System.Drawing.Font)resources.GetObject("label7.Appearance.Font");
        label7.Appearance.Options.UseFont = true;
        resources.ApplyResources(label7, "label7");
        label7.Name = "label7";
        // 
        // readOnlyCheckBox
        // 
        resources.ApplyResources(readOnlyCheckBox, "readOnlyCheckBox");
        readOnlyCheckBox.Name = "readOnlyCheckBox";
        readOnlyCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("readOnlyCheckBox.Properties.Appearance.Font");
        readOnlyCheckBox.Properties.Appearance.Options.UseFont = true;
        readOnlyCheckBox.Properties.AutoWidth = true;
        readOnlyCheckBox.Properties.Caption = resources.GetString("readOnlyCheckBox.Properties.Caption");
        readOnlyCheckBox.CheckedChanged += readOnlyCheckBox_CheckedChanged;
        // 
        // label8
        // 
        label8.Appearance.Font = (System.Drawing.Font)resources.GetObject("label8.Appearance.Font");
        label8.Appearance.Options.UseFont = true;
        resources.ApplyResources(label8, "label8");
        label8.Name = "label8";
        // 
        // label2
        // 
        label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
        label2.Appearance.Options.UseFont = true;
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // label4
        // 
        label4.Appearance.Font = (System.Drawing.Font)resources.GetObject("label4.Appearance.Font");
        label4.Appearance.Options.UseFont = true;
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        // 
        // label6
        // 
        label6.Appearance.Font = (System.Drawing.Font)resources.GetObject("label6.Appearance.Font");
        label6.Appearance.ForeColor = (System.Drawing.Color)resources.GetObject("label6.Appearance.ForeColor");
        label6.Appearance.Options.UseFont = true;
        label6.Appearance.Options.UseForeColor = true;
        resources.ApplyResources(label6, "label6");
        label6.Name = "label6";
        // 
        // label3
        // 
        label3.Appearance.Font = (System.Drawing.Font)resources.GetObject("label3.Appearance.Font");
        label3.Appearance.Options.UseFont = true;
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // label5
        // 
        label5.Appearance.Font = (System.Drawing.Font)resources.GetObject("label5.Appearance.Font");
        label5.Appearance.Options.UseFont = true;
        resources.ApplyResources(label5, "label5");
        label5.Name = "label5";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new BarItem[] { buttonMenuImport, buttonMenuLink });
        barManager.MaxItemId = 2;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Manager = barManager;
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Manager = barManager;
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Manager = barManager;
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Manager = barManager;
        // 
        // buttonMenuImport
        // 
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // ConfigureBugEnteringFieldInfoEditForm
        // 
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(panel1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ConfigureBugEnteringFieldInfoEditForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosed += TestResultFieldInfoEditForm_FormClosed;
        Load += TestResultFieldInfoEditForm_Load;
        ((ISupportInitialize)panel1).EndInit();
        panel1.ResumeLayout(false);
        panel1.PerformLayout();
        ((ISupportInitialize)lineHeightControl.Properties).EndInit();
        ((ISupportInitialize)fieldComboBox.Properties).EndInit();
        ((ISupportInitialize)typeComboBox.Properties).EndInit();
        ((ISupportInitialize)fillListValuesHyperLinkEdit.Properties).EndInit();
        ((ISupportInitialize)nameTextBox.Properties).EndInit();
        ((ISupportInitialize)listValuesTextBox.Properties).EndInit();
        ((ISupportInitialize)defaultValueTextBox.Properties).EndInit();
        ((ISupportInitialize)inputRequiredCheckEdit.Properties).EndInit();
        ((ISupportInitialize)visibleCheckBox.Properties).EndInit();
        ((ISupportInitialize)readOnlyCheckBox.Properties).EndInit();
        ((ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
