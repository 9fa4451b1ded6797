/*
 * Edits one QuickStyle in a tabbed dialog and writes the entered values back into that object only
 * when the user commits. Initialize hands over the style; binding then runs through
 * LoadQuickStyle, which calls InitiallyFillLists and then FillItemToControls, either right away or
 * from the Load handler. The flags _bindingStyle, _savingStyle and _styleReady, together with the
 * busy state of the two field controls, are shared state that UpdateUI turns into visibility and
 * enabled states. The same flags also gate Initialize, closing, OK and new-field requests. Saving
 * commits the advanced-settings grid editor, copies the controls into the style with
 * FillControlsToItem and validates that the name is unique. A second group of methods scales fonts
 * and spacing for the current DPI and computes MinimumSize in a posted layout pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Main.TestUnitsAndCases.QuickStyles
{
    /// <summary>
    /// Edit dialog for one QuickStyle. The tab pages stay hidden until the style has been bound,
    /// and OK only closes the dialog after the active grid edit is committed and the name check
    /// passes.
    /// </summary>
    public class QuickStyleEditForm : ExtendedFormBase
    {
        /// <summary>
        /// The style being edited. It is null until Initialize runs, and the same object is passed
        /// to both field controls in InitiallyFillLists, so they edit it directly.
        /// </summary>
        QuickStyle _quickStyle;
        /// <summary>
        /// Set in Load. Before that, Initialize only stores the style, and Load does the binding.
        /// </summary>
        bool _styleLoaded;
        /// <summary>
        /// True only after a complete fill. While false, the tab control is hidden and the field
        /// actions are refused.
        /// </summary>
        bool _styleReady;
        /// <summary>
        /// True only while LoadQuickStyle fills the controls. It is part of QuickStyleBusy, so
        /// during a bind it blocks Initialize, OK, closing and new fields.
        /// </summary>
        bool _bindingStyle;
        /// <summary>
        /// Set by buttonOK_Click and quickStyleFieldsControl_BeforeNew around copying the controls
        /// into the style. The finally blocks in both methods clear it.
        /// </summary>
        bool _savingStyle;
        /// <summary>
        /// Guards UpdateUI against re-entry, because changing Enabled or AllowNew can raise events
        /// that call back into it.
        /// </summary>
        bool _updatingStyle;

        /// <summary>
        /// Owns designer components such as barManager. Dispose releases it.
        /// </summary>
        System.ComponentModel.IContainer components;
        ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        /// <summary>
        /// Edits the input field list. It is initialized with true, while the result control gets
        /// false, and OK requires rows in both.
        /// </summary>
        QuickStyleFieldsControl quickStyleInputFieldsControl;
        ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label11;
        ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxName;
        ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        CombinedHtmlOrMarkdownEditorControl descriptionControl;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit categoryComboBox;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage3;
        /// <summary>
        /// Edits the style's AdvancedSettings object in place. An open cell editor must be posted
        /// through CommitQuickStyleProperty before the values are used or the style is swapped.
        /// </summary>
        ExtendedPropertyGridControl advancedSettingsPropertyGrid;
        /// <summary>
        /// Shown on the information page. It is filled only through
        /// InitializeQuickStyleInformation.
        /// </summary>
        ExtendedPropertyGridControl propertyGrid;
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage resultsTabPage;
        QuickStyleFieldsControl quickStyleResultFieldsControl;
        DevExpress.XtraBars.BarManager barManager;
        DevExpress.XtraBars.BarDockControl barDockControlTop;
        DevExpress.XtraBars.BarDockControl barDockControlBottom;
        DevExpress.XtraBars.BarDockControl barDockControlLeft;
        DevExpress.XtraBars.BarDockControl barDockControlRight;
        DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        /// <summary>
        /// Runs on every bind from LoadQuickStyle, so the category list and both field controls are
        /// rebuilt for whichever style _quickStyle currently holds.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // AddRange takes an object array, so the category names are cast from strings to
            // objects.
            object[] values = ReadQuickStyleCategories().Cast<object>().ToArray();

            // Cleared first so a second bind does not append the category names again.
            categoryComboBox.Properties.Items.Clear();
            categoryComboBox.Properties.Items.AddRange(values);

            quickStyleInputFieldsControl.Initialize(_quickStyle, true);
            quickStyleResultFieldsControl.Initialize(_quickStyle, false);

            // The Contains check stops a duplicate add, since the designer already adds this page.
            // If the page is no longer in the tab control, it is added back before
            // InitializeQuickStyleInformation runs.
            if (!xtraTabControl1.TabPages.Contains(informationTabPage))
            {
                xtraTabControl1.TabPages.Add(informationTabPage);
            }

            InitializeQuickStyleInformation(_quickStyle);
        }

        /// <summary>
        /// Copies the style into the editors. LoadQuickStyle calls it after InitiallyFillLists, so
        /// the category list already exists when the category text is set.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            categoryComboBox.Text = _quickStyle.UICategoryName;
            // Setting the name raises textBoxName_TextChanged and UpdateUI. Because _bindingStyle
            // is still true at this point, adding and editing fields stay disabled during the
            // bind.
            textBoxName.Text = _quickStyle.Name;
            descriptionControl.SetRawText(
                _quickStyle.DescriptionRaw,
                ReadQuickStyleImagesPath(_quickStyle),
                ReadQuickStyleImagesUrl(_quickStyle),
                ImagesFolderPathPlaceHolderUsage.Use,
                OldImagesDeletion.CanDelete);
            // The grid edits AdvancedSettings directly, so FillControlsToItem has nothing to copy
            // back for it. Pending grid edits land through CommitQuickStyleProperty.
            advancedSettingsPropertyGrid.SelectedObject = _quickStyle.AdvancedSettings;
        }

        /// <summary>
        /// Copies the editors back into the style. Both callers, buttonOK_Click and
        /// quickStyleFieldsControl_BeforeNew, commit the grid editor first.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            // The images path must match the one passed to SetRawText, so that placeholders and
            // image cleanup resolve against the same folder.
            string description = descriptionControl.GetRawText(
                ReadQuickStyleImagesPath(_quickStyle),
                ImagesFolderPathPlaceHolderUsage.Use,
                OldImagesDeletion.CanDelete);

            // These assignments run only after GetRawText has returned, so an exception from the
            // description control leaves the style's category, name and description unchanged.
            _quickStyle.UICategoryName = categoryComboBox.Text;
            _quickStyle.Name = textBoxName.Text;
            _quickStyle.DescriptionRaw = description;
        }

        /// <summary>
        /// Binds the current _quickStyle to every control. It is called from Initialize after Load
        /// and from the Load handler, and it refreshes UI state before and after the fill.
        /// </summary>
        void LoadQuickStyle()
        {
            // Binding disables the tabs, and clearing _styleReady hides them. If a fill step
            // throws, the finally block re-enables the UI but the tabs stay hidden.
            _bindingStyle = true;
            _styleReady = false;
            UpdateUI();

            try
            {
                // Detach the previous settings object first, so a failed fill does not leave the
                // grid editing the old style.
                advancedSettingsPropertyGrid.SelectedObject = null;
                // This must precede FillItemToControls, so that the field controls point at the
                // new style and the category items exist before any values are written.
                InitiallyFillLists();
                FillItemToControls();
                _styleReady = true;
            }
            finally
            {
                _bindingStyle = false;
                UpdateUI();
            }

            // This is reached only when the fill succeeded, because an exception skips it.
            UpdateQuickStyleMetrics();
        }

        /// <summary>
        /// Includes the field controls' own work, so a running field action blocks closing, saving
        /// and replacing the style.
        /// </summary>
        bool QuickStyleBusy => _bindingStyle || _savingStyle ||
            quickStyleInputFieldsControl.IsBusy ||
            quickStyleResultFieldsControl.IsBusy;

        /// <summary>
        /// Builds the controls and then the table layout. The UpdateUI call at the end runs with no
        /// style, so the tab control starts hidden and OK starts disabled.
        /// </summary>
        public QuickStyleEditForm()
        {
            InitializeComponent();
            InitializeQuickStyleLayout();

            // In the designer there is no style, so handlers that would touch it are not attached.
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // One shared handler serves both lists. It copies the controls into the style and
                // stores it before either list creates a field.
                quickStyleInputFieldsControl.BeforeNew += quickStyleFieldsControl_BeforeNew;
                quickStyleResultFieldsControl.BeforeNew += quickStyleFieldsControl_BeforeNew;
                quickStyleInputFieldsControl.AfterNew += quickStyleInputFieldsControl_AfterNew;
                quickStyleResultFieldsControl.AfterNew += quickStyleResultFieldsControl_AfterNew;

                // The field controls request UI refreshes through this event. The _updatingStyle
                // guard in UpdateUI absorbs any nested calls these trigger.
                quickStyleInputFieldsControl.ReallyNeedUpdateUI += (_, _) => UpdateUI();
                quickStyleResultFieldsControl.ReallyNeedUpdateUI += (_, _) => UpdateUI();
            }

            UpdateUI();
        }

        /// <summary>
        /// Swaps in the style to edit. Both checks run before the assignment, so a thrown exception
        /// leaves the previous style and its bindings in place.
        /// </summary>
        public void Initialize(QuickStyle quickStyle)
        {
            ArgumentNullException.ThrowIfNull(quickStyle);

            // Replacing the style mid-binding or mid-save would let the running step write into
            // the new object.
            if (QuickStyleBusy)
            {
                throw new InvalidOperationException(
                    "Cannot replace a quick style during binding, saving or a field action.");
            }

            // The pending grid edit belongs to the old style's settings, so it must be posted
            // before the swap. If its value is rejected, the swap is refused.
            if (!CommitQuickStyleProperty())
            {
                throw new InvalidOperationException(
                    "Cannot replace a quick style with an invalid active property.");
            }

            _quickStyle = quickStyle;
            // Hides the tabs until the new style has been bound.
            _styleReady = false;

            // Before Load, the controls are not yet bound, so binding waits for the Load handler.
            if (_styleLoaded)
            {
                LoadQuickStyle();
            }
            else
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Recomputes every enabled and visible state from the flags, the name text and the row
        /// state of the field controls. Many events call it, so it has to stay free of side effects
        /// beyond those states.
        /// </summary>
        public override void UpdateUI()
        {
            // UpdateUI is virtual and can run before InitializeComponent has created buttonOK. A
            // null buttonOK means the controls do not exist yet.
            if (buttonOK == null || IsDisposed || Disposing || _updatingStyle)
            {
                return;
            }

            _updatingStyle = true;
            try
            {
                base.UpdateUI();

                // Trim makes a name of only spaces count as missing. For example, "  " leaves OK
                // and field editing disabled.
                bool nameEntered = !string.IsNullOrEmpty(textBoxName.Text.Trim());
                bool styleAvailable = _styleReady && _quickStyle != null;
                // Idle also requires that neither field control reports IsBusy, because that is
                // included in QuickStyleBusy.
                bool styleIdle = styleAvailable && !QuickStyleBusy;

                xtraTabControl1.Visible = styleAvailable;
                // While saving, the tabs stay visible but disabled. While binding they are hidden,
                // because _styleReady is false at that point.
                xtraTabControl1.Enabled = !_bindingStyle && !_savingStyle && styleAvailable;
                // Both the input list and the result list need at least one row, the same rule
                // that buttonOK_Click checks again.
                buttonOK.Enabled = styleIdle && nameEntered &&
                    quickStyleInputFieldsControl.HasRows &&
                    quickStyleResultFieldsControl.HasRows;
                // Cancel stays enabled whenever nothing is busy, even before a style is ready.
                buttonCancel.Enabled = !QuickStyleBusy;
                // Adding a field first stores the style under its name, so both adding and editing
                // need an entered name and must be idle.
                quickStyleInputFieldsControl.AllowNew =
                    quickStyleInputFieldsControl.AllowEdit =
                    quickStyleResultFieldsControl.AllowNew =
                    quickStyleResultFieldsControl.AllowEdit =
                        styleAvailable && nameEntered && !_bindingStyle && !_savingStyle;
            }
            finally
            {
                _updatingStyle = false;
            }
        }

        /// <summary>
        /// Returns true when there is no active editor or when its value posts, and it closes the
        /// editor in both cases. Initialize, FormClosing, BeforeNew and OK all depend on this
        /// result.
        /// </summary>
        bool CommitQuickStyleProperty()
        {
            var grid = advancedSettingsPropertyGrid.UnderlyingGrid;

            // PostEditor returns false when the grid rejects the typed value. The editor is then
            // left open so the user can correct it.
            if (grid.ActiveEditor != null && !grid.PostEditor())
            {
                return false;
            }

            grid.CloseEditor();
            return true;
        }

        /// <summary>
        /// Disposes the designer container and then hands off to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup. Most property values come from the form's resource file.
        /// buttonOK is given DialogResult.None and is wired as AcceptButton, while buttonCancel
        /// carries DialogResult.Cancel and is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStyleEditForm));
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.quickStyleInputFieldsControl = new QuickStyleFieldsControl();
            this.label11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.textBoxName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.descriptionControl = new CombinedHtmlOrMarkdownEditorControl();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.categoryComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.resultsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.quickStyleResultFieldsControl = new QuickStyleFieldsControl();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.advancedSettingsPropertyGrid = new ExtendedPropertyGridControl();
            this.xtraTabPage3 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new ExtendedPropertyGridControl();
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
            this.resultsTabPage.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            this.xtraTabPage3.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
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
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // quickStyleInputFieldsControl
            // 
            resources.ApplyResources(this.quickStyleInputFieldsControl, "quickStyleInputFieldsControl");
            this.quickStyleInputFieldsControl.AllowEdit = false;
            this.quickStyleInputFieldsControl.AllowNew = false;
            this.quickStyleInputFieldsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("quickStyleInputFieldsControl.Appearance.Font")));
            this.quickStyleInputFieldsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("quickStyleInputFieldsControl.Appearance.FontSizeDelta")));
            this.quickStyleInputFieldsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickStyleInputFieldsControl.Appearance.FontStyleDelta")));
            this.quickStyleInputFieldsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickStyleInputFieldsControl.Appearance.GradientMode")));
            this.quickStyleInputFieldsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("quickStyleInputFieldsControl.Appearance.Image")));
            this.quickStyleInputFieldsControl.Appearance.Options.UseFont = true;
            this.quickStyleInputFieldsControl.Name = "quickStyleInputFieldsControl";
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
            this.resultsTabPage,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            this.xtraTabPage1.Controls.Add(this.categoryComboBox);
            this.xtraTabPage1.Controls.Add(this.quickStyleInputFieldsControl);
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
            // resultsTabPage
            // 
            resources.ApplyResources(this.resultsTabPage, "resultsTabPage");
            this.resultsTabPage.Controls.Add(this.quickStyleResultFieldsControl);
            this.resultsTabPage.Name = "resultsTabPage";
            // 
            // quickStyleResultFieldsControl
            // 
            resources.ApplyResources(this.quickStyleResultFieldsControl, "quickStyleResultFieldsControl");
            this.quickStyleResultFieldsControl.AllowEdit = false;
            this.quickStyleResultFieldsControl.AllowNew = false;
            this.quickStyleResultFieldsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("quickStyleResultFieldsControl.Appearance.Font")));
            this.quickStyleResultFieldsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("quickStyleResultFieldsControl.Appearance.FontSizeDelta")));
            this.quickStyleResultFieldsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickStyleResultFieldsControl.Appearance.FontStyleDelta")));
            this.quickStyleResultFieldsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickStyleResultFieldsControl.Appearance.GradientMode")));
            this.quickStyleResultFieldsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("quickStyleResultFieldsControl.Appearance.Image")));
            this.quickStyleResultFieldsControl.Appearance.Options.UseFont = true;
            this.quickStyleResultFieldsControl.Name = "quickStyleResultFieldsControl";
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
            // QuickStyleEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("QuickStyleEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("QuickStyleEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("QuickStyleEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("QuickStyleEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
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
            this.Name = "QuickStyleEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.quickStyleEditForm_FormClosing);
            this.Load += new System.EventHandler(this.quickStyleEditForm_Load);
            this.Shown += new System.EventHandler(this.quickStyleEditForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.textBoxName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).EndInit();
            this.resultsTabPage.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage3.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Marks the form as loaded, restores the saved window state, and binds a style if
        /// Initialize has already supplied one.
        /// </summary>
        private void quickStyleEditForm_Load(object sender, EventArgs e)
        {
            _styleLoaded = true;
            // Cleared first so a smaller saved size from RestoreState is not clamped. The real
            // minimum is set later by QueueQuickStyleLayout.
            MinimumSize = Size.Empty;

            // The client size is captured before RestoreState, so the comparison below can detect
            // whether a saved state changed it.
            var measuredClient = ClientSize;
            WinFormsPersistanceHelper.RestoreState(this);
            // A changed client size is taken to mean a saved state existed. Only a fresh dialog is
            // centred on its parent.
            bool restored = this.ClientSize != measuredClient;
            // Receives the 552 x 455 design client, the restored flag and the current client size.
            // The same design size is passed to ResourceMinimumOuter in the layout pass.
            DialogTableLayout.ApplyOriginalClient(
                this, typeof(QuickStyleEditForm), new Size(552, 455),
                restored, ClientSize);

            if (!restored)
            {
                CenterToParent();
            }

            // Initialize may have run before Load, and in that case the stored style is bound now.
            if (_quickStyle != null)
            {
                LoadQuickStyle();
            }

            // Runs again even when LoadQuickStyle has already run it. The handle exists by now, so
            // the layout pass it queues is actually posted.
            UpdateQuickStyleMetrics();
            UpdateUI();
        }

        /// <summary>
        /// Checks run in a fixed order: busy, then the grid commit. Only when both pass is the
        /// window state saved and the close allowed to continue.
        /// </summary>
        private void quickStyleEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while busy. DialogResult is reset so that the refused close does
            // not leave OK or Cancel behind as the result.
            if (QuickStyleBusy)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                return;
            }

            // When the grid rejects the typed value, the close is refused and the editor stays
            // open. This includes a close started by Cancel.
            if (!CommitQuickStyleProperty())
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                return;
            }

            // Size and position are saved only for a close that actually goes ahead.
            WinFormsPersistanceHelper.SaveState(this);
        }

        /// <summary>
        /// Raised by either field control before it creates a field. An exception thrown here
        /// reaches the field control that raised the event.
        /// </summary>
        private void quickStyleFieldsControl_BeforeNew(object sender, EventArgs e)
        {
            // This mirrors the AllowNew rule. Throwing here stops the field action before the
            // style is written.
            if (!_styleReady || _quickStyle == null || _bindingStyle || _savingStyle ||
                textBoxName.Text.Trim().Length == 0)
            {
                throw new InvalidOperationException(
                    "Cannot create a field for an unavailable quick style.");
            }

            // _savingStyle disables the tabs and the buttons while the style is written and
            // stored.
            _savingStyle = true;
            UpdateUI();
            try
            {
                // A failed commit throws inside the try block, so the finally block still clears
                // _savingStyle and refreshes the UI.
                if (!CommitQuickStyleProperty())
                {
                    throw new InvalidOperationException(
                        "Cannot create a field with an invalid active style property.");
                }

                // Copies the current name, category and description into the style, so
                // StoreQuickStyleIfEmpty stores what the user sees.
                FillControlsToItem();
                // The style is stored before the new field is created, using the values currently
                // in the controls.
                StoreQuickStyleIfEmpty(_quickStyle);
            }
            finally
            {
                _savingStyle = false;
                UpdateUI();
            }
        }

        /// <summary>
        /// Saves the style and closes the dialog with OK only when every check, the grid commit and
        /// the name validation pass.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // OK has no DialogResult of its own, and Enter reaches it through AcceptButton. Every
            // early return therefore leaves the dialog open.
            DialogResult = DialogResult.None;
            // This repeats the rule behind buttonOK.Enabled, checked again at the moment of the
            // click.
            if (!_styleReady || _quickStyle == null || QuickStyleBusy ||
                textBoxName.Text.Trim().Length == 0 ||
                !quickStyleInputFieldsControl.HasRows ||
                !quickStyleResultFieldsControl.HasRows)
            {
                return;
            }

            _savingStyle = true;
            UpdateUI();
            try
            {
                // The dialog stays open with the grid editor active so the user can fix the
                // rejected value.
                if (!CommitQuickStyleProperty())
                {
                    return;
                }

                // The controls are copied into the style before validation. If validation throws,
                // the style therefore already holds the entered values while the dialog stays
                // open.
                FillControlsToItem();
                // A ValidationException from this check leaves the method after the finally block,
                // so DialogResult stays None.
                _quickStyle.Validate(obj =>
                {
                    // Searches by the newly entered name. The lambda is invoked by Validate.
                    var oldStyle = FindQuickStyleByName(_quickStyle, _quickStyle.Name);

                    // A match with the same ID is this style itself and not a duplicate. For
                    // example, renaming "A" to "A" passes.
                    if (!DBObjectBase.IsNullOrEmpty(oldStyle) && oldStyle.ID != _quickStyle.ID)
                    {
                        throw new ValidationException(
                            string.Format(
                                Properties.Resources.SR_AttributeStyleEditForm_buttonOKClick_PleaseChooseAnotherName,
                                _quickStyle.Name));
                    }
                });
            }
            finally
            {
                _savingStyle = false;
                UpdateUI();
            }

            // Reached only when the commit succeeded and validation did not throw.
            DialogResult = DialogResult.OK;
            // Close raises FormClosing. By then _savingStyle has been cleared and no grid editor
            // is open, so the close goes ahead and the window state is saved.
            this.Close();
        }

        /// <summary>
        /// OK and field editing both depend on a non-blank name, so each keystroke re-evaluates
        /// them.
        /// </summary>
        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Both category events only refresh UI state. Values are read from the combo box only in
        /// FillControlsToItem.
        /// </summary>
        private void categoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void categoryComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// A new result field can change HasRows, which decides whether OK is enabled.
        /// </summary>
        private void quickStyleResultFieldsControl_AfterNew(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void quickStyleInputFieldsControl_AfterNew(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Focus is set in Shown because the control can only take focus once the form is visible.
        /// </summary>
        private void quickStyleEditForm_Shown(object sender, EventArgs e)
        {
            textBoxName.Focus();
        }

        /// <summary>
        /// Holds the table panels of all five tab pages. Padding and outer cell trimming are
        /// applied to each of them in UpdateQuickStyleMetrics.
        /// </summary>
        readonly List<DevExpress.Utils.Layout.TablePanel> _stylePageTables = new();

        /// <summary>
        /// Page one's table. It stays null until InitializeQuickStyleLayout runs, and the metrics
        /// and layout methods return early while it is null.
        /// </summary>
        DevExpress.Utils.Layout.TablePanel quickStyleTablePanel;
        /// <summary>
        /// The first flag marks a posted layout pass. The second flag is set while that pass
        /// measures, so the SizeChanged events it raises do not queue another pass.
        /// </summary>
        bool _styleLayoutQueued, _measuringStyle;

        /// <summary>
        /// Rebuilds every page as a table panel, wires the events that trigger a new layout pass,
        /// and applies the first metrics. It is called once from the constructor.
        /// </summary>
        void InitializeQuickStyleLayout()
        {
            Padding = Padding.Empty;
            xtraTabControl1.Dock = DockStyle.Fill;
            xtraTabControl1.TabIndex = 0;
            // With page padding cleared, the table padding set in UpdateQuickStyleMetrics is the
            // only inner spacing.
            foreach (DevExpress.XtraTab.XtraTabPage page in xtraTabControl1.TabPages)
                page.Padding = Padding.Empty;
            // Page one is a two-column grid. The label column starts at 63 px, and BindLabelColumn
            // adjusts it further down.
            var table = quickStyleTablePanel = WizardPageLayout.CreateTable(xtraTabPage1, false);
            table.Columns.Clear();
            table.Columns.Add(new(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 63));
            table.Columns.Add(new(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
            // Three auto-sized rows hold category, name and caption. The fourth row is relative
            // and gives the remaining height to the input fields.
            for (int r = 0; r < 3; r++)
                table.Rows.Add(new(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            table.Rows.Add(new(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));

            WizardPageLayout.PlaceControl(table, label11, 0, 0);
            WizardPageLayout.PlaceControl(table, categoryComboBox, 0, 1);
            WizardPageLayout.PlaceControl(table, label2, 1, 0);
            WizardPageLayout.PlaceControl(table, textBoxName, 1, 1);
            // The caption and the field list span both columns.
            WizardPageLayout.PlaceControl(table, label3, 2, 0); table.SetColumnSpan(label3, 2);
            WizardPageLayout.PlaceControl(table, quickStyleInputFieldsControl, 3, 0);
            table.SetColumnSpan(quickStyleInputFieldsControl, 2);
            _stylePageTables.Add(table);

            // Every other page gets a one-row table whose single control fills the page. The index
            // [^1] refers to the table just added.
            _stylePageTables.Add(WizardPageLayout.CreateTable(resultsTabPage, false));
            WizardPageLayout.AddRow(_stylePageTables[^1], quickStyleResultFieldsControl, true);
            _stylePageTables.Add(WizardPageLayout.CreateTable(xtraTabPage2, false));
            WizardPageLayout.AddRow(_stylePageTables[^1], advancedSettingsPropertyGrid, true);
            _stylePageTables.Add(WizardPageLayout.CreateTable(xtraTabPage3, false));
            WizardPageLayout.AddRow(_stylePageTables[^1], descriptionControl, true);
            _stylePageTables.Add(WizardPageLayout.CreateTable(informationTabPage, false));
            WizardPageLayout.AddRow(_stylePageTables[^1], propertyGrid, true);

            DialogTableLayout.BindLabelColumn(table,
                new List<Control>(new Control[] { label11, label2 }), 0, 0.4);
            textBoxName.UseContentBasedHeight = true;
            textBoxName.Properties.AutoHeight = categoryComboBox.Properties.AutoHeight = true;
            // The popup width is fitted to the items each time the list opens, so categories added
            // by a later bind are covered.
            categoryComboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper
                .FitPopupWidthToItems(categoryComboBox);

            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel,
                true, typeof(QuickStyleEditForm));
            FormBorderStyle = FormBorderStyle.Sizable;
            // The text and size of these controls feed the footer width and page height, so any
            // change to them queues a new measurement.
            foreach (Control control in new Control[] { buttonOK, buttonCancel, label2, label11, label3 })
            {
                control.TextChanged += (_, _) => QueueQuickStyleLayout();
                control.SizeChanged += (_, _) => QueueQuickStyleLayout();
            }
            SizeChanged += (_, _) => QueueQuickStyleLayout();
            foreach (Control control in new Control[] {
                quickStyleInputFieldsControl, quickStyleResultFieldsControl,
                advancedSettingsPropertyGrid, propertyGrid })
            {
                control.SizeChanged += (_, _) => QueueQuickStyleLayout();
                // Metrics are applied again when these controls get a handle, so values set before
                // the handle existed are refreshed.
                control.HandleCreated += (_, _) => UpdateQuickStyleMetrics();
            }
            foreach (ExtendedPropertyGridControl grid in new[] {
                advancedSettingsPropertyGrid, propertyGrid })
            {
                grid.UnderlyingGrid.HandleCreated += (_, _) => UpdateQuickStyleMetrics();
                grid.UnderlyingGrid.SizeChanged += (_, _) => QueueQuickStyleLayout();
                grid.UnderlyingGrid.FocusedRowChanged += (_, _) => QueueQuickStyleLayout();
            }
            // If the form handle does not exist yet, the layout request at the end of this call
            // returns early. Load or a HandleCreated event then posts it later.
            UpdateQuickStyleMetrics();
        }

        /// <summary>
        /// Applies the form font and DPI-scaled spacing to every control and then queues a layout
        /// pass. It runs from the constructor, Load, binding, HandleCreated, and font or DPI
        /// changes.
        /// </summary>
        void UpdateQuickStyleMetrics()
        {
            if (quickStyleTablePanel == null || IsDisposed || Disposing) return;

            // UseFont makes the form font win over the fonts loaded from resources. Without it, a
            // font or DPI change would not reach these editors.
            foreach (DevExpress.XtraEditors.BaseEdit edit in new DevExpress.XtraEditors.BaseEdit[] { textBoxName, categoryComboBox })
            { edit.Font = Font; edit.Properties.Appearance.Font = Font; edit.Properties.Appearance.Options.UseFont = true; }
            categoryComboBox.Properties.AppearanceDropDown.Font = Font;
            categoryComboBox.Properties.AppearanceDropDown.Options.UseFont = true;
            foreach (DevExpress.XtraEditors.LabelControl label in new[] { label2, label11, label3 })
            { label.Font = label.Appearance.Font = Font; label.Appearance.Options.UseFont = true; }
            foreach (Control c in new Control[] { quickStyleInputFieldsControl,
                quickStyleResultFieldsControl, descriptionControl }) c.Font = Font;
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { buttonOK, buttonCancel })
            {
                button.Font = button.Appearance.Font = Font;
                button.Appearance.Options.UseFont = true;
                // Spacing is given in logical units. For example, LogicalToDeviceUnits(12) is 12
                // px at 96 DPI and 18 px at 144 DPI.
                button.Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0);
                // The button's resource size is scaled to device units, so its minimum grows with
                // the DPI.
                button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(QuickStyleEditForm), button));
                // MaximumSize is cleared so a longer translated caption can widen the button.
                button.MaximumSize = Size.Empty;
                button.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
            }
            foreach (var table in _stylePageTables)
                table.Padding = new Padding(LogicalToDeviceUnits(16));
            formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
            foreach (var label in new[] { label11, label2 })
                label.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
            foreach (Control edit in new Control[] { categoryComboBox, textBoxName })
                edit.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(6));
            label3.Margin = new Padding(0, LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(4));
            quickStyleInputFieldsControl.Margin = Padding.Empty;
            // Runs after the padding has been set, so the trim works on the final table spacing.
            foreach (var table in _stylePageTables) WizardPageLayout.TrimOuterCellSpacing(table);
            xtraTabControl1.AppearancePage.Header.Font = Font;
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            formBottomPanel1.NormalizeFooterLayout();
            QueueQuickStyleLayout();
        }

        /// <summary>
        /// Recomputes MinimumSize from measured control sizes on a later message-loop turn, so that
        /// many events in a row cost only one pass.
        /// </summary>
        void QueueQuickStyleLayout()
        {
            // The layout pass is coalesced into one posted call. Calls made while measuring are
            // ignored, because measuring itself raises SizeChanged.
            if (_styleLayoutQueued || _measuringStyle || !IsHandleCreated ||
                IsDisposed || Disposing || quickStyleTablePanel == null) return;
            _styleLayoutQueued = true;
            // BeginInvoke needs a window handle, which is why the guard above checks
            // IsHandleCreated.
            BeginInvoke(new Action(() =>
            {
                // Cleared before measuring, so that changes raised after this point can queue a
                // new pass.
                _styleLayoutQueued = false;
                // A hidden form is skipped, and a later size or font event queues the pass again.
                if (IsDisposed || Disposing || !Visible) return;
                _measuringStyle = true;
                try
                {
                    // The property grids are configured for the current font before their minimum
                    // heights are read further down.
                    foreach (ExtendedPropertyGridControl grid in new[] { advancedSettingsPropertyGrid, propertyGrid })
                        grid.ConfigureEditorLayout(Font);
                    // At 96 DPI, the footer height is the taller button minimum plus 12 px padding
                    // at the top and 12 px at the bottom.
                    int footerHeight = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) + formBottomPanel1.Padding.Vertical;
                    // Each button counts at its minimum or preferred width, whichever is larger.
                    // For example, two 100 px buttons at 96 DPI give 100 + 100 + 6 + 6 + 24 = 236.
                    int footerWidth = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(Size.Empty).Width) +
                        Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(Size.Empty).Width) +
                        buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;

                    // This is the tab control's border and header size. Subtracting it here makes
                    // the later CalcSizeByPageClient add it back only once.
                    var pageChrome = xtraTabControl1.CalcSizeByPageClient(Size.Empty);
                    // This takes the wider of the footer and the widest field list plus the table
                    // padding. For example, a footer of 236 with a page chrome width of 4 gives
                    // 232, an editor minimum of 400 gives 400 + 32 + 0 = 432, and the result is
                    // 432.
                    int minimumClientWidth = Math.Max(footerWidth - pageChrome.Width,
                        Math.Max(Math.Max(quickStyleInputFieldsControl.MinimumSize.Width,
                            quickStyleInputFieldsControl.GetEditorMinimumSize(0).Width),
                            Math.Max(quickStyleResultFieldsControl.MinimumSize.Width,
                                quickStyleResultFieldsControl.GetEditorMinimumSize(0).Width)) +
                            quickStyleTablePanel.Padding.Horizontal + quickStyleInputFieldsControl.Margin.Horizontal);

                    // The width inside the table padding and the control margin. The label caption
                    // and the field-list minimum heights are measured at this width.
                    int innerWidth = minimumClientWidth - quickStyleTablePanel.Padding.Horizontal - quickStyleInputFieldsControl.Margin.Horizontal;
                    // The label wrap width is a quarter of the inner width. For example, a minimum
                    // client width of 500 with 32 px table padding gives 468 / 4 = 117, and
                    // subtracting the 6 px label margin leaves 111.
                    int fieldWidth = Math.Max(1, (minimumClientWidth - quickStyleTablePanel.Padding.Horizontal) / 4 - label2.Margin.Horizontal);
                    // The minimum page height is the taller of page one's stacked rows and the
                    // result field list.
                    int pageHeight = Math.Max(
                        Math.Max(label2.GetPreferredSize(new Size(fieldWidth, 0)).Height, textBoxName.GetPreferredSize(Size.Empty).Height) +
                        Math.Max(label11.GetPreferredSize(new Size(fieldWidth, 0)).Height, categoryComboBox.GetPreferredSize(Size.Empty).Height) +
                        label3.GetPreferredSize(new Size(innerWidth, 0)).Height + label2.Margin.Vertical + label11.Margin.Vertical + label3.Margin.Vertical +
                        quickStyleInputFieldsControl.GetEditorMinimumSize(innerWidth).Height,
                        quickStyleResultFieldsControl.GetEditorMinimumSize(innerWidth).Height);
                    // The property grids' own minimums must also fit, because all pages share one
                    // height.
                    pageHeight = Math.Max(pageHeight, Math.Max(advancedSettingsPropertyGrid.MinimumSize.Height, propertyGrid.MinimumSize.Height));
                    // Converts the minimum page client size into the size the tab control needs,
                    // which adds its headers and borders.
                    var pageSize = xtraTabControl1.CalcSizeByPageClient(new Size(minimumClientWidth,
                        pageHeight + quickStyleTablePanel.Padding.Vertical +
                        quickStyleInputFieldsControl.Margin.Vertical));
                    // Gives the outer minimum derived from the 552 x 455 design client. The final
                    // MinimumSize is never allowed below this.
                    var originalSize = DialogTableLayout.ResourceMinimumOuter(this,
                        typeof(QuickStyleEditForm), new Size(552, 455));
                    // The window chrome, meaning the outer size minus the client size. For
                    // example, a Width of 568 with a ClientSize.Width of 552 gives 16.
                    var chromeSize = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
                    // The minimum never falls below the size derived from the 552 x 455 design
                    // client. The window chrome is added because MinimumSize is an outer size.
                    MinimumSize = new Size(Math.Max(originalSize.Width,
                        Math.Max(footerWidth, pageSize.Width) + chromeSize.Width),
                        Math.Max(originalSize.Height,
                            pageSize.Height + footerHeight + chromeSize.Height));
                    // The new spacing and minimums are applied at once, without waiting for the
                    // next resize.
                    quickStyleTablePanel.PerformLayout();
                }
                finally
                {
                    _measuringStyle = false;
                }
            }));
        }

        /// <summary>
        /// A font change alters every measured size, so metrics and layout are computed again.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdateQuickStyleMetrics(); }
        /// <summary>
        /// A DPI change alters LogicalToDeviceUnits, so all spacing is scaled again.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e) { base.OnDpiChanged(e); UpdateQuickStyleMetrics(); }

        /// <summary>
        /// These virtual hooks are the only places where the form reaches the project and the host.
        /// The defaults go through MainHost.Current or through the style's own project.
        /// </summary>
        protected virtual IEnumerable<string> ReadQuickStyleCategories()
        {
            return MainHost.Current.CurrentProject.QuickManager.GetAllDistinctQuickStyleCategoryNames();
        }

        protected virtual string ReadQuickStyleImagesPath(QuickStyle style)
        {
            // The same path is passed to SetRawText and GetRawText, so placeholders and image
            // deletion use one folder.
            return style.HtmlEditorInlineImagesFolderPath.FullName;
        }

        protected virtual string ReadQuickStyleImagesUrl(QuickStyle style)
        {
            return MainHost.Current.DesktopResources.GetImagesUrl(style);
        }

        /// <summary>
        /// Called from quickStyleFieldsControl_BeforeNew after the controls have been copied into
        /// the style.
        /// </summary>
        protected virtual void StoreQuickStyleIfEmpty(QuickStyle style)
        {
            style.StoreIfEmpty();
        }

        /// <summary>
        /// May return this same style. The OK validation compares IDs to tell it apart from a true
        /// duplicate.
        /// </summary>
        protected virtual QuickStyle FindQuickStyleByName(QuickStyle style, string name)
        {
            return style.Project.QuickManager.GetQuickStyleByName(name);
        }

        /// <summary>
        /// The information grid is filled only when CheckHideInformationTabPage returns true for
        /// the page. Otherwise propertyGrid is left untouched.
        /// </summary>
        protected virtual void InitializeQuickStyleInformation(QuickStyle style)
        {
            if (CheckHideInformationTabPage(informationTabPage))
            {
                BindInformationsToPropertyGrid(style, propertyGrid);
            }
        }
    }
}
