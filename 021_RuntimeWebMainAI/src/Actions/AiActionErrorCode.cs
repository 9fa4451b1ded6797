#nullable disable
namespace RuntimeWebMain.AI.Actions;

/// <summary>
/// InvalidRequest is zero, so a code that was never set reads as an invalid request; the values are
/// numbered explicitly so their meaning stays fixed.
/// </summary>
public enum AiActionErrorCode {
    InvalidRequest = 0,
    WritesDisabled = 1,
    CapabilityUnavailable = 2,
    CapabilityNotAllowed = 3,
    NotAuthorized = 4,
    TargetNotFound = 5,
    TargetChanged = 6,
    TargetReferenced = 7,
    IdempotencyConflict = 8,
    PreviewNotFound = 9,
    PreviewExpired = 10,
    PreviewBindingMismatch = 11,
    CommitInProgress = 12,
    CommitOutcomeUnknown = 13,
    PreviousCommitFailed = 14,
    ExecutionFailed = 15,
    ProjectUpgradeRequired = 16
}
