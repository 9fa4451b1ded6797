namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
	/// <summary>
	/// Retrieve mode.
	/// </summary>
	public enum UserRetrieveActiveMode
	{
		/// <summary>
		/// Users Active und InActive.
		/// </summary>
		ActiveAndInactive = 0,

		/// <summary>
		/// Users nur Active.
		/// </summary>
		OnlyActive = 1
	}
}
