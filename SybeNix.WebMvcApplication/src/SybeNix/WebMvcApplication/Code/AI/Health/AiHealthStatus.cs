/*
 * AI health states numbered from 1, so a default 0 is neither Healthy nor Degraded.
 */
using Newtonsoft.Json;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Health
{
    public enum AiHealthStatus
    {
        Healthy = 1,
        Degraded = 2
    }
}
