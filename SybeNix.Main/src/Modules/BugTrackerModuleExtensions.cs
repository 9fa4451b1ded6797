using SybeNix.Main.Modules;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main;

/// <summary>
/// The desktop's bug-tracker module members on the host's module, which the runtime's host hands out as its base type
/// (the desktop host always holds a <see cref="BugTrackerModule"/>).
/// </summary>
public static class BugTrackerModuleExtensions
{
    public static bool IsConfigurable(this BugTrackerModuleBase module, object scopeElement) =>
        ((IBugTrackerModule)module).IsConfigurable(scopeElement);

    public static string GetTextualSummary(this BugTrackerModuleBase module, IWin32Window owner, IDynamicSettingsProvider sp) =>
        ((BugTrackerModule)module).GetTextualSummary(owner, sp);

    public static void Configure(this BugTrackerModuleBase module, IWin32Window owner, IDynamicSettingsProvider sp) =>
        ((IBugTrackerModule)module).Configure(owner, sp);
}
