namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunDetailsViewModel
{
    public IEnumerable<TestRunDetailsTestUnitProgressViewModel> TestUnitProgressItems { get; set; } = [];

    public TestRunDetailsEditViewModel Edit { get; set; } = new();
}

/// <summary>The fingerprint is given only to users who can edit; they post it back when saving.</summary>
public sealed class TestRunDetailsEditViewModel
{
    public bool CanEdit { get; set; }

    public string? ExpectedEditFingerprint { get; set; }
}
