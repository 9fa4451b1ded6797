/*
 * Holds the result of an attachment report preview. It carries a success flag and message, a
 * title, counts of units, cases, cases with attachments, attachments and missing files, and the
 * total size as a preformatted caption. A list holds the breakdown by file type, using the second
 * class below.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryAttachmentReportPreviewResponseViewModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public int TestUnitCount { get; set; }
        public int TestCaseCount { get; set; }
        public int TestCaseWithAttachmentCount { get; set; }
        public int AttachmentCount { get; set; }
        public int MissingFileCount { get; set; }
        public string TotalFileSizeCaption { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so callers can add rows without creating it first.
        /// </summary>
        public System.Collections.Generic.List<TestLibraryAttachmentReportFileTypeSummaryViewModel> FileTypeSummaries { get; set; } = new System.Collections.Generic.List<TestLibraryAttachmentReportFileTypeSummaryViewModel>();
    }

    /// <summary>
    /// One row of the breakdown: attachment and missing-file counts and a size caption for a single
    /// file type, all as display-ready values.
    /// </summary>
    public sealed class TestLibraryAttachmentReportFileTypeSummaryViewModel
    {
        public string FileType { get; set; } = string.Empty;
        public int AttachmentCount { get; set; }
        public int MissingFileCount { get; set; }
        public string TotalFileSizeCaption { get; set; } = string.Empty;
    }
}
