namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
	/// <summary>
	/// IncludeSelected and ExcludeSelected work on the user's selection. None imports nobody.
	/// </summary>
	public enum UserLdapImportMode
	{
		All = 0,
		IncludeSelected = 1,
		ExcludeSelected = 2,
		None = 3
	}
}
