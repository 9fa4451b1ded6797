using System.Diagnostics;

namespace SybeNix.Main.Helper;

using AppHost = SybeNix.Main.AppHost.MainHost;

public static class ImmediateQuitter
{
    /// <summary>
    /// Quits the application immediately by killing the current process.
    /// </summary>
    /// <param name="parent">(Optional) Parent form.</param>
    public static void DoQuit(Form? parent)
    {
        // Use given parent form or global main form instead
        if (parent == null)
        {
            // Falls back to the host's active form; the result may still be null, which the
            // null-conditional close below tolerates.
            parent = AppHost.GetIntelligentActiveForm(null);
        }

        // Mark application as exiting.
        AppHost.Current.IsExiting = true;
        // Both flags are set before the kill so any code observing them during teardown sees the
        // exit as forced.
        AppHost.Current.ForcedApplicationExit = true;

        Process process = Process.GetCurrentProcess();
        // Process.Kill on the current process ends it here, so the Application.Exit and parent
        // close lines below are not reached in practice.
        process.Kill();

        // Exit immediately.
        Application.Exit();

        // Close parent form
        parent?.Close();
    }

    /// <summary>
    /// Does a hard restart of the application by starting a new process and killing the current process, thus loading all DLLs from scratch.
    /// </summary>
    /// <param name="parent">(Optional) Parent form.</param>
    public static void DoRestartHard(Form? parent)
    {
        // Use given parent form or global main form instead
        if (parent == null)
        {
            parent = AppHost.GetIntelligentActiveForm(null);
        }

        // Mark application as exiting.
        AppHost.Current.IsExiting = true;
        AppHost.Current.ForcedApplicationExit = true;

        // Start again.
        ProcessStartInfo info = new ProcessStartInfo(Application.ExecutablePath)
        {
            UseShellExecute = true
        };

        // The new instance must be started before this process is killed; after the kill nothing
        // further in this method runs.
        Process.Start(info);

        // Kill this process.
        Process process = Process.GetCurrentProcess();
        // Killing rather than exiting ensures the replacement process loads every DLL fresh
        // instead of sharing state with this one.
        process.Kill();

        // Exit immediately.
        Application.Exit();

        // Close parent form
        parent?.Close();
    }
}
