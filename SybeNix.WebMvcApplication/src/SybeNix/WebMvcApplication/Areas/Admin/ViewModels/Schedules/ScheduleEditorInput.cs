/*
 * Holds the schedule editor's form fields. It translates between a stored five-field cron and the
 * simple editor modes (hourly, daily, weekly, monthly) or raw advanced input. From reads a job's
 * cron and picks the matching mode, falling back to advanced. BuildCron turns the chosen mode's
 * fields back into a cron, or null when they are out of range. ScheduleDisplay also uses From to
 * describe jobs in words.
 */
using System.Globalization;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

/// <summary>POSTed fields of the schedule editor. Simple mode speaks local wall-clock time in a
/// named zone.</summary>
public sealed class ScheduleEditorInput
{
    public long Id { get; set; }
    public long Revision { get; set; }
    public string? Name { get; set; }
    public string Kind { get; set; } = "recalculate";
    public Guid? ProjectUniqueId { get; set; }
    public Guid? LdapConfigurationId { get; set; }
    public string TimeZoneId { get; set; } = TimeZoneInfo.Local.Id;
    public string Mode { get; set; } = "daily";
    public string Time { get; set; } = "02:00";
    public int HourlyMinute { get; set; }
    public int MonthDay { get; set; } = 1;
    public int[] Weekdays { get; set; } = [];
    public string? Cron { get; set; }
    public bool Enabled { get; set; } = true;
    public bool NotifyOnFailure { get; set; }

    /// <summary>Loads an existing job into the editor, reconstructing the simple-mode rendering of
    /// its cron. A cron the simple frame cannot express is shown (and kept) as advanced.</summary>
    internal static ScheduleEditorInput From(ScheduledJob job)
    {
        // Mode starts as advanced and only becomes a simple mode when the cron has exactly the
        // expected shape. Unmatched crons keep their text in Cron.
        var input = new ScheduleEditorInput
        {
            Id = job.Id,
            Revision = job.Revision,
            Name = job.Name,
            Kind = job.Kind,
            ProjectUniqueId = string.IsNullOrEmpty(job.ProjectUniqueId) ? null : Guid.Parse(job.ProjectUniqueId),
            LdapConfigurationId = job.LdapConfigurationId,
            TimeZoneId = job.TimeZoneId,
            Cron = job.Cron,
            Mode = "advanced",
            Enabled = job.Enabled,
            NotifyOnFailure = job.NotifyOnFailure
        };
        var parts = job.Cron.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 5 || parts[3] != "*" ||
            !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var minute) ||
            minute is < 0 or > 59)
        {
            return input;
        }
        if (parts[1] == "*" && parts[2] == "*" && parts[4] == "*")
        {
            input.Mode = "hourly";
            input.HourlyMinute = minute;
            return input;
        }
        if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var hour) ||
            hour is < 0 or > 23)
        {
            return input;
        }
        // Time is filled before any mode is chosen. A cron such as "0 2 15 * 1" matches no branch
        // below, so it stays advanced but still carries "02:00".
        input.Time = new TimeOnly(hour, minute).ToString("HH:mm", CultureInfo.InvariantCulture);
        // The three checks are separate ifs, but their conditions cannot overlap. For example, "0
        // 2 * * *" becomes daily, "30 2 15 * *" becomes monthly with day 15, and "0 2 * * 1,3"
        // becomes weekly with days [1,3].
        if (parts[2] == "*" && parts[4] == "*")
        {
            input.Mode = "daily";
        }
        if (parts[4] == "*" && int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out var monthDay) &&
            monthDay is > 0 and <= 31)
        {
            input.Mode = "monthly";
            input.MonthDay = monthDay;
        }
        if (parts[2] == "*" && System.Text.RegularExpressions.Regex.IsMatch(parts[4], @"^[0-6](,[0-6])*$"))
        {
            input.Mode = "weekly";
            input.Weekdays = parts[4].Split(',').Select(int.Parse).ToArray();
        }
        return input;
    }

    /// <summary>The cron for the chosen mode; <c>null</c> when the simple-mode frame is unusable.</summary>
    internal string? BuildCron()
    {
        // Advanced mode returns the typed cron unchecked, and it may be null. The other modes
        // rebuild a cron from their fields.
        if (Mode == "advanced")
        {
            return Cron;
        }
        if (Mode == "hourly")
        {
            // For example, HourlyMinute 15 gives "15 * * * *".
            return HourlyMinute is < 0 or > 59 ? null : FormattableString.Invariant($"{HourlyMinute} * * * *");
        }
        // Every day-based mode needs Time in exact "HH:mm" form. "2:30" or "02:30:00" gives null.
        if (!TimeOnly.TryParseExact(Time, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None,
                out var at))
        {
            return null;
        }
        // Cron puts the minute before the hour, so a Time of "02:30" becomes "30 2".
        var dayTime = FormattableString.Invariant($"{at.Minute} {at.Hour}");
        return Mode switch
        {
            "daily" => $"{dayTime} * * *",
            "weekly" when Weekdays.Length is > 0 and <= 7 && Weekdays.All(day => day is >= 0 and <= 6) =>
                $"{dayTime} * * {string.Join(',', Weekdays.Distinct().Order().Select(day => day.ToString(CultureInfo.InvariantCulture)))}",
            "monthly" when MonthDay is > 0 and <= 31 => FormattableString.Invariant($"{dayTime} {MonthDay} * *"),
            _ => null
        };
    }
}
