/*
 * Builds the right-click menu for the root node of test plans and test containers. It offers new
 * container and new plan, Paste, Reporting, a share-release submenu, Refresh All, and a More
 * submenu with alphabetical sorting and the bug-tracker comment sync entries. UpdateUI enables or
 * shows items according to a TestPlanRootUserActionsController for the current project and user,
 * and Paste also depends on what is on the clipboard. OnBeforePopup rebuilds the share-release
 * submenu on every opening from release contexts decoded out of a project dynamic setting. The
 * submenu stays hidden unless at least one release button is created. Click handlers pass the work
 * to EditHelper, ClipboardHelper, SortHelper and BugTrackerEditHelper.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestPlanRoot;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestRun;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Main.TestPlansAndRuns.TestPlans;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;

public class TestPlanRootTreePopupMenu : TreeItemHolderBasePopupMenu
{
    #region Private Fields

    private DevExpress.XtraBars.BarButtonItem _newTestContainerToolStripMenuItem;
    private DevExpress.XtraBars.BarButtonItem _newTestPlanToolStripMenuItem;
    private DevExpress.XtraBars.BarButtonItem _pasteToolStripMenuItem;
    private DevExpress.XtraBars.BarButtonItem _syncCommentsFromBugTrackerToolStripMenuItem;
    private DevExpress.XtraBars.BarButtonItem _showLastCommentSyncResultFromBugTrackerToolStripMenuItem;
    private DevExpress.XtraBars.BarSubItem _reportingToolStripMenuItem;
    private DevExpress.XtraBars.BarSubItem _moreToolStripMenuItem;
    private DevExpress.XtraBars.BarSubItem _shareReleases;

    #endregion

    #region Construction and Destruction

    public TestPlanRootTreePopupMenu(DevExpress.XtraBars.BarManager manager, TreeItemHolderBase owner)
        : base(manager, owner)
    {
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// Narrows the base owner to the test plan root holder; the cast throws if this menu is
    /// attached to another holder type.
    /// </summary>
    private TestPlanRootTreeItemHolder Owner
    {
        get
        {
            return (TestPlanRootTreeItemHolder)base.Owner;
        }
    }

    #endregion

    #region Protected Properties

    protected override DevExpress.XtraBars.BarSubItem ExtendedReportingMenuItem
    {
        get { return _reportingToolStripMenuItem; }
    }

    protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
    {
        get { return CheckGetReportInfo(() => new ReportingTestPlanRootTreeItemPopupMenusInformation(this)); }
    }

    #endregion

    #region Public Properties

    public DevExpress.XtraBars.BarButtonItem pasteToolStripMenuItem
    {
        get { return _pasteToolStripMenuItem; }
    }

    #endregion

    #region Protected Methods

    protected override void CreateMenuItems()
    {
        AddItem(CreateVectorButton(PopupMenuResources.SR_NewTestContainer, ModernActionIcons.Vector("box_software", false), newTestContainerToolStripMenuItem_Click, out _newTestContainerToolStripMenuItem));
        AddItem(CreateVectorButton(PopupMenuResources.SR_NewTestPlan, ModernActionIcons.Vector("clipboard_checks", false), newTestPlanToolStripMenuItem_Click, out _newTestPlanToolStripMenuItem));
        AddItem(CreateButton(PopupMenuResources.SR_Paste, null, pasteToolStripMenuItem_Click, out _pasteToolStripMenuItem)).BeginGroup = true;

        AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column", false), null, out _reportingToolStripMenuItem)).BeginGroup = true;

        // Created empty here; OnBeforePopup fills it each time the menu opens.
        AddItem(CreateVectorSubItem(WebContextTexts.GetString("ShareRelease"), ModernActionIcons.Vector("link", false), null, out _shareReleases));

        AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh", false), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;

        AddItem(CreateSubItem(PopupMenuResources.SR_More, null, null, out _moreToolStripMenuItem));
        _moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_SortAlphabetically, null, sortAlphabeticallyToolStripMenuItem_Click, out var _));
        _moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_SyncCommentsFromBugTracker, ModernActionIcons.Vector("mail_bug", false), syncCommentsFromBugTrackerToolStripMenuItem_Click, out _syncCommentsFromBugTrackerToolStripMenuItem)).BeginGroup = true;
        _moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ShowLastCommentSyncResultFromBugTracker, null, showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click, out _showLastCommentSyncResultFromBugTrackerToolStripMenuItem));
    }

    protected override void OnBeforePopup(CancelEventArgs e)
    {
        base.OnBeforePopup(e);

        // The items are first collected into an array and then disposed, so each opening starts
        // from an empty submenu and buttons from earlier openings do not accumulate.
        foreach (var menuItem in _shareReleases.ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>().Select(link => link.Item).ToArray())
        {
            menuItem.Dispose();
        }

        _shareReleases.ClearLinks();
        // Hidden by default, so every early return below leaves the submenu invisible.
        _shareReleases.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

        var project = MainHost.Current.CurrentProject;
        var user = MainHost.Current.CurrentUser;
        // Release links are offered only when web links are switched on in project settings, a
        // user is logged in and active, and that user may edit project settings.
        if (!project.Settings.ShowWindowsWebLinks || user == null || !user.IsActive || !new ProjectUserActionsController(project, user).CanEditProjectSettings())
        {
            return;
        }

        // The as cast yields null when the setting is absent or not a string, and Document?. turns
        // a decode result without a document into a null context list.
        string? envelope = project.Settings.DynamicSettings["Ai.ReleaseContexts.v1"] as string;
        IReadOnlyList<ProjectReleaseContext>? contexts = new ProjectReleaseContextDocumentCodec().Decode(envelope).Document?.Contexts;
        if (contexts == null)
        {
            return;
        }

        // Only release contexts are listed, ordered by title without regard to case in the current
        // culture, so "beta" comes before "Gamma".
        foreach (var context in contexts
                     .Where(context => context.Kind == ProjectReleaseContextKind.Release)
                     .OrderBy(context => context.Title, StringComparer.CurrentCultureIgnoreCase))
        {
            // Format "D" writes the Guid as 32 hex digits in hyphen-separated groups without
            // braces; destination is declared inside the loop, so each button's lambda opens its
            // own release.
            var destination = "project/share/release/" + context.Id.ToString("D");
            _shareReleases.AddItem(
                CreateVectorButton(
                    context.Title.Replace("&", "&&"),
                    ModernActionIcons.Vector("link", false),
                    (_, __) => WebAccessOpenFromWindowsUiController.CheckOpen(destination),
                    out var _));
        }

        // Shown only when at least one release button was added.
        if (_shareReleases.ItemLinks.Count > 0)
        {
            _shareReleases.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
        }
    }

    #endregion

    internal override void UpdateUI()
    {
        base.UpdateUI();

        var userActionsController = new TestPlanRootUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

        // Paste needs a test container or a test plan on the clipboard as well as the user's
        // permission to paste at the root.
        _pasteToolStripMenuItem.Enabled = (SybeNixClipboardBase.IsOnClipboard<TestContainer>() || SybeNixClipboardBase.IsOnClipboard<TestPlan>()) && userActionsController.CanPasteToTestPlanRoot();
        _newTestPlanToolStripMenuItem.Enabled = userActionsController.CanAddTestPlanToTestPlanRoot();

        // The new-container entry can be hidden entirely; when it is visible it may still be
        // disabled by the separate CanAdd check.
        _newTestContainerToolStripMenuItem.Visibility = userActionsController.IsVisibleAddTestContainerToTestPlanRoot() ?
            DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
        _newTestContainerToolStripMenuItem.Enabled = userActionsController.CanAddTestContainerToTestPlanRoot();

        _showLastCommentSyncResultFromBugTrackerToolStripMenuItem.SetVisible(userActionsController.CanShowLastCommentImportResultsFromBugTracker());
        _syncCommentsFromBugTrackerToolStripMenuItem.SetVisible(userActionsController.CanImportCommentsFromBugTracker());

    }

    #region Private Methods

    private void refreshAllToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        MainHost.Current.MainForm.MainTree.RefreshAll();
    }

    private void sortAlphabeticallyToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Shows a wait cursor over the tree for the duration of the sort.
        using (new WaitCursor(Owner.TreeView))
        {
            // Containers are sorted first. Because `|` does not short-circuit, plans are always
            // sorted as well.
            if (SortHelper.SortChildTestContainersAlphabetically(MainHost.Current.CurrentProject) | SortHelper.SortChildTestPlansAlphabetically(MainHost.Current.CurrentProject))
            {
                // The tree is updated only when at least one sort reported a change: children are
                // reloaded, nodes re-sorted, and numbering is updated without waiting for it to
                // finish.
                Owner.CheckRefreshDynamicChildren();
                Owner.SortChildrenNew();
                Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.FireAndForget);
            }
        }
    }

    #endregion

    private void syncCommentsFromBugTrackerToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
    {
        // UpdateUI runs after the sync because its outcome can change whether the show-last-result
        // entry is visible.
        BugTrackerEditHelper.SyncCommentsFromBugTracker( Owner.TreeView, Owner.Item );
        UpdateUI();
    }

    private void showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
    {
        BugTrackerEditHelper.ShowLastCommentSyncResultFromBugTracker( Owner.TreeView, Owner.Item );
        UpdateUI();
    }

    private void newTestPlanToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // The helper receives this menu rather than a node.
        EditHelper.AddNewTestPlan(this);
    }

    private void pasteToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        using (new WaitCursor(GetSomeControl()))
        {
            // If a test plan is on the clipboard it takes precedence over a test container; either
            // way the newly created node is selected in the tree.
            if (SybeNixClipboardBase.IsOnClipboard<TestPlan>())
            {
                var createdTestPlanNode = ClipboardHelper.PasteTestPlan(Owner, null);
                Owner.TreeView.SelectOneNodeIntelligent(createdTestPlanNode);
            }
            else
            {
                var newNode = ClipboardHelper.PasteTestContainer(Owner);
                Owner.TreeView.SelectOneNodeIntelligent(newNode);
            }
        }
    }

    private void newTestContainerToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // As with new test plans, the helper receives this menu.
        EditHelper.AddNewTestContainer(this);
    }
}
