/*
 * Creates the top-level nodes of the main tree for the current project and user. The order of the
 * roots follows TreeItemHolderRootBase.CompareTypes, which is walked in sequence. Each of four
 * root types is added only if the RootNodeTreeController allows the current user to see it. Any
 * other type in that list is skipped without adding a node.
 */
using System;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Main.LeftTree;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal sealed class TreeRootPopulator
{
    /// <summary>
    /// The tree control that every root holder is added to.
    /// </summary>
    private CoreMainTreeControlNew _treeControl;

    public TreeRootPopulator(CoreMainTreeControlNew treeControl)
    {
        _treeControl = treeControl;
    }

    /// <summary>
    /// The same context is handed to each root holder that is created.
    /// </summary>
    public void PopulateRoot(TreeItemHolderContext context)
    {
        Project project = MainHost.Current.CurrentProject;
        User au = MainHost.Current.CurrentUser;
        // Permission checks are made against the current project and user read just above.
        RootNodeTreeController rootNodeTreeController = new RootNodeTreeController(project, au);
        foreach (System.Type t in TreeItemHolderRootBase.CompareTypes)
        {
            // Each branch matches one root type and adds its holder only when the matching CanView
            // check passes, so a user without rights gets no node for that root.
            if (t == typeof(WorkbookTreeItemHolder))
            {
                if (rootNodeTreeController.CanViewWorkbook())
                {
                    WorkbookTreeItemHolder wbHolder = new WorkbookTreeItemHolder(context);
                    wbHolder.AddToTreeViewAsRoot(_treeControl);
                }
            }
            else if (t == typeof(TestPlanRootTreeItemHolder))
            {
                if (rootNodeTreeController.CanViewTestPlanRoot())
                {
                    TestPlanRootTreeItemHolder tprHolder = new TestPlanRootTreeItemHolder(context);
                    tprHolder.AddToTreeViewAsRoot(_treeControl);
                }
            }
            else if (t == typeof(TestUnitRootTreeItemHolder))
            {
                if (rootNodeTreeController.CanViewTestUnitRoot())
                {
                    TestUnitRootTreeItemHolder tcrHolder = new TestUnitRootTreeItemHolder(context);
                    tcrHolder.AddToTreeViewAsRoot(_treeControl);
                }
            }
            else if (t == typeof(ReqRootTreeItemHolder))
            {
                if (rootNodeTreeController.CanViewReqRoot())
                {
                    ReqRootTreeItemHolder reqHolder = new ReqRootTreeItemHolder(context);
                    reqHolder.AddToTreeViewAsRoot(_treeControl);
                }
            }
        }
    }
}
