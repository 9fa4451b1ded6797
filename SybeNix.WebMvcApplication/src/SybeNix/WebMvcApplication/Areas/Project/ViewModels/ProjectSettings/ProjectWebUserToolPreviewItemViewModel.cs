/*
 * A Title and Url pair plus an IsSeparator flag, without logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectWebUserToolPreviewItemViewModel
{
    public string Title { get; set; }
    public string Url { get; set; }
    public bool IsSeparator { get; set; }
}
