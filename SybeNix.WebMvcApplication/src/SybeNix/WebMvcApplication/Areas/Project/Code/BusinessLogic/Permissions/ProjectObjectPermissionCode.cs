/*
 * Result codes for editing permissions on project objects; there are no alias members.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

public enum ProjectObjectPermissionCode
{
	Succeeded,
	Denied,
	InvalidInput,
	TargetNotFound,
	GroupNotFound,
	PermissionNotFound,
	DuplicateGroup,
	PermissionTargetMismatch,
	InheritedDeleteNotAllowed
}
