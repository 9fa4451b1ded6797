/*
 * Defines immutable record types that describe where a project's test cases came from when
 * imported from a standard library. ProjectStandardLocalOriginLookup holds target fields that are
 * serialized, plus source identifiers that neither JSON library writes.
 * ProjectStandardImportedPage wraps an array of those lookups together with paging values.
 * ProjectStandardImportOrigin carries the same target fields, nullable source identifiers and
 * source titles, and all of them are serialized. Each record has an explicit constructor and a
 * Deconstruct with the same parameter order, so it can be deconstructed the way positional records
 * are.
 */
using System;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;


/// <summary>
/// Record equality compares every property, including the JSON-ignored source fields, so two
/// lookups that serialize identically can still be unequal.
/// </summary>
public sealed record ProjectStandardLocalOriginLookup
{
    public bool HasOrigin { get; init; }

    public int TestCaseId { get; init; }

    public Guid TargetUniqueId { get; init; }

    public int TargetTestUnitId { get; init; }

    public string Title { get; init; }

    public string NamePrefix { get; init; }

    public string NameSuffix { get; init; }

    /// <summary>
    /// The four Source properties and AppliedRevisionId carry ignore attributes for both Newtonsoft
    /// and System.Text.Json, so neither library writes them to JSON output. The constructor does
    /// not take them, so they can be set only through an object initializer or a with expression.
    /// </summary>
    [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public Guid SourceProjectId { get; init; }

    [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public Guid SourceObjectUniqueId { get; init; }

    [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public Guid SourceBaselineId { get; init; }

    [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public int SourceTestCaseId { get; init; }

    [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public string AppliedRevisionId { get; init; }

    /// <summary>
    /// Takes the seven serialized values only; the source identifiers stay at Guid.Empty or 0
    /// unless an initializer sets them.
    /// </summary>
    public ProjectStandardLocalOriginLookup(bool HasOrigin, int TestCaseId, Guid TargetUniqueId, int TargetTestUnitId, string Title, string NamePrefix, string NameSuffix)
    {
        this.HasOrigin = HasOrigin;
        this.TestCaseId = TestCaseId;
        this.TargetUniqueId = TargetUniqueId;
        this.TargetTestUnitId = TargetTestUnitId;
        this.Title = Title;
        this.NamePrefix = NamePrefix;
        this.NameSuffix = NameSuffix;
        // AppliedRevisionId is not a constructor parameter, so it is set here to start as an empty
        // string rather than null.
        AppliedRevisionId = "";
    }

    /// <summary>
    /// Deconstructs only the seven constructor values; the ignored source fields and
    /// AppliedRevisionId must be read through their properties.
    /// </summary>
    public void Deconstruct(out bool HasOrigin, out int TestCaseId, out Guid TargetUniqueId, out int TargetTestUnitId, out string Title, out string NamePrefix, out string NameSuffix)
    {
        HasOrigin = this.HasOrigin;
        TestCaseId = this.TestCaseId;
        TargetUniqueId = this.TargetUniqueId;
        TargetTestUnitId = this.TargetTestUnitId;
        Title = this.Title;
        NamePrefix = this.NamePrefix;
        NameSuffix = this.NameSuffix;
    }
}
/// <summary>
/// One page of lookups; Skip, Take and HasMore are stored as given, and nothing here ties
/// Items.Length to Take.
/// </summary>
public sealed record ProjectStandardImportedPage(ProjectStandardLocalOriginLookup[] Items, int Skip, int Take, bool HasMore);
/// <summary>
/// Unlike the lookup, every property here is serialized, and the source identifiers are nullable,
/// so an absent source can be null instead of Guid.Empty or 0. SourceAvailable is a separate flag
/// and is not checked against those identifiers.
/// </summary>
public sealed record ProjectStandardImportOrigin
{
    public bool HasOrigin { get; init; }

    public bool SourceAvailable { get; init; }

    public int TestCaseId { get; init; }

    public Guid TargetUniqueId { get; init; }

    public int TargetTestUnitId { get; init; }

    public string Title { get; init; }

    public string NamePrefix { get; init; }

    public string NameSuffix { get; init; }

    public string AppliedRevisionId { get; init; }

    public Guid? SourceProjectId { get; init; }

    public Guid? SourceBaselineId { get; init; }

    public int? SourceTestCaseId { get; init; }

    public Guid? SourceObjectUniqueId { get; init; }

    public string SourceProjectTitle { get; init; }

    public string SourceBaselineName { get; init; }

    public string SourceCaseTitle { get; init; }

    /// <summary>
    /// Takes all sixteen values, including AppliedRevisionId, and applies no default, so a null
    /// passed in stays null.
    /// </summary>
    public ProjectStandardImportOrigin(bool HasOrigin, bool SourceAvailable, int TestCaseId, Guid TargetUniqueId, int TargetTestUnitId, string Title, string NamePrefix, string NameSuffix, string AppliedRevisionId, Guid? SourceProjectId, Guid? SourceBaselineId, int? SourceTestCaseId, Guid? SourceObjectUniqueId, string SourceProjectTitle, string SourceBaselineName, string SourceCaseTitle)
    {
        this.HasOrigin = HasOrigin;
        this.SourceAvailable = SourceAvailable;
        this.TestCaseId = TestCaseId;
        this.TargetUniqueId = TargetUniqueId;
        this.TargetTestUnitId = TargetTestUnitId;
        this.Title = Title;
        this.NamePrefix = NamePrefix;
        this.NameSuffix = NameSuffix;
        this.AppliedRevisionId = AppliedRevisionId;
        this.SourceProjectId = SourceProjectId;
        this.SourceBaselineId = SourceBaselineId;
        this.SourceTestCaseId = SourceTestCaseId;
        this.SourceObjectUniqueId = SourceObjectUniqueId;
        this.SourceProjectTitle = SourceProjectTitle;
        this.SourceBaselineName = SourceBaselineName;
        this.SourceCaseTitle = SourceCaseTitle;
    }

    /// <summary>
    /// Returns all sixteen values in constructor order, so a positional pattern or deconstruction
    /// must list every one.
    /// </summary>
    public void Deconstruct(out bool HasOrigin, out bool SourceAvailable, out int TestCaseId, out Guid TargetUniqueId, out int TargetTestUnitId, out string Title, out string NamePrefix, out string NameSuffix, out string AppliedRevisionId, out Guid? SourceProjectId, out Guid? SourceBaselineId, out int? SourceTestCaseId, out Guid? SourceObjectUniqueId, out string SourceProjectTitle, out string SourceBaselineName, out string SourceCaseTitle)
    {
        HasOrigin = this.HasOrigin;
        SourceAvailable = this.SourceAvailable;
        TestCaseId = this.TestCaseId;
        TargetUniqueId = this.TargetUniqueId;
        TargetTestUnitId = this.TargetTestUnitId;
        Title = this.Title;
        NamePrefix = this.NamePrefix;
        NameSuffix = this.NameSuffix;
        AppliedRevisionId = this.AppliedRevisionId;
        SourceProjectId = this.SourceProjectId;
        SourceBaselineId = this.SourceBaselineId;
        SourceTestCaseId = this.SourceTestCaseId;
        SourceObjectUniqueId = this.SourceObjectUniqueId;
        SourceProjectTitle = this.SourceProjectTitle;
        SourceBaselineName = this.SourceBaselineName;
        SourceCaseTitle = this.SourceCaseTitle;
    }
}
