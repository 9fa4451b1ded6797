/*
 * Immutable result shapes for an attachment report. Each file type gets a summary of its
 * attachment count, missing-file count and total bytes, and the overall result bundles a DataTable
 * and a title with totals and that per-type list.
 */
using System.Collections.Generic;
using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public sealed record TestLibraryAttachmentReportFileTypeSummary(
        string FileType,
        int AttachmentCount,
        int MissingFileCount,
        long TotalFileSizeBytes);

    public sealed record TestLibraryAttachmentReportResult(
        DataTable Table,
        string Title,
        int TestUnitCount,
        int TestCaseCount,
        int TestCaseWithAttachmentCount,
        int AttachmentCount,
        int MissingFileCount,
        long TotalFileSizeBytes,
        IReadOnlyList<TestLibraryAttachmentReportFileTypeSummary>
            FileTypeSummaries);
}
