using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Một dòng trong danh sách link Status đang chia sẻ.</summary>
public sealed record StatusShareListRow(StatusShareSummary Link, string Title);
