/*
 * Extends an order position with its project, the ID, type name and table name of a backing item,
 * and its place in a hierarchy of parent, child and sibling positions. The parent hierarchy string
 * and heading number are settable. Each recalculate or store operation takes an AsynchronousMode
 * argument.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.OrderPositions
{
    public interface IOrderPositionExtended : IOrderPosition
    {
        Project Project { get; }
        int OrderPositionExtendedItemID { get; }
        string OrderPositionExtendedItemTypeName { get; }
        string OrderPositionExtendedItemTableName { get; }
        IOrderPositionExtended ParentOrderPositionItem { get; }
        IOrderPositionExtended[] ChildOrderPositionItems { get; }
        IOrderPositionExtended[] SiblingOrderPositionItems { get; }
        string ParentHierarchyOrderPositions { get; set; }
        string FullOwnHierarchyOrderPositions { get;  }
        string HeadingNumber { get; set; }
        int SiblingIndex { get;  }

        void RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode);
        void RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode);
        /// <summary>
        /// The callback defaults to null, so callers may leave it out.
        /// </summary>
        void RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, System.Action successfullyFinished = null);
        void StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode);
    }
}
