// Stand-in for ZetaShortPaths: retries an action that may fail for a while (locked files, network), written from the callers in this repository.
using System.Runtime.ExceptionServices;

namespace ZetaShortPaths;

public delegate void ZspHandleExceptionDelegate(ZspHandleExceptionInfo info);

public sealed class ZspHandleExceptionInfo(Exception exception, int currentRetryCount)
{
    /// <summary>
    /// A handler may replace the exception; the replacement is then thrown instead.
    /// </summary>
    public Exception Exception { get; set; } = exception;

    /// <summary>
    /// 0 on the first failure, 1 on the failure of the first retry, and so on.
    /// </summary>
    public int CurrentRetryCount { get; } = currentRetryCount;

    /// <summary>
    /// Set by a handler to stop retrying and throw at once.
    /// </summary>
    public bool WantThrow { get; set; }
}

public sealed class ZspSimpleFileAccessProtectorInformation
{
    public static ZspSimpleFileAccessProtectorInformation Default => new();

    /// <summary>
    /// False runs the action once, without any retry.
    /// </summary>
    public bool Use { get; set; } = true;

    public int RetryCount { get; set; } = 3;

    public int SleepDelaySeconds { get; set; } = 1;

    public bool DoGarbageCollectBeforeSleep { get; set; }

    public ZspHandleExceptionDelegate HandleException { get; set; }
}

/// <summary>
/// Thrown when all retries failed; the last exception is the inner exception.
/// </summary>
public sealed class ZspSimpleFileAccessProtectorException(string message, Exception innerException) : Exception(message, innerException)
{
    public static bool IsSimpleFileAccessProtectorException(Exception x) =>
        x != null && x.GetType().Name.EndsWith("SimpleFileAccessProtectorException", StringComparison.Ordinal);
}

public static class ZspSimpleFileAccessProtector
{
    private const string PassThroughKey = "ZspSimpleFileAccessProtector.PassThrough";

    /// <summary>
    /// A marked exception is thrown on at once, without retry and without calling the handler.
    /// </summary>
    public static void MarkAsPassThroughZspProtector(this Exception x) => x.Data[PassThroughKey] = true;

    public static void Protect(Action action, ZspSimpleFileAccessProtectorInformation info = null) =>
        Protect<object>(() =>
        {
            action();
            return null;
        }, info);

    public static T Protect<T>(Func<T> func, ZspSimpleFileAccessProtectorInformation info = null)
    {
        info ??= ZspSimpleFileAccessProtectorInformation.Default;
        if (!info.Use) return func();
        for (var retry = 0; ; retry++)
        {
            try
            {
                return func();
            }
            catch (Exception x)
            {
                checkRetry(x, retry, info);
            }
            Thread.Sleep(TimeSpan.FromSeconds(info.SleepDelaySeconds));
        }
    }

    public static async Task<T> ProtectAsync<T>(Func<Task<T>> func, ZspSimpleFileAccessProtectorInformation info, CancellationToken cancellationToken = default)
    {
        info ??= ZspSimpleFileAccessProtectorInformation.Default;
        if (!info.Use) return await func().ConfigureAwait(false);
        for (var retry = 0; ; retry++)
        {
            try
            {
                return await func().ConfigureAwait(false);
            }
            catch (Exception x) when (!cancellationToken.IsCancellationRequested)
            {
                checkRetry(x, retry, info);
            }
            await Task.Delay(TimeSpan.FromSeconds(info.SleepDelaySeconds), cancellationToken).ConfigureAwait(false);
        }
    }

    public static void DoGarbageCollect(bool waitForPendingFinalizers, bool collectAgain)
    {
        GC.Collect();
        if (waitForPendingFinalizers) GC.WaitForPendingFinalizers();
        if (collectAgain) GC.Collect();
    }

    // Returns when the action should be tried again, else throws.
    private static void checkRetry(Exception x, int retry, ZspSimpleFileAccessProtectorInformation info)
    {
        if (x.Data.Contains(PassThroughKey)) ExceptionDispatchInfo.Capture(x).Throw();

        var hei = new ZspHandleExceptionInfo(x, retry);
        info.HandleException?.Invoke(hei);
        var effective = hei.Exception ?? x;
        if (hei.WantThrow)
        {
            ExceptionDispatchInfo.Capture(effective).Throw();
        }
        if (retry >= info.RetryCount)
        {
            throw new ZspSimpleFileAccessProtectorException(
                $"The action failed {retry + 1} times; giving up. {effective.Message}", effective);
        }
        if (info.DoGarbageCollectBeforeSleep) DoGarbageCollect(true, true);
    }
}
