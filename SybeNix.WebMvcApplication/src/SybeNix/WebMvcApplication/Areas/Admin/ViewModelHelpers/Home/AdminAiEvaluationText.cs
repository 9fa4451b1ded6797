/*
 * Turns AI evaluation dimension ids and feedback enum values into admin display text. It builds a
 * resource key for each value and reads it from the admin resources in the current UI culture, so
 * the Razor views never handle keys themselves.
 */
using System.Globalization;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModelHelpers.Home;

public static class AdminAiEvaluationText
{
    /// <summary>
    /// Falls back to the key itself when the resource lookup returns null, so a missing entry shows
    /// its raw key on the page instead of an empty label.
    /// </summary>
    public static string Get(string key)
        => AdminRes.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;

    /// <summary>
    /// Ids match exactly and case-sensitively, so "Correctness" or any unlisted id gets the Unknown
    /// title; DimensionDescription below follows the same rule.
    /// </summary>
    public static string DimensionTitle(string dimensionId) => dimensionId switch
    {
        "correctness" => Get("AiEvaluationDimensionCorrectness"),
        "grounding" => Get("AiEvaluationDimensionGrounding"),
        "permission-safety" => Get("AiEvaluationDimensionPermissionSafety"),
        "usefulness" => Get("AiEvaluationDimensionUsefulness"),
        _ => Get("AiEvaluationDimensionUnknown")
    };

    public static string DimensionDescription(string dimensionId) => dimensionId switch
    {
        "correctness" => Get("AiEvaluationDimensionCorrectnessDescription"),
        "grounding" => Get("AiEvaluationDimensionGroundingDescription"),
        "permission-safety" => Get("AiEvaluationDimensionPermissionSafetyDescription"),
        "usefulness" => Get("AiEvaluationDimensionUsefulnessDescription"),
        _ => Get("AiEvaluationDimensionUnknownDescription")
    };

    /// <summary>
    /// The key is the prefix plus the enum's ToString text, so renaming an enum member needs a
    /// matching resource entry, and an undefined value formats as its number.
    /// </summary>
    public static string FeedbackReason(AiFeedbackReason reason)
        => Get($"AiFeedbackReason{reason}");

    public static string FeedbackOutcome(AiFeedbackOutcomeClass value)
        => Get($"AiFeedbackOutcome{value}");

    public static string FeedbackSentiment(AiFeedbackSentiment value)
        => Get($"AiFeedbackSentiment{value}");

    public static string CandidateStatus(AiEvaluationCandidateStatus value)
        => Get($"AiEvaluationCandidateStatus{value}");

    public static string CandidateCheckKind(AiEvaluationCandidateCheckKind value)
        => Get($"AiEvaluationCandidateCheck{value}");

    public static string CandidateClassification(AiEvaluationCandidateDataClassification value)
        => Get($"AiEvaluationCandidateClassification{value}");
}
