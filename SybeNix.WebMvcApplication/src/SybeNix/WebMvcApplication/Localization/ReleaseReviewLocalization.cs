/*
 * Turns release-review keys and exceptions into texts from WebUiRes entries prefixed
 * "ReleaseReview_" in the current UI culture, with the "ReleaseReview_Unknown" entry covering
 * missing keys.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseReviewLocalization
{
    public static string Get(string key) =>
        WebUiRes.ResourceManager.GetString("ReleaseReview_" + key, CultureInfo.CurrentUICulture)
        ?? WebUiRes.ResourceManager.GetString("ReleaseReview_Unknown", CultureInfo.CurrentUICulture)!;

    /// <summary>
    /// Arms are tried top to bottom: access denial shows as Unavailable, and revision and
    /// idempotency conflicts collapse to EvidenceChanged. Any unlisted exception or code falls to
    /// the final arm, so a comparison exception with code "Other" becomes InvalidSelection.
    /// </summary>
    public static string Error(Exception exception) => Get(exception switch
    {
        UnauthorizedAccessException => "Unavailable",
        ProjectReleaseComparisonException { Code: "AccessDenied" } => "Unavailable",
        ProjectReleaseComparisonException { Code: "SourcesChanged" } => "EvidenceChanged",
        ReleaseReviewConflictException { Code: "EvidenceChanged" or "ContextRevisionChanged" or "DecisionRevisionChanged" } => "EvidenceChanged",
        ReleaseReviewConflictException { Code: "IncompleteScope" } => "IncompleteScope",
        ReleaseReviewConflictException { Code: "DecisionReasonRequired" } => "DecisionReasonRequired",
        ReleaseReviewConflictException { Code: "ResponsibleUserInvalid" } => "ResponsibleUserInvalid",
        ReleaseReviewConflictException { Code: "NothingToRevoke" } => "NothingToRevoke",
        ReleaseReviewConflictException { Code: "IdempotencyConflict" } => "EvidenceChanged",
        ReleaseReviewConflictException { Code: "SnapshotTooLarge" } => "SnapshotTooLarge",
        _ => "InvalidSelection"
    });
}
