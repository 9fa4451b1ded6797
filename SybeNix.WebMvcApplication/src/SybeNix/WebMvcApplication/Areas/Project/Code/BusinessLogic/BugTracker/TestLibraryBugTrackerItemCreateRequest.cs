namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public sealed class TestLibraryBugTrackerItemCreateRequest
{
    /// <summary>
    /// The entry fields of the new issue by their code name.
    /// </summary>
    public Dictionary<string, string> FieldValues { get; set; } = new();

    /// <summary>
    /// Attachments of the test case to send along.
    /// </summary>
    public int[] AttachmentIds { get; set; } = [];
}
