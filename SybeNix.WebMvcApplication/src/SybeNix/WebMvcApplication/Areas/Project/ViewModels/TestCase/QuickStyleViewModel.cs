/*
 * A quick style's field list, starting empty, and a column-order flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class QuickStyleViewModel
{
    public List<QuickStyleFieldViewModel> Fields { get; set; } = new();
    public bool ResultColumnsComeFirst { get; set; }
}
