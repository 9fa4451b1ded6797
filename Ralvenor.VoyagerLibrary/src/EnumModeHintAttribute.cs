using System;
using System.Reflection;

namespace Ralvenor.VoyagerLibrary.Core.Data
{
    /// <summary>
    /// Multiple hints may be attached, but GetTextValue and GetEnum only ever read the first one
    /// returned for a member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class EnumModeHintAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:EnumModeHintAttribute" /> class. 
        /// </summary>
        /// <param name="textValue">The text value.</param>
        public EnumModeHintAttribute(string textValue) => TextValue = textValue;
        public string TextValue { get; }
        /// <summary>
        /// Gets the string value associated with the given enum value.
        /// </summary>
        /// <param name="value">Name of the enum value.</param>
        /// <returns>String Value</returns>
        public static string? GetTextValue(System.Enum value)
        {
            var fi = value.GetType().GetField(value.ToString());

            // GetField returns null when ToString gives no single member name, such as an
            // undefined number or a combined flags value, so the result is null.
            var attributes = (EnumModeHintAttribute[])(fi != null ? fi.GetCustomAttributes(typeof(EnumModeHintAttribute), false) : null);

            return attributes != null && attributes.Length > 0 ? attributes[0].TextValue : null;
        }
        private static string? getTextValue(object value)
        {
            var fi = value.GetType().GetField(value.ToString() ?? string.Empty);

            var attributes = (EnumModeHintAttribute[])(fi != null ? fi.GetCustomAttributes(typeof(EnumModeHintAttribute), false) : null);

            return attributes != null && attributes.Length > 0 ? attributes[0].TextValue : null;
        }
        /// <summary>
        /// Parses the supplied enum and string value to find an associated enum value.
        /// </summary>
        /// <typeparam name="T">The enumeration type.</typeparam>
        /// <param name="textValue">The text value.</param>
        /// <returns>
        /// The enumeration constant for the supplied text.
        /// </returns>
        public static T? GetEnum<T>(string textValue)
        {
            // A null or empty text gives default(T), which for an enum is its zero value and looks
            // the same as a real match on that member.
            if (string.IsNullOrEmpty(textValue)) 
                return default;

            // T must be an enum type, or Enum.GetValues throws. When several members share a hint,
            // the first one in GetValues order wins.
            foreach (T value in System.Enum.GetValues(typeof(T)))
            {
                string? s = getTextValue(value);
                // Members without a hint are skipped. Matching ignores case, so "open" and "OPEN"
                // find the same member.
                if (!string.IsNullOrEmpty(s) && string.Compare(s, textValue, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return value;
                }
            }
            return default;
        }
    }
}
