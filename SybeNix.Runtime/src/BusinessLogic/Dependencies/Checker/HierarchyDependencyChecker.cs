/*
 * Keeps parent hierarchy IDs current for hierarchy items that are handled as full objects. On
 * AfterLoad it records the item's ParentHierarchyItemID in the item's DependencyCheckData. On
 * AfterStore, unless NoInvalidateParentTestResults is set, it recalculates parent hierarchy IDs
 * for the item and its whole subtree. The recalculation goes through the manager's RunPostSave,
 * which invokes it at once, so it finishes before CheckDependencies returns.
 */
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker;

internal class HierarchyDependencyChecker : DiscreteDependencyCheckerBase
{
	public HierarchyDependencyChecker(DependencyManager mgr)
		: base(mgr)
	{
	}

	public override bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context)
	{
		// Null information and modes other than FullObject are rejected before the type test, so
		// CheckDependencies can cast Item without checking it first.
		if (information != null && information.OperationMode == DependencyOperationMode.FullObject)
		{
			return information.Item is IHierarchy;
		}
		return false;
	}

	public override DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
	{
		IHierarchy hierarchy = (IHierarchy)(object)information.Item;
		if (information.CheckMode == DependencyCheckMode.AfterLoad)
		{
			information.Item.DependencyCheckData.SetValue("BeforeParentHierarchyItemID", hierarchy.ParentHierarchyItemID);
		}
		else if (information.CheckMode == DependencyCheckMode.AfterStore && !information.AdditionalOperationMode.HasFlag(AdditionalDependencyOperationMode.NoInvalidateParentTestResults))
		{
			ThreadQueueWorkItemCallbackParameters state = new ThreadQueueWorkItemCallbackParameters
			{
				Tag = hierarchy
			};
			OwningManager.RunPostSave(delegate
			{
				asyncRecalcParentHierarchyIDsDeep(state);
			});
		}
		return context;
	}

	private static void asyncRecalcParentHierarchyIDsDeep(ThreadQueueWorkItemCallbackParameters state)
	{
		IHierarchy hierarchy = (IHierarchy)state.Tag;
		doRecalcParentHierarchyIDsDeep(hierarchy);
	}

	/// <summary>
	/// Depth-first, with each node recalculated before its children; a null ChildHierarchyItems
	/// array ends that branch.
	/// </summary>
	private static void doRecalcParentHierarchyIDsDeep(IHierarchy hierarchy)
	{
		hierarchy.RecalculateParentHierarchyIDs();
		IHierarchy[] childHierarchyItems = hierarchy.ChildHierarchyItems;
		if (childHierarchyItems == null)
		{
			return;
		}
		IHierarchy[] array = childHierarchyItems;
		foreach (IHierarchy hierarchy2 in array)
		{
			doRecalcParentHierarchyIDsDeep(hierarchy2);
		}
	}
}
