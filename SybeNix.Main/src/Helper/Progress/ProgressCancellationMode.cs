namespace SybeNix.Main.Helper.Progress
{
    public enum ProgressCancellationMode
    {
        /// <summary>
        /// The progress dialog offers a way to cancel.
        /// </summary>
        Cancelable,
        NotCancelable,

        // The names the external-tool progress uses: cancelable where the tool's action heeds a cancel, else not.
        ExternalActionAware = Cancelable,
        NotAllowed = NotCancelable
    }
}
