using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Theo dõi kết quả sinh bảng báo cáo yêu cầu.</summary>
/// <param name="Table">Bảng dữ liệu đã dựng xong.</param>
/// <param name="Title">Tiêu đề của bảng.</param>
/// <param name="FolderCount">Số thư mục xuất hiện trong kết quả.</param>
/// <param name="DocumentCount">Số tài liệu yêu cầu.</param>
/// <param name="ChapterCount">Số chương yêu cầu.</param>
/// <param name="AttachmentCount">Số tài liệu đính kèm.</param>
/// <param name="VisibleLinkedTestCaseCount">Số test case liên kết hiển thị.</param>
/// <param name="HiddenLinkedTestCaseCount">Số test case liên kết bị ẩn.</param>
public sealed record RequirementsReportResult(
    DataTable Table,
    string Title,
    int FolderCount,
    int DocumentCount,
    int ChapterCount,
    int AttachmentCount,
    int VisibleLinkedTestCaseCount,
    int HiddenLinkedTestCaseCount);
