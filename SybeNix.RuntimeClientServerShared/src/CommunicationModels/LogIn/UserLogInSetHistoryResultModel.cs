/*
 * Empty from-server reply; only its base model contributes any data.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInSetHistoryResultModel : ClientServerCommunicationFromServerBaseModel
{
}
