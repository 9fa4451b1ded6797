/*
 * Each member hands its arguments straight to the IOrderPositionExtended or IOrderPosition member
 * of the same name on the item, so callers can recalculate parent, child or heading order and read
 * or set the order position without casting to the interface.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;

namespace SybeNix.Runtime.Code.BusinessLogic
{
    /// <summary>
    /// Calls of the order position members that the objects implement explicitly.
    /// </summary>
    public static class OrderPositionExtensions
    {
        /// <summary>
        /// Leaving out the mode passes AsynchronousMode.Synchronous on to the interface member.
        /// </summary>
        public static void RecalculateParentHierarchyOrderPositions(this IOrderPositionExtended item, AsynchronousMode asynchronousMode = AsynchronousMode.Synchronous) =>
            item.RecalculateParentHierarchyOrderPositions(asynchronousMode);

        public static void RecalculateChildHierarchyOrderPositions(this IOrderPositionExtended item, AsynchronousMode asynchronousMode = AsynchronousMode.Synchronous) =>
            item.RecalculateChildHierarchyOrderPositions(asynchronousMode);

        extension(IOrderPosition item)
        {
            /// <summary>
            /// The order position of items that implement it explicitly.
            /// </summary>
            public int OrderPosition
            {
                get => item.OrderPosition;
                set => item.OrderPosition = value;
            }
        }

        /// <summary>
        /// Unlike the two recalculations above, the mode has no default here; successfullyFinished
        /// is handed on as given, null included.
        /// </summary>
        public static void RecalculateHeadingNumbers(this IOrderPositionExtended item, AsynchronousMode asynchronousMode, Action successfullyFinished = null) =>
            item.RecalculateHeadingNumbers(asynchronousMode, successfullyFinished);
    }
}
