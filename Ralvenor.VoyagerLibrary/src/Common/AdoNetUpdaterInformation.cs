namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System.ComponentModel;
    using System.Data;

    /// <summary>
    /// Some information for an ADO.NET updater instance.
    /// </summary>
    public class AdoNetUpdaterInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetUpdaterInformation"/> class.
        /// </summary>
        public AdoNetUpdaterInformation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetUpdaterInformation"/> class.
        /// </summary>
        /// <param name="continueUpdateOnError">
        /// If set to <see langword="true" /> the <see cref="AdoNetUpdaterInformation"/> shall continue on errors.
        /// </param>
        public AdoNetUpdaterInformation(bool continueUpdateOnError)
        {
            // ConflictOption keeps its initializer default of OverwriteChanges when this
            // constructor is used.
            this.ContinueUpdateOnError = continueUpdateOnError;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetUpdaterInformation" /> class.
        /// </summary>
        /// <param name="continueUpdateOnError">
        /// If set to <see langword="true" /> the <see cref="AdoNetUpdaterInformation" /> shall continue on errors.
        /// </param>
        /// <param name="conflictOption">
        /// An optional caching conflict option. The default value is <see cref="ConflictOption.OverwriteChanges"/>.
        /// </param>
        public AdoNetUpdaterInformation(bool continueUpdateOnError, ConflictOption conflictOption)
        {
            this.ContinueUpdateOnError = continueUpdateOnError;
            // Both properties are get-only, so these settings are fixed once the instance is
            // built.
            this.ConflictOption = conflictOption;
        }

        /// <summary>
        /// Specifies how conflicts should be handled when there is an attempt to write back row data to the local cache.
        /// The default value is <see cref="System.Data.ConflictOption.OverwriteChanges"/>.
        /// </summary>
        /// <value>
        /// A value specifying behavior to handle conflicts.
        /// </value>
        [DefaultValue(ConflictOption.OverwriteChanges)]
        public ConflictOption ConflictOption { get; } = ConflictOption.OverwriteChanges;
        /// <summary>
        /// Gets a value indicating whether the <see cref="AdoNetUpdaterInformation"/> shall continue on errors.
        /// </summary>
        [DefaultValue(false)]
        public bool ContinueUpdateOnError { get; }

        /// <summary>
        /// Occurs when an error occurred.
        /// </summary>
        public event UpdateErrorOccurredEvent UpdateErrorOccurred;

        /// <summary>
        /// Occurs when a row has been updated with an error.
        /// </summary>
        public event RowUpdatedErrorOccurredEvent RowUpdatedErrorOccurred;

        /// <summary>
        /// Occurs when a row has been updated with an error.
        /// </summary>
        public event RowUpdatingErrorOccursEvent RowUpdatingErrorOccurs;

        /// <summary>
        /// Notifies the error occurred.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The event arguments.
        /// </param>
        internal void NotifyErrorOccurred(object sender, UpdateErrorOccurredEventArgs args)
        {
            // With no subscriber, this notification is a no-op; an exception thrown by a handler
            // propagates back to the caller.
            this.UpdateErrorOccurred?.Invoke(sender, args);
        }
        /// <summary>
        /// Notifies the row updated error occurred.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="args">
        /// The instance containing the event data.
        /// </param>
        internal void NotifyRowUpdatedErrorOccurred(object sender, RowUpdatedErrorOccurredEventArgs args)
        {
            // The handler can change the status through args.UpdateStatus, which writes straight
            // to the adapter's RowUpdatedEventArgs.
            this.RowUpdatedErrorOccurred?.Invoke(sender, args);
        }

        /// <summary>
        /// Notifies the row updating error occurs.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="args">
        /// The instance containing the event data.
        /// </param>
        public void NotifyRowUpdatingErrorOccurs(object sender, RowUpdatingErrorOccursEventArgs args)
        {
            // Unlike the other two notifiers, this one is public, so callers outside the assembly
            // can raise the event.
            this.RowUpdatingErrorOccurs?.Invoke(sender, args);
        }
    }
}
