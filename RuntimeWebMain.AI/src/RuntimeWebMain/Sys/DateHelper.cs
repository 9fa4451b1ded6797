using RuntimeWebMain.Localization;
using System;

namespace RuntimeWebMain.Sys;

/// <summary>
/// Some methods to work with date and time.
/// </summary>
public static class DateHelper
{
    /// <summary>
    /// Seconds.
    /// </summary>
    public static double ToleranceSeconds => 5;

    /// <summary>
    /// Determines whether a date is older than the compared date by specific amount.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <param name="compareTo">The date to compare to.</param>
    /// <returns></returns>
    public static bool IsOlderThan(this DateTime dt, DateTime compareTo)
        => dt.AddSeconds(ToleranceSeconds) < compareTo;

    /// <summary>
    /// Determines whether a date is newer than the compared date by specific amount.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <param name="compareTo">The date to compare to.</param>
    /// <returns></returns>
    public static bool IsNewerThan(this DateTime dt, DateTime compareTo)
    {
        // Moves dt back by the tolerance, so dt must be more than 5 seconds after compareTo. Two
        // dates exactly 5 seconds apart are neither newer, older nor the same.
        dt = dt.AddSeconds(-ToleranceSeconds);
        return dt > compareTo;
    }

    /// <summary>
    /// Determines whether the dates are same by specific amount.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <param name="compareTo">The date to compare to.</param>
    /// <returns></returns>
    public static bool IsSameAs(this DateTime dt, DateTime compareTo)
        => Math.Abs((dt - compareTo).TotalSeconds) < ToleranceSeconds;

    /// <summary>
    /// Determines whether the date is empty.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <returns></returns>
    public static bool IsDateEmpty(this DateTime dt)
        => dt <= new DateTime(2000, 1, 1);

    /// <summary>
    /// Determines whether the date is empty.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <returns></returns>
    public static bool IsDateEmpty(this DateTime? dt)
        => dt == null ? true : dt.Value <= new DateTime(2000, 1, 1);

    /// <summary>
    /// Determines whether the date is valid.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <returns></returns>
    public static bool IsDateValid(this DateTime dt)
        => !IsDateEmpty(dt);

    /// <summary>
    /// Determines whether the date is valid.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <returns></returns>
    public static bool IsDateValid(this DateTime? dt)
        => !IsDateEmpty(dt);

    /// <summary>
    /// Formats the date for usage history graph.
    /// </summary>
    /// <param name="dt">The date.</param>
    /// <returns></returns>
    public static string FormatForUsageGraph(this DateTime dt)
    {
        // Compares against local today. A date exactly seven days ago, and any future date, still
        // take the second format; only older dates take the first.
        if (dt.Date == DateTime.Today)
            return Resources.DateToday;
        if (dt.Date == DateTime.Today.AddDays(-1).Date)
            return Resources.DateYesterday;
        if (dt.Date < DateTime.Today.AddDays(-7))
            return dt.ToString(Resources.DateFormatString1);
        return dt.ToString(Resources.DateFormatString2);
    }

    /// <summary>
    /// Gets the last N work days.
    /// </summary>
    /// <param name="nowDate">The now date.</param>
    /// <param name="days">The days.</param>
    /// <param name="reverse">if set to <c>true</c> reverses output.</param>
    /// <returns></returns>
    public static DateTime[] GetLastNWorkDays(DateTime nowDate, int days, bool reverse = true)
    {
        // The result holds days + 1 entries: nowDate with its time of day, then each previous day
        // at midnight. With days = 3 on day D it holds D, D-1, D-2 and D-3, and reversing puts the
        // oldest first. When days is zero or less, only nowDate is returned.
        var res = new System.Collections.Generic.List<DateTime> { nowDate };

        var dt = nowDate;
        for (var i = 0; i < days; i++)
        {
            dt = dt.Date.AddDays(-1);
            res.Add(dt);
        }

        if (reverse)
            res.Reverse();

        return res.ToArray();
    }

    /// <summary>
    /// Formats the time span lazy.
    /// </summary>
    /// <param name="span">The span.</param>
    /// <returns></returns>
    public static string FormatTimeSpanLazy(TimeSpan span)
    {
        // Negative spans are mirrored, so past and future spans format alike. Counts are truncated
        // and use 30-day months and 365-day years: 45 days gives 1 month, 29 days gives 4 weeks
        // and 400 days gives 1 year. Anything under one second yields an empty string.
        if (span.Ticks < 0)
            span = new TimeSpan(-span.Ticks);
        if (span.TotalSeconds < 60)
            return formatSeconds((int)span.TotalSeconds);
        if (span.TotalMinutes < 60)
            return formatMinutes((int)span.TotalMinutes);
        if (span.TotalHours < 24)
            return formatHours((int)span.TotalHours);

        if (span.TotalDays < 7)
            return formatDays((int)span.TotalDays);
        if (span.TotalDays < 30)
            return formatWeeks((int)span.TotalDays / 7);
        if (span.TotalDays < 365)
            return formatMonths((int)span.TotalDays / 30);

        return formatYears((int)span.TotalDays / 365);
    }

    private static string FormatTimeSpanLazyDays(TimeSpan span)
    {
        if (span.Ticks < 0)
            span = new TimeSpan(-span.Ticks);
        // Spans under a day yield an empty string, which FormatAgoDays turns into its "today"
        // text. Counts of 1 and 2 get their own phrases, and larger counts use the "before"
        // pattern.
        if (span.TotalMinutes < 60)
            return string.Empty;
        if (span.TotalHours < 24)
            return string.Empty;

        if (span.TotalDays < 7)
        {
            var d = (int)span.TotalDays;
            if (d == 1)
                return Resources.DateYesterday2;
            if (d == 2)
                return Resources.DateYesterdayYesterday2;
            return string.Format(Resources.DateBefore0, formatDays(d));
        }
        if (span.TotalDays < 30)
        {
            var w = (int)span.TotalDays / 7;
            if (w == 1)
                return Resources.DatePreviousWeek2;
            if (w == 2)
                return Resources.DatePreviousPreviousWeek2;
            return string.Format(Resources.DateBefore0, formatWeeks(w));
        }
        if (span.TotalDays < 365)
        {
            var m = (int)span.TotalDays / 30;
            if (m == 1)
                return Resources.DatePreviousMonth2;
            if (m == 2)
                return Resources.DatePreviousPreviousMonth2;
            return string.Format(Resources.DateBefore0, formatMonths(m));
        }

        var y = (int)span.TotalDays / 365;
        if (y == 1)
            return Resources.DatePreviousYear2;
        if (y == 2)
            return Resources.DatePreviousPreviousYear2;
        return string.Format(Resources.DateBefore0, formatYears(y));
    }

    /// <summary>
    /// Formats the time span.
    /// </summary>
    /// <param name="span">The span.</param>
    /// <returns></returns>
    public static string FormatTimeSpan(TimeSpan span)
    {
        // Splits Days into 365-day years, 30-day months, 7-day weeks and days. For example, 400
        // days gives 1 year, 1 month, 0 weeks and 5 days. Only the largest nonzero unit and up to
        // two smaller ones are shown, and zero parts are dropped, so that prints "1 year, 1
        // month".
        var y = span.Days / 365;
        var m = (span.Days - y * 365) / 30;
        var w = (span.Days - y * 365 - m * 30) / 7;
        var d = (span.Days - y * 365 - m * 30 - w * 7);

        var h = span.Hours;
        var mi = span.Minutes;
        var s = span.Seconds;
        // Various formats.
        var formatted_y = formatYears(y);
        var formatted_m = formatMonths(m);
        var formatted_w = formatWeeks(w);
        var formatted_d = formatDays(d);
        var formatted_h = formatHours(h);
        var formatted_mi = formatMinutes(mi);
        var formatted_s = formatSeconds(s);

        var result = string.Empty;
        if (y > 0)
        {
            result = checkAdd(result, formatted_y);
            result = checkAdd(result, formatted_m);
            result = checkAdd(result, formatted_w);
        }
        else if (m > 0)
        {
            result = checkAdd(result, formatted_m);
            result = checkAdd(result, formatted_w);
            result = checkAdd(result, formatted_d);
        }
        else if (w > 0)
        {
            result = checkAdd(result, formatted_w);
            result = checkAdd(result, formatted_d);
            result = checkAdd(result, formatted_h);
        }
        else if (d > 0)
        {
            result = checkAdd(result, formatted_d);
            result = checkAdd(result, formatted_h);
            result = checkAdd(result, formatted_mi);
        }
        else if (h > 0)
        {
            result = checkAdd(result, formatted_h);
            result = checkAdd(result, formatted_mi);
        }
        else if (mi > 0)
            result = checkAdd(result, formatted_mi);
        else if (s > 0)
            result = checkAdd(result, formatted_s);
        else
        {
            // Span is empty.
            result = checkAdd(result, formatted_y);
            result = checkAdd(result, formatted_m);
            result = checkAdd(result, formatted_w);
            result = checkAdd(result, formatted_d);
            result = checkAdd(result, formatted_h);
            result = checkAdd(result, formatted_mi);
        }
        // This is reached only when every part is zero, so an empty span prints as zero minutes.
        if (string.IsNullOrEmpty(result))
            result += formatMinutesZero(mi);
        return result;
    }

    private static string formatYears(int p)
        => formatGeneric(p, Resources.DateYear, Resources.DateYears);

    private static string formatMonths(int p)
        => formatGeneric(p, Resources.DateMonth, Resources.DateMonths);

    private static string formatWeeks(int p)
        => formatGeneric(p, Resources.DateWeek, Resources.DateWeeks);

    private static string formatDays(int p)
        => formatGeneric(p, Resources.DateDay, Resources.DateDays);

    private static string formatHours(int p)
        => formatGeneric(p, Resources.DateHour, Resources.DateHours);

    private static string formatMinutes(int p)
        => formatGeneric(p, Resources.DateMinute, Resources.DateMinutes);

    private static string formatSeconds(int p)
        => formatGeneric(p, Resources.DateSecond, Resources.DateSeconds);

    private static string formatMinutesZero(int p)
        => formatGeneric(p, Resources.DateMinute, Resources.DateMinutes, true);

    /// <summary>
    /// Zero and negative counts give an empty string unless allowZero is set, which uses the plural
    /// form, as in "0 minutes". Only a count of 1 takes the singular.
    /// </summary>
    private static string formatGeneric(int p, string singular, string plural, bool allowZero = false)
        => p switch
        {
            int x when x > 0 => x == 1 ? $"{p} {singular}" : $"{p} {plural}",
            int x when allowZero => $"{p} {plural}",
            _ => string.Empty
        };

    /// <summary>
    /// Joins parts with ", " and skips empty ones, so dropped units never leave stray separators.
    /// </summary>
    private static string checkAdd(string result, string span)
    {
        if (!string.IsNullOrEmpty(span))
        {
            if (result.Length > 0)
                result += ", ";
            result += span;
        }
        return result;
    }

    /// <summary>
    /// Formats "ago" based on timespan: hours, time, date, etc.
    /// </summary>
    /// <param name="time">The last known time.</param>
    /// <param name="refTime">The reference time to compare to.</param>
    /// <returns></returns>
    public static string FormatAgo(this DateTime time, DateTime? refTime = null)
    {
        // Default(DateTime) equals MinValue, so an unset time reads as never.
        if (time <= DateTime.MinValue)
            return Resources.DateNever;
        refTime ??= DateTime.Now;

        var span = (TimeSpan)(refTime - time);
        // A time at or after the reference reads as just now, never as a future phrase.
        if (span.Ticks <= 0)
            return Resources.DateJustNow;
        var res = FormatTimeSpanLazy(span);
        // Sub-second spans format to an empty string, so they also read as just now.
        if (string.IsNullOrEmpty(res) || res.Trim().Length <= 0)
            return Resources.DateJustNow;
        return string.Format(Resources.DateAgo0, res);
    }

    /// <summary>
    /// Formats "In span" based on timespan: hours, time, date, etc.
    /// </summary>
    /// <param name="time">The time.</param>
    /// <param name="refTime">The reference time.</param>
    /// <returns></returns>
    public static string FormatFuture(DateTime time, DateTime refTime)
    {
        if (time <= DateTime.MinValue)
            return Resources.DateNever;
        var span = time - refTime;
        // Times at or before the reference read as now.
        if (span.Ticks <= 0)
            return Resources.DateNow;
        var res = FormatTimeSpanLazy(span);
        if (string.IsNullOrEmpty(res) || res.Trim().Length <= 0)
            return Resources.DateNow;
        return string.Format(Resources.DateIn0, res);
    }

    /// <summary>
    /// Formats the time span lazily (ago).
    /// </summary>
    /// <param name="time">The time.</param>
    /// <param name="refTime">The reference time.</param>
    /// <returns></returns>
    public static string FormatAgoDays(DateTime time, DateTime refTime)
    {
        if (time <= DateTime.MinValue)
            return Resources.DateNever;

        var span = (TimeSpan)(refTime - time);
        // Future times and spans under a day both read as today.
        if (span.Ticks <= 0)
            return Resources.DateToday2;
        var res = FormatTimeSpanLazyDays(span);
        if (string.IsNullOrEmpty(res) || res.Trim().Length <= 0)
            return Resources.DateToday2;
        return res;
    }
}
