/*
 * Runs an action and retries after any exception, pausing two seconds between attempts. Every
 * failure is logged as a warning with the optional info text, and once the retries are used up the
 * last exception is rethrown wrapped.
 */
using System;
using System.Threading;
using Ralvenor.VoyagerLibrary.Logging;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class FileAccessProtector
    {
        const int DefaultRetryCount = 3;
        const int DefaultSleepDelaySeconds = 2;

        public static void Protect(Action action, string info = null)
        {
            int retryCount = 0;
            while (true)
                try
                {
                    action.Invoke();
                    return;
                }
                catch (Exception x)
                {
                    LogCentral.Current.LogWarn($"Fehler bei Dateioperation. ('{info}').", x);
                    // The post-increment lets failures with counts 0 to 3 retry, so the action
                    // runs at most five times with four pauses before the throw.
                    if (retryCount++ > DefaultRetryCount)
                        throw new Exception($"Fehler bei Datei-Operation, mehr als {DefaultRetryCount} mal probiert.", x);
                    LogCentral.Current.Info($"Fehler während Datei-Operation, {retryCount} mal probiert, schlafe für {DefaultSleepDelaySeconds} und probiere erneut.", x);
                    Thread.Sleep(TimeSpan.FromSeconds(DefaultSleepDelaySeconds));
                }
        }
    }
}
