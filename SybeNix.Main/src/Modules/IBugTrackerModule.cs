/*
 * Adds to the base bug tracker module a per-scope-element configurability check and a configure
 * call taking an owner window.
 */
using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.Modules
{
    public interface IBugTrackerModule : IBugTrackerModuleBase
    {
        bool IsConfigurable(object scopeElement);

        void Configure(IWin32Window owner, IDynamicSettingsProvider sp);
    }
}
