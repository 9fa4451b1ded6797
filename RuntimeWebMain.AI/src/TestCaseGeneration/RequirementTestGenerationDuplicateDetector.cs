/*
 * Flags existing test cases whose titles look like a proposed candidate title, entirely in memory,
 * and exposes resource-backed UI strings for the generation review panel. Both titles are
 * normalized: accents are removed, text is lowercased and punctuation is collapsed to single
 * spaces. Each visible case is then scored by the larger of two Dice coefficients, one over word
 * tokens and one over letter pairs. Scores at or above the threshold are ranked and capped. The
 * localization class maps each property name to a resource key with a shared prefix, and falls
 * back to the key itself when no resource exists.
 */
using System.Globalization;
using System.Text;

namespace RuntimeWebMain.AI.TestCaseGeneration;

/// <summary>One visible test case supplied to the detector by its authenticated caller.</summary>
public sealed record RequirementTestGenerationDuplicateSource(int TestCaseId, string Title);

/// <summary>A deterministic, explainable title overlap. The score is rounded for stable rendering and tests.</summary>
public sealed record RequirementTestGenerationDuplicateMatch(int TestCaseId, string Title, double Similarity);

/// <summary>
/// Detects likely duplicates locally, without prompts, provider data transfer, persistence, or any model-generated
/// authority. Callers must pass only test cases the current user can already see.
/// </summary>
public static class RequirementTestGenerationDuplicateDetector
{
    public const int MaximumMatches = 3;
    /// <summary>
    /// Inclusive lower bound on the rounded score, so a pair scoring exactly .78 is kept.
    /// </summary>
    public const double MinimumSimilarity = .78;

    /// <summary>
    /// Returns at most three matches, highest similarity first, with ties broken by title under the
    /// current culture ignoring case and then by ascending id. The result is empty when the
    /// candidate is too short or nothing qualifies.
    /// </summary>
    public static IReadOnlyList<RequirementTestGenerationDuplicateMatch> Detect(
        string? candidateTitle,
        IEnumerable<RequirementTestGenerationDuplicateSource> visibleTestCases)
    {
        ArgumentNullException.ThrowIfNull(visibleTestCases);

        var candidate = Normalize(candidateTitle);
        // Length counts the normalized text including inner spaces, so "a b c" (5 characters) goes
        // on to scoring while "Test" (4) produces no matches at all.
        if (candidate.Length < 5) return [];

        // Candidate sets are built once and reused for every visible case rather than per
        // comparison.
        var candidateBigrams = CreateBigrams(candidate);
        var candidateTokens = CreateTokens(candidate);
        // Ids of zero or below are skipped. Cast keeps null results from CreateMatch, and the
        // following Where drops them together with low scores.
        return visibleTestCases
            .Where(item => item.TestCaseId > 0)
            .Select(item => CreateMatch(candidate, candidateBigrams, candidateTokens, item))
            .Cast<RequirementTestGenerationDuplicateMatch>()
            .Where(match => match is not null && match.Similarity >= MinimumSimilarity)
            .OrderByDescending(match => match.Similarity)
            .ThenBy(match => match.Title, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(match => match.TestCaseId)
            .Take(MaximumMatches)
            .ToArray();
    }

    /// <summary>
    /// Returns null when the source title normalizes to under five characters or when the two
    /// lengths differ by more than a factor of two. Identical normalized titles score exactly 1
    /// even if the raw titles differ in case, accents or punctuation.
    /// </summary>
    private static RequirementTestGenerationDuplicateMatch? CreateMatch(
        string candidate,
        IReadOnlySet<string> candidateBigrams,
        IReadOnlySet<string> candidateTokens,
        RequirementTestGenerationDuplicateSource source)
    {
        var normalizedSource = Normalize(source.Title);
        if (normalizedSource.Length < 5) return null;
        if (string.Equals(candidate, normalizedSource, StringComparison.Ordinal))
            return new(source.TestCaseId, source.Title, 1);

        // This avoids reporting an obviously narrower or wider statement as a duplicate.
        var shortest = Math.Min(candidate.Length, normalizedSource.Length);
        var longest = Math.Max(candidate.Length, normalizedSource.Length);
        // Lengths 10 and 21 are rejected because 20 < 21, while lengths 10 and 20 are still
        // compared.
        if (shortest * 2 < longest) return null;

        var tokenSimilarity = Dice(candidateTokens, CreateTokens(normalizedSource));
        var bigramSimilarity = Dice(candidateBigrams, CreateBigrams(normalizedSource));
        // Taking the maximum lets a title with the same words in another order score through
        // tokens, and a small spelling change score through bigrams.
        var similarity = Math.Max(tokenSimilarity, bigramSimilarity);
        // Rounded to four decimals before the threshold and ordering see it, so 0.77996 becomes
        // 0.78 and passes.
        return new(source.TestCaseId, source.Title, Math.Round(similarity, 4));
    }

    /// <summary>
    /// Single-character words are dropped, so in "test a b" only "test" counts as a token.
    /// </summary>
    private static HashSet<string> CreateTokens(string value) => value
        .Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Where(token => token.Length > 1)
        .ToHashSet(StringComparer.Ordinal);

    private static HashSet<string> CreateBigrams(string value)
    {
        // Spaces are removed first, so bigrams span word boundaries: "ab cd" gives ab, bc and cd.
        var compact = value.Replace(" ", string.Empty, StringComparison.Ordinal);
        var result = new HashSet<string>(StringComparer.Ordinal);
        // A one-character string yields an empty set, and a repeated pair such as "aa" in "aaa"
        // counts once.
        for (var i = 0; i < compact.Length - 1; i++) result.Add(compact.Substring(i, 2));
        return result;
    }

    /// <summary>
    /// Dice coefficient over sets: twice the shared count divided by the summed sizes. For example,
    /// {ab, bc, cd} against {ab, bc, ce} shares 2 elements, giving 2*2/6 = 0.6667. An empty side
    /// scores 0 instead of being divided.
    /// </summary>
    private static double Dice(IReadOnlySet<string> left, IReadOnlySet<string> right)
    {
        if (left.Count == 0 || right.Count == 0) return 0;
        // Iterates the smaller set and probes the larger one; the shared count is the same either
        // way.
        var common = left.Count <= right.Count ? left.Count(right.Contains) : right.Count(left.Contains);
        return 2d * common / (left.Count + right.Count);
    }

    private static string Normalize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        // FormD splits accented letters into a base letter plus combining marks, which the loop
        // then skips, so "Prüfung" and "Prufung" normalize alike.
        var decomposed = value.Normalize(NormalizationForm.FormD).ToLowerInvariant();
        var result = new StringBuilder(decomposed.Length);
        // Starting as true suppresses a leading space. Runs of punctuation or whitespace collapse
        // to one space, so "Login -- Fehler!" becomes "login fehler " before Trim removes the
        // trailing space.
        var separatorWasWritten = true;
        foreach (var character in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(character) == UnicodeCategory.NonSpacingMark) continue;
            if (char.IsLetterOrDigit(character))
            {
                result.Append(character);
                separatorWasWritten = false;
            }
            else if (!separatorWasWritten)
            {
                result.Append(' ');
                separatorWasWritten = true;
            }
        }

        return result.ToString().Trim();
    }
}

/// <summary>Exposes the review panel's reviewed string keys to Blazor without copying them into Razor markup.</summary>
public static class RequirementTestGenerationLocalization
{
    private const string KeyPrefix = "RequirementTestGeneration";

    public static string OpenButton => Get(nameof(OpenButton));
    public static string PanelEyebrow => Get(nameof(PanelEyebrow));
    public static string PanelTitle => Get(nameof(PanelTitle));
    public static string Intro => Get(nameof(Intro));
    public static string ReadOnly => Get(nameof(ReadOnly));
    public static string FocusLabel => Get(nameof(FocusLabel));
    public static string FocusPlaceholder => Get(nameof(FocusPlaceholder));
    public static string CandidateCountLabel => Get(nameof(CandidateCountLabel));
    public static string Start => Get(nameof(Start));
    public static string Cancel => Get(nameof(Cancel));
    public static string Close => Get(nameof(Close));
    public static string ReadyTitle => Get(nameof(ReadyTitle));
    public static string ReadyBody => Get(nameof(ReadyBody));
    public static string RunningTitle => Get(nameof(RunningTitle));
    public static string RunningBody => Get(nameof(RunningBody));
    public static string LoadingLatestTitle => Get(nameof(LoadingLatestTitle));
    public static string LoadingLatestBody => Get(nameof(LoadingLatestBody));
    public static string CancelledTitle => Get(nameof(CancelledTitle));
    public static string CancelledBody => Get(nameof(CancelledBody));
    public static string EmptyTitle => Get(nameof(EmptyTitle));
    public static string EmptyBody => Get(nameof(EmptyBody));
    public static string OutdatedTitle => Get(nameof(OutdatedTitle));
    public static string OutdatedBody => Get(nameof(OutdatedBody));
    public static string ErrorTitle => Get(nameof(ErrorTitle));
    public static string GenericError => Get(nameof(GenericError));
    public static string RetryableError => Get(nameof(RetryableError));
    public static string RateLimitedError => Get(nameof(RateLimitedError));
    public static string Sources => Get(nameof(Sources));
    public static string Confidence => Get(nameof(Confidence));
    public static string Candidates => Get(nameof(Candidates));
    public static string Rationale => Get(nameof(Rationale));
    public static string Title => Get(nameof(Title));
    public static string Description => Get(nameof(Description));
    public static string Preconditions => Get(nameof(Preconditions));
    public static string Steps => Get(nameof(Steps));
    public static string Action => Get(nameof(Action));
    public static string ExpectedResult => Get(nameof(ExpectedResult));
    public static string SelectCandidate => Get(nameof(SelectCandidate));
    public static string Step => Get(nameof(Step));
    public static string SourceTruncated => Get(nameof(SourceTruncated));
    public static string SelectionFormat => Get(nameof(SelectionFormat));
    public static string PossibleDuplicates => Get(nameof(PossibleDuplicates));
    public static string DuplicateWarningFormat => Get(nameof(DuplicateWarningFormat));
    public static string TargetLabel => Get(nameof(TargetLabel));
    public static string TargetPlaceholder => Get(nameof(TargetPlaceholder));
    public static string TargetLoading => Get(nameof(TargetLoading));
    public static string NoTargets => Get(nameof(NoTargets));
    public static string Commit => Get(nameof(Commit));
    public static string CommitConfirmTitle => Get(nameof(CommitConfirmTitle));
    public static string CommitConfirmFormat => Get(nameof(CommitConfirmFormat));
    public static string CommitConfirmButton => Get(nameof(CommitConfirmButton));
    public static string CommitCancelButton => Get(nameof(CommitCancelButton));
    public static string CommitWorking => Get(nameof(CommitWorking));
    public static string CommitSuccessTitle => Get(nameof(CommitSuccessTitle));
    public static string CommitSuccessFormat => Get(nameof(CommitSuccessFormat));
    public static string CommitInvalid => Get(nameof(CommitInvalid));
    public static string CommitOutdated => Get(nameof(CommitOutdated));
    public static string ReviewChanged => Get(nameof(ReviewChanged));
    public static string CommitError => Get(nameof(CommitError));
    public static string CommitOpenFirst => Get(nameof(CommitOpenFirst));

    public static string LanguageCode => RuntimeWebMain.BusinessLogic.Internationalization.LanguageHelper.SupportedLanguageOrEnglish(
        System.Globalization.CultureInfo.CurrentUICulture.Name);

    /// <summary>
    /// Builds the key from the prefix, "Type" and the enum member name, so each candidate type
    /// needs its own resource entry or its raw key is shown.
    /// </summary>
    public static string CandidateType(RequirementTestGenerationCandidateType type) => Get($"Type{type}");

    /// <summary>
    /// Looks up the prefix plus the name in the current UI culture, for example
    /// "RequirementTestGenerationOpenButton". A missing resource returns that key instead of null,
    /// so the panel always has text to render.
    /// </summary>
    private static string Get(string name)
    {
        var key = KeyPrefix + name;
        return RuntimeWebMain.Localization.Resources.ResourceManager.GetString(key, System.Globalization.CultureInfo.CurrentUICulture) ?? key;
    }
}
