namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.QueryViews;

/// <summary>The capability flags of the project query-view index.</summary>
/// <param name="CanAsk">Whether the current caller may persist new questions.</param>
/// <param name="CanRetest">Whether the current caller may persist retest results.</param>
public sealed record ProjectQueryViewsPage(bool CanAsk, bool CanRetest);
