using SybeNix.WebMvcApplication.Code.Services.StatusReports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Mô hình dialog chia sẻ trạng thái và báo cáo email.</summary>
public sealed class StatusShareDialogModel
{
    public string Kind { get; init; } = "";

    public string TargetId { get; init; } = "";
    public string Title { get; init; } = "";

    /// <summary>
    /// Defaults to 7 when the caller sets nothing.
    /// </summary>
    public int Days { get; set; } = 7;
    public bool IncludeErrors { get; set; }
    public bool IncludeFindings { get; set; }
    public bool CanShare { get; init; }
    public string Notice { get; set; }
    public string Email { get; set; }
    public string CreatedLink { get; set; }
    public string Error { get; set; }
    /// <summary>The created link's token, shown once.</summary>
    public string Token { get; set; }
    public DateTime? ExpiresAtUtc { get; set; }
    /// <summary>The created link's id, which a report made with it refers to.</summary>
    public Guid ExpectedRevision { get; set; }
    /// <summary>
    /// Each new model gets a fresh id; a value bound from a request replaces it.
    /// </summary>
    public Guid RequestId { get; set; } = Guid.NewGuid();
    public bool CanSchedule { get; init; }
    public bool ReportTab { get; init; }
    public bool EditReport { get; init; }
    public long ScheduleId { get; set; }
    public long Revision { get; set; }
    public DateTimeOffset? NextReport { get; set; }
    public string ReportError { get; set; }
    public bool ReportSaved { get; set; }
    /// <summary>
    /// Starts as an empty input, so Report is never null unless set to null.
    /// </summary>
    public StatusReportInput Report { get; set; } = new();
}
