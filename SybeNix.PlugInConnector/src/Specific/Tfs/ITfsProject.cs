namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a project.
    /// </summary>
    public interface ITfsProject
    {
        /// <summary>
        /// Name of the project.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// ID of the project.
        /// </summary>
        int ID { get; }
    }
}
