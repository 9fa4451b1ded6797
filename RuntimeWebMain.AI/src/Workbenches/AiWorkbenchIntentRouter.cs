/*
 * Picks the workbench capability that best fits a free-text question, or returns null when none
 * fits well enough. Resolve normalizes the question once, then scores every catalog capability
 * through Score. Score adds points for trigger phrases from Phrases, for a context reference whose
 * entity the capability accepts, and for review or test-generation wording combined with matching
 * context entities. All phrase and keyword checks run against the normalized text, so they only
 * match if written as lowercase ASCII with single spaces between words.
 */
using System.Globalization;
using System.Text;
using RuntimeWebMain.AI.Context;

namespace RuntimeWebMain.AI.Workbenches;

public sealed class AiWorkbenchIntentRouter
{
    /// <summary>
    /// A single phrase hit (5) is enough to qualify. A context match alone (3) is not, but a
    /// context match plus a review bonus (3 + 5 = 8) qualifies without any phrase.
    /// </summary>
    private const int MinimumScore = 5;

    public AiWorkbenchIntentMatch? Resolve(string? question, ProjectAiContextSnapshot? context)
    {
        var normalized = Normalize(question);
        // Null, blank or punctuation-only questions normalize to an empty string and return null
        // before any capability is scored.
        if (normalized.Length == 0)
        {
            return null;
        }

        // Ties are broken by ordinal capability id, so the result does not depend on catalog
        // order. For example, two capabilities at 8 resolve to the one whose id sorts first.
        return AiWorkbenchCatalog.GetAll()
            .Select(capability => Score(capability, normalized, context))
            .Where(match => match.Score >= MinimumScore)
            .OrderByDescending(match => match.Score)
            .ThenBy(match => match.Capability.CapabilityId, StringComparer.Ordinal)
            .ToArray()
            .FirstOrDefault();
    }

    private static AiWorkbenchIntentMatch Score(
        AiWorkbenchCapability capability,
        string question,
        ProjectAiContextSnapshot? context)
    {
        // Phrases are matched as substrings, so "tests ableiten" hits "tests ableit". Each
        // distinct phrase found adds 5.
        var score = Phrases(capability.CapabilityId)
            .Sum(phrase => question.Contains(phrase, StringComparison.Ordinal) ? 5 : 0);
        // A null context yields an empty set, so only phrase points remain possible. Entity names
        // are compared case-insensitively.
        var contextEntities = context?.References
            .Select(reference => reference.Entity)
            .ToHashSet(StringComparer.OrdinalIgnoreCase) ?? [];
        // Adds 3 at most once, however many accepted entities are present.
        if (capability.AcceptedContextEntities.Any(contextEntities.Contains))
        {
            score += 3;
        }

        // Substring matching means "pruef" also catches "Prüfung", because Normalize folds ü to
        // ue.
        bool asksReview = ContainsAny(question, "review", "pruef", "qualitaet", "verbesser");
        bool asksTestCase = ContainsAny(question, "testfall", "testfaell", "test case", "testcase", "tests");
        if (asksReview
            && capability.CapabilityId.EndsWith("requirement-review.prepare", StringComparison.Ordinal)
            && contextEntities.Contains("requirement"))
        {
            score += 5;
        }

        if (asksReview
            && capability.CapabilityId.EndsWith("test-case-review.prepare", StringComparison.Ordinal)
            && contextEntities.Contains("test_case"))
        {
            score += 5;
        }

        // Needs test wording, a creation verb and requirement context together. For example,
        // "Erstelle Testfälle" normalizes to "erstelle testfaelle", which matches no phrase
        // because of word order but still scores 6 here.
        if (asksTestCase
            && ContainsAny(question, "generier", "erstell", "ableit", "leit", "generate", "create", "derive")
            && capability.CapabilityId.EndsWith("test-generation.prepare", StringComparison.Ordinal)
            && contextEntities.Contains("requirement"))
        {
            score += 6;
        }

        // The reason is "none" only for a zero score, and such matches are dropped by MinimumScore
        // anyway.
        return new AiWorkbenchIntentMatch(capability, score, score > 0 ? "intent-and-context" : "none");
    }

    /// <summary>
    /// Selects phrases by id suffix. An unrecognized suffix gets no phrases, so that capability can
    /// only reach the threshold through context and bonus points.
    /// </summary>
    private static IReadOnlyList<string> Phrases(string capabilityId) =>
        capabilityId switch
        {
            _ when capabilityId.EndsWith("requirement-review.prepare", StringComparison.Ordinal) =>
                ["anforderungsreview", "anforderung pruefen", "requirement review", "review requirement"],
            _ when capabilityId.EndsWith("test-case-review.prepare", StringComparison.Ordinal) =>
                ["testfallreview", "testfall pruefen", "test case review", "review test case"],
            _ when capabilityId.EndsWith("test-generation.prepare", StringComparison.Ordinal) =>
                ["testfaelle generier", "testfaelle erstell", "testfaelle ab", "tests ableit", "generate test",
                    "create test cases", "derive test"],
            _ when capabilityId.EndsWith("test-design.prepare", StringComparison.Ordinal) =>
                ["testentwurf", "testdaten", "grenzwert", "aequivalenzklasse", "test design", "test data",
                    "boundary value"],
            _ when capabilityId.EndsWith("test-selection.prepare", StringComparison.Ordinal) =>
                ["testauswahl", "tests auswaehl", "welche tests", "risikobasiert", "test selection",
                    "select tests", "regression scope"],
            _ when capabilityId.EndsWith("test-planning.prepare", StringComparison.Ordinal) =>
                ["testplanung", "teststrategie", "testplan erstell", "test planning", "test strategy",
                    "plan testing"],
            _ => Array.Empty<string>()
        };

    private static bool ContainsAny(string value, params string[] terms) =>
        terms.Any(term => value.Contains(term, StringComparison.Ordinal));

    private static string Normalize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Umlauts are replaced before FormD decomposition, which would otherwise split them into
        // base letter plus mark and reduce "ä" to "a" instead of "ae". Other accents, such as "é",
        // decompose and lose their mark below.
        string folded = value.Trim().ToLowerInvariant()
            .Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("ß", "ss")
            .Normalize(NormalizationForm.FormD);
        StringBuilder builder = new(folded.Length);
        foreach (char character in folded)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(character)
                != UnicodeCategory.NonSpacingMark)
            {
                // Combining marks are dropped, and every remaining non-letter, non-digit character
                // becomes a space.
                builder.Append(char.IsLetterOrDigit(character) ? character : ' ');
            }
        }

        // Collapses runs of spaces, so "Test-Case  review!" becomes "test case review".
        return string.Join(' ', builder.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries
            | StringSplitOptions.TrimEntries));
    }
}
