/*
 * Appends and lists review feedback for a requirement review execution, scoped by project and
 * user.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence
{
    public interface IRequirementReviewFeedbackStore
    {
        /// <summary>
        /// The entry is passed whole without separate scope arguments, and a bool reports the
        /// result.
        /// </summary>
        Task<bool> AppendAsync(RequirementReviewFeedbackEntry entry, CancellationToken cancellationToken);

        Task<IReadOnlyList<RequirementReviewFeedbackEntry>> ListAsync(
            Guid executionId,
            string projectReference,
            string userReference,
            CancellationToken cancellationToken);
    }

    public enum RequirementReviewFeedbackDecision
    {
        Accepted = 1,
        Rejected = 2,
        Commented = 3,
    }
}
