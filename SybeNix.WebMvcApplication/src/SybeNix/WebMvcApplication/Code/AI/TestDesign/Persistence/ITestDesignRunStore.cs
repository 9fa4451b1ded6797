/*
 * Saves test design runs, read by execution id or as the latest per test case.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

public interface ITestDesignRunStore
{
    Task SaveAsync(TestDesignRunBinding binding, CancellationToken cancellationToken);
    Task<TestDesignRunBinding?> GetAsync(Guid executionId, string projectReference, string userReference, CancellationToken cancellationToken);
    Task<TestDesignRunBinding?> GetLatestAsync(int testCaseId, string projectReference, string userReference, CancellationToken cancellationToken);
}
