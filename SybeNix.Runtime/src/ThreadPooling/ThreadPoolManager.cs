/*
 * Provides one process-wide ThreadPoolManagerImpl, which Lazy builds on first use in its default
 * thread-safe mode. Also provides a helper that wraps a post-execute callback into work-item
 * callback parameters.
 */
using System;

namespace SybeNix.Runtime.Code.ThreadPooling
{
	public static class ThreadPoolManager
	{
		static readonly Lazy<ThreadPoolManagerImpl> PrivateInstance = new Lazy<ThreadPoolManagerImpl>(() => new ThreadPoolManagerImpl());

		public static ThreadPoolManagerImpl Instance => PrivateInstance.Value;

		public static void CheckWantCancel() => Instance.CheckWantCancel();

		public static ThreadQueueWorkItemCallbackParameters MakePostExecuteCallback(ThreadQueuePostExecuteCallback postExecuteCallback) {
			return new ThreadQueueWorkItemCallbackParameters {
				PostExecute = postExecuteCallback
			};
		}
	}
}
