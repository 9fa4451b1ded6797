/*
 * Throws AppOfflineExitException when an App_Offline.htm file sits in the folder of the executing
 * assembly, so callers can stop their work as soon as that marker appears. It checks the optional
 * cancellation token first.
 */
using System.Reflection;

namespace QuickUploader.RuntimeBase.Sys.SchedulerAppOffline;

[Serializable]
internal class AppOfflineExitException : Exception
{
    public AppOfflineExitException()
    {
    }

    public AppOfflineExitException(string message) : base(message)
    {
    }

    public AppOfflineExitException(string message, Exception inner) : base(message, inner)
    {
    }
}

internal static class SchedulerAppOfflineHelper
{
    public static void CheckThrowExitAppOffline(CancellationToken? cancellationToken = null)
    {
        // A null token skips this check. A cancelled token throws OperationCanceledException
        // before the disk is touched.
        cancellationToken?.ThrowIfCancellationRequested();

        string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // If the assembly location gives no directory, the bare file name is used, which
        // File.Exists resolves against the current working directory.
        string appOfflineFile = Path.Combine(appDir ?? string.Empty, "App_Offline.htm");
        if (File.Exists(appOfflineFile))
        {
            throw new AppOfflineExitException($"App_Offline.htm found in folder '{appDir}'. Must exit immediately.");
        }
    }
}
