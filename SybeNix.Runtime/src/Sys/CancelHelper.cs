/*
 * Helpers for cooperative cancellation: they detect a cancel anywhere in an exception chain, and
 * throw OperationCanceledException when a callback or BackgroundWorker asks to stop.
 */
using System;
using System.ComponentModel;
using Zeta.EnterpriseLibrary.Common.IO;

namespace SybeNix.Runtime.Code.Sys
{
    public static class CancelHelper
    {
        public static bool IsOperationCanceledException(Exception x)
        {
            if (x == null)
                return false;
            if (x is OperationCanceledException)
                return true;
            // Follows the InnerException chain, so a cancellation wrapped inside another exception
            // still counts.
            x = x.InnerException;
            while (x != null)
            {
                if (x is OperationCanceledException)
                    return true;
                x = x.InnerException;
            }
            return false;
        }

        public static void CheckThrowCancel(Cancelable cancelable, object userState = null)
        {
            if (cancelable != null && CancelMode.Cancel == cancelable(userState))
                throw new OperationCanceledException();
        }

        public static void CheckThrowCancel(BackgroundWorker bw)
        {
            // A worker that is not running never throws here, even if cancellation was requested
            // earlier.
            if (bw != null && bw.IsBusy)
            {
                if (bw.CancellationPending)
                    throw new OperationCanceledException();
            }
        }
    }
}
