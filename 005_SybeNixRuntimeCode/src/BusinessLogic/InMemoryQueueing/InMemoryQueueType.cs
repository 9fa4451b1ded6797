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
        HandleUriSchemeCall
    }
}
