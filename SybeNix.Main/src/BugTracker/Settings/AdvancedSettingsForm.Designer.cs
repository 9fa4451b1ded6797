using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ZetaShortPaths;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;

namespace SybeNix.Main.BugTracker.Settings
{
    partial class AdvancedSettingsForm
    {
        private IContainer components;
        private MyPanelControl panel1;
        private MyComboBoxEdit valueTextBox;
        private MyListBoxControl itemsListBox;
        private MyComboBoxEdit nameTextBox;
        private MySimpleButton buttonRemove;
        private MySimpleButton buttonAdd;
        private MyLabelControl noDropDownItemsLabel;
        private MyLabelControl valueLabel;
        private MyLabelControl nameLabel;
        private MySimpleButton buttonOK;
        private MySimpleButton buttonCancel;
        private System.Windows.Forms.Timer noDropDownItemsHintTimer;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private FormBottomPanel formBottomPanel1;
        private TablePanel advancedSettingsTablePanel;
        private TablePanel advancedDetailsTablePanel;

        public AdvancedSettingsForm()
        {
            InitializeComponent();
            InitializeAdvancedSettingsLayout();
        }

        private int bugTrackerProjectID
        {
            get { return GetAdvancedSettingsProjectId(); }
        }

        public void SetAdvancedSettings(
            SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider
                projectPropertyGridProvider, BugTrackerApi.Common.BugTrackerApi bugTrackerApi,
            System.Collections.Generic.Dictionary<string, string> value, string[] supportedAdvancedSettingNames)
        {
            var initialFlag = _isInsideInitialFill;
            _isInsideInitialFill = true; // SelectedIndexChanged sonst bldoor die ganze initialisierung jagen (wird sehr viel aufgerufen)
            _previousIndex = -1;
            try
            {
                _projectPropertyGridProvider = projectPropertyGridProvider;
                _bugTrackerApi = bugTrackerApi;
                _advancedSettings = new System.Collections.Generic.Dictionary<string, string>(value);
                _supportedAdvancedSettingNames = supportedAdvancedSettingNames;
                _cachedListDefaults = null;
                _previousKey = null;
                _projectIDCache = default(int?);
                _nameHasChanged = true;

                noDropDownItemsHintTimer.Stop();
                noDropDownItemsLabel.Visible = false;

                putSettingsToList();
                initiallyFillLists();
            }
            finally
            {
                _isInsideInitialFill = initialFlag;
            }

            if (!_isInsideInitialFill)
            {
                itemsListBox_SelectedIndexChanged(null, null);
            }
        }

        public System.Collections.Generic.Dictionary<string, string> GetAdvancedSettings()
        {
            updateDetailsToList(itemsListBox.SelectedIndex, true);
            putListToSettings();
            return _advancedSettings;
        }

        private bool _nameHasChanged = true;

        private bool checkGetCanFillListValues()
        {
            if (nameTextBox.Enabled && !string.IsNullOrEmpty(nameTextBox.Text.Trim())
                && HasAdvancedSettingsDefaultsSource
                && (bugTrackerProjectID > 0 || (_projectPropertyGridProvider == null ||
                                                _projectPropertyGridProvider.BugtrackerType !=
                                                BugTrackerType.Redmine))
                && isPredefinedName(nameTextBox.Text.Trim()))
            {
                var key = nameTextBox.Text.Trim();
                if (_previousKey == null || key != _previousKey || _nameHasChanged)
                {
                    _cachedListDefaults = null;
                    _previousKey = null;

                    try
                    {
                        _cachedListDefaults = ReadAdvancedSettingsDefaults(key);
                        _previousKey = key;
                    }
                    catch (System.Exception ex)
                    {
                        Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
                            "Intentionally silently ignoring exception from bug tracker while trying to retrieve list of values.",
                            ex);
                    }
                }

                _nameHasChanged = false;

                return _cachedListDefaults != null && _cachedListDefaults.Length > 0;
            }

            _cachedListDefaults = null;
            _previousKey = null;
            return false;
        }

        private bool isPredefinedName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length <= 0)
            {
                return false;
            }
            foreach (string entry in nameTextBox.Properties.Items)
            {
                if (!string.IsNullOrEmpty(entry) && name.Trim().EqualsNoCase(entry.Trim()))
                {
                    return true;
                }
            }

            return false;
        }

        private void valueTextBox_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this,
                       Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursorOption.ShortSleep))
            {
                if (checkGetCanFillListValues())
                {
                    valueTextBox.Properties.Items.Clear();
                    foreach (DorbevanListItem value in _cachedListDefaults)
                    {
                        string item =
                            BugTrackerApi.Common.BugTrackerHelper.CombineAdvancedSettingValue(value.Name, value.Value);
                        if (!string.IsNullOrEmpty(item) && item.Length > 0)
                        {
                            valueTextBox.Properties.Items.Add(item);
                        }
                    }

                    // do not open empty list
                    e.Cancel = valueTextBox.Properties.Items.Count <= 0;
                }
                else
                {
                    e.Cancel = true;
                }

                if (e.Cancel)
                {
                    noDropDownItemsHintTimer.Stop();
                    noDropDownItemsLabel.Visible = true;
                    noDropDownItemsHintTimer.Start();
                    return;
                }

                noDropDownItemsHintTimer.Stop();
                noDropDownItemsHintTimer.Enabled = false;
                noDropDownItemsLabel.Visible = false;
            }
        }

        private void noDropDownItemsHintTimer_Tick(object sender, System.EventArgs e)
        {
            noDropDownItemsHintTimer.Stop();
            noDropDownItemsHintTimer.Enabled = false;
            noDropDownItemsLabel.Visible = false;
        }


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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AdvancedSettingsForm));
            this.panel1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.valueTextBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.itemsListBox = new ExtendedControlsLibrary.Skinning.CustomListBox.MyListBoxControl();
            this.nameTextBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonAdd = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.noDropDownItemsLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.valueLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.nameLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.noDropDownItemsHintTimer = new System.Windows.Forms.Timer(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.valueTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Appearance.BackColor =
                ((System.Drawing.Color)(resources.GetObject("panel1.Appearance.BackColor")));
            this.panel1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panel1.Appearance.FontSizeDelta")));
            this.panel1.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("panel1.Appearance.FontStyleDelta")));
            this.panel1.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panel1.Appearance.GradientMode")));
            this.panel1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panel1.Appearance.Image")));
            this.panel1.Appearance.Options.UseBackColor = true;
            this.panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panel1.Controls.Add(this.valueTextBox);
            this.panel1.Controls.Add(this.itemsListBox);
            this.panel1.Controls.Add(this.nameTextBox);
            this.panel1.Controls.Add(this.buttonRemove);
            this.panel1.Controls.Add(this.buttonAdd);
            this.panel1.Controls.Add(this.noDropDownItemsLabel);
            this.panel1.Controls.Add(this.valueLabel);
            this.panel1.Controls.Add(this.nameLabel);
            this.panel1.Name = "panel1";
            // 
            // valueTextBox
            // 
            resources.ApplyResources(this.valueTextBox, "valueTextBox");
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.Properties.AccessibleDescription =
                ((string)(resources.GetObject("valueTextBox.Properties.AccessibleDescription")));
            this.valueTextBox.Properties.AccessibleName =
                ((string)(resources.GetObject("valueTextBox.Properties.AccessibleName")));
            this.valueTextBox.Properties.Appearance.Font =
                ((System.Drawing.Font)(resources.GetObject("valueTextBox.Properties.Appearance.Font")));
            this.valueTextBox.Properties.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("valueTextBox.Properties.Appearance.FontSizeDelta")));
            this.valueTextBox.Properties.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject(
                    "valueTextBox.Properties.Appearance.FontStyleDelta")));
            this.valueTextBox.Properties.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "valueTextBox.Properties.Appearance.GradientMode")));
            this.valueTextBox.Properties.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("valueTextBox.Properties.Appearance.Image")));
            this.valueTextBox.Properties.Appearance.Options.UseFont = true;
            this.valueTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("valueTextBox.Properties.AutoHeight")));
            this.valueTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(
                    resources.GetObject("valueTextBox.Properties.Buttons"))))
            });
            this.valueTextBox.Properties.DropDownRows = 15;
            this.valueTextBox.Properties.NullValuePrompt = ((string)(resources.GetObject("valueTextBox.Properties.NullValuePrompt")));
            this.valueTextBox.Properties.NullValuePromptShowForEmptyValue =
                ((bool)(resources.GetObject("valueTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.valueTextBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.valueTextBox_QueryPopUp);
            this.valueTextBox.TextChanged += new System.EventHandler(this.valueTextBox_TextChanged);
            // 
            // itemsListBox
            // 
            resources.ApplyResources(this.itemsListBox, "itemsListBox");
            this.itemsListBox.Appearance.Font =
                ((System.Drawing.Font)(resources.GetObject("itemsListBox.Appearance.Font")));
            this.itemsListBox.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("itemsListBox.Appearance.FontSizeDelta")));
            this.itemsListBox.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("itemsListBox.Appearance.FontStyleDelta")));
            this.itemsListBox.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "itemsListBox.Appearance.GradientMode")));
            this.itemsListBox.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("itemsListBox.Appearance.Image")));
            this.itemsListBox.Appearance.Options.UseFont = true;
            this.itemsListBox.Name = "itemsListBox";
            this.itemsListBox.SelectedIndexChanged += new System.EventHandler(this.itemsListBox_SelectedIndexChanged);
            this.itemsListBox.SelectedValueChanged += new System.EventHandler(this.itemsListBox_SelectedIndexChanged);
            this.itemsListBox.TabStopChanged += new System.EventHandler(this.itemsListBox_SelectedIndexChanged);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Properties.AccessibleDescription =
                ((string)(resources.GetObject("nameTextBox.Properties.AccessibleDescription")));
            this.nameTextBox.Properties.AccessibleName =
                ((string)(resources.GetObject("nameTextBox.Properties.AccessibleName")));
            this.nameTextBox.Properties.Appearance.Font =
                ((System.Drawing.Font)(resources.GetObject("nameTextBox.Properties.Appearance.Font")));
            this.nameTextBox.Properties.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("nameTextBox.Properties.Appearance.FontSizeDelta")));
            this.nameTextBox.Properties.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("nameTextBox.Properties.Appearance.FontStyleDelta")));
            this.nameTextBox.Properties.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "nameTextBox.Properties.Appearance.GradientMode")));
            this.nameTextBox.Properties.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("nameTextBox.Properties.Appearance.Image")));
            this.nameTextBox.Properties.Appearance.Options.UseFont = true;
            this.nameTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("nameTextBox.Properties.AutoHeight")));
            this.nameTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(
                    resources.GetObject("nameTextBox.Properties.Buttons"))))
            });
            this.nameTextBox.Properties.DropDownRows = 15;
            this.nameTextBox.Properties.NullValuePrompt = ((string)(resources.GetObject("nameTextBox.Properties.NullValuePrompt")));
            this.nameTextBox.Properties.NullValuePromptShowForEmptyValue =
                ((bool)(resources.GetObject("nameTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.nameTextBox.SelectedIndexChanged +=
                new System.EventHandler(this.nameTextBox_TextChanged);
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Appearance.Font =
                ((System.Drawing.Font)(resources.GetObject("buttonRemove.Appearance.Font")));
            this.buttonRemove.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("buttonRemove.Appearance.FontSizeDelta")));
            this.buttonRemove.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("buttonRemove.Appearance.FontStyleDelta")));
            this.buttonRemove.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "buttonRemove.Appearance.GradientMode")));
            this.buttonRemove.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("buttonRemove.Appearance.Image")));
            this.buttonRemove.Appearance.Options.UseFont = true;
            this.buttonRemove.ImageOptions.ImageIndex =
                ((int)(resources.GetObject("buttonRemove.ImageOptions.ImageIndex")));
            this.buttonRemove.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonRemove.ImageOptions.SvgImage")));
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.WantDrawFocusRectangle = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdd.Appearance.Font")));
            this.buttonAdd.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("buttonAdd.Appearance.FontSizeDelta")));
            this.buttonAdd.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("buttonAdd.Appearance.FontStyleDelta")));
            this.buttonAdd.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "buttonAdd.Appearance.GradientMode")));
            this.buttonAdd.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("buttonAdd.Appearance.Image")));
            this.buttonAdd.Appearance.Options.UseFont = true;
            this.buttonAdd.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonAdd.ImageOptions.ImageIndex")));
            this.buttonAdd.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonAdd.ImageOptions.SvgImage")));
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.WantDrawFocusRectangle = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // noDropDownItemsLabel
            // 
            resources.ApplyResources(this.noDropDownItemsLabel, "noDropDownItemsLabel");
            this.noDropDownItemsLabel.Appearance.Font =
                ((System.Drawing.Font)(resources.GetObject("noDropDownItemsLabel.Appearance.Font")));
            this.noDropDownItemsLabel.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("noDropDownItemsLabel.Appearance.FontSizeDelta")));
            this.noDropDownItemsLabel.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("noDropDownItemsLabel.Appearance.FontStyleDelta")));
            this.noDropDownItemsLabel.Appearance.ForeColor =
                ((System.Drawing.Color)(resources.GetObject("noDropDownItemsLabel.Appearance.ForeColor")));
            this.noDropDownItemsLabel.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "noDropDownItemsLabel.Appearance.GradientMode")));
            this.noDropDownItemsLabel.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("noDropDownItemsLabel.Appearance.Image")));
            this.noDropDownItemsLabel.Appearance.Options.UseFont = true;
            this.noDropDownItemsLabel.Appearance.Options.UseForeColor = true;
            this.noDropDownItemsLabel.Appearance.Options.UseTextOptions = true;
            this.noDropDownItemsLabel.Appearance.TextOptions.HAlignment =
                DevExpress.Utils.HorzAlignment.Center;
            this.noDropDownItemsLabel.Name = "noDropDownItemsLabel";
            // 
            // valueLabel
            // 
            resources.ApplyResources(this.valueLabel, "valueLabel");
            this.valueLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("valueLabel.Appearance.Font")));
            this.valueLabel.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("valueLabel.Appearance.FontSizeDelta")));
            this.valueLabel.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("valueLabel.Appearance.FontStyleDelta")));
            this.valueLabel.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "valueLabel.Appearance.GradientMode")));
            this.valueLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("valueLabel.Appearance.Image")));
            this.valueLabel.Appearance.Options.UseFont = true;
            this.valueLabel.Name = "valueLabel";
            // 
            // nameLabel
            // 
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameLabel.Appearance.Font")));
            this.nameLabel.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("nameLabel.Appearance.FontSizeDelta")));
            this.nameLabel.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("nameLabel.Appearance.FontStyleDelta")));
            this.nameLabel.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "nameLabel.Appearance.GradientMode")));
            this.nameLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("nameLabel.Appearance.Image")));
            this.nameLabel.Appearance.Options.UseFont = true;
            this.nameLabel.Name = "nameLabel";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex =
                ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // noDropDownItemsHintTimer
            // 
            this.noDropDownItemsHintTimer.Interval = 2000;
            this.noDropDownItemsHintTimer.Tick += new System.EventHandler(this.noDropDownItemsHintTimer_Tick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new BarItem[]
            {
                this.buttonMenuImport, this.buttonMenuLink
            });
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta =
                ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image =
                ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.LargeImageIndex =
                ((int)(resources.GetObject("buttonMenuImport.ImageOptions.LargeImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.LargeImageIndex =
                ((int)(resources.GetObject("buttonMenuLink.ImageOptions.LargeImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage =
                ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // AdvancedSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("AdvancedSettingsForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta =
                ((System.Drawing.FontStyle)(resources.GetObject("AdvancedSettingsForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode =
                ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject(
                    "AdvancedSettingsForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AdvancedSettingsForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.AcceptButton = this.buttonOK;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AdvancedSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.AdvancedSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.valueTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        private void putSettingsToList()
        {
            if (!_isInsidePutSettingsToList)
            {
                _isInsidePutSettingsToList = true;
                try
                {
                    nameTextBox.Properties.Items.Clear();
                    itemsListBox.Items.Clear();
                    foreach (string key in _advancedSettings.Keys)
                    {
                        itemsListBox.Items.Add(new ItemWrapper {Name = key, Value = _advancedSettings[key]});
                    }

                    if (_supportedAdvancedSettingNames != null)
                    {
                        foreach (string itemName in _supportedAdvancedSettingNames)
                        {
                            nameTextBox.Properties.Items.Add(itemName);
                        }
                    }
                }
                finally
                {
                    _isInsidePutSettingsToList = false;
                }
            }
        }

        private void putListToSettings()
        {
            _advancedSettings.Clear();
            foreach (ItemWrapper item in itemsListBox.Items)
            {
                _advancedSettings[item.Name] = item.Value;
            }
        }

        private void updateUI()
        {
            nameLabel.Visible = nameTextBox.Visible =
                valueLabel.Visible = valueTextBox.Visible = itemsListBox.SelectedIndex >= 0;
            buttonRemove.Enabled = itemsListBox.SelectedIndex >= 0;
        }

        private void fillItemToControls()
        {
        }

        private void initiallyFillLists()
        {
            itemsListBox.SelectedIndex = itemsListBox.Items.Count > 0 ? 0 : -1;
            _previousIndex = itemsListBox.SelectedIndex - 1;
        }

        #region form behavior
        private void AdvancedSettingsForm_Load(object sender, System.EventArgs e)
        {
            UpdateAdvancedSettingsMetrics();
            _isInsideInitialFill = true; // SelectedIndexChanged sonst blör die ganze initialisierung jagen (wird sehr viel aufgerufen)
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);

            CenterToParent();

            initiallyFillLists();
            fillItemToControls();
            updateUI();

            _isInsideInitialFill = false;

            itemsListBox_SelectedIndexChanged(null, null);
        }

        private void AdvancedSettingsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
        }

        #endregion

        #region event handlers
        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            _isInsideDetailsSetToControls = true;
            updateDetailsToList(itemsListBox.SelectedIndex, true);
            itemsListBox.SelectedIndex = itemsListBox.Items.Add(new ItemWrapper());
            updateUI();
            updateListToDetails(itemsListBox.SelectedIndex, true);
            _isInsideDetailsSetToControls = false;
        }

        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            if (itemsListBox.SelectedIndex < 0)
            {
                return;
            }

            _isInsideDetailsSetToControls = true;
            try
            {
                itemsListBox.Items.RemoveAt(itemsListBox.SelectedIndex);
                _previousIndex = itemsListBox.SelectedIndex;
                updateListToDetails(_previousIndex, true);
            }
            finally
            {
                _isInsideDetailsSetToControls = false;
            }

            updateUI();
        }

        private void nameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            if (!_isInsideDetailsSetToControls)
            {
                _isInsideDetailsSetToControls = true;
                updateDetailsToList(itemsListBox.SelectedIndex, false);
                // force update what's shown
                nameTextBox.Focus();
                nameTextBox.Select();
                _isInsideDetailsSetToControls = false;
            }
            _nameHasChanged = true;
            updateUI();
        }

        private void valueTextBox_TextChanged(object sender, System.EventArgs e)
        {
            updateUI();
        }

        private void itemsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateUI();
            if (!_isInsideInitialFill)
            {
                if (_previousIndex >= 0)
                {
                    updateDetailsToList(_previousIndex, false);
                }
            }

            _previousIndex = itemsListBox.SelectedIndex;
            updateListToDetails(_previousIndex, false);

            updateUI();
        }

        private void updateListToDetails(int listIndex, bool force)
        {
            // do nothing if in details update mode or index out of range
            if (!_isInsideDetailsSetToControls | force)
            {
                if (listIndex >= 0 && listIndex < itemsListBox.Items.Count)
                {
                    _isInsideDetailsSetToControls = true;
                    ItemWrapper wrapper = (ItemWrapper)itemsListBox.Items[listIndex];
                    nameTextBox.Text = wrapper.Name;
                    valueTextBox.Text = wrapper.Value;
                    _isInsideDetailsSetToControls = false;
                }
            }
        }

        private void updateDetailsToList(int listIndex, bool force)
        {
            // do nothing if in update mode or index out of range
            if ((!_isInsideDetailsSetToControls && !_isInsidePutSettingsToList) | force)
            {
                if (listIndex >= 0 && listIndex < itemsListBox.Items.Count)
                {
                    _isInsideDetailsSetToControls = true;
                    ItemWrapper wrapper = (ItemWrapper)itemsListBox.Items[listIndex];
                    wrapper.Name = nameTextBox.Text.Trim();
                    wrapper.Value = valueTextBox.Text.Trim();
                    itemsListBox.Items[listIndex] = wrapper;
                    itemsListBox.Refresh();
                    _isInsideDetailsSetToControls = false;
                }
            }
        }
        
        private void InitializeAdvancedSettingsLayout()
        {
            advancedSettingsTablePanel = BugTrackerSettingsFormLayout.Content(panel1, nameof(advancedSettingsTablePanel), false);
            advancedSettingsTablePanel.Columns[0].Style = TablePanelEntityStyle.AutoSize;
            advancedSettingsTablePanel.Columns[0].Width = 1;
            advancedSettingsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            advancedSettingsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            advancedSettingsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(advancedSettingsTablePanel, itemsListBox, 0, 0, new System.Windows.Forms.Padding(0, 0, 0, 6));

            advancedDetailsTablePanel = new TablePanel
            {
                Name = nameof(advancedDetailsTablePanel),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                UseSkinIndents = false,
                Padding = System.Windows.Forms.Padding.Empty
            };
            advancedDetailsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            BugTrackerSettingsFormLayout.Row(advancedDetailsTablePanel, nameLabel, topSpace: 3);
            BugTrackerSettingsFormLayout.Row(advancedDetailsTablePanel, nameTextBox, topSpace: 13);
            BugTrackerSettingsFormLayout.Row(advancedDetailsTablePanel, valueLabel, topSpace: 3);
            BugTrackerSettingsFormLayout.Row(advancedDetailsTablePanel, valueTextBox, topSpace: 3);
            BugTrackerSettingsFormLayout.Row(advancedDetailsTablePanel, noDropDownItemsLabel);
            DialogTableLayout.AddCell(advancedSettingsTablePanel, advancedDetailsTablePanel, 0, 1,
                new System.Windows.Forms.Padding(15, 0, 0, 0));
            advancedDetailsTablePanel.Dock = DockStyle.Top;

            FlowLayoutPanel advancedActions = BugTrackerSettingsFormLayout.Actions("advancedSettingsActions",
                new SimpleButton[] { buttonAdd, buttonRemove });
            DialogTableLayout.AddCell(advancedSettingsTablePanel, advancedActions, 1, 0, System.Windows.Forms.Padding.Empty);

            BugTrackerSettingsFormLayout.Finish(this, formBottomPanel1, buttonOK, buttonCancel, new System.Drawing.Size(426, 307), new System.Drawing.Size(442, 345));
            BugTrackerSettingsFormLayout.FollowVisibility(noDropDownItemsLabel);
            itemsListBox.HorizontalScrollbar = true;
        }

        private void UpdateAdvancedSettingsMetrics()
        {
            MinimumSize = LogicalToDeviceUnits(new System.Drawing.Size(442, 345));
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateAdvancedSettingsMetrics();
        }
        #endregion

        #region helper classes

        private class ItemWrapper
        {
            public ItemWrapper()
            {
                Name = Resources.ItemWrapper_ItemWrapper_Name;
                Value = Resources.ItemWrapper_ItemWrapper_Value;
            }

            public override string ToString()
            {
                return Name;
            }

            public string Name { get; set; }
            public string Value { get; set; }
        }

        #endregion helper classes
    }
}
