/*
 * From-server reply with an AutoLoginProjectUserSamName and a ProjectUniqueID, both plain strings
 * that stay null when the sender leaves them unset.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInAutoCheckResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string AutoLoginProjectUserSamName { get; set; }

    public string ProjectUniqueID { get; set; }
}
