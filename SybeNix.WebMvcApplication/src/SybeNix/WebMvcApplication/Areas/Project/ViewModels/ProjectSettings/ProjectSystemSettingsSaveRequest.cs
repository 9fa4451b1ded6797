/*
 * Carries the submitted system settings. The connection string mode is sent as a string, and the
 * connection string text appears only on this side. The configuration version arrives as Version,
 * not under the view model's ConfigurationVersion name.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectSystemSettingsSaveRequest
{
    public bool PreventXss { get; set; }
    public bool AllowProjectManagerEditProjectSettings { get; set; }
    public bool EnableExperimentalPerformanceOptimizationFeatures { get; set; }
    public bool EnableChangeLog { get; set; }
    public string? AlternativeResourcesFolderPath { get; set; }
    public string? Version { get; set; }
    public string? AlternativeConnectionStringMode { get; set; }
    public string? AlternativeConnectionString { get; set; }
    public string? AlternativeConnectionStringProviderName { get; set; }
    public string? AlternativeTitle { get; set; }
    public bool EnableStateImageBackgroundQueuing { get; set; }
}
