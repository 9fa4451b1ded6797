/*
 * Saves test generation runs and reads them by execution id or as the latest for a requirement.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;

public interface IRequirementTestGenerationRunStore
{
    Task SaveAsync(RequirementTestGenerationRunBinding binding, CancellationToken cancellationToken);
    Task<RequirementTestGenerationRunBinding?> GetAsync(Guid executionId, string projectReference, string userReference, CancellationToken cancellationToken);
    Task<RequirementTestGenerationRunBinding?> GetLatestAsync(int requirementId, string projectReference, string userReference, CancellationToken cancellationToken);
}
