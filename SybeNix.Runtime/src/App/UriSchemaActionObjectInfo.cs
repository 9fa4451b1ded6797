namespace SybeNix.Runtime.Code.App
{
    /// <summary>
    /// The project element that a "garravio://" link points to, and what to do with it (the verb,
    /// e.g. "tree": select it in the main tree).
    /// </summary>
    public sealed class UriSchemaActionObjectInfo
    {
        public string Url { get; set; }
        public string Verb { get; set; }
        public string ObjectType { get; set; }
        public string ProjectUnique { get; set; }
        public int ObjectID { get; set; }

        /// <summary>
        /// A one-time token of the web server that it exchanges for the signed-in user; null when
        /// the link carries none.
        /// </summary>
        public string ServerToken { get; set; }
    }
}
