namespace QuickUploader.WebApiAccessor.Internals.Compression
{
    /// <summary>
    /// The mode in which relative paths are stored.
    /// </summary>
    internal enum PathSaveMode
    {
        /// <summary>
        /// No path storage at all.
        /// </summary>
        None = 0,

        /// <summary>
        /// Stores the relative path of included files.
        /// </summary>
        Relative = 1,

        /// <summary>
        /// Stores the absolute path of included files.
        /// </summary>
        Absolute = 2
    }
}
