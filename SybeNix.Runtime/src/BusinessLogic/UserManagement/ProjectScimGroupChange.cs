/*
 * Kind of change to a project's SCIM group: add, remove or replace.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
	public enum ProjectScimGroupChange
	{
		Add,
		Remove,
		Replace,
	}
}
