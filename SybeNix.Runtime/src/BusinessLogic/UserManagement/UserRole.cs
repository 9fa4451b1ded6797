/*
 * User roles with explicit values 0 to 8, so the numbers stay the same if members are reordered.
 * Only None and the roles valued 1 to 5 carry a localized description.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
	public enum UserRole
	{
		[LocalizableDescription("SR_UserRole_None", typeof(Resources))]
		None = 0,

		[LocalizableDescription("SR_UserRole_Administrator", typeof(Resources))]
		Administrator = 1,

		[LocalizableDescription("SR_UserRole_Tester", typeof(Resources))]
		Tester = 2,

		[LocalizableDescription("SR_UserRole_TestManager", typeof(Resources))]
		TestManager = 3,

		[LocalizableDescription("SR_UserRole_ProjectManager", typeof(Resources))]
		ProjectManager = 4,

		[LocalizableDescription("SR_UserRole_ReqManager", typeof(Resources))]
		ReqManager = 5,

		/// <summary>
		/// Marked non-browsable and, unlike the roles above it, it has no localized description.
		/// </summary>
		[Browsable(false)]
		ReadOnlyAdministrator = 6,

		// No group may carry these: they revoke a user's access or mark the user deleted.
		[Browsable(false)]
		AccessDenied = 7,

		[Browsable(false)]
		Deleted = 8
	}
}
