/*
 * Lists the enums used to compare release scopes: where a scope came from, whether its content
 * changed, an item's execution state, and how its outcome changed.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

public enum ProjectReleaseScopeSource
{
    Unknown = 0,
    CurrentTemplate = 1,
    ReferenceRun = 2,
    SavedSnapshot = 3,
    RecordedScope = 4,
}

public enum ProjectReleaseContentChange
{
    Unknown = 0,
    Unchanged = 1,
    Changed = 2,
    NotComparable = 3,
}

public enum ProjectReleaseExecutionState
{
    /// <summary>
    /// Missing is 0 and the default, and NotTested shares that value. Each alias has its primary's
    /// number, so a switch with cases for two names of one state does not compile.
    /// </summary>
    Missing = 0,
    Untested = 1,
    Executed = 2,
    MissingEvidence = 3,
    PrerequisiteEvidenceMissing = 4,
    // Further names of the same states, which callers use.
    Incomplete = MissingEvidence,
    Mismatch = PrerequisiteEvidenceMissing,
    Effective = Executed,
    NotTested = Missing,
}

public enum ProjectReleaseOutcomeChange
{
    /// <summary>
    /// Unchanged is 0, so an uninitialized value reads as Unchanged. The codes run without gaps up
    /// to 12.
    /// </summary>
    Unchanged = 0,
    Improved = 1,
    Regressed = 2,
    StatusChanged = 3,
    NewlyExecuted = 4,
    BothUntested = 5,
    NoLongerExecuted = 6,
    AddedToScope = 7,
    RemovedFromScope = 8,
    NotComparable = 9,
    NewlyCovered = 10,
    NoLongerCovered = 11,
    ChangedResult = 12,
}
