/*
 * Copies a requirement document into a folder of a destination project, then copies its chapters.
 * shallowClone creates, fills and stores the document and copies its settings, attachments,
 * attributes and permissions. DeepClone then deep-clones each chapter in the source's Chapters
 * through ReqChapterCloneController. The cancel handle is not checked here; it is only passed on,
 * so a cancel takes effect when a chapter is cloned.
 */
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

public static class ReqDocumentCloneController
{
	// **SIDE EFFECTS** reqDocumentToClone, destinationProject (by calling the Store methods!)
	public static ReqDocument DeepClone(IAsynchronousCancel cancel, ReqDocument reqDocumentToClone, Project destinationProject, ReqFolder newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqDocumentToClone, destinationProject (by calling the Store methods!)

		var newReqDocument = shallowClone(reqDocumentToClone, destinationProject, newParent, attributeMaterialization);

		// A null parent chapter in the tuple makes each copy take the new document as its
		// document. Each call starts its own ID list. A document with no chapters yields only the
		// stored document.
		foreach (var childChapter in reqDocumentToClone.Chapters)
			ReqChapterCloneController.DeepClone(cancel, childChapter, destinationProject, new MyTuple<ReqDocument, ReqChapter>(newReqDocument, null), attributeMaterialization);

		return newReqDocument;
	}

	#region Shallow clone
	// **SIDE EFFECTS** reqDocumentToClone, destinationProject (by calling the Store methods!)
	private static ReqDocument shallowClone(ReqDocument reqDocumentToClone, Project destinationProject, ReqFolder newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqDocumentToClone, destinationProject (by calling the Store methods!)

		var newReqDocument = destinationProject.RequirementsManager.CreateNewReqDocument();
		// CopyFrom runs before ResetID, so the copy leaves this step without the source's ID,
		// whatever CopyFrom transferred.
		newReqDocument.CopyFrom(reqDocumentToClone, attributeMaterialization);
		newReqDocument.ResetID();
		newReqDocument.Folder = newParent;
		((IOrderPosition)newReqDocument).OrderPosition = DBObjectBase.GetOrderPositionForNewItem(reqDocumentToClone.GetType());
		// Stored before the four copy calls, so settings, attachments, attributes and permissions
		// are copied onto a persisted document.
		newReqDocument.Store();

		SettingsCloneController.CopySettingsFrom(newReqDocument, destinationProject, reqDocumentToClone);
		AttachmentCloneController.CopyAttachmentsFrom(newReqDocument, destinationProject, reqDocumentToClone);
		AttributeCloneController.CopyAttributesFrom(newReqDocument, destinationProject, reqDocumentToClone);
		PermissionCloneController.CopyPermissionsFrom(newReqDocument, destinationProject, reqDocumentToClone);

		return newReqDocument;
	}
	#endregion
}
