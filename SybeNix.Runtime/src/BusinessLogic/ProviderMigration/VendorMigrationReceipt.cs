/*
 * Describes the outcome of a vendor migration operation: an id, a status string and the migrated
 * items, plus optional Gherkin source, imported result run id, imported historical runs, execution
 * history, diagnostics and per-field results. Both Newtonsoft.Json and System.Text.Json attributes
 * are applied, so either serializer gives the same null handling. Failures surface as an exception
 * whose code is also its message.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public sealed record VendorMigrationReceipt
{
    /// <summary>
    /// Diagnostics and Fields start as empty arrays, so they serialize as [] instead of null unless
    /// an initializer replaces them.
    /// </summary>
    public VendorMigrationReceipt(Guid OperationId, string Status, VendorMigrationItem[] Items)
    {
        this.OperationId = OperationId;
        this.Status = Status;
        this.Items = Items;
        Diagnostics = Array.Empty<VendorMigrationDiagnostic>();
        Fields = Array.Empty<VendorMigrationFieldResult>();
    }

    public Guid OperationId { get; init; }

    public string Status { get; init; }

    public VendorMigrationItem[] Items { get; init; }

    /// <summary>
    /// Each serializer needs its own attribute, so this property is left out of the JSON only when
    /// it is null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationGherkinSource Gherkin { get; init; }

    /// <summary>
    /// This property has no ignore attribute, so a missing run id is written as an explicit null.
    /// </summary>
    public int? ImportedResultRunId { get; init; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationImportedRun[] ImportedHistoricalRuns { get; init; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationExecutionHistoryRow[] ExecutionHistory { get; init; }

    public VendorMigrationDiagnostic[] Diagnostics { get; init; }

    public VendorMigrationFieldResult[] Fields { get; init; }
}

public sealed record VendorMigrationImportedRun(string ExecutionKey, int TestRunId)
{
    public string ExecutionKey { get; init; } = ExecutionKey;

    public int TestRunId { get; init; } = TestRunId;
}

public sealed class VendorMigrationException : Exception
{
    /// <summary>
    /// The code string is passed to the base constructor, so Message and Code hold the same text.
    /// </summary>
    public VendorMigrationException(string code, Exception? inner = null) : base(code, inner)
    {
        Code = code;
    }

    public string Code { get; }
}
