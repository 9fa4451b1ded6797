using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// Values are numbered explicitly, and Default is 0. An unset DashboardUsage field therefore
    /// reads as Default.
    /// </summary>
    public enum DashboardUsage
    {
        [LocalizableDescription("SR_DashboardUsage_Default", typeof(Resources))]
        Default = 0,
        [LocalizableDescription("SR_DashboardUsage_ShowNoDashboard", typeof(Resources))]
        ShowNoDashboard = 1,
        [LocalizableDescription("SR_DashboardUsage_ShowFullDashboard", typeof(Resources))]
        ShowFullDashboard = 2,
        [LocalizableDescription("SR_DashboardUsage_ShowSimpleDashboard", typeof(Resources))]
        ShowSimpleDashboard = 3,

        // The names the desktop client's tree switches over; hidden from lists of the settings.
        [Browsable(false)]
        None = ShowNoDashboard,
        [Browsable(false)]
        FullDashboard = ShowFullDashboard,
        [Browsable(false)]
        SimplestDashboard = ShowSimpleDashboard,
        /// <summary>Shows no dashboard, as <see cref="None"/>.</summary>
        [Browsable(false)]
        ExecutablesInPlan = 4
    }
}
