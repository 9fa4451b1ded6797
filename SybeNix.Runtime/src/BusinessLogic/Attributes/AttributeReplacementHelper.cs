using System;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes;

/// <summary>
/// Helper class for replacing {Attribute.key} placeholders in text with attribute values
/// </summary>
public static class AttributeReplacementHelper
{
    /// <summary>
    /// Replaces all {Attribute.key} placeholders in the given text with their corresponding values
    /// </summary>
    /// <param name="text">Text to process</param>
    /// <param name="attributeDetected">Function to resolve attribute designation to value</param>
    /// <returns>Text with placeholders replaced</returns>
    public static string ReplaceAttributePlaceholders(string text, Func<string, string> attributeDetected)
    {
        // Null, empty and whitespace-only text is returned unchanged.
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        int firstPos = text.IndexOf('{');
        if (firstPos >= 0)
        {
            // Quick pre-check: the regex only runs when some closing brace follows the first
            // opening brace.
            if (text.IndexOf('}', firstPos) > firstPos)
            {
                // Lazy match stops at the first closing brace, so "{Attribute.a}{Attribute.b}"
                // yields two designations, a and b.
                MatchCollection mcs = Regex.Matches(text, @"\{Attribute\.(.*?)\}", RegexOptions.None);
                if (mcs.Count > 0)
                {
                    foreach (Match m in mcs)
                    {
                        var mgs = SybeNixStringHelper.GetEffectiveMatchGroups(m);
                        string designation = mgs[1].Value;
                        // A null resolver or a null result removes the placeholder instead of
                        // leaving it in the text.
                        var replacement = attributeDetected?.Invoke(designation) ?? string.Empty;
                        // Replace affects every identical placeholder at once, so later duplicate
                        // matches find nothing left to replace.
                        text = text.Replace(m.Value, replacement);
                    }
                }

                return text;
            }
        }
        return text;
    }

}
