using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing
{
    public enum InMemoryQueueType
    {
        [LocalizableDescription("SR_QueueType_UpdateGui", typeof(Resources))]
        UpdateGui,

        /// <summary>
        /// Has no description, so it is not shown to the user.
        /// </summary>
        HandleUriSchemeCall,

        // The names the desktop client's tree queues under: state images go with the GUI updates,
        // IPC commands with the URI scheme calls; the tree's additional column data has its own queue.
        StateImage = UpdateGui,
        IpcCommands = HandleUriSchemeCall,
        NodeLeftTree = 2
    }
}
