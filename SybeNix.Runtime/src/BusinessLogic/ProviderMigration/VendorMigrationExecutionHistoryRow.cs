/*
 * Immutable record for one execution-history entry; ExecutedUtc is nullable, so an entry may carry
 * no execution time.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public sealed record VendorMigrationExecutionHistoryRow(
    int Row,
    string ExecutionKey,
    string CaseExternalId,
    string SourceStatus,
    DateTimeOffset? ExecutedUtc,
    string Disposition);
