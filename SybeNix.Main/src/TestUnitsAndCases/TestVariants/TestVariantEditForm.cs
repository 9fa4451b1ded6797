/*
 * A WinForms dialog that edits a test variant's name and its ordered list of values, with one
 * value per non-blank line of a memo box. The caller passes the variant to Initialize before the
 * form loads. Load then restores the saved size, fills the controls from the variant and enables
 * OK only while both boxes hold non-blank text. On OK, checkForm rejects duplicate lines and
 * guards against values that would be dropped; FillControlsToItem then writes the name and matches
 * values to lines by position. After InitializeComponent, a table-panel layout is built, and label
 * heights and the form's minimum size are recomputed whenever text, font, DPI or size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Dialog for one TestVariant; the variant must be supplied through Initialize before the form
    /// is shown.
    /// </summary>
    public class TestVariantEditForm : ExtendedFormBase
    {
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxName;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit valuesTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;

        /// <summary>
        /// Set only by Initialize and read by every fill, check and store step, so it must be
        /// non-null before Load runs.
        /// </summary>
        private TestVariant _variant;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        /// <summary>
        /// Reentrancy guard: changing a label's MinimumSize can relayout the table and raise
        /// SizeChanged, which calls FitVariantLabels again.
        /// </summary>
        private bool _fittingVariantLabels;
        /// <summary>
        /// True while one deferred refit is posted, so a burst of text or font changes queues at
        /// most one BeginInvoke.
        /// </summary>
        private bool _variantRefitQueued;

        public TestVariantEditForm()
        {
            InitializeComponent();
            InitializeVariantEditorLayout();
        }

        /// <summary>
        /// Splits on CR and LF separately and drops empty entries, so "a\r\n\r\n b " gives ["a",
        /// "b"]. Each access re-splits the current text, and an index here is the value's
        /// OrderPosition.
        /// </summary>
        private string[] lines
        {
            get
            {
                return valuesTextBox.Text.Split(new [] { '\r', '\n' }, 
                    StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Stores the reference only; no controls are touched until Load.
        /// </summary>
        public void Initialize(TestVariant variant)
        {
            _variant = variant;
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Trim makes whitespace-only or newline-only text count as empty, which keeps OK
            // disabled.
            buttonOK.Enabled =
                 !(string.IsNullOrEmpty(textBoxName.Text.Trim()) ||
                  string.IsNullOrEmpty(valuesTextBox.Text.Trim()));
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // The variant is bound to the information property grid only when the base check
            // returns true.
            if (CheckHideInformationTabPage(informationTabPage))
            {
                BindInformationsToPropertyGrid(_variant, extendedPropertyGridControl1);
            }
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();


            textBoxName.Text = _variant.Name;

            // Values are shown in collection order, one per line, which is the positional order
            // FillControlsToItem later matches lines against.
            valuesTextBox.Text =
                string.Join(Environment.NewLine, ReadVariantValues()
                    .Select(value => value.Name));
        }

        #region handlers

        /// <summary>
        /// Handles layout first and data second: size restore and minimum size, then lists,
        /// controls and the OK state.
        /// </summary>
        private void testVariantEditForm_Load(object sender, EventArgs e)
        {
            // Cleared so RestoreState can apply a saved size smaller than the current minimum;
            // UpdateVariantEditorMinimum sets it again afterwards.
            MinimumSize = Size.Empty;
            var clientBeforeRestore = ClientSize;
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
            // A changed client size is the only signal that a saved state was applied; if nothing
            // was restored, the dialog is centred on its parent instead.
            var sizeRestored = ClientSize != clientBeforeRestore;
            Helper.Layout.DialogTableLayout.ApplyOriginalClient(this, typeof(TestVariantEditForm),
                new Size(563, 478), sizeRestored, ClientSize);
            if (!sizeRestored) CenterToParent();
            UpdateVariantEditorMinimum();

            InitiallyFillLists();
            FillItemToControls();
            UpdateUI();
        }

        private void testVariantEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
        }

        /// <summary>
        /// buttonOK has DialogResult.OK, so clicking it would close the dialog; setting None on a
        /// failed check keeps the dialog open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (checkForm())
            {
                FillControlsToItem();
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.None;
            }
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void valuesTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void TestVariantEditForm_Shown(object sender, EventArgs e)
        {
            textBoxName.Focus();
        }

        #endregion

        private Helper.ExtendedControl.ExtendedPropertyGridControl extendedPropertyGridControl1;
        private DevExpress.Utils.Layout.TablePanel variantEditorTablePanel;

        /// <summary>
        /// Disposes the designer container, which owns barManager.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestVariantEditForm));
            valuesTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            textBoxName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            extendedPropertyGridControl1 = new Helper.ExtendedControl.ExtendedPropertyGridControl();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)valuesTextBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)textBoxName.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // valuesTextBox
            // 
            resources.ApplyResources(valuesTextBox, "valuesTextBox");
            valuesTextBox.Name = "valuesTextBox";
            valuesTextBox.Properties.AccessibleDescription = resources.GetString("valuesTextBox.Properties.AccessibleDescription");
            valuesTextBox.Properties.AccessibleName = resources.GetString("valuesTextBox.Properties.AccessibleName");
            valuesTextBox.Properties.Appearance.Font = (Font)resources.GetObject("valuesTextBox.Properties.Appearance.Font");
            valuesTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("valuesTextBox.Properties.Appearance.FontSizeDelta");
            valuesTextBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("valuesTextBox.Properties.Appearance.FontStyleDelta");
            valuesTextBox.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("valuesTextBox.Properties.Appearance.GradientMode");
            valuesTextBox.Properties.Appearance.Image = (Image)resources.GetObject("valuesTextBox.Properties.Appearance.Image");
            valuesTextBox.Properties.Appearance.Options.UseFont = true;
            valuesTextBox.Properties.NullValuePrompt = resources.GetString("valuesTextBox.Properties.NullValuePrompt");
            valuesTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("valuesTextBox.Properties.NullValuePromptShowForEmptyValue");
            valuesTextBox.TextChanged += valuesTextBox_TextChanged;
            // 
            // textBoxName
            // 
            resources.ApplyResources(textBoxName, "textBoxName");
            textBoxName.Bold = false;
            textBoxName.Name = "textBoxName";
            textBoxName.Properties.AccessibleDescription = resources.GetString("textBoxName.Properties.AccessibleDescription");
            textBoxName.Properties.AccessibleName = resources.GetString("textBoxName.Properties.AccessibleName");
            textBoxName.Properties.Appearance.Font = (Font)resources.GetObject("textBoxName.Properties.Appearance.Font");
            textBoxName.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("textBoxName.Properties.Appearance.FontSizeDelta");
            textBoxName.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("textBoxName.Properties.Appearance.FontStyleDelta");
            textBoxName.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("textBoxName.Properties.Appearance.GradientMode");
            textBoxName.Properties.Appearance.Image = (Image)resources.GetObject("textBoxName.Properties.Appearance.Image");
            textBoxName.Properties.Appearance.Options.UseFont = true;
            textBoxName.Properties.AutoHeight = (bool)resources.GetObject("textBoxName.Properties.AutoHeight");
            textBoxName.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("textBoxName.Properties.Mask.AutoComplete");
            textBoxName.Properties.Mask.BeepOnError = (bool)resources.GetObject("textBoxName.Properties.Mask.BeepOnError");
            textBoxName.Properties.Mask.EditMask = resources.GetString("textBoxName.Properties.Mask.EditMask");
            textBoxName.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("textBoxName.Properties.Mask.IgnoreMaskBlank");
            textBoxName.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("textBoxName.Properties.Mask.MaskType");
            textBoxName.Properties.Mask.PlaceHolder = (char)resources.GetObject("textBoxName.Properties.Mask.PlaceHolder");
            textBoxName.Properties.Mask.SaveLiteral = (bool)resources.GetObject("textBoxName.Properties.Mask.SaveLiteral");
            textBoxName.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("textBoxName.Properties.Mask.ShowPlaceHolders");
            textBoxName.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("textBoxName.Properties.Mask.UseMaskAsDisplayFormat");
            textBoxName.Properties.NullValuePrompt = resources.GetString("textBoxName.Properties.NullValuePrompt");
            textBoxName.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("textBoxName.Properties.NullValuePromptShowForEmptyValue");
            textBoxName.TextChanged += textBoxName_TextChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
            label1.Appearance.FontSizeDelta = (int)resources.GetObject("label1.Appearance.FontSizeDelta");
            label1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label1.Appearance.FontStyleDelta");
            label1.Appearance.ForeColor = (Color)resources.GetObject("label1.Appearance.ForeColor");
            label1.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("label1.Appearance.GradientMode");
            label1.Appearance.Image = (Image)resources.GetObject("label1.Appearance.Image");
            label1.Appearance.Options.UseFont = true;
            label1.Appearance.Options.UseForeColor = true;
            label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Appearance.Font = (Font)resources.GetObject("label3.Appearance.Font");
            label3.Appearance.FontSizeDelta = (int)resources.GetObject("label3.Appearance.FontSizeDelta");
            label3.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label3.Appearance.FontStyleDelta");
            label3.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("label3.Appearance.GradientMode");
            label3.Appearance.Image = (Image)resources.GetObject("label3.Appearance.Image");
            label3.Appearance.Options.UseFont = true;
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
            label2.Appearance.FontSizeDelta = (int)resources.GetObject("label2.Appearance.FontSizeDelta");
            label2.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label2.Appearance.FontStyleDelta");
            label2.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("label2.Appearance.GradientMode");
            label2.Appearance.Image = (Image)resources.GetObject("label2.Appearance.Image");
            label2.Appearance.Options.UseFont = true;
            label2.Name = "label2";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
            buttonCancel.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
            buttonCancel.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
            buttonCancel.Appearance.Image = (Image)resources.GetObject("buttonCancel.Appearance.Image");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
            buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
            buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
            buttonOK.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
            buttonOK.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
            buttonOK.Appearance.Image = (Image)resources.GetObject("buttonOK.Appearance.Image");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
            buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // xtraTabControl1
            // 
            resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
            xtraTabControl1.AppearancePage.Header.Font = (Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
            xtraTabControl1.AppearancePage.Header.FontSizeDelta = (int)resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta");
            xtraTabControl1.AppearancePage.Header.FontStyleDelta = (FontStyle)resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta");
            xtraTabControl1.AppearancePage.Header.GradientMode = (LinearGradientMode)resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode");
            xtraTabControl1.AppearancePage.Header.Image = (Image)resources.GetObject("xtraTabControl1.AppearancePage.Header.Image");
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { xtraTabPage1, informationTabPage });
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
            xtraTabPage1.Controls.Add(label1);
            xtraTabPage1.Controls.Add(valuesTextBox);
            xtraTabPage1.Controls.Add(textBoxName);
            xtraTabPage1.Controls.Add(label2);
            xtraTabPage1.Controls.Add(label3);
            xtraTabPage1.Name = "xtraTabPage1";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(informationTabPage, "informationTabPage");
            informationTabPage.Controls.Add(extendedPropertyGridControl1);
            informationTabPage.Name = "informationTabPage";
            // 
            // extendedPropertyGridControl1
            // 
            resources.ApplyResources(extendedPropertyGridControl1, "extendedPropertyGridControl1");
            extendedPropertyGridControl1.Appearance.Font = (Font)resources.GetObject("extendedPropertyGridControl1.Appearance.Font");
            extendedPropertyGridControl1.Appearance.FontSizeDelta = (int)resources.GetObject("extendedPropertyGridControl1.Appearance.FontSizeDelta");
            extendedPropertyGridControl1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("extendedPropertyGridControl1.Appearance.FontStyleDelta");
            extendedPropertyGridControl1.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("extendedPropertyGridControl1.Appearance.GradientMode");
            extendedPropertyGridControl1.Appearance.Image = (Image)resources.GetObject("extendedPropertyGridControl1.Appearance.Image");
            extendedPropertyGridControl1.Appearance.Options.UseFont = true;
            extendedPropertyGridControl1.Name = "extendedPropertyGridControl1";
            extendedPropertyGridControl1.ShowCategories = true;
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
            barDockControlTop.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
            barDockControlTop.Appearance.Image = (Image)resources.GetObject("barDockControlTop.Appearance.Image");
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
            barDockControlBottom.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
            barDockControlBottom.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
            barDockControlBottom.Appearance.Image = (Image)resources.GetObject("barDockControlBottom.Appearance.Image");
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
            barDockControlLeft.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
            barDockControlLeft.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
            barDockControlLeft.Appearance.Image = (Image)resources.GetObject("barDockControlLeft.Appearance.Image");
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
            barDockControlRight.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
            barDockControlRight.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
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
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // TestVariantEditForm
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = (int)resources.GetObject("TestVariantEditForm.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (FontStyle)resources.GetObject("TestVariantEditForm.Appearance.FontStyleDelta");
            Appearance.GradientMode = (LinearGradientMode)resources.GetObject("TestVariantEditForm.Appearance.GradientMode");
            Appearance.Image = (Image)resources.GetObject("TestVariantEditForm.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(xtraTabControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestVariantEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += testVariantEditForm_FormClosing;
            Load += testVariantEditForm_Load;
            Shown += TestVariantEditForm_Shown;
            ((System.ComponentModel.ISupportInitialize)valuesTextBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)textBoxName.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage1.PerformLayout();
            informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Moves the designer controls into a table with a fixed 44-unit label column and a
        /// relative editor column. Row 0 holds the name, row 1 the relative-height values box, and
        /// row 2 puts label1 under the editors in column 1. It then wires the refit handlers and
        /// computes the initial minimums.
        /// </summary>
        private void InitializeVariantEditorLayout()
        {
            // Padding now comes from the table panel's 16-unit padding, so the tab pages and the
            // form carry none of their own.
            xtraTabPage1.Padding = informationTabPage.Padding = Padding = Padding.Empty;
            xtraTabControl1.Dock = DockStyle.Fill;

            variantEditorTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = nameof(variantEditorTablePanel), Dock = DockStyle.Fill,
                Padding = new Padding(16)
            };
            variantEditorTablePanel.Columns.Add(
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 44));
            variantEditorTablePanel.Columns.Add(
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
            variantEditorTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            variantEditorTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
            variantEditorTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            xtraTabPage1.Controls.Add(variantEditorTablePanel);
            Helper.Layout.DialogTableLayout.AddCell(variantEditorTablePanel, label2, 0, 0, new Padding(0, 3, 6, 6));
            Helper.Layout.DialogTableLayout.AddCell(variantEditorTablePanel, textBoxName, 0, 1,
                new Padding(0, 0, 1, 6));
            Helper.Layout.DialogTableLayout.AddCell(variantEditorTablePanel, label3, 1, 0, new Padding(0, 3, 6, 6));
            Helper.Layout.DialogTableLayout.AddCell(variantEditorTablePanel, valuesTextBox, 1, 1,
                new Padding(0, 0, 1, 6));
            Helper.Layout.DialogTableLayout.AddCell(variantEditorTablePanel, label1, 2, 1, Padding.Empty);
            Helper.Layout.DialogTableLayout.BindLabelColumn(variantEditorTablePanel, [label2, label3], 0, 0.4);
            extendedPropertyGridControl1.Dock = DockStyle.Fill;
            Helper.Layout.DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(TestVariantEditForm));
            // Lets Cancel close the dialog even when the focused editor would fail validation.
            buttonCancel.CausesValidation = false;
            foreach (Control c in new Control[]
                     { label1, label2, label3, buttonOK, buttonCancel })
            {
                // Label or button text and font changes can change wrapped heights and button
                // widths, so both the label heights and the minimum size are refit.
                c.TextChanged += (_, _) => RefitVariantLabels();
                c.FontChanged += (_, _) => RefitVariantLabels();
            }

            // A size change only affects wrapping, so only the label heights are refit here.
            variantEditorTablePanel.SizeChanged += (_, _) => FitVariantLabels();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            UpdateVariantEditorMetrics();
        }

        /// <summary>
        /// Refits at once and again after pending messages have run, when the layout has settled.
        /// BeginInvoke needs a window handle, so the deferred pass is skipped before the handle
        /// exists and after disposal.
        /// </summary>
        private void RefitVariantLabels()
        {
            FitVariantLabels();
            UpdateVariantEditorMinimum();
            if (_variantRefitQueued || !IsHandleCreated || IsDisposed) return;
            _variantRefitQueued = true;
            BeginInvoke(new Action(() =>
            {
                _variantRefitQueued = false;
                FitVariantLabels();
                UpdateVariantEditorMinimum();
            }));
        }

        /// <summary>
        /// Gives each label that has been laid out (width above 1) a minimum height equal to its
        /// wrapped preferred height at its current width, so the table rows grow with multi-line
        /// text.
        /// </summary>
        private void FitVariantLabels()
        {
            if (_fittingVariantLabels || variantEditorTablePanel == null) return;
            _fittingVariantLabels = true;
            try
            {
                foreach (var label in new[] { label1, label2, label3 })
                    if (label.Width > 1)
                    {
                        // The old minimum is cleared first so the measurement reflects the current
                        // text and width alone.
                        label.MinimumSize = Size.Empty;
                        var height = label.GetPreferredSize(new Size(label.Width, 0)).Height;
                        if (label.MinimumSize.Height != height)
                            label.MinimumSize = new Size(0, height);
                    }
            }
            finally
            {
                _fittingVariantLabels = false;
            }
        }

        /// <summary>
        /// Computes the smallest outer size that still fits the buttons and content, and never goes
        /// below the resource-based logical minimum. Chrome is the border and caption difference
        /// between the outer and client sizes. For example, page height 300 plus buttons 40 plus
        /// chrome 39 gives 379; if the resource minimum height is 478, then 478 is used.
        /// </summary>
        private void UpdateVariantEditorMinimum()
        {
            // Depends on the table panel and a window handle; calls made before Load return here,
            // and Load calls it again.
            if (variantEditorTablePanel == null || !IsHandleCreated || IsDisposed) return;
            var logical =
                Helper.Layout.DialogTableLayout.ResourceMinimumOuter(this, typeof(TestVariantEditForm),
                    new Size(563, 478));
            var chrome = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
            // Each button counts at the larger of its minimum and preferred width, plus both
            // margins and the panel padding.
            var buttonWidth = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(Size.Empty).Width) +
                              Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(Size.Empty).Width) +
                              buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal +
                              formBottomPanel1.Padding.Horizontal;
            var buttonHeight = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) +
                               formBottomPanel1.Padding.Vertical;
            // Sums the table padding, the taller of the name label or name box, the values box's
            // 120 logical pixels plus margins, and label1's height wrapped at the width left after
            // the label column.
            var contentHeight =
                variantEditorTablePanel.Padding.Vertical + Math.Max(
                    label2.GetPreferredSize(Size.Empty).Height + label2.Margin.Vertical,
                    textBoxName.GetPreferredSize(Size.Empty).Height + textBoxName.Margin.Vertical) +
                LogicalToDeviceUnits(120) + valuesTextBox.Margin.Vertical +
                label1.GetPreferredSize(new Size(
                    Math.Max(1, ClientSize.Width - variantEditorTablePanel.Padding.Horizontal - label2.Width -
                             label2.Margin.Horizontal), 0)).Height;
            // Converts the needed page-client height into the full tab control size, including the
            // tab headers; a width of 1 means only the height matters here.
            var page = xtraTabControl1.CalcSizeByPageClient(new Size(1, contentHeight));
            MinimumSize = new Size(Math.Max(logical.Width,
                    Math.Max(buttonWidth, page.Width) + chrome.Width),
                Math.Max(logical.Height, page.Height + buttonHeight + chrome.Height));
        }

        /// <summary>
        /// Scales the values box minimum from 120 logical pixels to device pixels, so at 150
        /// percent scaling it becomes 180.
        /// </summary>
        private void UpdateVariantEditorMetrics()
        {
            valuesTextBox.MinimumSize = LogicalToDeviceUnits(new Size(0, 120));
            UpdateVariantEditorMinimum();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateVariantEditorMetrics();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateVariantEditorMinimum();
        }

        /// <summary>
        /// Values are matched to lines by index. Line j renames existing value j (or a new one)
        /// with OrderPosition j, and stored values beyond the line count are deleted. For example,
        /// stored [a, b, c] with lines [x, b] deletes c, renames a to x at 0 and keeps b at 1.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            _variant.Name = textBoxName.Text.Trim();
            _variant.StoreIfEmpty();

            // Read once before deletions, so the indices used below refer to the original
            // collection.
            var values = ReadVariantValues();
            // delete removed values
            for (int i = lines.Length; i < values.Count; i++)
            {
                values[i].Delete();
            }

            int j = 0;
            foreach (var value in lines)
            {
                // Lines past the existing count get a freshly created value, which is then tied to
                // this variant and stored.
                var variantValue = j < values.Count ? values[j] : CreateVariantValue();

                variantValue.TestVariant = _variant;
                variantValue.Name = value.Trim();
                variantValue.OrderPosition = j;
                variantValue.Store();

                j++;
            }
        }

        /// <summary>
        /// Overridable source of the existing values; the form relies on its order matching the
        /// displayed lines.
        /// </summary>
        protected virtual TestVariantValueCollection ReadVariantValues()
        {
            return _variant.Values;
        }

        /// <summary>
        /// Overridable factory; by default it asks the current project's test variant manager.
        /// </summary>
        protected virtual TestVariantValue CreateVariantValue()
        {
            return AppHost.MainHost.Current.CurrentProject.TestVariantManager.CreateNewTestVariantValue();
        }

        /// <summary>
        /// Overridable reference check for the values that are about to be removed.
        /// </summary>
        protected virtual bool HaveValueReferences(TestVariantValueCollection values)
        {
            return AppHost.MainHost.Current.CurrentProject.TestVariantManager.HasElementReferences(values);
        }

        /// <summary>
        /// Returns true when storing may proceed. Duplicate lines always fail. An empty variant
        /// skips the removal checks. Shrinking the list asks for confirmation, defaulting to No,
        /// when no dropped value is referenced, and it refuses with a warning when any of them is.
        /// </summary>
        private bool checkForm()
        {
            if (hasDuplicateLines(lines))
            {
                ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
                {
                    Owner = this,
                    Text = Properties.Resources.SR_TestVariantEditForm_checkForm_CannotStore03,
                    Caption = AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });

                return false;
            }


            // No removal check is done for an empty variant.
            if (_variant.IsEmpty)
            {
                return true;
            }

            var values = ReadVariantValues();

            // Only a shorter list drops values; the dropped ones are the trailing indices from
            // lines.Length upward, matching the deletions in FillControlsToItem.
            if (lines.Length < values.Count)
            {
                TestVariantValueCollection valuesToRemove = new TestVariantValueCollection();

                for (var i = lines.Length; i < values.Count; i++)
                {
                    valuesToRemove.Add(values[i]);
                }

                if (!HaveValueReferences(valuesToRemove))
                {
                    return ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
                    {
                        Owner = this,
                        Text = Properties.Resources.SR_TestVariantEditForm_checkForm_Cannot02,
                        Caption = AppVersion.AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Question,
                        DefaultButton = MessageBoxDefaultButton.Button2
                    }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Store)
                     .SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) ==
                           DialogResult.Yes;
                }

                ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
                {
                    Owner = this,
                    Text = Properties.Resources.SR_TestVariantEditForm_checkForm_Cannot01,
                    Caption = AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });
                return false;
            }

            return true;

        }


        /// <summary>
        /// Compares lines after trimming and invariant lowercasing, so "Foo" and " foo" count as
        /// duplicates. Null, empty or blank entries are ignored, and a null or empty input returns
        /// false.
        /// </summary>
        private static bool hasDuplicateLines(ICollection<string> lines)
        {
            if (lines == null || lines.Count <= 0)
            {
                return false;
            }

            List<string> allTestDataKeys = new List<string>();
            List<string> distinctTestDataKeys = new List<string>();

            foreach (var it in lines)
            {
                if (it != null && it.Trim().Length>0)
                {
                    var testDataKey = it.Trim().ToLowerInvariant();
                    allTestDataKeys.Add(testDataKey);
                    if (!distinctTestDataKeys.Contains(testDataKey))
                    {
                        distinctTestDataKeys.Add(testDataKey);
                    }
                }
            }

            // Any repeated key makes the full list longer than the distinct list.
            return allTestDataKeys.Count != distinctTestDataKeys.Count;
        }
    }
}
