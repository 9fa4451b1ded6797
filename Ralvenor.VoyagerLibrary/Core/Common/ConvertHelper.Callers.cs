/*
 * Turns loosely typed values, such as settings text or database fields, into bool, integer,
 * string, date, time span, floating point, decimal and enum values. Each one-argument extension
 * form passes the type's default as the fallback to its two-argument overload. Reading tries the
 * value's own type first, then its text; strings are written culture-invariant, and numbers read
 * either way, depending on the method.
 */
using System.Globalization;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    /// <summary>
    /// The conversions the applications call: null, DBNull and unparsable values give the
    /// fallback (default: the type's default, null for strings).
    /// </summary>
    public static partial class ConvertHelper
    {
        public static bool ToBoolean(this object o) => ToBoolean(o, false);

        public static int ToInt32(this object o) => ToInt32(o, 0);

        public static long ToInt64(this object o) => ToInt64(o, 0L);

        public static long ToInt64(object o, long fallBackTo)
        {
            if (o == null || o is DBNull) return fallBackTo;
            // A long comes back unchanged; other values go through IsInteger in the current
            // culture, and anything it rejects is parsed as invariant text before the fallback is
            // used.
            if (o is long l) return l;
            if (IsInteger(o, CultureInfo.CurrentCulture)) return Convert.ToInt64(o, CultureInfo.CurrentCulture);
            return long.TryParse(Convert.ToString(o, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : fallBackTo;
        }

        public static bool IsInt32(this object o)
        {
            // True only when the current-culture text parses as an int, so 3000000000L gives false
            // because it overflows int.
            return o != null && o is not DBNull && int.TryParse(Convert.ToString(o, CultureInfo.CurrentCulture), NumberStyles.Integer, CultureInfo.CurrentCulture, out _);
        }

        public static string ToString(object o) => ToString(o, null);

        public static string ToString(object o, string fallBackTo)
        {
            if (o == null || o is DBNull) return fallBackTo;
            // DateTime must be matched before IFormattable, which it also implements, so that
            // dates get the round-trip "o" format that ToDateTime reads back.
            return o switch
            {
                string s => s,
                // Dates and numbers are written culture-invariant so that stored settings read back
                // the same on any machine.
                DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => o.ToString()
            };
        }

        public static DateTime ToDateTime(this object o) => ToDateTime(o, DateTime.MinValue);

        public static DateTime ToDateTime(object o, DateTime fallBackTo)
        {
            switch (o)
            {
                case null:
                case DBNull:
                    return fallBackTo;
                case DateTime d:
                    return d;
                case DateTimeOffset dto:
                    // The offset is dropped; only the offset's own clock time is kept.
                    return dto.DateTime;
            }
            var s = Convert.ToString(o, CultureInfo.InvariantCulture)?.Trim();
            if (string.IsNullOrEmpty(s)) return fallBackTo;
            // Invariant RoundtripKind parsing comes first so text written by ToString keeps its
            // Kind; the current culture is tried second for dates typed in the local form.
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var r) ||
                   DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out r)
                ? r
                : fallBackTo;
        }

        public static TimeSpan ToTimeSpan(this object o) => ToTimeSpan(o, TimeSpan.Zero);

        public static TimeSpan ToTimeSpan(object o, TimeSpan fallBackTo)
        {
            switch (o)
            {
                case null:
                case DBNull:
                    return fallBackTo;
                case TimeSpan t:
                    return t;
                // Only a boxed long counts as ticks; an int goes on to text, where
                // TimeSpan.TryParse reads "5" as five days.
                case long ticks:
                    return TimeSpan.FromTicks(ticks);
            }
            var s = Convert.ToString(o, CultureInfo.InvariantCulture)?.Trim();
            if (string.IsNullOrEmpty(s)) return fallBackTo;
            // The tick fallback is reached only for number text that TimeSpan rejects, for example
            // one too large to be a day count.
            return TimeSpan.TryParse(s, CultureInfo.InvariantCulture, out var r) ? r
                : long.TryParse(s, out var l) ? TimeSpan.FromTicks(l) : fallBackTo;
        }

        public static double ToDouble(this object o) => ToDouble(o, 0d);

        public static double ToDouble(object o, double fallBackTo)
        {
            if (o == null || o is DBNull) return fallBackTo;
            // IsDouble gates the conversion, so text it rejects in the current culture gives the
            // fallback instead of an exception.
            return IsDouble(o, CultureInfo.CurrentCulture) ? Convert.ToDouble(o, CultureInfo.CurrentCulture) : fallBackTo;
        }

        public static double ToDouble(object o, NumberStyles styles)
        {
            if (o == null || o is DBNull) return 0d;
            // Non-string convertibles are converted directly and the styles are ignored; the
            // styles apply only to text, and failure gives 0.
            if (o is IConvertible && o is not string) return Convert.ToDouble(o, CultureInfo.InvariantCulture);
            return double.TryParse(Convert.ToString(o, CultureInfo.CurrentCulture), styles, CultureInfo.CurrentCulture, out var r) ? r : 0d;
        }

        public static decimal ToDecimal(this object o, NumberStyles styles)
        {
            if (o == null || o is DBNull) return 0m;
            if (o is IConvertible && o is not string) return Convert.ToDecimal(o, CultureInfo.InvariantCulture);
            // Same path as the double overload: styles affect only string input.
            return decimal.TryParse(Convert.ToString(o, CultureInfo.CurrentCulture), styles, CultureInfo.CurrentCulture, out var r) ? r : 0m;
        }

        public static T ToEnum<T>(object o) where T : struct => ToEnum(o, default(T));

        /// <summary>
        /// Accepts the member name (any case) or its number.
        /// </summary>
        public static T ToEnum<T>(object o, T fallBackTo) where T : struct
        {
            switch (o)
            {
                case null:
                case DBNull:
                    return fallBackTo;
                case T t:
                    // A boxed T is returned as it is, even when its value is not a defined member.
                    return t;
            }
            var s = Convert.ToString(o, CultureInfo.InvariantCulture)?.Trim();
            if (string.IsNullOrEmpty(s)) return fallBackTo;
            // Enum.TryParse also accepts numbers, even undefined ones; the check rejects an
            // undefined number like "99", while names and flag combinations such as "A, B" pass.
            if (Enum.TryParse(s, true, out T r) && (Enum.IsDefined(typeof(T), r) || !int.TryParse(s, out _)))
                return r;
            return int.TryParse(s, out var i) && Enum.IsDefined(typeof(T), i) ? (T)Enum.ToObject(typeof(T), i) : fallBackTo;
        }
    }
}
