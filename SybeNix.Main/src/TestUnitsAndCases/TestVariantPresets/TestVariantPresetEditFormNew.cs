/*
 * Runs a WinForms dialog that edits one test variant preset: a category, a name, and an ordered
 * list of value combinations. The right grid lists every value of every variant, grouped by
 * variant. Add turns the checked values into one combination, Add All walks their Cartesian
 * product, and Remove only flags rows. The left grid is bound to a DataTable whose rows carry a
 * model, an action flag and an order position, and a row filter hides rows flagged Delete.
 * FillControlsToItem walks that table to delete, store and reorder groups and values, then picks a
 * primary if no kept row has one. Initialize must set the preset before Load, and Load fills the
 * lists, then the controls, then the button states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using ExtendedControlsLibrary.Specialized.MessageBox;
using MoreLinq;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.RuntimeWindowsMain.Code.UI;
using System.Globalization;
using DevExpress.Utils.Layout;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraEditors;
using DevExpress.XtraReports;
using DevExpress.XtraRichEdit.Keyboard;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraGrid;
using DevExpress.Data.Filtering;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Main.Main;
using SybeNix.Main.AppHost;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using SybeNix.Main.Helper.ExtendedControl;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Data;
using SybeNix.AppVersion;
using SybeNix.Main.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using VelbeLio;
using static SybeNix.Main.Main.ModernActionIcons;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets
{
    /// <summary>
    /// Dialog that edits one TestVariantPreset: its category, its name and its ordered value
    /// combinations. Edits are kept in the grid's DataTable with a per-row action, and only
    /// FillControlsToItem writes them to storage.
    /// </summary>
    public class TestVariantPresetEditFormNew : ExtendedFormBase
    {
        /// <summary>
        /// Item count label text as loaded from resources, still holding the {ItemCount}
        /// placeholder. It is only set outside design mode, so it stays null in the designer.
        /// </summary>
        private readonly string _initialItemCountLabelText;

        /// <summary>
        /// Container passed to the bar manager; Dispose releases it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MyLabelControl label11;
        private MyTextEdit textBoxName;
        private MyLabelControl label2;
        private MySimpleButton buttonCancel;
        private MySimpleButton buttonOK;
        private MySimpleButton buttonAdd;
        private MySimpleButton buttonAddAll;
        private MyLabelControl label3;
        private MySimpleButton buttonRemoveAll;
        private MySimpleButton buttonRemove;
        private MyLabelControl itemCountLabel;
        private MySimpleButton buttonSetPrimary;
        private MyXtraTabControl xtraTabControl1;
        private MyXtraTabPage xtraTabPage1;
        private MyXtraTabPage xtraTabPage2;
        private MyXtraTabPage informationTabPage;
        private ExtendedPropertyGridControl propertyGrid1;
        private MyComboBoxEdit categoryComboBox;
        private MySimpleSplitContainerControl splitContainerControl1;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private MySimpleButton buttonMoveDown;
        private MySimpleButton buttonMoveUp;
        /// <summary>
        /// Grid of the preset's combinations, bound to the DataTable built in FillItemToControls;
        /// removed rows stay in the table, flagged Delete.
        /// </summary>
        private MyGridControl assignedVariantsGridControl;
        private MyGridView assignedVariantsGridView;
        /// <summary>
        /// Grid of all variant values, bound to a List of available models and grouped and sorted
        /// by the Variant column.
        /// </summary>
        private MyGridControl availableVariantsGridControl;
        private MyGridView availableVariantsGridView;
        private GridColumn variantGridColumn;
        private GridColumn valueGridColumn;
        private FormBottomPanel formBottomPanel1;
        /// <summary>
        /// Panel holding Add, Add All, Remove and Remove All. Its preferred height and column width
        /// feed the size limits, and it is null until InitializePresetEditorLayout creates it.
        /// </summary>
        private PresetLayout.VariantActionsPanel _presetActions;

        public TestVariantPresetEditFormNew()
        {
            // Designer setup must come first, because the layout code that follows moves the
            // controls it creates into table panels and overrides some of their settings.
            InitializeComponent();
            InitializePresetEditorLayout();
            if (!DesignModeHelper.IsDesignMode)
            {
                // Captured before updateItemCountLabel first replaces {ItemCount}.
                _initialItemCountLabelText = itemCountLabel.Text;
                // Narrow cell padding for the available grid; like the label capture, it is
                // skipped in the designer.
                availableVariantsGridView.UserCellPadding = XtraGridDimensions.UserCellPaddingNarrow;
            }
        }

        /// <summary>
        /// Must be called before the form loads, since the load handler reads _preset.
        /// </summary>
        public void Initialize(TestVariantPreset preset)
        {
            // The preset is only stored here; nothing reads it until the load handler runs
            // InitiallyFillLists and FillItemToControls.
            _preset = preset;
        }

        /// <summary>
        /// Fills the category choices and the available grid, and binds the information page when
        /// the check allows it. The load handler runs it once, before FillItemToControls.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // Materialised once, so the combo box receives a fixed array of names.
            var categoryNames = ReadCategoryNames().ToArray();
            categoryComboBox.Properties.Items.Clear();
            // The combo box items collection takes objects, so each name is converted to object.
            categoryComboBox.Properties.Items.AddRange(Array.ConvertAll(categoryNames, x => (object)x));

            // The property grid is bound only when this check returns true.
            if (CheckHideInformationTabPage(informationTabPage))
            {
                BindInformationsToPropertyGrid(_preset, propertyGrid1);
            }

            var testVariants = ReadVariants();

            var all = new List<AvailableTestVariantPresetCombinationModel>();

            // One row per variant value; the available grid groups these rows by the Variant
            // column.
            foreach (var variant in testVariants)
            {
                // A variant with no values adds no row, so it never shows in the available grid or
                // in the Cartesian enumeration.
                foreach (var realValue in ReadVariantValues(variant))
                {
                    all.Add(new AvailableTestVariantPresetCombinationModel
                    {
                        Variant = variant.Title,
                        Value = realValue.Title,
                        RealVariant = variant,
                        RealVariantValue = realValue
                    });
                }
            }

            // Resets the cache so the product is computed from the list assigned next.
            maximumCartesianProduct = -1;

            // It must stay a List of available models: maximumCartesianProduct,
            // EnumerateAvailableCombinations and getItemAtIndex all cast DataSource back to this
            // type.
            availableVariantsGridControl.DataSource = all;
        }

        /// <summary>
        /// Copies the preset's category and name into the editors and builds the assigned grid's
        /// table from the stored groups.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            categoryComboBox.Text = _preset.UICategoryName;
            textBoxName.Text = _preset.Name;

            // Each stored group becomes one model holding its stored values. MakeTable also
            // receives the variant list and ResolvePresetVariantValue as a resolver, and the
            // helper decides how rows are laid out.
            var table = AssignedTestVariantPresetCombinationHelper.MakeTable(
                ReadPresetValueGroups().Select(group => new AssignedTestVariantPresetCombinationModel
                {
                    PresetValueGroup = group,
                    PresetValueCollection = ReadPresetValues(group)
                }),
                ReadVariants(),
                ResolvePresetVariantValue);

            // CustomRowFilter, the save loop and addOneItemCombination cast DataSource back to
            // DataTable, so it must stay a DataTable.
            assignedVariantsGridControl.DataSource = table;
            AssignedTestVariantPresetCombinationHelper.PrepareColumns(assignedVariantsGridView);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not when called from a
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates the controls, applies localized resources and wires every event
        /// handler. InitializePresetEditorLayout later moves many of these controls into table
        /// panels and overrides settings such as FixedPanel, padding, AcceptButton and
        /// CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TestVariantPresetEditFormNew));
            splitContainerControl1 = new MySimpleSplitContainerControl();
            assignedVariantsGridControl = new MyGridControl();
            assignedVariantsGridView = new MyGridView();
            buttonMoveDown = new MySimpleButton();
            buttonMoveUp = new MySimpleButton();
            buttonSetPrimary = new MySimpleButton();
            itemCountLabel = new MyLabelControl();
            availableVariantsGridControl = new MyGridControl();
            availableVariantsGridView = new MyGridView();
            variantGridColumn = new GridColumn();
            valueGridColumn = new GridColumn();
            buttonAdd = new MySimpleButton();
            buttonRemove = new MySimpleButton();
            buttonAddAll = new MySimpleButton();
            buttonRemoveAll = new MySimpleButton();
            label3 = new MyLabelControl();
            label11 = new MyLabelControl();
            textBoxName = new MyTextEdit();
            label2 = new MyLabelControl();
            buttonCancel = new MySimpleButton();
            buttonOK = new MySimpleButton();
            xtraTabControl1 = new MyXtraTabControl();
            xtraTabPage1 = new MyXtraTabPage();
            categoryComboBox = new MyComboBoxEdit();
            xtraTabPage2 = new MyXtraTabPage();
            informationTabPage = new MyXtraTabPage();
            propertyGrid1 = new ExtendedPropertyGridControl();
            barManager = new BarManager(components);
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            buttonMenuImport = new BarButtonItem();
            buttonMenuLink = new BarButtonItem();
            formBottomPanel1 = new FormBottomPanel();
            ((ISupportInitialize)splitContainerControl1).BeginInit();
            splitContainerControl1.Panel1.SuspendLayout();
            splitContainerControl1.Panel2.SuspendLayout();
            splitContainerControl1.SuspendLayout();
            ((ISupportInitialize)assignedVariantsGridControl).BeginInit();
            ((ISupportInitialize)assignedVariantsGridView).BeginInit();
            ((ISupportInitialize)availableVariantsGridControl).BeginInit();
            ((ISupportInitialize)availableVariantsGridView).BeginInit();
            ((ISupportInitialize)textBoxName.Properties).BeginInit();
            ((ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            ((ISupportInitialize)categoryComboBox.Properties).BeginInit();
            xtraTabPage2.SuspendLayout();
            informationTabPage.SuspendLayout();
            ((ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(splitContainerControl1, "splitContainerControl1");
            splitContainerControl1.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            splitContainerControl1.FixedPanel = FixedPanel.Panel2;
            splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            resources.ApplyResources(splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            splitContainerControl1.Panel1.Controls.Add(assignedVariantsGridControl);
            splitContainerControl1.Panel1.Controls.Add(buttonMoveDown);
            splitContainerControl1.Panel1.Controls.Add(buttonMoveUp);
            splitContainerControl1.Panel1.Controls.Add(buttonSetPrimary);
            splitContainerControl1.Panel1.Controls.Add(itemCountLabel);
            // 
            // splitContainerControl1.Panel2
            // 
            resources.ApplyResources(splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            splitContainerControl1.Panel2.Controls.Add(availableVariantsGridControl);
            splitContainerControl1.Panel2.Controls.Add(buttonAdd);
            splitContainerControl1.Panel2.Controls.Add(buttonRemove);
            splitContainerControl1.Panel2.Controls.Add(buttonAddAll);
            splitContainerControl1.Panel2.Controls.Add(buttonRemoveAll);
            splitContainerControl1.Panel2.Controls.Add(label3);
            // 
            // assignedVariantsGridControl
            // 
            resources.ApplyResources(assignedVariantsGridControl, "assignedVariantsGridControl");
            assignedVariantsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.AccessibleDescription");
            assignedVariantsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.AccessibleName");
            assignedVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = (DefaultBoolean)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip");
            assignedVariantsGridControl.EmbeddedNavigator.Anchor = (AnchorStyles)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.Anchor");
            assignedVariantsGridControl.EmbeddedNavigator.BackgroundImage = (System.Drawing.Image)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.BackgroundImage");
            assignedVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout = (ImageLayout)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout");
            assignedVariantsGridControl.EmbeddedNavigator.ImeMode = (ImeMode)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.ImeMode");
            assignedVariantsGridControl.EmbeddedNavigator.MaximumSize = (System.Drawing.Size)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.MaximumSize");
            assignedVariantsGridControl.EmbeddedNavigator.TextLocation = (NavigatorButtonsTextLocation)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.TextLocation");
            assignedVariantsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.ToolTip");
            assignedVariantsGridControl.EmbeddedNavigator.ToolTipIconType = (ToolTipIconType)resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.ToolTipIconType");
            assignedVariantsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.ToolTipTitle");
            assignedVariantsGridControl.MainView = assignedVariantsGridView;
            assignedVariantsGridControl.Name = "assignedVariantsGridControl";
            assignedVariantsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { assignedVariantsGridView });
            // 
            // assignedVariantsGridView
            // 
            resources.ApplyResources(assignedVariantsGridView, "assignedVariantsGridView");
            assignedVariantsGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            assignedVariantsGridView.GridControl = assignedVariantsGridControl;
            assignedVariantsGridView.Name = "assignedVariantsGridView";
            assignedVariantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            assignedVariantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            assignedVariantsGridView.OptionsBehavior.Editable = false;
            assignedVariantsGridView.OptionsCustomization.AllowFilter = false;
            assignedVariantsGridView.OptionsCustomization.AllowGroup = false;
            assignedVariantsGridView.OptionsCustomization.AllowSort = false;
            assignedVariantsGridView.OptionsDetail.EnableMasterViewMode = false;
            assignedVariantsGridView.OptionsMenu.EnableColumnMenu = false;
            assignedVariantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            assignedVariantsGridView.OptionsSelection.MultiSelect = true;
            assignedVariantsGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            assignedVariantsGridView.OptionsView.ShowGroupPanel = false;
            assignedVariantsGridView.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            assignedVariantsGridView.OptionsView.ShowIndicator = false;
            assignedVariantsGridView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            assignedVariantsGridView.RowCellStyle += new RowCellStyleEventHandler(assignedVariantsGridView_RowCellStyle);
            assignedVariantsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(assignedVariantsGridView_SelectionChanged);
            assignedVariantsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(assignedVariantsGridView_FocusedRowChanged);
            assignedVariantsGridView.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(assignedVariantsGridView_CustomRowFilter);
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(buttonMoveDown, "buttonMoveDown");
            buttonMoveDown.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonMoveDown.Appearance.Font");
            buttonMoveDown.Appearance.FontSizeDelta = (int)resources.GetObject("buttonMoveDown.Appearance.FontSizeDelta");
            buttonMoveDown.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonMoveDown.Appearance.FontStyleDelta");
            buttonMoveDown.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveDown.Appearance.GradientMode");
            buttonMoveDown.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonMoveDown.Appearance.Image");
            buttonMoveDown.Appearance.Options.UseFont = true;
            buttonMoveDown.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonMoveDown.ImageToTextIndent = 6;
            buttonMoveDown.ImageOptions.Image = null;
            buttonMoveDown.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_down", false);
            buttonMoveDown.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonMoveDown.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonMoveDown.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMoveDown.ImageOptions.ImageIndex");
            buttonMoveDown.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMoveDown.ImageOptions.SvgImage");
            buttonMoveDown.Name = "buttonMoveDown";
            buttonMoveDown.WantDrawFocusRectangle = true;
            buttonMoveDown.Click += new EventHandler(buttonMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(buttonMoveUp, "buttonMoveUp");
            buttonMoveUp.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonMoveUp.Appearance.Font");
            buttonMoveUp.Appearance.FontSizeDelta = (int)resources.GetObject("buttonMoveUp.Appearance.FontSizeDelta");
            buttonMoveUp.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonMoveUp.Appearance.FontStyleDelta");
            buttonMoveUp.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveUp.Appearance.GradientMode");
            buttonMoveUp.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonMoveUp.Appearance.Image");
            buttonMoveUp.Appearance.Options.UseFont = true;
            buttonMoveUp.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonMoveUp.ImageToTextIndent = 6;
            buttonMoveUp.ImageOptions.Image = null;
            buttonMoveUp.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_up", false);
            buttonMoveUp.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonMoveUp.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonMoveUp.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMoveUp.ImageOptions.ImageIndex");
            buttonMoveUp.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMoveUp.ImageOptions.SvgImage");
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.WantDrawFocusRectangle = true;
            buttonMoveUp.Click += new EventHandler(buttonMoveUp_Click);
            // 
            // buttonSetPrimary
            // 
            resources.ApplyResources(buttonSetPrimary, "buttonSetPrimary");
            buttonSetPrimary.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSetPrimary.Appearance.Font");
            buttonSetPrimary.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSetPrimary.Appearance.FontSizeDelta");
            buttonSetPrimary.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonSetPrimary.Appearance.FontStyleDelta");
            buttonSetPrimary.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSetPrimary.Appearance.GradientMode");
            buttonSetPrimary.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonSetPrimary.Appearance.Image");
            buttonSetPrimary.Appearance.Options.UseFont = true;
            buttonSetPrimary.ImageOptions.ImageIndex = (int)resources.GetObject("buttonSetPrimary.ImageOptions.ImageIndex");
            buttonSetPrimary.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonSetPrimary.ImageOptions.SvgImage");
            buttonSetPrimary.Name = "buttonSetPrimary";
            buttonSetPrimary.WantDrawFocusRectangle = true;
            buttonSetPrimary.Click += new EventHandler(buttonSetPrimary_Click);
            // 
            // itemCountLabel
            // 
            resources.ApplyResources(itemCountLabel, "itemCountLabel");
            itemCountLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("itemCountLabel.Appearance.Font");
            itemCountLabel.Appearance.FontSizeDelta = (int)resources.GetObject("itemCountLabel.Appearance.FontSizeDelta");
            itemCountLabel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("itemCountLabel.Appearance.FontStyleDelta");
            itemCountLabel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("itemCountLabel.Appearance.GradientMode");
            itemCountLabel.Appearance.Image = (System.Drawing.Image)resources.GetObject("itemCountLabel.Appearance.Image");
            itemCountLabel.Appearance.Options.UseFont = true;
            itemCountLabel.Name = "itemCountLabel";
            // 
            // availableVariantsGridControl
            // 
            resources.ApplyResources(availableVariantsGridControl, "availableVariantsGridControl");
            availableVariantsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.AccessibleDescription");
            availableVariantsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.AccessibleName");
            availableVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = (DefaultBoolean)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip");
            availableVariantsGridControl.EmbeddedNavigator.Anchor = (AnchorStyles)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.Anchor");
            availableVariantsGridControl.EmbeddedNavigator.BackgroundImage = (System.Drawing.Image)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.BackgroundImage");
            availableVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout = (ImageLayout)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout");
            availableVariantsGridControl.EmbeddedNavigator.ImeMode = (ImeMode)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.ImeMode");
            availableVariantsGridControl.EmbeddedNavigator.MaximumSize = (System.Drawing.Size)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.MaximumSize");
            availableVariantsGridControl.EmbeddedNavigator.TextLocation = (NavigatorButtonsTextLocation)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.TextLocation");
            availableVariantsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.ToolTip");
            availableVariantsGridControl.EmbeddedNavigator.ToolTipIconType = (ToolTipIconType)resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.ToolTipIconType");
            availableVariantsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.ToolTipTitle");
            availableVariantsGridControl.MainView = availableVariantsGridView;
            availableVariantsGridControl.Name = "availableVariantsGridControl";
            availableVariantsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { availableVariantsGridView });
            // 
            // availableVariantsGridView
            // 
            resources.ApplyResources(availableVariantsGridView, "availableVariantsGridView");
            availableVariantsGridView.Columns.AddRange(new GridColumn[] { variantGridColumn, valueGridColumn });
            availableVariantsGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            availableVariantsGridView.GridControl = availableVariantsGridControl;
            availableVariantsGridView.GroupCount = 1;
            availableVariantsGridView.Name = "availableVariantsGridView";
            availableVariantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            availableVariantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            availableVariantsGridView.OptionsBehavior.Editable = false;
            availableVariantsGridView.OptionsCustomization.AllowFilter = false;
            availableVariantsGridView.OptionsCustomization.AllowGroup = false;
            availableVariantsGridView.OptionsCustomization.AllowSort = false;
            availableVariantsGridView.OptionsDetail.EnableMasterViewMode = false;
            availableVariantsGridView.OptionsMenu.EnableColumnMenu = false;
            availableVariantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = 32;
            availableVariantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            availableVariantsGridView.OptionsSelection.MultiSelect = true;
            availableVariantsGridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
            availableVariantsGridView.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DefaultBoolean.False;
            availableVariantsGridView.OptionsSelection.ShowCheckBoxSelectorInGroupRow = DefaultBoolean.False;
            availableVariantsGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            availableVariantsGridView.OptionsView.ShowColumnHeaders = false;
            availableVariantsGridView.OptionsView.ShowGroupPanel = false;
            availableVariantsGridView.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            availableVariantsGridView.OptionsView.ShowIndicator = false;
            availableVariantsGridView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            availableVariantsGridView.SortInfo.AddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(variantGridColumn, ColumnSortOrder.Ascending) });
            availableVariantsGridView.GroupRowCollapsing += new DevExpress.XtraGrid.Views.Base.RowAllowEventHandler(availableVariantsGridView_GroupRowCollapsing);
            availableVariantsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(availableVariantsGridView_SelectionChanged);
            availableVariantsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(availableVariantsGridView_FocusedRowChanged);
            // 
            // variantGridColumn
            // 
            resources.ApplyResources(variantGridColumn, "variantGridColumn");
            variantGridColumn.FieldName = "Variant";
            variantGridColumn.ImageOptions.ImageIndex = (int)resources.GetObject("variantGridColumn.ImageOptions.ImageIndex");
            variantGridColumn.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("variantGridColumn.ImageOptions.SvgImage");
            variantGridColumn.Name = "variantGridColumn";
            // 
            // valueGridColumn
            // 
            resources.ApplyResources(valueGridColumn, "valueGridColumn");
            valueGridColumn.FieldName = "Value";
            valueGridColumn.ImageOptions.ImageIndex = (int)resources.GetObject("valueGridColumn.ImageOptions.ImageIndex");
            valueGridColumn.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("valueGridColumn.ImageOptions.SvgImage");
            valueGridColumn.Name = "valueGridColumn";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(buttonAdd, "buttonAdd");
            buttonAdd.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonAdd.Appearance.Font");
            buttonAdd.Appearance.FontSizeDelta = (int)resources.GetObject("buttonAdd.Appearance.FontSizeDelta");
            buttonAdd.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonAdd.Appearance.FontStyleDelta");
            buttonAdd.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonAdd.Appearance.GradientMode");
            buttonAdd.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonAdd.Appearance.Image");
            buttonAdd.Appearance.Options.UseFont = true;
            buttonAdd.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonAdd.ImageToTextIndent = 6;
            buttonAdd.ImageOptions.Image = null;
            buttonAdd.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_left", false);
            buttonAdd.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonAdd.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonAdd.ImageOptions.ImageIndex = (int)resources.GetObject("buttonAdd.ImageOptions.ImageIndex");
            buttonAdd.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonAdd.ImageOptions.SvgImage");
            buttonAdd.Name = "buttonAdd";
            buttonAdd.WantDrawFocusRectangle = true;
            buttonAdd.Click += new EventHandler(buttonAdd_Click);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(buttonRemove, "buttonRemove");
            buttonRemove.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonRemove.Appearance.Font");
            buttonRemove.Appearance.FontSizeDelta = (int)resources.GetObject("buttonRemove.Appearance.FontSizeDelta");
            buttonRemove.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonRemove.Appearance.FontStyleDelta");
            buttonRemove.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonRemove.Appearance.GradientMode");
            buttonRemove.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonRemove.Appearance.Image");
            buttonRemove.Appearance.Options.UseFont = true;
            buttonRemove.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonRemove.ImageToTextIndent = 6;
            buttonRemove.ImageOptions.Image = null;
            buttonRemove.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_right", false);
            buttonRemove.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonRemove.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonRemove.ImageOptions.ImageIndex = (int)resources.GetObject("buttonRemove.ImageOptions.ImageIndex");
            buttonRemove.ImageOptions.Location = ImageLocation.MiddleRight;
            buttonRemove.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonRemove.ImageOptions.SvgImage");
            buttonRemove.Name = "buttonRemove";
            buttonRemove.WantDrawFocusRectangle = true;
            buttonRemove.Click += new EventHandler(buttonRemove_Click);
            // 
            // buttonAddAll
            // 
            resources.ApplyResources(buttonAddAll, "buttonAddAll");
            buttonAddAll.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonAddAll.Appearance.Font");
            buttonAddAll.Appearance.FontSizeDelta = (int)resources.GetObject("buttonAddAll.Appearance.FontSizeDelta");
            buttonAddAll.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonAddAll.Appearance.FontStyleDelta");
            buttonAddAll.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonAddAll.Appearance.GradientMode");
            buttonAddAll.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonAddAll.Appearance.Image");
            buttonAddAll.Appearance.Options.UseFont = true;
            buttonAddAll.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonAddAll.ImageToTextIndent = 6;
            buttonAddAll.ImageOptions.Image = null;
            buttonAddAll.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_left2", false);
            buttonAddAll.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonAddAll.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonAddAll.ImageOptions.ImageIndex = (int)resources.GetObject("buttonAddAll.ImageOptions.ImageIndex");
            buttonAddAll.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonAddAll.ImageOptions.SvgImage");
            buttonAddAll.Name = "buttonAddAll";
            buttonAddAll.WantDrawFocusRectangle = true;
            buttonAddAll.Click += new EventHandler(buttonAddAll_Click);
            // 
            // buttonRemoveAll
            // 
            resources.ApplyResources(buttonRemoveAll, "buttonRemoveAll");
            buttonRemoveAll.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonRemoveAll.Appearance.Font");
            buttonRemoveAll.Appearance.FontSizeDelta = (int)resources.GetObject("buttonRemoveAll.Appearance.FontSizeDelta");
            buttonRemoveAll.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonRemoveAll.Appearance.FontStyleDelta");
            buttonRemoveAll.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonRemoveAll.Appearance.GradientMode");
            buttonRemoveAll.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonRemoveAll.Appearance.Image");
            buttonRemoveAll.Appearance.Options.UseFont = true;
            buttonRemoveAll.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonRemoveAll.ImageToTextIndent = 6;
            buttonRemoveAll.ImageOptions.Image = null;
            buttonRemoveAll.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_right2", false);
            buttonRemoveAll.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonRemoveAll.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            buttonRemoveAll.ImageOptions.ImageIndex = (int)resources.GetObject("buttonRemoveAll.ImageOptions.ImageIndex");
            buttonRemoveAll.ImageOptions.Location = ImageLocation.MiddleRight;
            buttonRemoveAll.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonRemoveAll.ImageOptions.SvgImage");
            buttonRemoveAll.Name = "buttonRemoveAll";
            buttonRemoveAll.WantDrawFocusRectangle = true;
            buttonRemoveAll.Click += new EventHandler(buttonRemoveAll_Click);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Appearance.Font = (System.Drawing.Font)resources.GetObject("label3.Appearance.Font");
            label3.Appearance.FontSizeDelta = (int)resources.GetObject("label3.Appearance.FontSizeDelta");
            label3.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label3.Appearance.FontStyleDelta");
            label3.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label3.Appearance.GradientMode");
            label3.Appearance.Image = (System.Drawing.Image)resources.GetObject("label3.Appearance.Image");
            label3.Appearance.Options.UseFont = true;
            label3.Name = "label3";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Appearance.Font = (System.Drawing.Font)resources.GetObject("label11.Appearance.Font");
            label11.Appearance.FontSizeDelta = (int)resources.GetObject("label11.Appearance.FontSizeDelta");
            label11.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label11.Appearance.FontStyleDelta");
            label11.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label11.Appearance.GradientMode");
            label11.Appearance.Image = (System.Drawing.Image)resources.GetObject("label11.Appearance.Image");
            label11.Appearance.Options.UseFont = true;
            label11.Name = "label11";
            // 
            // textBoxName
            // 
            resources.ApplyResources(textBoxName, "textBoxName");
            textBoxName.Bold = false;
            textBoxName.Name = "textBoxName";
            textBoxName.Properties.AccessibleDescription = resources.GetString("textBoxName.Properties.AccessibleDescription");
            textBoxName.Properties.AccessibleName = resources.GetString("textBoxName.Properties.AccessibleName");
            textBoxName.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxName.Properties.Appearance.Font");
            textBoxName.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("textBoxName.Properties.Appearance.FontSizeDelta");
            textBoxName.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("textBoxName.Properties.Appearance.FontStyleDelta");
            textBoxName.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("textBoxName.Properties.Appearance.GradientMode");
            textBoxName.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("textBoxName.Properties.Appearance.Image");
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
            textBoxName.TextChanged += new EventHandler(textBoxName_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
            label2.Appearance.FontSizeDelta = (int)resources.GetObject("label2.Appearance.FontSizeDelta");
            label2.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label2.Appearance.FontStyleDelta");
            label2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label2.Appearance.GradientMode");
            label2.Appearance.Image = (System.Drawing.Image)resources.GetObject("label2.Appearance.Image");
            label2.Appearance.Options.UseFont = true;
            label2.Name = "label2";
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
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
            buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
            buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
            buttonOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
            buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
            buttonOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
            buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // 
            // xtraTabControl1
            // 
            resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
            xtraTabControl1.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
            xtraTabControl1.AppearancePage.Header.FontSizeDelta = (int)resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta");
            xtraTabControl1.AppearancePage.Header.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta");
            xtraTabControl1.AppearancePage.Header.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode");
            xtraTabControl1.AppearancePage.Header.Image = (System.Drawing.Image)resources.GetObject("xtraTabControl1.AppearancePage.Header.Image");
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { xtraTabPage1, xtraTabPage2, informationTabPage });
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
            xtraTabPage1.Controls.Add(categoryComboBox);
            xtraTabPage1.Controls.Add(label11);
            xtraTabPage1.Controls.Add(label2);
            xtraTabPage1.Controls.Add(textBoxName);
            xtraTabPage1.Name = "xtraTabPage1";
            // 
            // categoryComboBox
            // 
            resources.ApplyResources(categoryComboBox, "categoryComboBox");
            categoryComboBox.Name = "categoryComboBox";
            categoryComboBox.Properties.AccessibleDescription = resources.GetString("categoryComboBox.Properties.AccessibleDescription");
            categoryComboBox.Properties.AccessibleName = resources.GetString("categoryComboBox.Properties.AccessibleName");
            categoryComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("categoryComboBox.Properties.Appearance.Font");
            categoryComboBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("categoryComboBox.Properties.Appearance.FontSizeDelta");
            categoryComboBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("categoryComboBox.Properties.Appearance.FontStyleDelta");
            categoryComboBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("categoryComboBox.Properties.Appearance.GradientMode");
            categoryComboBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("categoryComboBox.Properties.Appearance.Image");
            categoryComboBox.Properties.Appearance.Options.UseFont = true;
            categoryComboBox.Properties.AutoHeight = (bool)resources.GetObject("categoryComboBox.Properties.AutoHeight");
            categoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("categoryComboBox.Properties.Buttons"))
            });
            categoryComboBox.Properties.DropDownRows = 20;
            categoryComboBox.Properties.NullValuePrompt = resources.GetString("categoryComboBox.Properties.NullValuePrompt");
            categoryComboBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("categoryComboBox.Properties.NullValuePromptShowForEmptyValue");
            categoryComboBox.SelectedIndexChanged += new EventHandler(categoryComboBox_SelectedIndexChanged);
            categoryComboBox.EditValueChanged += new EventHandler(categoryComboBox_TextChanged);
            // 
            // xtraTabPage2
            // 
            resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
            xtraTabPage2.Controls.Add(splitContainerControl1);
            xtraTabPage2.Name = "xtraTabPage2";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(informationTabPage, "informationTabPage");
            informationTabPage.Controls.Add(propertyGrid1);
            informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.Appearance.Font = (System.Drawing.Font)resources.GetObject("propertyGrid1.Appearance.Font");
            propertyGrid1.Appearance.FontSizeDelta = (int)resources.GetObject("propertyGrid1.Appearance.FontSizeDelta");
            propertyGrid1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("propertyGrid1.Appearance.FontStyleDelta");
            propertyGrid1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("propertyGrid1.Appearance.GradientMode");
            propertyGrid1.Appearance.Image = (System.Drawing.Image)resources.GetObject("propertyGrid1.Appearance.Image");
            propertyGrid1.Appearance.Options.UseFont = true;
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.ShowCategories = true;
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
            formBottomPanel1.Controls.Add(buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // TestVariantPresetEditFormNew
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = (int)resources.GetObject("TestVariantPresetEditFormNew.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("TestVariantPresetEditFormNew.Appearance.FontStyleDelta");
            Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("TestVariantPresetEditFormNew.Appearance.GradientMode");
            Appearance.Image = (System.Drawing.Image)resources.GetObject("TestVariantPresetEditFormNew.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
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
            Name = "TestVariantPresetEditFormNew";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(testVariantEditForm_FormClosing);
            Load += new EventHandler(testVariantEditForm_Load);
            Shown += new EventHandler(TestVariantPresetEditFormNew_Shown);
            splitContainerControl1.Panel1.ResumeLayout(false);
            splitContainerControl1.Panel1.PerformLayout();
            splitContainerControl1.Panel2.ResumeLayout(false);
            splitContainerControl1.Panel2.PerformLayout();
            ((ISupportInitialize)splitContainerControl1).EndInit();
            splitContainerControl1.ResumeLayout(false);
            ((ISupportInitialize)assignedVariantsGridControl).EndInit();
            ((ISupportInitialize)assignedVariantsGridView).EndInit();
            ((ISupportInitialize)availableVariantsGridControl).EndInit();
            ((ISupportInitialize)availableVariantsGridView).EndInit();
            ((ISupportInitialize)textBoxName.Properties).EndInit();
            ((ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage1.PerformLayout();
            ((ISupportInitialize)categoryComboBox.Properties).EndInit();
            xtraTabPage2.ResumeLayout(false);
            informationTabPage.ResumeLayout(false);
            ((ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// A selection change alters the selected count that drives Remove, Set Primary and the
        /// move buttons.
        /// </summary>
        private void assignedVariantsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// A focus move can change which row is the first selected, and the move and Set Primary
        /// buttons read that row.
        /// </summary>
        private void assignedVariantsGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Keeps button states current when focus moves in the available grid.
        /// </summary>
        private void availableVariantsGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Re-entry guard for availableVariantsGridView_SelectionChanged; it is true only while
        /// that handler runs.
        /// </summary>
        private bool _insideSelChanged;
        private void availableVariantsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // UnselectRow and SelectRow below raise this event again; the flag makes those nested
            // calls return at once.
            if (_insideSelChanged) return;
            _insideSelChanged = true;

            // Group rows have negative handles, so this range check lets only value rows through.
            if (e.ControllerRow >= 0 &&
                e.ControllerRow < availableVariantsGridView.DataRowCount &&
                availableVariantsGridView.IsDataRow(e.ControllerRow))
            {
                // Logs each data-row selection event with its action and row handle.
                LogCentral.Current.Info($"[SelChanged] Action = {e.Action}, Controller Row = {e.ControllerRow}");

                // This branch runs when the controller row ends up selected or the action is Add.
                // Unselecting a value row skips it and only refreshes the buttons.
                if (availableVariantsGridView.IsRowSelected(e.ControllerRow) ||
                    e.Action == CollectionChangeAction.Add)
                {
                    //when a row im the childgridview gets selected
                    //allow only one selected item per (childgridview)level (aka, one per parentrow)
                    var currentItem =
                        (AvailableTestVariantPresetCombinationModel)availableVariantsGridView.GetRow(e.ControllerRow);
                    // Allows at most one selected value per variant: every other row with the same
                    // Variant title is unselected. Add then builds a combination with one value
                    // per variant.
                    for (var i = 0; i < availableVariantsGridView.DataRowCount; i++)
                    {
                        var tempCurrentITem =
                            (AvailableTestVariantPresetCombinationModel)availableVariantsGridView.GetRow(i);
                        // Rows are matched by Variant title, so two variants with the same title
                        // count as one group here.
                        if (i != e.ControllerRow && tempCurrentITem.Variant == currentItem.Variant)
                        {
                            availableVariantsGridView.UnselectRow(i);
                        }
                    }

                    // Reselects the controller row so it stays selected after the unselect pass.
                    availableVariantsGridView.SelectRow(e.ControllerRow);
                }

                // UpdateUI runs only for data-row events; group-row events only reach the flag
                // reset below.
                UpdateUI();
            }

            // Cleared so the next selection made by the user is handled again.
            _insideSelChanged = false;
        }

        private void assignedVariantsGridView_CustomRowFilter(object sender, DevExpress.XtraGrid.Views.Base.RowFilterEventArgs e)
        {
            // Rows marked Delete stay in the DataTable until save, so FillControlsToItem can
            // delete their stored objects; this filter only hides them. ShowInternalGridItems
            // turns the hiding off.
            if (AssignedTestVariantPresetCombinationHelper.ShowInternalGridItems) return;

            // The list-source index addresses the bound table's view, not a visible row handle.
            var row = (assignedVariantsGridControl.DataSource as DataTable)?.DefaultView[e.ListSourceRow];
            // The row is null when the source is not a DataTable; the grid then applies its
            // default filtering to it.
            if (row == null)
            {
                return;
            }

            var action = AssignedTestVariantPresetCombinationHelper.GetAction(row.Row);
            e.Visible = action != ActionToDo.Delete;
            // Handled tells the grid to use the Visible value set above instead of its own filter.
            e.Handled = true;
        }

        /// <summary>
        /// Works with AutoExpandAllGroups, so groups open once and then stay open.
        /// </summary>
        private void availableVariantsGridView_GroupRowCollapsing(object sender, DevExpress.XtraGrid.Views.Base.RowAllowEventArgs e)
        {
            // Groups can never collapse, so every value stays visible and selectable.
            e.Allow = false;
        }

        /// <summary>
        /// Runs for each painted cell of the assigned grid, so the model lookup repeats for every
        /// visible cell.
        /// </summary>
        private void assignedVariantsGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            DataRowView row = (DataRowView)assignedVariantsGridView.GetRow(e.RowHandle);
            // A handle with no data row gives null and keeps the default style.
            if (row == null)
            {
                return;
            }

            // The primary combination is drawn bold.
            bool? isPrimary = AssignedTestVariantPresetCombinationHelper.GetModel(row.Row)?.PresetValueGroup?.IsPrimary;
            // Programmatically set the style to bold based on the row's data
            if (isPrimary == true)
            {
                e.Appearance.Font = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.StandardFontBold; // Apply bold font
            }
        }

        /// <summary>
        /// The preset being edited; Initialize sets it, and load, add and save read it.
        /// </summary>
        private TestVariantPreset _preset;
        /// <summary>
        /// Table panel of the category and name page, created in InitializePresetEditorLayout.
        /// </summary>
        private TablePanel presetMetadataTablePanel;
        /// <summary>
        /// When false, UpdateUI still calls the base method but skips all button updates. Batch
        /// operations clear it and restore it in a finally block.
        /// </summary>
        private bool _updateUIEnabled = true;
        private int _maximumCartesianProduct = -1;
        /// <summary>
        /// Page tables in creation order: index 0 is the metadata table and index 1 the
        /// combinations table, which UpdatePresetEditorMetrics reads.
        /// </summary>
        private readonly List<TablePanel> _presetPageTables = new List<TablePanel>();

        /// <summary>
        /// Number of combinations that Add All may produce. It is compared with the warning
        /// threshold in doAddAll and with the maximum in UpdateUI.
        /// </summary>
        private int maximumCartesianProduct
        {
            get
            {
                // -1 marks the cached value as stale, and InitiallyFillLists resets it so the next
                // read recomputes from the available list. The getter casts DataSource to a List,
                // so it must not be read before InitiallyFillLists has assigned it.
                if (_maximumCartesianProduct < 0)
                {
                    // Each available model is passed to CartesianHelper as
                    // IAvailableVariantStuffModel, and the helper does the counting.
                    _maximumCartesianProduct = CartesianHelper.DoCalculateMaxCartesianProduct(
                        ((List<AvailableTestVariantPresetCombinationModel>)availableVariantsGridControl.DataSource)
                            .Select(t => (IAvailableVariantStuffModel)t).ToList());
                }

                return _maximumCartesianProduct;
            }
            // Only InitiallyFillLists writes it, and only to -1.
            set { _maximumCartesianProduct = value; }
        }

        /// <summary>
        /// Rebuilds the designer layout as DevExpress table panels for the three tab pages and the
        /// footer, and hooks the size recalculation. The constructor calls it once, after
        /// InitializeComponent.
        /// </summary>
        private void InitializePresetEditorLayout()
        {
            ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage metadataPage = xtraTabPage1;
            // The chained assignment gives all three pages and the form itself zero padding.
            Padding formPadding = xtraTabPage2.Padding = informationTabPage.Padding = metadataPage.Padding = Padding = Padding.Empty;
            // Fill docking gives the tab control the space left over by the footer and the bar
            // dock controls.
            xtraTabControl1.Dock = DockStyle.Fill;

            presetMetadataTablePanel = PresetLayout.Content(metadataPage, "presetMetadataTablePanel", 16);
            presetMetadataTablePanel.Columns.Clear();
            // Two columns, 63 px fixed for the labels and the rest for the editors. Two auto-size
            // rows hold category and name, and a stretching third row keeps them at the top.
            presetMetadataTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 63f));
            presetMetadataTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            presetMetadataTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            presetMetadataTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            presetMetadataTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
            DialogTableLayout.AddCell(presetMetadataTablePanel, label11, 0, 0, new Padding(0, 3, 6, 6));
            DialogTableLayout.AddCell(presetMetadataTablePanel, categoryComboBox, 0, 1, new Padding(0, 0, 1, 6));
            DialogTableLayout.AddCell(presetMetadataTablePanel, label2, 1, 0, new Padding(0, 3, 6, 6));
            DialogTableLayout.AddCell(presetMetadataTablePanel, textBoxName, 1, 1, new Padding(0, 0, 1, 6));
            DialogTableLayout.BindLabelColumn(presetMetadataTablePanel, new[] { label11, label2 }, 0, 0.40d);
            // Added first, so it becomes index 0 of _presetPageTables.
            _presetPageTables.Add(presetMetadataTablePanel);

            TablePanel combinationsPage = PresetLayout.Content(xtraTabPage2, "presetCombinationsTablePanel", 16);
            // Index 1; UpdatePresetEditorMetrics reads this entry's Padding.
            _presetPageTables.Add(combinationsPage);
            // With FixedPanel None, both sides resize with the form instead of the available list
            // keeping a fixed width.
            splitContainerControl1.FixedPanel = FixedPanel.None;
            PresetLayout.Row(combinationsPage, splitContainerControl1, true);

            // Assigned side has three rows: the count label on top, the grid and the action panel
            // in the stretching middle row, and the order buttons at the bottom.
            TablePanel assignedPage = PresetLayout.Content(splitContainerControl1.Panel1, "presetAssignedTablePanel");
            assignedPage.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            assignedPage.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            assignedPage.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
            assignedPage.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(assignedPage, itemCountLabel, 0, 0, new Padding(0, 0, 0, 4));
            // The right padding of 12 separates the grid from the action panel placed next to it
            // in the same row.
            DialogTableLayout.AddCell(assignedPage, assignedVariantsGridControl, 1, 0, new Padding(0, 0, 12, 0));
            // The Add and Remove buttons go into one panel, which sits beside the assigned grid in
            // row 1, column 1.
            _presetActions = PresetLayout.VariantActions("presetCombinationActions", new SimpleButton[] { buttonAdd, buttonAddAll }, new SimpleButton[] { buttonRemove, buttonRemoveAll }, typeof(TestVariantPresetEditFormNew));
            assignedPage.Controls.Add(_presetActions);
            assignedPage.SetCell(_presetActions, 1, 1);
            // Bottom row: the move buttons on the left, Set Primary on the right, and a stretching
            // column between them.
            var presetOrderTablePanel = new TablePanel
            {
                Name = "presetOrderTablePanel",
                Dock = DockStyle.Fill,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0, 8, 12, 0),
                Padding = Padding.Empty
            };
            presetOrderTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            presetOrderTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            presetOrderTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            presetOrderTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            var presetOrderActions = PresetLayout.Actions("presetOrderActions", new SimpleButton[] { buttonMoveUp, buttonMoveDown });
            foreach (var button in new[] { buttonMoveUp, buttonMoveDown, buttonSetPrimary })
            {
                button.Margin = new Padding(0, 0, 8, 0);
            }
            // Set Primary is last in its row, so the right margin the loop gave it is dropped.
            buttonSetPrimary.Margin = Padding.Empty;
            presetOrderActions.Margin = Padding.Empty;
            presetOrderTablePanel.Controls.Add(presetOrderActions);
            presetOrderTablePanel.SetCell(presetOrderActions, 0, 0);
            presetOrderTablePanel.Controls.Add(buttonSetPrimary);
            presetOrderTablePanel.SetCell(buttonSetPrimary, 0, 2);
            // Set Primary fills its auto-size cell at the right end of the row.
            buttonSetPrimary.Dock = DockStyle.Fill;
            buttonSetPrimary.AutoSize = true;
            assignedPage.Controls.Add(presetOrderTablePanel);
            assignedPage.SetCell(presetOrderTablePanel, 2, 0);

            // Available side: the caption label above, then the available grid filling the rest.
            TablePanel availablePage = PresetLayout.Content(splitContainerControl1.Panel2, "presetAvailableTablePanel");
            PresetLayout.Row(availablePage, label3, false, 4);
            PresetLayout.Row(availablePage, availableVariantsGridControl, true);
            propertyGrid1.Dock = DockStyle.Fill;
            // The property grid fills the information page inside 16 px of padding.
            informationTabPage.Padding = new Padding(16);

            // The shared dialog helper lays out the footer with OK and Cancel; the key buttons are
            // assigned again after it.
            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(TestVariantPresetEditFormNew));
            // OK gets tab index 0, so it comes before Cancel in the tab order.
            buttonOK.TabIndex = 0;
            buttonCancel.TabIndex = 1;
            // Cancel closes the form without running validation.
            buttonCancel.CausesValidation = false;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // Sizable border, so the user can resize the form; the MinimumSize from
            // UpdatePresetEditorMetrics limits how far it can shrink.
            FormBorderStyle = FormBorderStyle.Sizable;

            foreach (
                MySimpleButton button in
                new[]
                {
                    buttonAdd, buttonAddAll, buttonRemove, buttonRemoveAll, buttonMoveUp, buttonMoveDown, buttonSetPrimary,
                    buttonOK, buttonCancel
                })
            {
                // Text or font changes alter preferred button sizes, so the minimum form size is
                // recomputed.
                button.TextChanged += (_, _) => UpdatePresetEditorMetrics();
                button.FontChanged += (_, _) => UpdatePresetEditorMetrics();
            }

            // This first call runs before the handle exists, so only the DPI-scaled widths are
            // set.
            UpdatePresetEditorMetrics();
        }

        /// <summary>
        /// Applies the saved or default client size. With no saved state it also centres the form
        /// and sets the splitter by ratio.
        /// </summary>
        private void ApplyPresetInitialSize(bool saved, Size restored)
        {
            // The same 684 by 580 size is passed to ResourceMinimumOuter in
            // UpdatePresetEditorMetrics; keep both in step.
            DialogTableLayout.ApplyOriginalClient(this, typeof(TestVariantPresetEditFormNew), new Size(684, 580), saved, restored);
            if (!saved)
            {
                CenterToParent();
                // Without saved state the assigned side gets 72% of the width: 640 px gives 460 by
                // integer division.
                splitContainerControl1.SplitterDistance = splitContainerControl1.Width * 72 / 100;
            }
            // Recomputed here because the handle now exists and the splitter may have moved.
            UpdatePresetEditorMetrics();
        }

        /// <summary>
        /// Sets the DPI-scaled splitter and checkbox widths, the panel minimum widths and the
        /// form's MinimumSize, all from the preferred sizes of the buttons and panels.
        /// </summary>
        private void UpdatePresetEditorMetrics()
        {
            // Returns early while the controls are not created yet.
            if (splitContainerControl1 == null || availableVariantsGridView == null)
            {
                return;
            }
            // LogicalToDeviceUnits scales by DPI, so 12 logical units become 18 pixels at 150%.
            splitContainerControl1.SplitterWidth = LogicalToDeviceUnits(12);
            availableVariantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = LogicalToDeviceUnits(32);
            // Preferred sizes and the frame size need the actions panel and a window handle. Until
            // both exist, only the DPI-scaled widths above are set.
            if (_presetActions == null || !IsHandleCreated)
            {
                return;
            }

            var minimumOuter = DialogTableLayout.ResourceMinimumOuter(
                this,
                typeof(TestVariantPresetEditFormNew),
                new Size(684, 580));
            // Frame size is the outer size minus the client size, so client-based measures can be
            // turned into outer sizes.
            var frameSize = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
            // Footer width is both buttons at no less than their minimum widths, plus their
            // margins and the footer padding. Example: OK 80 and Cancel 90 wide, 6 px of margin
            // each and 10 px of padding give 80+90+6+6+10 = 192.
            int buttonWidth = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(Size.Empty).Width) +
                Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(Size.Empty).Width) +
                buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
            // Footer height uses the larger of the two minimum heights, not the preferred heights.
            int buttonHeight = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) + formBottomPanel1.Padding.Vertical;
            // pageSize is what the tab control adds around an empty page client, its header and
            // borders. The height below adds the page padding, the count label, the action panel
            // at no less than 120 logical units, one move-button row and 12 more units.
            Size pageSize = xtraTabControl1.CalcSizeByPageClient(Size.Empty);
            // _presetPageTables[1] is the combinations page table, so the list order set in
            // InitializePresetEditorLayout matters.
            int metadataPageHeight = _presetPageTables[1].Padding.Vertical + itemCountLabel.GetPreferredSize(Size.Empty).Height +
                Math.Max(_presetActions.GetPreferredSize(Size.Empty).Height, LogicalToDeviceUnits(120)) +
                buttonMoveUp.GetPreferredSize(Size.Empty).Height + LogicalToDeviceUnits(12);
            // Width of the bottom order row: both move buttons and Set Primary at preferred width,
            // plus 36 logical units for margins and gaps.
            int orderActionsWidth = buttonMoveUp.GetPreferredSize(Size.Empty).Width + buttonMoveDown.GetPreferredSize(Size.Empty).Width +
                buttonSetPrimary.GetPreferredSize(Size.Empty).Width + LogicalToDeviceUnits(36);
            // Content width is the page padding, the action column, 164 logical units, and the
            // order row at no less than 200 units. At 100% DPI, with 32 px padding, a 120 px
            // action column and a 250 px order row, that is 32+120+164+250 = 566.
            int metadataPageWidth = _presetPageTables[1].Padding.Horizontal + _presetActions.ColumnWidth + LogicalToDeviceUnits(164) +
                Math.Max(LogicalToDeviceUnits(200), orderActionsWidth);
            // Minimum width of the assigned side: the action column plus 12 units, plus the wider
            // of the order row and 200 units, so the order buttons fit.
            int panel1MinimumSize = _presetActions.ColumnWidth + LogicalToDeviceUnits(12) + Math.Max(LogicalToDeviceUnits(200), orderActionsWidth);
            if (splitContainerControl1.Panel1MinSize != panel1MinimumSize)
            {
                splitContainerControl1.Panel1MinSize = panel1MinimumSize;
            }
            if (splitContainerControl1.Panel2MinSize != LogicalToDeviceUnits(140))
            {
                splitContainerControl1.Panel2MinSize = LogicalToDeviceUnits(140);
            }
            // The minimum is the larger of the resource minimum and what the footer buttons, tab
            // header and combinations content need, plus the window frame.
            MinimumSize = new Size(
                Math.Max(minimumOuter.Width, Math.Max(buttonWidth, pageSize.Width + metadataPageWidth) + frameSize.Width),
                Math.Max(minimumOuter.Height, pageSize.Height + metadataPageHeight + buttonHeight + frameSize.Height));
        }

        /// <summary>
        /// A DPI change rescales every logical-unit value, so the metrics are recomputed.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdatePresetEditorMetrics();
        }

        /// <summary>
        /// A font change alters the preferred sizes of the buttons and labels used above.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdatePresetEditorMetrics();
        }

        /// <summary>
        /// Load order: restore the window state, size the form, fill the lists, fill the controls,
        /// then refresh the buttons and the count label.
        /// </summary>
        private void testVariantEditForm_Load(object sender, EventArgs e)
        {
            // Cleared so the restored size is not clamped by a minimum computed earlier. A
            // ClientSize that changes during RestoreState means a saved state existed.
            MinimumSize = Size.Empty;
            var formSizeBeforeRestore = ClientSize;
            WinFormsPersistanceHelper.RestoreState((Control)this);
            bool saved = ClientSize != formSizeBeforeRestore;
            ApplyPresetInitialSize(saved, ClientSize);

            // Lists must be filled before UpdateUI, which reads maximumCartesianProduct from the
            // available grid's data source.
            InitiallyFillLists();
            // Reads _preset, which Initialize must have set.
            FillItemToControls();
            // The Shown handler sets focus again once the form is visible.
            textBoxName.Focus();
            UpdateUI();
            // Runs last, so the label counts the rows of the bound table and the grid refresh
            // applies the Delete filter.
            updateItemCountLabel();
        }

        /// <summary>
        /// Runs on every close, OK or Cancel, so the window size is kept even when edits are
        /// discarded.
        /// </summary>
        private void testVariantEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves window state for RestoreState in the load handler.
            WinFormsPersistanceHelper.SaveState((Control)this);
        }

        private void TestVariantPresetEditFormNew_Shown(object sender, EventArgs e)
        {
            textBoxName.Focus();
        }

        /// <summary>
        /// XtraGridHelper moves the single selected combination one place up. It returns the
        /// handles of the rows whose order changed, and ForEach flags each one.
        /// </summary>
        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            // Moving rows raises focus and selection events that call UpdateUI. Suppressing it
            // avoids refreshing mid-move, and a single UpdateUI runs afterwards.
            _updateUIEnabled = false;
            try
            {
                // Needs exactly one selected row, and UpdateUI only enables the button then; First
                // throws on an empty selection. Every moved row is marked Store so its new order
                // position is saved.
                MoreEnumerable.ForEach(
                    XtraGridHelper.MoveItemUpByOne(
                        assignedVariantsGridView,
                        assignedVariantsGridView.GetSelectedRows().First(),
                        ThreadPoolManager.Instance,
                        null,
                        AsynchronousMode.None,
                        AssignedTestVariantPresetCombinationHelper.MakeIOrderPositionFromRow),
                    handle =>
                    {
                        var row = (DataRowView)assignedVariantsGridView.GetRow(handle);
                        AssignedTestVariantPresetCombinationHelper.SetAction(row.Row, ActionToDo.Store);
                    });
            }
            finally
            {
                _updateUIEnabled = true;
            }
            // Runs after the flag is restored, so the buttons reflect the new position; an
            // exception in the move skips it.
            UpdateUI();
        }

        /// <summary>
        /// Mirror of buttonMoveUp_Click that uses MoveItemDownByOne.
        /// </summary>
        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            _updateUIEnabled = false;
            try
            {
                // As with move up: one selected row, and every moved row is marked Store.
                MoreEnumerable.ForEach(
                    XtraGridHelper.MoveItemDownByOne(
                        assignedVariantsGridView,
                        assignedVariantsGridView.GetSelectedRows().First(),
                        ThreadPoolManager.Instance,
                        null,
                        AsynchronousMode.None,
                        AssignedTestVariantPresetCombinationHelper.MakeIOrderPositionFromRow),
                    handle =>
                    {
                        var row = (DataRowView)assignedVariantsGridView.GetRow(handle);
                        AssignedTestVariantPresetCombinationHelper.SetAction(row.Row, ActionToDo.Store);
                    });
            }
            finally
            {
                _updateUIEnabled = true;
            }
            UpdateUI();
        }

        /// <summary>
        /// Writes the dialog back to storage: category and name first, then each table row by its
        /// action, then a fallback primary.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            // Called from OK, and from Add and Add All while the preset is still empty.
            _preset.UICategoryName = categoryComboBox.Text;
            _preset.Name = textBoxName.Text;
            // The preset is stored through StoreIfEmpty before any group below is stored with it
            // as its Preset.
            _preset.StoreIfEmpty();

            // Set only by rows that are kept and primary.
            var foundPrimary = false;

            foreach (DataRow row in
                ((DataTable)assignedVariantsGridControl.DataSource).Rows)
            {
                var model = AssignedTestVariantPresetCombinationHelper.GetModel(row);
                var action = AssignedTestVariantPresetCombinationHelper.GetAction(row);

                // For Delete-marked rows the values are deleted first, then their group. These
                // rows are skipped before the primary check, so a deleted primary never counts.
                if (action == ActionToDo.Delete)
                {
                    //remove values
                    (model.PresetValueCollection as List<TestVariantPresetValue>)?.ForEach(p => p.Delete());
                    //remove group
                    model.PresetValueGroup?.Delete();

                    continue;
                }

                if (model.PresetValueGroup?.IsPrimary == true)
                {
                    foundPrimary = true;
                }

                // A group that was never stored is tied to this preset and stored first, so its
                // values have a persisted group to reference.
                if (model.PresetValueGroup == null || DBObjectBase.IsNullOrEmpty(model.PresetValueGroup))
                {
                    // An unsaved group already on the model is reused; otherwise a new one is
                    // created.
                    var newPresetValueGroup = model.PresetValueGroup ?? CreatePresetValueGroup();
                    newPresetValueGroup.Preset = _preset;

                    newPresetValueGroup.Store();
                    model.PresetValueGroup = newPresetValueGroup;

                    //add values
                    foreach (var value in (List<TestVariantPresetValue>)model.PresetValueCollection)
                    {
                        value.TestVariantPresetValueGroup = newPresetValueGroup;
                        value.Store();
                    }
                }

                // Runs for every row not marked Delete. It writes the grid order into
                // OrderPosition, deletes the group's previously stored values, and stores the
                // model's values again under the group.
                if (((List<TestVariantPresetValue>)model.PresetValueCollection).Count >= 0)
                {
                    // Every kept row must carry an order position, because GetOrderPosition's
                    // result is cast straight to int.
                    model.PresetValueGroup.OrderPosition = (int)AssignedTestVariantPresetCombinationHelper.GetOrderPosition(row);
                    model.PresetValueGroup.Preset = _preset;
                    model.PresetValueGroup.Store();

                    ((List<TestVariantPresetValue>)ReadPresetValues(model.PresetValueGroup)).
                        ForEach(v => v.Delete());

                    // Empties the group's in-memory collection after its stored values are
                    // deleted, so only the model's values are stored under it next.
                    ReadPresetValues(model.PresetValueGroup).Clear();

                    foreach (var value in (List<TestVariantPresetValue>)model.PresetValueCollection)
                    {
                        value.TestVariantPresetValueGroup = model.PresetValueGroup;
                        value.Store();
                    }
                }
            }

            //No Primary? Choose the first one by OrderColumn
            if (!foundPrimary)
            {
                // Fallback when no kept row is primary: the one with the lowest order position
                // becomes primary. A saved preset with at least one combination thus ends with a
                // primary.
                var first = ((DataTable)assignedVariantsGridControl.DataSource).Rows
                    .Cast<DataRow>().Where(row => AssignedTestVariantPresetCombinationHelper.GetAction(row) != ActionToDo.Delete)
                    .OrderBy(AssignedTestVariantPresetCombinationHelper.GetOrderPosition).FirstOrDefault();
                // With no kept rows, no primary is set.
                if (first != null)
                {
                    var model = AssignedTestVariantPresetCombinationHelper.GetModel(first);
                    model.PresetValueGroup.IsPrimary = true;
                    model.PresetValueGroup.Store();
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Saves before the OK button's DialogResult closes the form.
            FillControlsToItem();
        }

        /// <summary>
        /// Flags the selected rows for deletion, then refreshes the count and the filter.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            doRemove(assignedVariantsGridView.GetSelectedRows());
            updateItemCountLabel();
        }

        /// <summary>
        /// Handles 0 to DataRowCount-1 cover only visible rows, so rows already flagged Delete are
        /// not visited again.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            var allHandles = new List<int>();
            for (var i = 0; i < assignedVariantsGridView.DataRowCount; i++)
            {
                allHandles.Add(i);
            }

            doRemove(allHandles.ToArray());
            updateItemCountLabel();
        }

        private void doRemove(int[] rowIDs)
        {
            // DataRows are collected before any is marked. Marking a row Delete hides it through
            // CustomRowFilter, which would shift the handles of the remaining rows.
            var item2s = new List<DataRow>();
            foreach (var rowID in rowIDs)
            {
                var pvi = (DataRowView)assignedVariantsGridView.GetRow(rowID);
                item2s.Add(pvi.Row);
            }

            foreach (var item2 in item2s)
            {
                // Rows are only flagged, not removed; their stored group and values are deleted on
                // save.
                AssignedTestCaseVariantCombinationHelper.SetAction(item2, ActionToDo.Delete);
            }

            // The grid refresh in here applies the filter once, after every row is flagged.
            updateItemCountLabel();
        }

        private void buttonSetPrimary_Click(object sender, EventArgs e)
        {
            // Clears the old primary among visible rows and marks it Store so the change is saved.
            // Rows hidden as Delete are not visited; save ignores them.
            for (int i = 0; i < assignedVariantsGridView.DataRowCount; i++)
            {
                DataRowView dataRowView = (DataRowView)assignedVariantsGridView.GetRow(i);
                var model = AssignedTestVariantPresetCombinationHelper.GetModel(dataRowView.Row);
                // Visits visible rows only. Each model here has a PresetValueGroup, since
                // FillItemToControls and addOneItemCombination always set one.
                if (model.PresetValueGroup.IsPrimary)
                {
                    model.PresetValueGroup.IsPrimary = false;
                    AssignedTestVariantPresetCombinationHelper.SetAction(dataRowView.Row, ActionToDo.Store);
                }
            }

            // PresetValueGroup is not null-checked here. UpdateUI enables this button only for a
            // single selected row whose group is non-null and not yet primary.
            DataRowView selectedDataRowView = (DataRowView)assignedVariantsGridView.GetRow(assignedVariantsGridView.GetSelectedRows().First());
            AssignedTestVariantPresetCombinationHelper.GetModel(selectedDataRowView.Row).PresetValueGroup.IsPrimary = true;
            AssignedTestVariantPresetCombinationHelper.SetAction(selectedDataRowView.Row, ActionToDo.Store);
            UpdateUI();
        }

        /// <summary>
        /// Builds one combination from the rows checked in the available grid; the selection
        /// handler allows at most one value per variant.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Stores the preset before new groups point to it.
            if (_preset.IsEmpty)
            {
                FillControlsToItem();
                _preset.StoreIfEmpty();
            }

            var items = new List<AvailableTestVariantPresetCombinationModel>();

            var selectedRows = availableVariantsGridView.GetSelectedRows();

            foreach (var rowHandle in selectedRows)
            {
                var row = availableVariantsGridView.GetRow(rowHandle);
                items.Add((AvailableTestVariantPresetCombinationModel)row);
            }

            // With nothing checked, items is empty, and an empty combination is added unless one
            // is already kept.
            var success = addOneItemCombination(items);
            if (success)
            {
                updateItemCountLabel();
            }
            else
            {
                // False means an equal combination already exists among the kept rows.
                MyMessageBox.Show(
                    new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = Properties.Resources.CombinationNotAdded,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Information
                    });
            }
        }

        private bool arePresetValuesPresent(AssignedTestVariantPresetCombinationModel model)
        {
            var table = (DataTable)assignedVariantsGridControl.DataSource;

            // The duplicate test ignores order because the IDs are sorted before comparing, so IDs
            // {5, 2} match a row holding {2, 5}. Delete-marked rows are excluded, so a removed
            // combination can be added again.
            var valueIds = model.PresetValueCollection.Select(value => value.TestVariantValueID).Order().ToArray();

            var found = table.Rows.Cast<DataRow>().Where(p =>
                AssignedTestVariantPresetCombinationHelper.GetAction(p) != ActionToDo.Delete).Select(AssignedTestVariantPresetCombinationHelper.GetModel).Any(p =>
                p.PresetValueCollection.Select(value => value.TestVariantValueID).Order().SequenceEqual(valueIds));

            return found;
        }

        /// <summary>
        /// Builds preset values and a new group in memory, rejects duplicates, and appends a row
        /// flagged Store.
        /// </summary>
        private bool addOneItemCombination(IEnumerable<AvailableTestVariantPresetCombinationModel> sourceItems)
        {
            // A null argument adds nothing and still reports success.
            if (sourceItems != null)
            {
                var values = new TestVariantPresetValueCollection();

                foreach (var item in sourceItems)
                {
                    var currentTestVariantValue = item.RealVariantValue;
                    var newValue = CreatePresetValue();
                    // Each preset value points to the variant value of its available row; its
                    // group is set on save.
                    newValue.TestVariantValue = currentTestVariantValue;
                    values.Add(newValue);
                }

                var newModel = new AssignedTestVariantPresetCombinationModel {PresetValueCollection = values};
                // The group is only created and linked to the preset here; FillControlsToItem
                // stores it on save.
                var newGroup = CreatePresetValueGroup();
                newGroup.Preset = _preset;
                newModel.PresetValueGroup = newGroup;

                if (arePresetValuesPresent(newModel))
                {
                    // The values and group built above are not stored when a duplicate is found.
                    return false;
                }

                var newAssignedCaseVariantTable = (DataTable)assignedVariantsGridControl.DataSource;
                // Rows.Count includes Delete-marked rows, so the new order position lies past
                // every existing one and the row sorts last.
                AssignedTestVariantPresetCombinationHelper.AddRow(newAssignedCaseVariantTable, newModel, newAssignedCaseVariantTable.Rows.Count, ActionToDo.Store);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Same handling of an empty preset as buttonAdd_Click, before any rows are added.
        /// </summary>
        private void buttonAddAll_Click(object sender, EventArgs e)
        {
            if (_preset.IsEmpty)
            {
                FillControlsToItem();
                _preset.StoreIfEmpty();
            }

            // Suppresses UpdateUI during the mass add, as the move buttons do. The finally
            // re-enables it and refreshes the count and buttons even if adding throws.
            _updateUIEnabled = false;
            try
            {
                doAddAll();
            }
            finally
            {
                _updateUIEnabled = true;
                updateItemCountLabel();
            }
        }

        /// <summary>
        /// Asks for confirmation when the product is large, then adds each combination from
        /// EnumerateAvailableCombinations until the maximum is reached.
        /// </summary>
        private void doAddAll()
        {
            bool performOperation;

            // Read once, so the message shows the same number that was compared.
            var value = maximumCartesianProduct;
            // At or above the warning threshold the user must confirm, and No is the default
            // button.
            if (value >= ReadCombinationWarningThreshold())
            {
                MyMessageBoxInformation mmbi = new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = string.Format(
                        Properties.Resources.ConfirmContinue,
                        value),
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                };
                mmbi.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Add);
                mmbi.SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel);

                performOperation = MyMessageBox.Show(mmbi) == DialogResult.Yes;
            }
            else
            {
                performOperation = true;
            }

            if (!performOperation)
                return;

            // The wait cursor covers the whole loop and is removed on dispose, including on the
            // early return.
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this))
            {
                // The empty combination comes first, so Add All also adds an empty row unless one
                // is already kept.
                foreach (var sourceItems in EnumerateAvailableCombinations())
                {
                    // The limit is checked before each add and counts visible rows only, so
                    // Delete-marked rows don't count. Duplicates are skipped silently because the
                    // result of addOneItemCombination is ignored here.
                    if (assignedVariantsGridView.DataRowCount >= ReadCombinationMaximum())
                    {
                        MyMessageBox.Show(
                            new MyMessageBoxInformation
                            {
                                Owner = this,
                                Text = string.Format(
                                    Properties.Resources.MaxAdded,
                                    ReadCombinationMaximum()),
                                Caption = AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Warning
                            });

                        //stop!
                        return;
                    }

                    addOneItemCombination(sourceItems);
                }
            }
        }

        //performs the cartesian product of available variant values
        private IEnumerable<AvailableTestVariantPresetCombinationModel[]> EnumerateAvailableCombinations()
        {
            // Example: values A1 and A2 of variant A, and B1 to B3 of variant B, give sizes [2,
            // 3], and positions start at [0, 0].
            var availableItems = (List<AvailableTestVariantPresetCombinationModel>)availableVariantsGridControl.DataSource;
            // Sizes are grouped by Variant title in first-appearance order, the same order
            // Distinct gives in getItemAtIndex. Index i here and group i there therefore refer to
            // the same variant. Variants that share a title fall into one group.
            var sizes =
                availableItems
                    .GroupBy(item => item.Variant)
                    .Select(group => group.Count()).ToArray();

            var positions = new int[sizes.Length];

            // Declared outside the do loop so the while condition can read where the carry
            // stopped.
            int i;
            do
            {
                // Position 0 stands for "no value from this variant". getItemAtIndex then receives
                // -1 and returns null, and the Where drops it. Each variant therefore has size+1
                // states, so the first array yielded is empty. Variants with 2 and 3 values give 3
                // * 4 = 12 arrays, from the empty one up to full two-value combinations.
                yield return Enumerable.Range(0, positions.Length).Select(index => getItemAtIndex(index, positions[index] - 1)).Where(item => item != null).ToArray();

                // Odometer step: bump the last position, and when it passes its size, reset it to
                // 0 and carry into the one to its left. The loop ends once the leftmost position
                // carries, which leaves i at -1.
                for (i = positions.Length - 1; i >= 0; --i)
                {
                    // Example with sizes [2, 3]: from [0, 3] the last position becomes 4, which is
                    // over 3, so it resets to 0 and the first becomes 1, giving [1, 0].
                    if (++positions[i] <= sizes[i])
                        break;
                    positions[i] = 0;
                }
            } while (i >= 0);
        }

        /// <summary>
        /// Returns the itemIndex-th value of the groupIndex-th variant title, or null when either
        /// index is out of range. Groups and items are rebuilt from the data source on every call.
        /// </summary>
        private AvailableTestVariantPresetCombinationModel getItemAtIndex(int groupIndex, int itemIndex)
        {
            // Each call rebuilds the distinct title list and filters the whole list, so the
            // enumeration's cost grows with list size times the number of combinations.
            var availableItems = (List<AvailableTestVariantPresetCombinationModel>)availableVariantsGridControl.DataSource;
            var availableGroups = availableItems.Select(a => a.Variant).Distinct().ToList();
            if (groupIndex < 0 || groupIndex > availableGroups.Count - 1)
            {
                return null;
            }

            var group = availableGroups[groupIndex];
            // Values keep their list order, the order in which ReadVariantValues supplied them.
            var items = availableItems.Where(a => a.Variant == group).ToList();
            if (itemIndex < 0 || itemIndex > items.Count - 1)
            {
                return null;
            }

            return items[itemIndex];
        }

        /// <summary>
        /// Data access goes through these overridable methods, so a subclass can supply other data;
        /// this one gives the category choices.
        /// </summary>
        protected virtual IEnumerable<string> ReadCategoryNames()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.GetAllDistinctTestVariantPresetCategoryNames();
        }

        /// <summary>
        /// Called by both InitiallyFillLists and FillItemToControls.
        /// </summary>
        protected virtual TestVariantCollection ReadVariants()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();
        }

        /// <summary>
        /// Supplies the value rows of one variant for the available grid.
        /// </summary>
        protected virtual TestVariantValueCollection ReadVariantValues(TestVariant variant)
        {
            return variant.Values;
        }

        /// <summary>
        /// Groups of the edited preset; needs Initialize to have run.
        /// </summary>
        protected virtual TestVariantPresetValueGroupCollection ReadPresetValueGroups()
        {
            return _preset.PresetValueGroups;
        }

        /// <summary>
        /// Also used during save to find a group's stored values and delete them.
        /// </summary>
        protected virtual TestVariantPresetValueCollection ReadPresetValues(TestVariantPresetValueGroup group)
        {
            return group.PresetValues;
        }

        /// <summary>
        /// Resolver passed to MakeTable in FillItemToControls.
        /// </summary>
        protected virtual TestVariantValue ResolvePresetVariantValue(TestVariantPresetValue value)
        {
            return value.TestVariantValue;
        }

        /// <summary>
        /// Called once per checked value in addOneItemCombination; FillControlsToItem stores the
        /// result.
        /// </summary>
        protected virtual TestVariantPresetValue CreatePresetValue()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.CreateNewTestVariantPresetValue();
        }

        /// <summary>
        /// Used for new combinations, and on save for rows whose model has no group.
        /// </summary>
        protected virtual TestVariantPresetValueGroup CreatePresetValueGroup()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.CreateNewTestVariantPresetValueGroup();
        }

        /// <summary>
        /// Upper bound on visible rows, checked by UpdateUI for Add and Add All, and by doAddAll
        /// before each add.
        /// </summary>
        protected virtual int ReadCombinationMaximum()
        {
            return MainHost.Current.CurrentProject.Settings.TestVariantCombinationsAddMaximumAmount;
        }

        /// <summary>
        /// Product size at or above which doAddAll asks for confirmation.
        /// </summary>
        protected virtual int ReadCombinationWarningThreshold()
        {
            return MainHost.Current.CurrentProject.Settings.TestVariantCombinationsAddWarningThreshold;
        }

        /// <summary>
        /// Sets the button states from the current grids and editors; base.UpdateUI runs even while
        /// updates are suppressed.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            if (_updateUIEnabled)
            {
                // Count of selected data rows, used by the move buttons; Remove uses
                // SelectedRowsCount instead.
                var selectedRowsCount = assignedVariantsGridView.GetSelectedDataRowCount();
                // Add, Add All, Remove and Remove All also require a non-blank category and name,
                // so nothing is edited on a preset that cannot be saved.
                buttonOK.Enabled = !string.IsNullOrEmpty(categoryComboBox.Text.Trim()) &&
                                   !string.IsNullOrEmpty(textBoxName.Text.Trim());
                buttonRemove.Enabled = buttonOK.Enabled &&
                                       (assignedVariantsGridView.SelectedRowsCount > 0);
                buttonRemoveAll.Enabled = buttonOK.Enabled &&
                                          (assignedVariantsGridView.DataRowCount > 0);
                var combinationMaximum = ReadCombinationMaximum();
                buttonAdd.Enabled = buttonOK.Enabled &&
                                    assignedVariantsGridView.DataRowCount < combinationMaximum;

                // Add All stays disabled once the full product reaches the maximum; Add only needs
                // room for one more row.
                buttonAddAll.Enabled = buttonOK.Enabled &&
                                       availableVariantsGridView.DataRowCount > 0 &&
                                       assignedVariantsGridView.DataRowCount < combinationMaximum &&
                                       maximumCartesianProduct < combinationMaximum;

                if (assignedVariantsGridView.SelectedRowsCount == 1)
                {
                    var firstSelectedRow = assignedVariantsGridView.GetSelectedRows().First();
                    var selectedRow =
                        (DataRowView)assignedVariantsGridView.GetRow(firstSelectedRow);
                    var model = AssignedTestVariantPresetCombinationHelper.GetModel(selectedRow.Row);
                    buttonSetPrimary.Enabled = model.PresetValueGroup != null && !model.PresetValueGroup.IsPrimary;
                }
                else
                {
                    buttonSetPrimary.Enabled = false;
                }

                // Move Up needs a selected row below the top; Move Down needs one above the last
                // row.
                buttonMoveUp.Enabled = selectedRowsCount == 1 && assignedVariantsGridView.GetSelectedRows().First() > 0;
                // RowCount - 1 is the last row handle: with 5 rows, selecting handle 4 disables
                // Move Down.
                buttonMoveDown.Enabled = selectedRowsCount == 1 &&
                                         assignedVariantsGridView.GetSelectedRows().First() <
                                         assignedVariantsGridView.RowCount - 1;
            }
        }

        /// <summary>
        /// Puts the visible row count into the label, reapplies the row filter and refreshes the
        /// buttons.
        /// </summary>
        private void updateItemCountLabel()
        {
            // {ItemCount} is replaced in the text captured at construction, not in the current
            // label text, so the placeholder is still there on every update.
            itemCountLabel.Text = _initialItemCountLabelText.Replace(
                "{ItemCount}",
                assignedVariantsGridView.DataRowCount.ToString(CultureInfo.InvariantCulture));
            // RefreshData reruns CustomRowFilter so rows just marked Delete disappear.
            assignedVariantsGridView.RefreshData();
            UpdateUI();
        }

        /// <summary>
        /// Picking a category changes whether OK and the add and remove buttons are enabled.
        /// </summary>
        private void categoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Wired to EditValueChanged, so a typed category also updates the buttons.
        /// </summary>
        private void categoryComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Name edits decide whether OK and the add and remove buttons are enabled.
        /// </summary>
        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
    }
}
