/*
 * Callback taking ThreadQueueWorkItemCallbackParameters as its state argument.
 */
namespace SybeNix.Runtime.Code.ThreadPooling
{
	public delegate void ThreadQueueWorkItemCallback(ThreadQueueWorkItemCallbackParameters state);
}
