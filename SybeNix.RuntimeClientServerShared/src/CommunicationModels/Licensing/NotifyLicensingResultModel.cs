/*
 * Empty from-server reply; it adds no fields beyond its base model.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Licensing;

public sealed class NotifyLicensingResultModel : ClientServerCommunicationFromServerBaseModel
{
}
