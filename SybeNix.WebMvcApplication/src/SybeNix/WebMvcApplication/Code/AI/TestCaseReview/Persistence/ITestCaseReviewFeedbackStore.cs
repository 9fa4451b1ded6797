/*
 * Appends and lists test case review feedback for an execution, scoped by project and user.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence
{
    public interface ITestCaseReviewFeedbackStore
    {
        /// <summary>
        /// Scope comes from the entry itself here, unlike ListAsync.
        /// </summary>
        Task<bool> AppendAsync(TestCaseReviewFeedbackEntry entry, CancellationToken cancellationToken);

        Task<IReadOnlyList<TestCaseReviewFeedbackEntry>> ListAsync(
            Guid executionId,
            string projectReference,
            string userReference,
            CancellationToken cancellationToken);
    }

    public enum TestCaseReviewFeedbackDecision
    {
        Accepted = 1,
        Rejected = 2,
        Commented = 3,
    }
}
