/*
 * Holds one test case row for a test run details view, with its result shown by name and hex
 * color.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunDetailsTestCaseViewModel
{
    public int ID { get; set; }

    public string Title { get; set; } = null!;

    public string? FullVisualParentPath { get; set; }

    public string ResultName { get; set; } = null!;

    public string ResultHexColor { get; set; } = null!;
}
