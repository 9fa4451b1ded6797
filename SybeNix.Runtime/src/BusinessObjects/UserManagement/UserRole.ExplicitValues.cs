using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
	#region UserRole
	/// <summary>
	/// Defines a user's global role.
	/// </summary>
	public enum UserRole
	{
		/// <summary>
		/// Unknown role. Not overwriting some roles below!
		/// </summary>
		[LocalizableDescription("SR_UserRole_None", typeof(Resources))]
		None = 0,

		/// <summary>
		/// Administrator.
		/// </summary>
		[LocalizableDescription("SR_UserRole_Administrator", typeof(Resources))]
		Administrator = 1,
		
		/// <summary>
		/// Tester.
		/// </summary>
		[LocalizableDescription("SR_UserRole_Tester", typeof(Resources))]
		Tester = 2,
		
		/// <summary>
		/// Test Manager.
		/// </summary>
		[LocalizableDescription("SR_UserRole_TestManager", typeof(Resources))]
		TestManager = 3,

		/// <summary>
		/// Project manager.
		/// </summary>
		[LocalizableDescription("SR_UserRole_ProjectManager", typeof(Resources))]
		ProjectManager = 4
	}
	#endregion
}
