using System.Globalization;
using Microsoft.AspNetCore.Html;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

internal static class ScheduleDisplay
{
    /// <summary>
    /// Returns up to count occurrences strictly after from. Invalid, overlong or unparsable cron or
    /// zone input yields an empty array. Each found occurrence becomes the next starting point, so
    /// "0 2 * * *" from 01:00 gives 02:00 today, then 02:00 tomorrow, and so on. The loop ends
    /// early if the expression has no further occurrence. A negative count makes the List
    /// constructor throw.
    /// </summary>
    internal static DateTimeOffset[] Next(string cron, string timeZone, DateTimeOffset from, int count)
    {
        if (string.IsNullOrWhiteSpace(cron) || cron.Length > 120 ||
            string.IsNullOrWhiteSpace(timeZone) || timeZone.Length > 128 ||
            !TimeZoneInfo.TryFindSystemTimeZoneById(timeZone, out var zone) ||
            !Cronos.CronExpression.TryParse(cron, Cronos.CronFormat.Standard, out var expression))
        {
            return [];
        }
        var result = new List<DateTimeOffset>(count);
        while (result.Count < count)
        {
            var next = expression.GetNextOccurrence(from, zone, inclusive: false);
            if (next is null)
            {
                break;
            }
            result.Add(next.Value);
            from = next.Value;
        }
        return [.. result];
    }

    /// <summary>
    /// Converts to the named zone, falling back to the server's local zone when the id is null or
    /// not found. Prints the short date and time in the current culture plus the offset, for
    /// example "… (UTC+02:00)".
    /// </summary>
    internal static string FormatDate(DateTimeOffset date, string? zoneId = null)
    {
        var zone = zoneId is not null && TimeZoneInfo.TryFindSystemTimeZoneById(zoneId, out var chosen)
            ? chosen
            : TimeZoneInfo.Local;
        var localized = TimeZoneInfo.ConvertTime(date, zone);
        return $"{localized.ToString("g", CultureInfo.CurrentCulture)} (UTC{localized:zzz})";
    }

    /// <summary>A human frame of the cron, in the same words the editor's dropdown uses; the cron
    /// itself when no simple frame fits.</summary>
    internal static string Describe(ScheduledJob job)
    {
        // Reuses the editor's parsing, so a cron that the editor would open as advanced falls
        // through to the raw cron text. Time is either the "02:00" default or a value written as
        // "HH:mm", so the exact parse below has a valid value to read.
        var form = ScheduleEditorInput.From(job);
        var time = TimeOnly.ParseExact(form.Time, "HH:mm", CultureInfo.InvariantCulture).ToString("t", CultureInfo.CurrentCulture);
        return form.Mode switch
        {
            "hourly" => ScheduleRes.Format("HourlyAt", form.HourlyMinute),
            "daily" => ScheduleRes.Format("DailyAt", time),
            "weekly" => ScheduleRes.Format("WeeklyAt", string.Join(", ", form.Weekdays.Select(day =>
                CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)day))), time),
            "monthly" => ScheduleRes.Format("MonthlyAt", form.MonthDay, time),
            _ => job.Cron
        };
    }

    /// <summary>A run's length in hours, minutes or seconds.</summary>
    internal static string Duration(DateTimeOffset start, DateTimeOffset end)
    {
        // Picks the largest unit that is at least one. For example, 1h05m30s gives hours 1 and
        // minutes 5, and 90s gives minutes 1 and seconds 30. A negative span (end before start)
        // lands in the seconds branch and is clamped to 0.
        var span = end - start;
        if (span.TotalHours >= 1)
        {
            return ScheduleRes.Format("DurationHours", (int)span.TotalHours, span.Minutes);
        }
        return span.TotalMinutes >= 1
            ? ScheduleRes.Format("DurationMinutes", (int)span.TotalMinutes, span.Seconds)
            : ScheduleRes.Format("DurationSeconds", Math.Max(0, span.Seconds));
    }

    /// <summary>
    /// Maps a run status name to a CSS text colour class. Any unrecognised status, including case
    /// variants, gets the muted secondary class.
    /// </summary>
    internal static string StatusClass(string status) => status switch
    {
        "Failed" => "text-danger",
        "Succeeded" => "text-success",
        "Running" => "text-primary",
        "Interrupted" => "text-warning-emphasis",
        _ => "text-body-secondary"
    };
}
