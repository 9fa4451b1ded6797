namespace QuickUploader.WebApiAccessor.Models
{
    /// <summary>
    /// Simple logging interface.
    /// </summary>
    public interface ISimpleLoggingSink
    {
        /// <summary>
        /// Logs a info message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogInfo(string message);

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogWarn(string message);

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogError(string message);
    }
}
