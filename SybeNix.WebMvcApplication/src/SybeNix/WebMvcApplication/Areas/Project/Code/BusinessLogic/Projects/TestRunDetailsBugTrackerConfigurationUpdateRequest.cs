/*
 * Update request for a test run's bug tracker settings: run and project ids, an optional expected
 * edit fingerprint, and advanced settings that default to empty.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class TestRunDetailsBugTrackerConfigurationUpdateRequest
{
    public int TestRunId { get; set; }
    public string? ExpectedEditFingerprint { get; set; }
    public int ProjectId { get; set; }
    public IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = [];
}
