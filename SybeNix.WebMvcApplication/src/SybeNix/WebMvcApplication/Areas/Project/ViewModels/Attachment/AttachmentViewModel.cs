/*
 * Holds one attachment's values in settable properties without logic, so whoever fills it must
 * keep the paired values consistent.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;

public sealed class AttachmentViewModel
{
    public int ID { get; set; }
    public string FileName { get; set; }
    public string OriginalFileName { get; set; }
    public string Remarks { get; set; }
    public string Ext { get; set; }
    public int FileSize { get; set; }
    public string FileSizeIntelli { get; set; }
    public string FileChangeDate { get; set; }
    /// <summary>
    /// A numeric companion to the text FileChangeDate, which lets rows be ordered by number rather
    /// than by that string.
    /// </summary>
    public long FileChangeDateSortValue { get; set; }
    public bool IsDynamicallyLinked { get; set; }
    public string PreviewKind { get; set; }
    public bool CanPreview { get; set; }
}
