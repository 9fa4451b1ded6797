/*
 * Result of a bug tracker comment import: a success flag, a message, the number of imported notes
 * and the imported items.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class BugTrackerCommentImportResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public int ImportedNoteCount { get; set; }

    public List<BugTrackerCommentImportItemViewModel> Items { get; set; } = [];
}
