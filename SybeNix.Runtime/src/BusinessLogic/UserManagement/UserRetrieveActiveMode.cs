/*
 * Whether a user retrieval includes inactive users (0) or only active ones (1).
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
	public enum UserRetrieveActiveMode
	{
		ActiveAndInactive = 0,
		OnlyActive = 1
	}
}
