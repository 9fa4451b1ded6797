/*
 * Wraps an optional logging delegate so that callers can log without checking it for null.
 */
using BugTrackerApi.Common;

namespace BugTrackerApi.Internals;

internal class LoggingHelper
{
    private readonly LoggingDelegate? _logging;

    public LoggingHelper(
        LoggingDelegate? logging        
        )
    {
        _logging = logging;
    }

    public void Log(
        string text,
        string kind)
    {
        // Nothing is logged if there is no delegate or the text is null or empty.
        if (_logging != null &&
            !string.IsNullOrEmpty(text))
        {
            _logging.Invoke(text, kind);
        }
    }
}
