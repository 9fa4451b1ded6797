using System.Threading;

namespace SybeNix.Main.Helper.Progress
{
    /// <summary>
    /// Handler for the cancel button, must return the proper cancel token
    /// </summary>
    public delegate ManualResetEvent CancelButtonClickedHandler();
}
