/*
 * Maps a free-text project question to controlled intent identifiers by keyword matching.
 * NormalizeQuestion collapses whitespace and enforces a length limit. Route then appends the
 * latest prior user question, lowercases the combined text and tests three fixed term lists in
 * turn, adding one catalog identifier for each list that matches. When nothing matches, Route
 * returns either every catalog identifier or an empty list, depending on the caller's flag.
 */
using SybeNix.RuntimeClientServerShared;

namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// Selects controlled, deterministic inquiries from a bounded question and
/// optional bounded follow-up context supplied by the trusted caller. It does
/// not accept raw result data.
/// </summary>
public sealed class ProjectAiChatQueryRouter
{
    /// <summary>
    /// Terms must stay lowercase: Route lowercases the text and matches with ordinal substring
    /// search, so an entry with uppercase letters would never match.
    /// </summary>
    private static readonly string[] RequirementTerms =
    [
        "anforderung", "requirements", "requirement", "abdeckung", "coverage", "verknüpft", "verknuepft", "testfall"
    ];

    private static readonly string[] TestRunTerms =
    [
        "testlauf", "test run", "fehlgeschlagen", "fehlschlag", "regression", "neu fehlgeschlagen", "newly failed", "new failure"
    ];

    private static readonly string[] DefectTerms =
    [
        "fehlerverweis", "fehler", "defect", "bug", "ticket", "issue"
    ];

    public string NormalizeQuestion(string? question)
    {
        // A null separator array splits on any whitespace, so tabs, line breaks and repeated
        // spaces collapse to single spaces; a null question becomes empty and is rejected below.
        var normalized = string.Join(" ", (question ?? string.Empty) .Split((char[])null!, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        if (string.IsNullOrWhiteSpace(normalized))
            throw new ArgumentException("Bitte gib eine Frage ein.", nameof(question));

        if (normalized.Length > 2000)
            throw new ArgumentException(
                "Die Frage darf höchstens 2000 Zeichen enthalten.", nameof(question));

        return normalized;
    }

    /// <summary>
    /// Combines the current question with, at most, the immediately preceding
    /// user question to support short visible follow-up prompts without hidden
    /// rewriting.
    /// </summary>
    public IReadOnlyList<string> Route(
        string? question,
        IReadOnlyList<ProjectAiChatConversationContextTurn>? previousTurns = null,
        bool useCombinedOverviewFallback = true)
    {
        var normalized = NormalizeQuestion(question);
        // Only the last prior turn is appended, and it skips normalization and the length check.
        // Example: "Welche Bugs im Testlauf?" contains "bug" and "testlauf", which yields
        // NewTestCaseFailures then DefectLinksOnLatestFailures.
        var text = string.Join(" ", normalized, previousTurns?.LastOrDefault()?.Question ?? string.Empty).ToLowerInvariant();
        var intentIds = new List<string>();
        AddWhenMatched(intentIds, text, RequirementTerms, ProjectAiChatIntentCatalog.RequirementsWithoutTestCoverage);
        AddWhenMatched(intentIds, text, TestRunTerms, ProjectAiChatIntentCatalog.NewTestCaseFailures);
        AddWhenMatched(intentIds, text, DefectTerms, ProjectAiChatIntentCatalog.DefectLinksOnLatestFailures);

        return intentIds.Count > 0
            ? intentIds
            : useCombinedOverviewFallback
                ? [ProjectAiChatIntentCatalog.RequirementsWithoutTestCoverage, ProjectAiChatIntentCatalog.NewTestCaseFailures, ProjectAiChatIntentCatalog.DefectLinksOnLatestFailures]
                : intentIds;
    }

    private static void AddWhenMatched(
        ICollection<string> destination,
        string text,
        IEnumerable<string> terms,
        string intentId)
    {
        if (terms.Any(term => text.Contains(term, StringComparison.Ordinal)))
            destination.Add(intentId);
    }
}
