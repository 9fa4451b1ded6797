/*
 * Gathers independent string utilities: a salted SHA-256 digest and a deterministic hash code,
 * truncation with an ellipsis, joining, date and time-span formatting, link detection, and
 * rewriting names into file, folder or identifier form. MakeValidFileName and MakeValidFolderName
 * both pass through makeValidFileName. That method checks each character with isValidFileNameChar
 * and applies the rewrite, trim and lower-case switches of its parameter object. The methods keep
 * no state; the only shared values are the salt and ellipsis constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.Helper
{
    public static class SybeNixStringHelper
    {
        #region Konstanten

        /// <summary>
        /// Appended to the trimmed input in Sha256, so its digests differ from a plain SHA-256 of
        /// the same text.
        /// </summary>
        private const string Salt = "SALT_PLACEHOLDER";

        private const string ELLIPSIS = "…";

        #endregion

        #region Methoden

	    /// <summary>
	    /// Starts at 23 and, for each character, multiplies by 31 and adds the character code.
	    /// Example: "A" gives 23 * 31 + 65 = 778. The result depends only on the characters, unlike
	    /// string.GetHashCode, which is randomized per process on .NET Core. In an unchecked
	    /// context, long strings wrap around int. Null and "" both give 0.
	    /// </summary>
	    public static int ComputeStableHashCode(string str)
	    {
		    if(string.IsNullOrEmpty(str))
		    {
			    return 0;
		    }

		    int hash = 23;
		    foreach (char theChar in str)
		    {
			    hash = hash * 31 + theChar;
		    }
		    return hash;
	    }
	    
        /// <summary>
        /// Null or whitespace-only input gives an empty string rather than a digest. Encoding.ASCII
        /// turns each non-ASCII character into '?', so "ä" and "ö" produce the same hash. The
        /// result is 64 lowercase hex characters.
        /// </summary>
        public static string Sha256(string text)
        {
            if(String.IsNullOrWhiteSpace(text))
            {
                return String.Empty;
            }

            text = text.Trim() + Salt;

            using(SHA256 sha256Hash = SHA256.Create())
            {
                byte[]        data    = sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(text));
                return data.Aggregate(string.Empty, (current, theByte) => current + theByte.ToString("x2"));
            }
        }

        /// <summary>
        /// Trimming happens only after the guard, so a maxChars of 0 or less returns the text
        /// untrimmed. Example: maxChars 5 on "  hello world " trims to 11 characters and returns
        /// "hell…".
        /// </summary>
        public static string MakeMaxLength(this string text, int maxChars)
        {
            if(string.IsNullOrEmpty(text) || maxChars <= 0)
            {
                return text;
            }

            text = text.Trim();

            if(maxChars > ELLIPSIS.Length && text.Length > maxChars)
            {
                text = text.Substring(0, maxChars - ELLIPSIS.Length) + ELLIPSIS;
            }
            return text;
        }

        /// <summary>
        /// Just as string.Join with separator except you can use array of generic type for values
        /// <example>SybeNixStringHelper.Join(", ", listOfIntValues)</example>
        /// </summary>
        public static string Join<T>(string separator, T[] items)
        {
            if(items == null)
            {
                return null;
            }

            if(items.Length == 0)
            {
                return string.Empty;
            }

            // string.Join writes null entries as empty, so a null element leaves two separators
            // side by side.
            return string.Join(separator, items.Select(item => item?.ToString()).ToArray());
        }

        /// <summary>
        /// Returns a string from DateTime with short date + space delimiter + short time
        /// </summary>
        public static string FormatDateAndTime(DateTime value)
        {
            // Dates that SybeNixDateTimeHelper.IsDateValid rejects give null rather than text.
            // Valid dates use the current culture's short patterns.
            if(!SybeNixDateTimeHelper.IsDateValid(value))
            {
                return null;
            }

            return value.ToShortDateString() + " " + value.ToShortTimeString();
        }

        /// <summary>
        /// Returns a string from DateTime with short dateonly
        /// </summary>
        public static string FormatDateOnly(DateTime value)
        {
            if(!SybeNixDateTimeHelper.IsDateValid(value))
            {
                return null;
            }

            return value.ToShortDateString();
        }

        /// <summary>
        /// Returns a string from DateTime with short timeonly
        /// </summary>
        public static string FormatTimeOnly(DateTime value)
        {
            if(!SybeNixDateTimeHelper.IsDateValid(value))
            {
                return null;
            }
            return value.ToShortTimeString();
        }

        /// <summary>
        /// As we have always matched valued groups in our filter matching we can use this
        /// method to get all groups that have been matched.
        /// </summary>
        public static List<Group> GetEffectiveMatchGroups(this Match match)
        {
            // Group 0, the whole match, is always included when the match succeeds. Optional
            // groups that did not take part are left out.
            List<Group> groups = new List<Group>();

            if(match != null && match.Success)
            {
                foreach (Group group in match.Groups)
                {
                    if(group.Success)
                    {
                        groups.Add(group);
                    }
                }
            }

            return groups;
        }

        public static string FormatTimeSpan(TimeSpan span, bool emptyStringIfZero)
        {
            return FormatTimeSpan(span, emptyStringIfZero, string.Empty);
        }

        public static string FormatTimeSpan(TimeSpan span, bool emptyStringIfZero, string emptyString)
        {
            if(span == TimeSpan.Zero && emptyStringIfZero)
            {
                return emptyString;
            }
            return FormatTimeSpan(span);
        }

        /// <summary>
        /// Seconds are dropped. One hour five minutes gives "01:05", and two days three hours four
        /// minutes gives "2.03:04".
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            if(span.Days < 1)
            {
                return $"{span.Hours:00}:{span.Minutes:00}";
            }
            return $"{span.Days}.{span.Hours:00}:{span.Minutes:00}";
        }

        /// <summary>
        /// An empty name counts as valid. A character is accepted when it is any Unicode letter, an
        /// ASCII digit, one of "!$'()+,-._", or one of the extra characters. '/' is accepted only
        /// as the first character, so "/a" passes and "a/b" fails.
        /// </summary>
        public static bool IsValidDirectoryName(string name, params char[] additionalValidChars)
        {
            if(string.IsNullOrEmpty(name))
            {
                return true;
            }

            List<char> validChars = new List<char>();

            if(additionalValidChars != null)
            {
                validChars.AddRange(additionalValidChars);
            }

            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if(
                    !char.IsLetter(c) &&
                    (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')) && (c != '/' || i != 0)) &&
                    // Are any alphanumeric characters.
                    (c != '!' && c != '$' && c != '\'' && c != '(' && c != ')' && c != '+' && c != ',' && c != '-' && c != '.' && c != '_') &&
                    // Are any chars in "!$'()+,-._" .
                    !(validChars.Count > 0 && validChars.Contains(c))
                ) // Contains good char. 
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null and empty arrays both give "". A call with an int[] picks this non-generic overload
        /// over Join&lt;T&gt;, which would return null for a null array.
        /// </summary>
        public static string Join(string separator, int[] value)
        {
            if(value == null || value.Length <= 0)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();
            foreach (int i in value)
            {
                if(result.Length > 0)
                {
                    result.Append(separator);
                }
                result.Append(i);
            }
            return result.ToString();
        }

        public static string DetectAndFormatUrlsInString(string text)
        {
            if(string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = Regex.Replace(text, @"(\b(https?|ftp):\/\/[-A-Z0-9+&@#\/%?=~_|!:,.;]*[-A-Z0-9+&@#\/%=~_|])", @"<a href=""$1"" target=""_blank"">$1</a>",         RegexOptions.IgnoreCase | RegexOptions.Multiline);
            text = Regex.Replace(text, @"(^|[^\/])(www\.[\S]+(\b|$))", @"$1<a href=""http://$2"" target=""_blank"">$2</a>",        RegexOptions.IgnoreCase | RegexOptions.Multiline);
            text = Regex.Replace(text, @"([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,6})", @"<a href=""mailto:$1@$2.$3"">$1@$2.$3</a>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            text = text.Replace("mailto:<a href=\"mailto:", "<a href=\"mailto:");

            return text;
        }

        /// <summary>
        /// Null and "" count as equal to each other. If only one side is empty, the result is
        /// false. Otherwise the comparison is ordinal and ignores case.
        /// </summary>
        public static bool IsEqualLazy(string text1, string text2)
        {
            if(string.IsNullOrEmpty(text1) && string.IsNullOrEmpty(text2))
            {
                return true;
            }

            return !(string.IsNullOrEmpty(text1) || string.IsNullOrEmpty(text2)) && string.Compare(text1, text2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static List<string> Trim(List<string> list)
        {
            if(list == null || list.Count <= 0)
            {
                return list;
            }

            // Returns a new list with each entry trimmed and entries that end up empty removed.
            // Every element must be non-null, because Trim is called on each one.
            return list.Select(l => l.Trim()).Where(m => !string.IsNullOrEmpty(m)).ToList();
        }

        public static IEnumerable<string> Trim(string[] list)
        {
            if(list == null || list.Length <= 0)
            {
                return list;
            }

            // Does the same filtering as the list overload, but returns an array typed as
            // IEnumerable. Null or empty input is returned as it is.
            return list.Select(l => l.Trim()).Where(m => !string.IsNullOrEmpty(m)).ToArray();
        }

        public static string MakeValidFolderName(this string folderName, ValidFileOrFolderNameParameters info = null)
        {
            return makeValidFileName(folderName, '-', info ?? new ValidFileOrFolderNameParameters());
        }

        public static string MakeValidFileName(this string fileName, ValidFileOrFolderNameParameters info = null)
        {
            return makeValidFileName(fileName, '-', info ?? new ValidFileOrFolderNameParameters());
        }

        /// <summary>
        /// German umlauts and ß are rewritten first, so they become ASCII pairs instead of '-'.
        /// Every other invalid character is then replaced. Example: "Über Datei?.txt" becomes
        /// "Ueber-Datei-.txt", or "ueber-datei-.txt" with ForceLowerCase.
        /// </summary>
        private static string makeValidFileName(string fileName, char replaceCharacter, ValidFileOrFolderNameParameters info)
        {
            if(string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            //--- change "Umlauts": ---
            string safeFile = fileName.Replace("Ä", "Ae")
                                      .Replace("Ö", "Oe")
                                      .Replace("Ü", "Ue")
                                      .Replace("ß", "ss")
                                      .Replace("ä", "ae")
                                      .Replace("ö", "oe")
                                      .Replace("ü", "ue");

            var addValidChars = info.AdditionalValidChars == null || info.AdditionalValidChars.Length <= 0 ? null : new List<char>(info.AdditionalValidChars);

            var data = new StringBuilder(safeFile);
            for (int i = 0; i < data.Length; i++)
            {
                if(!isValidFileNameChar(data[i], addValidChars))
                {
                    data[i] = replaceCharacter;
                }
            }

            string resultString;
            if(info.AllowRewrite)
            {
                // Two passes collapse runs of up to four dashes into one. End trimming applies
                // only when rewriting is allowed.
                data.Replace("--", "-");
                data.Replace("--", "-");

                resultString = info.AllowEndTrim ? data.ToString().Trim('-') : data.ToString();
            }
            else
            {
                resultString = data.ToString();
            }

            if(info.ForceLowerCase)
            {
                resultString = resultString.ToLowerInvariant();
            }

            return resultString;
        }

        /// <summary>
        /// Only ASCII letters and digits plus "-_+.{},()'!$" are accepted, along with any extra
        /// characters passed in. Unlike IsValidDirectoryName, non-ASCII letters fail here.
        /// </summary>
        private static bool isValidFileNameChar(char ch, ICollection<char> additionalValidChars = null)
        {
            return ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '-' || ch == '_' || ch == '+' || ch == '.' || ch == '{' || ch == '}' || ch == ',' || ch == '(' || ch == ')' || ch == '\'' || ch == '!' || ch == '$') ||
                   (additionalValidChars != null && additionalValidChars.Count > 0 && additionalValidChars.Contains(ch));
        }

        /// <summary>
        /// Every character outside ASCII letters, digits, '_' and '-' becomes '_'. A name that does
        /// not start with a letter or '_' gets the prefix "i_". Example: "3 Äpfel" becomes
        /// "3__pfel" and then "i_3__pfel".
        /// </summary>
        public static string MakeValidIdentifier(string name)
        {
            if(string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }

            name = name.Trim();

            if(string.IsNullOrEmpty(name))
            {
                return name;
            }

            name = Regex.Replace(name, "[^a-z0-9_-]", "_", RegexOptions.IgnoreCase);

            char firstChar = name[0];

            if(firstChar != '_' && (firstChar < 'a' || firstChar > 'z') && (firstChar < 'A' || firstChar > 'Z'))
            {
                name = "i_" + name;
            }

            return name;
        }

        public static bool ContainsHtml(this string input)
        {
            if(string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            // The search for '>' starts at the first '<', so "a > b < c >" gives true here.
            // SybeNixHtmlHelper.DoesContainHtml gives false for the same text.
            int foundStartProperty = input.IndexOf('<');
            int foundEndProperty   = foundStartProperty >= 0 ? input.IndexOf('>', foundStartProperty) : -1;

            return foundStartProperty >= 0 && (foundEndProperty > foundStartProperty);
        }

        #endregion
    }
}
