/*
 * Model for the AI test selection page. Context and Budget must be set when it is created, while
 * the optional scope IDs and the error message may stay null.
 */
using SybeNix.WebMvcApplication.Code.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class AiTestSelectionViewModel
{
    public required ProjectAiTestSelectionContext Context { get; init; }

    public required int Budget { get; init; }

    public Guid? ReleaseContextId { get; init; }

    public Guid? ChangeManifestId { get; init; }

    public int? RequirementId { get; init; }

        public string? ErrorMessage { get; init; }
}
