namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Provides information about <see cref="DataAdapter.RowUpdated"/> event including an update status.
    /// </summary>
    public class RowUpdatedErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowUpdatedErrorOccurredEventArgs" /> class.
        /// </summary>
        /// <param name="rowUpdatedEventArgs">The <see cref="RowUpdatedEventArgs"/> instance containing the event data.</param>
        public RowUpdatedErrorOccurredEventArgs(RowUpdatedEventArgs rowUpdatedEventArgs)
        {
            // The argument is not checked for null, and UpdateStatus dereferences it, so passing
            // null makes that property throw.
            RowUpdatedEventArgs = rowUpdatedEventArgs;
        }

        /// <summary>
        /// Gets the <see cref="RowUpdatedEventArgs"/> instance containing the event data.
        /// </summary>
        /// <value>
        /// The event data.
        /// </value>
        public RowUpdatedEventArgs RowUpdatedEventArgs { get; }

        /// <summary>
        /// Gets or sets the update status of the row that has just been updated.
        /// </summary>
        /// <value>
        /// The update status.
        /// </value>
        public UpdateStatus UpdateStatus
        {
            get => RowUpdatedEventArgs.Status;
            // Setting this changes the adapter's own event args, so the new status controls how
            // the adapter goes on with the update.
            set => RowUpdatedEventArgs.Status = value;
        }
    }
}
