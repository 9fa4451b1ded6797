/*
 * Holds a Monitor lock on a given object for the lifetime of a guard instance, meant for a using
 * block: the constructor enters the lock and records the entering thread, and Dispose, or the
 * finalizer if Dispose was never called, exits it through doDispose. Both exit paths trace the
 * current and the initial thread and append a warning when they differ. The _lockObject field is
 * the shared state: once doDispose clears it, every later Dispose or finalizer call returns early,
 * so each guard exits its lock at most once.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// Guards a property and ensures exclusive access via lock.
    /// </summary>
    public class AdoNetLockGuard : IDisposable
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetLockGuard"/> class.
        /// </summary>
        /// <param name="lockObject">
        /// Object to lock.
        /// </param>
        public AdoNetLockGuard(object lockObject)
        {
            // A null lock object yields a guard that locks nothing; its Dispose and finalizer then
            // return at their null checks.
            if (lockObject != null)
            {
                this._lockObject = lockObject;
                // Blocks until the lock is free; Monitor is reentrant, so a thread holding this
                // object can nest guards, and each guard's exit releases one entry.
                Monitor.Enter(this._lockObject);
                Trace.TraceInformation(
                    "[LockGuard] Entering locking for lock with hash '{0}', from thread #{1} ('{2}').",
                    this._lockObject.GetHashCode(),
                    Environment.CurrentManagedThreadId,
                    Thread.CurrentThread.Name);
                // Captured after entering, so these identify the thread that owns the lock; they
                // are used only in trace messages, to compare against the thread that later exits.
                _initialManagedThreadID = Environment.CurrentManagedThreadId;
                _initialThreadName = Thread.CurrentThread.Name;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Releases the lock and all related resources.
        /// </summary>
        public void Dispose()
        {
            // Covers both a guard built with null and a second Dispose after doDispose cleared the
            // field.
            if (this._lockObject == null)
            {
                return;
            }

            Trace.TraceInformation(
                "[LockGuard] Disposing for lock with hash '{0}', from thread #{1} ('{2}'). Initial thread was #{3} ('{4}').{5}",
                this._lockObject?.GetHashCode(),
                Environment.CurrentManagedThreadId,
                Thread.CurrentThread.Name,
                _initialManagedThreadID,
                _initialThreadName,
                Environment.CurrentManagedThreadId == _initialManagedThreadID
                    ? string.Empty
                    : " WARNING! Threads do NOT match!");
            // Called before releasing so the finalizer cannot attempt a second exit on a guard
            // that was disposed.
            GC.SuppressFinalize(this);
            this.doDispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Finalizes an instance of the <see cref="AdoNetLockGuard"/> class.
        /// Releases all resources of this instance.
        /// </summary>
        ~AdoNetLockGuard()
        {
            // The finalizer runs on the garbage collector's finalizer thread, so the thread
            // comparison in the trace below can differ from the owning thread.
            if (this._lockObject == null)
            {
                return;
            }

            Trace.TraceInformation(
                "[LockGuard] Destructing for lock with hash '{0}', from thread #{1} ('{2}'). Initial thread was #{3} ('{4}').{5}",
                this._lockObject?.GetHashCode(),
                Environment.CurrentManagedThreadId,
                Thread.CurrentThread.Name,
                _initialManagedThreadID,
                _initialThreadName,
                Environment.CurrentManagedThreadId == _initialManagedThreadID
                    ? string.Empty
                    : " WARNING! Threads do NOT match!");
            this.doDispose();
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        private void doDispose()
        {
            try
            {
                if (this._lockObject != null)
                {
                    // Throws SynchronizationLockException when the calling thread does not own the
                    // lock, for example when another thread disposes the guard.
                    Monitor.Exit(this._lockObject);
                    Trace.TraceInformation(
                        "[LockGuard] Exiting locking for lock with hash '{0}', from thread #{1} ('{2}'). Initial thread was #{3} ('{4}').{5}",
                        this._lockObject.GetHashCode(),
                        Environment.CurrentManagedThreadId,
                        Thread.CurrentThread.Name,
                        _initialManagedThreadID,
                        _initialThreadName,
                        Environment.CurrentManagedThreadId == _initialManagedThreadID
                            ? string.Empty
                            : " WARNING! Threads do NOT match!");
                }
            }
            catch (SynchronizationLockException e)
            {
                // The exception is only traced and not rethrown, so Dispose and the finalizer do
                // not fail when the exit is rejected.
                Trace.TraceInformation(
                    "[LockGuard] Ignoring LOCK EXCEPTION \"{6}\" for lock with hash '{0}', from thread #{1} ('{2}'). Initial thread was #{3} ('{4}').{5}",
                    this._lockObject?.GetHashCode(),
                    Environment.CurrentManagedThreadId,
                    Thread.CurrentThread.Name,
                    _initialManagedThreadID,
                    _initialThreadName,
                    Environment.CurrentManagedThreadId == _initialManagedThreadID
                        ? string.Empty
                        : " WARNING! Threads do NOT match!",
                    e);
            }
            // Runs whether or not the exit succeeded, which makes any later Dispose or finalizer
            // call a no-op.
            this._lockObject = null;
        }

        #endregion

        #region Fields
        /// <summary>
        /// The managed thread ID used while this instance was instantiated.
        /// </summary>
        private readonly int _initialManagedThreadID;

        /// <summary>
        /// The name of the thread used while this instance was instantiated.
        /// </summary>
        private readonly string _initialThreadName;

        /// <summary>
        /// The object to lock.
        /// </summary>
        private object _lockObject;

        #endregion
    }
}
