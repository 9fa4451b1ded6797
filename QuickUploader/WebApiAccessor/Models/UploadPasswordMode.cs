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

        /// <summary>
        /// Send password in a separate mail.
        /// </summary>
        SendInSeparateMail = 2,

        /// <summary>
        /// The download always asks for the password.
        /// </summary>
        Enforce = 3,

        /// <summary>
        /// The notification carries the web site URL plus the upload's id; the password goes separately.
        /// </summary>
        WebSiteUrlPlusId = 4,

        /// <summary>
        /// Every way of passing on the password is allowed.
        /// </summary>
        AllowAll = 5,
    }
}
