/*
 * Immutable records carry one comparison of a source baseline against target test cases, where
 * each item decides for itself whether it can be applied.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public sealed record ProjectStandardImportComparison(
    Guid SourceBaselineId,
    ProjectStandardImportComparisonItem[] Items);

public sealed record ProjectStandardImportComparisonItem(
    int TargetTestCaseId,
    Guid TargetUniqueId,
    int TargetTestUnitId,
    string Title,
    string Status,
    int? SourceTestCaseId,
    string? NamePrefix,
    string? NameSuffix,
    string[] Blockers,
    ProjectStandardImportFieldDifference[] Differences)
{
    /// <summary>
    /// Requires both a matched source case and no blockers, so a SourceTestCaseId of 7 with one
    /// blocker still yields false.
    /// </summary>
    public bool CanApply => SourceTestCaseId.HasValue && Blockers.Length == 0;
}
