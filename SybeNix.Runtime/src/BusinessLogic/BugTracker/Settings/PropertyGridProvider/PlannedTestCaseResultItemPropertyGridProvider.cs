using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;

/// <summary>
/// Provides property grid support for configuring bug tracker settings on a planned test case result item.
/// </summary>
/// <remarks>This class extends the base bug tracker property grid provider to expose configurable bug tracker
/// options specific to a planned test case result item. It should be used when displaying or managing bug tracker
/// settings for individual planned test case results within the user interface.</remarks>
public class PlannedTestCaseResultItemPropertyGridProvider : BugTrackerPropertyGridProviderBase
{
    /// <summary>
    /// Initializes a new instance of the PlannedTestCaseResultItemPropertyGridProvider class using the specified
    /// module and dynamic settings provider.
    /// </summary>
    public PlannedTestCaseResultItemPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings) : base(module, settings)
    {
    }
}
