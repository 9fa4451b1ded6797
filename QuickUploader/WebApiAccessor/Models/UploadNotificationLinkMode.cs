namespace QuickUploader.WebApiAccessor.Models
{
    /// <summary>
    ///  Defines how the permanent link within the <see cref="UploadInformation.EmailMessageTemplate"/> shall be treated.
    /// </summary>
    public enum UploadNotificationLinkMode
    {
        /// <summary>
        /// Use software default.
        /// </summary>
        Automatic = 0,

        /// <summary>
        /// Permanent link mode. Either automatically set when <see cref="PermanentUploadIsEnabled"/> is true or inquired with the server when <see cref="PermanentUploadIsEnabled"/> is false.
        /// </summary>
        Channel = 10,

        /// <summary>
        /// Upload page link mode.
        /// </summary>
        Upload = 20
    }
}
