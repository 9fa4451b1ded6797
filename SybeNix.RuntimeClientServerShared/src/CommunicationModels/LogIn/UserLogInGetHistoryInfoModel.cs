/*
 * Empty to-server request; it declares no fields beyond its base model.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInGetHistoryInfoModel : ClientServerCommunicationToServerBaseModel
{
}
