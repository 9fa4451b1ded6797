/*
 * Callback taking ThreadQueuePostExecuteCallbackParameters as its state argument.
 */
namespace SybeNix.Runtime.Code.ThreadPooling
{
	public delegate void ThreadQueuePostExecuteCallback(ThreadQueuePostExecuteCallbackParameters state);
}
