/*
 * A WinForms user control that shows test containers, and optionally test plans, in a tree with
 * check boxes and reports which items are checked. Callers configure it with Initialize, or set
 * AutoInitialize so it fills itself on load; both store the filter settings and rebuild the root
 * nodes through the overridable factory methods. Each holder gets tih_WantAddItem as its
 * WantAddItem handler, so the ID, type and plan filters apply to the items it adds. Checking,
 * focusing, selecting and right-clicking all go through the shared _updatingSelection guard, so
 * checks the control makes itself do not re-enter its handlers. Each change ends in
 * notifyCheckChanged, which refreshes the buttons and raises CheckChanged.
 */
using System.ComponentModel;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
namespace SybeNix.Main.TestPlansAndRuns.TestContainers
{
   public class TestContainerSelectControl : ExtendedUserControlBase
   {
      public enum SelectionHandling
      {
         SingleSelect,
         MultiSelect
      }

      public enum TestPlanHandling
      {
         HideTestPlans,
         ShowTestPlans
      }

      BarManager _barManager;

      /// <summary>
      /// Container kept out of the tree by matching ID; null keeps none out.
      /// </summary>
      TestContainer _ignoreTestContainer;
      /// <summary>
      /// Bit mask of container types; a container passes when its type shares at least one bit with
      /// it. Until Initialize runs, only UseCase passes.
      /// </summary>
      TestContainerTypes _allowedPackageTypes = TestContainerTypes.UseCase;
      SelectionHandling _selectionHandling;
      TestPlanHandling _testPlanHandling;
      /// <summary>
      /// Set by populateRoot and Clear; ensureTreeFilled skips the rebuild once it is true, but
      /// Initialize always rebuilds.
      /// </summary>
      bool _treeFilled;
      IContainer components;
      ExtendedTreeListControl testContainersTreeView;
      /// <summary>
      /// Returns the root-level test containers shown in the tree.
      /// </summary>
      protected virtual IEnumerable<TestContainer> GetRootContainers()
      {
         return TestPlanRootTreeItemHolder.GetTestContainersToPopulateWith();
      }
      /// <summary>
      /// Returns the root-level test plans shown when TestPlanHandling
      /// is ShowTestPlans.
      /// </summary>
      protected virtual IEnumerable<TestPlan> GetRootPlans()
      {
         return TestPlanRootTreeItemHolder.GetTestPlansToPopulateWith();
      }

      /// <summary>
      /// Creates the root node holder that is shown when ShowProjectRootNode is set.
      /// </summary>
      protected virtual TestPlanRootTreeItemHolder CreateRootHolder(
         TreeItemHolderContext context)
      {
         return new TestPlanRootTreeItemHolder(context);
      }

      /// <summary>
      /// Creates a test-container node holder for the tree.
      /// </summary>
      protected virtual TestContainerTreeItemHolder CreateContainerHolder(
         TreeItemHolderContext context,
         TestContainer item)
      {
         return new TestContainerTreeItemHolder(context) { Item = item };
      }

      /// <summary>
      /// Creates a test-plan node holder for the tree.
      /// </summary>
      protected virtual TestPlanTreeItemHolder CreatePlanHolder(
         TreeItemHolderContext context,
         TestPlan item)
      {
         return new TestPlanTreeItemHolder(context) { Item = item };
      }

      public TestContainerSelectControl()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         // In design mode the tree images are not bound.
         if (DesignModeHelper.IsDesignMode) return;

         TreeImageResourceHelper.BindTreeImages(testContainersTreeView,
                                                false);
      }

      public bool ShowProjectRootNode { get; set; }

      /// <summary>
      /// Counts only checked nodes whose holder carries an item. Unlike SelectedItem, reading it
      /// never fills the tree.
      /// </summary>
      public int CheckCount
      {
         get
         {
            return GetSelectedItems().Length;
         }
      }

      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public DBObjectBase SelectedItem
      {
         // Fills the tree on first read. Returns the item of the first selected node, not of a
         // checked one. Returns null in design mode, when nothing is selected, or when the node's
         // holder has no item.
         get
         {
            if (DesignModeHelper.IsDesignMode) return null;

            ensureTreeFilled();

            var nl = testContainersTreeView.SelectedNodes;
            TreeListNode selNode = nl.Count > 0 ? nl[0] : null;

            var tih = selNode?.Tag as TreeItemHolderBase;

            return tih?.Item;
         }
      }

      /// <summary>
      /// When set, the tree is filled during InitiallyFillLists.
      /// </summary>
      [DefaultValue(false)]
      public bool AutoInitialize { get; set; }


      /// <summary>
      /// Stores the four settings and then rebuilds the whole tree. If the rebuild throws, the
      /// previous settings are restored before the exception is rethrown, so the stored
      /// configuration is left as it was.
      /// </summary>
      public void Initialize(TestContainer ignoreTestContainer,
                             TestContainerTypes allowedPackageTypes,
                             TestPlanHandling testPlanHandling,
                             SelectionHandling selectionHandling)
      {
         var oldState = (_ignoreTestContainer, _allowedPackageTypes, _testPlanHandling, _selectionHandling);
         _ignoreTestContainer = ignoreTestContainer;
         _allowedPackageTypes = allowedPackageTypes;
         _testPlanHandling = testPlanHandling;
         _selectionHandling = selectionHandling;

         try
         {
            populateRoot();
         }
         catch
         {
            (_ignoreTestContainer, _allowedPackageTypes, _testPlanHandling, _selectionHandling) = oldState;
            throw;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // Removes the Shown handler from the owner form so the form no longer holds a
            // reference to this control.
            DetachOwnerForm();
         }
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Creates the tree and the four buttons and applies resources and handlers.
      /// InitializeTablePanelLayout then moves the tree and buttons into a TablePanel, which sets
      /// their final placement.
      /// </summary>
      void InitializeComponent()
      {
         var resources = new System.ComponentModel.ComponentResourceManager(typeof(TestContainerSelectControl));
         testContainersTreeView = new ExtendedTreeListControl();
         treeListColumn1 = new TreeListColumn();
         buttonExpandAll = new MySimpleButton();
         buttonCollapseAll = new MySimpleButton();
         buttonSelectAll = new MySimpleButton();
         buttonSelectNone = new MySimpleButton();
         ((ISupportInitialize)(testContainersTreeView)).BeginInit();
         SuspendLayout();
         // 
         // testContainersTreeView
         // 
         resources.ApplyResources(testContainersTreeView, "testContainersTreeView");
         testContainersTreeView.Appearance.HideSelectionRow.BackColor = ((Color)(resources.GetObject("testContainersTreeView.Appearance.HideSelectionRow.BackColor")));
         testContainersTreeView.Appearance.HideSelectionRow.BackColor2 = ((Color)(resources.GetObject("testContainersTreeView.Appearance.HideSelectionRow.BackColor2")));
         testContainersTreeView.Appearance.SelectedRow.BackColor = ((Color)(resources.GetObject("testContainersTreeView.Appearance.SelectedRow.BackColor")));
         testContainersTreeView.Appearance.SelectedRow.BackColor2 = ((Color)(resources.GetObject("testContainersTreeView.Appearance.SelectedRow.BackColor2")));
         testContainersTreeView.Columns.AddRange(new TreeListColumn[] { treeListColumn1 });
         testContainersTreeView.Name = "testContainersTreeView";
         testContainersTreeView.OptionsBehavior.Editable = false;
         testContainersTreeView.OptionsBehavior.ResizeNodes = false;
         testContainersTreeView.OptionsMenu.EnableColumnMenu = false;
         testContainersTreeView.OptionsMenu.EnableFooterMenu = false;
         testContainersTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
         testContainersTreeView.OptionsView.ShowCheckBoxes = true;
         testContainersTreeView.OptionsView.ShowColumns = false;
         testContainersTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
         testContainersTreeView.OptionsView.ShowHorzLines = false;
         testContainersTreeView.OptionsView.ShowIndicator = false;
         testContainersTreeView.OptionsView.ShowVertLines = false;
         testContainersTreeView.NeedUpdateUI +=
            testSuitsTreeView_NeedUpdateUI;
         testContainersTreeView.RefreshDynamicChildren +=
            testSuitsTreeView_ExpandDynamicChildren;
         testContainersTreeView.AfterCheckNode +=
            testSuitsTreeView_AfterCheckNode;
         testContainersTreeView.FocusedNodeChanged +=
            testSuitsTreeView_FocusedNodeChanged;
         testContainersTreeView.SelectionChanged +=
            testSuitsTreeView_SelectionChanged;
         testContainersTreeView.MouseUp += treeView_MouseUp;
         // 
         // treeListColumn1
         // 
         resources.ApplyResources(treeListColumn1, "treeListColumn1");
         treeListColumn1.FieldName = "Name";
         treeListColumn1.Name = "treeListColumn1";
         // 
         // buttonExpandAll
         // 
         resources.ApplyResources(buttonExpandAll, "buttonExpandAll");
         buttonExpandAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExpandAll.Appearance.Font")));
         buttonExpandAll.Appearance.Options.UseFont = true;
         buttonExpandAll.Name = "buttonExpandAll";
         buttonExpandAll.WantDrawFocusRectangle = true;
         buttonExpandAll.Click += buttonExpandAll_Click;
         // 
         // buttonCollapseAll
         // 
         resources.ApplyResources(buttonCollapseAll, "buttonCollapseAll");
         buttonCollapseAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCollapseAll.Appearance.Font")));
         buttonCollapseAll.Appearance.Options.UseFont = true;
         buttonCollapseAll.Name = "buttonCollapseAll";
         buttonCollapseAll.WantDrawFocusRectangle = true;
         buttonCollapseAll.Click += buttonCollapseAll_Click;
         // 
         // buttonSelectAll
         // 
         resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
         buttonSelectAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAll.Appearance.Font")));
         buttonSelectAll.Appearance.Options.UseFont = true;
         buttonSelectAll.Name = "buttonSelectAll";
         buttonSelectAll.WantDrawFocusRectangle = true;
         buttonSelectAll.Click += buttonSelectAll_Click;
         // 
         // buttonSelectNone
         // 
         resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
         buttonSelectNone.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectNone.Appearance.Font")));
         buttonSelectNone.Appearance.Options.UseFont = true;
         buttonSelectNone.Name = "buttonSelectNone";
         buttonSelectNone.WantDrawFocusRectangle = true;
         buttonSelectNone.Click += buttonSelectNone_Click;
         // 
         // TestContainerSelectControl
         // 
         Appearance.BackColor = ((Color)(resources.GetObject("TestContainerSelectControl.Appearance.BackColor")));
         Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestContainerSelectControl.Appearance.Font")));
         Appearance.Options.UseBackColor = true;
         Appearance.Options.UseFont = true;
         AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(testContainersTreeView);
         Controls.Add(buttonCollapseAll);
         Controls.Add(buttonSelectNone);
         Controls.Add(buttonSelectAll);
         Controls.Add(buttonExpandAll);
         Name = "TestContainerSelectControl";
         resources.ApplyResources(this, "$this");
         Load += testSuitSelectControl_Load;
         ((ISupportInitialize)(testContainersTreeView)).EndInit();
         InitializeTablePanelLayout();
         ResumeLayout(false);
      }

      void testSuitSelectControl_Load(object sender, EventArgs e)
      {
         if (!DesignModeHelper.IsDesignMode)
         {
            // Order matters: the lists are filled before FillItemToControls and UpdateUI read the
            // tree.
            InitiallyFillLists();

            FillItemToControls();

            UpdateUI();
            // Removes any earlier Shown subscription before hooking the current form, so a
            // repeated Load never subscribes twice.
            DetachOwnerForm();
            _ownerForm = FindForm();
            if (_ownerForm != null)
            {
               _ownerForm.Shown += form_Shown;
            }
         }
      }

      /// <summary>
      /// Refreshes the buttons again once the form is visible.
      /// </summary>
      void form_Shown(object sender, EventArgs e)
      {
         UpdateUI();
      }

      void DetachOwnerForm()
      {
         if (_ownerForm != null)
         {
            _ownerForm.Shown -= form_Shown;
         }
         _ownerForm = null;
      }

      /// <summary>
      /// A plain right-click, with no modifier keys while the tree is idle, selects the node under
      /// the pointer. Through SelectionChanged this also checks that node. Right-clicks on other
      /// parts of the tree still refresh the UI.
      /// </summary>
      void treeView_MouseUp(object sender, MouseEventArgs e)
      {
         var tree = (TreeList)sender;
         if (e.Button == MouseButtons.Right &&
             Control.ModifierKeys == Keys.None &&
             tree.State == TreeListState.Regular)
         {
            var point = tree.PointToClient
               (MousePosition);
            var hi = tree.CalcHitInfo(point);
            switch (hi.HitInfoType)
            {
               case HitInfoType.Cell:
               case HitInfoType.StateImage:
               case HitInfoType.PreviewCell:
               case HitInfoType.Row:
               case HitInfoType.CheckBox:
                  if (hi.Node != null)
                  {
                     testContainersTreeView.
                        SelectOneNode(hi.Node);
                  }
                  break;
               default:
                  break;
            }

            UpdateUI();
         }
      }

      #region testSuitsTreeView_NeedUpdateUI

      void testSuitsTreeView_NeedUpdateUI(object sender, EventArgs e)
      {
         UpdateUI();
      }

      #endregion

      /// <summary>
      /// The first selected node is treated as the user's choice and gets checked.
      /// </summary>
      void testSuitsTreeView_SelectionChanged(object sender, EventArgs e)
      {
         var nl = testContainersTreeView.SelectedNodes;

         SelectFocusedNode(nl.Count > 0 ? nl[0] : null);
      }

      void testSuitsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
      {
         SelectFocusedNode(e.Node);
      }

      /// <summary>
      /// Update the ui
      /// </summary>
      public override void UpdateUI()
      {
         base.UpdateUI();

         bool multiSelect = _selectionHandling == SelectionHandling.MultiSelect;

         // Select all and Select none only make sense with several checks, so they are shown only
         // in multi-select.
         buttonSelectAll.Visible = multiSelect;
         buttonSelectNone.Visible = multiSelect;

         if (_selectionActions != null)
         {
            // Row 1 of the actions panel holds Select all and Select none; hiding the whole row
            // also removes its space.
            _selectionActions.Rows[1].Visible = multiSelect;
         }

         // Expand and collapse are enabled only when the tree has at least one root node.
         buttonExpandAll.Enabled = buttonCollapseAll.Enabled = testContainersTreeView.Nodes.Count > 0;

         updateSelectAllNoneUI();
      }

      public event EventHandler CheckChanged;
      /// <summary>
      /// Lets the node's holder load its children on demand, then refreshes buttons, because the
      /// count of item nodes may have changed.
      /// </summary>
      void testSuitsTreeView_ExpandDynamicChildren(object sender, RefreshExtendedTreeDynamicChildrenEventArgs e)
      {
         ((TreeItemHolderBase)e.Node.Tag).RefreshDynamicChildren();
         UpdateUI();
      }
      void buttonExpandAll_Click(object sender, EventArgs e)
      {
         testContainersTreeView.ExpandAll();
      }

      void buttonCollapseAll_Click(object sender, EventArgs e)
      {
         testContainersTreeView.CollapseAll();
      }
      void buttonSelectAll_Click(object sender, EventArgs e)
      {
         SetAllChecked(true);
      }

      void buttonSelectNone_Click(object sender, EventArgs e)
      {
         SetAllChecked(false);
      }

      /// <summary>
      /// Expand the first root node.
      /// </summary>
      public void ExpandRootNode()
      {
         if (testContainersTreeView.Nodes.Count > 0 &&
             !testContainersTreeView.Nodes[0].Expanded)
         {
            testContainersTreeView.Nodes[0].Expanded = true;
         }
      }

      /// <summary>
      /// Outer layout: the tree fills the relative row 0, and the auto-sized row 1 holds the action
      /// buttons.
      /// </summary>
      void InitializeTablePanelLayout()
      {
         var layout = new TablePanel
         {
            Name = "containerSelectionTablePanel",
            Dock = DockStyle.Fill,
            Padding = Padding.Empty
         };
         layout.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
         layout.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
         // AutoSize row; the 1f is the size value the TablePanelRow constructor requires.
         layout.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
         Controls.Add(layout);

         layout.Controls.Add(testContainersTreeView);
         layout.SetCell(testContainersTreeView, 0, 0);
         testContainersTreeView.Dock = DockStyle.Fill;
         // The 6-pixel bottom margin separates the tree from the buttons.
         testContainersTreeView.Margin = new Padding(0, 0, 0, 6);
         testContainersTreeView.TabIndex = 0;
         // The Tab key moves the focus on to the next control instead of
         // being handled inside the tree.
         testContainersTreeView.OptionsNavigation.UseTabKey = false;

         // Auto-size rows and wrap long names instead of truncating them. Word-
         // wrap is enabled on a dedicated read-only memo editor for the name column.
         testContainersTreeView.OptionsBehavior.AutoNodeHeight = true;
         testContainersTreeView.Appearance.Row.TextOptions.WordWrap =
            DevExpress.Utils.WordWrap.Wrap;
         var textEditor = new RepositoryItemMemoEdit
         {
            Name = "containerSelectionTextEditor",
            ReadOnly = true,
            WordWrap = true
         };
         testContainersTreeView.RepositoryItems.Add(textEditor);
         treeListColumn1.ColumnEdit = textEditor;

         _selectionActions = new TablePanel
         {
            Name = "containerSelectionActions",
            AutoSize = true,
            Dock = DockStyle.Fill,
            Padding = Padding.Empty
         };
         // The relative first column takes the spare width, which pushes the two auto-sized button
         // columns to the right edge.
         _selectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
         _selectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
         _selectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
         _selectionActions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
         _selectionActions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
         layout.Controls.Add(_selectionActions);
         layout.SetCell(_selectionActions, 1, 0);
         _selectionActions.TabIndex = 1;

         AddSelectionAction(buttonExpandAll, row: 0, column: 1);
         AddSelectionAction(buttonCollapseAll, row: 0, column: 2);
         AddSelectionAction(buttonSelectAll, row: 1, column: 1);
         AddSelectionAction(buttonSelectNone, row: 1, column: 2);
         // At this point _selectionHandling still has its default, SingleSelect, so the row starts
         // hidden until UpdateUI runs after Initialize.
         _selectionActions.Rows[1].Visible =
            _selectionHandling == SelectionHandling.MultiSelect;
      }

      /// <summary>
      /// Places a button in the actions panel. Only row 1 gets a 6-pixel top gap. The tab order is
      /// row * 2 + column: expand 1, collapse 2, select all 3, select none 4.
      /// </summary>
      void AddSelectionAction(DevExpress.XtraEditors.SimpleButton button, int row, int column)
      {
         _selectionActions.Controls.Add(button);
         _selectionActions.SetCell(button, row, column);
         button.Dock = DockStyle.Fill;
         button.Margin = new Padding(0, row == 0 ? 0 : 6, 6, 0);
         button.AutoSize = true;
         DialogTableLayout.ConfigureSelectionAction(button);
         // Cleared after ConfigureSelectionAction, so any maximum size set there does not cap the
         // auto-sized button.
         button.MaximumSize = System.Drawing.Size.Empty;
         button.TabIndex = (row * 2) + column;
      }

      /// <summary>
      /// Handles a check the user makes. Checks made by the control itself are ignored through the
      /// guard. Focusing the node first is required, because ensureOneChecked keeps only the
      /// focused node. Unchecking leaves other nodes untouched.
      /// </summary>
      void testSuitsTreeView_AfterCheckNode(object sender, NodeEventArgs e)
      {
         if (_updatingSelection)
         {
            return;
         }

         _updatingSelection = true;
         try
         {
            testContainersTreeView.FocusedNode = e.Node;
            if (e.Node.Checked)
            {
               ensureOneChecked();
            }
         }
         finally
         {
            _updatingSelection = false;
         }

         notifyCheckChanged();
      }

      /// <summary>
      /// Only in single-select: unchecks every node the iterator visits except the focused one.
      /// Callers must set FocusedNode before calling it.
      /// </summary>
      void ensureOneChecked()
      {
         if (_selectionHandling != SelectionHandling.SingleSelect)
         {
            return;
         }

         var focusedNode = testContainersTreeView.FocusedNode;
         testContainersTreeView.NodesIterator.DoOperation
            (delegate(TreeListNode node)
             {
                if (!ReferenceEquals
                   (node, focusedNode))
                {
                   node.Checked = false;
                }
             });
      }

      /// <summary>
      /// Skips null nodes and nodes whose holder has no item, such as a root holder without one. In
      /// multi-select, focusing adds a check and leaves the other checks in place.
      /// </summary>
      void SelectFocusedNode(TreeListNode node)
      {
         if (_updatingSelection || !(node?.Tag is TreeItemHolderBase { Item: not null }))
         {
            return;
         }

         _updatingSelection = true;
         try
         {
            node.Checked = true;
            ensureOneChecked();
         }
         finally
         {
            _updatingSelection = false;
         }

         notifyCheckChanged();
      }

      /// <summary>
      /// Nodes without an item are never checked, even on Select all. The guard stops
      /// AfterCheckNode from firing logic for each node, so one notification follows the whole
      /// batch.
      /// </summary>
      void SetAllChecked(bool check)
      {
         _updatingSelection = true;
         try
         {
            testContainersTreeView.NodesIterator.DoOperation
               (delegate(TreeListNode node)
                {
                   node.Checked = check &&
                                  node.Tag is TreeItemHolderBase { Item: not null };
                });
         }
         finally
         {
            _updatingSelection = false;
         }

         notifyCheckChanged();
      }

      /// <summary>
      /// The UI is updated first, so CheckChanged handlers see current button states and counts.
      /// </summary>
      void notifyCheckChanged()
      {
         UpdateUI();
         CheckChanged?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Example: with five item nodes and two checked in multi-select, both buttons are enabled.
      /// With all five checked, Select all turns off. With none checked, Select none turns off. In
      /// single-select both stay disabled.
      /// </summary>
      void updateSelectAllNoneUI()
      {
         int total = 0;
         testContainersTreeView.NodesIterator.DoOperation
            (node =>
             {
                var tih = node.Tag as TreeItemHolderBase;
                if (tih?.Item != null)
                {
                   total++;
                }
             });

         var checkCount = CheckCount;
         buttonSelectAll.Enabled =
            _selectionHandling == SelectionHandling.MultiSelect &&
            checkCount < total;
         buttonSelectNone.Enabled =
            _selectionHandling == SelectionHandling.MultiSelect &&
            checkCount > 0;
      }

      /// <summary>
      /// Returns the test container/plan behind each checked tree node.
      /// </summary>
      public DBObjectBase[] GetSelectedItems()
      {
         // Checked nodes only, in the order of CheckedNodes. Nodes without a holder or an item are
         // dropped.
         return testContainersTreeView.CheckedNodes
            .Cast<TreeListNode>()
            .Select(node => node.Tag)
            .OfType<TreeItemHolderBase>()
            .Select(holder => holder.Item)
            .Where(item => item != null)
            .ToArray();
      }

      public override void InitiallyFillLists()
      {
         base.InitiallyFillLists();

         // Without AutoInitialize the tree stays empty until Initialize runs or SelectedItem is
         // read.
         if(AutoInitialize)
         {
            ensureTreeFilled();
         }
      }

      void ensureTreeFilled()
      {
         if (_treeFilled)
         {
            return;
         }

         populateRoot();
      }

      /// <summary>
      /// Rebuilds the root level. With ShowProjectRootNode, one root holder is added, and the
      /// container and plan sources are never queried. Otherwise containers pass the same filter as
      /// children, and plans are added only with ShowTestPlans.
      /// </summary>
      void populateRoot()
      {
         var containers = ShowProjectRootNode
            ? Array.Empty<TestContainer>()
            : GetRootContainers().ToArray();
         var plans = !ShowProjectRootNode &&
                     _testPlanHandling == TestPlanHandling.ShowTestPlans
            ? GetRootPlans().ToArray()
            : Array.Empty<TestPlan>();

         // Created once and owned by components, so it is disposed together with the control.
         if (!DesignMode && _barManager == null)
         {
            components ??= new Container();
            _barManager = new BarManager(components) { Form = FindForm() };
         }

         // Popup menus and double-click are off, and the DisplayTestContainerChildren and
         // DisplayTestPlanChildren options are set to false for the holders.
         var context =
            new TreeItemHolderContext(_barManager)
            {
               AllowPopupMenus = false,
               AllowDoubleClick = false,
               DisplayTestContainerChildren = false,
               DisplayTestPlanChildren = false
            };

         // The guard stays on while the tree is rebuilt, so clearing, selecting and checking here
         // do not trigger the check handlers.
         _updatingSelection = true;
         testContainersTreeView.BeginUpdate();
         try
         {
            testContainersTreeView.Nodes.Clear();

            if (ShowProjectRootNode)
            {
               var tih = CreateRootHolder(context);
               tih.WantAddItem += tih_WantAddItem;
               tih.AddToTreeViewAsRoot(testContainersTreeView);
            }
            else
            {
               foreach (var item in containers.Where(isRootContainerWanted))
               {
                  var tih = CreateContainerHolder(context, item);
                  tih.WantAddItem += tih_WantAddItem;
                  tih.AddToTreeViewAsRoot(testContainersTreeView);
               }

               foreach (var item in plans)
               {
                  var tih = CreatePlanHolder(context, item);
                  tih.WantAddItem += tih_WantAddItem;
                  tih.AddToTreeViewAsRoot(testContainersTreeView);
               }
            }

            // A non-empty tree always starts with its first root node selected and checked. If
            // that node's holder has no item, GetSelectedItems still returns nothing.
            if (testContainersTreeView.Nodes.Count > 0)
            {
               testContainersTreeView.SelectOneNode(testContainersTreeView.Nodes[0]);
               testContainersTreeView.Nodes[0].Checked = true;
            }

            _treeFilled = true;
         }
         finally
         {
            // EndUpdate and releasing the guard happen even if a holder throws, so the tree is
            // never left frozen.
            testContainersTreeView.EndUpdate();
            _updatingSelection = false;
         }

         notifyCheckChanged();
      }

      /// <summary>
      /// Decides whether a holder may add an item. A non-container passes only if it is a TestPlan,
      /// plans are shown, and userState is not the string "test-template". A container passes if it
      /// is not the ignored one by ID and its type shares a bit with the allowed mask. For example,
      /// a UseCase container passes when the mask is UseCase.
      /// </summary>
      bool
       tih_WantAddItem(DBObjectBase item, object userState)
      {
         if (!(item is TestContainer tc))
         {
            return _testPlanHandling == TestPlanHandling.ShowTestPlans &&
                   item is TestPlan &&
                   !(userState is string s &&
                     s == "test-template");
         }
         return (_ignoreTestContainer == null || _ignoreTestContainer.ID != tc.ID) && (tc.TestContainerType & _allowedPackageTypes) != 0;
      }

      /// <summary>
      /// Empties the tree but marks it filled, so a later SelectedItem read does not repopulate it,
      /// and then notifies listeners.
      /// </summary>
      public void Clear()
      {
         _updatingSelection = true;
         try
         {
            testContainersTreeView.Nodes.Clear();
         }
         finally
         {
            _updatingSelection = false;
         }

         _treeFilled = true;
         notifyCheckChanged();
      }

      /// <summary>
      /// Root containers go through the same filter as children, with no user state.
      /// </summary>
      bool isRootContainerWanted(TestContainer item)
      {
         return tih_WantAddItem(item, null);
      }

      TreeListColumn treeListColumn1;
      MySimpleButton buttonExpandAll;
      MySimpleButton buttonCollapseAll;
      MySimpleButton buttonSelectAll;
      MySimpleButton buttonSelectNone;
      /// <summary>
      /// The form whose Shown event is currently hooked; null when none is.
      /// </summary>
      Form _ownerForm;
      TablePanel _selectionActions;
      /// <summary>
      /// Re-entry guard: true while the control changes checks itself, so AfterCheckNode and
      /// SelectFocusedNode return early.
      /// </summary>
      bool _updatingSelection;
   }
}
