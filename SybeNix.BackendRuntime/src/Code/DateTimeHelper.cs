/*
 * Formats time spans and elapsed times as German text. The "lazy" methods pick one unit, using
 * cut-offs of 60 minutes, 24 hours and 7, 30 and 365 days. FormatTimeSpan instead joins the
 * largest nonzero unit with the next two smaller ones. FormatAgo and FormatAgoDays compute refTime
 * minus time, pass it to a lazy method, and turn non-positive spans and empty results into fixed
 * phrases. Every unit string comes from formatGeneric, which gives an empty string for counts of
 * zero or less unless zero is allowed.
 */
using System;

namespace SybeNix.BackendRuntime.Code {
	/// <summary>
	/// Projektel: BackendControls
	/// </summary>
	public class DateTimeHelper {

		/// <param name="span"></param>
		/// <returns></returns>
		public static string FormatTimeSpanLazy(TimeSpan span) {
			// A negative span is mirrored, so the result does not depend on which time is earlier.
			if (span.Ticks < 0) {
				span = new TimeSpan(-span.Ticks);
			}

			// Counts are truncated: 59.9 minutes gives "59 Minuten", and less than a minute gives
			// 0, which formatGeneric turns into an empty string.
			if (span.TotalMinutes < 60) {
				return formatMinutes((int)span.TotalMinutes);
			}

			if (span.TotalHours < 24) {
				return formatHours((int)span.TotalHours);
			}

			if (span.TotalDays < 7) {
				return formatDays((int)span.TotalDays);
			}

			if (span.TotalDays < 30) {
				// Weeks are whole days divided by 7, so 20 days gives "2 Wochen"; months below use
				// 30-day blocks, so 364 days gives "12 Monaten".
				return formatWeeks((int)span.TotalDays / 7);
			}

			if (span.TotalDays < 365) {
				return formatMonths((int)span.TotalDays / 30);
			}

			// Years are 365-day blocks: 730 days gives "2 Jahren".
			return formatYears((int)span.TotalDays / 365);
		}

		/// <param name="span"></param>
		/// <returns></returns>
		public static string FormatTimeSpanLazyDays(TimeSpan span) {
			if (span.Ticks < 0) {
				span = new TimeSpan(-span.Ticks);
			}

			// Spans under a day give an empty string, which FormatAgoDays maps to "heute".
			if (span.TotalMinutes < 60) {
				return string.Empty;
			}

			if (span.TotalHours < 24) {
				return string.Empty;
			}

			// 1 day gives "gestern", 2 gives "vorgestern", and 3 to 6 give, for example, "vor 3
			// Tagen".
			if (span.TotalDays < 7) {
				int tmp = (int)span.TotalDays;
				switch (tmp) {
					case 1:
						return "gestern";
					case 2:
						return "vorgestern";
					default:
						return "vor " + formatDays(tmp);
				}
			}

			// 7 to 13 days give "letzte Woche", 14 to 20 give "vorletzte Woche", and 21 to 29 give
			// "vor 3 Wochen" or "vor 4 Wochen".
			if (span.TotalDays < 30) {
				int tmp = (int)span.TotalDays / 7;
				switch (tmp) {
					case 1:
						return "letzte Woche";
					case 2:
						return "vorletzte Woche";
					default:
						return "vor " + formatWeeks(tmp);
				}
			}

			if (span.TotalDays < 365) {
				int tmp = (int)span.TotalDays / 30;
				switch (tmp) {
					case 1:
						return "letzten Monat";
					case 2:
						return "vorletzten Monat";
					default:
						return "vor " + formatMonths(tmp);
				}
			}


			int tmp3 = (int)span.TotalDays / 365;

			switch (tmp3) {
				case 1:
					return "letztes Jahr";
				case 2:
					return "vorletztes Jahr";
				default:
					return "vor " + formatYears(tmp3);
			}
		}

		/// <param name="span"></param>
		/// <returns></returns>
		public static string FormatTimeSpan(TimeSpan span) {

			// Splits the whole days into 365-day years, then 30-day months, then 7-day weeks, then
			// a remainder; for example, 400 days gives 1 year, then 35 left gives 1 month, then 5
			// left gives 0 weeks and 5 days.
			int years = span.Days / 365;
			int months = (span.Days - (years * 365)) / 30;
			int weeks = (span.Days - (years * 365) - (months * 30)) / 7;
			int days = span.Days - (years * 365) - (months * 30) - (weeks * 7);
			int hours = span.Hours;
			int minutes = span.Minutes;

			string yearsDesc = formatYears(years);
			string monthsDesc = formatMonths(months);
			string weeksDesc = formatWeeks(weeks);
			string daysDesc = formatDays(days);
			string hoursDesc = formatHours(hours);
			string minutesDesc = formatMinutes(minutes);

			string result = string.Empty;
			// Only the largest nonzero unit and the two below it are used, and checkAdd drops zero
			// parts, so 400 days gives "1 Jahr, 1 Monat".
			if (years > 0) {
				result = checkAdd(result, yearsDesc);
				result = checkAdd(result, monthsDesc);
				result = checkAdd(result, weeksDesc);
			} else if (months > 0) {
				result = checkAdd(result, monthsDesc);
				result = checkAdd(result, weeksDesc);
				result = checkAdd(result, daysDesc);
			} else if (weeks > 0) {
				result = checkAdd(result, weeksDesc);
				result = checkAdd(result, daysDesc);
				result = checkAdd(result, hoursDesc);
			} else if (days > 0) {
				result = checkAdd(result, daysDesc);
				result = checkAdd(result, hoursDesc);
				result = checkAdd(result, minutesDesc);
			} else if (hours > 0) {
				result = checkAdd(result, hoursDesc);
				result = checkAdd(result, minutesDesc);
			} else if (minutes > 0) {
				result = checkAdd(result, minutesDesc);
			} else {
				result = checkAdd(result, yearsDesc);
				result = checkAdd(result, monthsDesc);
				result = checkAdd(result, weeksDesc);
				result = checkAdd(result, daysDesc);
				result = checkAdd(result, hoursDesc);
				result = checkAdd(result, minutesDesc);
			}

			// A span under one minute leaves the result empty and yields "0 Minuten".
			if (string.IsNullOrEmpty(result)) {
				result += formatMinutesZero(minutes);
			}

			return result;
		}

		private static string formatYears(int p) {
			return formatGeneric(p, "Jahr", "Jahren");
		}

		private static string formatMonths(int p) {
			return formatGeneric(p, "Monat", "Monaten");
		}

		private static string formatWeeks(int p) {
			return formatGeneric(p, "Woche", "Wochen");
		}

		private static string formatDays(int p) {
			return formatGeneric(p, "Tag", "Tagen");
		}

		private static string formatHours(int p) {
			return formatGeneric(p, "Stunde", "Stunden");
		}

		private static string formatMinutes(int p) {
			return formatGeneric(p, "Minute", "Minuten");
		}

		private static string formatMinutesZero(int p) {
			return formatGeneric(p, "Minute", "Minuten", true);
		}

		/// <summary>
		/// The plural forms are dative, so they read correctly after "vor".
		/// </summary>
		private static string formatGeneric(int p, string singular, string plural, bool allowZero = false) {
			if (p <= 0) {
				if (!allowZero) {
					return string.Empty;
				}
				return string.Format("{0} {1}", p, plural);
			}

			if (p == 1) {
				return string.Format("{0} {1}", p, singular);
			}

			return string.Format("{0} {1}", p, plural);
		}

		/// <summary>
		/// The separator is added only after existing text, and empty parts are skipped, so no
		/// stray commas appear.
		/// </summary>
		private static string checkAdd(string result, string span) {
			if (!string.IsNullOrEmpty(span)) {
				if (result.Length > 0) {
					result += ", ";
				}
				result += span;
			}

			return result;
		}

		public static string FormatAgo(DateTime time, DateTime refTime) {
			// DateTime.MinValue, the default DateTime, is treated as "never happened".
			if (time <= DateTime.MinValue) {
				return "niemals";
			}
			var span = (refTime - time);

			// A time at or after refTime counts as now.
			if (span.Ticks <= 0) {
				return "gerade eben";
			}

			var tmp = FormatTimeSpanLazy(span);

			if (string.IsNullOrEmpty(tmp) || tmp.Trim().Length < 1) {
				return "gerade eben";
			}

			// The lazy result is a bare phrase such as "5 Minuten", so "vor" is prefixed here.
			return "vor " + tmp;
		}

		public static string FormatAgoDays(DateTime time, DateTime refTime) {
			if (time <= DateTime.MinValue) {
				return "niemals";
			}

			var span = (refTime - time);

			if (span.Ticks <= 0) {
				return "heute";
			}

			var tmp = FormatTimeSpanLazyDays(span);

			if (string.IsNullOrEmpty(tmp) || tmp.Trim().Length < 1) {
				return "heute";
			}

			// The days variant already builds its full phrase, so no prefix is added.
			return tmp;
		}
	}
}
