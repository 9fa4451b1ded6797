using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

public interface IBugTrackerModule : IBugTrackerModuleBase
{
    /// <summary>
    /// Tells whether the bug tracker can be configured for the given scope element.
    /// </summary>
    bool IsConfigurable(object scopeElement);
}
