using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Immutable description of a controlled Project-AI inquiry.</summary>
/// <param name="Id">Stable identifier independent of localized display text.</param>
/// <param name="Question">Translated prompt submitted to the controlled intent workflow.</param>
/// <param name="ShortTitle">Translated title shown in compact suggestions.</param>
/// <param name="Description">Translated explanation shown with the suggestion.</param>
/// <param name="EvidenceCaption">Translated caption associated with resulting evidence.</param>
public sealed record ProjectAiChatIntent(
    string Id,
    string Question,
    string ShortTitle,
    string Description,
    string EvidenceCaption);

/// <summary>Provides the localized set of supported Project-AI project inquiries.</summary>
public static class ProjectAiChatIntentCatalog
{
    /// <summary>Stable identifier of the requirement-to-test coverage question.</summary>
    public const string RequirementsWithoutTestCoverage = "requirements-without-test-coverage";

    /// <summary>Stable identifier of the latest non-passed controlled test execution question.</summary>
    public const string NewTestCaseFailures = "new-test-case-failures";

    /// <summary>Stable identifier of the latest failed test cases with bug references question.</summary>
    public const string DefectLinksOnLatestFailures = "defect-links-on-latest-failures";

    /// <summary>Gets all supported inquiry definitions in display order for the active request culture.</summary>
    public static IReadOnlyList<ProjectAiChatIntent> All =>
    [
        new(
            RequirementsWithoutTestCoverage,
            ProjectAiChatIntentLocalization.RequirementsQuestion,
            ProjectAiChatIntentLocalization.RequirementsShortTitle,
            ProjectAiChatIntentLocalization.RequirementsDescription,
            ProjectAiChatIntentLocalization.RequirementsEvidenceCaption),
        new(
            NewTestCaseFailures,
            ProjectAiChatIntentLocalization.FailuresQuestion,
            ProjectAiChatIntentLocalization.FailuresShortTitle,
            ProjectAiChatIntentLocalization.FailuresDescription,
            ProjectAiChatIntentLocalization.FailuresEvidenceCaption),
        new(
            DefectLinksOnLatestFailures,
            ProjectAiChatIntentLocalization.DefectsQuestion,
            ProjectAiChatIntentLocalization.DefectsShortTitle,
            ProjectAiChatIntentLocalization.DefectsDescription,
            ProjectAiChatIntentLocalization.DefectsEvidenceCaption)
    ];

    /// <summary>Attempts to find a supported inquiry by its stable identifier.</summary>
    /// <param name="id">Stable inquiry identifier.</param>
    /// <param name="intent">Matching inquiry when one exists.</param>
    /// <returns><c>true</c> when a supported inquiry was found; otherwise, <c>false</c>.</returns>
    public static bool TryGet(string id, out ProjectAiChatIntent intent)
    {
        // All builds a new list on every access, so each lookup resolves the texts in the current
        // request culture. Matching is ordinal and case-sensitive. A null or unknown id finds
        // nothing and returns false, and the null-forgiving operator only silences the
        // out-parameter warning.
        intent = All.FirstOrDefault(candidate => string.Equals(candidate.Id, id, StringComparison.Ordinal))!;
        return intent is not null;
    }

    /// <summary>Gets a supported inquiry by its stable identifier.</summary>
    /// <param name="id">Stable inquiry identifier.</param>
    /// <returns>The matching supported inquiry.</returns>
    /// <exception cref="ArgumentOutOfRangeException">The identifier does not identify a supported inquiry.</exception>
    public static ProjectAiChatIntent GetRequired(string id)
    {
        // Only ids listed in All succeed; anything else, including null, throws instead of
        // returning a fallback intent.
        if (TryGet(id, out var intent))
            return intent;

        throw new ArgumentOutOfRangeException(
            nameof(id),
            id,
            ProjectAiChatIntentLocalization.Unsupported);
    }
}

/// <summary>
/// Each property reads the resource again on every call, so the result follows the current UI
/// culture rather than being cached.
/// </summary>
internal static class ProjectAiChatIntentLocalization
{
    /// <summary>
    /// A missing resource yields the key name itself, so callers never receive null text.
    /// </summary>
    private static string Get(string name) =>
        Resources.ResourceManager.GetString(name) ?? name;

    public static string RequirementsQuestion => Get("RequirementsQuestion");
    public static string RequirementsShortTitle => Get("RequirementsShortTitle");
    public static string RequirementsDescription => Get("RequirementsDescription");
    public static string RequirementsEvidenceCaption => Get("RequirementsEvidenceCaption");
    public static string FailuresQuestion => Get("FailuresQuestion");
    public static string FailuresShortTitle => Get("FailuresShortTitle");
    public static string FailuresDescription => Get("FailuresDescription");
    public static string FailuresEvidenceCaption => Get("FailuresEvidenceCaption");
    public static string DefectsQuestion => Get("DefectsQuestion");
    public static string DefectsShortTitle => Get("DefectsShortTitle");
    public static string DefectsDescription => Get("DefectsDescription");
    public static string DefectsEvidenceCaption => Get("DefectsEvidenceCaption");
    public static string Unsupported => Get("Unsupported");
}
