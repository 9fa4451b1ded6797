namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

/// <summary>
/// A background vendor import as its owner sees it: Completed of Total batches done.
/// </summary>
public sealed record VendorImportJobStatus(
    string Id,
    int TargetUnitId,
    string Label,
    string State,
    int Completed,
    int Total,
    string Error,
    int? ImportedResultRunId)
{
    internal static VendorImportJobStatus From(VendorImportJob job) =>
        new(job.Id, job.TargetUnitId, job.Label, job.State, job.NextBatch, job.TotalBatches, job.Error, job.ImportedResultRunId);
}

public sealed record VendorImportJobList(VendorImportJobStatus[] Jobs);
