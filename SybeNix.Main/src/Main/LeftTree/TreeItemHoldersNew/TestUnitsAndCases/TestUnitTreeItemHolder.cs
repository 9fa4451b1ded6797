/*
 * Represents one test unit as a node in the left tree and wraps the TestUnit held in Item.
 * Expanding the node builds child nodes for its child test units and, when the shared
 * TreeItemHolderContext asks for them, its test cases; each child passes a view-permission check
 * and the CheckWantAddTih filter, and test cases may also pass a dependency check. UI commands,
 * double-clicks and keyboard shortcuts are all turned into clicks on items of the node's
 * TestUnitTreePopupMenu. Drag, drop and multi-select permissions are asked of a
 * TestUnitUserActionsController for the current user. The hierarchy and order-position interface
 * members are passed straight through to the wrapped TestUnit.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms;

using DevExpress.XtraBars;

using VelbeLio;

using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases;

using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Main.Main.LeftTree.TreeImages;

using SybeNix.Main.AppHost;

using SybeNix.Main.CommandRouting;


namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Child holders built here get the same Context as this holder, so flags such as
    /// DisplayTestCases and CheckDependencies apply at every level of the subtree.
    /// </summary>
    public class TestUnitTreeItemHolder : TreeItemHolderBase, IOrderPositionExtended, IHierarchy
    {
        #region Public Methods
        /// <summary>
        /// RealChildren creates actual child nodes, while DynamicChildOnly only adds a placeholder
        /// when children could exist; any other mode value throws ArgumentOutOfRangeException.
        /// </summary>
        protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
        {
            switch (childNodesMode)
            {
                case PopulateChildNodesMode.RealChildren:
                {
                    var project = MainHost.Current.CurrentProject;
                    var user = MainHost.Current.CurrentUser;
                    var uac = new TestUnitTreeController(project, user);
                    // daa is true unless the project's experimental performance optimization
                    // setting is on, and it is passed as the last argument of every
                    // DoLongBooleanOperation call in this method.
                    var daa = !project.Settings.EnableExperimentalPerformanceOptimizationFeatures;
                    foreach (var testUnit in Item.ChildTestUnits)
                    {
                        // Child test units the current user may not view get no node at all, and
                        // their subtrees are never visited.
                        if (!DoLongBooleanOperation(() => uac.CanViewTestUnit(testUnit), null, daa))
                        {
                            continue;
                        }

                        // CheckWantAddTih can still drop a unit that passed the permission check.
                        if (!CheckWantAddTih(testUnit))
                        {
                            continue;
                        }

                        // The child's WantAddItem event is hooked to this holder's
                        // CheckWantAddTih, so the child's requests through that event are answered
                        // by this holder.
                        var newTih = new TestUnitTreeItemHolder(Context) { Item = testUnit };
                        newTih.AddToParentNode(ConnectedNode);
                        newTih.WantAddItem += CheckWantAddTih;
                    }

                    // Test cases are listed after all child test units, and only when the context
                    // asks for them.
                    if (Context.DisplayTestCases)
                    {
                        var uat = new TestCaseTreeController(project, user);
                        foreach (var testCase in Item.ChildTestCases)
                        {
                            if (!DoLongBooleanOperation(() => uat.CanViewTestCase(testCase), null, daa))
                            {
                                continue;
                            }

                            if (!CheckWantAddTih(testCase))
                            {
                                continue;
                            }

                            // With CheckDependencies off, every viewable and wanted test case is
                            // added; with it on, a test case is added only if the TestCaseManager
                            // lets it be used as a dependency of the case in
                            // CheckDependenciesTestCaseId, e.g. a case with ID 7 is shown only
                            // when CanUseAsDependency(7, that ID) returns true.
                            if (!Context.CheckDependencies || Item.Project.TestCaseManager.CanUseAsDependency(testCase.ID, Context.CheckDependenciesTestCaseId))
                            {
                                TestCaseTreeItemHolder newTih = new TestCaseTreeItemHolder(Context) { Item = testCase };
                                newTih.AddToParentNode(ConnectedNode);
                                newTih.WantAddItem += CheckWantAddTih;
                            }
                        }
                    }
                }
                    break;
                case PopulateChildNodesMode.DynamicChildOnly:
                {
                    // The dependency settings are copied onto the TestUnit here, before the node
                    // is expanded, so the Item carries the same CheckDependencies values as the
                    // context.
                    Item.CheckDependencies = Context.CheckDependencies;
                    Item.CheckDependenciesTestCaseId = Context.CheckDependenciesTestCaseId;
                    // The placeholder only marks that children may exist; permission,
                    // CheckWantAddTih and dependency checks run later, when RealChildren is built.
                    if (Item.HasChildTestUnits || (Context.DisplayTestCases && Item.HasChildTestCases))
                    {
                        AddDynamicChildDummyNode();
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(childNodesMode));
            }
        }

        /// <summary>
        /// UpdateUI runs first so that every menu item's Enabled flag is current before it is read;
        /// each handled command copies the Enabled flag of its matching menu item and returns
        /// WasProcessed, and unhandled commands go to the base class.
        /// </summary>
        public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            var m = MyPopupMenu;
            m.UpdateUI();
            if (command == AppCommandTypes.Properties)
            {
                // Properties is the only command here that also requires the context to allow
                // popup menus.
                isEnabled = Context.AllowPopupMenus && m.editTestUnitToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Cut)
            {
                isEnabled = m.cutToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Copy)
            {
                isEnabled = m.copyToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Paste)
            {
                isEnabled = m.pasteToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Delete)
            {
                isEnabled = m.deleteToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveUp)
            {
                isEnabled = m.moveUpToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveDown)
            {
                isEnabled = m.moveDownToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            return base.CheckCommandEnabled(ref isEnabled, command, args);
        }

        /// <summary>
        /// Uses the same command-to-menu-item mapping as CheckCommandEnabled, but performs the
        /// click without checking the item's Enabled flag here.
        /// </summary>
        public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.Properties)
            {
                MyPopupMenu.editTestUnitToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Cut)
            {
                MyPopupMenu.cutToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Copy)
            {
                MyPopupMenu.copyToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Paste)
            {
                MyPopupMenu.pasteToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Delete)
            {
                MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveUp)
            {
                MyPopupMenu.moveUpToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveDown)
            {
                MyPopupMenu.moveDownToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            return base.ExecuteCommand(command, args);
        }

        /// <summary>
        /// The base handling always runs; the edit action follows only when popup menus are allowed
        /// and AllowDoubleClick is true.
        /// </summary>
        public override void HandleDoubleClick()
        {
            base.HandleDoubleClick();
            if (this.Context.AllowPopupMenus && this.AllowDoubleClick)
            {
                this.MyPopupMenu.editTestUnitToolStripMenuItem.PerformClick();
            }
        }

        /// <summary>
        /// Only Delete, Ctrl+V, Ctrl+C and Ctrl+X are handled; each one clicks its menu item and
        /// returns true, and any other key combination returns false so it can be handled
        /// elsewhere.
        /// </summary>
        public override bool HandleKeyboardShortcut(Keys keys)
        {
            switch (keys)
            {
                case Keys.Delete:
                    MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                    return true;
                case Keys.Control | Keys.V:
                    MyPopupMenu.pasteToolStripMenuItem.PerformClick();
                    return true;
                case Keys.Control | Keys.C:
                    MyPopupMenu.copyToolStripMenuItem.PerformClick();
                    return true;
                case Keys.Control | Keys.X:
                    MyPopupMenu.cutToolStripMenuItem.PerformClick();
                    return true;
            }

            return false;
        }
        #endregion Public Methods

        #region Constructors and Destructors
        public TestUnitTreeItemHolder(TreeItemHolderContext context)
            : base(context)
        {
        }
        #endregion Constructors and Destructors

        #region Public Properties

        public override string HtmlSummaryTemplateRelativeFilePath => "testunit\\main-summary.html";

        /// <summary>
        /// Casts the base PopupMenu, which is built by the factory passed to CheckGetPopupMenu in
        /// the next property.
        /// </summary>
        public TestUnitTreePopupMenu MyPopupMenu => (TestUnitTreePopupMenu)this.PopupMenu;

        public override TreeItemHolderBasePopupMenu PopupMenu => CheckGetPopupMenu(() => new TestUnitTreePopupMenu(Context.BarManager, this));

        public override bool AllowDoubleClick
        {
            get
            {
                // Doppelklick auf den Ordner sollte bei der Einstellung nichts machen.
                // -> komplett ausknipsen

                return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);
            }
        }

        public override TreeSelectionType NodeType => TreeSelectionType.TestUnit;

        public TestUnit Item
        {
            get => base.Item as TestUnit;
            set => base.Item = value;
        }

        /// <summary>
        /// The image key is mapped to an index in the tree's image list each time the property is
        /// read.
        /// </summary>
        public override int ImageIndex => (int)TreeImageResourceHelper.MapImageKeyToImageIndex("testunit");

        /// <summary>
        /// A new controller is built for the current user on every read, so the answer always
        /// reflects the current project and user.
        /// </summary>
        public override bool CanDragMe => new TestUnitUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanDragTestUnit(Item);

        public override bool MultiSelectCanCopy => new TestUnitUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanCutTestUnit(this.Item);

        public override bool MultiSelectCanCut => new TestUnitUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanCutTestUnit(this.Item);

        /// <summary>
        /// Deleting is allowed only if the controller permits it and, in addition, either the
        /// project allows deleting pool elements that have test plan references or neither this
        /// unit nor its children have any; e.g. a referenced unit in a project with that setting
        /// off can't be deleted.
        /// </summary>
        public override bool MultiSelectCanDelete =>
            (Item.Project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences 
            || !Item.Project.TestUnitManager.HasElementOrChildrenTestPlanReferences(this.Item)) 

            &&
        new TestUnitUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanDeleteTestUnit(this.Item);

        /// <summary>
        /// Reads and writes go to the TestUnit, so this value is the same one the DynamicChildOnly
        /// branch copies from the context.
        /// </summary>
        public bool CheckDependencies
        {
            get => this.Item.CheckDependencies;
            set => this.Item.CheckDependencies = value;
        }

        public int CheckDependenciesTestCaseId
        {
            get => this.Item.CheckDependenciesTestCaseId;
            set => this.Item.CheckDependenciesTestCaseId = value;
        }


        #endregion Public Properties



        #region Interface IOrderPositionExtended

        /// <summary>
        /// The IHierarchy members below forward to the wrapped TestUnit, except
        /// DoParticipateInResultCumulation, which is always true, and RootType, which is always
        /// None.
        /// </summary>
        int IHierarchy.HierarchyItemID => ((IHierarchy)this.Item).HierarchyItemID;

        string IHierarchy.HierarchyItemTypeName => ((IHierarchy)this.Item).HierarchyItemTypeName;

        IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy)this.Item).ParentHierarchyItem;

        IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)this.Item).ChildHierarchyItems;

        string IHierarchy.ParentHierarchyIDs => ((IHierarchy)this.Item).ParentHierarchyIDs;

        int IHierarchy.ParentHierarchyItemID => ((IHierarchy)this.Item).ParentHierarchyItemID;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            ((IHierarchy)this.Item).RecalculateParentHierarchyIDs();
        }

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            ((IHierarchy)this.Item).SetAndStoreNewParent(parent, asynchronousMode);
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.None;

        /// <summary>
        /// The IOrderPosition members forward to the TestUnit, so order positions set through the
        /// tree node are stored on the wrapped item.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            ((IOrderPosition)this.Item).StoreOrderPosition(storeInformation);
        }

        int IOrderPosition.OrderPosition
        {
            get => Item.OrderPosition;
            set => Item.OrderPosition = value;
        }

        Project IOrderPositionExtended.Project => this.Item.Project;

        int IOrderPositionExtended.OrderPositionExtendedItemID => ((IOrderPositionExtended)this.Item).OrderPositionExtendedItemID;

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ((IOrderPositionExtended)this.Item).OrderPositionExtendedItemTypeName;

        /// <summary>
        /// Unlike the other forwarded members, the table name is read directly from the TestUnit's
        /// TableName property rather than through the interface.
        /// </summary>
        string IOrderPositionExtended.OrderPositionExtendedItemTableName => this.Item.TableName;

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => ((IOrderPositionExtended)this.Item).ParentOrderPositionItem;

        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => ((IOrderPositionExtended)this.Item).ChildOrderPositionItems;

        /// <summary>
        /// Unlike the other order-position members, this one is public and not an explicit
        /// interface implementation, so callers can read it from the holder type directly.
        /// </summary>
        public IOrderPositionExtended[] SiblingOrderPositionItems => ((IOrderPositionExtended)this.Item).SiblingOrderPositionItems;

        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get => ((IOrderPositionExtended)this.Item).ParentHierarchyOrderPositions;
            set => ((IOrderPositionExtended)this.Item).ParentHierarchyOrderPositions = value;
        }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions => ((IOrderPositionExtended)this.Item).FullOwnHierarchyOrderPositions;

        string IOrderPositionExtended.HeadingNumber
        {
            get => ((IOrderPositionExtended)this.Item).HeadingNumber;
            set => ((IOrderPositionExtended)this.Item).HeadingNumber = value;
        }

        int IOrderPositionExtended.SiblingIndex => ((IOrderPositionExtended)this.Item).SiblingIndex;

        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)this.Item).RecalculateParentHierarchyOrderPositions(asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)this.Item).RecalculateChildHierarchyOrderPositions(asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
        {
            ((IOrderPositionExtended)this.Item).RecalculateHeadingNumbers(asynchronousMode, successfullyFinished);
        }

        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)this.Item).StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
        }
        #endregion Interface IOrderPositionExtended

        /// <summary>
        /// A Move is offered only for selections made up entirely of test units or entirely of test
        /// cases, and only when this node's own unit can be dragged; mixed or other selections are
        /// decided by the base class.
        /// </summary>
        public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
        {
            if (sourceTih.ContainsOnlyTypesOf(typeof(TestUnitTreeItemHolder)) ||
                sourceTih.ContainsOnlyTypesOf(typeof(TestCaseTreeItemHolder)))
            {
                return this.CanDragMe ? DragDropEffects.Move : DragDropEffects.None;
            }
            return base.CanDropOntoMe(sourceTih, dropOperation);
        }

        /// <summary>
        /// The nodes are moved in the tree first, so that renumbering and parent ID recalculation
        /// work on the new positions; renumbering runs in background mode.
        /// </summary>
        public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
        {

            TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);
            this.IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.Background);
            this.RecalculateParentHierarchyIds(sourceTih);
        }

        #region Multi-Selection Support

        /// <summary>
        /// The base class handles its part of the delete first, and then RemoveAndDelete runs for
        /// this node.
        /// </summary>
        public override void MultiSelectDoDelete()
        {
            base.MultiSelectDoDelete();
            RemoveAndDelete();
            return;
        }
        #endregion
    }
}
