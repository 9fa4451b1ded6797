/*
 * Carries an editor key and the height to store for it.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectSettingsEditorHeightSaveRequest
{
    public string? EditorKey { get; set; }
    public int Height { get; set; }
}
