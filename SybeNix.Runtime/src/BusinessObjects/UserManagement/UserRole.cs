using SybeNix.Runtime.Code.Localization;
using Ralvenor.VoyagerLibrary.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
	/// <summary>
	/// Rolle eines Benutzers bzw. einer Benutzergruppe
	/// </summary>
	public enum UserRole
	{
		/// <summary>
		/// Kann nichts, keine besonderen Rechte
		/// </summary>
		[LocalizableDescription("SR_UserRole_None", typeof(SybeNix.Runtime.Properties.Resources))]
		None,
		/// <summary>
        /// Mindest-Level, weiteres Recht "Testen"
		/// </summary>
		[LocalizableDescription("SR_UserRole_Tester", typeof(SybeNix.Runtime.Properties.Resources))]
        Tester,
        /// <summary>
        /// Mindest-Level, weiteres Recht "Testmanager"
        /// </summary>
        [LocalizableDescription("SR_UserRole_TestManager", typeof(SybeNix.Runtime.Properties.Resources))]
		TestManager,
		/// <summary>
        /// Mindest-Level, weiteres Recht "Projektmanager"
		/// </summary>
        [LocalizableDescription("SR_UserRole_ProjectManager", typeof(SybeNix.Runtime.Properties.Resources))]
		ProjectManager,
		/// <summary>
        /// Mindest-Level, weiteres Recht "Projektverwalter"
		/// </summary>
        [LocalizableDescription("SR_UserRole_Administrator", typeof(SybeNix.Runtime.Properties.Resources))]
		Administrator
	}
}
