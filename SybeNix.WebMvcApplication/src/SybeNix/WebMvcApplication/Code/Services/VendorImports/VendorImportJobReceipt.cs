using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

/// <summary>
/// The receipt of a background import: its confirmed batch receipts as one, in batch order.
/// </summary>
internal static class VendorImportJobReceipt
{
    /// <summary>
    /// Null until the first batch is confirmed. The status is the job's state until it completes, then the
    /// last batch's status; the execution history is the one the job keeps.
    /// </summary>
    internal static VendorMigrationReceipt? Read(VendorImportJobStore store, VendorImportJob job)
    {
        var receipts = store.ReadReceipts(job.Id);
        if (receipts.Length == 0) return null;
        var historicalRuns = receipts.SelectMany(receipt => receipt.ImportedHistoricalRuns ?? []).ToArray();
        return new VendorMigrationReceipt(Guid.Parse(job.Id), job.State == "Completed" ? receipts[^1].Status : job.State,
            receipts.SelectMany(receipt => receipt.Items ?? []).ToArray())
        {
            Gherkin = receipts.Select(receipt => receipt.Gherkin).FirstOrDefault(gherkin => gherkin != null),
            ImportedResultRunId = job.ImportedResultRunId,
            ImportedHistoricalRuns = historicalRuns.Length == 0 ? null : historicalRuns,
            ExecutionHistory = store.ReadExecutionHistory(job.Id),
            Diagnostics = receipts.SelectMany(receipt => receipt.Diagnostics ?? []).ToArray(),
            Fields = receipts.SelectMany(receipt => receipt.Fields ?? []).ToArray()
        };
    }
}
