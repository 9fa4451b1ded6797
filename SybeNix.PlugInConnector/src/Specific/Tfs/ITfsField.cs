namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a field inside a TFS work item.
    /// </summary>
    public interface ITfsField
    {
        /// <summary>
        /// Name of the field.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The current field value.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Has this field an <see cref="ITfsFieldDefinition" />?
        /// </summary>
        ITfsFieldDefinition FieldDefinition { get; }
    }
}
