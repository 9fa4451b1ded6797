/*
 * Models for the steps of the import wizard. VendorImportMappingRequest inherits
 * VendorImportSourceRequest, so provider, source key and upload token bind alongside the mapping
 * data. The static VendorImportWizard supplies the destination field list and the provider list.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports;

using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public class VendorImportSourceRequest
{
    public string Provider { get; set; }
    public string SourceKey { get; set; }
    public string UploadToken { get; set; } = "";
}

public sealed class VendorImportMappingRequest : VendorImportSourceRequest
{
    public string ProfileName { get; set; }
    public string SelectedProfile { get; set; }
    public Dictionary<string, string> Mapping { get; set; } = new();
    public List<VendorImportFieldAssignment> FieldAssignments { get; set; } = [];
}

public sealed class VendorImportFieldAssignment
{
    public string SourceField { get; set; } = "";
    public string Destination { get; set; }
    public string FieldType { get; set; }
}

public sealed record VendorImportProfile(
    string Provider,
    string Name,
    Dictionary<string, string> Mapping,
    Dictionary<string, VendorMigrationFieldDecision> FieldDecisions = null);

public static class VendorImportWizard
{
    public const int MaxCustomFields = 250;
    /// <summary>
    /// Reads VendorMigrationPackageReader.Providers on each access instead of keeping a copy.
    /// </summary>
    public static IReadOnlyList<string> Providers => VendorMigrationPackageReader.Providers;

    public static IReadOnlyList<string> Fields { get; } =
    [
        "ExternalId", "Name", "FolderPath", "Description", "Prerequisites", "Steps", "ExpectedResult", "AttachmentPath"
    ];

    /// <summary>
    /// The check is an exact, case-sensitive match, so "name" or " Name" returns false.
    /// </summary>
    public static bool IsRequired(string field)
    {
        return field is "ExternalId" or "Name";
    }
}
