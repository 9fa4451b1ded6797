namespace Ralvenor.VoyagerLibrary.Core.Common
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Helps with specific conversion mechanisms.
    /// </summary>
    public static partial class ConvertHelper
    {
        /// <summary>
        /// The float convert style.
        /// </summary>
        private const NumberStyles FloatNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
                                                      | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign
                                                      | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands
                                                      | NumberStyles.AllowExponent;

        /// <summary>
        /// Specifies whether an object is a boolean.
        /// </summary>
        /// <param name="o">
        /// The <see cref="object"/>.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the object is a <see cref="bool"/>; otherwise <see langword="false" />.
        /// </returns>
        private static bool IsBoolean(object o, IFormatProvider provider)
        {
            try
            {
                switch (o)
                {
                    case null:
                        return false;
                    case bool:
                        return true;
                }
                // The value is trimmed and lowercased first, so " TRUE " and "Y" are both
                // recognised.
                var s = Convert.ToString(o, provider)?.Trim().ToLowerInvariant();
                // If the string is null, this check does not fire; the comparisons below are then
                // false, and TryParse rejects null.
                if (s?.Length <= 0)
                {
                    return false;
                }
                var v = string.Compare(s, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
                // "j" is accepted as true alongside "y"; "1" and "-1" also count as true.
                if (v || s is "1" or "y" or "j" or "-1")
                {
                    return true;
                }
                var f = string.Compare(
                            s, bool.FalseString, StringComparison.OrdinalIgnoreCase) == 0;
                // Any value that passes here can be converted by ToBoolean, so the two methods'
                // lists of accepted tokens must stay the same.
                return f || s is "n" or "0" || bool.TryParse(s, out _);
            }
            catch (FormatException)
            {
                return false;
            }
        }
        /// <summary>
        /// Converts a primitive type value to <see langword="bool" />.
        /// </summary>
        /// <param name="o">
        /// The value to convert.
        /// </param>
        /// <param name="fallBackTo">
        /// Sets an alternative value if <paramref name="o" /> cannot be converted to <see langword="bool" />.
        /// </param>
        /// <returns>
        /// A bool by conversion. If the conversion cannot be done then the value of <paramref name="fallBackTo" /> is returned.
        /// </returns>
        public static bool ToBoolean(this object o, bool fallBackTo)
        {
            return ToBoolean(o, fallBackTo, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts a primitive type value to <see langword="bool" />.
        /// </summary>
        /// <param name="o">
        /// The value to convert.
        /// </param>
        /// <param name="fallBackTo">
        /// Sets an alternative value if <paramref name="o" /> cannot be converted to <see langword="bool" />.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider" /> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// A bool by conversion. If the conversion cannot be done then the value of <paramref name="fallBackTo" /> is returned.
        /// </returns>
        private static bool ToBoolean(object o, bool fallBackTo, IFormatProvider provider)
        {
            switch (o)
            {
                case null:
                    return fallBackTo;
                case bool b:
                    return b;
            }
            // This pre-check sends every unrecognised value to the fallback, so the parsing below
            // only sees values that are known to be boolean.
            if (!IsBoolean(o, provider))
            {
                return fallBackTo;
            }
            try
            {
                var s = Convert.ToString(o, provider)?.Trim().ToLowerInvariant();
                if (s?.Length <= 0)
                {
                    return fallBackTo;
                }
                var v = string.Compare(s, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
                if (v || s is "1" or "j" or "y" or "-1")
                {
                    return true;
                }
                var f = string.Compare(s, bool.FalseString, StringComparison.OrdinalIgnoreCase) == 0;
                // Anything that is not a true token ends here. For example, "0", "n" and "false"
                // all return false; the fallback is not used for them.
                return !f && (s is not ("n" or "0") && bool.TryParse(Convert.ToString(o, provider), out _));
            }
            catch (FormatException)
            {
                return fallBackTo;
            }
        }
        /// <summary>
        /// Converts a primitive type value to <see langword="int"/>.
        /// </summary>
        /// <param name="o">
        /// The value to convert.
        /// </param>
        /// <param name="fallBackTo">
        /// Sets an alternative value if <paramref name="o"/> cannot be converted to <see langword="int"/>.
        /// </param>
        /// <returns>
        /// An <see langword="int"/> by conversion. If the conversion cannot be done then the value of <paramref name="fallBackTo"/> is returned.
        /// </returns>
        public static int ToInt32(this object o, int fallBackTo)
        {
            return ToInt32(o, fallBackTo, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts a primitive type value to <see langword="int" />.
        /// </summary>
        /// <param name="o">
        /// The value to convert.
        /// </param>
        /// <param name="fallBackTo">
        /// Sets an alternative value if <paramref name="o" /> cannot be converted to <see langword="int" />.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider" /> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// An <see langword="int" /> by conversion. If the conversion cannot be done then the value of <paramref name="fallBackTo" /> is returned.
        /// </returns>
        private static int ToInt32(object o, int fallBackTo, IFormatProvider provider)
        {
            switch (o)
            {
                case null:
                    return fallBackTo;
                case int i:
                    return i;
            }
            // The integer check comes before the double check. For example, "42" parses as an
            // integer, while "3.7" takes the double path and is truncated to 3. A value outside
            // the int range that makes Convert throw returns the fallback.
            try
            {
                return IsInteger(o, provider)
                           ? Convert.ToInt32(o, provider)
                           : IsDouble(o, provider)
                               ? checked((int)Convert.ToDouble(o, provider))
                               : o is Enum ? (int)o : fallBackTo;
            }
            catch (OverflowException)
            {
                return fallBackTo;
            }
        }

        /// <summary>
        /// Specifies whether an object is a floating point numeric.
        /// </summary>
        /// <param name="o">
        /// The object to specify.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the object is a floating point numeric; otherwise <see langword="false"/>.
        /// </returns>
        private static bool IsDouble(object o, IFormatProvider provider)
        {
            return o switch
            {
                null => false,
                double or float => true,
                _ => doIsNumeric(o, FloatNumberStyle, provider)
            };
        }

        /// <summary>
        /// Specifies whether an object is an integer.
        /// </summary>
        /// <param name="o">
        /// The object to specify.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the object is an integer; otherwise <see langword="false"/>.
        /// </returns>
        private static bool IsInteger(object o, IFormatProvider provider)
        {
            // Enum counts as an integer, so enums go through Convert.ToInt32.
            return o switch
            {
                null => false,
                int or long or Enum => true,
                _ => doIsNumeric(o, NumberStyles.Integer, provider)
            };
        }

        /// <summary>
        /// Specifies whether an object is a numeric.
        /// </summary>
        /// <param name="o">
        /// The object to specify.
        /// </param>
        /// <param name="styles">
        /// Indicates the permitted format of the object.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> object that supplies culture-specific information about the object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the object is a numeric; otherwise <see langword="false"/>.
        /// </returns>
        private static bool doIsNumeric(object o, NumberStyles styles, IFormatProvider provider)
        {
            if (o == null)
            {
                return false;
            }
            // A value with an empty string form counts as not numeric.
            if (Convert.ToString(o, provider)?.Length <= 0)
            {
                return false;
            }
            // The parsing uses o.ToString(), not the provider-formatted string, while the styles
            // and the provider still apply to the parse.
            return double.TryParse(o.ToString(), styles, provider, out _);
        }
    }
}
