using DevExpress.XtraBars;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using DevExpress.Utils.Layout;
using RadioButton = ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit;
using RepositoryRadioButton = DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit;
using DevExpress.XtraTreeList;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using System.Windows.Forms;

namespace SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems;

partial class BugTrackerImportLinkForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private MyPanelControl issuesPanel;
    private MySimpleButton buttonOK;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonIssueDetails;
    private MyLabelControl labelControl15;
    private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl issuesTreeView;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnID;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnType;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnTitle;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnState;
    private MySimpleButton buttonInvertSelection;

    #region "Filter"

    private MySimpleButton buttonSelectNone;
    private MySimpleButton buttonSelectAll;
    private MyPanelControl filterPanel;

    #endregion

    private MySimpleButton buttonNext;
    private MySimpleButton buttonCancel2;
    private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox filterKindTitleTextEdit;
    private MyComboBoxEdit filterKindTypeComboBox;
    private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox filterKindManualQueryComboBox;
    private MyCheckEdit filterKindTitleCheckEdit;
    private MyCheckEdit filterKindIDsCheckEdit;
    private MyCheckEdit filterKindManualQueryCheckEdit;
    private MyLabelControl labelControl2;
    private MyLabelControl labelControl3;
    private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox filterKindIDsTextEdit;
    private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox filterKindStoredQueryComboBox;
    private MyCheckEdit filterKindStoredQueryCheckEdit;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem buttonMenuImport;
    private BarButtonItem buttonMenuLink;
    private MyPanelControl panelControl1;
    private FormBottomPanel formBottomPanel1;
    private MyPanelControl myPanelControl1;
    private FormBottomPanel formBottomPanel2;

    private int _filterColumnDpi, _filterCaptionWidth;

    // Windows Form Designer generated code
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugTrackerImportLinkForm));
        issuesPanel = new MyPanelControl();
        myPanelControl1 = new MyPanelControl();
        buttonIssueDetails = new MySimpleButton();
        labelControl15 = new MyLabelControl();
        issuesTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
        treeListColumnID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        treeListColumnType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        treeListColumnTitle = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        treeListColumnState = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        buttonSelectAll = new MySimpleButton();
        buttonInvertSelection = new MySimpleButton();
        buttonSelectNone = new MySimpleButton();
        formBottomPanel2 = new FormBottomPanel();
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        filterPanel = new MyPanelControl();
        panelControl1 = new MyPanelControl();
        filterKindTypeComboBox = new MyComboBoxEdit();
        labelControl3 = new MyLabelControl();
        labelControl2 = new MyLabelControl();
        filterKindManualQueryCheckEdit = new MyCheckEdit();
        filterKindStoredQueryComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
        filterKindIDsCheckEdit = new MyCheckEdit();
        filterKindStoredQueryCheckEdit = new MyCheckEdit();
        filterKindTitleCheckEdit = new MyCheckEdit();
        filterKindTitleTextEdit = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
        filterKindManualQueryComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
        filterKindIDsTextEdit = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
        formBottomPanel1 = new FormBottomPanel();
        buttonCancel2 = new MySimpleButton();
        buttonNext = new MySimpleButton();
        barManager = new BarManager();
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        buttonMenuImport = new BarButtonItem();
        buttonMenuLink = new BarButtonItem();
        ((System.ComponentModel.ISupportInitialize)issuesPanel).BeginInit();
        issuesPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)myPanelControl1).BeginInit();
        myPanelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)issuesTreeView).BeginInit();
        formBottomPanel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)filterPanel).BeginInit();
        filterPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)filterKindTypeComboBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindManualQueryCheckEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryComboBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindIDsCheckEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryCheckEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindTitleCheckEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindTitleTextEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindManualQueryComboBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)filterKindIDsTextEdit.Properties).BeginInit();
        formBottomPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        SuspendLayout();
        // 
        // issuesPanel
        // 
        issuesPanel.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("issuesPanel.Appearance.BackColor");
        issuesPanel.Appearance.Options.UseBackColor = true;
        issuesPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        issuesPanel.Controls.Add(myPanelControl1);
        issuesPanel.Controls.Add(formBottomPanel2);
        resources.ApplyResources(issuesPanel, "issuesPanel");
        issuesPanel.Name = "issuesPanel";
        // 
        // myPanelControl1
        // 
        myPanelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("myPanelControl1.Appearance.BackColor");
        myPanelControl1.Appearance.Options.UseBackColor = true;
        myPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        myPanelControl1.Controls.Add(buttonIssueDetails);
        myPanelControl1.Controls.Add(labelControl15);
        myPanelControl1.Controls.Add(issuesTreeView);
        myPanelControl1.Controls.Add(buttonSelectAll);
        myPanelControl1.Controls.Add(buttonInvertSelection);
        myPanelControl1.Controls.Add(buttonSelectNone);
        resources.ApplyResources(myPanelControl1, "myPanelControl1");
        myPanelControl1.Name = "myPanelControl1";
        // 
        // buttonIssueDetails
        // 
        resources.ApplyResources(buttonIssueDetails, "buttonIssueDetails");
        buttonIssueDetails.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonIssueDetails.Appearance.Font");
        buttonIssueDetails.Appearance.Options.UseFont = true;
        buttonIssueDetails.Name = "buttonIssueDetails";
        buttonIssueDetails.WantDrawFocusRectangle = true;
        buttonIssueDetails.Click += buttonIssueDetails_Click;
        // 
        // labelControl15
        // 
        labelControl15.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl15.Appearance.Font");
        labelControl15.Appearance.Options.UseFont = true;
        resources.ApplyResources(labelControl15, "labelControl15");
        labelControl15.Name = "labelControl15";
        // 
        // issuesTreeView
        // 
        resources.ApplyResources(issuesTreeView, "issuesTreeView");
        issuesTreeView.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.HideSelectionRow.BackColor");
        issuesTreeView.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.HideSelectionRow.BackColor2");
        issuesTreeView.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.SelectedRow.BackColor");
        issuesTreeView.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.SelectedRow.BackColor2");
        issuesTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[]
        {
            treeListColumnID,
            treeListColumnType,
            treeListColumnTitle,
            treeListColumnState
        });
        issuesTreeView.Name = "issuesTreeView";
        issuesTreeView.OptionsBehavior.Editable = false;
        issuesTreeView.OptionsBehavior.ResizeNodes = false;
        issuesTreeView.OptionsMenu.EnableColumnMenu = false;
        issuesTreeView.OptionsMenu.EnableFooterMenu = false;
        issuesTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
        issuesTreeView.OptionsSelection.MultiSelect = true;
        issuesTreeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
        issuesTreeView.OptionsView.ShowCheckBoxes = true;
        issuesTreeView.OptionsView.ShowHorzLines = false;
        issuesTreeView.OptionsView.ShowIndicator = false;
        issuesTreeView.OptionsView.ShowRoot = false;
        issuesTreeView.OptionsView.ShowVertLines = false;
        issuesTreeView.AfterCheckNode += issuesTreeView_AfterCheckNode;
        issuesTreeView.FocusedNodeChanged += issuesTreeView_FocusedNodeChanged;
        issuesTreeView.SelectionChanged += issuesTreeView_SelectionChanged;
        // 
        // treeListColumnID
        // 
        resources.ApplyResources(treeListColumnID, "treeListColumnID");
        treeListColumnID.FieldName = "ID";
        treeListColumnID.Name = "treeListColumnID";
        treeListColumnID.OptionsColumn.AllowEdit = false;
        treeListColumnID.OptionsColumn.AllowMove = false;
        treeListColumnID.OptionsColumn.AllowSize = false;
        // 
        // treeListColumnType
        // 
        resources.ApplyResources(treeListColumnType, "treeListColumnType");
        treeListColumnType.FieldName = "Type";
        treeListColumnType.Name = "treeListColumnType";
        treeListColumnType.OptionsColumn.AllowEdit = false;
        treeListColumnType.OptionsColumn.AllowMove = false;
        treeListColumnType.OptionsColumn.AllowMoveToCustomizationForm = false;
        // 
        // treeListColumnTitle
        // 
        resources.ApplyResources(treeListColumnTitle, "treeListColumnTitle");
        treeListColumnTitle.FieldName = "Title";
        treeListColumnTitle.Name = "treeListColumnTitle";
        // 
        // treeListColumnState
        // 
        resources.ApplyResources(treeListColumnState, "treeListColumnState");
        treeListColumnState.FieldName = "State";
        treeListColumnState.Name = "treeListColumnState";
        treeListColumnState.OptionsColumn.AllowEdit = false;
        treeListColumnState.OptionsColumn.AllowMove = false;
        treeListColumnState.OptionsColumn.AllowSize = false;
        treeListColumnState.OptionsColumn.FixedWidth = true;
        // 
        // buttonSelectAll
        // 
        resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
        buttonSelectAll.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSelectAll.Appearance.Font");
        buttonSelectAll.Appearance.Options.UseFont = true;
        buttonSelectAll.Name = "buttonSelectAll";
        buttonSelectAll.WantDrawFocusRectangle = true;
        buttonSelectAll.Click += buttonSelectAll_Click;
        // 
        // buttonInvertSelection
        // 
        resources.ApplyResources(buttonInvertSelection, "buttonInvertSelection");
        buttonInvertSelection.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonInvertSelection.Appearance.Font");
        buttonInvertSelection.Appearance.Options.UseFont = true;
        buttonInvertSelection.Name = "buttonInvertSelection";
        buttonInvertSelection.WantDrawFocusRectangle = true;
        buttonInvertSelection.Click += buttonInvertSelection_Click;
        // 
        // buttonSelectNone
        // 
        resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
        buttonSelectNone.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSelectNone.Appearance.Font");
        buttonSelectNone.Appearance.Options.UseFont = true;
        buttonSelectNone.Name = "buttonSelectNone";
        buttonSelectNone.WantDrawFocusRectangle = true;
        buttonSelectNone.Click += buttonSelectNone_Click;
        // 
        // formBottomPanel2
        // 
        formBottomPanel2.Controls.Add(buttonCancel);
        formBottomPanel2.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel2, "formBottomPanel2");
        formBottomPanel2.Name = "formBottomPanel2";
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
        // filterPanel
        // 
        filterPanel.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("filterPanel.Appearance.BackColor");
        filterPanel.Appearance.Options.UseBackColor = true;
        filterPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        filterPanel.Controls.Add(panelControl1);
        filterPanel.Controls.Add(formBottomPanel1);
        resources.ApplyResources(filterPanel, "filterPanel");
        filterPanel.Name = "filterPanel";
        // 
        // panelControl1
        // 
        panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
        panelControl1.Appearance.Options.UseBackColor = true;
        panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelControl1.Controls.Add(filterKindTypeComboBox);
        panelControl1.Controls.Add(labelControl3);
        panelControl1.Controls.Add(labelControl2);
        panelControl1.Controls.Add(filterKindManualQueryCheckEdit);
        panelControl1.Controls.Add(filterKindStoredQueryComboBox);
        panelControl1.Controls.Add(filterKindIDsCheckEdit);
        panelControl1.Controls.Add(filterKindStoredQueryCheckEdit);
        panelControl1.Controls.Add(filterKindTitleCheckEdit);
        panelControl1.Controls.Add(filterKindTitleTextEdit);
        panelControl1.Controls.Add(filterKindManualQueryComboBox);
        panelControl1.Controls.Add(filterKindIDsTextEdit);
        resources.ApplyResources(panelControl1, "panelControl1");
        panelControl1.Name = "panelControl1";
        // 
        // filterKindTypeComboBox
        // 
        resources.ApplyResources(filterKindTypeComboBox, "filterKindTypeComboBox");
        filterKindTypeComboBox.Name = "filterKindTypeComboBox";
        filterKindTypeComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTypeComboBox.Properties.Appearance.Font");
        filterKindTypeComboBox.Properties.Appearance.Options.UseFont = true;
        filterKindTypeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindTypeComboBox.Properties.Buttons"))
        });
        filterKindTypeComboBox.Properties.DropDownRows = 20;
        filterKindTypeComboBox.Properties.NullValuePrompt = resources.GetString("filterKindTypeComboBox.Properties.NullValuePrompt");
        filterKindTypeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        filterKindTypeComboBox.SelectedIndexChanged += filterKindTypeComboBox_SelectedIndexChanged;
        // 
        // labelControl3
        // 
        labelControl3.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl3.Appearance.Font");
        labelControl3.Appearance.Options.UseFont = true;
        resources.ApplyResources(labelControl3, "labelControl3");
        labelControl3.Name = "labelControl3";
        // 
        // labelControl2
        // 
        labelControl2.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl2.Appearance.Font");
        labelControl2.Appearance.Options.UseFont = true;
        resources.ApplyResources(labelControl2, "labelControl2");
        labelControl2.Name = "labelControl2";
        // 
        // filterKindManualQueryCheckEdit
        // 
        resources.ApplyResources(filterKindManualQueryCheckEdit, "filterKindManualQueryCheckEdit");
        filterKindManualQueryCheckEdit.Name = "filterKindManualQueryCheckEdit";
        filterKindManualQueryCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindManualQueryCheckEdit.Properties.Appearance.Font");
        filterKindManualQueryCheckEdit.Properties.Appearance.Options.UseFont = true;
        filterKindManualQueryCheckEdit.Properties.AutoWidth = true;
        filterKindManualQueryCheckEdit.Properties.Caption = resources.GetString("filterKindManualQueryCheckEdit.Properties.Caption");
        filterKindManualQueryCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        filterKindManualQueryCheckEdit.Properties.RadioGroupIndex = 1;
        filterKindManualQueryCheckEdit.TabStop = false;
        filterKindManualQueryCheckEdit.CheckedChanged += filterKindManualQueryCheckEdit_CheckedChanged;
        // 
        // filterKindStoredQueryComboBox
        // 
        resources.ApplyResources(filterKindStoredQueryComboBox, "filterKindStoredQueryComboBox");
        filterKindStoredQueryComboBox.ControlValue = "";
        filterKindStoredQueryComboBox.Name = "filterKindStoredQueryComboBox";
        filterKindStoredQueryComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindStoredQueryComboBox.Properties.Appearance.Font");
        filterKindStoredQueryComboBox.Properties.Appearance.Options.UseFont = true;
        filterKindStoredQueryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindStoredQueryComboBox.Properties.Buttons")) });
        filterKindStoredQueryComboBox.Properties.DropDownRows = 20;
        filterKindStoredQueryComboBox.Properties.NullValuePrompt = resources.GetString("filterKindStoredQueryComboBox.Properties.NullValuePrompt");
        filterKindStoredQueryComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        filterKindStoredQueryComboBox.SelectedIndexChanged += filterKindStoredQueryComboBox_SelectedIndexChanged;
        filterKindStoredQueryComboBox.TextChanged += filterKindStoredQueryComboBox_TextChanged;
        // 
        // filterKindIDsCheckEdit
        // 
        resources.ApplyResources(filterKindIDsCheckEdit, "filterKindIDsCheckEdit");
        filterKindIDsCheckEdit.Name = "filterKindIDsCheckEdit";
        filterKindIDsCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindIDsCheckEdit.Properties.Appearance.Font");
        filterKindIDsCheckEdit.Properties.Appearance.Options.UseFont = true;
        filterKindIDsCheckEdit.Properties.AutoWidth = true;
        filterKindIDsCheckEdit.Properties.Caption = resources.GetString("filterKindIDsCheckEdit.Properties.Caption");
        filterKindIDsCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        filterKindIDsCheckEdit.Properties.RadioGroupIndex = 1;
        filterKindIDsCheckEdit.TabStop = false;
        filterKindIDsCheckEdit.CheckedChanged += filterKindIDsCheckEdit_CheckedChanged;
        // 
        // filterKindStoredQueryCheckEdit
        // 
        resources.ApplyResources(filterKindStoredQueryCheckEdit, "filterKindStoredQueryCheckEdit");
        filterKindStoredQueryCheckEdit.Name = "filterKindStoredQueryCheckEdit";
        filterKindStoredQueryCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindStoredQueryCheckEdit.Properties.Appearance.Font");
        filterKindStoredQueryCheckEdit.Properties.Appearance.Options.UseFont = true;
        filterKindStoredQueryCheckEdit.Properties.AutoWidth = true;
        filterKindStoredQueryCheckEdit.Properties.Caption = resources.GetString("filterKindStoredQueryCheckEdit.Properties.Caption");
        filterKindStoredQueryCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        filterKindStoredQueryCheckEdit.Properties.RadioGroupIndex = 1;
        filterKindStoredQueryCheckEdit.TabStop = false;
        filterKindStoredQueryCheckEdit.CheckedChanged += filterKindStoredQueryCheckEdit_CheckedChanged;
        // 
        // filterKindTitleCheckEdit
        // 
        resources.ApplyResources(filterKindTitleCheckEdit, "filterKindTitleCheckEdit");
        filterKindTitleCheckEdit.Name = "filterKindTitleCheckEdit";
        filterKindTitleCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTitleCheckEdit.Properties.Appearance.Font");
        filterKindTitleCheckEdit.Properties.Appearance.Options.UseFont = true;
        filterKindTitleCheckEdit.Properties.AutoWidth = true;
        filterKindTitleCheckEdit.Properties.Caption = resources.GetString("filterKindTitleCheckEdit.Properties.Caption");
        filterKindTitleCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
        filterKindTitleCheckEdit.Properties.RadioGroupIndex = 1;
        filterKindTitleCheckEdit.CheckedChanged += filterKindTitleCheckEdit_CheckedChanged;
        // 
        // filterKindTitleTextEdit
        // 
        resources.ApplyResources(filterKindTitleTextEdit, "filterKindTitleTextEdit");
        filterKindTitleTextEdit.ControlValue = "";
        filterKindTitleTextEdit.Name = "filterKindTitleTextEdit";
        filterKindTitleTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTitleTextEdit.Properties.Appearance.Font");
        filterKindTitleTextEdit.Properties.Appearance.Options.UseFont = true;
        filterKindTitleTextEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindTitleTextEdit.Properties.Buttons")) });
        filterKindTitleTextEdit.Properties.DropDownRows = 20;
        filterKindTitleTextEdit.Properties.NullValuePrompt = resources.GetString("filterKindTitleTextEdit.Properties.NullValuePrompt");
        filterKindTitleTextEdit.SelectedIndexChanged += filterKindTitleTextEdit_SelectedIndexChanged;
        filterKindTitleTextEdit.TextChanged += filterKindTitleTextEdit_TextChanged;
        // 
        // filterKindManualQueryComboBox
        // 
        resources.ApplyResources(filterKindManualQueryComboBox, "filterKindManualQueryComboBox");
        filterKindManualQueryComboBox.ControlValue = "";
        filterKindManualQueryComboBox.Name = "filterKindManualQueryComboBox";
        filterKindManualQueryComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindManualQueryComboBox.Properties.Appearance.Font");
        filterKindManualQueryComboBox.Properties.Appearance.Options.UseFont = true;
        filterKindManualQueryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindManualQueryComboBox.Properties.Buttons")) });
        filterKindManualQueryComboBox.Properties.DropDownRows = 20;
        filterKindManualQueryComboBox.Properties.NullValuePrompt = resources.GetString("filterKindManualQueryComboBox.Properties.NullValuePrompt");
        filterKindManualQueryComboBox.SelectedIndexChanged += filterKindSavedQueryComboBox_SelectedIndexChanged;
        filterKindManualQueryComboBox.TextChanged += filterKindManualQueryComboBox_TextChanged;
        // 
        // filterKindIDsTextEdit
        // 
        resources.ApplyResources(filterKindIDsTextEdit, "filterKindIDsTextEdit");
        filterKindIDsTextEdit.ControlValue = "";
        filterKindIDsTextEdit.Name = "filterKindIDsTextEdit";
        filterKindIDsTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindIDsTextEdit.Properties.Appearance.Font");
        filterKindIDsTextEdit.Properties.Appearance.Options.UseFont = true;
        filterKindIDsTextEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindIDsTextEdit.Properties.Buttons")) });
        filterKindIDsTextEdit.Properties.DropDownRows = 20;
        filterKindIDsTextEdit.Properties.NullValuePrompt = resources.GetString("filterKindIDsTextEdit.Properties.NullValuePrompt");
        filterKindIDsTextEdit.SelectedIndexChanged += filterKindIDsTextEdit_SelectedIndexChanged;
        filterKindIDsTextEdit.TextChanged += filterKindIDsTextEdit_TextChanged;
        // 
        // formBottomPanel1
        // 
        formBottomPanel1.Controls.Add(buttonCancel2);
        formBottomPanel1.Controls.Add(buttonNext);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // buttonCancel2
        // 
        resources.ApplyResources(buttonCancel2, "buttonCancel2");
        buttonCancel2.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel2.Appearance.Font");
        buttonCancel2.Appearance.Options.UseFont = true;
        buttonCancel2.DialogResult = DialogResult.Cancel;
        buttonCancel2.Name = "buttonCancel2";
        buttonCancel2.WantDrawFocusRectangle = true;
        // 
        // buttonNext
        // 
        resources.ApplyResources(buttonNext, "buttonNext");
        buttonNext.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonNext.Appearance.Font");
        buttonNext.Appearance.Options.UseFont = true;
        buttonNext.Name = "buttonNext";
        buttonNext.WantDrawFocusRectangle = true;
        buttonNext.Click += buttonNext_Click;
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
        // BugTrackerImportLinkForm
        // 
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(filterPanel);
        Controls.Add(issuesPanel);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "BugTrackerImportLinkForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += BugTrackerImportLinkForm_FormClosing;
        Load += BugTrackerImportLinkForm_Load;
        Shown += BugTrackerImportLinkForm_Shown;
        ((System.ComponentModel.ISupportInitialize)issuesPanel).EndInit();
        issuesPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)myPanelControl1).EndInit();
        myPanelControl1.ResumeLayout(false);
        myPanelControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)issuesTreeView).EndInit();
        formBottomPanel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)filterPanel).EndInit();
        filterPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        panelControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)filterKindTypeComboBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindManualQueryCheckEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryComboBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindIDsCheckEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryCheckEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindTitleCheckEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindTitleTextEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindManualQueryComboBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)filterKindIDsTextEdit.Properties).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
