/*
 * Binds one database item (Item) to a DevExpress TreeList node and keeps that node's text, icons,
 * state image, children and numbering up to date. AddToTreeViewAsRoot or AddToParentNode appends a
 * node with placeholder text. UpdateToNode then stores this holder in node.Tag and ConnectedNode,
 * writes the text and images, starts the state-image calculation and raises AfterUpdateToNode
 * through NotifyAdded. PopulateChildNodesWithDynamicPlaceholder clears the children and calls the
 * subclass hook DoPopulateOrRefreshChildNodes. State images come from the server method
 * "CalculateMainTreeState", either as a thread-pool work item or as a fire-and-forget call with a
 * success callback, and can spread up to parent nodes. Parent and ancestor lookups work only
 * through ConnectedNode.ParentNode.Tag, so a holder is detached from the tree until a node has
 * been bound to it.
 */
using System.Data;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using MoreLinq;
using VelbeLio;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.RightArea.Dashboard.Common;
using SybeNix.Main.Main.RightArea.Dashboard.Instances;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Modifications;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.RuntimeWindowsMain.Code.UI;
using DataTableExtensions = SybeNix.Runtime.Code.Sys.DataTableExtensions;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Most interface members map onto Item or return neutral defaults. Subclasses supply the node
/// type, image, popup menu, keyboard handling and child population.
/// </summary>
public abstract class TreeItemHolderBase : IRenderScopeContextProvider, IUICommandRoutingTarget, IUniqueID, IMultiSelectActions, ILockable
{
    /// <summary>
    /// Cache filled only by CheckGetPopupMenu, so the factory and the NeedPopupMenu notification
    /// run once per holder.
    /// </summary>
    private TreeItemHolderBasePopupMenu _popupMenu;

    public abstract string HtmlSummaryTemplateRelativeFilePath { get; }

    public abstract TreeItemHolderBasePopupMenu PopupMenu { get; }

    public abstract TreeSelectionType NodeType { get; }

    public abstract int ImageIndex { get; }

    public abstract bool AllowDoubleClick { get; }

    public abstract bool HandleKeyboardShortcut(Keys keys);

    /// <summary>
    /// Only the context is set here. Item stays null until a subclass assigns it through the
    /// protected setter.
    /// </summary>
    protected TreeItemHolderBase(TreeItemHolderContext context)
    {
        Context = context;
    }

    public virtual DashboardUsage DashboardUsage => DashboardUsage.None;

    public virtual bool HasDashboard => false;

    protected virtual bool BoldFont => false;

    public virtual string HtmlDetailsTemplateRelativeFilePath => null;

    /// <summary>
    /// Re-entry guard for RefreshDynamicChildren. A nested call made while children are being
    /// rebuilt is ignored instead of repopulating the node twice.
    /// </summary>
    private bool isInsideRefreshDynamicChilds { get; set; }

    /// <summary>
    /// When false, NotifyAdded and NotifyRemoved skip the TreeMapLocator of CoreMainTreeControlNew
    /// for this holder's item.
    /// </summary>
    protected virtual bool UseTreeMapLocator => true;

    public DBObjectBase Item { get; protected set; }

    /// <summary>
    /// Null when Item is null or does not implement ITitle. UpdateToNode writes this value into
    /// column 0.
    /// </summary>
    public virtual string Text => (Item as ITitle)?.TitleIntelligent;

    protected int CheckAddIndividualImageToList(string imageHashCode, Func<Image> imageFunc)
    {
        return TreeImageResourceHelper.CheckAddIndividualImageToList(imageHashCode, imageFunc);
    }

    public Color ForeColor => default(Color);

    /// <summary>
    /// Mirrors ImageIndex, so a selected node shows the same icon as an unselected one.
    /// </summary>
    public int SelectedImageIndex => ImageIndex;

    public object Tag { get; set; }

    public TreeListNode ConnectedNode { get; private set; }

    /// <summary>
    /// Null for a root node or an unbound holder. A parent node whose Tag holds some other non-null
    /// type makes the explicit cast throw InvalidCastException.
    /// </summary>
    public TreeItemHolderBase Parent => (TreeItemHolderBase)ConnectedNode?.ParentNode?.Tag;

    /// <summary>
    /// Null until UpdateToNode has bound a node. Callers such as SortChildrenDeep and
    /// CheckRefreshDynamicChildren assume it is set.
    /// </summary>
    public ExtendedTreeListControl TreeView => (ExtendedTreeListControl)ConnectedNode?.TreeList;

    public TreeItemHolderContext Context { get; }

    /// <summary>
    /// Walks from this holder upward through Parent and returns the nearest TestRunTreeItemHolder,
    /// which can be this holder itself. Returns null when none is found before the root.
    /// </summary>
    internal TestRunTreeItemHolder TestRunHolder
    {
        get
        {
            TreeItemHolderBase testRunTreeItemHolder = this;
            while (testRunTreeItemHolder != null)
            {
                if (testRunTreeItemHolder is TestRunTreeItemHolder)
                {
                    break;
                }
                testRunTreeItemHolder = testRunTreeItemHolder.Parent;
            }
            return (TestRunTreeItemHolder)testRunTreeItemHolder;
        }
    }

    /// <summary>
    /// Same upward walk as TestRunHolder, stopping at the nearest TestCaseTreeItemHolder, or null.
    /// </summary>
    internal TestCaseTreeItemHolder TestCaseHolder
    {
        get
        {
            TreeItemHolderBase testCaseTreeItemHolder = this;
            while (testCaseTreeItemHolder != null)
            {
                if (testCaseTreeItemHolder is TestCaseTreeItemHolder)
                {
                    break;
                }
                testCaseTreeItemHolder = testCaseTreeItemHolder.Parent;
            }
            return (TestCaseTreeItemHolder)testCaseTreeItemHolder;
        }
    }

    /// <summary>
    /// Same upward walk, stopping at the nearest PlannedTestCaseTreeItemHolder, or null.
    /// </summary>
    internal PlannedTestCaseTreeItemHolder PlannedTestCaseHolder
    {
        get
        {
            TreeItemHolderBase plannedTestCaseTreeItemHolder = this;
            while (plannedTestCaseTreeItemHolder != null)
            {
                if (plannedTestCaseTreeItemHolder is PlannedTestCaseTreeItemHolder)
                {
                    break;
                }
                plannedTestCaseTreeItemHolder = plannedTestCaseTreeItemHolder.Parent;
            }
            return (PlannedTestCaseTreeItemHolder)plannedTestCaseTreeItemHolder;
        }
    }

    /// <summary>
    /// Same upward walk, stopping at the nearest TestPlanTreeItemHolder, or null.
    /// </summary>
    internal TestPlanTreeItemHolder TestPlanHolder
    {
        get
        {
            TreeItemHolderBase testPlanTreeItemHolder = this;
            while (testPlanTreeItemHolder != null)
            {
                if (testPlanTreeItemHolder is TestPlanTreeItemHolder)
                {
                    break;
                }
                testPlanTreeItemHolder = testPlanTreeItemHolder.Parent;
            }
            return (TestPlanTreeItemHolder)testPlanTreeItemHolder;
        }
    }

    /// <summary>
    /// Same upward walk, stopping at the nearest TestEnvironmentTreeItemHolder, or null.
    /// </summary>
    internal TestEnvironmentTreeItemHolder TestEnvironmentHolder
    {
        get
        {
            TreeItemHolderBase testEnvironmentTreeItemHolder = this;
            while (testEnvironmentTreeItemHolder != null)
            {
                if (testEnvironmentTreeItemHolder is TestEnvironmentTreeItemHolder)
                {
                    break;
                }
                testEnvironmentTreeItemHolder = testEnvironmentTreeItemHolder.Parent;
            }
            return (TestEnvironmentTreeItemHolder)testEnvironmentTreeItemHolder;
        }
    }

    public virtual bool CanDragMe => false;

    /// <summary>
    /// ID and Type cast Item to ILockable. An Item that does not implement it throws
    /// InvalidCastException, and a null Item throws NullReferenceException.
    /// </summary>
    public int ID => ((ILockable)Item).ID;

    public string Type => ((ILockable)Item).Type;

    public virtual bool MultiSelectCanCut => false;

    public virtual bool MultiSelectCanCopy => false;

    public virtual bool MultiSelectCanDelete => false;

    public virtual void MultiSelectDoCut()
    {
    }

    public virtual void MultiSelectDoCopy()
    {
    }

    public virtual void MultiSelectDoDelete()
    {
    }

    public virtual AggregateAdditionalColumnDataModel AggregateAdditionalColumnData()
    {
        return new AggregateAdditionalColumnDataModel();
    }

    /// <summary>
    /// Always a one-element collection holding Item, even when Item is null.
    /// </summary>
    DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects
    {
        get
        {
            DBObjectBaseCollection obj = new DBObjectBaseCollection();
            obj.Add(Item);
            return obj;
        }
    }

    /// <summary>
    /// ContinueRouting lets the command router pass the command on to the next target. Overrides
    /// return something else to claim a command.
    /// </summary>
    public virtual UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
        return UICommandResultInformation.ContinueRouting;
    }

    public virtual UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
        return UICommandResultInformation.ContinueRouting;
    }

    public virtual void UpdateUI()
    {
    }

    /// <summary>
    /// Null owner, which DoLongBooleanOperation and DoLongVoidOperation pass on as OwnerForm for
    /// their progress UI.
    /// </summary>
    public Control ObservableControl => null;

    /// <summary>
    /// Guid.Empty when no item is attached yet.
    /// </summary>
    public virtual Guid UniqueID => Item?.UniqueID ?? Guid.Empty;

    public event WantAddItemDelegate WantAddItem;

    /// <summary>
    /// Returns true when nobody has subscribed to WantAddItem. With several subscribers, only the
    /// last handler's return value counts, as with any multicast delegate that returns a value.
    /// </summary>
    protected bool CheckWantAddTih(DBObjectBase item, object userState = null)
    {
        // Copied to a local so an unsubscribe between the null check and the call cannot leave a
        // null delegate to invoke.
        WantAddItemDelegate wantAddItem = WantAddItem;
        return wantAddItem == null || wantAddItem(item, userState);
    }

    /// <summary>
    /// Copies the parent's current AfterUpdateToNode subscribers onto this holder, so a child added
    /// under a node reports updates to the same listeners. Handlers added to the parent later are
    /// not copied.
    /// </summary>
    private void copyFromParent(TreeItemHolderBase parent)
    {
        EventHandler<AfterUpdateToNodeEventArgs> afterUpdateToNode = parent.AfterUpdateToNode;
        if (afterUpdateToNode != null)
        {
            AfterUpdateToNode += afterUpdateToNode;
        }
    }

    /// <summary>
    /// Fills the dashboard from the server result. CumulatedTable must be assigned before
    /// buildCumulatedRowInfo, because the row-info dictionary is keyed by that table's own DataRow
    /// instances.
    /// </summary>
    public virtual void FillAndConfigureDashboard(DashboardFillInformation information, MainDashboardCalculationResultModel serverResult)
    {
        information.ObjectToDisplay = Item;
        information.Grid.CumulatedTable.Clear();
        information.DashboardControlType = GetDashboardType(DashboardUsage);
        information.Title = serverResult.Title;
        information.Grid.CumulatedTable = DataTableExtensions.DeserializeTableFromString(serverResult.XmlSerializedCumulatedTable);
        information.Grid.DistinctTestResultsTable = DataTableExtensions.DeserializeTableFromString(serverResult.XmlSerializedDistinctTestResultsTable);
        information.Summary = ExtendedPropertyTableHelper.FromDataTable(DataTableExtensions.DeserializeTableFromString(serverResult.XmlSerializedSummary));
        information.Grid.CumulatedRowInfo = buildCumulatedRowInfo(information.Grid.CumulatedTable, serverResult.CumulatedRowInfos);
    }

    /// <summary>
    /// Pairs row i of the deserialized table with serverResultCumulatedRowInfos[i] by position. For
    /// example, with 3 rows, infos[0..2] are used and the array must have at least 3 entries, or
    /// indexing throws. Returns an empty dictionary when either input is null.
    /// </summary>
    private Dictionary<DataRow, RowInformation> buildCumulatedRowInfo(DataTable serverResultCumulatedTable, MainDashboardCumulatedRowInfoModel[] serverResultCumulatedRowInfos)
    {
        Dictionary<DataRow, RowInformation> ret = new Dictionary<DataRow, RowInformation>();
        if (serverResultCumulatedTable != null && serverResultCumulatedRowInfos != null)
        {
            foreach (KeyValuePair<int, DataRow> i2 in MoreEnumerable.Index(serverResultCumulatedTable.AsEnumerable()))
            {
                // Each row's colour is parsed from an HTML colour string, and its result item is
                // loaded by ID and table name from the current project.
                MainDashboardCumulatedRowInfoModel x = serverResultCumulatedRowInfos[i2.Key];
                RowInformation rowInfo = new RowInformation
                {
                    Color = ColorTranslator.FromHtml(x.Color),
                    ImageKey = x.ImageKey,
                    ResultItem = (ISimpleResultItem)
                                 MainHost.Current.CurrentProject.LoadDynamicDBObject(x.ResultItemID, x.ResultItemTableName, false)
                };
                // Attaches the double-click handler before storing, so every returned
                // RowInformation carries one.
                DashboardHelper.AddCumulatedRowInfoDoubleClickHandler(rowInfo);
                ret[i2.Value] = rowInfo;
            }
        }
        return ret;
    }

    /// <summary>
    /// None and ExecutablesInPlan map to no dashboard control (null). Any enum value not listed
    /// here throws ArgumentOutOfRangeException.
    /// </summary>
    protected static Type GetDashboardType(DashboardUsage usage)
    {
        switch (usage)
        {
            case DashboardUsage.None:
            case DashboardUsage.ExecutablesInPlan:
                return null;
            case DashboardUsage.FullDashboard:
                return typeof(FullTestRunDashboard);
            case DashboardUsage.SimplestDashboard:
                return typeof(SimpleTestRunDashboard);
            default:
                throw new ArgumentOutOfRangeException("usage");
        }
    }

    /// <summary>
    /// With useAsync, the operation runs as the Worker of a non-cancelable progress GUI that
    /// appears only once the default show delay is exceeded. The result reaches the caller only
    /// through the captured local ret, which is read after the progress object is disposed.
    /// </summary>
    protected bool DoLongBooleanOperation(Func<bool> operation, string text = null, bool useAsync = true)
    {
        if (useAsync)
        {
            bool ret = false;
            using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
            {
                OwnerForm = ObservableControl,
                CancellationMode = ProgressCancellationMode.NotCancelable,
                ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                Text = text,
                Worker = delegate
                {
                    ret = operation();
                }
            }))
            {
            }
            return ret;
        }
        // Without useAsync, the operation runs directly on the calling thread with no progress UI.
        return operation();
    }

    /// <summary>
    /// Same progress wrapper as DoLongBooleanOperation, without a result and with no synchronous
    /// alternative.
    /// </summary>
    protected void DoLongVoidOperation(Action operation, string text = null)
    {
        using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
        {
            OwnerForm = ObservableControl,
            CancellationMode = ProgressCancellationMode.NotCancelable,
            ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
            Text = text,
            Worker = delegate
            {
                operation();
            }
        }))
        {
        }
    }

    private void doSortChildren(bool beginUpdate, AsynchronousMode asynchronous)
    {
    }

    /// <summary>
    /// BeginSort and EndSort are paired in try/finally, so the tree leaves sort mode even if a
    /// child throws. Each child runs SortChildrenDeep itself, so every level opens its own nested
    /// BeginSort/EndSort pair.
    /// </summary>
    public void SortChildrenDeep()
    {
        TreeView.BeginSort();
        try
        {
            doSortChildrenDeep(AsynchronousMode.WaitUntilFinished);
        }
        finally
        {
            TreeView.EndSort();
        }
    }

    private void doSortChildrenDeep(AsynchronousMode asynchronous)
    {
        doSortChildren(false, asynchronous);
        // Requires a bound ConnectedNode, and every child node's Tag must be a TreeItemHolderBase.
        foreach (TreeListNode childNode in ConnectedNode.Nodes)
        {
            ((TreeItemHolderBase)childNode.Tag).SortChildrenDeep();
        }
    }

    /// <summary>
    /// Compares in three tiers: the holders themselves if both are IComparable, then their Items if
    /// both are IComparable, then Text ignoring case. For example, two plain holders titled "beta"
    /// and "Alpha" reach the last tier and return a positive value, which puts Alpha first.
    /// </summary>
    internal virtual int PerformSortComparison(TreeItemHolderBase a, TreeItemHolderBase b)
    {
        IComparable comparableA = a as IComparable;
        IComparable comparableB;
        if (comparableA != null)
        {
            comparableB = b as IComparable;
            if (comparableB != null)
            {
                return comparableA.CompareTo(comparableB);
            }
        }
        IComparable comparableItemA = a.Item as IComparable;
        if (comparableItemA != null)
        {
            IComparable comparableItemB = b.Item as IComparable;
            if (comparableItemB != null)
            {
                return comparableItemA.CompareTo(comparableItemB);
            }
        }
        return string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase);
    }

    internal virtual void UpdateNodeStateImage(object threadPoolManager, AsynchronousMode asynchronous = AsynchronousMode.WaitUntilFinished)
    {
        updateNodeStateImage(threadPoolManager, ConnectedNode, asynchronous);
    }

    /// <summary>
    /// Records the state image, lets the subclass update it, then records it again. The update
    /// spreads to the parent only when the old index was 0 or below, and either the mode is a
    /// queued one or the index changed. For example, in a non-queued mode, old -1 and new 5 updates
    /// the parent, while an old value of 3 never does.
    /// </summary>
    private void updateNodeStateImage(object threadPoolManager, TreeListNode node, AsynchronousMode asynchronous)
    {
        if (node != null)
        {
            int imageOld = getTestResultNodeStateImage(node);
            DoUpdateNodeStateImage(threadPoolManager, node, asynchronous);
            int imageNew = getTestResultNodeStateImage(node);
            // This range of modes is the same one that DoUpdateNodeStateImage sends to the thread
            // pool.
            bool isAsync = asynchronous > default(AsynchronousMode) && asynchronous <= AsynchronousMode.WaitUntilFinished;
            if (imageOld <= 0 && (isAsync || imageOld != imageNew))
            {
                // Recursion moves up one level at a time and stops at the root, at a parent whose
                // Tag is not a holder, or where DoesStateImageAffectParentStateImage returns
                // false.
                if (DoesStateImageAffectParentStateImage() && node.ParentNode is TreeListNode node2 && node2.Tag is TreeItemHolderBase treeItemHolderBase)
                {
                    treeItemHolderBase.updateNodeStateImage(threadPoolManager, node2, asynchronous);
                }
            }
        }
    }

    /// <summary>
    /// Overrides return false so this node's state image never triggers a recalculation of its
    /// parent.
    /// </summary>
    protected virtual bool DoesStateImageAffectParentStateImage()
    {
        return true;
    }

    /// <summary>
    /// A value of -1 means no image, since SetTestResultNodeStateImage writes -1 whenever no image
    /// applies.
    /// </summary>
    private static int getTestResultNodeStateImage(TreeListNode node)
    {
        return node.StateImageIndex;
    }

    /// <summary>
    /// Forwards to the protected hook with the bound node. The base hook does nothing, so only
    /// subclasses aggregate column data.
    /// </summary>
    private void AggregateAdditionalColumnData(object threadPoolManager, AsynchronousMode asynchronous)
    {
        AggregateAdditionalColumnData(threadPoolManager, ConnectedNode, asynchronous);
    }

    protected virtual void AggregateAdditionalColumnData(object threadPoolManager, TreeListNode node, AsynchronousMode asynchronous)
    {
    }

    public virtual void UpdateNodeWithAdditionalColumnInfo(AggregateAdditionalColumnDataModel queueItem)
    {
    }

    /// <summary>
    /// Acts only when the item bound to node.Tag implements ITestResultAware. For any other item,
    /// the node's state image is left untouched.
    /// </summary>
    protected virtual void DoUpdateNodeStateImage(object threadPoolManager, TreeListNode node, AsynchronousMode asynchronous)
    {
        TreeItemHolderBase treeItemHolderBase = node.Tag as TreeItemHolderBase;
        DBObjectBase item = treeItemHolderBase?.Item;
        if (item is ITestResultAware testResultItem)
        {
            DBObjectBase itemDbo = (DBObjectBase)testResultItem;
            Project project = MainHost.Current.CurrentProject;
            // Queued path. A node without an image first gets the empty-result image at once, and
            // the server call is then made blocking on a thread-pool thread.
            if (asynchronous > default(AsynchronousMode) && asynchronous <= AsynchronousMode.WaitUntilFinished)
            {
                if (getTestResultNodeStateImage(node) <= 0)
                {
                    SetTestResultNodeStateImage(node, TestResult.GetEmpty(project));
                }
                ThreadPoolManager.Instance.QueueWorkItem($"Update state image for '{treeItemHolderBase.Item.GetType().Name}' ID {treeItemHolderBase.Item.ID}.", _ =>
                {
                    // The app may start exiting or the project may be unloaded while the item
                    // waits in the queue. That is checked before and after each slow step, and the
                    // work item stops quietly if so.
                    if (MainHost.Current.IsExiting || !project.IsLoaded)
                    {
                        return;
                    }
                    MainTreeStateCalculationResultModel serverResult = ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel>
                    {
                        CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                        MethodName = "CalculateMainTreeState",
                        InputModel = new MainTreeStateCalculationInfoModel
                        {
                            NodeItemID = itemDbo.ID,
                            NodeItemTableName = itemDbo.TableName
                        }
                    });
                    if (MainHost.Current.IsExiting || !project.IsLoaded)
                    {
                        return;
                    }
                    TestResultCumulationInfo cumulationInfo = null;
                    // A positive TestResultID means the server found a relevant result.
                    // CreateEmpty is cast to SimpleTestResultCumulationInfo, so it must return
                    // that type.
                    if (serverResult.TestResultID > 0)
                    {
                        cumulationInfo = TestResultCumulationInfo.CreateEmpty();
                        SimpleTestResultCumulationInfo simpleInfo = (SimpleTestResultCumulationInfo)cumulationInfo;
                        simpleInfo.TestCaseID = serverResult.TestCaseID;
                        simpleInfo.TestCaseVariantID = serverResult.TestCaseVariantID;
                        simpleInfo.CumulationRelevantDate = serverResult.CumulationRelevantDate;
                        simpleInfo.TestResult = MainHost.Current.CurrentProject.TestRunManager.GetTestResultByID(serverResult.TestResultID);
                    }
                    if (MainHost.Current.IsExiting || !project.IsLoaded)
                    {
                        return;
                    }
                    if (cumulationInfo == null)
                    {
                        TestResultCumulationInfo.Create(TestResult.GetEmpty(project));
                    }
                    // This path ends by enqueuing the item under InMemoryQueueType.StateImage
                    // rather than writing node.StateImageIndex itself.
                    project.InMemoryQueueManager.Enqueue(InMemoryQueueType.StateImage, new InMemoryQueueItem(itemDbo, "StateImage"));
                });
                // Returning here keeps the fire-and-forget call below from also running for queued
                // modes.
                return;
            }
            // All other modes use a fire-and-forget server call. The image is written only in
            // OnSuccess, and only if the app is neither restarting nor exiting and the current
            // project is still loaded.
            ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel>
            {
                CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                MethodName = "CalculateMainTreeState",
                InputModel = new MainTreeStateCalculationInfoModel
                {
                    NodeItemID = itemDbo.ID,
                    NodeItemTableName = itemDbo.TableName
                },
                OnSuccess = delegate(MainTreeStateCalculationResultModel obj)
                {
                    if (!MainHost.Current.IsRestarting && !MainHost.Current.IsExiting && MainHost.Current.CurrentProject.IsLoaded)
                    {
                        TestResultCumulationInfo cumulationInfo = null;
                        if (obj.TestResultID > 0)
                        {
                            cumulationInfo = TestResultCumulationInfo.CreateEmpty();
                            SimpleTestResultCumulationInfo simpleInfo = (SimpleTestResultCumulationInfo)cumulationInfo;
                            simpleInfo.TestCaseID = obj.TestCaseID;
                            simpleInfo.TestCaseVariantID = obj.TestCaseVariantID;
                            simpleInfo.CumulationRelevantDate = obj.CumulationRelevantDate;
                            simpleInfo.TestResult = MainHost.Current.CurrentProject.TestRunManager.GetTestResultByID(obj.TestResultID);
                        }
                        // Falls back to the empty result of the project captured before the call.
                        // The cast on the next line requires both factory methods to yield
                        // SimpleTestResultCumulationInfo.
                        TestResultCumulationInfo testResultCumulationInfo = cumulationInfo ?? TestResultCumulationInfo.Create(TestResult.GetEmpty(project));
                        SetTestResultNodeStateImage(node, ((SimpleTestResultCumulationInfo)testResultCumulationInfo).TestResult);
                    }
                }
            });
        }
    }

    /// <summary>
    /// A null result clears the image (-1). Otherwise the result's ImageKey is mapped to an index,
    /// and any negative index from the mapper is normalised to -1. For example, 4 stays 4, and -2
    /// becomes -1.
    /// </summary>
    protected static void SetTestResultNodeStateImage(TreeListNode node, TestResult result)
    {
        if (result == null)
        {
            node.StateImageIndex = -1;
            return;
        }
        int tinyImageIndex = TreeImageResourceHelper.MapStateImageKeyToImageIndex(result.ImageKey);
        if (tinyImageIndex >= 0)
        {
            node.StateImageIndex = tinyImageIndex;
        }
        else
        {
            node.StateImageIndex = -1;
        }
    }

    /// <summary>
    /// Works on the already bound ConnectedNode. On an unbound holder the protected overload's null
    /// check returns at once.
    /// </summary>
    public void UpdateToNode(AsynchronousMode asynchronous = AsynchronousMode.WaitUntilFinished)
    {
        UpdateToNode(ThreadPoolManager.Instance, ConnectedNode, asynchronous);
    }

    /// <summary>
    /// Raised by NotifyAdded after every node update. AddToParentNode copies these handlers onto
    /// new children.
    /// </summary>
    public event EventHandler<AfterUpdateToNodeEventArgs> AfterUpdateToNode;

    /// <summary>
    /// Leaves nodes whose TreeList is missing, disposed or being disposed untouched.
    /// </summary>
    protected virtual void UpdateToNode(object threadPoolManager, TreeListNode node, AsynchronousMode asynchronous)
    {
        if (node?.TreeList == null || node.TreeList.IsDisposed || node.TreeList.Disposing)
        {
            return;
        }
        // ConnectedNode and node.Tag are set first because UpdateNodeStateImage reads
        // ConnectedNode and NotifyAdded reads node.Tag. Setting them later would make both act on
        // stale or null data.
        ConnectedNode = node;
        node.Tag = this;
        node[0] = Text;
        node.ImageIndex = ImageIndex;
        node.SelectImageIndex = SelectedImageIndex;
        UpdateNodeStateImage(threadPoolManager, asynchronous);
        if (Context.ShowAdditionalColumns)
        {
            // Column aggregation always runs in WaitUntilFinished mode, whatever asynchronous the
            // caller passed.
            AggregateAdditionalColumnData(ThreadPoolManager.Instance, AsynchronousMode.WaitUntilFinished);
        }
        NotifyAdded(node);
    }

    /// <summary>
    /// The item and the UseTreeMapLocator flag are taken from the holder in node.Tag, while
    /// AfterUpdateToNode is raised with this holder as sender.
    /// </summary>
    public void NotifyAdded(TreeListNode node)
    {
        TreeItemHolderBase tih = (TreeItemHolderBase)node.Tag;
        DBObjectBase obj = tih.Item;
        if (TreeView is CoreMainTreeControlNew tc)
        {
            if (tih.UseTreeMapLocator)
            {
                tc.TreeMapLocator.NotifyAdded(node, obj);
            }
        }
        this.AfterUpdateToNode?.Invoke(this, new AfterUpdateToNodeEventArgs(node));
    }

    /// <summary>
    /// Unregisters the item from the locator but, unlike NotifyAdded, raises no event. The node's
    /// Tag must still hold a holder when this is called.
    /// </summary>
    public void NotifyRemoved(TreeListNode node)
    {
        TreeItemHolderBase tih = (TreeItemHolderBase)node.Tag;
        DBObjectBase obj = tih.Item;
        if (TreeView is CoreMainTreeControlNew tc)
        {
            if (tih.UseTreeMapLocator)
            {
                // This runs blocking on the UI thread so that callers on other threads are
                // served as well.
                FormHelper.InvokeBlockingOnUiThread(tc, delegate
                {
                    tc.TreeMapLocator.NotifyRemoved(obj);
                });
            }
        }
    }

    /// <summary>
    /// Lets a selected item reload itself if it has been modified. A holder without an item does
    /// nothing.
    /// </summary>
    public virtual void NotifySelected()
    {
        DBObjectBase obj = Item;
        obj?.CheckReloadIfModified();
    }

    /// <summary>
    /// Adds the dummy child to ConnectedNode through ExtendedTreeListControl, so the holder must
    /// already be bound.
    /// </summary>
    protected void AddDynamicChildDummyNode()
    {
        ExtendedTreeListControl.AddDynamicChildDummyNode(ConnectedNode);
    }

    public virtual void HandleDoubleClick()
    {
    }

    /// <summary>
    /// Does nothing unless the project setting ShowNumbersInTree is on. It then renumbers the
    /// direct children and, through callbacks, their subtrees.
    /// </summary>
    public void IntelligentUpdateChildNodeNumbering(AsynchronousMode asynchronous)
    {
        if (MainHost.Current.CurrentProject.Settings.ShowNumbersInTree)
        {
            IntelligentUpdateChildNodeNumbering(ConnectedNode.Nodes, asynchronous);
        }
    }

    /// <summary>
    /// For each child whose item implements IOrderPositionExtended, heading numbers are
    /// recalculated and the callback updates the node on the UI thread without blocking. Only after
    /// that does it descend into that child's children. Subtrees under items without
    /// IOrderPositionExtended are not visited.
    /// </summary>
    private static void IntelligentUpdateChildNodeNumbering(IEnumerable<TreeListNode> nodes, AsynchronousMode asynchronous)
    {
        foreach (TreeListNode node in nodes)
        {
            TreeItemHolderBase childIh = (TreeItemHolderBase)node.Tag;
            (childIh?.Item as IOrderPositionExtended)?.RecalculateHeadingNumbers(asynchronous, delegate
            {
                FormHelper.InvokeNonBlockingOnUiThread(childIh.TreeView, delegate
                {
                    if (childIh.Item is IAutoNumbering)
                    {
                        childIh.UpdateToNode(asynchronous);
                    }
                    TreeListNodes childNodes = childIh.ConnectedNode.Nodes;
                    if (childNodes.Count > 0)
                    {
                        IntelligentUpdateChildNodeNumbering(childNodes, asynchronous);
                    }
                });
            });
        }
    }

    public void IntelligentUpdateNodeNumbering(AsynchronousMode asynchronous = AsynchronousMode.WaitUntilFinished)
    {
        // The cast picks the single-holder overload. A null source means only this node's siblings
        // are renumbered.
        IntelligentUpdateNodeNumbering((TreeItemHolderBase)null, asynchronous);
    }

    /// <summary>
    /// Runs the single-source overload on this holder once per source. A null collection is a
    /// no-op.
    /// </summary>
    public void IntelligentUpdateNodeNumbering(IEnumerable<TreeItemHolderBase> sourceTih, AsynchronousMode asynchronous = AsynchronousMode.WaitUntilFinished)
    {
        if (sourceTih != null)
        {
            foreach (TreeItemHolderBase item in sourceTih)
            {
                IntelligentUpdateNodeNumbering(item, asynchronous);
            }
        }
    }

    /// <summary>
    /// Casts each holder itself, not its Item, to IHierarchy. Holders that do not implement it are
    /// skipped.
    /// </summary>
    public void RecalculateParentHierarchyIds(TreeItemHolderBaseCollection sourceTih)
    {
        foreach (TreeItemHolderBase treeItemHolder in sourceTih)
        {
            (treeItemHolder as IHierarchy)?.RecalculateParentHierarchyIDs();
        }
    }

    /// <summary>
    /// For auto-numbered items in a loaded project with ShowNumbersInTree on, this renumbers this
    /// node's siblings through the parent. If sourceTih sits under a different parent, that
    /// parent's children are renumbered too. For example, after moving from folder A to folder B,
    /// both A and B are renumbered.
    /// </summary>
    public void IntelligentUpdateNodeNumbering(TreeItemHolderBase sourceTih, AsynchronousMode asynchronous)
    {
        if (Item is IAutoNumbering)
        {
            Project project = Item.Project;
            if (project != null && project.IsLoaded)
            {
                ProjectSettings settings = project.Settings;
                if (settings != null && settings.ShowNumbersInTree)
                {
                    TreeListNode parentNode = ConnectedNode?.ParentNode;
                    ((TreeItemHolderBase)parentNode?.Tag)?.IntelligentUpdateChildNodeNumbering(asynchronous);
                    if (ConnectedNode != null && sourceTih?.ConnectedNode != null && ConnectedNode.ParentNode != sourceTih.ConnectedNode.ParentNode)
                    {
                        // The recursive call passes a null source, so numbering does not bounce
                        // back to this holder.
                        sourceTih.IntelligentUpdateNodeNumbering(asynchronous);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The node and parent are captured before anything is removed, because Parent is derived from
    /// the node's ParentNode and is needed later inside the work item. The item is deleted first.
    /// An unbound holder (null TreeView) gets only the database delete.
    /// </summary>
    public void RemoveAndDelete()
    {
        TreeListNode item = ConnectedNode;
        TreeItemHolderBase parent = Parent;
        Item.Delete();
        if (TreeView != null)
        {
            FormHelper.InvokeBlockingOnUiThread(TreeView, delegate
            {
                // Navigation entries are matched by item ID alone, so every entry whose holder's
                // item has the same ID is cleared.
                TreeView.ClearNavigationList(arg => (TreeItemHolderBase)arg?.Tag is TreeItemHolderBase tih && tih.Item != null && tih.Item.ID == Item.ID);
                NotifyRemoved(item);
                item.RemoveNode(TreeView);
            });
            // Sibling renumbering runs off the UI thread. The renumbering itself
            // is then marshalled back to the parent's tree.
            ThreadPoolManager.Instance.QueueWorkItem($"Removing and deleting node for '{Item.GetType().Name}', ID '{Item.ID}'.", _ =>
            {
                // A root node has no parent, so nothing is renumbered.
                TreeListNode obj = parent?.ConnectedNode;
                if (obj != null)
                {
                    FormHelper.InvokeBlockingOnUiThread(obj.TreeList, delegate
                    {
                        parent.IntelligentUpdateChildNodeNumbering(AsynchronousMode.WaitUntilFinished);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Removes the node from the tree and the locator, but does not delete Item. ConnectedNode must
    /// be bound.
    /// </summary>
    public void RemoveOnly()
    {
        TreeListNode node = ConnectedNode;
        NotifyRemoved(ConnectedNode);
        node.RemoveNode(TreeView);
    }

    /// <summary>
    /// The default rejects every drop. Subclasses override this together with HandleDropOntoMe.
    /// </summary>
    public virtual DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
        return DragDropEffects.None;
    }

    public virtual void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
    }

    public int GetOrderPositionForNewItem(Type type)
    {
        return DBObjectBase.GetOrderPositionForNewItem(type);
    }

    /// <summary>
    /// Creates the default menu through the factory, lets Context listeners replace it through the
    /// event args, and builds items only on the final menu. The result is cached, so later calls
    /// skip all three steps.
    /// </summary>
    protected TreeItemHolderBasePopupMenu CheckGetPopupMenu(CreatePopupMenu createPopupMenu)
    {
        if (_popupMenu == null)
        {
            NeedPopupMenuEventArgs needPopupMenuEventArgs = new NeedPopupMenuEventArgs
            {
                PopupMenu = createPopupMenu()
            };
            Context.NotifyNeedPopupMenu(needPopupMenuEventArgs);
            _popupMenu = needPopupMenuEventArgs.PopupMenu;
            _popupMenu.CheckCreateMenuItems();
        }
        return _popupMenu;
    }

    public void AddToTreeViewAsRoot(TreeList treeView)
    {
        // The timestamped placeholder text is overwritten by UpdateToNode, which writes Text into
        // column 0. TreeListDumper calls record the tree after each step.
        TreeListNode node = treeView.AppendNode(new object[1] { $"[Just added root, {DateTime.Now.Ticks}]" }, (TreeListNode)null, this);
        TreeListDumper.Dump(treeView, "After adding root node.");
        // Bold is applied before UpdateToNode, so the node is already styled when listeners
        // receive AfterUpdateToNode.
        if (BoldFont)
        {
            ((ExtendedTreeListControl)node.TreeList).SetNodeBold(node);
        }
        UpdateToNode(ThreadPoolManager.Instance, node, AsynchronousMode.WaitUntilFinished);
        TreeListDumper.Dump(treeView, "After adding root node, after updating to node.");
        PopulateChildNodesWithDynamicPlaceholder();
        TreeListDumper.Dump(treeView, "After populating childs with dynamic placeholder upon adding root node.");
    }

    /// <summary>
    /// Returns null without adding anything when the tree's ShouldShowResultStatusItem rejects this
    /// holder or the app is exiting. The parent node's Tag must be a holder, because its event
    /// handlers are copied.
    /// </summary>
    public TreeListNode AddToParentNode(TreeListNode parentNode)
    {
        if (parentNode.TreeList is CoreMainTreeControlNew tc && !tc.ShouldShowResultStatusItem(this))
        {
            return null;
        }
        if (MainHost.Current.IsExiting)
        {
            return null;
        }
        // Handlers are copied before the node is appended, so the AfterUpdateToNode raised by
        // UpdateToNode already reaches the parent's subscribers.
        copyFromParent((TreeItemHolderBase)parentNode.Tag);
        TreeList treeView = parentNode.TreeList;
        TreeListNode ret = treeView.AppendNode(new object[1] { $"[Just appended as child, {DateTime.Now.Ticks}]" }, parentNode, this);
        TreeListDumper.Dump(ret?.TreeList, "After adding node to parent node.");
        if (BoldFont)
        {
            ((ExtendedTreeListControl)ret?.TreeList)?.SetNodeBold(ret);
        }
        UpdateToNode(ThreadPoolManager.Instance, ret, AsynchronousMode.WaitUntilFinished);
        TreeListDumper.Dump(ret?.TreeList, "After adding node to parent node, after updating to node.");
        PopulateChildNodesWithDynamicPlaceholder();
        TreeListDumper.Dump(ret?.TreeList, "After populating childs with dynamic placeholder upon adding node to parent node.");
        // The state image and additional columns are requested again after the children have been
        // populated.
        UpdateNodeStateImage(ThreadPoolManager.Instance, AsynchronousMode.WaitUntilFinished);
        if (Context.ShowAdditionalColumns)
        {
            AggregateAdditionalColumnData(ThreadPoolManager.Instance, AsynchronousMode.WaitUntilFinished);
        }
        return ret;
    }

    public void SortChildren()
    {
        doSortChildren(beginUpdate: true, AsynchronousMode.WaitUntilFinished);
    }

    /// <summary>
    /// Reloads every child item first, so comparisons use current stored values. Then sorts by the
    /// items' IComparable, where any pair with a non-comparable item compares as equal (0).
    /// </summary>
    public void SortChildrenNew()
    {
        MyTreeListNodeList sortList = new MyTreeListNodeList(ConnectedNode.Nodes);
        sortList.ForEach(delegate(TreeListNode x)
        {
            ((TreeItemHolderBase)x.Tag).Item.Reload();
        });
        sortList.Sort(delegate(TreeListNode x, TreeListNode y)
        {
            IComparable comparableA = ((TreeItemHolderBase)x.Tag).Item as IComparable;
            if (comparableA != null)
            {
                IComparable comparableB = ((TreeItemHolderBase)y.Tag).Item as IComparable;
                if (comparableB != null)
                {
                    return comparableA.CompareTo(comparableB);
                }
            }
            return 0;
        });
        // Indices are reassigned inside BeginUpdate/EndUpdate so the tree redraws once. For
        // example, items ordered 3,1,2 end up with the item for 1 at index 0.
        TreeView.BeginUpdate();
        for (int i = 0; i < sortList.Count; i++)
        {
            TreeView.SetNodeIndex(sortList[i], i);
        }
        TreeView.EndUpdate();
    }

    public void CheckRefreshDynamicChildren()
    {
        CheckRefreshDynamicChildren(ConnectedNode);
    }

    /// <summary>
    /// Delegates entirely to the tree control. This fails if the holder is unbound, because
    /// TreeView is then null.
    /// </summary>
    public void CheckRefreshDynamicChildren(TreeListNode node)
    {
        TreeView.CheckRefreshDynamicChildren(node);
    }

    /// <summary>
    /// Collapses and clears any existing children before asking the subclass for placeholder-only
    /// children. On an unbound holder the clearing is skipped, but the hook still runs.
    /// </summary>
    public void PopulateChildNodesWithDynamicPlaceholder()
    {
        if (ConnectedNode != null)
        {
            ConnectedNode.Expanded = false;
            ConnectedNode.Nodes.Clear();
        }
        DoPopulateOrRefreshChildNodes(PopulateChildNodesMode.DynamicChildOnly);
        SortChildren();
    }

    public void RefreshDynamicChildren()
    {
        // The flag is reset in finally so an exception during population does not leave refresh
        // permanently disabled.
        if (!isInsideRefreshDynamicChilds)
        {
            isInsideRefreshDynamicChilds = true;
            try
            {
                DoPopulateOrRefreshChildNodes(PopulateChildNodesMode.RealChildren);
                SortChildren();
            }
            finally
            {
                isInsideRefreshDynamicChilds = false;
            }
        }
    }

    /// <summary>
    /// The mode tells the subclass whether to add only a dynamic placeholder or the real child
    /// nodes.
    /// </summary>
    protected abstract void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode);

    /// <summary>
    /// Factory that CheckGetPopupMenu calls at most once per holder, when the menu is first needed.
    /// </summary>
    protected delegate TreeItemHolderBasePopupMenu CreatePopupMenu();

    /// <summary>
    /// Returning false vetoes adding the item. CheckWantAddTih treats no subscribers as approval.
    /// </summary>
    public delegate bool WantAddItemDelegate(DBObjectBase item, object userState);
}
