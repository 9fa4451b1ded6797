/*
 * Empty from-server reply type; anything it carries comes from its base model.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;

public sealed class EMailSendResultModel : ClientServerCommunicationFromServerBaseModel
{
}
