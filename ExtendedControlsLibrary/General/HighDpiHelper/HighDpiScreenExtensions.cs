/*
 * Asks Windows for the DPI of a screen. GetDpi finds the monitor under a point one pixel inside
 * the screen's working area, then queries that monitor's DPI of the requested kind, raising
 * ArgumentException if no monitor is found or the query is rejected.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace ExtendedControlsLibrary.General.HighDpiHelper;



internal enum HighDpiType
{
    Effective = 0,
    Angular = 1,
    Raw = 2,
}

internal static class HighDpiScreenExtensions
{
    private const int E_INVALIDARG = -2147024809;

    [DllImport("User32.dll")]
    private static extern nint MonitorFromPoint([In] Point pt, [In] uint dwFlags);

    [DllImport("Shcore.dll")]
    private static extern nint GetDpiForMonitor([In] nint hmonitor, [In] HighDpiType highDpiType, out uint dpiX,
        out uint dpiY);

    public static void GetDpi(this Screen screen, HighDpiType highDpiType, out uint dpiX, out uint dpiY)
    {
        // With flag 0, MonitorFromPoint returns zero when the point is on no monitor, and the next
        // check turns that into an error.
        var monitor = MonitorFromPoint(new(screen.WorkingArea.Left + 1, screen.WorkingArea.Top + 1), 0);

        if (monitor == 0)
            throw new ArgumentException("Invalid argument.", nameof(screen));

        if (GetDpiForMonitor(monitor,highDpiType, out dpiX, out dpiY) == E_INVALIDARG)
            throw new ArgumentException("Invalid argument.",  nameof(highDpiType));
    }

}
