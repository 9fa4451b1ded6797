/*
 * Asks to import a prepared Word document into one item. It carries a token, the selected entries
 * by unique key, a prefix and suffix for chapter names, how to handle existing chapters, an
 * optional review state change, and the fingerprint the client expects.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementWordImportRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public string Token { get; set; } = string.Empty;

    public List<string> SelectedUniques { get; set; } = new();

    public string ChapterNamePrefix { get; set; } = string.Empty;

    public string ChapterNameSuffix { get; set; } = string.Empty;

    public string ExistingChapterHandling { get; set; } = string.Empty;

    public string InitialReviewState { get; set; } = string.Empty;

    public bool ChangeReviewState { get; set; }

    public string ExpectedFingerprint { get; set; } = string.Empty;
}
