namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a work item type.
    /// </summary>
    public interface ITfsWorkItemType
    {
        /// <summary>
        /// Name of the work item type. Must exists on the TFS server.
        /// </summary>
        string Name { get; }
    }
}
