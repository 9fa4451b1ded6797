/*
 * Holds the counters that ImportFromLdap increments, one for each outcome of each pass. Setters
 * are internal, so only code in this assembly changes them, and every counter starts at zero.
 */
using SybeNix.Runtime.Code.LdapServices;


namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement.Import
{
	public sealed class UserLdapImportResultInfo
	{
		public int NewImportedGroupCount { get; internal set; }
        public int UpdatedGroupCount { get; internal set; }
        public int NewImportedUserCount { get; internal set; }
        public int UpdatedUserCount { get; internal set; }
        public int DeactivateNotFoundUserCount { get; internal set; }
        public int DisconnectUsersFromNonMemberGroupsCount { get; internal set; }
        public int ConnectUsersWithGroupCount { get; internal set; }
	}
}
