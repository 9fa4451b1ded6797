/*
 * Immutable records carrying migration results: per-item outcomes with execution times, a result
 * set with diagnostics and execution history, an import payload with optional historical runs, and
 * column mappings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public sealed record VendorMigrationLatestResult(
    string ExternalId,
    VendorMigrationResultOutcome Outcome,
    DateTimeOffset ExecutedUtc);

/// <summary>
/// Generated equality compares these arrays by reference, so equal contents in separate arrays are
/// unequal.
/// </summary>
internal sealed record VendorMigrationLatestResults(
    VendorMigrationLatestResult[] Items,
    VendorMigrationDiagnostic[] Diagnostics)
{
    public VendorMigrationExecutionHistoryRow[] ExecutionHistory { get; init; }
}

public sealed record VendorMigrationResultImport(
    int PlanId,
    int EnvironmentId,
    string Source,
    string Title,
    VendorMigrationLatestResult[] Results)
{
    /// <summary>
    /// Newtonsoft omits this property when null, so the key is absent.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public VendorMigrationHistoricalRun[] HistoricalRuns { get; init; }
}

public sealed record VendorMigrationHistoricalRun(
    string ExecutionKey,
    VendorMigrationLatestResult[] Results);

public sealed record VendorMigrationImportFields(
    string[] Columns,
    Dictionary<string, string> Mapping);
