using RuntimeWebMain.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Code.AI.TestSelection;

/// <summary>
/// Immutable model for the AI test selection.
/// </summary>
public sealed record ProjectAiTestSelectionContext(
    IReadOnlyList<ProjectAiTestSelectionReleaseContextOption> ReleaseContexts,
    ProjectAiTestSelectionReleaseContextOption? SelectedReleaseContext,
    bool IsReleaseContextSelectionInvalid,
    IReadOnlyList<ProjectAiTestSelectionChangeManifestOption> ChangeManifests,
    ProjectAiTestSelectionChangeManifestOption? SelectedChangeManifest,
    bool IsChangeManifestSelectionInvalid,
    bool IsChangeIntelligenceDocumentValid,
    IReadOnlyList<ProjectAiTestSelectionPlanOption> Plans,
    ProjectAiTestSelectionPlanOption? SelectedPlan,
    IReadOnlyList<ProjectAiTestSelectionRequirementOption> Requirements,
    ProjectAiTestSelectionResult Result);

/// <summary>
/// Select-list option for a Test Plan.
/// </summary>
public sealed record ProjectAiTestSelectionPlanOption(
    int Id,
    int Hash,
    string Title);

/// <summary>
/// Select-list option for a Requirement.
/// </summary>
public sealed record ProjectAiTestSelectionRequirementOption(
    int Id,
    string Title);
