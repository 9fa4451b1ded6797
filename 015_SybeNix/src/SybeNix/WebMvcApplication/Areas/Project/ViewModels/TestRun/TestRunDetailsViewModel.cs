namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunDetailsViewModel
{
    public IEnumerable<TestRunDetailsTestUnitProgressViewModel> TestUnitProgressItems { get; set; } = [];
}
