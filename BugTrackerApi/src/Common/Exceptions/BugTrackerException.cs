using System;

namespace BugTrackerApi.Common.Exceptions
{
    /// <summary>
    /// Kinds of bug tracker failures callers tell apart.
    /// </summary>
    public enum ErrorType
    {
        General,
        DataNotFound
    }

    /// <summary>
    /// A bug tracker failure with its kind; DataNotFound means the tracker lacks the requested data
    /// (e.g. a project or list that is not configured there).
    /// </summary>
    public class BugTrackerException : Exception
    {
        public BugTrackerException(ErrorType errorType, string message, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorType = errorType;
        }

        public ErrorType ErrorType { get; }
    }
}
