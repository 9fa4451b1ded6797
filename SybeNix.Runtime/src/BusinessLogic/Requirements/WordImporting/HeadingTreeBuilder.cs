namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    /// <summary>
    /// Builds a hierarchical tree from flat items using their heading levels.
    /// Items are processed in document order. Each item becomes a child of the
    /// most recent item with a lower level value. Items without such a preceding
    /// item are placed at the root.
    /// </summary>
    internal static class HeadingTreeBuilder
    {
        /// <summary>
        /// Converts a flat list of items into a tree structure.
        /// </summary>
        /// <typeparam name="TItem">Reference type of the items.</typeparam>
        /// <param name="flatItems">Items in document order.</param>
        /// <param name="getLevel">Returns the heading level for an item (0 = top level).</param>
        /// <param name="getChildItems">Returns the child list for an item.</param>
        /// <param name="setParent">Sets the parent reference for an item.</param>
        /// <returns>The root-level items (order preserved).</returns>
        public static List<TItem> Build<TItem>(
            IEnumerable<TItem> flatItems,
            Func<TItem, int> getLevel,
            Func<TItem, List<TItem>> getChildItems,
            Action<TItem, TItem?> setParent) where TItem : class
        {
            List<TItem> roots = new List<TItem>();

            // Stack stores (item, level) pairs. The top of the stack is the most
            // recent parent candidate.
            Stack<(TItem Item, int Level)> parentStack = new Stack<(TItem, int)>();

            foreach (TItem item in flatItems)
            {
                int currentLevel = getLevel(item);

                // Pop items until we find a parent at a *lower* level
                while (parentStack.Count > 0 && parentStack.Peek().Level >= currentLevel)
                {
                    parentStack.Pop();
                }

                if (parentStack.Count == 0)
                {
                    // No parent candidate -> root item
                    setParent(item, null);
                    roots.Add(item);
                }
                else
                {
                    var parent = parentStack.Peek();
                    getChildItems(parent.Item).Add(item);
                    setParent(item, parent.Item);
                }

                parentStack.Push((item, currentLevel));
            }

            return roots;
        }
    }
}
