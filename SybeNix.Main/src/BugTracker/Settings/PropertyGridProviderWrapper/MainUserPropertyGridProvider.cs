using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper;

/// <summary>
/// User variant: the user's own tracker sign-in and author, as the base shows them.
/// </summary>
internal class MainUserPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.UserPropertyGridProvider
{
    public MainUserPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings) : base(module, settings)
    {
    }
}
