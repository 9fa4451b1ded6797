/*
 * Declares ErrorContinueMode with three members, forward, ignore and retry, and four event
 * delegates that share the sender-and-args shape, each with its own args type.
 */
using System;
using System.Data.Common;
using System.Collections.Concurrent;

namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    public enum ErrorContinueMode
    {
        ForwardError,
        IgnoreError,
        Retry
    }

    public delegate void RowUpdatingErrorOccursEvent(Object sender, RowUpdatingErrorOccursEventArgs args);
    public delegate void RowUpdatedErrorOccurredEvent(Object sender, RowUpdatedErrorOccurredEventArgs args);
    public delegate void UpdateErrorOccurredEvent(Object sender, UpdateErrorOccurredEventArgs args);
    public delegate void QueryErrorOccurredEvent(Object sender, QueryErrorOccurredEventArgs args);    
}
