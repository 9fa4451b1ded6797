namespace Ralvenor.VoyagerLibrary.Core.Common.IO
{
    /// <summary>
    /// Asked by long operations between steps; returning Cancel makes them stop.
    /// </summary>
    public delegate CancelMode Cancelable(object userState);

    public enum CancelMode
    {
        Continue,
        Cancel,
        None = Continue,
        NONE = Continue,
        Default = Continue,
        NoCancel = Continue,
        DoNotCancel = Continue,
        CanContinue = Continue,
        GoOn = Continue,
        KeepRunning = Continue,
        Abort = Cancel,
        Canceled = Cancel,
        UserCanceled = Cancel,
        Kill = Cancel,
        UserAborts = Cancel
    }
}
