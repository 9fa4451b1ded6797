/*
 * Reads up to maximumCount recent AI execution report items.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Reporting;

public interface IAiExecutionReportingStore
{
    Task<IReadOnlyList<AiExecutionReportItem>> ListRecentAsync(int maximumCount, CancellationToken cancellationToken);
}
