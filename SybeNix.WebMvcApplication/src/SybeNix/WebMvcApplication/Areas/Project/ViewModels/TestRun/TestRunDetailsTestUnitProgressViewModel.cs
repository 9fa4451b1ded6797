/*
 * Describes progress for one test unit within a test run: its case, tested and problem counts, a
 * first case ID and a progress value.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunDetailsTestUnitProgressViewModel
{
    public int ID { get; set; }

    public string Title { get; set; } = null!;

    public string FullVisualParentPath { get; set; } = null!;

    public int TestCaseCount { get; set; }

    public int TestedTestCaseCount { get; set; }

    public int ProblemTestCaseCount { get; set; }

    public int FirstTestCaseId { get; set; }

    public double Progress { get; set; }
}
