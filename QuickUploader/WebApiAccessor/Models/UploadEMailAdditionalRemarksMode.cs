namespace QuickUploader.WebApiAccessor.Models
{
    /// <summary>
    /// How the <see cref="EMailAdditionalRemarks"/> property of <see cref="UploadInformation"/> shall be treated.
    /// </summary>
    public enum UploadEMailAdditionalRemarksMode
    {
        /// <summary>
        /// Default (currently the same as <see cref="Automatic"/>).
        /// </summary>
        Default = 0,

        /// <summary>
        /// Automatic (currently the same as <see cref="Default"/>).
        /// </summary>
        Automatic = 10,

        /// <summary>
        /// The string shall be treated as Markdown process and converted into HTML.
        /// </summary>
        ProcessAsMarkdown = 20,

        /// <summary>
        /// The string shall be treated as HTML.
        /// </summary>
        TreatAsHtml = 30,

        /// <summary>
        /// The string shall be treated as plain text with Unix (only \n) line breaks.
        /// </summary>
        TreatAsPlainText = 40
    }
}
