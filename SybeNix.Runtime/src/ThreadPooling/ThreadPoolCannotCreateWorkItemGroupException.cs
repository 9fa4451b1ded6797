using System;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.ThreadPooling
{
    /// <summary>
    /// Exception to be thrown when cannot create a thread-pool work item group.
    /// </summary>
    [Serializable]
    public sealed class ThreadPoolCannotCreateWorkItemGroupException : Exception
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public ThreadPoolCannotCreateWorkItemGroupException(string message) : base(message)
        {
        }
    }
    //-----------------------------------
}
