/*
 * From-server login reply; LogInSuccess defaults to false and ProjectUserID to 0 when unset, and
 * RememberedLoginToken has the same name as the field UserLogInAutoCheckInfoModel sends.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInResultModel : ClientServerCommunicationFromServerBaseModel
{
    public bool LogInSuccess { get; set; }

    public string RememberedLoginToken { get; set; }

    public string AdditionalRemarks { get; set; }

    public string ProjectUserSamName { get; set; }

    public int ProjectUserID { get; set; }

    public string ProjectUniqueID { get; set; }
}
