/*
 * Shows a test plan's planned test units in a checkable tree and hands back the checked part as a
 * tree of holders. Assigning TestPlan, or loading with AutoInitialize, runs populateRoot. It
 * builds root holders, loads all dynamic children, expands everything and checks every item. Every
 * check change goes through ChangeSelection. It uses _insideTraverseAfterCheck to stop
 * AfterCheckNode from cascading again, can force parents of checked test cases on, and then
 * refreshes the buttons and raises CheckChanged. The designer-created tree and buttons are
 * rearranged in code into a table, and a deferred measurement derives the control's minimum size
 * from how the buttons wrap.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitSelectControl : SybeNix.Main.Helper.Base.ExtendedUserControlBase
{
  /// <summary>
  /// Created lazily by BindPlannedTreeOwner. Once it is non-null, OnParentChanged and
  /// OnVisibleChanged know the owner was bound at least once and rebind it.
  /// </summary>
  private DevExpress.XtraBars.BarManager _barManager = null;

  /// <summary>
  /// True while ChangeSelection runs a change. AfterCheckNode returns early while it is set, so
  /// checks made by code do not cascade to children again, and nested ChangeSelection calls only
  /// run their change.
  /// </summary>
  private bool _insideTraverseAfterCheck;
  #region Designer code

  private System.ComponentModel.IContainer components;

  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectInvert;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectNone;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectAll;
  private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl testSuitsTreeView;
  private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonExpandAll;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCollapseAll;
  private DevExpress.Utils.Layout.TablePanel plannedTreeTablePanel;
  private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit plannedTreeValueEditor;
  private FlowLayoutPanel plannedTreeActions;

  #endregion

  #region Constructor

  /// <summary>
  ///   Initializes a new instance of the <see cref="PlannedTestUnitSelectControl" /> class.
  /// </summary>
  public PlannedTestUnitSelectControl()
  {
    InitializeComponent();
    // Must follow InitializeComponent, because it moves the tree and buttons created there into
    // the new table panel.
    InitializePlannedTreeLayout();

    DisplayPlannedTestCases = true;
    DisplayPlannedTestCaseVariants = true;
      
    if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
       SybeNix.Main.Main.LeftTree.TreeImages.TreeImageResourceHelper.BindTreeImages(testSuitsTreeView, false);
  }

  #endregion

  #region Public API

  /// <summary>
  /// The setter rebuilds the tree at once, even when the same plan is assigned again. Assigning
  /// null yields an empty tree, because ReadPlannedSelectionRoots then returns no roots.
  /// </summary>
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan TestPlan
  {
    get
    {
      return _testPlan;
    }
    set
    {
      _testPlan = value;
      populateRoot();
    }
  }

  /// <summary>
  /// Read only when populateRoot builds its context, so changing it after the tree is filled has no
  /// effect until the next rebuild.
  /// </summary>
  [DefaultValue(true)]
  public bool DisplayPlannedTestCases { get; set; }

  [DefaultValue(true)]
  public bool DisplayPlannedTestCaseVariants { get; set; }

  /// <summary>
  /// Counts every checked node the tree reports. CheckTestCasesCount below counts only checked
  /// planned test cases.
  /// </summary>
  public int CheckCount
  {
    get
    {
      return testSuitsTreeView.CheckedNodeCount;
    }
  }

  /// <summary>
  /// When true, ChangeSelection checks the direct parent of each checked planned test case node
  /// after the change.
  /// </summary>
  [DefaultValue(false)]
  public bool MustHaveParentTestSuitForTestCase { get; set; }

  /// <summary>
  /// When true, Load fills the tree if no TestPlan assignment has filled it yet.
  /// </summary>
  [DefaultValue(false)]
  public bool AutoInitialize { get; set; }

  #endregion

  #region Update UI

  public override void UpdateUI()
  {
    base.UpdateUI();

    #region Calculate values

    var totalcount = testSuitsTreeView.TotalNodeCount;
    var countSelected = testSuitsTreeView.CheckedNodeCount;

    // For example, with 5 nodes of which 5 are checked, Select All is disabled while Select None
    // and Invert stay enabled. With 0 nodes all three are disabled.
    buttonSelectAll.Enabled = (totalcount > 0 && countSelected < totalcount);
    buttonSelectNone.Enabled = (totalcount > 0 && countSelected > 0);
    buttonSelectInvert.Enabled = (totalcount > 0);

    #endregion
  }

  #endregion

  #region Clean up

  /// <summary>
  ///   Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #endregion

  #region Windows Form Designer generated code


  /// <summary>
  ///   Required method for Designer support - do not modify
  ///   the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestUnitSelectControl));
    this.buttonSelectInvert = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonSelectNone = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonSelectAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.testSuitsTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
    this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
    this.buttonExpandAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonCollapseAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    ((System.ComponentModel.ISupportInitialize)(this.testSuitsTreeView)).BeginInit();
    this.SuspendLayout();
    //
    //buttonSelectInvert
    //
    resources.ApplyResources(this.buttonSelectInvert, "buttonSelectInvert");
    this.buttonSelectInvert.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectInvert.Appearance.Font")));
    this.buttonSelectInvert.Appearance.Options.UseFont = true;
    this.buttonSelectInvert.Name = "buttonSelectInvert";
    this.buttonSelectInvert.WantDrawFocusRectangle = true;
    this.buttonSelectInvert.Click += new System.EventHandler(this.buttonSelectInvert_Click);
    //
    //buttonSelectNone
    //
    resources.ApplyResources(this.buttonSelectNone, "buttonSelectNone");
    this.buttonSelectNone.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectNone.Appearance.Font")));
    this.buttonSelectNone.Appearance.Options.UseFont = true;
    this.buttonSelectNone.Name = "buttonSelectNone";
    this.buttonSelectNone.WantDrawFocusRectangle = true;
    this.buttonSelectNone.Click += new System.EventHandler(this.buttonSelectNone_Click);
    //
    //buttonSelectAll
    //
    resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
    this.buttonSelectAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAll.Appearance.Font")));
    this.buttonSelectAll.Appearance.Options.UseFont = true;
    this.buttonSelectAll.Name = "buttonSelectAll";
    this.buttonSelectAll.WantDrawFocusRectangle = true;
    this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
    //
    //testSuitsTreeView
    //
    resources.ApplyResources(this.testSuitsTreeView, "testSuitsTreeView");
    this.testSuitsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
    this.testSuitsTreeView.Name = "testSuitsTreeView";
    this.testSuitsTreeView.OptionsBehavior.Editable = false;
    this.testSuitsTreeView.OptionsBehavior.ResizeNodes = false;
    this.testSuitsTreeView.OptionsMenu.EnableColumnMenu = false;
    this.testSuitsTreeView.OptionsMenu.EnableFooterMenu = false;
    this.testSuitsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
    this.testSuitsTreeView.OptionsView.ShowCheckBoxes = true;
    this.testSuitsTreeView.OptionsView.ShowColumns = false;
    this.testSuitsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
    this.testSuitsTreeView.OptionsView.ShowHorzLines = false;
    this.testSuitsTreeView.OptionsView.ShowIndicator = false;
    this.testSuitsTreeView.OptionsView.ShowVertLines = false;
    this.testSuitsTreeView.NeedUpdateUI += new System.EventHandler(this.testSuitsTreeView_NeedUpdateUI);
    this.testSuitsTreeView.RefreshDynamicChildren += testSuitsTreeView_ExpandDynamicChildren;
    this.testSuitsTreeView.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.testSuitsTreeView_AfterCheckNode);
    this.testSuitsTreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.testSuitsTreeView_FocusedNodeChanged);
    this.testSuitsTreeView.SelectionChanged += new System.EventHandler(this.testSuitsTreeView_SelectionChanged);
    this.testSuitsTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
    //
    //treeListColumn1
    //
    resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
    this.treeListColumn1.FieldName = "Name";
    this.treeListColumn1.Name = "treeListColumn1";
    //
    //buttonExpandAll
    //
    resources.ApplyResources(this.buttonExpandAll, "buttonExpandAll");
    this.buttonExpandAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExpandAll.Appearance.Font")));
    this.buttonExpandAll.Appearance.Options.UseFont = true;
    this.buttonExpandAll.Name = "buttonExpandAll";
    this.buttonExpandAll.WantDrawFocusRectangle = true;
    this.buttonExpandAll.Click += new System.EventHandler(this.buttonExpandAll_Click);
    //
    //buttonCollapseAll
    //
    resources.ApplyResources(this.buttonCollapseAll, "buttonCollapseAll");
    this.buttonCollapseAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCollapseAll.Appearance.Font")));
    this.buttonCollapseAll.Appearance.Options.UseFont = true;
    this.buttonCollapseAll.Name = "buttonCollapseAll";
    this.buttonCollapseAll.WantDrawFocusRectangle = true;
    this.buttonCollapseAll.Click += new System.EventHandler(this.buttonCollapseAll_Click);
    //
    //PlannedTestUnitSelectControl
    //
    this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("PlannedTestUnitSelectControl.Appearance.BackColor")));
    this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PlannedTestUnitSelectControl.Appearance.Font")));
    this.Appearance.Options.UseBackColor = true;
    this.Appearance.Options.UseFont = true;
    resources.ApplyResources(this, "$this");
    this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.Controls.Add(this.testSuitsTreeView);
    this.Controls.Add(this.buttonCollapseAll);
    this.Controls.Add(this.buttonExpandAll);
    this.Controls.Add(this.buttonSelectInvert);
    this.Controls.Add(this.buttonSelectNone);
    this.Controls.Add(this.buttonSelectAll);
    this.Name = "PlannedTestUnitSelectControl";
    this.Load += new System.EventHandler(this.testSuitSelectControl_Load);
    ((System.ComponentModel.ISupportInitialize)(this.testSuitsTreeView)).EndInit();
    this.ResumeLayout(false);
  }

  #endregion

  #region Private helprs

  #region Planned test unit tree layout

  private void InitializePlannedTreeLayout()
  {
    this.Padding = Padding.Empty;
    this.plannedTreeTablePanel = new DevExpress.Utils.Layout.TablePanel
    {
      Name = "plannedTreeTablePanel",
      Dock = DockStyle.Fill,
      Padding = new Padding(12),
    };
    var table = plannedTreeTablePanel;
    table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
    // Keep the TreeList as the only elastic row.
    table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
    table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
    Controls.Add(table);
    // 12 matches the table padding set just above.
    new SybeNix.Main.Helper.Layout.HostedContentPadding(this, table, 12);

    SybeNix.Main.Helper.Layout.DialogTableLayout.AddCell(
      table, testSuitsTreeView, 0, 0, new Padding(0, 0, 0, 8));

    // The word-wrapping memo editor together with AutoNodeHeight lets long names wrap onto several
    // lines, so rows grow in height instead of clipping text.
    this.plannedTreeValueEditor = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
    {
      WordWrap = true,
    };
    this.testSuitsTreeView.RepositoryItems.Add(this.plannedTreeValueEditor);
    this.treeListColumn1.ColumnEdit = this.plannedTreeValueEditor;
    this.testSuitsTreeView.OptionsBehavior.AutoNodeHeight = true;
    this.testSuitsTreeView.OptionsNavigation.UseTabKey = false;
    this.testSuitsTreeView.OptionsView.AutoWidth = true;
    this.testSuitsTreeView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
    this.testSuitsTreeView.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
    this.testSuitsTreeView.Appearance.HeaderPanel.Options.UseTextOptions = true;

    // AutoSize is off because FitPlannedTreeToActions pins the height through MinimumSize and
    // MaximumSize once it knows how the buttons wrap.
    var actions = this.plannedTreeActions = new FlowLayoutPanel
    {
      Name = "plannedTreeActions",
      AutoSize = false,
      WrapContents = true,
      FlowDirection = FlowDirection.LeftToRight,
      Margin = Padding.Empty,
    };
    // These same button instances are captured by the measuring closure below.
    var buttons = this.PlannedTreeButtons();
    foreach (var button in buttons)
    {
      actions.Controls.Add(button);
      button.Dock = DockStyle.None;
      button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      button.AutoSize = true;
      button.TabStop = true;
      SybeNix.Main.Helper.Layout.DialogTableLayout.ConfigureSelectionAction(button);
    }

    SybeNix.Main.Helper.Layout.DialogTableLayout.AddCell(
      table,
      actions,
      1,
      0,
      Padding.Empty);
    
    {
      // Collapses bursts of Layout and VisibleChanged events into a single posted measurement. It
      // is reset in finally, so a failed measurement does not block later ones.
      bool queued = false;

      void FitPlannedTreeToActions()
      {
        // BeginInvoke needs a window handle, so calls before handle creation are dropped. The
        // HandleCreated handler below repeats the call once a handle exists.
        if (queued || !IsHandleCreated || IsDisposed)
          return;

        queued = true;
        BeginInvoke(() =>
        {
          try
          {
             if (IsDisposed || !Visible)
                return;
             // Forces the flow panel to place the buttons at its current width, so the Bottom
             // values read next reflect the actual wrapping.
             actions.PerformLayout();

             // Width is the widest button plus its horizontal margin, so at least one button fits
             // per row. Height is the lowest button edge plus its bottom margin; for example, a
             // button with Bottom 64 and bottom margin 8 gives 72.
             var actionContentWidth = buttons.Max(button => button.Width + button.Margin.Horizontal);
             var actionContentHeight = buttons.Max(button => button.Bottom + button.Margin.Bottom);
             // A width of 0 leaves the width unconstrained, so only the height is pinned. Each
             // size is assigned only when it differs, which keeps the Layout event this may raise
             // from re-queuing a measurement forever.
             var actionAreaSize = new Size(0, actionContentHeight);
             if (actions.MinimumSize != actionAreaSize) actions.MinimumSize = actionAreaSize;
             if (actions.MaximumSize != actionAreaSize) actions.MaximumSize = actionAreaSize;

             // Width is the larger of 320 logical units and the widest button plus table padding;
             // for example, 110 + 24 = 134 gives 320 at 96 DPI. Height is the button area plus
             // room for the tree, plus table padding and the tree's margin. The tree's room is at
             // least 120 logical units, or the header plus one node plus 24 if that is larger.
             MinimumSize = new Size(
                 Math.Max(LogicalToDeviceUnits(320), actionContentWidth + table.Padding.Horizontal),
                 actionContentHeight + Math.Max(LogicalToDeviceUnits(120),
                     testSuitsTreeView.ViewInfo.ColumnPanelHeight + MinimumPlannedTreeDataHeight()
                     + LogicalToDeviceUnits(24)) + table.Padding.Vertical +
                 testSuitsTreeView.Margin.Vertical);
          }
          finally
          {
            queued = false;
          }
        });
      }

      // Re-measure whenever the buttons re-wrap, the control is shown, or a handle appears.
      // Metrics are refreshed first on handle creation so the measurement uses current fonts and
      // margins.
      actions.Layout += (_, _) => FitPlannedTreeToActions();
      VisibleChanged += (_, _) => FitPlannedTreeToActions();
      HandleCreated += (_, _) =>
      {
        UpdatePlannedTreeMetrics();
        FitPlannedTreeToActions();
      };

      DpiChangedAfterParent += (_, _) => UpdatePlannedTreeMetrics();
    }

      // Runs once at construction. OnFontChanged and DPI changes run it again later.
      UpdatePlannedTreeMetrics();
  }

  /// <summary>
  /// Room for one data row: either two lines of the control's font, or the full height of the
  /// topmost visible node if that is taller. The visible index is clamped to 0.
  /// </summary>
  private int MinimumPlannedTreeDataHeight()
  {
    var standardHeight = Font.Height * 2;
    if (testSuitsTreeView.Nodes.Count == 0) return standardHeight;

    var firstVisibleNode = testSuitsTreeView.GetNodeByVisibleIndex(Math.Max(0, testSuitsTreeView.TopVisibleNodeIndex));
    return firstVisibleNode == null ? standardHeight
      : Math.Max(standardHeight, testSuitsTreeView.ViewInfo.GetTotalNodeHeight(firstVisibleNode));
  }

  private SimpleButton[] PlannedTreeButtons() => [buttonSelectAll, buttonSelectNone, buttonSelectInvert, buttonExpandAll, buttonCollapseAll];

  private void UpdatePlannedTreeMetrics()
  {
    // Does nothing until InitializePlannedTreeLayout has created the table, so font changes raised
    // before that are ignored.
    if (plannedTreeTablePanel == null) return;
    foreach (var button in PlannedTreeButtons())
    {
      button.Font = Font;
      SybeNix.Main.Helper.Layout.DialogTableLayout.ConfigureSelectionAction(button);
      // These right and bottom margins space the buttons in the flow panel. They also feed into
      // the width and height computed in FitPlannedTreeToActions.
      button.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), LogicalToDeviceUnits(8));
    }

    testSuitsTreeView.Font = Font;
    testSuitsTreeView.Appearance.Row.Font = testSuitsTreeView.Appearance.HeaderPanel.Font = Font;
    testSuitsTreeView.Appearance.Row.Options.UseFont = testSuitsTreeView.Appearance.HeaderPanel.Options.UseFont = true;
    // At least 24 logical units, or the font height plus 8. For example, Font.Height 17 at 96 DPI
    // gives max(24, 25) = 25.
    testSuitsTreeView.RowHeight = Math.Max(LogicalToDeviceUnits(24), Font.Height + LogicalToDeviceUnits(8));
    // -1 returns the column header height to automatic sizing, so it follows the new header font.
    testSuitsTreeView.ColumnPanelRowHeight = -1;
  }

  protected override void OnFontChanged(EventArgs e)
  {
    base.OnFontChanged(e);
    UpdatePlannedTreeMetrics();
  }
  #endregion

  #region Form Handlers

  /// <summary>
  /// Skipped in the designer. The tree is filled here only with AutoInitialize, before the base
  /// fills controls and before the owner form is bound for the bar manager.
  /// </summary>
  private void testSuitSelectControl_Load(object sender, EventArgs e)
  {
    if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
    {
      InitiallyFillLists();
      FillItemToControls();
      BindPlannedTreeOwner();
      UpdateUI();
    }
  }

  /// <summary>
  /// Rebinds only after the first bind, so the bar manager's form follows the control when it is
  /// moved to another parent.
  /// </summary>
  protected override void OnParentChanged(EventArgs e)
  {
    base.OnParentChanged(e);
    if (_barManager != null) BindPlannedTreeOwner();
  }

  protected override void OnVisibleChanged(EventArgs e)
  {
    base.OnVisibleChanged(e);
    if (_barManager != null && Visible) BindPlannedTreeOwner();
  }
  #endregion

  #region Tree helpers

  /// <summary>
  /// A plain right-click, with no modifier keys and the tree idle, on a node row selects that node
  /// alone. Clicks elsewhere only refresh the buttons.
  /// </summary>
  private void treeView_MouseUp(object sender, MouseEventArgs e)
  {
    var localTreeView = (DevExpress.XtraTreeList.TreeList)sender;

    if (e.Button == System.Windows.Forms.MouseButtons.Right)
    {
      if ((System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.None) && (localTreeView.State == DevExpress.XtraTreeList.TreeListState.Regular))
      {
        var mousePos = localTreeView.PointToClient(System.Windows.Forms.Control.MousePosition);
        var hitInfo = localTreeView.CalcHitInfo(mousePos);
        switch (hitInfo.HitInfoType)
        {
          case DevExpress.XtraTreeList.HitInfoType.Button:
          case DevExpress.XtraTreeList.HitInfoType.Cell:
          case DevExpress.XtraTreeList.HitInfoType.RowIndent:
          case DevExpress.XtraTreeList.HitInfoType.Row:
          case DevExpress.XtraTreeList.HitInfoType.RowPreview:
            if (hitInfo.Node != null)
            {
              this.testSuitsTreeView.SelectOneNode(hitInfo.Node);
            }
            break;
        }
        this.UpdateUI();
      }
    }
  }

  #endregion

  #region Tree events

  private void testSuitsTreeView_NeedUpdateUI(object sender, EventArgs e)
  {
    UpdateUI();
  }

  private void testSuitsTreeView_SelectionChanged(object sender, EventArgs e)
  {
    UpdateUI();
  }

  private void testSuitsTreeView_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
  {
    UpdateUI();
  }

  #endregion

  /// <summary>
  /// Raised once at the end of every ChangeSelection and of every populateRoot. Clear does not
  /// raise it.
  /// </summary>
  public event System.EventHandler CheckChanged;

  /// <summary>
  /// Loading of lazily created children is delegated to the holder stored in the node's Tag. The
  /// cast assumes every node raising this carries a TreeItemHolderBase.
  /// </summary>
  private void testSuitsTreeView_ExpandDynamicChildren(object sender, SybeNix.Main.Helper.ExtendedTree.RefreshExtendedTreeDynamicChildrenEventArgs e)
  {
    ((SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase)e.Node.Tag).RefreshDynamicChildren();
  }
  #endregion

  private void buttonExpandAll_Click(object sender, EventArgs e)
  {
    this.testSuitsTreeView.ExpandAll();
  }

  private void buttonCollapseAll_Click(object sender, EventArgs e)
  {
    this.testSuitsTreeView.CollapseAll();
  }

  #region Fill - and clear methods
  #region First fill-methods called from OnLoad-method

  public override void InitiallyFillLists()
  {
    base.InitiallyFillLists();
    if (AutoInitialize) ensureTreeFilled();
  }

  /// <summary>
  /// True only after populateRoot completes. It is reset at the start of populateRoot and by Clear,
  /// so ensureTreeFilled retries after a failed or cleared fill.
  /// </summary>
  bool _treeFilled;
  private SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan _testPlan;

  private void ensureTreeFilled()
  {
    if (_treeFilled) return;
    populateRoot();
  }

  private void populateRoot()
  {
    _treeFilled = false;
    // The roots are read into an array before the tree is cleared, so an exception while reading
    // them leaves the existing tree in place.
    var planRoots = ReadPlannedSelectionRoots().ToArray();

    // Binds first, because the context below takes the bar manager.
    BindPlannedTreeOwner();
    var context = new SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderContext(_barManager)
    {
      DisplayTestCases = DisplayPlannedTestCases,
      DisplayTestCaseVariants = DisplayPlannedTestCaseVariants
    };
    testSuitsTreeView.BeginUpdate();
    try
    {
      Clear();
      foreach (var unit in planRoots)
        CreatePlannedSelectionRoot(context, unit).AddToTreeViewAsRoot(testSuitsTreeView);

      // Walks the whole tree and refreshes dynamic children before recursing into node.Nodes, so
      // children added by a refresh are visited too. Every item therefore exists before the
      // check-all step.
      LoadPlannedTreeChildren(testSuitsTreeView.Nodes);
      testSuitsTreeView.ExpandAll();
      if (testSuitsTreeView.Nodes.Count > 0)
         testSuitsTreeView.SelectOneNode(testSuitsTreeView.Nodes[0]);

      // Sets nodes directly rather than through ChangeSelection, so neither the parent rule nor
      // CheckChanged runs here. CheckChanged is raised once at the end instead.
      setAllCheckState(CheckState.Checked);

      _treeFilled = true;
    } catch {
      // Removes a partially built tree before rethrowing. EndUpdate still runs in finally.
      Clear();
      throw;
    } finally {
      testSuitsTreeView.EndUpdate();
    }
    UpdateUI();
    notifyCheckChanged();
  }

  private void LoadPlannedTreeChildren(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes)
  {
    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in nodes)
    {
      testSuitsTreeView.CheckRefreshDynamicChildren(node);
      LoadPlannedTreeChildren(node.Nodes);
    }
  }

  public void Clear()
  {
    _treeFilled = false;
    // Holder nodes are set back to non-bold before all nodes are removed.
    foreach (var node in SelectionNodes())
    {
      testSuitsTreeView.SetNodeNonBold(node);
    }
    testSuitsTreeView.Nodes.Clear();
    UpdateUI();
  }

  /// <summary>
  /// Creates the container if none exists yet, so the bar manager is owned by components and
  /// disposed with the control. FindForm can return null while the control has no form.
  /// </summary>
  private void BindPlannedTreeOwner()
  {
    if (DesignMode || IsDisposed) return;
    components ??= new System.ComponentModel.Container();
    _barManager ??= new DevExpress.XtraBars.BarManager(components);
    _barManager.Form = FindForm();
  }

  /// <summary>
  /// Collects holder-tagged nodes into a list first, so callers can change check states while
  /// iterating. Nodes whose Tag is not a TreeItemHolderBase are left out.
  /// </summary>
  private IEnumerable<DevExpress.XtraTreeList.Nodes.TreeListNode> SelectionNodes()
  {
    var nodes = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>();
    testSuitsTreeView.NodesIterator.DoOperation(node =>
    {
      if (node.Tag is SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase)
        nodes.Add(node);
    });
    return nodes;
  }

  /// <summary>
  /// Only the outermost call wraps the change in BeginUpdate and EndUpdate, applies the parent
  /// rule, refreshes the UI and raises CheckChanged. Nested calls just run their change.
  /// </summary>
  private void ChangeSelection(System.Action change)
  {
    if (_insideTraverseAfterCheck)
    {
      change();
      return;
    }

    _insideTraverseAfterCheck = true;
    testSuitsTreeView.BeginUpdate();
    try
    {
      change();
      if (MustHaveParentTestSuitForTestCase)
      {
        // Only the direct parent is checked. Because the flag is still set, an AfterCheckNode
        // raised for the parent returns early, so the parent's other children keep their state.
        foreach (var node in SelectionNodes())
          if (node.Checked && node.Tag is Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseTreeItemHolder && node.ParentNode != null)
            node.ParentNode.Checked = true;
      }
    }
    finally
    {
      testSuitsTreeView.EndUpdate();
      _insideTraverseAfterCheck = false;
    }
    UpdateUI();
    notifyCheckChanged();
  }

  private void setAllCheckState(CheckState checkState)
  {
    foreach (var node in SelectionNodes()) node.Checked = checkState == CheckState.Checked;
  }
  #endregion

  #region "Select buttons" button handlers

  private void buttonSelectAll_Click(object sender, EventArgs e)
  {
    using (new WaitCursor(this))
      ChangeSelection(() => setAllCheckState(CheckState.Checked));
  }

  private void buttonSelectNone_Click(object sender, EventArgs e)
  {
    using (new WaitCursor(this))
      ChangeSelection(() => setAllCheckState(CheckState.Unchecked));
  }

  private void buttonSelectInvert_Click(object sender, EventArgs e)
  {
    using (new WaitCursor(this))
      ChangeSelection(() =>
      {
        // States are captured with ToArray before any assignment, so each node flips exactly once
        // based on its original state.
        foreach (var change in SelectionNodes().Select(node => (node, isChecked: !node.Checked)).ToArray()) change.node.Checked = change.isChecked;
      });
  }

  #endregion

  private void testSuitsTreeView_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
  {
    // Only user-driven checks cascade; checks made inside ChangeSelection return here.
    if (_insideTraverseAfterCheck) return;
    // Gives every holder-tagged descendant of the toggled node the same state; for example,
    // unchecking a suite unchecks all its cases and variants. The parent rule in ChangeSelection
    // then runs on the result.
    ChangeSelection(() => testSuitsTreeView.NodesIterator.DoLocalOperation(node =>
    {
      if (node.Tag is SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase)
        node.Checked = e.Node.Checked;
    }, e.Node.Nodes));
  }

  private void notifyCheckChanged()
  {
    if (CheckChanged != null) CheckChanged(this, EventArgs.Empty);
  }

  public int CheckTestCasesCount
  {
    get
    {
      var count = 0;
      testSuitsTreeView.NodesIterator.DoOperation(n =>
      {
        // Only checked planned test case holders are counted; suites, variants and other nodes are
        // skipped.
        if (n.Checked && n.Tag is Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseTreeItemHolder) count++;
      });
      return count;
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public SybeNix.RuntimeBase.Code.Collections.ITree<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder> SelectedItems
  {
    get
    {
      // Returns null in the designer. Otherwise it fills the tree if needed and builds a fresh
      // tree of the checked items on each read.
      if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode) return null;
      ensureTreeFilled();
      var result = SybeNix.RuntimeBase.Code.Collections.NodeTree<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder>.NewTree();
      fetchSelectedItems(result, null, testSuitsTreeView, null);
      return result;
    }
    set
    {
      if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode) return;
      ensureTreeFilled();
      // Items are matched by their (Mode, ID) pair. A null value unchecks every node, and
      // requested items that are not in the tree are ignored.
      var requested = value?.All.Nodes.Select(node => (node.Data.Mode, node.Data.ID)).ToHashSet()
         ?? [];
      ChangeSelection(() =>
      {
        foreach (var node in SelectionNodes())
        {
          var holder = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder(((SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase)node.Tag).Item);
          node.Checked = requested.Contains((holder.Mode, holder.ID));
        }
      });
    }
  }

  /// <summary>
  ///   Finds the checked planned items
  ///   in a given <see cref="SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl" />, and adds them to a destination tree.
  ///   The method iterates recursively through all nodes.
  /// </summary>
  /// <param name="destination">The destination collection.</param>
  /// <param name="source">The source where the nodes has to be found.</param>
  private static void fetchSelectedItems(SybeNix.RuntimeBase.Code.Collections.ITree<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder> destination,
      SybeNix.RuntimeBase.Code.Collections.INode<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder> parentDestinationNode,
      SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl source,
      DevExpress.XtraTreeList.Nodes.TreeListNode parentSourceNode)
  {
    // Recursion starts from the tree's roots when no parent source node is given.
    var nodes = parentSourceNode == null ? source.Nodes : parentSourceNode.Nodes;

    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in nodes)
    {
      // Placeholder nodes are skipped together with anything beneath them.
      if (source.IsDynamicChildPlaceholderNode(node)) continue;

      // An unchecked node adds nothing, but its checked descendants still attach to the nearest
      // checked ancestor, or to the top level. For example, a checked case under an unchecked
      // suite becomes a top-level item.
      var destinationNode = parentDestinationNode;
      if (node.Checked)
      {
        var holder = new Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnitOrCaseOrVariantHolder(
            ((SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase)node.Tag).Item);

        destinationNode = (parentDestinationNode == null)
            ? destination.AddChild(holder)
            : parentDestinationNode.AddChild(holder);
      }

      fetchSelectedItems(destination, destinationNode, source, node);
    }
  }
  #endregion
  #region Runtime model selection sources

  /// <summary>
  /// Supplies the root units to show. By default these are the plan's TemplateRootPlannedTestUnits,
  /// or none when no plan is set.
  /// </summary>
  protected virtual IEnumerable<Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit> ReadPlannedSelectionRoots() => _testPlan?.TemplateRootPlannedTestUnits ?? [];

  /// <summary>
  /// Builds the tree holder for one root unit using the shared context. It is virtual so a derived
  /// control can use another holder type.
  /// </summary>
  protected virtual Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestUnitTreeItemHolder CreatePlannedSelectionRoot(
     Main.LeftTree.TreeItemHoldersNew.TreeItemHolderContext context,
     Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit unit) => new Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestUnitTreeItemHolder(context) { Item = unit };
        #endregion
}
