/*
 * Keeps the cached cumulated test results of parent objects current when a test-result-aware
 * object is loaded, stored, moved or deleted. After load it records the current parent id in the
 * item's DependencyCheckData. Before store, if that parent has changed, it loads the stored copy
 * to capture the old parent object. After store or delete it queues post-save work that clears the
 * cumulated-result cache up the parent chain, and after a move it also clears the old parent's
 * chain. Move detection therefore depends on the load, before-store and after-store checks running
 * in order on the same item.
 */
using System.Collections.Generic;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker
{
	internal class TestResultDependencyChecker : DiscreteDependencyCheckerBase
	{
		public TestResultDependencyChecker(DependencyManager mgr)
		: base(mgr)
		{
		}

		public override bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context)
		{
			// A null information object and non-full-object operations are rejected.
			return information != null && information.OperationMode == DependencyOperationMode.FullObject && information.Item is ITestResultAware;
		}

		public override DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
		{
			var item = (ITestResultAware)information.Item;

			if (information.CheckMode == DependencyCheckMode.AfterLoad)
			{
				information.Item.DependencyCheckData.SetValue("BeforeParentTestResultID", item.ParentTestResultID);
			}
			else
			{
				switch (information.CheckMode)
				{
					case DependencyCheckMode.BeforeStore:
						{
							// Before a moved object is stored, its stored copy still names the old
							// parent; that parent is remembered so the after-store check clears the
							// old parent chain too.
							int before = ConvertHelper.ToInt32(information.Item.DependencyCheckData.GetValue("BeforeParentTestResultID"));
							// Zero counts as having no recorded earlier parent, so nothing is
							// loaded and no old parent is remembered.
							if (before != 0 && before != item.ParentTestResultID)
							{
								var stored = OwningManager.Project.LoadDynamicDBObject(information.Item.ID, information.Item.TableName) as ITestResultAware;
								information.Item.DependencyCheckData.SetValue("BeforeParentTestResultAware", stored?.ParentTestResultAware);
							}
						}
						break;
					case DependencyCheckMode.AfterStore:
					case DependencyCheckMode.AfterDelete:
						{
							bool storeded;
							ITestResultAware beforeParent = null;
							if (information.CheckMode == DependencyCheckMode.AfterStore)
							{
								int before = ConvertHelper.ToInt32(information.Item.DependencyCheckData.GetValue("BeforeParentTestResultID"));
								int now = item.ParentTestResultID;
								// Example: the item was loaded under parent 5 and is stored under
								// parent 7, so the work runs and parent 5's object, saved before
								// store, is invalidated too. If it is stored still under parent 5,
								// only context.Force triggers the work.
								storeded = before != now || context.Force;
								if (before != now)
								{
									beforeParent = (ITestResultAware)information.Item.DependencyCheckData.GetValue("BeforeParentTestResultAware");
								}
							}
							else if (information.CheckMode == DependencyCheckMode.AfterDelete)
							{
								// A delete always invalidates the parent chain, because the
								// removed result no longer counts toward it.
								storeded = true;
							}
							else
							{
								storeded = false;
							}
							if (storeded)
							{
								// Callers can suppress invalidation with
								// NoInvalidateParentTestResults, and items whose
								// IsReallyTestResultAware is false are skipped.
								if (!information.AdditionalOperationMode.HasFlag(AdditionalDependencyOperationMode.NoInvalidateParentTestResults) && item.IsReallyTestResultAware)
								{
									ThreadQueueWorkItemCallbackParameters state = new()
									{
										Tag = item
									};
									// Precalculation is on unless NoPrecalculateParentTestResults
									// is set. The flag is read now because the callbacks run only
									// after the save.
									var precalc = !information.AdditionalOperationMode.HasFlag(AdditionalDependencyOperationMode.NoPrecalculateParentTestResults);
									OwningManager.RunPostSave(() => asyncInvalidateParentTestResultCache(state, precalc));
									if (beforeParent != null)
									{
										OwningManager.RunPostSave(() => doInvalidateParentTestResultCache(beforeParent, precalc));
									}
								}
							}
						}
						break;
				}
			}
			return context;
		}

		private void asyncInvalidateParentTestResultCache(ThreadQueueWorkItemCallbackParameters state, bool precalculate)
		{
			var testResultAware = (ITestResultAware)state.Tag;
			doInvalidateParentTestResultCache(testResultAware, precalculate);
		}

		private void doInvalidateParentTestResultCache(ITestResultAware testResultAware, bool precalculate)
		{
			// The object's own cache is cleared first, and the walk then moves upward to its
			// parents.
			TestResultController.ClearCachedCumulatedTestResult(testResultAware);
			if (precalculate)
			{
				// Only with background queuing enabled does precalculate have an effect: the
				// cumulated result is computed immediately and a StateImage entry is added to the
				// UpdateGui queue.
				if (OwningManager.Project.Settings.EnableStateImageBackgroundQueuing)
				{
					LogCentral.Current.LogInfo("[Queue] Enqueue UpdateGui queue information.Item.");
					testResultAware.GetCumulatedTestResult(null);
					OwningManager.Project.InMemoryQueueManager.Enqueue(InMemoryQueueType.UpdateGui, new InMemoryQueueItem((DBObjectBase)testResultAware, "StateImage"));
				}
			}
			// The recursion climbs while each level reports Yes for IsRelevantForParent and has a
			// parent. It stops at the first level that fails either test, which has already been
			// cleared itself.
			if (testResultAware.IsRelevantForParent == IsResultToAddRelevantForParent.Yes)
			{
				var ita = testResultAware.ParentTestResultAware;
				if (ita != null)
				{
					doInvalidateParentTestResultCache(ita, precalculate);
				}
			}
		}
	}
}
