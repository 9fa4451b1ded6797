/*
 * Reply with no fields of its own; success, error text and session come from the base.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    public sealed class DeleteAttachmentResultModel : ClientServerCommunicationFromServerBaseModel
    {
    }
}
