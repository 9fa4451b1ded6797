/*
 * Holds the system-level project settings shown for editing, plus the options for choosing an
 * alternative connection string mode. For the alternative connection string it exposes only
 * whether one is configured and its provider name, not the string itself. ChangeLogEntryCount and
 * CommandTimeoutSeconds are display values that the save request does not carry.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectSystemSettingsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public bool PreventXss { get; set; }
    public bool AllowProjectManagerEditProjectSettings { get; set; }
    public bool EnableExperimentalPerformanceOptimizationFeatures { get; set; }
    public bool EnableChangeLog { get; set; }
    public int ChangeLogEntryCount { get; set; }
    public string AlternativeResourcesFolderPath { get; set; } = string.Empty;
    public string ConfigurationVersion { get; set; } = string.Empty;
    public int CommandTimeoutSeconds { get; set; }
    public bool AlternativeConnectionStringConfigured { get; set; }
    public string AlternativeConnectionStringProviderName { get; set; } = string.Empty;
    /// <summary>
    /// Starts empty, so a view can list the modes even when none were supplied.
    /// </summary>
    public List<ProjectSystemSettingsConnectionStringModeOptionViewModel> AlternativeConnectionStringModeOptions { get; set; } = new();
    public string AlternativeTitle { get; set; } = string.Empty;
    public bool EnableStateImageBackgroundQueuing { get; set; }
}
