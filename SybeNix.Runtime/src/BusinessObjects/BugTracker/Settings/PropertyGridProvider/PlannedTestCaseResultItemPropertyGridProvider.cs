namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider {
    /// <summary>
    /// Adds no members; all property grid behaviour comes from BugTrackerPropertyGridProviderBase
    /// using the module and settings passed in.
    /// </summary>
    public class PlannedTestCaseResultItemPropertyGridProvider : BugTrackerPropertyGridProviderBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlannedTestCaseResultItemPropertyGridProvider" /> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="settings">The settings.</param>
        public PlannedTestCaseResultItemPropertyGridProvider(IBugTrackerModuleBase module,
                                                             Code.BusinessObjects.Projects.IDynamicSettingsProvider
                                                                 settings) : base(module, settings) {
        }
    }
}
