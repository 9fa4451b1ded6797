namespace SybeNix.Main.ServerBackend
{
    public enum ServerBackendCallKind
    {
        /// <summary>
        /// Shows a progress dialog only where it applies.
        /// </summary>
        ShowProgressDialogIfApplicable,

        /// <summary>
        /// Runs on the thread pool without waiting for the result.
        /// </summary>
        FireAndForgetInThreadPool,

        /// <summary>
        /// Runs on the calling thread and blocks until the call returns.
        /// </summary>
        CallDirectlyBlocking,

        /// <summary>
        /// On a background thread a blocking call; otherwise the kind is left as it is.
        /// </summary>
        CheckDependingOnCurrentThread,

        /// <summary>
        /// Starts the call without waiting for the result, like <see cref="FireAndForgetInThreadPool"/>.
        /// </summary>
        CallDirectlyFireAndForget
    }
}
