namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunDetailsViewModel
{
    public IEnumerable<TestRunDetailsTestUnitProgressViewModel> TestUnitProgressItems { get; set; } = [];

    public TestRunDetailsEditViewModel Edit { get; set; } = new();

    /// <summary>The run's own bug-tracker project and advanced settings, where the tracker is on and configurable for the run.</summary>
    public SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns.TestRunDetailsBugTrackerViewModel? BugTracker { get; set; }

    /// <summary>The setting names the bug tracker offers for the run's advanced settings.</summary>
    public List<string> BugTrackerSupportedAdvancedSettingNames { get; set; } = [];

    /// <summary>The project's general text modules, which the dynamic attributes' HTML editors insert, for users who can edit.</summary>
    public IReadOnlyList<HtmlEditorTextModuleViewModel> DynamicAttributeTextModules { get; set; } = [];
}

/// <summary>
/// The run's basics as the details page edits them (dates in ISO form, empty where unset); the fingerprint is given only
/// to users who can edit; they post it back when saving.
/// </summary>
public sealed class TestRunDetailsEditViewModel
{
    public bool CanEdit { get; set; }

    public string? ExpectedEditFingerprint { get; set; }

    public int TestRunId { get; set; }

    public string? Title { get; set; }

    public string? Environment { get; set; }

    public int State { get; set; }

    public string? DateStarted { get; set; }

    public string? DateFinished { get; set; }

    /// <summary>The environments the run may take; empty where any is allowed.</summary>
    public string[] Environments { get; set; } = [];
}
