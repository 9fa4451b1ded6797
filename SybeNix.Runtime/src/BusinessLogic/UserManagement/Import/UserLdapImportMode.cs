/*
 * LDAP user import modes with explicit values 0 to 3; each non-browsable alias below equals one of
 * these four modes.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
	public enum UserLdapImportMode
	{
		All = 0,
		IncludeSelected = 1,
		ExcludeSelected = 2,
		None = 3,

		// The LDAP import dialog's names for the same modes.
		[System.ComponentModel.Browsable(false)] AllUsers = All,
		/// <summary>
		/// Include and IincludeUsers both equal IncludeSelected (1), Exclude and ExcludeUsers equal
		/// ExcludeSelected (2), and NoUser equals None (3).
		/// </summary>
		[System.ComponentModel.Browsable(false)] Include = IncludeSelected,
		[System.ComponentModel.Browsable(false)] IincludeUsers = IncludeSelected,
		[System.ComponentModel.Browsable(false)] Exclude = ExcludeSelected,
		[System.ComponentModel.Browsable(false)] ExcludeUsers = ExcludeSelected,
		[System.ComponentModel.Browsable(false)] NoUser = None
	}
}
