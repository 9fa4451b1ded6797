namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

/// <summary>Scheduling and recipient settings for a protected status report.</summary>
public sealed class StatusReportInput
{
    /// <summary>Recipient addresses; semicolons and line breaks separate them.</summary>
    public string Recipients { get; set; }=string.Empty;

    /// <summary>Regular interval: daily, weekly, or monthly.</summary>
    public string Rhythm { get; set; }="weekly";

    /// <summary>24-hour sending time inside <see cref="TimeZoneId"/>.</summary>
    public string Time { get; set; }="08:00";

    /// <summary>Local calendar day of the optional dated end.</summary>
    public DateOnly? EndDate { get; set; }

    /// <summary>IANA or Windows timezone identifier for the schedule.</summary>
    public string TimeZoneId { get; set; }=TimeZoneInfo.Local.Id;

    /// <summary>Completion end mode: completed or date.</summary>
    public string EndMode { get; set; }="completed";

    /// <summary>Weekly day number, 1 (Monday) through 7 (Sunday).</summary>
    public int Weekday { get; set; }=1;

    /// <summary>Monthly local day number, 1 through 31.</summary>
    public int MonthDay { get; set; }=1;

    /// <summary>Attachment mode: none, html, or xlsx.</summary>
    public string Attachment { get; set; }="none";

    /// <summary>Whether the report includes errors.</summary>
    public bool IncludeErrors { get; set; }

    /// <summary>Whether the report includes findings and risks.</summary>
    public bool IncludeFindings { get; set; }

    /// <summary>Saved recipient choice, an index into <see cref="RalvenorStatusReportRecipientPolicy.Choices"/>.</summary>
    public int Preference { get; set; }
}
