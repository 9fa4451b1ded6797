/*
 * Plain user record with SamName, Domain and an IsActive flag.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Users;

public sealed class UserInfoModel
{
    public string SamName { get; set; }

    public string Domain { get; set; }

    public bool IsActive { get; set; }
}
