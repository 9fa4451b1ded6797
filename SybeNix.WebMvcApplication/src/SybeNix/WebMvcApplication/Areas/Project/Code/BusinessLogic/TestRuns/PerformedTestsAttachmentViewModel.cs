/*
 * Plain settable properties holding one attachment's display data; the class has no logic, so
 * every value is whatever the code that builds it assigns.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public sealed class PerformedTestsAttachmentViewModel
{
    public int ID { get; set; }
    public string FileName { get; set; }
    public string OriginalFileName { get; set; }
    public string Remarks { get; set; }
    public int FileSize { get; set; }
    public string FileSizeIntelli { get; set; }
    /// <summary>
    /// The change date is held twice, as text here and as a long below, and nothing in this class
    /// keeps the two in step.
    /// </summary>
    public string FileChangeDate { get; set; }
    public long FileChangeDateSortValue { get; set; }
    public string Source { get; set; }
    public bool IsDynamicallyLinked { get; set; }
    public bool CanEdit { get; set; }
    public bool CanDelete { get; set; }
    public string PreviewKind { get; set; }
    public bool CanPreview { get; set; }
    public string PreviewUrl { get; set; }
    public string DownloadUrl { get; set; }
}
