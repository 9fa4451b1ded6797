/*
 * Treats a collection of ObjectValue key/value pairs like a dictionary with case-insensitive keys.
 * It offers lookup, typed lookup, insert-or-update, a readable dump and a shallow copy. Every key
 * match uses EqualsNoCase and takes the first matching element, so with duplicate keys the later
 * ones are never read or updated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SybeNix.Main.WebAccess.BackendContracts;
using ZetaShortPaths;

namespace SybeNix.Main.WebAccess
{
    internal static class ObjectValueExtensions
    {
        /// <summary>
        /// Builds a multi-line text for logging: a count line, then one line per element with key,
        /// value and the value's runtime type. A null collection gives "(NULL)".
        /// </summary>
        public static string Dump(this ICollection<ObjectValue> values)
        {
            StringBuilder sb = new StringBuilder();
            if (values == null)
            {
                sb.AppendLine("(NULL)");
            }
            else
            {
                sb.AppendLine($"{values.Count} values.");
                for (int i = 0; i < values.Count; i++)
                {
                    // Skip(i) enumerates from the start for every index, so each element is
                    // reached through a fresh enumeration and a null element prints as empty
                    // quotes.
                    ObjectValue value = values.Skip(i).FirstOrDefault();
                    // Numbering is 1-based. Example: the first entry appears as "[1.] 'Name' = 'x'
                    // (type 'System.String')."
                    sb.AppendLine($"[{i + 1}.] '{value?.Key}' = '{value?.Value}' (type '{value?.Value?.GetType()}').");
                }
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// A null collection or an empty key returns null without searching. A missing key also
        /// returns null.
        /// </summary>
        public static object GetValue(this ICollection<ObjectValue> values, string key)
        {
            if (values == null || string.IsNullOrEmpty(key))
            {
                return null;
            }

            return values.FirstOrDefault(v => v.Key.EqualsNoCase(key))?.Value;
        }

        public static T GetValue<T>(this ICollection<ObjectValue> values, string key)
        {
            if (values == null || string.IsNullOrEmpty(key))
            {
                return default(T);
            }

            // No conversion is done. A stored value of another type throws InvalidCastException,
            // and a missing key gives null cast to T, which only works when T is a reference or
            // nullable type.
            return (T)values.FirstOrDefault(v => v.Key.EqualsNoCase(key))?.Value;
        }

        /// <summary>
        /// The collection must not be null. The first element whose key matches case-insensitively
        /// is updated in place and keeps its existing key spelling. If none matches, a new pair is
        /// appended.
        /// </summary>
        public static void SetValue(this ICollection<ObjectValue> values, string key, object value)
        {
            ObjectValue existingValue = values.FirstOrDefault(v => v.Key.EqualsNoCase(key));
            if (existingValue == null)
            {
                values.Add(new ObjectValue
                {
                    Key = key,
                    Value = value,
                });
            }
            else
            {
                existingValue.Value = value;
            }
        }

        /// <summary>
        /// A null input returns null. Otherwise the result is a new array of new ObjectValue
        /// objects that share the original Value references, and null elements stay null.
        /// </summary>
        public static IEnumerable<ObjectValue> DoClone(this IEnumerable<ObjectValue> value)
        {
            return value?.Select(v => v.doClone()).ToArray();
        }

        private static ObjectValue doClone(this ObjectValue value)
        {
            return value == null
                    ? null
                    : new ObjectValue
                    {
                        Key = value.Key,
                        Value = value.Value,
                    }
                ;
        }

    }
}
