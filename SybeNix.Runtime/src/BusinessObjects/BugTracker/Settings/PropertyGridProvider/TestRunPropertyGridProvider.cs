using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// The BugTracker-setting provider for a test execution.
    /// </summary>
    public class TestRunPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="module">The BugTracker module that this settings belongs to.</param>
        /// <param name="settings">The settings data that should be managed by the property grid provider.</param>
        public TestRunPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        { }
    }
}
