using SybeNix.WebMvcApplication.Code.Services.StatusReports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Danh sách link Status đang chia sẻ cùng các báo cáo email đã lập lịch.</summary>
internal sealed record StatusShareListPage(IReadOnlyList<StatusShareListRow> Links, IReadOnlyList<StatusReportSubscription> Reports);
