using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

/// <summary>Server-rendered ready-now dashboard contract shared by MVC Project home and routed localhost Web.</summary>
public sealed class ProjectHomeViewModel
{
    /// <summary>
    /// Carries the same navigation model used by the menu and mobile surfaces.
    /// </summary>
    public required ProjectNavigationViewModel Navigation { get; init; }

    public required ProjectHomeMyWorkViewModel MyWork { get; init; }

    /// <summary>
    /// Both lists default to empty, so the dashboard renders even when no lenses or packs are
    /// supplied.
    /// </summary>
    public IReadOnlyList<QualityLensListItem> QualityLenses { get; init; } = [];

    public IReadOnlyList<AiQuestionPackDefinition> QuestionPacks { get; init; } = [];
}
