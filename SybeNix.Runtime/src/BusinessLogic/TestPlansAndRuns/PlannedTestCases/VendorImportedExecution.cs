using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

/// <summary>
/// Execution title for rows imported from another test-case vendor.
/// </summary>
public sealed record VendorImportedExecution(
    VendorMigrationResultOutcome Outcome,
    DateTimeOffset ExecutedUtc)
{
    /// <summary>Serialized form of this execution for storage.</summary>
    internal string ToStorageValue()
    {
        // Converting to UTC before the round-trip "O" format stores every offset as the same
        // instant, e.g. 10:00+02:00 becomes 08:00Z. The pipe separates the outcome name from the
        // timestamp.
        return $"{Outcome}|{ExecutedUtc.ToUniversalTime():O}";
    }
}
