using System;
using System.Collections.Generic;
using System.Globalization;

namespace SybeNix.Runtime.Code.BusinessLogic.Hierarchy
{
    /// <summary>
    /// Builds the hierarchy path strings stored in the ParentHierarchyIDs columns: one
    /// "TypeName.ID/" segment per node from the root down, e.g. "TCN.3/TP.17/". Every segment ends
    /// with the separator, so a path is a prefix of exactly its descendants' paths (LIKE 'path%').
    /// </summary>
    public static class HierarchyHelper
    {
        private const char SegmentSeparator = '/';
        private const char IDSeparator = '.';

        /// <summary>
        /// The path of the item's ancestors, root first; empty for a root item.
        /// </summary>
        public static string RecalculateParentHierarchyIDs(IHierarchy item)
        {
            var segments = new List<string>();
            for (var parent = item.ParentHierarchyItem; parent != null; parent = parent.ParentHierarchyItem)
            {
                segments.Insert(0, makeSegment(parent));
            }
            return string.Concat(segments);
        }

        /// <summary>
        /// The path of the item itself: its ancestors' path followed by its own segment. No item (a tree's root) has the
        /// empty path, which begins every path.
        /// </summary>
        public static string RecalculateMyHierarchyIDs(IHierarchy item)
        {
            return item == null ? string.Empty : RecalculateParentHierarchyIDs(item) + makeSegment(item);
        }

        public static string[] SplitHierarchyIDs(string hierarchyIDs)
        {
            return (hierarchyIDs ?? string.Empty).Split(new[] { SegmentSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static (int id, string typeName) SplitHierarchyID(string hierarchyID)
        {
            var index = hierarchyID.LastIndexOf(IDSeparator);
            return (int.Parse(hierarchyID.Substring(index + 1), CultureInfo.InvariantCulture), hierarchyID.Substring(0, Math.Max(index, 0)));
        }

        private static string makeSegment(IHierarchy item)
        {
            return item.HierarchyItemTypeName + IDSeparator + item.HierarchyItemID.ToString(CultureInfo.InvariantCulture) + SegmentSeparator;
        }
    }
}
