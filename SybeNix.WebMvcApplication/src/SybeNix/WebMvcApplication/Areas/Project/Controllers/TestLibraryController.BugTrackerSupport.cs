using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The usability check and the failed answers of the bug tracker endpoints, in the shape of each
/// endpoint's response.
/// </summary>
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    private static TestLibraryBugTrackerItemCreateResponse CreateBugTrackerItemCreateError(string message) =>
        new() { IsSuccess = false, Message = message };

    private static TestLibraryBugTrackerImportResponseViewModel CreateBugTrackerImportError(string message) =>
        new() { IsSuccess = false, Message = message };

    private static TestLibraryBugTrackerImportProjectsResponseViewModel CreateBugTrackerImportProjectsError(string message) =>
        new() { IsSuccess = false, Message = message };

    /// <summary>
    /// The module must be enabled; with a scope element it must also accept that element, and a
    /// project-level provider can veto through IsUsable.
    /// </summary>
    private bool IsBugTrackerUsable(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, BugTrackerModuleBase bugTrackerModule, object? scopeElement = null)
    {
        if (bugTrackerModule == null || !bugTrackerModule.IsEnabled)
            return false;
        if (scopeElement != null && (bugTrackerModule is not IBugTrackerModule module || !module.IsConfigurable(scopeElement)))
            return false;
        return bugTrackerModule.GetPropertyGridProvider(project) is not ProjectPropertyGridProvider provider || provider.IsUsable;
    }
}
