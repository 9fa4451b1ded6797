namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Discrete keys.
    /// </summary>
    public enum DiscreteTfsItem
    {
        /// <summary>
        /// <c>true</c> if the TFS is active at all (no server settings loaded), otherwise <c>false</c>.
        /// </summary>
        IsActive,

        /// <summary>
        /// <c>true</c> if the TFS integration for the Test Case Wizard is enabled, otherwise <c>false</c>.
        /// </summary>
        IsTestWizardIntegrationEnabled,

        /// <summary>
        /// Returns the TFS URL (https://my-tfs-server-url/tfs/defaultcollection) of configured element or <c>null</c>.
        /// </summary>
        RootUrl,

        /// <summary>
        /// Returns the currently configured TFS team project of configured element or <c>null</c>.
        /// </summary>
        ProjectUrl,

        /// <summary>
        /// Returns the currently configured work item url or <c>null</c>.
        /// </summary>
        WorkItemUrl
    }
}
