/*
 * To-server licensing notice pairing a LicensingNotifyInfoMode value with a Pcid string, adding
 * nothing else to its base.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Licensing;

public sealed class NotifyLicensingInfoModel : ClientServerCommunicationToServerBaseModel
{
    public LicensingNotifyInfoMode Mode { get; set; }

    public string Pcid { get; set; }
}
