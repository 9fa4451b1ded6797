/*
 * Immutable records for importing automated test results into a test run: one holds what the run
 * offers (targets, result definitions, earlier imports), the other holds one parsed result row.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

public sealed record AutomationImportContext(
    int TestRunId,
    string TestRunTitle,
    IReadOnlyList<TestResultItemTarget> Targets,
    IReadOnlyList<TestResultDefinitionContext> ResultDefinitions,
    IReadOnlyList<AutomationImportRecord> History,
    bool CanImport = true)
{
    /// <summary>
    /// Not a constructor parameter, so it stays false unless set in an object initializer.
    /// </summary>
    public bool CanManageMappings { get; init; }
}

public sealed record AutomationImportRow(
    string? ExternalCaseId,
    string Name,
    string ClassName,
    string Status,
    double? DurationSeconds,
    int? PlannedVariantId,
    int? ResultDefinitionId,
    string Code)
{
    /// <summary>
    /// Defaults to an empty list rather than null.
    /// </summary>
    public IReadOnlyList<AutomationAttempt> Attempts { get; init; } = [];
    public string StableId { get; init; } = string.Empty;
    public bool CanManageProjectMapping { get; init; }
    public bool HasProjectMapping { get; init; }
}
