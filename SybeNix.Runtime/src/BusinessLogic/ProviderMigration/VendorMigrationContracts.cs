using System.Text.Json.Serialization;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

/// <summary>One proposed vendor-import change.</summary>
public sealed record VendorMigrationItem(string ExternalId, string Name, string Status, int? TestCaseId, string[] Blockers)
{
    /// <summary>Previous name of the item; left out of the JSON when not set.</summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PreviousName { get; init; }
    /// <summary>Gherkin content of the item; left out of the JSON when not set.</summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationGherkinContent? GherkinContent { get; init; }
}

/// <summary>Gherkin content split into the test case fields.</summary>
public sealed record VendorMigrationGherkinContent(string Description, string Prerequisites, string Steps, string ExpectedResult);

/// <summary>Immutable preview of a vendor import.</summary>
public sealed record VendorMigrationPreview(string Fingerprint, VendorMigrationItem[] Items, VendorMigrationDiagnostic[] Diagnostics)
{
    /// <summary>Parsed Gherkin source; left out of the JSON when not set.</summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationGherkinSource? Gherkin { get; init; }

    /// <summary>Number of imported results.</summary>
    public int ImportedResultCount { get; init; }
    /// <summary>Number of historical runs; left out of the JSON when not set.</summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? HistoricalRunCount { get; init; }

    /// <summary>Execution history rows; left out of the JSON when not set.</summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public VendorMigrationExecutionHistoryRow[]? ExecutionHistory { get; init; }

    /// <summary>True only when there are items, none has blockers and no diagnostic blocks the import.</summary>
    public bool CanApply => Items.Length > 0 && Items.All(i => i.Blockers.Length == 0)
                            && Diagnostics.All(d => !d.BlocksImport);

    /// <summary>
    /// Defaults to an empty array, so a preview built without field results holds an empty array
    /// rather than null. Both serializers always write it, even when empty. CanApply does not read
    /// it, so field results never block applying.
    /// </summary>
    public VendorMigrationFieldResult[] Fields { get; init; } = [];
    /// <summary>
    /// Same empty-array default as Fields. Candidates play no part in CanApply either.
    /// </summary>
    public VendorMigrationFieldCandidate[] Candidates { get; init; } = [];
    /// <summary>
    /// It has no initializer and no null-handling attribute. A preview built without it holds the
    /// type's default value, and both serializers still write the property.
    /// </summary>
    public VendorMigrationFieldOptions FieldOptions { get; init; }

    /// <summary>Fingerprint of the target context; never serialized.</summary>
    [Newtonsoft.Json.JsonIgnore]
    [JsonIgnore]
    public string TargetContextFingerprint { get; init; } = "";
}
