namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement.Import
{
	/// <summary>
	/// Import mode.
	/// </summary>
	public enum UserLdapImportMode
	{
		/// <summary>
		/// All.
		/// </summary>
		All = 0,

		/// <summary>
		/// Only visible (checked) USers.
		/// </summary>
		IncludeSelected = 1,

		/// <summary>
		/// Only non visible (unchecked) users.
		/// </summary>
		ExcludeSelected = 2
	}
}
