/*
 * Converts raw DataRow field values to typed values and back. Reads go through convert, which
 * returns the fallback for null or DBNull, returns a value already of the target type unchanged,
 * and otherwise picks a conversion by target type. Enum reads that take a mode go through readEnum
 * instead. WriteField turns a value into what is assigned to a row or parameter: null becomes
 * DBNull, and the NullBehaviour decides which "empty" values also do. The SQL helpers double
 * quotes and write dates as quoted invariant-culture literals; no state is shared.
 */
using System.Data;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data
{
    /// <summary>
    /// How WriteField turns "empty" values into database NULLs. The applications name the same
    /// rule in many ways; each caller's other name (EnumNames.cs) stands for one rule.
    /// </summary>
    public enum NullBehaviour
    {
        /// <summary>Only null becomes DBNull.</summary>
        NoConversion = 0,
        /// <summary>
        /// WriteField treats this like NoConversion: only null becomes DBNull, at its final return.
        /// </summary>
        ConvertNullToDBNull = 1,
        ConvertEmptyStringToDBNull = 2,
        ConvertDateTimeMinValueToDBNull = 3,
        ConvertEmptyGuidToDBNull = 4,
        ConvertZeroIntToDBNull = 5,
        /// <summary>
        /// Null becomes an empty string instead of DBNull; other values pass unchanged.
        /// </summary>
        ConvertNullToEmptyString = 6,
        /// <summary>null, "", 0, DateTime.MinValue and Guid.Empty become DBNull.</summary>
        ConvertDefaultValueToDBNull = 7,
        /// <summary>As ConvertDefaultValueToDBNull, and negative integers too.</summary>
        ConvertZeroOrNegativeToDBNull = 8
    }

    /// <summary>
    /// How an enum field is stored: by member name or by number. AssumeValidity takes the number
    /// without checking that the member is defined.
    /// </summary>
    public enum EnumMode
    {
        /// <summary>
        /// readEnum handles Value and Name the same way; only AssumeValidity takes its own path,
        /// and only for non-string fields.
        /// </summary>
        Value,
        Name,
        AssumeValidity
    }

    /// <summary>
    /// The unit in which a TimeSpan field is stored as a number.
    /// </summary>
    public enum TimeSpanMode
    {
        /// <summary>
        /// Ticks is also the unit for any mode value outside these three, since ReadField's switch
        /// falls through to ticks.
        /// </summary>
        Ticks,
        Seconds,
        Minutes
    }

    /// <summary>
    /// Reads fields of DataRows into typed values (DBNull gives the default or fallback) and
    /// prepares values for writing, and formats SQL literals.
    /// </summary>
    public static class DBHelper
    {
        /// <summary>
        /// The fallback is default(T): null for reference and Nullable types, 0 for numbers.
        /// </summary>
        public static void ReadField<T>(out T value, object field) => value = convert(field, default(T));

        public static void ReadField<T>(out T value, object field, T fallBackTo) => value = convert(field, fallBackTo);

        /// <summary>
        /// Null or DBNull gives default(T), the member with value 0 whether or not one is defined.
        /// </summary>
        public static void ReadField<T>(out T value, object field, EnumMode mode) where T : struct =>
            value = readEnum(field, mode, default(T));

        public static void ReadField<T>(out T value, object field, EnumMode mode, T fallBackTo) where T : struct =>
            value = readEnum(field, mode, fallBackTo);

        public static void ReadField(out TimeSpan value, object field, TimeSpanMode mode)
        {
            // DBNull is passed on as null together with a fallback of 0.
            var d = ConvertHelper.ToDouble(field is DBNull ? null : field, 0d);
            // Ticks is the default arm, and the cast to long cuts fractions: 2.9 gives 2 ticks.
            value = mode switch
            {
                TimeSpanMode.Seconds => TimeSpan.FromSeconds(d),
                TimeSpanMode.Minutes => TimeSpan.FromMinutes(d),
                _ => TimeSpan.FromTicks((long)d)
            };
        }

        /// <summary>
        /// Null or DBNull gives null.
        /// </summary>
        public static string ReadFieldString(this object field) => convert<string>(field, null);

        public static string ReadFieldString(object field, string fallBackTo) => convert(field, fallBackTo);

        /// <summary>
        /// Null or DBNull gives 0, and so does text that convert's ChangeType cannot parse, such as
        /// "abc".
        /// </summary>
        public static int ReadFieldInteger(this object field) => convert(field, 0);

        public static int ReadFieldInteger(object field, int fallBackTo) => convert(field, fallBackTo);

        public static DateTime ReadFieldDateTime(this object field) => convert(field, DateTime.MinValue);

        public static DateTime ReadFieldDateTime(object field, DateTime fallBackTo) => convert(field, fallBackTo);

        /// <summary>
        /// Returns the field unconverted; only null and DBNull are replaced.
        /// </summary>
        public static object ReadFieldObject(object field, object fallBackTo) => field == null || field is System.DBNull ? fallBackTo : field;

        /// <summary>
        /// Gives the value to assign to a DataRow field or parameter: null becomes DBNull, and the
        /// "empty" values the behaviour names become DBNull too.
        /// </summary>
        public static object WriteField<T>(this T value, NullBehaviour nullBehaviour = NullBehaviour.NoConversion)
        {
            // Boxing once lets the pattern checks below test the runtime type, whatever T is
            // declared as.
            object o = value;
            switch (nullBehaviour)
            {
                case NullBehaviour.NoConversion:
                case NullBehaviour.ConvertNullToDBNull:
                    break;
                case NullBehaviour.ConvertNullToEmptyString:
                    return o ?? string.Empty;
                case NullBehaviour.ConvertEmptyStringToDBNull:
                    // Only the zero-length string counts; whitespace such as " " is kept.
                    if (o is string { Length: 0 }) return System.DBNull.Value;
                    break;
                case NullBehaviour.ConvertDateTimeMinValueToDBNull:
                    if (o is DateTime d && d <= DateTime.MinValue) return System.DBNull.Value;
                    break;
                case NullBehaviour.ConvertEmptyGuidToDBNull:
                    if (o is Guid g && g == Guid.Empty) return System.DBNull.Value;
                    break;
                case NullBehaviour.ConvertZeroIntToDBNull:
                    // Only short, int and long count, so a zero byte, decimal or double is kept.
                    if (o is short or int or long && Convert.ToInt64(o) == 0) return System.DBNull.Value;
                    break;
                default:
                    // Reached by ConvertDefaultValueToDBNull and ConvertZeroOrNegativeToDBNull,
                    // and by any undefined NullBehaviour value, which then acts like
                    // ConvertDefaultValueToDBNull. Under ZeroOrNegative an int -3 gives DBNull
                    // while a double -3.0 is kept.
                    if (isEmpty(o) || (nullBehaviour == NullBehaviour.ConvertZeroOrNegativeToDBNull &&
                                       o is short or int or long && Convert.ToInt64(o) < 0))
                        return System.DBNull.Value;
                    break;
            }
            return o ?? System.DBNull.Value;
        }

        /// <summary>
        /// Doubles single quotes so the text can stand inside a quoted SQL literal.
        /// </summary>
        public static string EscapeSql(string text) => text?.Replace("'", "''");

        /// <summary>
        /// A T separates date and time and milliseconds are dropped; the invariant culture keeps
        /// the separators fixed whatever the current culture.
        /// </summary>
        public static string FormatSqlServerDateAndTime(DateTime date) =>
            "'" + date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";

        public static string FormatSqlServerDateOnly(DateTime date) =>
            "'" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";

        public static string FormatSqlServerTimeOnly(DateTime date) =>
            "'" + date.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'";

        /// <summary>
        /// The rule set shared by the default-value behaviours; DBNull also counts as empty.
        /// </summary>
        private static bool isEmpty(object o)
        {
            return o switch
            {
                null => true,
                System.DBNull => true,
                string s => s.Length == 0,
                short or int or long => Convert.ToInt64(o) == 0,
                DateTime d => d <= DateTime.MinValue,
                Guid g => g == Guid.Empty,
                _ => false
            };
        }

        private static T readEnum<T>(object field, EnumMode mode, T fallBackTo) where T : struct
        {
            if (field == null || field is System.DBNull) return fallBackTo;
            // For a non-string field the number is widened to long and cast without a
            // defined-member check, so 99 gives (T)99 even when no member has that value; strings
            // still go through ConvertHelper.ToEnum.
            if (mode == EnumMode.AssumeValidity && field is not string)
                return (T)Enum.ToObject(typeof(T), Convert.ToInt64(field, CultureInfo.InvariantCulture));
            return ConvertHelper.ToEnum(field, fallBackTo);
        }

        private static T convert<T>(object field, T fallBackTo)
        {
            if (field == null || field is System.DBNull) return fallBackTo;
            // A value already of type T is returned as is; a boxed int also matches when T is
            // int?.
            if (field is T t) return t;
            // Nullable<X> is converted as X, and the boxed X casts back to X? at the end.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object r;
            // Conversion is picked by target type: byte arrays become Guids through the Guid
            // constructor and other values through Guid.TryParse of their text; an enum accepts a
            // member name or a number only when Enum.IsDefined accepts it, so a name must match a
            // member exactly, and anything else gives the fallback.
            if (type == typeof(string)) r = ConvertHelper.ToString(field, (string)(object)fallBackTo);
            else if (type == typeof(bool)) r = ConvertHelper.ToBoolean(field, fallBackTo is bool b && b);
            else if (type == typeof(DateTime)) r = ConvertHelper.ToDateTime(field, fallBackTo is DateTime d ? d : DateTime.MinValue);
            else if (type == typeof(TimeSpan)) r = ConvertHelper.ToTimeSpan(field, fallBackTo is TimeSpan ts ? ts : TimeSpan.Zero);
            else if (type == typeof(Guid)) r = field is byte[] bytes ? new Guid(bytes) : Guid.TryParse(field.ToString(), out var g) ? g : fallBackTo;
            else if (type.IsEnum) r = Enum.IsDefined(type, field is string ? field : Convert.ChangeType(field, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture))
                ? field is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, field)
                : fallBackTo;
            else
            {
                try
                {
                    // Invariant culture makes "1.5" parse the same under any current culture; for
                    // int, "1.5" throws FormatException and the fallback is used. Exceptions of
                    // any other kind propagate.
                    r = Convert.ChangeType(field, type, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
                {
                    r = fallBackTo;
                }
            }
            return (T)r;
        }
    }
}
