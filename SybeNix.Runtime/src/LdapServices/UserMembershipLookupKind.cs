using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.LdapServices
{
	/// <summary>
	/// Either list the users found in a group or follow the groups that a user refers to.
	/// </summary>
	public enum UserMembershipLookupKind
	{
		[LocalizableDescription("SR_UserMembershipLookupKind_UsersContainedInGroup",
			typeof (Resources))]
		UsersContainedInGroup,

		[LocalizableDescription("SR_UserMembershipLookupKind_UserReferingGroups",
			typeof(Resources))]
		UserReferingGroups,

		// The LDAP import form's name: each user's membership attribute names its groups.
		[System.ComponentModel.Browsable(false)]
		UsersHaveMembershipAttribute = UserReferingGroups
	}
}
