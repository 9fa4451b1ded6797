namespace Ralvenor.VoyagerLibrary.Core.Common.IO
{
    /// <summary>
    /// Asked by long operations between steps; returning Cancel makes them stop.
    /// </summary>
    public delegate CancelMode Cancelable(object userState);

    public enum CancelMode
    {
        Continue,
        Cancel
    }
}
