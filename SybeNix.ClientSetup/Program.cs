/*
 * Runs the setup's main form and logs when the run starts and finishes, sending every error it can
 * catch to NotifyAboutError. Errors arrive three ways: exceptions caught in Main's try block,
 * UI-thread exceptions through Application.ThreadException, and other unhandled exceptions through
 * the AppDomain event. NotifyAboutError writes the message and stack trace to the trace output and
 * the log, then shows a dialog unless the command line is silent. Main returns 0 when the message
 * loop ends normally and -1 when it catches an exception.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using SybeNix.ClientSetup.Properties;
using SybeNixSetupHelperLibrary.Helper;

namespace SybeNix.ClientSetup
{
  internal static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static int Main()
    {
      // The blank entries and the dashed line set this run apart in the log.
      QuickLogger.Log(" ");
      QuickLogger.Log(" ");
      QuickLogger.Log(" ");
      QuickLogger.Log(@"-------------------------");
      QuickLogger.Log("Starting SybeNix Management client setup.");

      try
      {
        Application.EnableVisualStyles();
        // This must run before any window is created, otherwise it throws
        // InvalidOperationException.
        Application.SetCompatibleTextRenderingDefault(false);

        Application.ApplicationExit += (_, _) =>
        {
          QuickLogger.Log("Finished SybeNix Management client setup.");
        };

        // Add the event handler for handling unhandled exceptions.
        AppDomain.CurrentDomain.UnhandledException += currentDomain_UnhandledException;

        // Add the event handler for handling UI thread exceptions to the event.
        Application.ThreadException += application_ThreadException;

        // Run blocks until the main form closes, and only then does ApplicationExit log the
        // finish.
        Application.Run(new MainForm());
        return 0;
      }
      catch (Exception x)
      {
        NotifyAboutError(x);
        QuickLogger.Log("Main exception: {0}", x);
        return -1;
      }
    }

    private static void application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
      NotifyAboutError(e.Exception);
    }

    private static void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      NotifyAboutError(e.ExceptionObject as Exception);
    }

    public static void NotifyAboutError(Exception x)
    {
      Trace.WriteLine("Error: " + x.Message + " " + x.StackTrace);
      QuickLogger.Log("Error: " + x.Message + " " + x.StackTrace);

      // In silent mode the error only reaches the trace output and the log, so no dialog stops the
      // run.
      if (!CommandLineHelper.IsSilent)
      {
        MessageBox.Show(string.Format(Resources.ClientSetup_SR_Program_NotifyAboutError_AnErrorHasOccurred, x.Message + Environment.NewLine + Environment.NewLine + x.StackTrace).Trim(), Resources.ClientSetup_SR_HelpMessageTitle);
      }
    }
  }
}
