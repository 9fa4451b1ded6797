/*
 * View and form models for the vendor import pages. VendorImportViewModel carries one page's
 * state: target unit, source and upload tokens, column mapping, saved profiles, preview or
 * receipt, result destinations and recent jobs. VendorImportUpload and VendorGherkinUpload bind
 * posted files through IFormFile. The smaller records are display rows for targets, result
 * destinations and jobs.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports;

using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public sealed class VendorImportViewModel
{
    public int TargetUnitId { get; set; }
    public string SourceKey { get; set; } = "";
    public string Token { get; set; }
    public string UploadToken { get; set; }
    public string FileName { get; set; } = "";
    public string GitCommit { get; set; } = "";
    public string[] Columns { get; set; }
    public string Provider { get; set; } = "neutral";
    public IReadOnlyDictionary<string, string> Mapping { get; set; } = new Dictionary<string, string>();
    public VendorImportProfile[] Profiles { get; set; } = [];
    public string ProfileName { get; set; } = "";
    public VendorMigrationFieldOptions FieldOptions { get; set; }
    public string Notice { get; set; }
    public string Error { get; set; }
    public bool CanRetry { get; set; }
    public VendorImportTarget[] Targets { get; set; } = [];
    public VendorMigrationPackage Package { get; set; }
    public VendorMigrationPreview Preview { get; set; }
    public VendorMigrationReceipt Receipt { get; set; }
    public int? ResultEnvironmentId { get; set; }
    public bool ImportHistory { get; set; }
    public VendorImportResultDestination[] ResultDestinations { get; set; } = [];
    public string ResultDestination { get; set; }
    public VendorImportJobView[] RecentJobs { get; set; } = [];

    /// <summary>
    /// Uses Package.FieldNames when it is set. Otherwise it collects the attribute keys of every
    /// case, dropping duplicates without regard to case, so "Priority" in one case and "priority"
    /// in another give one entry. With no package the result is an empty array.
    /// </summary>
    public string[] CustomFields => Package?.FieldNames
        ?? Package?.Cases.SelectMany(item => item.Attributes.Keys).Distinct(StringComparer.OrdinalIgnoreCase).ToArray()
        ?? [];
}

public sealed record VendorImportResultDestination(
    int EnvironmentId,
    string Plan,
    string Environment);

public sealed record VendorImportTarget(int Id, string Title);

public sealed record VendorImportJobView(
    Guid Id,
    int TargetUnitId,
    string Label,
    int Completed,
    int Total,
    string State,
    string Error,
    int? ImportedResultRunId = null)
{
    /// <summary>
    /// Only these three exact state strings count as active. Any other value, including null or
    /// different casing, is treated as not active.
    /// </summary>
    public bool IsActive => State is "Queued" or "Running" or "CancelRequested";
}

public sealed class VendorImportUpload
{
    public int TargetUnitId { get; set; }
    public string SourceKey { get; set; } = "";
    public IFormFile Workbook { get; set; }
    public IFormFile Attachments { get; set; }
    public IFormFile Results { get; set; }
    public int? ResultEnvironmentId { get; set; }
    public bool ImportHistory { get; set; }
}

public sealed record VendorGherkinUpload(
    int TargetUnitId,
    string SourceKey,
    string GitCommit,
    IFormFile Feature,
    string RepositoryPath = null);
