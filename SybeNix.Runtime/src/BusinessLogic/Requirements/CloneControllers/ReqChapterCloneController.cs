/*
 * Copies a requirement chapter and its child chapters into a destination project, storing each
 * copy as it is made. DeepClone starts an empty ID list and calls doDeepClone. That method clones
 * one chapter through shallowClone, records the copy's ID, then recurses into the source's child
 * chapters, placing each under the new copy while keeping the same root document. shallowClone
 * creates, fills and stores the chapter, then copies its settings, attachments, attributes and
 * permissions. Cancellation is checked before each chapter, so chapters stored before a cancel
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelbeLio;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.ThreadPooling;

using SybeNix.RuntimeBase.Code.Collections;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers;

public static class ReqChapterCloneController
{
	// **SIDE EFFECTS** reqChapterToClone, destinationProject (by calling the Store methods!)
	public static ReqChapter DeepClone(IAsynchronousCancel cancel, ReqChapter reqChapterToClone, Project destinationProject, MyTuple<ReqDocument, ReqChapter> newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqChapterToClone, destinationProject (by calling the Store methods!)

		var ignoreReqChapterIds = new List<int>();
		// The ID list lives only for this call, so separate DeepClone calls do not share skipped
		// IDs.
		var resultReqChapter = doDeepClone(cancel, reqChapterToClone, destinationProject, newParent, attributeMaterialization, ignoreReqChapterIds);
		// Stores the top-level copy once more after all its descendants have been cloned and
		// stored.
		resultReqChapter.Store();

		return resultReqChapter;
	}

	private static ReqChapter doDeepClone(IAsynchronousCancel cancel, ReqChapter reqChapterToClone, Project destinationProject, MyTuple<ReqDocument, ReqChapter> newParent, AttributeMaterialization attributeMaterialization, ICollection<int> ignoreReqChapterIds)
	{
		// Throws when cancelled; it runs once per chapter, before that chapter is copied.
		AsynchronousCancelHelper.CheckThrowCancel(cancel);

		var (newRootReqDocument, newParentChapter) = newParent;

		var newReqChapter = shallowClone(reqChapterToClone, destinationProject, newParent, attributeMaterialization);
		// The copy's ID is recorded so that, if the copy appears among a source chapter's
		// ChildChapters, for example when a chapter is pasted under itself, it is not cloned
		// again, which would recurse without end.
		ignoreReqChapterIds.Add(newReqChapter.ID);

		foreach (var childChapter in reqChapterToClone.ChildChapters)
		{
			if (!ignoreReqChapterIds.Contains(childChapter.ID))
				doDeepClone(cancel, childChapter, destinationProject, new MyTuple<ReqDocument, ReqChapter>(newRootReqDocument, newReqChapter), attributeMaterialization, ignoreReqChapterIds);
		}

		return newReqChapter;
	}

	#region Shallow clone
	// **SIDE EFFECTS** reqChapterToClone, destinationProject (by calling the Store methods!)
	private static ReqChapter shallowClone(ReqChapter reqChapterToClone, Project destinationProject, MyTuple<ReqDocument, ReqChapter> newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqChapterToClone, destinationProject (by calling the Store methods!)

		var (newParentDocument, newParentReqChapter) = newParent;
		// With no parent chapter, the tuple's document is used; otherwise the parent chapter's own
		// Document wins. Example: (docA, null) gives docA; (docA, a chapter in docB) gives docB.
		var newRootReqDocument = newParentReqChapter == null ? newParentDocument : newParentReqChapter.Document;

		var newReqChapter = destinationProject.RequirementsManager.CreateNewReqChapter();
		newReqChapter.CopyFrom(reqChapterToClone, attributeMaterialization);
		// Resetting after CopyFrom leaves the copy without the source's ID, whatever CopyFrom
		// transferred.
		newReqChapter.ResetID();
		newReqChapter.Document = newRootReqDocument;
		newReqChapter.ParentChapter = newParentReqChapter;
		((IOrderPosition)newReqChapter).OrderPosition = DBObjectBase.GetOrderPositionForNewItem(reqChapterToClone.GetType());
		// The chapter is stored before settings, attachments, attributes and permissions are
		// copied, so those copies are made against a persisted chapter.
		newReqChapter.Store();

		SettingsCloneController.CopySettingsFrom(newReqChapter, destinationProject, reqChapterToClone);
		AttachmentCloneController.CopyAttachmentsFrom(newReqChapter, destinationProject, reqChapterToClone);
		AttributeCloneController.CopyAttributesFrom(newReqChapter, destinationProject, reqChapterToClone);
		PermissionCloneController.CopyPermissionsFrom(newReqChapter, destinationProject, reqChapterToClone);

		return newReqChapter;
	}
	#endregion

}
