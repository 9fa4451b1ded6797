/*
 * Holds the settable state of one background vendor import: its owner, project and target unit,
 * its batch progress, an error message, a request fingerprint and an optional imported result run
 * id.
 */
namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

internal sealed class VendorImportJob
{
    public string Id { get; set; } = "";
    public int UserId { get; set; }
    public string ProjectId { get; set; } = "";
    public string UserUniqueId { get; set; } = "";
    public int TargetUnitId { get; set; }
    public string Label { get; set; } = "";
    public string State { get; set; } = "";
    public int TotalBatches { get; set; }
    public int NextBatch { get; set; }
    public string Error { get; set; }
    public string RequestFingerprint { get; set; }
    /// <summary>
    /// Nullable, so no result run is distinct from run id zero.
    /// </summary>
    public int? ImportedResultRunId { get; set; }
}
