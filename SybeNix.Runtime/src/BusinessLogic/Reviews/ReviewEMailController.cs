/*
 * Notifies the affected users after a review item is stored and may also send one configured
 * email. CheckSendEMailsAfterStore decides whether anything is due, loads the reviewed object and
 * hands each distinct recipient from GetRecipients to ProjectNotificationService.Publish. When a
 * trigger matches the state change, valid addresses are collected through a callback given to
 * Publish and then mailed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews;

internal sealed class ReviewEMailController
{
	private readonly Project _currentProject;

	public ReviewEMailController(Project project)
	{
		_currentProject = project;
	}

	public void CheckSendEMailsAfterStore(ReviewItem reviewItem)
	{
		// Work is due when the state changed or when a trigger exists for this exact from/to pair.
		// A trigger whose from and to states are equal can match even an unchanged state.
		bool notifyIfChanged = reviewItem.PreviousReviewState != reviewItem.ReviewState;
		ReviewTriggerEMailInfo triggerEmail = _currentProject.Settings.ReviewSettings.TriggerEMailInfos?.FirstOrDefault((ReviewTriggerEMailInfo info) => info.FromState == reviewItem.PreviousReviewState && info.ToState == reviewItem.ReviewState);
		if (!notifyIfChanged && triggerEmail == null)
		{
			return;
		}
		// The object is loaded without throwing; if it is missing or not reviewable, nothing is
		// sent.
		DBObjectBase dBObjectBase = _currentProject.LoadDynamicDBObject(reviewItem.ObjectID, reviewItem.ObjectType, throwException: false);
		if (!(dBObjectBase is IReviewable item))
		{
			return;
		}
		NotificationKind kind = ((reviewItem.ReviewState == ReviewItemState.ForReview) ? NotificationKind.ReviewRequested : NotificationKind.ReviewResultChanged);
		// ForReview yields ReviewRequested and any other state ReviewResultChanged. ReqChapters
		// items target the owning user, and other types target the related object.
		NotificationTargetKind targetKind = ((reviewItem.ObjectType == "ReqChapters") ? NotificationTargetKind.ObjectOwnedByUser : NotificationTargetKind.RelatedObject);
		User sender = _currentProject.UserManager.GetUserByID(reviewItem.ReviewUserID);
		HashSet<string> addresses = new HashSet<string>();
		// Deduplicating by user ID stops a user who is both a group member and the reviewer from
		// being notified twice.
		using (IEnumerator<User> enumerator = GetRecipients(reviewItem, item, dBObjectBase).DistinctBy((User user) => user.ID).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				User recipient = enumerator.Current;
				// The callback exists only when a trigger applies and the address is valid. The
				// HashSet drops repeated addresses.
				Action collectAddress = ((triggerEmail != null && recipient.EMail.IsValidEMailAddress()) ? ((Action)delegate
				{
					addresses.Add(recipient.EMail);
				}) : null);
				ProjectNotificationService.Publish(_currentProject, kind, sender, recipient, targetKind, reviewItem.ObjectID, dBObjectBase.UniqueID, collectAddress, null, notifyIfChanged);
			}
		}
		// One email carries every collected address with the trigger's subject and content.
		if (triggerEmail != null && addresses.Count > 0)
		{
			_currentProject.Context.EMailSendingProvider.SendEMail(new EMailInformation
			{
				MessageSubject = triggerEmail.Subject,
				MessageBody = triggerEmail.Content,
				ReceiverEMailAddresses = addresses.ToArray()
			});
		}
	}

	private IEnumerable<User> GetRecipients(ReviewItem reviewItem, IReviewable reviewable, IPermittableObject item)
	{
		// A review request goes to the members of the reviewable's review group plus its review
		// user. A step back from ForReview to NotInReview goes to the user who started the review.
		if (reviewItem.ReviewState == ReviewItemState.ForReview)
		{
			UserGroup userGroupByID = _currentProject.UserManager.GetUserGroupByID(reviewable.ReviewUserGroupID);
			if (userGroupByID != null)
			{
				foreach (User user in userGroupByID.Users)
				{
					yield return user;
				}
			}
			User userByID = _currentProject.UserManager.GetUserByID(reviewable.ReviewUserID);
			if (userByID != null)
			{
				yield return userByID;
			}
			yield break;
		}
		if (reviewItem != null && reviewItem.ReviewState == ReviewItemState.NotInReview && reviewItem.PreviousReviewState == ReviewItemState.ForReview)
		{
			User userByID2 = _currentProject.UserManager.GetUserByID(reviewable.ReviewStarterUserID);
			if (userByID2 != null)
			{
				yield return userByID2;
			}
			yield break;
		}
		// In all other cases the walk climbs the permission parents and stops at the first level
		// that has any cumulated permissions, yielding every member of each group found there.
		for (IPermittableObject currentItem = item; currentItem != null; currentItem = currentItem.ParentPermittableObject)
		{
			ObjectPermissionCollection cumulatedEffectivePermissionsForObject = _currentProject.ObjectPermissionManager.GetCumulatedEffectivePermissionsForObject(currentItem);
			if (cumulatedEffectivePermissionsForObject.Count == 0)
			{
				continue;
			}
			{
				foreach (ObjectPermission item2 in cumulatedEffectivePermissionsForObject)
				{
					UserGroup userGroup = item2.UserGroup;
					if (userGroup != null)
					{
						foreach (User user2 in userGroup.Users)
						{
							yield return user2;
						}
					}
				}
				break;
			}
		}
	}
}
