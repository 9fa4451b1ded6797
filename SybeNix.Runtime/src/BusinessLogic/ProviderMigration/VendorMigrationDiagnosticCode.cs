/*
 * Defines the migration diagnostic and failure codes as string constants, each set by nameof so
 * its text is exactly its own identifier.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

/// <summary>The diagnostic and failure codes, spelled as the other readers write them.</summary>
public static class VendorMigrationDiagnosticCode
{
    /// <summary>
    /// Renaming a constant also changes its text, and since const strings are copied into calling
    /// assemblies at build time, callers must be rebuilt to see the new value.
    /// </summary>
    public const string ArchiveLimitExceeded = nameof(ArchiveLimitExceeded);
    public const string CaseLimitExceeded = nameof(CaseLimitExceeded);
    public const string CellLimitExceeded = nameof(CellLimitExceeded);
    public const string DependencyCycle = nameof(DependencyCycle);
    public const string DuplicateCaseId = nameof(DuplicateCaseId);
    public const string DuplicateColumn = nameof(DuplicateColumn);
    public const string DuplicateRelationship = nameof(DuplicateRelationship);
    public const string InvalidArchive = nameof(InvalidArchive);
    public const string InvalidCaseIdentity = nameof(InvalidCaseIdentity);
    public const string InvalidCsv = nameof(InvalidCsv);
    public const string InvalidFolderPath = nameof(InvalidFolderPath);
    public const string InvalidSource = nameof(InvalidSource);
    public const string InvalidWorkbook = nameof(InvalidWorkbook);
    public const string MissingSheetOrHeader = nameof(MissingSheetOrHeader);
    /// <summary>
    /// ReadJiraRequirements writes this code as the literal "RelationshipLimitExceeded", so the
    /// literal and this constant must stay spelled the same.
    /// </summary>
    public const string RelationshipLimitExceeded = nameof(RelationshipLimitExceeded);
    public const string SelfDependency = nameof(SelfDependency);
    public const string UnknownCaseReference = nameof(UnknownCaseReference);
    public const string UnsupportedColumnOmitted = nameof(UnsupportedColumnOmitted);
    public const string UnsupportedRelationship = nameof(UnsupportedRelationship);
    public const string WorkbookLimitExceeded = nameof(WorkbookLimitExceeded);
}
