using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
	/// <summary>
	/// Defines what kind of dashboard should be used.
	/// </summary>
	public enum DashboardUsage
	{
		/// <summary>
		/// Shows the default dashboard.
		/// </summary>
		[LocalizableDescription("SR_DashboardUsage_Default", typeof(Resources))]
		Default = 0,

		/// <summary>
		/// Shows no dashboard.
		/// </summary>
		[LocalizableDescription("SR_DashboardUsage_ShowNoDashboard", typeof(Resources))]
		ShowNoDashboard = 1,

		/// <summary>
		/// Shows the full dashboard.
		/// </summary>
		[LocalizableDescription("SR_DashboardUsage_ShowFullDashboard", typeof(Resources))]
		ShowFullDashboard = 2,

		/// <summary>
		/// Shows the simple dashboard.
		/// </summary>
		[LocalizableDescription("SR_DashboardUsage_ShowSimpleDashboard", typeof(Resources))]
		ShowSimpleDashboard = 3
	}
}
