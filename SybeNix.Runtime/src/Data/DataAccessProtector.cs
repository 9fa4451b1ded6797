/*
 * Runs a database action or function through ZspSimpleFileAccessProtector, using settings built
 * for the given project. The exception handler clears the project's caches and suppresses the
 * throw for an ArgumentException while CurrentRetryCount is zero or less. Every other case throws.
 */
using System;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.Data;

public static class DataAccessProtector
{
    /// <summary>
    /// Sperrt Datenbank-Zugriffe nach aussen ab.
    /// </summary>
    public static void Protect(Project project, Action action)
    {
        var info = getInfo(project);
        ZspSimpleFileAccessProtector.Protect(action, info);
    }

    /// <summary>
    /// Sperrt Datenbank-Zugriffe nach aussen ab.
    /// </summary>
    public static T ProtectFunc<T>(Project project, Func<T> func)
    {
        var info = getInfo(project);
        return ZspSimpleFileAccessProtector.Protect(func, info);
    }

    /// <summary>
    /// A new object is built on each call because HandleException captures the given project. It
    /// passes RetryCount 2 and SleepDelaySeconds 0, with garbage collection before sleep turned
    /// off.
    /// </summary>
    private static ZspSimpleFileAccessProtectorInformation getInfo(Project project)
    {
        return new ZspSimpleFileAccessProtectorInformation
        {
            RetryCount = 2,
            Use = true,
            SleepDelaySeconds = 0,
            DoGarbageCollectBeforeSleep = false,
            HandleException = doHandleException(project)
        };
    }

    private static ZspHandleExceptionDelegate doHandleException(Project project)
    {
        return hei =>
        {
            if (   (hei != null)
                && (hei.Exception is ArgumentException)
                && (hei.CurrentRetryCount <= 0))
            {
                LogCentral.Current.Info(hei.Exception, "First time getting exception while protecting database access. Clearing DB cache and trying again.");
                // Caches are cleared before WantThrow is set to false, so a following attempt does
                // not reuse the cached state that raised the exception.
                project.ClearAllCaches(true);
                hei.WantThrow = false;
            }
            else
            {
                hei.WantThrow = true;
            }
        };
    }
}
