/*
 * Replaces #attribute(name) markers in text with the values of attributes looked up on an
 * IAttributeAware object. ExpandAttributes either returns the text untouched (Leave) or starts a
 * recursive expansion at level 0. Each value that is substituted in is itself expanded at level +
 * 1, so markers inside values also resolve. A chain nested more than ten levels deep throws.
 */
using System;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;
namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public static class AttributeRenderer
    {
        public static string ExpandAttributes(string text, IAttributeAware attributeAware, AttributeMaterialization attributeMaterialization = AttributeMaterialization.Expand)
        {
            // Any value other than Expand or Leave throws ArgumentOutOfRangeException.
            switch (attributeMaterialization)
            {
                case AttributeMaterialization.Expand:
                    return doExpandAttributes(text, attributeAware, 0);
                case AttributeMaterialization.Leave:
                    return text;
                default:
                    throw new ArgumentOutOfRangeException(nameof(attributeMaterialization));
            }
        }
        private static string doExpandAttributes(string text, IAttributeAware attributeAware, int level)
        {
            // Levels 0 through 10 are allowed and level 11 throws, which also stops attributes
            // whose values refer to each other from recursing forever.
            if (level > MaxLevel)
            {
                throw new Exception(
                    string.Format(Resources.AttributeRenderer_doExpandAttributes_Nesting_level_too_deep_while_expanding_attributes___0__maximum__,
                        MaxLevel));
            }

            // This cheap substring check skips the regex for text without markers, and it ends the
            // recursion once a value has no markers left.
            if (string.IsNullOrEmpty(text) || text.Contains("#attribute(") == false)
            {
                return text;
            }
            var matches = Rx.Matches(text);
            foreach (Match match in matches)
            {
                var attr = doGetAttributeByName(match.Groups[1].Value.Trim(), attributeAware);
                // string.Replace swaps every occurrence of the matched marker, so a repeated
                // marker is handled by the first pass. Later identical matches find nothing left
                // to replace. An attribute that is not found, or that DBObjectBase.IsNullOrEmpty
                // reports as empty, becomes an empty string.
                text = text.Replace(match.Value, DBObjectBase.IsNullOrEmpty(attr) ? string.Empty : doExpandAttributes(attr?.Value, attributeAware, level + 1));
            }
            return text;
        }
        private static Attribute doGetAttributeByName(string searchValue, IAttributeAware attributeAware)
        {
            if (string.IsNullOrEmpty(searchValue) || attributeAware == null)
            {
                return null;
            }
            return attributeAware.GetAttribute(searchValue, true);
        }
        /// <summary>
        /// The capture stops at a quote or a closing parenthesis. For example, "#attribute( 'Owner'
        /// )" captures "Owner", and "#attribute(Owner )" captures "Owner ", which the Trim in the
        /// loop turns into "Owner".
        /// </summary>
        private static readonly Regex Rx = new(@"#attribute\(\s*\'?([^'\)]+)\'?\s*\)", RegexOptions.Compiled);
        const int MaxLevel = 10;
        const string Searchpattern = @"#attribute\(\s*\'?([^'\)]+)\'?\s*\)";
    }
}
