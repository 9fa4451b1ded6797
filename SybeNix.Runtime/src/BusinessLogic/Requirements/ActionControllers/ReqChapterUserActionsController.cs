/*
 * Decides, for the project and user given at construction, whether each requirement-chapter action
 * is allowed. Most checks pass if the user holds one of a listed set of roles, or else has a
 * permission level on the chapter itself with a shallow child check. Some checks ignore the user,
 * view is decided by permission alone, test-case creation depends on the project's review
 * settings, and drag uses the permission manager's writable-access check.
 */
using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;

public sealed class ReqChapterUserActionsController : BusinessLogicUserActionControllerBase
{
	public ReqChapterUserActionsController(Project project, User user)
		: base(project, user)
	{
	}

	#region Methods for allow/disallow action
	#region "General" stuff
	/// <summary>
	/// Takes no item and always returns true, so paste is granted to every user.
	/// </summary>
	public bool CanPaste()
	{
		return true;
	}

	public bool CanImportExport(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}
	#endregion

	#region Requirement Chapters
	/// <summary>
	/// ReqManager is left out of the role list here, unlike the other chapter checks, so a
	/// requirements manager without FullAccess on the chapter is refused.
	/// </summary>
	public bool CanAddNewReqChapter(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	public bool CanDeleteReqChapter(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	/// <summary>
	/// Copy needs only Read permission on the chapter, where delete, cut and edit need FullAccess.
	/// </summary>
	public bool CanCopyReqChapter(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Read, ChildCheckMode.Shallow);
	}

	public bool CanCutReqChapter(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	/// <summary>
	/// No role gives a bypass here: even an administrator needs some permission (Any) on the
	/// chapter.
	/// </summary>
	public bool CanViewReqChapter(ReqChapter item)
	{
		return Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
	}

	public bool CanEditReqChapter(ReqChapter item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	public bool CanShowLinkedItems(ReqChapter item)
	{
		return true;
	}

	public bool CanLinkToTestCase(ReqChapter item)
	{
		return true;
	}

	/// <summary>
	/// Trace: review disabled gives true; review enabled with unreviewed usage allowed gives true;
	/// otherwise the result is true only when the chapter's review state is ReadyToTest. No role or
	/// permission is checked.
	/// </summary>
	public bool CanCreateTestCases(ReqChapter item)
	{
		return !Project.Settings.ReviewSettings.EnableReview ||
			Project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems || ((IReviewable)item).ReviewState == ReviewItemState.ReadyToTest;
	}

	/// <summary>
	/// Only the item is passed to the writable-access check, and no role list is consulted.
	/// </summary>
	public bool CanDragReqChapter(ReqChapter item)
	{
		return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
	}
	#endregion
	#endregion
}
