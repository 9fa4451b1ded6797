/*
 * Immutable records describe a vendor migration package and the field-mapping decisions, results
 * and options around it, serialized with Newtonsoft.Json. The package's positional members are
 * written to JSON by default, while its init-only extras are either kept out of JSON entirely or
 * written only when set.
 */
#nullable enable

using System.Collections.Generic;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public sealed record VendorMigrationPackage(
    string SourceKey,
    VendorMigrationCase[] Cases,
    VendorMigrationRelationship[] Relationships,
    VendorMigrationDiagnostic[] Diagnostics)
{
    /// <summary>
    /// The four JsonIgnore properties exist only in memory, so a package read back from JSON has
    /// them null.
    /// </summary>
    [JsonIgnore]
    public string[]? FieldNames { get; init; }

    [JsonIgnore]
    public Dictionary<string, VendorMigrationFieldDecision>? FieldDecisions { get; init; }

    [JsonIgnore]
    public VendorMigrationResultImport? ResultImport { get; init; }

    [JsonIgnore]
    public VendorMigrationExecutionHistoryRow[]? ExecutionHistory { get; init; }

    /// <summary>
    /// Null values here are omitted rather than written as null; a package without Gherkin source
    /// produces no Gherkin key at all.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public VendorMigrationRequirementLink[]? RequirementLinks { get; init; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public VendorMigrationGherkinSource? Gherkin { get; init; }
}

public sealed record VendorMigrationGherkinSource(string FileName, string Commit)
{
    /// <summary>
    /// Like the package's optional members, a null repository key or path is left out of the JSON.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? RepositoryKey { get; init; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? RepositoryPath { get; init; }
}

public sealed record VendorMigrationFieldDecision(
    string Action,
    int? TargetFieldId = null,
    string? Name = null,
    string? FieldType = null);

public sealed record VendorMigrationFieldResult(
    string SourceField,
    string TargetField,
    string Status,
    int Imported,
    int Omitted);

public sealed record VendorMigrationFieldCandidate(string Name, string SuggestedType);

public sealed record VendorMigrationFieldOptions(
    bool CanCreate,
    VendorMigrationFieldOption[] Targets);
