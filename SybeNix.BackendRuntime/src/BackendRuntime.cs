/*
 * Static helpers for three jobs: building backend URLs from an app setting, turning time spans
 * into German relative-time text, and carrying runtime environment details in a serializable data
 * contract. The URL members read the alternativeBackendBaseUrl setting again on every access, so a
 * changed setting takes effect without restarting anything. The time formatters send each unit
 * through one shared pluralising routine. That routine returns an empty string for zero units, and
 * the callers treat an empty result as "just now" or "today".
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Runtime.Serialization;

namespace SybeNix.BackendRuntime
{
    public static class BackendHelper
    {
        /// <summary>
        /// The built-in backend root. ReplaceDefaultBackendUrl swaps it for the configured BaseUrl,
        /// and BaseUrl falls back to it when no alternative is configured.
        /// </summary>
        private const string DefaultBackendBaseUrl = "https://www.backend-vendor.example/modules/5.2/Backend";

        /// <summary>
        /// Null or empty text is returned unchanged. Otherwise every {DispatchUrl} and
        /// {BackendBaseUrl} token is replaced, and each property read goes back to configuration.
        /// </summary>
        public static string ExpandDispatchUrlPlaceholder(string text)
        {
            if (string.IsNullOrEmpty(text) == true)
            {
                return text;
            }

            return text.Replace("{DispatchUrl}", DispatchUrl)
                .Replace("{BackendBaseUrl}", BaseUrl);
        }

        /// <summary>
        /// Null, empty, or URLs that lack the default root pass through unchanged. Otherwise every
        /// occurrence of the root is rewritten. With no alternative configured, BaseUrl equals the
        /// default, so the string comes back the same.
        /// </summary>
        public static string ReplaceDefaultBackendUrl(string url)
        {
            if (string.IsNullOrEmpty(url) == true || url.Contains(DefaultBackendBaseUrl) == false)
            {
                return coreReplaceRegEx(url);
            }

            return coreReplaceRegEx(url.Replace(DefaultBackendBaseUrl, BaseUrl));
        }

        private static string coreReplaceRegEx(string url)
        {
            return url;
        }

        public static string BaseUrl
        {
            get
            {
                // Looked up on every access, so a missing or empty key silently selects the
                // default root.
                string alternative = ConfigurationManager.AppSettings["alternativeBackendBaseUrl"];
                string baseUrl = string.IsNullOrEmpty(alternative) == true ? DefaultBackendBaseUrl : alternative;
                return baseUrl.TrimEnd('/');
            }
        }

        public static string DispatchUrl
        {
            get
            {
                return BaseUrl + @"/Dispatch";
            }
        }
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// Picks the single largest fitting unit from truncated totals, after making a negative
        /// span positive. For example, 90 minutes gives TotalHours 1.5, which becomes "1 Stunde".
        /// 45 days gives 45/30 = 1, which becomes "1 Monat". 360–364 days still counts as months
        /// ("12 Monaten"). Under one minute, the count is 0 and formatMinutes returns an empty
        /// string.
        /// </summary>
        public static string FormatTimeSpanLazy(TimeSpan span)
        {
            if (span.Ticks < 0)
            {
                span = new TimeSpan(-span.Ticks);
            }

            if (span.TotalMinutes < 60)
            {
                return formatMinutes((int)span.TotalMinutes);
            }
            else if (span.TotalHours < 24)
            {
                return formatHours((int)span.TotalHours);
            }
            else if (span.TotalDays < 7)
            {
                return formatDays((int)span.TotalDays);
            }
            else if (span.TotalDays < 30)
            {
                return formatWeeks((int)span.TotalDays / 7);
            }
            else if (span.TotalDays < 365)
            {
                return formatMonths((int)span.TotalDays / 30);
            }

            return formatYears((int)span.TotalDays / 365);
        }

        /// <summary>
        /// Works at day granularity. Spans under 24 hours return an empty string, which
        /// FormatAgoDays turns into "heute". Counts of 1 and 2 get dedicated words, and larger
        /// counts get "vor" plus the dative plural. For example, 10 days gives weeks 1, which
        /// becomes "letzte Woche". 3 days becomes "vor 3 Tagen".
        /// </summary>
        public static string FormatTimeSpanLazyDays(TimeSpan span)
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
                int days = (int)span.TotalDays;

                if (days == 1)
                {
                    return "gestern";
                }

                if (days == 2)
                {
                    return "vorgestern";
                }

                return @"vor " + formatDays(days);
            }

            if (span.TotalDays < 30)
            {
                int weeks = (int)span.TotalDays / 7;

                if (weeks == 1)
                {
                    return "letzte Woche";
                }

                if (weeks == 2)
                {
                    return "vorletzte Woche";
                }

                return @"vor " + formatWeeks(weeks);
            }

            if (span.TotalDays < 365)
            {
                int months = (int)span.TotalDays / 30;

                if (months == 1)
                {
                    return "letzten Monat";
                }

                if (months == 2)
                {
                    return "vorletzten Monat";
                }

                return @"vor " + formatMonths(months);
            }

            int years = (int)span.TotalDays / 365;

            if (years == 1)
            {
                return "letztes Jahr";
            }

            if (years == 2)
            {
                return "vorletztes Jahr";
            }

            return @"vor " + formatYears(years);
        }

        /// <summary>
        /// Uses the Days, Hours and Minutes components, not the totals. It splits days into 365-day
        /// years, 30-day months and 7-day weeks, then shows the largest non-zero unit and the next
        /// two below it. Zero units come back empty and are skipped. For example, 400 days and 5
        /// hours gives years 1, months 35/30 = 1 and weeks 5/7 = 0, producing "1 Jahr, 1 Monat".
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            int years = span.Days / 365;
            int months = (span.Days - (years * 365)) / 30;
            int weeks = (span.Days - (years * 365) - (months * 30)) / 7;
            int days = span.Days - (years * 365) - (months * 30) - (weeks * 7);
            int hours = span.Hours;
            int minutes = span.Minutes;
            string yearsString = formatYears(years);
            string monthsString = formatMonths(months);
            string weeksString = formatWeeks(weeks);
            string daysString = formatDays(days);
            string hoursString = formatHours(hours);
            string minutesString = formatMinutes(minutes);
            string result = string.Empty;

            if (years > 0)
            {
                result = checkAdd(result, yearsString);
                result = checkAdd(result, monthsString);
                result = checkAdd(result, weeksString);
            }
            else if (months > 0)
            {
                result = checkAdd(result, monthsString);
                result = checkAdd(result, weeksString);
                result = checkAdd(result, daysString);
            }
            else if (weeks > 0)
            {
                result = checkAdd(result, weeksString);
                result = checkAdd(result, daysString);
                result = checkAdd(result, hoursString);
            }
            else if (days > 0)
            {
                result = checkAdd(result, daysString);
                result = checkAdd(result, hoursString);
                result = checkAdd(result, minutesString);
            }
            else if (hours > 0)
            {
                result = checkAdd(result, hoursString);
                result = checkAdd(result, minutesString);
            }
            else if (minutes > 0)
            {
                result = checkAdd(result, minutesString);
            }
            else
            {
                result = checkAdd(result, yearsString);
                result = checkAdd(result, monthsString);
                result = checkAdd(result, weeksString);
                result = checkAdd(result, daysString);
                result = checkAdd(result, hoursString);
                result = checkAdd(result, minutesString);
            }

            // Guarantees non-empty output. A zero span yields "0 Minuten" through the allowZero
            // path.
            if (string.IsNullOrEmpty(result) == true)
            {
                result += formatMinutesZero(minutes);
            }

            return result;
        }

        private static string formatYears(int p)
        {
            return formatGeneric(p, "Jahr", "Jahren");
        }

        private static string formatMonths(int p)
        {
            return formatGeneric(p, "Monat", "Monaten");
        }

        private static string formatWeeks(int p)
        {
            return formatGeneric(p, "Woche", "Wochen");
        }

        private static string formatDays(int p)
        {
            return formatGeneric(p, "Tag", "Tagen");
        }

        private static string formatHours(int p)
        {
            return formatGeneric(p, "Stunde", "Stunden");
        }

        private static string formatMinutes(int p)
        {
            return formatGeneric(p, "Minute", "Minuten");
        }

        private static string formatMinutesZero(int p)
        {
            return formatGeneric(p, "Minute", "Minuten", true);
        }

        /// <summary>
        /// Counts at or below zero give an empty string unless allowZero is set, in which case the
        /// plural is used. A count of 1 takes the singular, and anything larger takes the plural.
        /// </summary>
        private static string formatGeneric(
            int p,
            string singular,
            string plural,
            bool allowZero = false)
        {
            if (p <= 0)
            {
                if (allowZero == false)
                {
                    return string.Empty;
                }

                return p.ToString() + " " + plural;
            }

            if (p == 1)
            {
                return p.ToString() + " " + singular;
            }

            return p.ToString() + " " + plural;
        }

        /// <summary>
        /// Adds the ", " separator only between non-empty parts, so skipped units leave no stray
        /// commas.
        /// </summary>
        private static string checkAdd(string result, string span)
        {
            if (string.IsNullOrEmpty(span) == false)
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
        /// DateTime.MinValue counts as an unset timestamp and returns "niemals". A time at or after
        /// refTime, or a gap under a minute (which formats as empty), returns "gerade eben".
        /// Otherwise the result is "vor " plus the lazy text, for example "vor 3 Stunden".
        /// </summary>
        public static string FormatAgo(DateTime time, DateTime refTime)
        {
            if (time <= DateTime.MinValue)
            {
                return "niemals";
            }

            TimeSpan span = refTime - time;

            if (span.Ticks <= 0)
            {
                return "gerade eben";
            }

            string formatted = FormatTimeSpanLazy(span);

            if (string.IsNullOrEmpty(formatted) == true || formatted.Trim().Length <= 0)
            {
                return "gerade eben";
            }

            return "vor " + formatted;
        }

        /// <summary>
        /// Same guards as FormatAgo, but uses the day-level text. That text already includes "vor"
        /// or the word for yesterday and similar, so nothing is prepended.
        /// </summary>
        public static string FormatAgoDays(DateTime time, DateTime refTime)
        {
            if (time <= DateTime.MinValue)
            {
                return "niemals";
            }

            TimeSpan span = refTime - time;

            if (span.Ticks <= 0)
            {
                return "heute";
            }

            string formatted = FormatTimeSpanLazyDays(span);

            if (string.IsNullOrEmpty(formatted) == true || formatted.Trim().Length <= 0)
            {
                return "heute";
            }

            return formatted;
        }
    }

    /// <summary>
    /// A data contract for reporting the environment. Several properties default to values from the
    /// current process when the object is constructed. DataContractSerializer does not run
    /// constructors when deserializing, so on that path these properties hold the values from the
    /// stream.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class SafeApplicationEnvironmentInformation
    {
        #region Properties

        [DataMember]
        public string UsedUILanguage3 { set; get; }

        /// <summary>
        /// Set from the runtime that created the instance, not the one that later reads it.
        /// </summary>
        [DataMember]
        public string NetVersion { set; get; } = Environment.Version.ToString();

        [DataMember]
        public DateTime VersionDate { set; get; }

        [DataMember]
        public string OS { set; get; } = Environment.OSVersion.VersionString;

        [DataMember]
        public string VersionNo { set; get; }

        [DataMember]
        public string LicenseKey { set; get; }

        [DataMember]
        public string LicenseName { set; get; }

        /// <summary>
        /// Stores the numeric culture identifiers rather than names, captured from the creating
        /// thread's current culture and UI culture.
        /// </summary>
        [DataMember]
        public int CurrentCultureLCID { set; get; } = CultureInfo.CurrentCulture.LCID;

        [DataMember]
        public int CurrentUICultureLCID { set; get; } = CultureInfo.CurrentUICulture.LCID;

        [DataMember]
        public string PCID { get; set; }

        #endregion Properties
    }
}
