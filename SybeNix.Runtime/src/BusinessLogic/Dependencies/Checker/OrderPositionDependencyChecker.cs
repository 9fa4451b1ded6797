/*
 * Keeps order positions and heading numbers consistent for items that implement
 * IOrderPositionExtended, whatever their operation mode. AfterLoad saves OrderPosition under
 * "BeforeOrderPosition" in the item's DependencyCheckData. AfterStore compares that saved value
 * with the current one and, when it changed or the context forces it, renumbers child positions
 * and sibling headings. AfterDelete renumbers headings under the deleted item's parent. The
 * NoOrderPosition flag skips both the snapshot and the AfterStore comparison.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker;

internal class OrderPositionDependencyChecker : DiscreteDependencyCheckerBase
{
	public OrderPositionDependencyChecker(DependencyManager mgr)
		: base(mgr)
	{
	}

	public override bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context)
	{
		return information.Item is IOrderPositionExtended;
	}

	public override DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
	{
		IOrderPositionExtended opProvider = (IOrderPositionExtended)information.Item;
		if (information.CheckMode == DependencyCheckMode.AfterLoad)
		{
			if (!information.AdditionalOperationMode.HasFlag(AdditionalDependencyOperationMode.NoOrderPosition))
			{
				information.Item.DependencyCheckData.SetValue("BeforeOrderPosition", opProvider.OrderPosition);
			}
		}
		else if (information.CheckMode == DependencyCheckMode.AfterStore)
		{
			if (!information.AdditionalOperationMode.HasFlag(AdditionalDependencyOperationMode.NoOrderPosition))
			{
				int num = ConvertHelper.ToInt32(information.Item.DependencyCheckData.GetValue("BeforeOrderPosition"));
				int orderPosition = opProvider.OrderPosition;
				// Example: an item loaded at position 3 and stored at 5 differs, so renumbering
				// runs; an item loaded and stored at 3 is renumbered only when context.Force is
				// set.
				if (num != orderPosition || context.Force)
				{
					ThreadQueueWorkItemCallbackParameters state = new ThreadQueueWorkItemCallbackParameters
					{
						Tag = opProvider
					};
					OwningManager.RunPostSave(delegate
					{
						asyncRecalcOrderPositions(state);
					});
				}
			}
		}
		else if (information.CheckMode != DependencyCheckMode.BeforeDelete && information.CheckMode == DependencyCheckMode.AfterDelete)
		{
			// After a delete, only the parent's heading numbers are recalculated; child order
			// positions are not touched on this path.
			ThreadQueueWorkItemCallbackParameters state = new ThreadQueueWorkItemCallbackParameters
			{
				Tag = opProvider.ParentOrderPositionItem
			};
			OwningManager.RunPostSave(delegate
			{
				asyncChildHeaderNumbers(state);
			});
		}
		return context;
	}

	private static void asyncChildHeaderNumbers(ThreadQueueWorkItemCallbackParameters state)
	{
		OrderPositionHelper.RecalculateHeadingNumbers((IOrderPositionExtended)state.Tag, VelbeLio.AsynchronousMode.Synchronous, null);
	}

	/// <summary>
	/// Child order positions are recalculated before sibling heading numbers, and both run
	/// synchronously.
	/// </summary>
	private static void asyncRecalcOrderPositions(ThreadQueueWorkItemCallbackParameters state)
	{
		IOrderPositionExtended opProvider = (IOrderPositionExtended)state.Tag;
		doRecalcOrderPositions(opProvider);
		doRecalcHeadingNumbers(opProvider);
	}

	private static void doRecalcOrderPositions(IOrderPositionExtended opProvider)
	{
		OrderPositionHelper.RecalculateChildHierarchyOrderPositions(opProvider, VelbeLio.AsynchronousMode.Synchronous);
	}

	private static void doRecalcHeadingNumbers(IOrderPositionExtended opProvider)
	{
		OrderPositionHelper.RecalculateAllSiblingHeadingNumbers(opProvider, VelbeLio.AsynchronousMode.Synchronous);
	}
}
