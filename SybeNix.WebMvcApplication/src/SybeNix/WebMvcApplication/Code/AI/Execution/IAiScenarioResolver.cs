/*
 * Resolves a scenario id, with an optional requested profile id, into a scenario resolution for a
 * request context.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
    public interface IAiScenarioResolver
    {
        Task<AiScenarioResolution> ResolveAsync(string scenarioId, string? requestedProfileId, AiRequestContext context, CancellationToken cancellationToken);
    }
}
