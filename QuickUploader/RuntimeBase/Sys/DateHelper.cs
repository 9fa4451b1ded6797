/*
 * Compares DateTime values within a five-second tolerance, treats values at or before a fixed
 * cutoff as unset, and turns dates and TimeSpans into text built from resource strings. FormatAgo
 * and FormatFuture pass the gap to FormatTimeSpanLazy, which names only the largest whole unit.
 * FormatAgoDays uses a day-based variant that has named labels for counts of one or two.
 * FormatTimeSpan instead lists up to three adjacent units. All unit text goes through
 * formatGeneric for singular or plural, and checkAdd joins the pieces with commas.
 */
using QuickUploader.RuntimeBase.Properties;

namespace QuickUploader.RuntimeBase.Sys;

public static class DateHelper
{
    public static double ToleranceSeconds => 5;

    /// <summary>
    /// True only when dt is more than the tolerance earlier than compareTo: 8 seconds earlier still
    /// leaves dt+5 before compareTo, so true; 3 seconds earlier gives false.
    /// </summary>
    public static bool IsOlderThan(this DateTime dt, DateTime compareTo)
    {
        return (dt.AddSeconds(ToleranceSeconds) < compareTo);
    }

    /// <summary>
    /// Mirror of IsOlderThan: 8 seconds later counts as newer, 3 seconds later does not.
    /// </summary>
    public static bool IsNewerThan(this DateTime dt, DateTime compareTo)
    {
        return (dt.AddSeconds(-ToleranceSeconds) > compareTo);
    }

    /// <summary>
    /// The absolute difference makes this symmetric, so 3 seconds apart in either direction counts
    /// as the same.
    /// </summary>
    public static bool IsSameAs(this DateTime dt, DateTime compareTo)
    {
        return Math.Abs((dt - compareTo).TotalSeconds) < ToleranceSeconds;
    }

    /// <summary>
    /// default(DateTime) lies before the cutoff, so an unassigned value counts as empty.
    /// </summary>
    public static bool IsDateEmpty(this DateTime dt)
    {
        return (dt <= new DateTime(2000, 1, 1));
    }

    /// <summary>
    /// A lifted comparison with null is false, so the explicit null test is what makes a null value
    /// count as empty.
    /// </summary>
    public static bool IsDateEmpty(this DateTime? dt)
    {
        return (dt is null || dt <= new DateTime(2000, 1, 1));
    }

    public static bool IsDateValid(this DateTime dt)
    {
        return !dt.IsDateEmpty();
    }

    public static bool IsDateValid(this DateTime? dt)
    {
        return !dt.IsDateEmpty();
    }

    /// <summary>
    /// Labels by calendar day relative to the local today, ignoring the time of day.
    /// </summary>
    public static string FormatForUsageGraph(this DateTime dt)
    {
        if (dt.Date == DateTime.Today)
        {
            return Resources.DateToday;
        }

        if (dt.Date == DateTime.Today.AddDays(-1).Date)
        {
            return Resources.DateYesterday;
        }

        // Dates two to seven days back fall through to DateFormatString2; only dates more than
        // seven days before today use DateFormatString1.
        if (dt.Date < DateTime.Today.AddDays(-7))
        {
            return dt.ToString(Resources.DateFormatString1);
        }

        return dt.ToString(Resources.DateFormatString2);
    }

    /// <summary>
    /// Returns days + 1 entries: nowDate itself, with its time kept, then midnight of each
    /// preceding calendar date. For days = 2 that is nowDate, nowDate.Date minus one day and minus
    /// two days, and the default reverse puts the oldest first. A days value below one yields only
    /// nowDate.
    /// </summary>
    public static DateTime[] GetLastNWorkDays(DateTime nowDate, int days, bool reverse = true)
    {
        IList<DateTime> workdays = new List<DateTime>
        {
            nowDate
        };

        var current = nowDate;
        for (var i = 0; i < days; i++)
        {
            current = current.Date.AddDays(-1);
            workdays.Add(current);
        }

        if (reverse)
        {
            workdays = workdays.Reverse().ToList();
        }

        return workdays.ToArray();
    }

    /// <summary>
    /// Truncates to the largest whole unit. 90 minutes gives 1 hour, and 45 days gives 1 month
    /// because months are 30 days. Anything under one second gives an empty string because
    /// formatGeneric drops zero counts.
    /// </summary>
    public static string FormatTimeSpanLazy(TimeSpan span)
    {
        if (span.Ticks < 0)
        {
            span = new TimeSpan(-span.Ticks);
        }

        if (span.TotalSeconds < 60)
        {
            return formatSeconds((int)span.TotalSeconds);
        }

        if (span.TotalMinutes < 60)
        {
            return formatMinutes((int)span.TotalMinutes);
        }

        if (span.TotalHours < 24)
        {
            return formatHours((int)span.TotalHours);
        }

        if (span.TotalDays < 7)
        {
            return formatDays((int)span.TotalDays);
        }

        if (span.TotalDays < 30)
        {
            // The cast binds before the division, so whole days are divided as integers: 20 days
            // gives 2 weeks.
            return formatWeeks((int)span.TotalDays / 7);
        }

        if (span.TotalDays < 365)
        {
            return formatMonths((int)span.TotalDays / 30);
        }

        return formatYears((int)span.TotalDays / 365);
    }

    /// <summary>
    /// Used by FormatAgoDays. Spans under 24 hours return empty, which the caller turns into its
    /// today label. Counts of one or two get their own resource labels instead of a number.
    /// </summary>
    private static string FormatTimeSpanLazyDays(TimeSpan span)
    {
        if (span.Ticks < 0)
        {
            span = new TimeSpan(-span.Ticks);
        }

        if (span.TotalMinutes < 60)
        {
            return string.Empty;
        }

        if (span.TotalHours < 24)
        {
            return string.Empty;
        }

        if (span.TotalDays < 7)
        {
            // For example, 36 hours gives TotalDays 1.5, truncated to 1, which selects
            // DateYesterday2; 4 days becomes DateBefore0 wrapped around the day count.
            var d = (int)span.TotalDays;
            if (d == 1)
            {
                return Resources.DateYesterday2;
            }

            if (d == 2)
            {
                return Resources.DateYesterdayYesterday2;
            }

            return string.Format(Resources.DateBefore0, formatDays(d));
        }

        if (span.TotalDays < 30)
        {
            // 9 days gives w = 1 and the previous-week label; 27 days gives w = 3 and the generic
            // form.
            var w = (int)span.TotalDays / 7;
            if (w == 1)
            {
                return Resources.DatePreviousWeek2;
            }

            if (w == 2)
            {
                return Resources.DatePreviousPreviousWeek2;
            }

            return string.Format(Resources.DateBefore0, formatWeeks(w));
        }

        if (span.TotalDays < 365)
        {
            var m = (int)span.TotalDays / 30;
            if (m == 1)
            {
                return Resources.DatePreviousMonth2;
            }

            if (m == 2)
            {
                return Resources.DatePreviousPreviousMonth2;
            }

            return string.Format(Resources.DateBefore0, formatMonths(m));
        }

        var y = (int)span.TotalDays / 365;
        if (y == 1)
        {
            return Resources.DatePreviousYear2;
        }

        if (y == 2)
        {
            return Resources.DatePreviousPreviousYear2;
        }

        return string.Format(Resources.DateBefore0, formatYears(y));
    }

    /// <summary>
    /// Splits span.Days into 365-day years, 30-day months and 7-day weeks, then shows up to three
    /// adjacent units starting at the largest nonzero one. For 400 days and 3 hours: y = 1, m = 1,
    /// w = 0 and d = 5, so the y branch yields 1 year, 1 month. checkAdd skips the empty weeks
    /// text.
    /// </summary>
    public static string FormatTimeSpan(TimeSpan span)
    {
        var y = span.Days / 365;
        var m = (span.Days - (y * 365)) / 30;
        var w = (span.Days - (y * 365) - (m * 30)) / 7;
        var d = span.Days - (y * 365) - (m * 30) - (w * 7);
        var h = span.Hours;
        var i = span.Minutes;
        var s = span.Seconds;

        var sy = formatYears(y);
        var sm = formatMonths(m);
        var sw = formatWeeks(w);
        var sd = formatDays(d);
        var sh = formatHours(h);
        var si = formatMinutes(i);
        var ss = formatSeconds(s);

        var result = string.Empty;
        if (y > 0)
        {
            result = checkAdd(result, sy);
            result = checkAdd(result, sm);
            result = checkAdd(result, sw);
        }
        else
        {
            if (m > 0)
            {
                result = checkAdd(result, sm);
                result = checkAdd(result, sw);
                result = checkAdd(result, sd);
            }
            else
            {
                if (w > 0)
                {
                    result = checkAdd(result, sw);
                    result = checkAdd(result, sd);
                    result = checkAdd(result, sh);
                }
                else
                {
                    if (d > 0)
                    {
                        result = checkAdd(result, sd);
                        result = checkAdd(result, sh);
                        result = checkAdd(result, si);
                    }
                    else
                    {
                        if (h > 0)
                        {
                            result = checkAdd(result, sh);
                            result = checkAdd(result, si);
                        }
                        else
                        {
                            if (i > 0)
                            {
                                result = checkAdd(result, si);
                            }
                            else
                            {
                                if (s > 0)
                                {
                                    result = checkAdd(result, ss);
                                }
                                else
                                {
                                    // Every unit here is zero or below, so formatGeneric returns
                                    // empty strings and the fallback below supplies the text.
                                    result = checkAdd(result, sy);
                                    result = checkAdd(result, sm);
                                    result = checkAdd(result, sw);
                                    result = checkAdd(result, sd);
                                    result = checkAdd(result, sh);
                                    result = checkAdd(result, si);
                                }
                            }
                        }
                    }
                }
            }
        }

        // An all-zero span ends here as 0 with the plural minute word, through allowZero.
        if (string.IsNullOrEmpty(result))
        {
            result += formatMinutesZero(i);
        }

        return result;
    }

    private static string formatYears(int p) => formatGeneric(p, Resources.DateYear, Resources.DateYears);

    private static string formatMonths(int p) => formatGeneric(p, Resources.DateMonth, Resources.DateMonths);

    private static string formatWeeks(int p) => formatGeneric(p, Resources.DateWeek, Resources.DateWeeks);

    private static string formatDays(int p) => formatGeneric(p, Resources.DateDay, Resources.DateDays);

    private static string formatHours(int p) => formatGeneric(p, Resources.DateHour, Resources.DateHours);

    private static string formatMinutes(int p) => formatGeneric(p, Resources.DateMinute, Resources.DateMinutes);

    private static string formatSeconds(int p) => formatGeneric(p, Resources.DateSecond, Resources.DateSeconds);

    private static string formatMinutesZero(int p) => formatGeneric(p, Resources.DateMinute, Resources.DateMinutes, true);

    /// <summary>
    /// Counts above one take the plural and exactly one takes the singular. Zero and negative
    /// counts give an empty string unless allowZero is set, which keeps the number with the plural.
    /// </summary>
    private static string formatGeneric(int p, string singular, string plural, bool allowZero = false)
    {
        return p switch
        {
            > 1 => $"{p} {plural}",
            1 => $"{p} {singular}",
            _ => allowZero ? $"{p} {plural}" : string.Empty
        };
    }

    /// <summary>
    /// Empty pieces are skipped, so absent units leave no stray separators.
    /// </summary>
    private static string checkAdd(string result, string span)
    {
        if (!string.IsNullOrEmpty(span))
        {
            if (result.Length > 0)
            {
                result += ", ";
            }

            result += span;
        }

        return result;
    }

    /// <summary>
    /// Only DateTime.MinValue counts as never here, not the IsDateEmpty cutoff. refTime defaults to
    /// the local clock. Times at or after it read as just now, and so do gaps under one second,
    /// where FormatTimeSpanLazy returns empty.
    /// </summary>
    public static string FormatAgo(this DateTime time, DateTime? refTime = null)
    {
        if (time <= DateTime.MinValue)
        {
            return Resources.DateNever;
        }

        refTime ??= DateTime.Now;
        TimeSpan span = refTime.Value - time;

        if (span.Ticks <= 0)
        {
            return Resources.DateJustNow;
        }

        var d = FormatTimeSpanLazy(span);
        if (string.IsNullOrEmpty(d) || d.Trim().Length <= 0)
        {
            return Resources.DateJustNow;
        }

        return string.Format(Resources.DateAgo0, d);
    }

    /// <summary>
    /// Same scheme as FormatAgo with the difference reversed: times at or before refTime, or less
    /// than a second ahead, give the now label.
    /// </summary>
    public static string FormatFuture(DateTime time, DateTime refTime)
    {
        if (time <= DateTime.MinValue)
        {
            return Resources.DateNever;
        }

        TimeSpan span = time - refTime;

        if (span.Ticks <= 0)
        {
            return Resources.DateNow;
        }

        var d = FormatTimeSpanLazy(span);
        if (string.IsNullOrEmpty(d) || d.Trim().Length <= 0)
        {
            return Resources.DateNow;
        }

        return string.Format(Resources.DateIn0, d);
    }

    /// <summary>
    /// Times at or after refTime, and gaps under a day, give DateToday2, because
    /// FormatTimeSpanLazyDays returns empty for the gaps under a day; any other text it produces is
    /// returned as is.
    /// </summary>
    public static string FormatAgoDays(DateTime time, DateTime refTime)
    {
        if (time <= DateTime.MinValue)
        {
            return Resources.DateNever;
        }

        TimeSpan span = refTime - time;

        if (span.Ticks <= 0)
        {
            return Resources.DateToday2;
        }

        var d = FormatTimeSpanLazyDays(span);
        if (string.IsNullOrEmpty(d) || d.Trim().Length <= 0)
        {
            return Resources.DateToday2;
        }

        return d;
    }
}
