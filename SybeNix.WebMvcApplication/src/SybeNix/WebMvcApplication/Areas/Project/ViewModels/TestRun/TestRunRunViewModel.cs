/*
 * Describes one run element by ID, name and optional title, along with a sequence of planned test
 * case variants that must be assigned.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunRunViewModel
{
    public int ElementID { get; set; }

    public string Name { get; set; } = null!;

    public string? Title { get; set; }

    public IEnumerable<PlannedTestCaseVariantViewModel> TestCases { get; set; } = null!;
}
