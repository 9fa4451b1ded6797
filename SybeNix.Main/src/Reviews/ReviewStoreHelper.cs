/*
 * Logs review-state changes around a store of a reviewable item. HandleBeforeStore is called
 * before the store to capture the state, and HandleAfterStore afterwards with that result. When
 * review is enabled in the current project's settings and the state changed, a ReviewItem with the
 * old and new state, the current user and the time is stored and the review display is refreshed.
 * With review disabled, neither method records anything.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using static SybeNix.Main.AppHost.MainHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Reviews;

internal static class ReviewStoreHelper
{
	/// See HandleAfterStore
	public static ReviewBeforeStoreResult HandleBeforeStore(IReviewable reviewable)
	{
		var result = new ReviewBeforeStoreResult();

		var project = Current.CurrentProject; // MainHost
		if (project.Settings.ReviewSettings.EnableReview)
			result.BeforeState = reviewable.ReviewState;

		return result;
	}

	/// See HandleBeforeStore
	public static void HandleAfterStore(IReviewable reviewable, ReviewBeforeStoreResult beforeStoreResult)
	{
		var project = Current.CurrentProject; // MainHost
		var user = Current.CurrentUser;

		if (project.Settings.ReviewSettings.EnableReview)
		{
			// A null before-result counts as a change; the previous state then falls back to the
			// current state, so the logged entry shows the same state on both sides.
			if ((beforeStoreResult == null) || (reviewable.ReviewState != beforeStoreResult.BeforeState))
			{
				var changedItem = new ReviewItem()
				{
					ObjectID = reviewable.ReviewItemID,
					ObjectType = reviewable.ReviewItemTableName,
					PreviousReviewState = beforeStoreResult?.BeforeState ?? reviewable.ReviewState,
					ReviewState = reviewable.ReviewState,
					ReviewComment = null,
					ReviewDate = DateTime.Now,
					ReviewUserID = user.ID,
				};

				// The double cast requires the reviewable to derive from DBObjectBase; any other
				// implementation throws InvalidCastException here.
				changedItem.OwningManager = ((DBObjectBase)(object)reviewable).OwningManager;
				changedItem.Store();

				UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.RefreshReviewDisplay);
			}
		}
	}
}
