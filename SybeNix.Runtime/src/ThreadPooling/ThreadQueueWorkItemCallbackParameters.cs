/*
 * Property holders for thread queue work items. One carries the outcome of a run to a post-execute
 * callback; the other carries that callback, its tag and a caller tag.
 */
using System;


namespace SybeNix.Runtime.Code.ThreadPooling {

    public class ThreadQueuePostExecuteCallbackParameters {
        /// <summary>
        /// The outcome properties have internal setters, so only this assembly fills them, while
        /// Tag stays writable by any caller.
        /// </summary>
        public bool IsCompleted { get; internal set; }
        public bool IsCanceled { get; internal set; }
        public object State { get; internal set; }
        public object Result { get; internal set; }
        public object Exception { get; internal set; }
        public object Tag { get; set; }

        public string Description { get; internal set; }
    }

    public class ThreadQueueWorkItemCallbackParameters {
        internal WantCancelThreadQueueWorkItemAction InternalWantCancelAction {
            set { }
        }

        public object PostExecuteTag { get; set; }

        public ThreadQueuePostExecuteCallback PostExecute { get; set; }

        public object Tag { get; set; }
    }


}
