/*
 * Two parameterless delegates, each returning a bool about wanting cancellation.
 */
namespace SybeNix.Runtime.Code.ThreadPooling
{
	public delegate bool WantCancelDelegate();
	public delegate bool WantCancelThreadQueueWorkItemAction();
}
