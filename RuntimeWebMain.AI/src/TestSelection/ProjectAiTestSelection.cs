/*
 * Declares the value sets an AI test selection reports: its overall outcome, why each test was
 * chosen, and which data gaps limited the result. Every member has an explicit number, so a stored
 * number keeps its meaning if members are reordered or new ones are added.
 */
using System.Buffers;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.QualityReports;
using RuntimeWebMain.Services;

namespace RuntimeWebMain.AI.TestSelection;

public enum ProjectAiTestSelectionOutcome
{
    None = 0,
    Success = 1,
    Partial = 2,
    Failure = 3,
    Unknown = 4
}

/// <summary>
/// Numbering starts at 1, so default(ProjectAiTestSelectionReason) is 0 and matches no named
/// reason.
/// </summary>
public enum ProjectAiTestSelectionReason
{
    DirectRequirementLink = 1,
    LatestVisibleFailure = 2,
    HistoricalVisibleFailures = 3,
    NeverExecuted = 4,
    OlderVisibleExecution = 5,
    IncludedWithinBudget = 6,
    BudgetLimitReached = 7,
    ReleaseContextRequirementLink = 8,
    ChangeManifestDirectMapping = 9,
    ChangeManifestRequirementMapping = 10,
    // A further name of IncludedWithinBudget, which the analyzer gives a selected test.
    SelectedWithinBudget = IncludedWithinBudget
}

/// <summary>
/// Also starts at 1, so an unset gap value is 0 and names no gap.
/// </summary>
public enum ProjectAiTestSelectionDataGap
{
    ReleaseContextUnavailable = 1,
    ChangeSetUnavailable = 2,
    CriticalityUnavailable = 3,
    DefectSeverityUnavailable = 4,
    VisibilityScopedHistory = 5,
    NoVisibleExecutionHistory = 6,
    NoVisibleCandidates = 7,
    NoDirectRequirementLinks = 8,
    MandatoryCandidatesExceedBudget = 9,
    ReleaseContextHasNoVisibleRequirements = 10,
    ChangeManifestHasUnmappedPaths = 11,
    ChangeManifestHasNoVisibleImpact = 12
}
