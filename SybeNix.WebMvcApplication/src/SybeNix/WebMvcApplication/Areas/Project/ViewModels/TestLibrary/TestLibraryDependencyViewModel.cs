/*
 * Holds one dependency row: its id, a rule as number plus text, a test case id, title, path and a
 * modified date already as text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryDependencyViewModel
{
    public int DependencyId { get; set; }
    public int Rule { get; set; }
    public string RuleText { get; set; }
    public int TestCaseId { get; set; }
    public string Title { get; set; }
    public string Path { get; set; }
    public string DateModifiedText { get; set; }
}
