/*
 * Carries a project description for display and editing, and the raw text sent back for saving or
 * previewing.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectDescriptionIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    /// <summary>
    /// DescriptionRaw is the editable input that the requests send back, while DescriptionHtml and
    /// PlainTextDescription hold other forms of the description.
    /// </summary>
    public string DescriptionRaw { get; set; } = string.Empty;
    public string DescriptionHtml { get; set; } = string.Empty;
    public string PlainTextDescription { get; set; } = string.Empty;
    public bool IsMarkdown { get; set; }
    public int DescriptionEditorHeight { get; set; }
    public string TextEditorModeName { get; set; } = string.Empty;
}

public sealed class ProjectDescriptionSaveRequest
{
    public string DescriptionRaw { get; set; }
}

public sealed class ProjectDescriptionPreviewRequest
{
    public string DescriptionRaw { get; set; }
}
