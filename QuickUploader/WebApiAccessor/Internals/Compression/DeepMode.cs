namespace QuickUploader.WebApiAccessor.Internals.Compression
{
    /// <summary>
    /// How deep shall be processed when adding directories.
    /// </summary>
    internal enum DeepMode
    {
        /// <summary>
        /// Go deep.
        /// </summary>
        Deep = 0,

        /// <summary>
        /// Only include the requested folder and not the sub folders.
        /// </summary>
        Shallow = 1
    }
}
