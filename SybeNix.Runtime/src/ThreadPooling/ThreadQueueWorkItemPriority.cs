/*
 * Work item priorities in increasing order, from Lowest 0 to Highest 4.
 */
namespace SybeNix.Runtime.Code.ThreadPooling
{
	public enum ThreadQueueWorkItemPriority
	{
		Lowest = 0,
		BelowNormal = 1,
		Normal = 2,
		AboveNormal = 3,
		Highest = 4
	}
}
