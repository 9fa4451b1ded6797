/*
 * Decides, for the project and user given at construction, whether each requirement-document
 * action is allowed. Each check except paste passes if the user holds one of a listed set of
 * roles, or else has FullAccess or Read on the document with a shallow child check. Test-case
 * creation also requires the document to have at least one chapter.
 */
using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;

public sealed class ReqDocumentUserActionsController : BusinessLogicUserActionControllerBase
{
	public ReqDocumentUserActionsController(Project project, User user)
		: base(project, user)
	{
	}

	#region Methods for allow/disallow action
	#region "General" stuff
	public bool CanPaste()
	{
		return true;
	}

	public bool CanImportExport(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}
	#endregion

	#region Documents
	/// <summary>
	/// As in the chapter controller, ReqManager is not among the roles that may add a chapter; such
	/// a user needs FullAccess on the document.
	/// </summary>
	public bool CanAddNewReqChapter(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	public bool CanDeleteReqDocument(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	/// <summary>
	/// Copy needs only Read on the document, where delete, cut and edit need FullAccess.
	/// </summary>
	public bool CanCopyReqDocument(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Read, ChildCheckMode.Shallow);
	}

	public bool CanCutReqDocument(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	public bool CanEditReqDocument(ReqDocument item)
	{
		return
			UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
			||
			Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
	}

	/// <summary>
	/// Example: an Administrator on a document with no chapters gets false, because Any() on an
	/// empty Chapters is false; a user with FullAccess on a document with two chapters gets true.
	/// Unlike the chapter check, review settings are not consulted.
	/// </summary>
	public bool CanCreateTestCases(ReqDocument item)
	{
		return
			(
				UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.ReqManager, UserRole.Administrator)
				||
				Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow)
			)
			&&
			item.Chapters.Any();
	}
	#endregion
	#endregion
}
