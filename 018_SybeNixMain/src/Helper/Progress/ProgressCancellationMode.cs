namespace SybeNix.Main.Helper.Progress
{
    public enum ProgressCancellationMode
    {
        /// <summary>
        /// The progress dialog offers a way to cancel.
        /// </summary>
        Cancelable,
        NotCancelable
    }
}
