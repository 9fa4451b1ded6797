using System;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.ThreadPooling
{
    /// <summary>
    /// Exception to be thrown when the thread-pool has not yet been initialized.
    /// </summary>
    [Serializable]
    public sealed class ThreadPoolNotInitializedException : Exception
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public ThreadPoolNotInitializedException() : this(Resources.ThreadPoolNotInitializedException_ThreadPoolNotInitializedException_The_thread_pool_has_not_yet_been_initialized_)
        {
        }
        /// <summary>
        /// Construtor
        /// </summary>
        public ThreadPoolNotInitializedException(string message) : base(message)
        {
        }
        /// <summary>
        /// Construtor
        /// </summary>
        public ThreadPoolNotInitializedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
