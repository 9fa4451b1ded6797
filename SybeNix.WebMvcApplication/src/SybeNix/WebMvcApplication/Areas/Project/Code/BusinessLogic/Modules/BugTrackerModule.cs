using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

/// <summary>
/// Module for connecting the Busines Logic on a specific MVC-Project to the BugTracking System.
/// </summary>
public sealed class BugTrackerModule : BugTrackerModuleBase, IBugTrackerModule
{
    /// <summary>
    /// Creates a new instance of the <see cref="BugTrackerModule" /> class.
    /// </summary>
    /// <param name="project">The project.</param>
    public BugTrackerModule(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, Func<User> getUser)
        : base(WebProxyHelper.SafeGetSystemWebProxy, getUser, null!, project)
    {
    }

    /// <summary>
    /// Gets the Connectors in the list of Editable Connectors that should show a settings button for this scopeElement.
    /// </summary>
    /// <param name="scopeElement">Project, TestPlan, TestRun, TestResult etc. in which the settings button is displayed.</param>
    public bool IsConfigurable(object scopeElement)
    {
        // Only scope elements that implement IDynamicSettingsProvider get a settings button;
        // anything else, including null, returns false.
        return scopeElement is IDynamicSettingsProvider;
    }
}
