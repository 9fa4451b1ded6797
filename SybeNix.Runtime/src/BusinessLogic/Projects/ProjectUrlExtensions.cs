/*
 * Turns a project's name into a lowercase, hyphen-separated string for URLs and file names. When
 * the name is blank, it uses a numeric string derived from the project's unique ID instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    using Path = System.IO.Path;
    public static class ProjectUrlExtensions
    {
        /// <summary>
        /// Formats the absolute hash of UniqueID with the invariant culture, so the digits never
        /// carry culture-specific signs or grouping.
        /// </summary>
        public static string GetUniqueIDShort(this Project project)
        {
            return Math.Abs(project.UniqueID.GetHashCode())
                .ToString(CultureInfo.InvariantCulture);
        }

        public static string GetUrlCompatibleName(this Project project)
        {
            string result = project.Name;

            if (String.IsNullOrWhiteSpace(result))
            {
                return GetUniqueIDShort(project);
            }

            result = result.Trim();
            // Lowering first lets uppercase umlauts match the replacements below. For example, "
            // Äpfel & Birnen" becomes "aepfel---birnen" before the hyphens are collapsed.
            result = result.ToLowerInvariant();

            result = result.Replace(" ", "-");
            result = result.Replace("ä", "ae");
            result = result.Replace("ö", "oe");
            result = result.Replace("ü", "ue");
            result = result.Replace("ß", "ss");

            result = result.Replace("?", "-");
            result = result.Replace("&", "-");
            result = result.Replace("%", "-");
            result = result.Replace("=", "-");
            result = result.Replace("-", "-");
            result = result.Replace("+", "-");

            result = Path.GetInvalidFileNameChars().Aggregate(result,
                (current, c) => current.Replace(c, '-'));

            result = Path.GetInvalidPathChars().Aggregate(result,
                (current, c) => current.Replace(c, '-'));

            // Each pass halves runs of hyphens, so two passes reduce runs of up to four to one
            // hyphen, and "aepfel---birnen" ends as "aepfel-birnen".
            result = result.Replace("--", "-");
            result = result.Replace("--", "-");

            return result;
        }
    }
}
