/*
 * Empty to-server request whose type alone, plus base-model fields, signals the request.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard;

public sealed class PrepareShowServerAdminDashboardInfoModel : ClientServerCommunicationToServerBaseModel
{
}
