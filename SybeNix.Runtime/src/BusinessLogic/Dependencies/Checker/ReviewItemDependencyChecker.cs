/*
 * Reacts to review items being stored. On the after-store check it defers work until the
 * transaction commits, and that work passes the item to a ReviewEMailController, which decides
 * whether e-mails go out. Every other check mode returns the context unchanged.
 */
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker
{
	internal class ReviewItemDependencyChecker : DiscreteDependencyCheckerBase
	{
		public ReviewItemDependencyChecker(DependencyManager mgr)
		: base(mgr)
		{
		}

		public override bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context)
		{
			return information.Item is ReviewItem;
		}

		public override DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
		{
			var item = (ReviewItem)information.Item;
			if (information.CheckMode == DependencyCheckMode.AfterStore)
			{
				// The review item reaches the deferred callback only through Tag, which
				// asyncDoWork casts back to ReviewItem.
				ThreadQueueWorkItemCallbackParameters state = new()
				{
					Tag = item
				};
				// Running after commit means the e-mail controller sees the item only once the
				// store has been committed.
				OwningManager.RunAfterCommit("Review item dependency checking after store.", () => asyncDoWork(state));
			}
			return context;
		}

		private void asyncDoWork(ThreadQueueWorkItemCallbackParameters state)
		{
			var reviewItem = (ReviewItem)state.Tag;
			ReviewEMailController ctrl = new ReviewEMailController(OwningManager.Project);
			ctrl.CheckSendEMailsAfterStore(reviewItem);
		}
	}
}
