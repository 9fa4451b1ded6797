/*
 * Settable Id, Title, Path and TestCaseTitle with no logic; both titles are set independently.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsSynchronizeTestCaseViewModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Path { get; set; }
    public string TestCaseTitle { get; set; }
}
