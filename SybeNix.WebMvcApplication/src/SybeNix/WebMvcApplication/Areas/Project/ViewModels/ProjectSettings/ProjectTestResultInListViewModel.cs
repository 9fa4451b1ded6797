/*
 * One row in the project's test result list, with display values, ordering data and bug tracker
 * settings. The CanMove flags are stored values the caller works out, not derived from
 * OrderPosition here. The bug tracker part keeps a configured project id and settings list apart
 * from an effective id and list, so both can be shown side by side. Members initialised with null!
 * must be assigned by the caller. The descriptions may stay null, and the lists start empty.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public string ShortName { get; set; } = null!;
    public TestResultMode Mode { get; set; }
    public string ModeText { get; set; } = null!;
    public string ImageKey { get; set; } = null!;
    public string ImageSrcAsDataUrl { get; set; } = null!;
    public string TextColor { get; set; } = null!;
    public string ChartColor { get; set; } = null!;
    public bool IsSelectableByEndUser { get; set; }
    public int OrderPosition { get; set; }
    public bool CanMoveUp { get; set; }
    public bool CanMoveDown { get; set; }
    public bool CanMoveFirst { get; set; }
    public bool CanMoveLast { get; set; }
    public string? Description { get; set; }
    public string? DescriptionHtml { get; set; }
    public string BugTrackerSummaryText { get; set; } = string.Empty;
    public bool HasBugTrackerConfiguration { get; set; }
    public int BugTrackerProjectId { get; set; }
    public int BugTrackerEffectiveProjectId { get; set; }
    public bool AddToBugTrackingByDefault { get; set; }

    public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();
    public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerEffectiveAdvancedSettings { get; set; } = new();
    public List<ProjectTestResultInformationItemViewModel> InformationItems { get; set; } = new();
}
