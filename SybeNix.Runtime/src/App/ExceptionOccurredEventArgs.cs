/*
 * Event data that hands one exception, set once on construction, to an event's handlers.
 */
using System;

namespace SybeNix.Runtime.Code.App
{
    public class ExceptionOccurredEventArgs : EventArgs
    {
        public ExceptionOccurredEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
