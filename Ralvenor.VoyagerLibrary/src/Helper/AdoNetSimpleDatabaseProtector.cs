/*
 * Runs a caller-supplied action and can retry it after failures. Each exception is traced and
 * counted, then followed by an optional garbage collection and a sleep before the next attempt.
 * Once the retry limit is exceeded, the last exception is wrapped and thrown. When no settings
 * object is passed, a default one is created, so its Use flag decides whether retrying happens at
 * all.
 */
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Properties;

namespace Ralvenor.VoyagerLibrary.Core.Data.Helper
{
    public static class AdoNetSimpleDatabaseProtector
    {
        public static void Protect(System.Action action, AdoNetSimpleDatabaseProtectorInformation info = null)
        {
            if (info == null)
            {
                info = new AdoNetSimpleDatabaseProtectorInformation();
            }

            // When Use is false, the action runs once and any exception propagates unwrapped.
            if (info.Use)
            {
                int tried = 0;
                while (true)
                {
                    try
                    {
                        // A null action counts as success and returns at once.
                        action?.Invoke();
                        return;
                    }
                    catch (System.Exception e)
                    {
                        Trace.TraceWarning("Error during database operation. ('" + info.Info + "').", e);
                        // Pre-increment: the check sees the count including this failure, so with
                        // RetryCount 3 the action runs four times before throwing.
                        if (++tried > info.RetryCount)
                        {
                            // The failing exception is kept as the inner exception; with
                            // RetryCount 0 the first failure throws.
                            throw new ZenviBexDataException(string.Format(Resources.TriedTooOften, info.RetryCount), e);
                        }

                        if (info.DoGarbageCollectBeforeSleep)
                        {
                            Trace.TraceInformation($"Error '{e}' during database operation, tried {tried} times, doing a garbage collect now.");
                            System.GC.Collect();
                        }

                        Trace.TraceInformation($"Error '{e}' during database operation, tried {tried} times, sleeping for {info.SleepDelaySeconds} seconds and retry again.");
                        // This blocks the calling thread between attempts; a delay of 0 retries
                        // without waiting.
                        System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(info.SleepDelaySeconds));
                    }
                }
            }
            else
            {
                action?.Invoke();
            }
        }
    }
}
