/*
 * Saves requirement review runs and reads them back by execution id or as the latest for a
 * requirement.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

public interface IRequirementReviewRunStore
{
    Task SaveAsync(RequirementReviewRunBinding binding, CancellationToken cancellationToken);
    Task<RequirementReviewRunBinding?> GetAsync(Guid executionId, string projectReference, string userReference, CancellationToken cancellationToken);
    Task<RequirementReviewRunBinding?> GetLatestAsync(int requirementId, string projectReference, string userReference, CancellationToken cancellationToken);
}
