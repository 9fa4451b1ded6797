/*
 * Edits one AttributeStyle in a dialog: category, name, description, advanced settings, field list
 * and an information grid. Initialize must supply the style before the form loads, because every
 * fill and store step reads _attributeStyle. Load, or Initialize once the handle exists, runs
 * InitiallyFillLists, FillItemToControls and UpdateUI in that order. OK copies the controls back
 * into the style and rejects a name held by another stored style. At runtime the constructor adds
 * an identity label row and keeps the footer buttons' minimum sizes scaled to the current DPI.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.VerticalGridControls;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Main.Attributes
{
    public class AttributeStyleEditForm : ExtendedFormBase
    {
        /// <summary>
        /// The style being edited, assigned only by Initialize. The form writes into this object
        /// directly, so Cancel does not undo changes already stored by the BeforeNew handler.
        /// </summary>
        private AttributeStyle _attributeStyle;
        
        
        private IContainer components = null;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private AttributeStyleFieldsControl attributeStyleFieldsControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label11;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxName;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit categoryComboBox;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage3;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl advancedSettingsPropertyGrid;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private DevExpress.XtraEditors.LabelControl _styleIdentity;
        /// <summary>
        /// Each footer button paired with its resource size in logical units. It stays null while
        /// InitializeComponent runs, so layout, font and DPI overrides that fire then do nothing.
        /// </summary>
        private readonly (Control Control, Size Size)[] _attributeButtonMetrics;
        /// <summary>
        /// Re-entrancy guard, because assigning MinimumSize can raise another layout pass that
        /// calls OnLayout again.
        /// </summary>
        private bool _updatingAttributeButtonMetrics;

        /// <summary>
        /// Category names come from the host's current project, while
        /// FindStoredAttributeStyleByName searches the edited style's own project.
        /// </summary>
        protected virtual IEnumerable<string> GetAttributeStyleCategories()
        {
            return AppHost.MainHost.Current.CurrentProject
                .AttributeManager
                .GetAllDistinctAttributeStyleCategoryNames();
        }

        protected virtual AttributeStyle FindStoredAttributeStyleByName(string name)
        {
            return _attributeStyle.Project.AttributeManager.GetAttributeStyleByName(name);
        }

        /// <summary>
        /// The style is bound to the information grid only when the base-class check on
        /// informationTabPage returns true.
        /// </summary>
        protected virtual void InitializeStyleInformation(AttributeStyle style)
        {
            if (CheckHideInformationTabPage(informationTabPage))
            {
                BindInformationsToPropertyGrid(style, propertyGrid);
            }
        }

        /// <summary>
        /// StoreStyleDescription passes the same folder and the same placeholder and deletion
        /// options, so inline image paths round-trip between load and save.
        /// </summary>
        protected virtual void InitializeStyleDescription(AttributeStyle style)
        {
            descriptionControl.SetRawText(
                style.DescriptionRaw,
                style.HtmlEditorInlineImagesFolderPath.FullName,
                AppHost.MainHost.Current.DesktopResources.GetImagesUrl(style),
                Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
                Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
        }

        protected virtual void StoreStyleDescription(AttributeStyle style)
        {
            style.DescriptionRaw = descriptionControl.GetRawText(
                style.HtmlEditorInlineImagesFolderPath.FullName,
                Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
                Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
        }


        public AttributeStyleEditForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the buttons exist. The PerformLayout that follows
            // applies the scaled minimum sizes straight away.
            _attributeButtonMetrics = ReadAttributeButtonMetrics();
            this.PerformLayout();

            // Must run after InitializeComponent, which creates the four-row table that this
            // method extends to five rows.
            InitializeStyleIdentity();
            categoryComboBox.QueryPopUp += (_, _) => {
                SybeNix.Main.Helper.ExtendedControl.ComboBoxLayoutHelper.FitPopupWidthToItems(categoryComboBox);
            };

            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // Subscribed only outside the designer, since the handler needs a real style.
                attributeStyleFieldsControl.BeforeNew += attributeStyleFieldsControl_BeforeNew;
            }
        }




        /// <summary>
        /// Before the fields control adds a field, current edits are copied into the style and
        /// StoreIfEmpty is called. The identity label is then refreshed because the style's ID may
        /// have changed.
        /// </summary>
        private void attributeStyleFieldsControl_BeforeNew(object sender, EventArgs e)
        {
            this.FillControlsToItem();
            _attributeStyle.StoreIfEmpty();
            RefreshStyleIdentity();
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // OK is enabled only when the name has a non-whitespace character, so "   " disables
            // it. Adding and editing fields follow the same flag.
            this.buttonOK.Enabled = !string.IsNullOrEmpty(this.textBoxName.Text.Trim());
            this.attributeStyleFieldsControl.AllowNew = this.attributeStyleFieldsControl.AllowEdit = this.buttonOK.Enabled;
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // Cast to object because AddRange takes object[]. Clearing first keeps a second call
            // from Initialize from duplicating entries.
            var categoryNames = this.GetAttributeStyleCategories().Cast<object>().ToArray();
            this.categoryComboBox.Properties.Items.Clear();
            this.categoryComboBox.Properties.Items.AddRange(categoryNames);

            this.attributeStyleFieldsControl.Initialize(this._attributeStyle);

            InitializeStyleInformation(this._attributeStyle);
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();


            // Setting the name raises TextChanged, which calls UpdateUI.
            this.categoryComboBox.Text = this._attributeStyle.UICategoryName;
            this.textBoxName.Text = this._attributeStyle.Name;
            this.RefreshStyleIdentity();
            this.InitializeStyleDescription(this._attributeStyle);
            this.advancedSettingsPropertyGrid.SelectedObject = this._attributeStyle.AdvancedSettings;

        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            this._attributeStyle.UICategoryName = this.categoryComboBox.Text;
            // The name is stored untrimmed. UpdateUI checks only the trimmed text.
            this._attributeStyle.Name = this.textBoxName.Text;
            this.StoreStyleDescription(this._attributeStyle);

        }

        private void attributeStyleEditForm_Load(object sender, EventArgs e)
        {
            // Saved window state is restored before centring, then the controls are filled in the
            // same order Initialize uses.
            WinFormsPersistanceHelper.RestoreState(this);


            base.CenterToParent();

            this.InitiallyFillLists();
            this.FillItemToControls();
            this.UpdateUI();
        }

        private void attributeStyleEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        public void Initialize(AttributeStyle attributeStyle)
        {
            ArgumentNullException.ThrowIfNull(attributeStyle);
            this._attributeStyle = attributeStyle;
            this.attributeStyleFieldsControl.Initialize(_attributeStyle);

            // Before the handle exists, the Load handler performs this refresh instead.
            if (this.IsHandleCreated)
            {
                this.InitiallyFillLists();
                this.FillItemToControls();
                this.UpdateUI();
            }
        }



        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void categoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }


        /// <summary>
        /// Wired to EditValueChanged, so typed categories also refresh the buttons.
        /// </summary>
        private void categoryComboBox_TextChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.FillControlsToItem();
            // The result is reset to None first. If the name check or Validate raises, the OK
            // assignment below is skipped and a modal dialog stays open.
            this.DialogResult = DialogResult.None;
            _attributeStyle.Validate(obj =>
            {
                var otherStyle = FindStoredAttributeStyleByName(_attributeStyle.Name);
                // Finding the edited style itself is allowed. For example, editing ID 5 named
                // "Color" passes when the stored "Color" has ID 5, and throws when it has ID 7.
                if(!AttributeStyle.IsNullOrEmpty(otherStyle) && otherStyle.ID!=_attributeStyle.ID)
                {
                    throw new ValidationException(
                        String.Format(Properties.Resources.SR_AttributeStyleEditForm_buttonOKClick_PleaseChooseAnotherName,_attributeStyle.Name));
                }
            });
            this.DialogResult = DialogResult.OK;

        }

        private void attributeStyleEditForm_Shown(object sender, EventArgs e)
        {
            this.textBoxName.Focus();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from resources, then places them in table panels. The content table
        /// gets rows for category, name, the label above the fields, and a filling row for the
        /// fields control, in 25/75 columns. The footer puts OK and Cancel in auto-size columns to
        /// the right of a filling column.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeStyleEditForm));
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attributeStyleFieldsControl = new SybeNix.Main.Attributes.AttributeStyleFieldsControl();
            this.label11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.textBoxName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.descriptionControl = new SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.categoryComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.advancedSettingsPropertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.xtraTabPage3 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            this.xtraTabPage3.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // attributeStyleFieldsControl
            // 
            resources.ApplyResources(this.attributeStyleFieldsControl, "attributeStyleFieldsControl");
            this.attributeStyleFieldsControl.AllowEdit = false;
            this.attributeStyleFieldsControl.AllowNew = false;
            this.attributeStyleFieldsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributeStyleFieldsControl.Appearance.Font")));
            this.attributeStyleFieldsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("attributeStyleFieldsControl.Appearance.FontSizeDelta")));
            this.attributeStyleFieldsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attributeStyleFieldsControl.Appearance.FontStyleDelta")));
            this.attributeStyleFieldsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributeStyleFieldsControl.Appearance.GradientMode")));
            this.attributeStyleFieldsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attributeStyleFieldsControl.Appearance.Image")));
            this.attributeStyleFieldsControl.Appearance.Options.UseFont = true;
            this.attributeStyleFieldsControl.Name = "attributeStyleFieldsControl";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label11.Appearance.Font")));
            this.label11.Appearance.FontSizeDelta = ((int)(resources.GetObject("label11.Appearance.FontSizeDelta")));
            this.label11.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label11.Appearance.FontStyleDelta")));
            this.label11.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label11.Appearance.GradientMode")));
            this.label11.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label11.Appearance.Image")));
            this.label11.Appearance.Options.UseFont = true;
            this.label11.Name = "label11";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Bold = false;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Properties.AccessibleDescription = resources.GetString("textBoxName.Properties.AccessibleDescription");
            this.textBoxName.Properties.AccessibleName = resources.GetString("textBoxName.Properties.AccessibleName");
            this.textBoxName.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("textBoxName.Properties.Appearance.Font")));
            this.textBoxName.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("textBoxName.Properties.Appearance.FontSizeDelta")));
            this.textBoxName.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("textBoxName.Properties.Appearance.FontStyleDelta")));
            this.textBoxName.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("textBoxName.Properties.Appearance.GradientMode")));
            this.textBoxName.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("textBoxName.Properties.Appearance.Image")));
            this.textBoxName.Properties.Appearance.Options.UseFont = true;
            this.textBoxName.Properties.AutoHeight = ((bool)(resources.GetObject("textBoxName.Properties.AutoHeight")));
            this.textBoxName.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("textBoxName.Properties.Mask.AutoComplete")));
            this.textBoxName.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("textBoxName.Properties.Mask.BeepOnError")));
            this.textBoxName.Properties.Mask.EditMask = resources.GetString("textBoxName.Properties.Mask.EditMask");
            this.textBoxName.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("textBoxName.Properties.Mask.IgnoreMaskBlank")));
            this.textBoxName.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textBoxName.Properties.Mask.MaskType")));
            this.textBoxName.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("textBoxName.Properties.Mask.PlaceHolder")));
            this.textBoxName.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("textBoxName.Properties.Mask.SaveLiteral")));
            this.textBoxName.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("textBoxName.Properties.Mask.ShowPlaceHolders")));
            this.textBoxName.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textBoxName.Properties.Mask.UseMaskAsDisplayFormat")));
            this.textBoxName.Properties.NullValuePrompt = resources.GetString("textBoxName.Properties.NullValuePrompt");
            this.textBoxName.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("textBoxName.Properties.NullValuePromptShowForEmptyValue")));
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
            this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
            this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
            this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
            this.label2.Appearance.Options.UseFont = true;
            this.label2.Name = "label2";
            // 
            // descriptionControl
            // 
            resources.ApplyResources(this.descriptionControl, "descriptionControl");
            this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
            this.descriptionControl.Name = "descriptionControl";
            // 
            // xtraTabControl1
            // 
            resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
            this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
            this.xtraTabControl1.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta")));
            this.xtraTabControl1.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta")));
            this.xtraTabControl1.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode")));
            this.xtraTabControl1.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Image")));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            this.xtraTabPage1.Controls.Add(this.categoryComboBox);
            this.xtraTabPage1.Controls.Add(this.attributeStyleFieldsControl);
            this.xtraTabPage1.Controls.Add(this.label11);
            this.xtraTabPage1.Controls.Add(this.label3);
            this.xtraTabPage1.Controls.Add(this.label2);
            this.xtraTabPage1.Controls.Add(this.textBoxName);
            this.xtraTabPage1.Name = "xtraTabPage1";
            // 
            // categoryComboBox
            // 
            resources.ApplyResources(this.categoryComboBox, "categoryComboBox");
            this.categoryComboBox.Name = "categoryComboBox";
            this.categoryComboBox.Properties.AccessibleDescription = resources.GetString("categoryComboBox.Properties.AccessibleDescription");
            this.categoryComboBox.Properties.AccessibleName = resources.GetString("categoryComboBox.Properties.AccessibleName");
            this.categoryComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("categoryComboBox.Properties.Appearance.Font")));
            this.categoryComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("categoryComboBox.Properties.Appearance.FontSizeDelta")));
            this.categoryComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("categoryComboBox.Properties.Appearance.FontStyleDelta")));
            this.categoryComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("categoryComboBox.Properties.Appearance.GradientMode")));
            this.categoryComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("categoryComboBox.Properties.Appearance.Image")));
            this.categoryComboBox.Properties.Appearance.Options.UseFont = true;
            this.categoryComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("categoryComboBox.Properties.AutoHeight")));
            this.categoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("categoryComboBox.Properties.Buttons"))))});
            this.categoryComboBox.Properties.DropDownRows = 20;
            this.categoryComboBox.Properties.NullValuePrompt = resources.GetString("categoryComboBox.Properties.NullValuePrompt");
            this.categoryComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("categoryComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.categoryComboBox.SelectedIndexChanged += new System.EventHandler(this.categoryComboBox_SelectedIndexChanged);
            this.categoryComboBox.EditValueChanged += new System.EventHandler(this.categoryComboBox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            this.label3.Appearance.FontSizeDelta = ((int)(resources.GetObject("label3.Appearance.FontSizeDelta")));
            this.label3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label3.Appearance.FontStyleDelta")));
            this.label3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label3.Appearance.GradientMode")));
            this.label3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label3.Appearance.Image")));
            this.label3.Appearance.Options.UseFont = true;
            this.label3.Name = "label3";
            // 
            // xtraTabPage2
            // 
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            this.xtraTabPage2.Controls.Add(this.advancedSettingsPropertyGrid);
            this.xtraTabPage2.Name = "xtraTabPage2";
            // 
            // advancedSettingsPropertyGrid
            // 
            resources.ApplyResources(this.advancedSettingsPropertyGrid, "advancedSettingsPropertyGrid");
            this.advancedSettingsPropertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.Font")));
            this.advancedSettingsPropertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontSizeDelta")));
            this.advancedSettingsPropertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontStyleDelta")));
            this.advancedSettingsPropertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.GradientMode")));
            this.advancedSettingsPropertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.Image")));
            this.advancedSettingsPropertyGrid.Appearance.Options.UseFont = true;
            this.advancedSettingsPropertyGrid.Name = "advancedSettingsPropertyGrid";
            this.advancedSettingsPropertyGrid.ShowCategories = true;
            // 
            // xtraTabPage3
            // 
            resources.ApplyResources(this.xtraTabPage3, "xtraTabPage3");
            this.xtraTabPage3.Controls.Add(this.descriptionControl);
            this.xtraTabPage3.Name = "xtraTabPage3";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("propertyGrid.Appearance.FontSizeDelta")));
            this.propertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("propertyGrid.Appearance.FontStyleDelta")));
            this.propertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("propertyGrid.Appearance.GradientMode")));
            this.propertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("propertyGrid.Appearance.Image")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // AttributeStyleEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("AttributeStyleEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("AttributeStyleEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributeStyleEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AttributeStyleEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeStyleEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.attributeStyleEditForm_FormClosing);
            this.Load += new System.EventHandler(this.attributeStyleEditForm_Load);
            this.Shown += new System.EventHandler(this.attributeStyleEditForm_Shown);
            this.MinimumSize = new System.Drawing.Size(720, 560);
            this.ClientSize = new System.Drawing.Size(880, 680);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.TabIndex = 0;
            this.xtraTabPage1.Padding = System.Windows.Forms.Padding.Empty;
            this.informationTabPage.Padding = new System.Windows.Forms.Padding(12);
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabPage1.Controls.Add(this.contentTablePanel);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 25f));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 75f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.contentTablePanel.Controls.Add(this.label11);
            this.contentTablePanel.SetRow(this.label11, 0);
            this.contentTablePanel.SetColumn(this.label11, 0);
            this.contentTablePanel.SetColumnSpan(this.label11, 1);
            this.label11.Dock = System.Windows.Forms.DockStyle.Top;
            this.label11.Margin = new System.Windows.Forms.Padding(0, 3, 12, 10);
            this.label11.MinimumSize = System.Drawing.Size.Empty;
            this.label11.MaximumSize = System.Drawing.Size.Empty;
            this.label11.TabIndex = 0;
            this.contentTablePanel.Controls.Add(this.categoryComboBox);
            this.contentTablePanel.SetRow(this.categoryComboBox, 0);
            this.contentTablePanel.SetColumn(this.categoryComboBox, 1);
            this.contentTablePanel.SetColumnSpan(this.categoryComboBox, 1);
            this.categoryComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.categoryComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.categoryComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.categoryComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.categoryComboBox.TabIndex = 1;
            this.contentTablePanel.Controls.Add(this.label2);
            this.contentTablePanel.SetRow(this.label2, 1);
            this.contentTablePanel.SetColumn(this.label2, 0);
            this.contentTablePanel.SetColumnSpan(this.label2, 1);
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Margin = new System.Windows.Forms.Padding(0, 3, 12, 10);
            this.label2.MinimumSize = System.Drawing.Size.Empty;
            this.label2.MaximumSize = System.Drawing.Size.Empty;
            this.label2.TabIndex = 2;
            this.contentTablePanel.Controls.Add(this.textBoxName);
            this.contentTablePanel.SetRow(this.textBoxName, 1);
            this.contentTablePanel.SetColumn(this.textBoxName, 1);
            this.contentTablePanel.SetColumnSpan(this.textBoxName, 1);
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxName.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.textBoxName.MinimumSize = System.Drawing.Size.Empty;
            this.textBoxName.MaximumSize = System.Drawing.Size.Empty;
            this.textBoxName.TabIndex = 3;
            this.contentTablePanel.Controls.Add(this.label3);
            this.contentTablePanel.SetRow(this.label3, 2);
            this.contentTablePanel.SetColumn(this.label3, 0);
            this.contentTablePanel.SetColumnSpan(this.label3, 2);
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label3.MinimumSize = System.Drawing.Size.Empty;
            this.label3.MaximumSize = System.Drawing.Size.Empty;
            this.label3.TabIndex = 4;
            this.contentTablePanel.Controls.Add(this.attributeStyleFieldsControl);
            this.contentTablePanel.SetRow(this.attributeStyleFieldsControl, 3);
            this.contentTablePanel.SetColumn(this.attributeStyleFieldsControl, 0);
            this.contentTablePanel.SetColumnSpan(this.attributeStyleFieldsControl, 2);
            this.attributeStyleFieldsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributeStyleFieldsControl.Margin = new System.Windows.Forms.Padding(0);
            this.attributeStyleFieldsControl.MinimumSize = System.Drawing.Size.Empty;
            this.attributeStyleFieldsControl.MaximumSize = System.Drawing.Size.Empty;
            this.attributeStyleFieldsControl.TabIndex = 5;
            this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label11.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label11.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.categoryComboBox.Properties.AutoHeight = true;
            this.textBoxName.Properties.AutoHeight = true;
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonOK, 1);
            this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOK.AutoSize = true;
            this.buttonOK.MinimumSize = ((System.Drawing.Size)(resources.GetObject("buttonOK.Size")));
            this.buttonOK.MaximumSize = System.Drawing.Size.Empty;
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
            this.buttonOK.TabIndex = 0;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.MinimumSize = ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size")));
            this.buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.xtraTabPage2.Padding = new System.Windows.Forms.Padding(12);
            this.xtraTabPage3.Padding = new System.Windows.Forms.Padding(12);
            this.advancedSettingsPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.descriptionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.ComponentModel.ISupportInitialize)(this.textBoxName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage3.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void InitializeStyleIdentity()
        {
            // Added in code rather than the designer, with a resource string as its accessible
            // name and wrapping text that grows vertically.
            _styleIdentity = new DevExpress.XtraEditors.LabelControl
            {
                Name = "attributeStyleIdentity",
                Dock = DockStyle.Top,
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical,
                AccessibleName = SybeNix.Main.Properties.Resources.AttributeProvenanceDetails
            };
            _styleIdentity.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            // Inserts a row at index 2 and moves label3 to row 3 and the fields control to row 4.
            // The identity label then fills row 2 across both columns.
            this.contentTablePanel.Rows.Insert(2, new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            this.contentTablePanel.SetRow(this.label3, 3);
            this.contentTablePanel.SetRow(this.attributeStyleFieldsControl, 4);
            this.contentTablePanel.Controls.Add(_styleIdentity);
            this.contentTablePanel.SetRow(_styleIdentity, 2);
            this.contentTablePanel.SetColumn(_styleIdentity, 0);
            this.contentTablePanel.SetColumnSpan(_styleIdentity, 2);
        }

        private void RefreshStyleIdentity()
        {
            // Shows the name and, when ID > 0, the ID in invariant culture (42 gives "42").
            // Otherwise it shows the resource text for a new style.
            _styleIdentity.Text = string.Format(
                Properties.Resources.AttributeIdentityStyle,
                _attributeStyle.Name,
                _attributeStyle.ID > 0 ? _attributeStyle.ID.ToString(System.Globalization.CultureInfo.InvariantCulture) : Properties.Resources.AttributeIdentityNew);
        }

        private (Control Control, Size Size)[] ReadAttributeButtonMetrics()
        {
            // Reads the same "buttonOK.Size" and "buttonCancel.Size" keys that InitializeComponent
            // uses as minimum sizes, and keeps them unscaled.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeStyleEditForm));
            return
            [
                (buttonOK, (Size)resources.GetObject("buttonOK.Size")),
                (buttonCancel, (Size)resources.GetObject("buttonCancel.Size")),
            ];
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Minimums are updated before the base layout so this pass already uses them.
            this.UpdateAttributeButtonMinimums();
            base.OnLayout(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Font changes can arrive during construction, before the metrics exist.
            if (_attributeButtonMetrics != null)
            {
                this.PerformLayout();
            }
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            if (_attributeButtonMetrics != null)
            {
                // After a DPI change, the new layout pass rescales the button minimums.
                this.PerformLayout();
            }
        }

        private void UpdateAttributeButtonMinimums()
        {
            if (_attributeButtonMetrics == null
                || _updatingAttributeButtonMetrics
                || this.IsDisposed
                || this.Disposing)
            {
                return;
            }

            _updatingAttributeButtonMetrics = true;
            try
            {
                foreach (var (control, size) in _attributeButtonMetrics)
                {
                    // Converts the logical size at the current DPI. At 144 DPI, 80×24 becomes
                    // 120×36.
                    var scaledSize = this.LogicalToDeviceUnits(size);
                    // Assigning only on change avoids triggering further layout passes.
                    if (control.MinimumSize != scaledSize)
                    {
                        control.MinimumSize = scaledSize;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a throwing assignment cannot leave the guard set and block
                // later updates.
                _updatingAttributeButtonMetrics = false;
            }
        }

    }
}
