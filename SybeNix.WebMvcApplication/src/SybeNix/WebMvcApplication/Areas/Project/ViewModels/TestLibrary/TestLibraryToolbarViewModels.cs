/*
 * Declares immutable records for test design data set values, warnings and sources, alongside
 * mutable request classes for issue search and for applying variant presets to a test unit or a
 * test case.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

/// <summary>
/// As positional records, their values are fixed at construction, and equality compares every
/// member.
/// </summary>
public sealed record TestDesignDataSetValueResponse(
    string VariableId,
    string ClassId,
    string Value);

public sealed record TestDesignWarningResponse(
    string Code,
    string Caption,
    string VariableId,
    string DataSetId);

public sealed record TestDesignSourceResponse(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);

public sealed class TestLibraryBugTrackerIssueSearchRequest
{
    /// <summary>
    /// These mode strings match those of TestLibraryBugTrackerImportPreviewRequest, which also
    /// carries a ProjectId that this search request lacks.
    /// </summary>
    public const string IssueIdsMode = "ids";
    public const string SearchTextMode = "search";
    public const string ManualQueryMode = "manual";
    public const string StoredQueryMode = "stored";

    public string Mode { get; set; }

    public string Query { get; set; }

    public string IssueType { get; set; }
}

public sealed class TestLibraryApplyVariantPresetRequest
{
    public int TestUnitId { get; set; }

    public int PresetId { get; set; }

    public bool Deep { get; set; }
}

public sealed class TestLibraryApplyCaseVariantPresetRequest
{
    public int TestCaseId { get; set; }

    public int PresetId { get; set; }
}
