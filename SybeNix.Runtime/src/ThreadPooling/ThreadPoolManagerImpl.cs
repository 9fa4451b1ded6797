/*
 * Wraps one SmartThreadPool and a main work-item group in lazily created instances, sends
 * QueueWorkItem calls to the main group and keeps a list of further named groups. Three
 * interlocked flags (pool initialized, shutdown requested, cancel-all requested) decide whether
 * groups may be created or work queued. Creating the pool sets the first flag and clears the other
 * two, and doShutDown clears all three and drops the instances. After a shutdown, the constructor
 * or Start must install fresh Lazy wrappers through checkCreateInstances, and the first access to
 * the main group or ThreadPool then builds a new pool. Status reads combine SmartThreadPool
 * performance counters with the queue texts of every group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Amib.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Ralvenor.VoyagerLibrary.Core.Logging;

using VelbeLio;

using SybeNix.Runtime.Code.App;

namespace SybeNix.Runtime.Code.ThreadPooling
{
    //-----------------------------------

    /// <summary>
    /// The thread pool manager implementation.
    /// </summary>
    public sealed class ThreadPoolManagerImpl
    {
        //-----------------------------------

        private Lazy<SmartThreadPool> _threadPoolInstance;
        /// <summary>
        /// The factory can return null when the flags forbid a group, and Lazy caches that null.
        /// Only after doShutDown sets this field to null can checkCreateInstances install a wrapper
        /// that tries again.
        /// </summary>
        private Lazy<ThreadPoolWorkItemGroup> _mainThreadPoolGroupInstance;
        /// <summary>
        /// Groups made by CreateWorkItemGroup, kept in creation order. The list is read and changed
        /// only under _thisLock, and doShutDown cancels and clears every entry.
        /// </summary>
        private readonly List<ThreadPoolWorkItemGroup> _otherThreadPoolGroups = new();
        /// <summary>
        /// Guards the group list, the shutdown sequence and status reads. StatusInformation holds
        /// it while getQueueItemDescriptions enters it again on the same thread, which Lock allows
        /// because it supports recursive entry.
        /// </summary>
        private readonly Lock _thisLock = new();
        /// <summary>
        /// These three fields hold 0 or 1 and are only touched through Interlocked, so the bool
        /// properties below read and write them atomically without taking _thisLock.
        /// </summary>
        private long _wasStpInitialized;
        private long _wantCancelAll;
        private long _wantFinish;
        //-----------------------------------

        internal ThreadPoolManagerImpl()
        {
            LogCentral.Current.Info("[ZT-STP] ThreadPoolManagerImpl c'tor.");
            LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
            // Only the Lazy wrappers are made here. No pool exists and WasStpInitialized stays
            // false until something first reads ThreadPool or the main group.
            checkCreateInstances();
        }
        //-----------------------------------

        public ThreadPoolManagerStatusInformation StatusInformation
        {
            // Each counter is optional: if its category or counter cannot be opened, or the platform
            // has no performance counters, the field reports -1 instead of failing the whole status read.
            get
            {
                // The lock covers the whole read, so a concurrent doShutDown cannot clear the
                // group list while the queue texts are gathered.
                using var scope = _thisLock.EnterScope();
                PerformanceCounter pcActiveThreads = null;
                PerformanceCounter pcThreadsInUse = null;
                PerformanceCounter pcQueuedWorkItems = null;
                PerformanceCounter pcWorkItemsProcessed = null;
                PerformanceCounter pcWorkItemsGroups = null;

                try
                {
                    // The last argument opens the counter read-only, and the null instance name
                    // addresses a single-instance counter in the category.
                    pcActiveThreads = new PerformanceCounter("SmartThreadPool", "Active threads", null, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (PlatformNotSupportedException)
                {
                }
                try
                {
                    pcThreadsInUse = new PerformanceCounter("SmartThreadPool", "In use threads", null, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (PlatformNotSupportedException)
                {
                }
                try
                {
                    pcQueuedWorkItems = new PerformanceCounter("SmartThreadPool", "Work Items in queue", null, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (PlatformNotSupportedException)
                {
                }
                try
                {
                    pcWorkItemsProcessed = new PerformanceCounter("SmartThreadPool", "Work Items processed", null, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (PlatformNotSupportedException)
                {
                }
                try
                {
                    pcWorkItemsGroups = new PerformanceCounter("SmartThreadPool", "Work Items Groups", null, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (PlatformNotSupportedException)
                {
                }
                // NextValue returns a float, and the cast to int truncates it. The two text fields
                // come from the group helpers below.
                var result = new ThreadPoolManagerStatusInformation()
                {
                    NumberOfActiveThreads = pcActiveThreads == null ? -1 : (int)pcActiveThreads.NextValue(),
                    NumberOfThreadsInUse = pcThreadsInUse == null ? -1 : (int)pcThreadsInUse.NextValue(),
                    NumberOfQueuedWorkItems = pcQueuedWorkItems == null ? -1 : (int)pcQueuedWorkItems.NextValue(),
                    NumberOfCompletedWorkItems = pcWorkItemsProcessed == null ? -1 : (int)pcWorkItemsProcessed.NextValue(),
                    NumberOfWorkItemsGroups = pcWorkItemsGroups == null ? -1 : (int)pcWorkItemsGroups.NextValue(),
                    QueueEntryNames = getQueueItemDescriptions(),
                    QueueEntryLog = getQueueItemLog()
                };
                // The counters are opened anew on every read and disposed here once their values
                // are taken.
                pcActiveThreads?.Dispose();
                pcThreadsInUse?.Dispose();
                pcQueuedWorkItems?.Dispose();
                pcWorkItemsProcessed?.Dispose();
                pcWorkItemsGroups?.Dispose();
                return result;
            }
        }
        //-----------------------------------

        public event EventHandler<ExceptionOccurredEventArgs> ExceptionOccurred;
        public event EventHandler ThreadFunctionStarted;
        
        //-----------------------------------

        private bool WasStpInitialized
        {
            // A value of 1 stands for true. It is set by createThreadPoolInstance and cleared by
            // doShutDown.
            get { return Interlocked.Read(ref _wasStpInitialized) == 1; }
            set 
            {
                LogCentral.Current.Info($"[ZT-STP] Setting '{nameof(WasStpInitialized)}' to '{value}'.");
                LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                Interlocked.Exchange(ref _wasStpInitialized, (value) ? 1 : 0);
            }
        }
        //-----------------------------------

        public bool WantCancelAllForShutDown
        {
            // The getter is private, so outside code can only set the request. While it is true,
            // CanEnqueueWorkItems and CreateWorkItemGroup refuse, and CheckWantCancel throws.
            private get { return Interlocked.Read(ref _wantCancelAll) == 1; }
            set 
            {
                LogCentral.Current.Info($"[ZT-STP] Setting '{nameof(WantCancelAllForShutDown)}' to '{value}'.");
                LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                Interlocked.Exchange(ref _wantCancelAll, (value) ? 1 : 0);
            }
        }
        //-----------------------------------

        private bool WantShutDown
        {
            get { return Interlocked.Read(ref _wantFinish) == 1; }
            set 
            {
                LogCentral.Current.Info($"[ZT-STP] Setting '{nameof(WantShutDown)}' to '{value}'.");
                LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                Interlocked.Exchange(ref _wantFinish, (value) ? 1 : 0);
            }
        }
        //-----------------------------------

        public bool IsIdle
        {
            get
            {
                using var scope = _thisLock.EnterScope();
                // IsValueCreated is tested before Value, so asking whether the pool is idle never
                // creates a pool; an uncreated pool counts as idle. WaitForIdle(0) polls without
                // blocking.
                return _threadPoolInstance == null || !_threadPoolInstance.IsValueCreated || _threadPoolInstance.Value == null || _threadPoolInstance.Value.WaitForIdle(0);
            }
        }
        //-----------------------------------

        private SmartThreadPool createThreadPoolInstance()
        {
            LogCentral.Current.Info("[ZT-STP] Creating new thread pool instance.");
            LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
            // The pool runs with the default STPStartInfo settings.
            STPStartInfo stpStartInfo = new STPStartInfo();
            var thePool = new SmartThreadPool(stpStartInfo);
            // The flags are set before Start. This marks the pool usable and clears any shutdown
            // or cancel request left from an earlier run.
            WasStpInitialized = true;
            WantShutDown = false;
            WantCancelAllForShutDown = false;
            thePool.Start();
            return thePool;
        }
        //-----------------------------------

        private ThreadPoolWorkItemGroup createMainThreadPoolGroupInstance()
        {
            // While a shutdown or cancel-all is requested, no group is built. The null returned
            // then stays cached in the current Lazy.
            if (!this.WantShutDown && !this.WantCancelAllForShutDown)
            {
                // These checks do not create the pool, so reading ThreadPool below is the step
                // that forces createThreadPoolInstance to run when no pool exists yet.
                if (_threadPoolInstance == null || !_threadPoolInstance.IsValueCreated || _threadPoolInstance.Value == null)
                {
                    LogCentral.Current.Info("[ZT-STP] Must create ThreadPool instance.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                    var TheStmLock = this.ThreadPool; // Braucht es hier um Init-Zustand für WasStpInitialized herzustellen.
                    LogCentral.Current.Info($"[ZP-STP] ThreadPool erzeugt. '{TheStmLock}'.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                }
                // This is checked again after the forced creation, so the group is only built once
                // the pool factory has marked the pool initialized.
                if (WasStpInitialized)
                {
                    LogCentral.Current.Info("[ZT-STP] Creating main thread pool group instance.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                    // The group keeps a reference to this manager.
                    return new ThreadPoolWorkItemGroup(this, "Main thread pool group");
                }
                else
                {
                    LogCentral.Current.Info($"[ZT-STP] Cannot create main thread pool group, because STP not in the correct state. {nameof(WantShutDown)} = '{WantShutDown}', {nameof(WantCancelAllForShutDown)} = '{WantCancelAllForShutDown}', {nameof(WasStpInitialized)} = '{WasStpInitialized}'.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                    return null;
                }
            }
            LogCentral.Current.Info($"[ZT-STP] Cannot create main thread pool group, because STP not in the correct state. {nameof(WantShutDown)} = '{WantShutDown}', {nameof(WantCancelAllForShutDown)} = '{WantCancelAllForShutDown}', {nameof(WasStpInitialized)} = '{WasStpInitialized}'.");
            LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
            return null;
        }
        //-----------------------------------

        internal SmartThreadPool ThreadPool
        {
            // The first read runs createThreadPoolInstance. Lazy's default thread-safety mode
            // makes concurrent first readers run that factory once and share its result.
            get
            {
                return _threadPoolInstance.Value;
            }
        }
        //-----------------------------------

        private ThreadPoolWorkItemGroup mainThreadPoolGroup
        {
            get
            {
                // The field is null after doShutDown, so this yields null then instead of
                // throwing. The first read on a fresh wrapper runs
                // createMainThreadPoolGroupInstance, which creates the pool as well.
                return _mainThreadPoolGroupInstance?.Value;
            }
        }
        //-----------------------------------

        public int QueuedWorkItemSize
        {
            get
            {
                // Reports 0 when no main group exists. Reading the property can itself trigger
                // lazy creation of the group and pool.
                return mainThreadPoolGroup != null ? mainThreadPoolGroup.QueuedWorkItemSize : 0;
            }
        }
        //-----------------------------------

        internal bool CanEnqueueWorkItems
        {
            get
            {
                // Shutdown requests are tested before initialization, so the log names the
                // stronger reason when both apply.
                if (this.WantShutDown || this.WantCancelAllForShutDown)
                {
                    LogCentral.Current.Info($"[ZT-STP] Not queuing work item, because thread pool wants to finish. {nameof(WantShutDown)} = '{WantShutDown}', {nameof(WantCancelAllForShutDown)} = '{WantCancelAllForShutDown}'.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                    return false;
                }
                if (!WasStpInitialized)
                {
                    LogCentral.Current.Info("[ZT-STP] Not queuing work item, because thread pool is not yet initialized.");
                    LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
                    return false;
                }
                return true;
            }
        }
        //-----------------------------------

        public void CheckWantCancel()
        {
            // A cancel-all request wins outright. The per-work-item check is only consulted once
            // the pool is initialized, and either case unwinds the caller through
            // OperationCanceledException.
            bool wantCancel = WantCancelAllForShutDown;
            if (WasStpInitialized && !wantCancel)
            {
                wantCancel = AsynchronousCancelHelper.IsWorkItemCanceled();
            }
            if (wantCancel)
            {
                throw new OperationCanceledException();
            }
        }
        //-----------------------------------

        public ThreadPoolWorkItemGroup CreateWorkItemGroup(string groupName)
        {
            LogCentral.Current.LogInfo($"Received request to create work item group '{groupName}'.");

            // Returns null instead of throwing, so callers must check the result. For example,
            // right after construction no pool exists yet, so this returns null until the main
            // group or ThreadPool has been read once.
            if (this.WantShutDown || this.WantCancelAllForShutDown)
            {
                return null;
            }
            if (!WasStpInitialized)
            {
                return null;
            }
            // The group is built outside the lock, and only adding it to the shared list is
            // guarded.
            ThreadPoolWorkItemGroup groupResult = new(this, groupName);
            using (var scope = _thisLock.EnterScope())
            {
                _otherThreadPoolGroups.Add(groupResult);
            }
            return groupResult;
        }
        //-----------------------------------

        private string getQueueItemDescriptions()
        {
            // The main group's text comes first, then the other groups in creation order. A
            // missing main group adds null, which string.Join writes as an empty line.
            List<string> queueItemDescriptions = new List<string>();
            queueItemDescriptions.Add(mainThreadPoolGroup?.GetQueueItemDescriptions());
            using (var scope = _thisLock.EnterScope())
            {
                queueItemDescriptions.AddRange(from tpg in _otherThreadPoolGroups select tpg.GetQueueItemDescriptions());
            }
            return string.Join(Environment.NewLine, queueItemDescriptions.ToArray());
        }
        //-----------------------------------

        public void ClearQueueItemLog()
        {
            // The main group is cleared outside the lock, and the other groups are cleared under
            // it.
            mainThreadPoolGroup?.ClearQueueItemLog();
            using var scope = _thisLock.EnterScope();
            foreach (var tp in _otherThreadPoolGroups)
            {
                tp.ClearQueueItemLog();
            }
        }
        //-----------------------------------

        private string getQueueItemLog()
        {
            List<string> queueItemDescriptions = new List<string>();
            queueItemDescriptions.Add(mainThreadPoolGroup?.GetQueueItemLog());
            using (var scope = _thisLock.EnterScope())
            {
                queueItemDescriptions.AddRange(from tpg in _otherThreadPoolGroups select tpg.GetQueueItemLog());
            }
            // Reversing moves the other groups ahead of the main group, newest first. For example,
            // main, A, B is joined as B, A, main.
            queueItemDescriptions.Reverse();
            return string.Join(Environment.NewLine, queueItemDescriptions.ToArray());
        }
        //-----------------------------------

        public void QueueWorkItem(string description, ThreadQueueWorkItemCallback callback)
        {
            // All QueueWorkItem overloads do nothing when the main group is null, for example
            // during a shutdown. The first call can trigger creation of both group and pool.
            mainThreadPoolGroup?.QueueWorkItem(description, callback);
        }
        //-----------------------------------

        public void QueueWorkItem(string description, AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback)
        {
            // This overload passes no parameters and uses Normal priority.
            mainThreadPoolGroup?.QueueWorkItem(description, asynchronousMode, callback, null, ThreadQueueWorkItemPriority.Normal);
        }
        //-----------------------------------

        public void QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemPriority priority)
        {
            mainThreadPoolGroup?.QueueWorkItem(description, callback, priority);
        }
        //-----------------------------------

        public void QueueWorkItem(string description, AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters, ThreadQueueWorkItemPriority priority = ThreadQueueWorkItemPriority.Normal)
        {
            mainThreadPoolGroup?.QueueWorkItem(description, asynchronousMode, callback, parameters, priority);
        }
        //-----------------------------------

        public void WaitForFinished(IAsynchronousCancel cancel)
        {
            // The Lazy field is copied into a local so that the checks below test one instance
            // even if doShutDown replaces the field meanwhile.
            var pool = _threadPoolInstance;
            if (pool != null && pool.IsValueCreated && pool.Value != null)
            {
                LogCentral.Current.Info("[ZT-STP] Waiting for thread pool to finish all items…");
                if (cancel == null)
                {
                    // With no cancel source, this blocks until every group's queued work has run.
                    pool.Value.WaitForIdle(); // Warten auf die fertigstellung aller Job aus allen Gruppen.
                }
                else
                {
                    // The wait runs in one-second slices, and the field is re-read on each pass,
                    // so the loop ends once doShutDown has set it to null.
                    while (_threadPoolInstance != null && _threadPoolInstance.IsValueCreated && _threadPoolInstance.Value != null && !_threadPoolInstance.Value.WaitForIdle(1000)) // Warten auf die fertigstellung aller Job aus allen Gruppen.
                    {
                        // On cancellation, the pool is shut down with a 1000 ms delay before the
                        // cancel exception is thrown.
                        if (AsynchronousCancelHelper.Check(cancel))
                        {
                            doShutDown(true, TimeSpan.FromMilliseconds(1000));
                            AsynchronousCancelHelper.ThrowCancel();
                        }
                    }
                }
                LogCentral.Current.Info("[ZT-STP] …Successfully waited for thread pool to finish all items.");
            }
        }
        //-----------------------------------

        internal void Finish(IAsynchronousCancel cancel)
        {
            // Runs only when a pool has actually been created. Otherwise there is nothing to shut
            // down.
            var pool = _threadPoolInstance;
            if (pool != null && pool.IsValueCreated && pool.Value != null)
            {
                // Both flags are set first, so concurrent enqueue and group creation are refused
                // while the shutdown runs. doShutDown resets them afterwards.
                WantShutDown = true;
                WantCancelAllForShutDown = true;
                // A zero delay selects the parameterless Shutdown call.
                doShutDown(false, TimeSpan.Zero);
                // Called after doShutDown has cleared the pool field.
                WaitForFinished(cancel);
            }
        }
        //-----------------------------------

        private void doShutDown(bool forceAbort, TimeSpan delay)
        {
            LogCentral.Current.Info("[ZT-STP] Shutting down thread pool…");
            LogCentral.Current.Info("[ZT-STP] Stack trace: '" + Environment.StackTrace + "'.");
            using (var scope = _thisLock.EnterScope())
            {
                // The main group is cancelled only if it was already created, so shutting down
                // never triggers its lazy factory.
                var mainGroup = _mainThreadPoolGroupInstance;
                if (mainGroup != null && mainGroup.IsValueCreated)
                {
                    _mainThreadPoolGroupInstance.Value?.CancelAll(true);
                }
                foreach (var tp in _otherThreadPoolGroups)
                {
                    tp.CancelAll(true);
                }
                // A positive delay uses the timed Shutdown. TimeSpan.Zero or less falls through to
                // the parameterless overload.
                if (delay > TimeSpan.Zero)
                {
                    _threadPoolInstance?.Value.Shutdown(delay);
                }
                else
                {
                    _threadPoolInstance?.Value.Shutdown();
                }
                // All state is reset while the lock is held. WasStpInitialized becomes false, so
                // nothing can be queued until checkCreateInstances installs new wrappers and a
                // later access recreates the pool.
                _threadPoolInstance = null;
                WasStpInitialized = false;
                WantShutDown = false;
                WantCancelAllForShutDown = false;
                _mainThreadPoolGroupInstance = null;
                _otherThreadPoolGroups.Clear();
            }
            LogCentral.Current.Info("[ZT-STP] …Successfully shut down thread pool.");
        }
        //-----------------------------------

        public void Start()
        {
            if (_threadPoolInstance != null && _threadPoolInstance.IsValueCreated && _threadPoolInstance.Value != null)
            {
                _ = _threadPoolInstance.Value;
            }
            // Replaces whichever wrappers doShutDown cleared. The pool itself is still only built
            // on first access.
            checkCreateInstances();
        }
        //-----------------------------------

        private void checkCreateInstances()
        {
            // Only null fields are replaced. An existing wrapper, including one that cached a null
            // group, is kept.
            if (_threadPoolInstance == null)
            {
                _threadPoolInstance = new Lazy<SmartThreadPool>(createThreadPoolInstance);
            }
            if (_mainThreadPoolGroupInstance == null)
            {
                _mainThreadPoolGroupInstance = new Lazy<ThreadPoolWorkItemGroup>(createMainThreadPoolGroupInstance);
            }
        }
        //-----------------------------------

        internal void NotifyAboutException(Exception x)
        {
            // Raised on the calling thread. Without subscribers, nothing happens.
            ExceptionOccurred?.Invoke(this, new ExceptionOccurredEventArgs(x));
        }
        //-----------------------------------

        internal void NotifyThreadFunctionStarted()
        {
            // Raised on the calling thread. Without subscribers, nothing happens.
            ThreadFunctionStarted?.Invoke(this, EventArgs.Empty);
        }
        //-----------------------------------
    }
    //-----------------------------------
}
