/*
 * Saves test case review runs and reads them by execution id or as the latest for a test case.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

public interface ITestCaseReviewRunStore
{
    Task SaveAsync(TestCaseReviewRunBinding binding, CancellationToken cancellationToken);
    Task<TestCaseReviewRunBinding?> GetAsync(Guid executionId, string projectReference, string userReference, CancellationToken cancellationToken);
    Task<TestCaseReviewRunBinding?> GetLatestAsync(int testCaseId, string projectReference, string userReference, CancellationToken cancellationToken);
}
