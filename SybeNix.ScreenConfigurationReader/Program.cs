/*
 * Sets per-monitor DPI awareness so that real per-screen DPI is reported, writes the screen
 * snapshot, and maps the outcome to an exit code, keeping argument errors apart from other
 * failures.
 */
using System.Windows.Forms;

namespace SybeNix.ScreenConfigurationReader;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        // If per-monitor mode cannot be set, the program exits before any screen is read or any
        // file is written.
        if (!Application.SetHighDpiMode(HighDpiMode.PerMonitorV2))
            return ReaderExitCodes.CouldNotSetDpiMode;

        try
        {
            return ScreenConfigurationWriter.Write(args);
        }
        catch (ArgumentException exception)
        {
            Console.Error.WriteLine(exception);
            return ReaderExitCodes.InvalidArguments;
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine(exception);
            return ReaderExitCodes.UnknownError;
        }
    }
}
