/*
 * Cleans strings before they are output. All three public entry points call GetAntiXssValidValue.
 * Only GetAntiXssValue lets the caller keep the Ganss HtmlSanitizer's default allow-lists. The
 * other two empty every allow-list, so no markup survives. Input with no angle bracket never
 * reaches the sanitizer. A new sanitizer is built for each call that needs one, so calls share no
 * state.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;


namespace SybeNix.Runtime.Code.Helper.Sanitization
{
    public static class AntiXssHelper
    {
        #region Methoden

        /// <summary>
        /// Does the same strict, no-HTML cleaning as SanitizeId, but returns the result through an
        /// out parameter.
        /// </summary>
        public static void CheckAntiXss(this string value, out string sanitized)
        {
            sanitized = GetAntiXssValidValue(value, allowHtml:false);
        }

        public static string SanitizeId(this string value)
        {
            return GetAntiXssValidValue(value, allowHtml:false);
        }

        /// <summary>
        /// When allowHtml is true, the sanitizer keeps the tags and attributes on its default
        /// allow-lists. When it is false, every tag and attribute is removed.
        /// </summary>
        public static string GetAntiXssValue(this string value, bool allowHtml)
        {
            return GetAntiXssValidValue(value, allowHtml);
        }

        /// <summary>
        /// Null and empty input both give string.Empty, so callers never get null back.
        /// </summary>
        private static string GetAntiXssValidValue(this string value, bool allowHtml)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Without '<' or '>' no tag can be formed, so such input skips building a sanitizer;
            // entities like &amp; pass through as they are.
            if (value.IndexOfAny(new[] { '<', '>' }) < 0) // no user controlable content
            {
                return value;
            }

            var sanitizer = new Ganss.Xss.HtmlSanitizer();

            // This path skips the Clear calls below, so it uses the library's default allow-lists
            // unchanged.
            if(allowHtml)
                return sanitizer.Sanitize(value);

            // Once the tag, attribute, CSS property and at-rule lists are all emptied, the
            // sanitizer treats every element as disallowed.
            sanitizer.AllowedTags.Clear();
            sanitizer.AllowedAttributes.Clear();
            sanitizer.AllowedCssProperties.Clear();
            sanitizer.AllowedAtRules.Clear();
            
            return sanitizer.Sanitize(value);
        }

        #endregion
    }
}
