namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a field in a TFS work item type.
    /// </summary>
    public interface ITfsFieldDefinition
    {
        /// <summary>
        /// The ID of this field definition.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The name of the field definition.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The <see cref="TfsFieldType" /> of this field definition.
        /// </summary>
        TfsFieldType FieldType { get; }

        /// <summary>
        /// An array of allows values. Could be empty if <c>null</c>, this field type hasn't
        /// a limited amout of allowed values.
        /// </summary>
        string[] AllowedValues { get; }
    }
}
