/*
 * Provides static helpers for test variants: two comparisons that accept nulls and order them
 * first, and two text helpers that use HTML-aware checks. The setter returns null when a text
 * matches a reference. The getter substitutes a fallback for HTML-empty text and reports the
 * substitution through a ref flag.
 */
using System;
using SybeNix.Runtime.Code.Helper;
using TestVariant = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariant;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    public static class TestCaseVariantController
    {
        static public int CompareIntelligent(TestVariant tx, TestVariant ty)
        {
            // null vergleich
            if ((tx == null) && (ty == null))
            {
                return 0;
            }
            // A null argument sorts before any non-null variant, so (null, v) gives -1 and (v,
            // null) gives 1.
            if (tx == null)
            {
                return -1;
            }
            if (ty == null)
            {
                return 1;
            }

            return tx.CompareTo(ty);
        }

        static public int CompareNameIntelligent(TestVariant tx, TestVariant ty)
        {
            // null vergleich
            if ((tx == null) && (ty == null))
            {
                return 0;
            }
            if (tx == null)
            {
                return -1;
            }
            if (ty == null)
            {
                return 1;
            }

            // Ordinal comparison uses character codes and ignores culture, so "B" sorts before
            // "a".
            return string.CompareOrdinal(tx.Name, ty.Name);
        }

        static public string SetTextIntelligent(string textToSet, string onlySetIfDiffersFromText)
        {
            // Equality is checked as HTML rather than as raw strings, and a match yields null
            // instead of the text.
            if (SybeNixHtmlHelper.EqualsHtml(textToSet, onlySetIfDiffersFromText))
                return null;

            return textToSet;
        }
        static public string GetTextIntelligent(string textToGet, string fallBackIfIsEmpty, bool allowFallbackIfIsEmpty, ref bool didUseFallback)
        {
            // Fallback is used only when allowed and the text counts as empty HTML. The ref flag
            // tells which value came back.
            if (allowFallbackIfIsEmpty && ( SybeNixHtmlHelper.IsHtmlEmpty(textToGet)))
            {
                didUseFallback = true;
                return fallBackIfIsEmpty;
            }

            didUseFallback = false;
            
            return textToGet;
        }

    }
}
