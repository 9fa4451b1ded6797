/*
 * Three distinct drop operations; every later name is an alias that shares one of their values.
 */
namespace SybeNix.Main.Helper.ExtendedTree
{
    public enum ExtendedTreeDropOperationType
    {
        MoveIntoAsChild,
        ReorderAsSiblingBefore,
        ReorderAsSiblingAfter,

        // The names the tree item holders use.
        Append = MoveIntoAsChild,
        Before = ReorderAsSiblingBefore,
        After = ReorderAsSiblingAfter,
        /// <summary>
        /// Before, DropBefore and ShiftItems all equal ReorderAsSiblingBefore, so a switch cannot
        /// list them as separate cases.
        /// </summary>
        DropBefore = ReorderAsSiblingBefore,
        DropAfter = ReorderAsSiblingAfter,
        ShiftItems = ReorderAsSiblingBefore
    }
}
