/*
 * Carries the inputs that start an AI test selection: a plan hash, an optional release context,
 * change manifest and requirement, a budget and the chosen planned case IDs.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class AiTestSelectionStartViewModel
{
        public int TestPlanHash { get; init; }
	public Guid? ReleaseContextId { get; init; }
	public Guid? ChangeManifestId { get; init; }
        public int? RequirementId { get; init; }
        public int Budget { get; init; }
        public int[] SelectedPlannedCaseIds { get; init; } = Array.Empty<int>();
}
