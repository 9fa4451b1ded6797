/*
 * Holds the values an about page shows: the title, two version strings, the build date as a raw
 * value and in two text forms, and three link addresses.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc {

  using System;

  public sealed class AboutViewModel {

    public string ApplicationTitle { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string FileVersion { get; set; } = string.Empty;

    /// <summary>
    /// Nothing here derives these two text forms from BuildDate, so whoever fills the model must
    /// keep all three in step.
    /// </summary>
    public string BuildDateText { get; set; } = string.Empty;
    public string BuildDateAgo { get; set; } = string.Empty;

    public string HomeUrl { get; set; } = string.Empty;
    public string ManualUrl { get; set; } = string.Empty;
    public string SupportUrl { get; set; } = string.Empty;

    public DateTime BuildDate { get; set; }

  }

}
