/*
 * Server reply that carries one dashboard URL string on top of the shared result fields.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard
{
    public sealed class PrepareShowServerAdminDashboardResultModel : ClientServerCommunicationFromServerBaseModel
    {
        public string DashboardUrl { get; set; } = null!;
    }
}
