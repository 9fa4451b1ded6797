/*
 * Throttles forced full garbage collections to at most one start per fifteen seconds across all
 * threads, and defines the settings handed to StoreOrderPosition on integer- and double-positioned
 * items. OrderPositionStoreInformation carries those settings, and its extension methods return
 * altered copies instead of changing the instance they receive.
 */
namespace VelbeLio
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public static class GCHelper
    {
        /// <summary>
        /// Guards only the timestamp check and update; the collection itself runs after the lock is
        /// released, so callers are not held in line while it runs.
        /// </summary>
        private static readonly Lock CollectLock = new();
        private static DateTime _lastCollectionUtc = DateTime.MinValue;

        public static void FullCollect(bool waitForPendingFinalizers = true)
        {
            using (CollectLock.EnterScope())
            {
                // to not stress the GC too much when called from many threads...
                if ((DateTime.UtcNow - _lastCollectionUtc).TotalSeconds < 15.0)
                {
                    // A throttled call returns at once and does not wait for finalizers either,
                    // even when asked to.
                    return;
                }

                // The stamp is set before collecting, so calls arriving while this collection runs
                // are also skipped. Example: collections start at t=0 and t=16, while a call at
                // t=10 returns early; MinValue lets the first call through.
                _lastCollectionUtc = DateTime.UtcNow;
            }

            // Non-blocking and non-compacting; Optimized mode lets the runtime decide whether a
            // collection is worthwhile at all.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized, false, false);
            if (waitForPendingFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }
        }
    }

    public sealed class OrderPositionStoreInformation
    {
        public object? ThreadPoolManager { get; set; }
        public object? PostExecuteCallback { get; set; }
        public AsynchronousMode AsynchronousMode { get; set; }
        public object? UserValue { get; set; }
    }

    public static class OrderPositionStoreInformationExtensions
    {
        /// <summary>
        /// Shallow copy: the reference-typed properties still point at the same objects as the
        /// source.
        /// </summary>
        private static OrderPositionStoreInformation Clone(this OrderPositionStoreInformation information)
        {
            return new OrderPositionStoreInformation
            {
                ThreadPoolManager = information.ThreadPoolManager,
                PostExecuteCallback = information.PostExecuteCallback,
                AsynchronousMode = information.AsynchronousMode,
                UserValue = information.UserValue
            };
        }

        public static OrderPositionStoreInformation CloneSetPostExecuteCallback(this OrderPositionStoreInformation information, object? postExecuteCallback)
        {
            var value = Clone(information);
            value.PostExecuteCallback = postExecuteCallback;
            return value;
        }

        public static OrderPositionStoreInformation CloneSetUserValue(this OrderPositionStoreInformation information, object? userValue)
        {
            var value = Clone(information);
            value.UserValue = userValue;
            return value;
        }

        /// <summary>
        /// userValue defaults to null, so leaving it out clears any user value on the copy.
        /// </summary>
        public static OrderPositionStoreInformation CloneSetAsynchronousMode(this OrderPositionStoreInformation information, AsynchronousMode asynchronousMode, object? userValue = null)
        {
            var value = Clone(information);
            value.AsynchronousMode = asynchronousMode;
            value.UserValue = userValue;
            return value;
        }
    }

    /// <summary>
    /// Members after Decide take implicit values counting up from 3, so NonBlocking is 3 and
    /// WaitUntilFinished is 22; inserting or reordering a member shifts every later number.
    /// </summary>
    public enum AsynchronousMode
    {
        Synchronous = 0,
        Asynchronous = 1,
        Decide = 2,

        /// <summary>
        /// The desktop client's further non-blocking modes: callers take every mode above
        /// Synchronous and not above WaitUntilFinished as asynchronous, and the thread pool runs
        /// them like Decide. The blocking names are the static aliases of Synchronous (EnumNames.cs).
        /// </summary>
        NonBlocking,
        QueueOnSameThread,
        AsyncForEverybody,
        Background,
        BackgroundCurrentThreadPool,
        ThreadPool,
        NormalAsync,
        NormalPriority,
        Automatic,
        AutoDetect,
        MayBeAsynchronous,
        EnsureAsyncIfOnUiThread,
        Asynchronous_NoExpandState,
        Deferred,
        FireAndForget,
        AsyncItself,
        AlwaysAsynchronous,
        DifferentThreadNoProgressDialogSynchTreeNodeOperations,
        DifferentThreadWithProgressDialogSynchTreeNodeOperations,

        /// <summary>Asynchronous, with the caller waiting for the result: the last of the non-blocking modes.</summary>
        WaitUntilFinished
    }

    public interface IOrderPosition
    {
        int OrderPosition { get; set; }

        void StoreOrderPosition(OrderPositionStoreInformation storeInformation);
    }

    public interface IOrderPositionFloat
    {
        /// <summary>
        /// Same contract as IOrderPosition, but with a double position.
        /// </summary>
        double OrderPosition { get; set; }

        void StoreOrderPosition(OrderPositionStoreInformation storeInformation);
    }

    public interface IThreadPool
    {
        void QueueUserWorkItem(string description, WaitCallback waitCallback);
    }
}
