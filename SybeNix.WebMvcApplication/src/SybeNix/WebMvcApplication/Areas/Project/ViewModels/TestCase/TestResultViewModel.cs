/*
 * A result's ID and nullable Name, with no logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class TestResultViewModel
{
    public int ID { get; set; }
    public string? Name { get; set; }
}
