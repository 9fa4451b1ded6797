namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;

    /// <summary>
    /// Information about an update error occurrence.
    /// </summary>
    public class UpdateErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateErrorOccurredEventArgs"/> class.
        /// </summary>
        /// <param name="errors">
        /// The error messages.
        /// </param>
        public UpdateErrorOccurredEventArgs(string[] errors)
        {
            this.Errors = errors;
        }

        /// <summary>
        /// Gets the error messages.
        /// </summary>
        /// <value>
        /// The error messages.
        /// </value>
        public string[] Errors { get; }
    }
}
