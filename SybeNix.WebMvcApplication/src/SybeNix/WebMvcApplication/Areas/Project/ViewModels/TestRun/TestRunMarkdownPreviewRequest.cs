/*
 * Request body that carries the Markdown text for a test run preview; the text may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunMarkdownPreviewRequest
{
    public string? Markdown { get; set; }
}
