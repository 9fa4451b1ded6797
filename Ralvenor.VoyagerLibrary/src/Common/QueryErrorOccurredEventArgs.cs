namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;

    /// <summary>
    /// Information given with the below event <see cref="EventHandler"/>.
    /// </summary>
    public class QueryErrorOccurredEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryErrorOccurredEventArgs"/> class.
        /// </summary>
        /// <param name="exception">
        /// The occurred exception.
        /// </param>
        /// <param name="retryCount">
        /// The retry count of the current operation.
        /// </param>
        public QueryErrorOccurredEventArgs(Exception exception, int retryCount)
        {
            this.Exception = exception;
            // The default is ForwardError; a handler has to set ContinueMode itself to change how
            // the error is handled.
            this.ContinueMode = ErrorContinueMode.ForwardError;
            // RetryCount is fixed when the event args are created; a handler can read it but not
            // change it.
            this.RetryCount = retryCount;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the occurred exception.
        /// </summary>
        /// <value>
        /// The occurred exception.
        /// </value>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating what to do after this event was handled.
        /// </summary>
        /// <value>
        /// The continue mode.
        /// </value>
        public ErrorContinueMode ContinueMode { get; set; }
        /// <summary>
        /// Gets the retry count of the current operation.
        /// </summary>
        /// <value>The retry count.</value>
        public int RetryCount { get; private set; }

        #endregion
    }
}
