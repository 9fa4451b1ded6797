namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Provides information about the <see cref="DataAdapter.RowUpdating"/> event including update statuses.
    /// </summary>
    public class RowUpdatingErrorOccursEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowUpdatingErrorOccursEventArgs" /> class.
        /// </summary>
        /// <param name="rowUpdatingEventArgs">The <see cref="RowUpdatingEventArgs"/> instance containing the event data.</param>
        public RowUpdatingErrorOccursEventArgs(RowUpdatingEventArgs rowUpdatingEventArgs)
        {
            // No null check is made; UpdateStatus throws if the wrapped args are null.
            RowUpdatingEventArgs = rowUpdatingEventArgs;
        }

        /// <summary>
        /// Gets the <see cref="RowUpdatingEventArgs"/> instance containing the event data.
        /// </summary>
        /// <value>
        /// The event data.
        /// </value>
        public RowUpdatingEventArgs RowUpdatingEventArgs { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to continue processing.
        /// </summary>
        /// <value>
        /// The update status.
        /// </value>
        public UpdateStatus UpdateStatus
        {
            get => RowUpdatingEventArgs.Status;
            // The write goes straight through to the adapter's RowUpdatingEventArgs; for example,
            // SkipCurrentRow makes the adapter skip the row.
            set => RowUpdatingEventArgs.Status = value;
        }
    }
}
