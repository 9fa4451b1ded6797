namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

/// <summary>A case of a run as the run page's jump list names it: its planned variant and title.</summary>
public sealed class TestCaseVariantViewModel
{
    public int ElementId { get; set; }
    public string? Title { get; set; }
}
