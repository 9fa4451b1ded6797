/*
 * Copies a requirement folder with its subfolders and documents into a destination project.
 * DeepClone creates one ID list that doDeepClone passes by ref through the whole recursion. For
 * each folder, doDeepClone clones it through shallowClone, records the copy's ID, recurses into
 * the source's child folders except those whose IDs are listed, and then deep-clones each child
 * document into the new folder. Subfolders are thus copied before the documents of the same
 * folder. The cancel handle is only passed on; it is first checked when a chapter is cloned, so a
 * tree without chapters runs to the end.
 */
using System.Collections.Generic;

using VelbeLio;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.ThreadPooling;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers;

public static class ReqFolderCloneController
{
	// **SIDE EFFECTS** reqFolderToClone, destinationProject (by calling the Store methods!)
	public static ReqFolder DeepClone(IAsynchronousCancel cancel, ReqFolder reqFolderToClone, Project destinationProject, ReqFolder newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqFolderToClone, destinationProject (by calling the Store methods!)

		var ignoreReqFolderIds = new List<int>();
		// The list is never reassigned, so every recursion level adds to and reads the same list.
		return doDeepClone(cancel, ref ignoreReqFolderIds, reqFolderToClone, destinationProject, newParent, attributeMaterialization);
	}

	private static ReqFolder doDeepClone(IAsynchronousCancel cancel, ref List<int> ignoreReqFolderIds, ReqFolder reqFolderToClone, Project destinationProject, ReqFolder newParent, AttributeMaterialization attributeMaterialization)
	{
		var newReqFolder = shallowClone(reqFolderToClone, destinationProject, newParent, attributeMaterialization);
		// Recording the copy's ID keeps a folder pasted into its own subtree from being cloned
		// again while its source's children are walked.
		ignoreReqFolderIds.Add(newReqFolder.ID);

		foreach (var childFolder in reqFolderToClone.ChildFolders)
		{
			// Skips only folders that are copies made in this run; source folders are never in the
			// list.
			if (!ignoreReqFolderIds.Contains(childFolder.ID))
				doDeepClone(cancel, ref ignoreReqFolderIds, childFolder, destinationProject, newReqFolder, attributeMaterialization);
		}

		// Documents are not filtered by ID.
		foreach (var childDocument in reqFolderToClone.ChildDocuments)
			ReqDocumentCloneController.DeepClone(cancel, childDocument, destinationProject, newReqFolder, attributeMaterialization);

		return newReqFolder;
	}

	#region Shallow clone
	// **SIDE EFFECTS** reqFolderToClone, destinationProject (by calling the Store methods!)
	private static ReqFolder shallowClone(ReqFolder reqFolderToClone, Project destinationProject, ReqFolder newParent, AttributeMaterialization attributeMaterialization)
	{
		// **SIDE EFFECTS** reqFolderToClone, destinationProject (by calling the Store methods!)

		var result = destinationProject.RequirementsManager.CreateNewReqFolder();
		result.CopyFrom(reqFolderToClone, attributeMaterialization);
		result.ResetID();
		result.ParentFolder = newParent;
		((IOrderPosition)result).OrderPosition = DBObjectBase.GetOrderPositionForNewItem(reqFolderToClone.GetType());
		// Stored before the four copy calls, so settings, attachments, attributes and permissions
		// are copied onto a persisted folder.
		result.Store();

		SettingsCloneController.CopySettingsFrom(result, destinationProject, reqFolderToClone);
		AttachmentCloneController.CopyAttachmentsFrom(result, destinationProject, reqFolderToClone);
		AttributeCloneController.CopyAttributesFrom(result, destinationProject, reqFolderToClone);
		PermissionCloneController.CopyPermissionsFrom(result, destinationProject, reqFolderToClone);

		return result;
	}
	#endregion
}
