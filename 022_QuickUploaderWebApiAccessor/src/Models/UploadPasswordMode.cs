namespace QuickUploader.WebApiAccessor.Models
{
    /// <summary>
    /// How passwords should be handled when uploading.
    /// </summary>
    public enum UploadPasswordMode
    {
        /// <summary>
        /// Include password in info mail which is by default send after upload has been done.
        /// </summary>
        IncludeInInfoMail = 0,

        /// <summary>
        /// Do not send password at all.
        /// </summary>
        DoNotSend = 1,
    }
}
