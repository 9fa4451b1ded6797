/*
 * Reads WebUiRes texts prefixed "RequirementDraftReview_", returning an empty string for missing
 * keys.
 */
namespace SybeNix.WebMvcApplication.Localization;

public static class RequirementDraftReviewText
{
    public static string Get(string key) => WebUiRes.ResourceManager.GetString($"RequirementDraftReview_{key}") ?? string.Empty;
}
