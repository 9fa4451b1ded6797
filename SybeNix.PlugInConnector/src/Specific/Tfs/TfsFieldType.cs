namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe the TFS field type.
    /// </summary>
    public enum TfsFieldType
    {
        /// <summary>
        /// String value, e.g. text20.
        /// </summary>
        String,

        /// <summary>
        /// Integer, e.g. 12000 or so.
        /// </summary>
        Integer,

        /// <summary>
        /// Date and or Time
        /// </summary>
        DateTime,

        /// <summary>
        /// Plain Text.
        /// </summary>
        PlainText,

        /// <summary>
        /// HTML.
        /// </summary>
        Html,

        /// <summary>
        /// Tree Path for navigation.
        /// </summary>
        TreePath,

        /// <summary>
        /// History field type.
        /// </summary>
        History,

        /// <summary>
        /// Double value.
        /// </summary>
        Double
    }
}
