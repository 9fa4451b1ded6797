/*
 * Maps vendor-import keys, diagnostics, Gherkin sources and exceptions to text from the
 * VendorImportRes resources. Get renames a few state keys and looks any other key up unchanged;
 * Error and GherkinProvenance go through it, while DiagnosticStatus returns labels without any
 * lookup.
 */
using System;
using System.Globalization;
using System.Resources;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

namespace SybeNix.WebMvcApplication.Localization;

public static class VendorImportLocalization
{
    private static ResourceManager Resources => VendorImportRes.ResourceManager;

    public static string Get(string key)
        => Get(key, CultureInfo.CurrentUICulture);

    public static string Get(string key, CultureInfo culture)
    {
        // For example "conflict" becomes "StateConflict", while a key such as "Forbidden" passes
        // through as is.
        var resourceKey = key switch
        {
            "new" => nameof(VendorImportRes.StateNew),
            "conflict" => nameof(VendorImportRes.StateConflict),
            "idempotent-replay" => nameof(VendorImportRes.StateIdempotentReplay),
            "depends-on" => nameof(VendorImportRes.DependsOn),
            _ => key,
        };

        // GetString returns null for a missing key, so the Unknown text is returned instead.
        return Resources.GetString(resourceKey, culture) ?? Resources.GetString(nameof(VendorImportRes.Unknown), culture);
    }

    /// <summary>
    /// A blocking diagnostic reports "Blocked" whatever its code.
    /// </summary>
    public static string DiagnosticStatus(VendorMigrationDiagnostic diagnostic)
        => diagnostic.BlocksImport
            ? nameof(VendorImportRes.Blocked)
            : diagnostic.Code switch
            {
                "MappedJiraRequirement" => "Mapped",
                "AzureResultCompletenessUnverified" => "Advisory",
                _ => nameof(VendorImportRes.Omitted),
            };

    /// <summary>
    /// Verified origin needs both repository key and path non-null.
    /// </summary>
    public static string GherkinProvenance(VendorMigrationGherkinSource? source)
        => source?.RepositoryKey is { } repositoryKey
           && source.RepositoryPath is { } repositoryPath
            ? string.Format(CultureInfo.CurrentCulture, Get("GherkinVerifiedOrigin"), repositoryKey, repositoryPath)
            : Get("GherkinReportedOrigin");

    /// <summary>
    /// The PackageTooLarge case must precede the general package case, or its own code would be
    /// looked up.
    /// </summary>
    public static string Error(Exception exception)
        => exception switch
        {
            UnauthorizedAccessException => Get("Forbidden"),
            VendorMigrationPackageException { Code: "PackageTooLarge" } => Get("InvalidUpload"),
            VendorMigrationPackageException packageException => Get(packageException.Code),
            VendorMigrationException exportException => Get(exportException.Code),
            _ => Get("Rejected"),
        };
}
