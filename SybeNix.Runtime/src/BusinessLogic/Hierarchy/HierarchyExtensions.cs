using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;

namespace SybeNix.Runtime.Code.BusinessLogic
{
    /// <summary>
    /// Calls of the hierarchy members that the objects implement explicitly.
    /// </summary>
    public static class HierarchyExtensions
    {
        public static void RecalculateParentHierarchyIDs(this IHierarchy item) => item.RecalculateParentHierarchyIDs();
    }
}
