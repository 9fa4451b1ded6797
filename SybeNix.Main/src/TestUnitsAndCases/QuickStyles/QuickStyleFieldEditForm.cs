/*
 * A dialog that edits one QuickStyleField: its name, a type picked from a list of
 * SelectableCombination items, and a property grid of settings built for that type. Initialize
 * binds the field, and once the form has loaded, LoadQuickField fills the list, selects the
 * field's type, writes the controls back into the field and builds the settings grid. Three busy
 * flags (binding, changing, saving) block re-entrant changes, and UpdateUI derives every enabled
 * state from them and from two ready flags. The layout is built in code on table panels, rescaled
 * on font or DPI change, and a minimum size is measured in a deferred pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.IconSet;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code;
using DevExpress.XtraEditors;

namespace SybeNix.Main.TestUnitsAndCases.QuickStyles
{
    public class QuickStyleFieldEditForm : ExtendedFormBase
    {
        #region Fields

        /// <summary>
        /// The field being edited. It is null until Initialize runs, and most load and save paths
        /// dereference it.
        /// </summary>
        QuickStyleField _styleField;
        /// <summary>
        /// Passed to ReadQuickFieldCombinations on every load, so it decides which type
        /// combinations the list offers.
        /// </summary>
        bool _forInput;
        /// <summary>
        /// Set in the Load handler. Before that, Initialize only stores the field, and the Load
        /// handler performs the deferred LoadQuickField.
        /// </summary>
        bool _quickFieldLoaded;
        /// <summary>
        /// True once the type list holds a valid selection for the bound field. It controls whether
        /// the tab control is shown at all.
        /// </summary>
        bool _quickFieldReady;
        /// <summary>
        /// True once the settings grid has an object for the current type. OK stays disabled until
        /// it is set.
        /// </summary>
        bool _quickFieldSettingsReady;
        /// <summary>
        /// Set while LoadQuickField pushes the field into the controls, so the type list's change
        /// event ignores the selection it sets itself.
        /// </summary>
        bool _bindingQuickField;
        /// <summary>
        /// Set while a type change rebuilds the settings grid.
        /// </summary>
        bool _changingQuickField;
        /// <summary>
        /// Set while OK writes the controls into the field.
        /// </summary>
        bool _savingQuickField;

        #endregion

        #region Form-Element-Declarations

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxName;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit typeComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private ExtendedPropertyGridControl advancedSettingsPropertyGrid;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ExtendedPropertyGridControl propertyGrid;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        /// <summary>
        /// Both tab page tables, so UpdateQuickFieldMetrics can rescale their padding together.
        /// </summary>
        private readonly List<TablePanel> _fieldPageTables = new();
        /// <summary>
        /// Null until InitializeQuickFieldLayout creates it. The metrics and layout passes return
        /// early while it is null.
        /// </summary>
        private TablePanel? quickFieldTablePanel;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// Coalesces several layout triggers into a single queued BeginInvoke.
        /// </summary>
        private bool _quickFieldLayoutQueued;
        /// <summary>
        /// Set during the deferred measurement, so size changes it causes do not queue yet another
        /// pass.
        /// </summary>
        private bool _measuringQuickField;

        #endregion

        #region Constructors

        /// <summary>
        /// Controls must exist before the code-built layout moves them into tables. UpdateUI then
        /// hides the tabs because no field is ready yet.
        /// </summary>
        public QuickStyleFieldEditForm()
        {
            InitializeComponent();
            InitializeQuickFieldLayout();
            UpdateUI();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Rebuilds the type list on every load, so a changed _forInput takes effect. It puts the
        /// information page back into the tab control if it is missing, before
        /// InitializeQuickFieldInformation decides what to bind.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            var combinations = ReadQuickFieldCombinations(_forInput).ToArray();
            typeComboBox.Properties.Items.Clear();
            typeComboBox.Properties.Items.AddRange(combinations);

            if (!xtraTabControl1.TabPages.Contains(informationTabPage))
                xtraTabControl1.TabPages.Add(informationTabPage);

            InitializeQuickFieldInformation(_styleField);
        }

        /// <summary>
        /// Selects the combination equal to the field, or else the first item. If the list is
        /// empty, the selection stays null and LoadQuickField leaves _quickFieldReady false.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            typeComboBox.SelectedItem = typeComboBox.Properties.Items.Cast<SelectableCombination>()
                .FirstOrDefault(item => item.IsEqualTo(_styleField)) ?? typeComboBox.Properties.Items.Cast<SelectableCombination>().FirstOrDefault();
            textBoxName.Text = _styleField.Name;
        }

        /// <summary>
        /// Throws instead of writing a partial field when no field is bound or no combination is
        /// selected. Both callers check the selection first.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            if (_styleField is null ||
                typeComboBox.SelectedItem is not SelectableCombination selectableCombination)
                throw new InvalidOperationException("Cannot apply a quick style field without an owner and type.");

            _styleField.FieldMainType = selectableCombination.FieldMainType;
            _styleField.FieldType = selectableCombination.FieldType;
            _styleField.Name = textBoxName.Text;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called on Load, or by Initialize after Load. The binding flag is cleared in finally even
        /// if filling throws, so the dialog cannot stay locked.
        /// </summary>
        private void LoadQuickField()
        {
            _bindingQuickField = true;
            _quickFieldReady = _quickFieldSettingsReady = false;
            UpdateUI();
            try
            {
                // Clears the grid first, so it never shows the settings of the previous field or
                // type while the new ones are built.
                advancedSettingsPropertyGrid.SelectedObject = null;
                InitiallyFillLists();
                FillItemToControls();

                // Only a real combination makes the field ready. With an empty type list, no
                // settings object is created.
                if (typeComboBox.SelectedItem is SelectableCombination)
                {
                    _quickFieldReady = true;
                    fillAdvancedSettings();
                }
            }
            finally
            {
                _bindingQuickField = false;
                UpdateUI();
            }

            // Runs after the binding flag is cleared, so the queued layout measures the final
            // content.
            UpdateQuickFieldMetrics();
        }

        /// <summary>
        /// Writes the controls into the field first, so the settings provider is created for the
        /// type now selected rather than the stored one. Note that this also copies textBoxName's
        /// text into Name.
        /// </summary>
        private void fillAdvancedSettings()
        {
            FillControlsToItem();

            // For a field that reports IsEmpty, a missing name is replaced by a new GUID string
            // before StoreNewQuickField is called.
            if (_styleField.IsEmpty)
            {
                if (string.IsNullOrEmpty(_styleField.Name))
                    _styleField.Name = Guid.NewGuid().ToString();

                StoreNewQuickField(_styleField);
            }

            var settingsObject = CreateQuickFieldSettings(_styleField);

            advancedSettingsPropertyGrid.SelectedObject = settingsObject;
            _quickFieldSettingsReady = true;
            UpdateQuickFieldMetrics();
        }

        /// <summary>
        /// True while any of the three operations is running. Initialize, closing, type changes and
        /// OK all refuse to start while it holds.
        /// </summary>
        private bool QuickFieldBusy => _bindingQuickField || _changingQuickField || _savingQuickField;

        /// <summary>
        /// Preconditions: the field is not null, no operation is running, and any open grid editor
        /// holds a valid value. If the form has not loaded yet, only the state is stored and
        /// loading waits for the Load handler.
        /// </summary>
        public void Initialize(QuickStyleField styleField, bool forInput)
        {
            ArgumentNullException.ThrowIfNull(styleField);
            if (QuickFieldBusy)
                throw new InvalidOperationException("Cannot rebind a quick style field during an active operation.");
            if (!CommitQuickFieldProperty())
                throw new InvalidOperationException("Cannot replace a quick style field while its property editor is invalid.");

            _styleField = styleField;
            _forInput = forInput;
            _quickFieldReady = false;
            if (_quickFieldLoaded)
                LoadQuickField();
            else UpdateUI();
        }

        /// <summary>
        /// Returns early when the controls are not yet assigned (buttonOK is null, e.g. when called
        /// before InitializeComponent) or while disposing.
        /// </summary>
        public override void UpdateUI()
        {
            if (IsDisposed || Disposing || buttonOK is null) return;
            base.UpdateUI();
            // The tab control becomes visible as soon as the field is ready, but it stays disabled
            // while an operation is running.
            bool ready = _quickFieldReady && _styleField is not null && !QuickFieldBusy;
            xtraTabControl1.Visible = _quickFieldReady;
            xtraTabControl1.Enabled = ready;
            // OK needs a ready and idle form, built settings, a name that is not whitespace only,
            // and a selected combination. A name of "  " counts as empty.
            buttonOK.Enabled = ready && _quickFieldSettingsReady && textBoxName.Text.Trim().Length > 0 && typeComboBox.SelectedItem is SelectableCombination;
            buttonCancel.Enabled = !QuickFieldBusy;
        }

        /// <summary>
        /// Returns false when an open grid editor rejects its value in PostEditor, and the editor
        /// then stays open. Otherwise it closes any editor so its value is in the settings object
        /// before the caller goes on.
        /// </summary>
        private bool CommitQuickFieldProperty()
        {
            var grid = advancedSettingsPropertyGrid.UnderlyingGrid;
            if (grid.ActiveEditor != null && !grid.PostEditor()) return false;
            grid.CloseEditor();
            return true;
        }

        /// <summary>
        /// The information page is disposed separately only when it has no parent. Once attached,
        /// it is disposed along with the tab control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            if (disposing)
            {
                if (informationTabPage?.Parent == null)
                    informationTabPage?.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Translate UI

        /// <summary>
        /// Vom Windows Form-Designer generierter Code
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(QuickStyleFieldEditForm));
            textBoxName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            advancedSettingsPropertyGrid = new ExtendedPropertyGridControl();
            typeComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            propertyGrid = new ExtendedPropertyGridControl();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)textBoxName.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)typeComboBox.Properties).BeginInit();
            informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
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
            textBoxName.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("textBoxName.Properties.Appearance.GradientMode");
            textBoxName.Properties.Appearance.Image = (Image)resources.GetObject("textBoxName.Properties.Appearance.Image");
            textBoxName.Properties.Appearance.Options.UseFont = true;
            textBoxName.Properties.AutoHeight = (bool)resources.GetObject("textBoxName.Properties.AutoHeight");
            textBoxName.Properties.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("textBoxName.Properties.Mask.AutoComplete");
            textBoxName.Properties.Mask.BeepOnError = (bool)resources.GetObject("textBoxName.Properties.Mask.BeepOnError");
            textBoxName.Properties.Mask.EditMask = resources.GetString("textBoxName.Properties.Mask.EditMask");
            textBoxName.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("textBoxName.Properties.Mask.IgnoreMaskBlank");
            textBoxName.Properties.Mask.MaskType = (MaskType)resources.GetObject("textBoxName.Properties.Mask.MaskType");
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
            label1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label1.Appearance.GradientMode");
            label1.Appearance.Image = (Image)resources.GetObject("label1.Appearance.Image");
            label1.Appearance.Options.UseFont = true;
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
            label2.Appearance.FontSizeDelta = (int)resources.GetObject("label2.Appearance.FontSizeDelta");
            label2.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label2.Appearance.FontStyleDelta");
            label2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label2.Appearance.GradientMode");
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
            buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
            buttonCancel.Appearance.Image = (Image)resources.GetObject("buttonCancel.Appearance.Image");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
            buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
            buttonOK.Appearance.Image = (Image)resources.GetObject("buttonOK.Appearance.Image");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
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
            xtraTabControl1.AppearancePage.Header.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode");
            xtraTabControl1.AppearancePage.Header.Image = (Image)resources.GetObject("xtraTabControl1.AppearancePage.Header.Image");
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { xtraTabPage1, informationTabPage });
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
            xtraTabPage1.Controls.Add(advancedSettingsPropertyGrid);
            xtraTabPage1.Controls.Add(typeComboBox);
            xtraTabPage1.Controls.Add(textBoxName);
            xtraTabPage1.Controls.Add(label2);
            xtraTabPage1.Controls.Add(label3);
            xtraTabPage1.Controls.Add(label1);
            xtraTabPage1.Name = "xtraTabPage1";
            // 
            // advancedSettingsPropertyGrid
            // 
            resources.ApplyResources(advancedSettingsPropertyGrid, "advancedSettingsPropertyGrid");
            advancedSettingsPropertyGrid.Appearance.Font = (Font)resources.GetObject("advancedSettingsPropertyGrid.Appearance.Font");
            advancedSettingsPropertyGrid.Appearance.FontSizeDelta = (int)resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontSizeDelta");
            advancedSettingsPropertyGrid.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontStyleDelta");
            advancedSettingsPropertyGrid.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("advancedSettingsPropertyGrid.Appearance.GradientMode");
            advancedSettingsPropertyGrid.Appearance.Image = (Image)resources.GetObject("advancedSettingsPropertyGrid.Appearance.Image");
            advancedSettingsPropertyGrid.Appearance.Options.UseFont = true;
            advancedSettingsPropertyGrid.Name = "advancedSettingsPropertyGrid";
            advancedSettingsPropertyGrid.ShowCategories = true;
            // 
            // typeComboBox
            // 
            resources.ApplyResources(typeComboBox, "typeComboBox");
            typeComboBox.Name = "typeComboBox";
            typeComboBox.Properties.AccessibleDescription = resources.GetString("typeComboBox.Properties.AccessibleDescription");
            typeComboBox.Properties.AccessibleName = resources.GetString("typeComboBox.Properties.AccessibleName");
            typeComboBox.Properties.Appearance.Font = (Font)resources.GetObject("typeComboBox.Properties.Appearance.Font");
            typeComboBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("typeComboBox.Properties.Appearance.FontSizeDelta");
            typeComboBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("typeComboBox.Properties.Appearance.FontStyleDelta");
            typeComboBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("typeComboBox.Properties.Appearance.GradientMode");
            typeComboBox.Properties.Appearance.Image = (Image)resources.GetObject("typeComboBox.Properties.Appearance.Image");
            typeComboBox.Properties.Appearance.Options.UseFont = true;
            typeComboBox.Properties.AutoHeight = (bool)resources.GetObject("typeComboBox.Properties.AutoHeight");
            typeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((ButtonPredefines)resources.GetObject("typeComboBox.Properties.Buttons")) });
            typeComboBox.Properties.DropDownRows = 20;
            typeComboBox.Properties.NullValuePrompt = resources.GetString("typeComboBox.Properties.NullValuePrompt");
            typeComboBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("typeComboBox.Properties.NullValuePromptShowForEmptyValue");
            typeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            typeComboBox.SelectedIndexChanged += typeComboBox_SelectedIndexChanged;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Appearance.Font = (Font)resources.GetObject("label3.Appearance.Font");
            label3.Appearance.FontSizeDelta = (int)resources.GetObject("label3.Appearance.FontSizeDelta");
            label3.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label3.Appearance.FontStyleDelta");
            label3.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label3.Appearance.GradientMode");
            label3.Appearance.Image = (Image)resources.GetObject("label3.Appearance.Image");
            label3.Appearance.Options.UseFont = true;
            label3.Name = "label3";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(informationTabPage, "informationTabPage");
            informationTabPage.Controls.Add(propertyGrid);
            informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(propertyGrid, "propertyGrid");
            propertyGrid.Appearance.Font = (Font)resources.GetObject("propertyGrid.Appearance.Font");
            propertyGrid.Appearance.FontSizeDelta = (int)resources.GetObject("propertyGrid.Appearance.FontSizeDelta");
            propertyGrid.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("propertyGrid.Appearance.FontStyleDelta");
            propertyGrid.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("propertyGrid.Appearance.GradientMode");
            propertyGrid.Appearance.Image = (Image)resources.GetObject("propertyGrid.Appearance.Image");
            propertyGrid.Appearance.Options.UseFont = true;
            propertyGrid.Name = "propertyGrid";
            propertyGrid.ShowCategories = true;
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
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // QuickStyleFieldEditForm
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = (int)resources.GetObject("QuickStyleFieldEditForm.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (FontStyle)resources.GetObject("QuickStyleFieldEditForm.Appearance.FontStyleDelta");
            Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("QuickStyleFieldEditForm.Appearance.GradientMode");
            Appearance.Image = (Image)resources.GetObject("QuickStyleFieldEditForm.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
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
            Name = "QuickStyleFieldEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += QuickStyleFieldEditForm_FormClosing;
            Load += QuickStyleFieldEditForm_Load;
            Shown += QuickStyleFieldEditForm_Shown;
            ((System.ComponentModel.ISupportInitialize)textBoxName.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)typeComboBox.Properties).EndInit();
            informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Clearing MinimumSize lets RestoreState apply any saved size. A ClientSize that differs
        /// afterwards means a saved size was restored, and only then is centering skipped.
        /// </summary>
        private void QuickStyleFieldEditForm_Load(object? sender, EventArgs e)
        {
            _quickFieldLoaded = true;
            MinimumSize = Size.Empty;
            var createdSize = ClientSize;
            WinFormsPersistanceHelper.RestoreState(this);
            var restoredSize = ClientSize != createdSize;
            // 454 x 455 is the client size passed as the dialog's designed size.
            DialogTableLayout.ApplyOriginalClient(this, typeof(QuickStyleFieldEditForm), new Size(454, 455), restoredSize, ClientSize);
            if (!restoredSize) CenterToParent();
            // Performs the load that Initialize deferred, if a field was bound before the form was
            // shown.
            if (_styleField is not null) LoadQuickField();
            UpdateQuickFieldMetrics();
            UpdateUI();
        }

        /// <summary>
        /// Closing is cancelled while an operation is running or while the grid holds an invalid
        /// edit. Setting DialogResult to None keeps the modal dialog open. Window state is saved
        /// only when the close goes ahead.
        /// </summary>
        private void QuickStyleFieldEditForm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            if (QuickFieldBusy)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                return;
            }
            if (!CommitQuickFieldProperty())
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                return;
            }
            WinFormsPersistanceHelper.SaveState(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// Only OK depends on the name, so a name change just re-evaluates the enabled states.
        /// </summary>
        private void textBoxName_TextChanged(object? sender, EventArgs e) => UpdateUI();

        /// <summary>
        /// Ignored while busy, which includes the selection LoadQuickField sets, and before the
        /// field is ready. A selection that is not a combination only refreshes the buttons.
        /// </summary>
        private void typeComboBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (QuickFieldBusy || !_quickFieldReady) return;
            if (typeComboBox.SelectedItem is not SelectableCombination)
            {
                UpdateUI();
                return;
            }
            _changingQuickField = true;
            UpdateUI();
            try
            {
                // If the open grid edit is invalid, the list reverts to the type still stored in
                // the field, since FillControlsToItem has not run yet. The change event this
                // raises returns at once because _changingQuickField is set.
                if (!CommitQuickFieldProperty())
                {
                    typeComboBox.SelectedItem = typeComboBox.Properties.Items.Cast<SelectableCombination>()
                        .FirstOrDefault(item => item.IsEqualTo(_styleField));
                    return;
                }
                // Resets the ready flag so OK stays disabled until fillAdvancedSettings has built
                // the settings for the new type.
                _quickFieldSettingsReady = false;
                advancedSettingsPropertyGrid.SelectedObject = null;
                fillAdvancedSettings();
            }
            finally
            {
                _changingQuickField = false;
                UpdateUI();
            }
        }

        /// <summary>
        /// DialogResult is cleared first because buttonOK carries DialogResult.OK, which would
        /// otherwise close the dialog even when a check fails.
        /// </summary>
        private void buttonOK_Click(object? sender, EventArgs e)
        {
            DialogResult = DialogResult.None;
            if (!_quickFieldReady || !_quickFieldSettingsReady || QuickFieldBusy || _styleField is null ||
                textBoxName.Text.Trim().Length == 0 || typeComboBox.SelectedItem is not SelectableCombination) return;
            _savingQuickField = true;
            UpdateUI();
            try
            {
                // An early return inside try still runs finally but skips the OK result and Close
                // below, so the dialog stays open on an invalid grid edit.
                if (!CommitQuickFieldProperty()) return;
                FillControlsToItem();
            }
            finally
            {
                _savingQuickField = false;
                UpdateUI();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void QuickStyleFieldEditForm_Shown(object? sender, EventArgs e) => textBoxName.Focus();

        /// <summary>
        /// Builds a two-column table. Row 0 holds the name label and box, row 1 the type label and
        /// list, row 2 label3 across both columns, and a fill row holds the settings grid. The
        /// information page gets its own single-row table holding propertyGrid.
        /// </summary>
        private void InitializeQuickFieldLayout()
        {
            Padding = Padding.Empty;
            xtraTabControl1.Dock = DockStyle.Fill;
            xtraTabControl1.TabIndex = 0;
            xtraTabPage1.Padding = informationTabPage.Padding = Padding.Empty;

            var panel = quickFieldTablePanel = WizardPageLayout.CreateTable(xtraTabPage1, false);
            panel.Columns.Clear();
            panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 44));
            panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            for (int row = 0; row < 3; row++) panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            WizardPageLayout.PlaceControl(panel, label2, 0, 0);
            WizardPageLayout.PlaceControl(panel, textBoxName, 0, 1);
            WizardPageLayout.PlaceControl(panel, label1, 1, 0);
            WizardPageLayout.PlaceControl(panel, typeComboBox, 1, 1);
            WizardPageLayout.PlaceControl(panel, label3, 2, 0);
            panel.SetColumnSpan(label3, 2);
            WizardPageLayout.PlaceControl(panel, advancedSettingsPropertyGrid, 3, 0);
            panel.SetColumnSpan(advancedSettingsPropertyGrid, 2);

            var informationPanel = WizardPageLayout.CreateTable(informationTabPage, false);
            WizardPageLayout.AddRow(informationPanel, propertyGrid, true);
            _fieldPageTables.Add(panel);
            _fieldPageTables.Add(informationPanel);
            DialogTableLayout.BindLabelColumn(panel, new Control[] { label2, label1 }, 0, 0.4);

            textBoxName.UseContentBasedHeight = true;
            textBoxName.Properties.AutoHeight = typeComboBox.Properties.AutoHeight = true;
            // Widen the drop-down to its longest item.
            typeComboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(typeComboBox);

            // From here on, every text or size change that can alter the needed space re-queues
            // the layout pass, and grid handle creation and Shown reapply the metrics.
            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(QuickStyleFieldEditForm));
            FormBorderStyle = FormBorderStyle.Sizable;
            foreach (Control child in new Control[] { buttonOK, buttonCancel, label1, label2, label3 })
            {
                child.TextChanged += (_, _) => queueQuickFieldLayout();
                child.SizeChanged += (_, _) => queueQuickFieldLayout();
            }
            SizeChanged += (_, _) => queueQuickFieldLayout();
            foreach (var grid in new[] { advancedSettingsPropertyGrid, propertyGrid })
            {
                grid.UnderlyingGrid.HandleCreated += (_, _) => UpdateQuickFieldMetrics();
                grid.UnderlyingGrid.SizeChanged += (_, _) => queueQuickFieldLayout();
            }
            Shown += (_, _) => UpdateQuickFieldMetrics();
            UpdateQuickFieldMetrics();
        }

        /// <summary>
        /// Pushes the form's font into each editor, label, button and tab header so that all of
        /// them scale together. It converts logical spacing to device pixels. For example, at 150
        /// percent scaling, LogicalToDeviceUnits(12) gives 18. It ends by queuing the minimum-size
        /// measurement.
        /// </summary>
        private void UpdateQuickFieldMetrics()
        {
            var panel = quickFieldTablePanel;
            if (panel is null || IsDisposed) return;

            foreach (var edit in new DevExpress.XtraEditors.BaseEdit[] { textBoxName, typeComboBox })
            {
                edit.Font = Font;
                edit.Properties.Appearance.Font = Font;
                edit.Properties.Appearance.Options.UseFont = true;
            }
            typeComboBox.Properties.AppearanceDropDown.Font = Font;
            typeComboBox.Properties.AppearanceDropDown.Options.UseFont = true;
            foreach (var label in new[] { label1, label2, label3 })
            {
                label.Font = Font;
                label.Appearance.Font = Font;
                label.Appearance.Options.UseFont = true;
            }
            foreach (var button in new[] { buttonOK, buttonCancel })
            {
                button.Font = Font;
                button.Appearance.Font = Font;
                button.Appearance.Options.UseFont = true;
                button.Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0);
                button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(QuickStyleFieldEditForm), button));
                button.MaximumSize = Size.Empty;
                button.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
            }
            foreach (var tablePanel in _fieldPageTables)
            {
                tablePanel.Padding = new Padding(LogicalToDeviceUnits(16));
            }
            formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
            foreach (var label in new[] { label2, label1 })
            {
                label.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
            }
            foreach (var edit in new Control[] { textBoxName, typeComboBox })
            {
                edit.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(6));
            }
            label3.Margin = new Padding(0, LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(4));
            advancedSettingsPropertyGrid.Margin = new Padding(0, 0, 1, 0);
            xtraTabControl1.AppearancePage.Header.Font = Font;
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            // Footer normalization and the layout queue come last, after all paddings and margins
            // have their final device values.
            formBottomPanel1.NormalizeFooterLayout();
            queueQuickFieldLayout();
        }

        /// <summary>
        /// Queues at most one pass at a time, and only once a window handle exists, since
        /// BeginInvoke needs a handle.
        /// </summary>
        private void queueQuickFieldLayout()
        {
            if (_quickFieldLayoutQueued || _measuringQuickField || !IsHandleCreated ||
                IsDisposed || Disposing || quickFieldTablePanel is null) return;
            _quickFieldLayoutQueued = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before measuring, so changes made after this point can queue
                // a fresh pass. Hidden forms skip it, and Shown triggers a new one.
                _quickFieldLayoutQueued = false;
                if (IsDisposed || Disposing || !Visible) return;
                _measuringQuickField = true;
                try
                {
                    foreach (var grid in new[] { advancedSettingsPropertyGrid, propertyGrid })
                        grid.ConfigureEditorLayout(Font);

                    // The true minimum depends on the active DPI, Font, and
                    // translated texts. Derive it only after those are applied.
                    int footerHeight = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) +
                        formBottomPanel1.Padding.Vertical;
                    // Footer width: each button at the larger of its minimum and preferred width,
                    // plus margins and panel padding. Example: 90 + 80 + 6 + 6 + 24 gives 206.
                    int buttonRow = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(Size.Empty).Width) +
                        Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(Size.Empty).Width) +
                        buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
                    // The tab control's size for an empty page client, i.e. only the border and
                    // header overhead.
                    var pageChrome = xtraTabControl1.CalcSizeByPageClient(Size.Empty);

                    // The page client width implied by the footer, at least 1, so label
                    // measurements never get a zero or negative width.
                    int contentWidth = Math.Max(1, buttonRow - pageChrome.Width);
                    // Measures the side labels at 30 percent of the table's inner width. Example:
                    // with a content width of 200 and a padding of 32, (168 * 30 / 100) - 6 gives
                    // 44.
                    int propertyLabelWidth = Math.Max(1,
                        (contentWidth - quickFieldTablePanel.Padding.Horizontal) * 30 / 100 - label1.Margin.Horizontal);
                    int wrappedLabelWidth = Math.Max(1,
                        contentWidth - quickFieldTablePanel.Padding.Horizontal - label3.Margin.Horizontal);
                    // Height of the fixed rows: name row and type row (the taller of label and
                    // editor in each), the wrapped label3, plus all margins and the table padding.
                    // The grid height is added below.
                    int propertyRow = Math.Max(label2.GetPreferredSize(new Size(propertyLabelWidth, 0)).Height,
                        textBoxName.GetPreferredSize(Size.Empty).Height) + Math.Max(label1.GetPreferredSize(new Size(propertyLabelWidth, 0)).Height,
                        typeComboBox.GetPreferredSize(Size.Empty).Height) + label3.GetPreferredSize(new Size(wrappedLabelWidth, 0)).Height +
                        textBoxName.Margin.Vertical + typeComboBox.Margin.Vertical + label3.Margin.Vertical + quickFieldTablePanel.Padding.Vertical +
                        advancedSettingsPropertyGrid.Margin.Vertical;
                    // Converts the required page content (fixed rows plus the larger grid minimum
                    // height) into the size of the whole tab control.
                    var pageChromeWithContent = xtraTabControl1.CalcSizeByPageClient(new Size(contentWidth,
                        propertyRow + Math.Max(advancedSettingsPropertyGrid.MinimumSize.Height, propertyGrid.MinimumSize.Height)));
                    var minimum = DialogTableLayout.ResourceMinimumOuter(this, typeof(QuickStyleFieldEditForm), new Size(454, 455));
                    // The difference between the outer and client sizes turns the measured client
                    // size into a window MinimumSize. The result never drops below the resource
                    // minimum.
                    var nonClient = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
                    MinimumSize = new Size(Math.Max(minimum.Width,
                        Math.Max(buttonRow, pageChromeWithContent.Width) + nonClient.Width),
                        Math.Max(minimum.Height, pageChromeWithContent.Height + footerHeight + nonClient.Height));
                    quickFieldTablePanel.PerformLayout();
                }
                finally
                {
                    _measuringQuickField = false;
                }
            }));
        }

        /// <summary>
        /// Font changes alter all measured sizes, so the metrics are reapplied.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateQuickFieldMetrics();
        }

        /// <summary>
        /// A DPI change alters the LogicalToDeviceUnits results, so spacing is recomputed.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateQuickFieldMetrics();
        }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// These virtual hooks delegate to StyleFieldPropertyGridProviderFactory and the field by
        /// default, so a subclass can change the type list, the settings object and storing without
        /// touching the load flow.
        /// </summary>
        protected virtual IEnumerable<SelectableCombination> ReadQuickFieldCombinations(bool forInput) =>
            StyleFieldPropertyGridProviderFactory.GetSelectableCombinations(forInput);

        protected virtual QuickStyleFieldPropertyGridProviderBase CreateQuickFieldSettings(QuickStyleField field) =>
            StyleFieldPropertyGridProviderFactory.CreateByFieldType(field);

        protected virtual void StoreNewQuickField(QuickStyleField field) => field.StoreIfEmpty();

        /// <summary>
        /// Binds the field to the information grid only when CheckHideInformationTabPage returns
        /// true for the page.
        /// </summary>
        protected virtual void InitializeQuickFieldInformation(QuickStyleField field)
        {
            if (CheckHideInformationTabPage(informationTabPage))
                BindInformationsToPropertyGrid(field, propertyGrid);
        }

        #endregion

    }
}
