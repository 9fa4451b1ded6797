/*
 * Three outcomes of a project password sync, numbered 0 to 2.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
	public enum ProjectPasswordSyncResult
	{
		Unchanged,
		Applied,
		Conflict,
	}
}
