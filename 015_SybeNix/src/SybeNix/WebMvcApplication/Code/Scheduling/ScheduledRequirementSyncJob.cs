using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

/// <summary>
/// Has no members, so it does nothing beyond taking its constructor arguments.
/// </summary>
internal sealed class ScheduledRequirementSyncJob( AdminAppManager manager, DemoAiBudgetOptions demo, ScheduledJobStore store, ILogger<ScheduledRequirementSyncJob> logger ) {
}
