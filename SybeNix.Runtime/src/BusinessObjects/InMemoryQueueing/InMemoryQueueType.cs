using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.InMemoryQueueing
{
	/// <summary>
	/// Types of in-memory queues.
	/// </summary>
	public enum InMemoryQueueType
	{
		/// <summary>
		/// Updates the GUI.
		/// </summary>
		[LocalizableDescription("SR_QueueType_UpdateGui", typeof(Resources))]
		UpdateGui = 0
	}
}
