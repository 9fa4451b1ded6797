/*
 * Describe a planned test-case import: each item's status, target identifiers, blockers and
 * before/after field differences, plus container entries whose blockers also decide whether the
 * import may be applied.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public sealed record ProjectStandardImportItemPreview(
    int SourceTestCaseId,
    string Title,
    string Status,
    int? TargetTestCaseId,
    Guid? TargetUniqueId,
    string[] Blockers)
{
    public ProjectStandardImportFieldDifference[] Differences { get; init; } = [];
    public int? TargetTestUnitId { get; init; }
    public string TargetPath { get; init; } = "";
    public string TargetTitle { get; init; } = "";
}

public sealed record ProjectStandardImportFieldDifference(
    string Field, string Before, string After);

public sealed record ProjectStandardImportPreview(
    string Fingerprint,
    ProjectStandardImportItemPreview[] Items)
{
    public ProjectStandardImportContainerPreview[] Containers { get; init; } = [];

    /// <summary>
    /// True only when every item and every container has an empty Blockers array; with no items and
    /// no containers, All returns true, so an empty preview counts as applicable.
    /// </summary>
    public bool CanApply =>
        Items.All(item => item.Blockers.Length == 0) &&
        Containers.All(item => item.Blockers.Length == 0);
}
