/*
 * Root holders of the tree that sort among themselves by their position in a fixed list of types.
 * CompareTo subtracts the two list indexes, and double-click depends on a setting of the current
 * user.
 */
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;

/// <summary>
/// Elemente vom Typ TreeItemHolderRootBase sorgen für die Sortierung ganz oben im Tree.
/// </summary>
public abstract class TreeItemHolderRootBase
    : TreeItemHolderBase, IComparable
{
    /// <summary>
    /// This order decides the order at the top of the tree: workbook, test plans, test units,
    /// requirements.
    /// </summary>
    internal static readonly List<Type> CompareTypes = new()
    {
        typeof(WorkbookTreeItemHolder),
        typeof(TestPlanRootTreeItemHolder),
        typeof(TestUnitRootTreeItemHolder),
        typeof(ReqRootTreeItemHolder)
    };

    #region Constructor

    protected TreeItemHolderRootBase(TreeItemHolderContext context) : base(context)
    {
    }

    #endregion Constructor

    #region Properties

    public override bool AllowDoubleClick
    {
        get
        {
            // Double-click is allowed unless the user's setting for intelligent double-click is
            // on; with no current user it is allowed.
            return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);
        }
    }

    #endregion Properties

    #region IComparable Data

    int IComparable.CompareTo(object obj)
    {
        // Example: a workbook at index 0 compared with a requirement root at index 3 gives -3, so
        // the workbook comes first. A type not in the list has index -1, so it sorts before all
        // listed types.
        int a = CompareTypes.IndexOf(GetType());
        return a - CompareTypes.IndexOf(obj.GetType());
    } //IComparable.CompareTo(object obj)

    #endregion IComparable Data
} //abstract class TreeItemHolderRootBase
