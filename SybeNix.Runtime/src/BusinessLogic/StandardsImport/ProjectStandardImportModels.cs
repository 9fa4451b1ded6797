/*
 * Request records for importing selected test cases from a source baseline into a target test
 * unit, with an optional name prefix and suffix, serialized with Json.NET so that default values
 * are left out of the output.
 */
using System;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public sealed record ProjectStandardImportSelection(int SourceTestCaseId, bool ReplaceLocalChanges = false)
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? TargetTestCaseId { get; init; }
}

public sealed record ProjectStandardImportRequest(
    Guid OperationId,
    Guid SourceBaselineId,
    int TargetTestUnitId,
    ProjectStandardImportSelection[] Items,
    string NamePrefix = "",
    string NameSuffix = "")
{
    public int[] SourceTestUnitIds { get; init; } = Array.Empty<int>();
    public string ConflictHandling { get; init; } = "import";

    /// <summary>
    /// Json.NET calls ShouldSerialize methods by property name; returning false omits the property,
    /// here when the array is empty.
    /// </summary>
    public bool ShouldSerializeSourceTestUnitIds()
    {
        return SourceTestUnitIds.Length != 0;
    }

    public bool ShouldSerializeConflictHandling()
    {
        return ConflictHandling != "import";
    }
}
