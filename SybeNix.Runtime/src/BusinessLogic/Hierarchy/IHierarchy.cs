/*
 * Item in a tree of a given root type. It knows its parent and children by reference and ID and
 * keeps a parent-ID string it can recompute. It can also be moved under a new parent.
 */
using VelbeLio;

namespace SybeNix.Runtime.Code.BusinessLogic.Hierarchy
{
    public interface IHierarchy
    {
        int HierarchyItemID { get; }
        string HierarchyItemTypeName { get; }
        IHierarchy ParentHierarchyItem { get; }
        IHierarchy[] ChildHierarchyItems { get; }
        string ParentHierarchyIDs { get; }
        int ParentHierarchyItemID { get; }
        HierarchyRootType RootType { get; }
        bool DoParticipateInResultCumulation { get; }
        void RecalculateParentHierarchyIDs();
        void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode);
    }
}
