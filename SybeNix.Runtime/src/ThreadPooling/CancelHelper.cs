using System;
using System.ComponentModel;
using System.Security.Principal;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.ThreadPooling
{
    /// <summary>
    /// Helper for cancelling in threads and the begin-invoke-prozdure
    /// </summary>
    public static class CancelHelper
    {
        //----------------------------------------------

        /// <summary>
        /// Prüft, ob in der Fehlerkette ein "OperationCanceledException" enthalten ist
        /// </summary>
        public static bool IsOperationCanceledException(this Exception x)
        {
            // Checked before the loop so that a direct OperationCanceledException returns without
            // walking the chain; the loop would also find it as its first step.
            if (x is OperationCanceledException)
                return true;
            // Walks the InnerException chain until null, so a cancellation wrapped in other
            // exceptions still counts. A null argument returns false.
            while (x != null)
            {
                if (x is OperationCanceledException)
                    return true;
                x = x.InnerException;
            }
            return false;
        }
        //----------------------------------------------

        // Prüft, ob Abgebrochen werden muß und wirft eine entsprecherne Exception
        public static void CheckThrowCancel(this Cancelable cancelable, object userState = null)
        {
            // A null delegate means cancellation is never requested, so this returns without
            // throwing.
            if (cancelable != null)
            {
                if (cancelable(userState) == CancelMode.Cancel)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        // Prüft, ob Abgebrochen werden muß und wirft eine entsprecherne Exception
        public static void CheckThrowCancel(this BackgroundWorker bw)
        {
            // A worker that is not busy is never treated as cancelled, even when
            // CancellationPending is still set.
            if (bw != null && bw.IsBusy)
            {
                if (bw.CancellationPending)
                    throw new OperationCanceledException();
            }
        }
        //----------------------------------------------

        // Liefert ein Cancelable, das den Abbruchwunsch des BackgroundWorkers meldet
        public static Cancelable ToCancelable(this BackgroundWorker bw)
        {
            // The delegate captures bw and reads CancellationPending on each call. It ignores the
            // user state argument.
            return new Cancelable((o) =>
            {
                return bw.CancellationPending ? CancelMode.Cancel : CancelMode.Continue;
            });
        }
        //----------------------------------------------
    }
    //----------------------------------------------
}
