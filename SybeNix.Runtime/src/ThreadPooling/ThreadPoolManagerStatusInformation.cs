using VelbeLio;

namespace SybeNix.Runtime.Code.ThreadPooling
{
    //-----------------------------------

    /// <summary>
    /// Contains performance related information about the thread-pool. 
    /// </summary>
    public sealed class ThreadPoolManagerStatusInformation
    {
        /// <summary>
        /// The number of active threads.
        /// </summary>
        public int NumberOfActiveThreads
        {
            // Holds -1 when the performance counter could not be opened.
            get;
            set;
        }
        /// <summary>
        /// The number of threads in use.
        /// </summary>
        public int NumberOfThreadsInUse
        {
            // Holds -1 when the counter is unavailable.
            get;
            set;
        }
        /// <summary>
        /// The number of work items which are queued.
        /// </summary>
        public int NumberOfQueuedWorkItems
        {
            // Holds -1 when the counter is unavailable. This is a pool-wide counter value, unlike
            // QueuedWorkItemSize on the manager.
            get;
            set;
        }
        /// <summary>
        /// The number of work items which are completed.
        /// </summary>
        public int NumberOfCompletedWorkItems
        {
            // Holds -1 when the counter is unavailable.
            get;
            set;
        }
        /// <summary>
        /// The number of work items groups in the system.
        /// </summary>
        public int NumberOfWorkItemsGroups
        {
            // Holds -1 when the counter is unavailable.
            get;
            set;
        }
        /// <summary>
        /// The list of the queued work items entry names.
        /// </summary>
        public string QueueEntryNames
        {
            // Holds each group's descriptions joined by newlines, with the main group first.
            get;
            set;
        }
        /// <summary>
        /// The list of the queued work items entry names new to old.
        /// </summary>
        public string QueueEntryLog
        {
            // Holds the groups' logs in reversed group order, so the main group's log comes last.
            get;
            set;
        }
    }
    //-----------------------------------
}
