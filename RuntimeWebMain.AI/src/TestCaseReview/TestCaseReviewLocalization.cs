/*
 * Resolves every label the test-case review panel shows by looking up a resource key in the shared
 * localization resources for the current UI culture. Some keys carry a TestCaseReview prefix and
 * others reuse RequirementReview keys, so both review features show the same wording for common
 * states. The Category, Severity and Decision methods build a key by appending the enum name or
 * the decision string to a fixed prefix. A key with no resource falls back to the key text itself
 * instead of throwing, so a missing translation shows up on screen rather than as an error.
 */
using System.Globalization;
using RuntimeWebMain.BusinessLogic.Internationalization;

namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>
/// Resolves test-case-specific review strings through the central localization resources.
/// </summary>
public static class TestCaseReviewLocalization
{
    /// <summary>
    /// Each property is expression-bodied, so the lookup runs again on every read and follows
    /// whatever UI culture the calling thread has at that moment. Caching these values in fields
    /// would freeze them to the culture of whoever read them first, which would break per-request
    /// language switching.
    /// </summary>
    public static string OpenButton => Get("TestCaseReviewOpenButton");
    public static string PanelEyebrow => Get("RequirementReviewPanelEyebrow");
    public static string PanelTitle => Get("TestCaseReviewPanelTitle");
    public static string Intro => Get("TestCaseReviewIntro");
    public static string ReadOnly => Get("RequirementReviewReadOnly");
    public static string FocusLabel => Get("RequirementReviewFocusLabel");
    public static string FocusPlaceholder => Get("TestCaseReviewFocusPlaceholder");
    public static string Start => Get("RequirementReviewStart");
    public static string Cancel => Get("RequirementReviewCancel");
    public static string Close => Get("RequirementReviewClose");
    public static string ReadyTitle => Get("RequirementReviewReadyTitle");
    public static string ReadyBody => Get("RequirementReviewReadyBody");
    public static string RunningTitle => Get("RequirementReviewRunningTitle");
    public static string RunningBody => Get("TestCaseReviewRunningBody");
    public static string CancelledTitle => Get("RequirementReviewCancelledTitle");
    public static string CancelledBody => Get("RequirementReviewCancelledBody");
    public static string EmptyTitle => Get("RequirementReviewEmptyTitle");
    public static string EmptyBody => Get("RequirementReviewEmptyBody");
    public static string OutdatedTitle => Get("RequirementReviewOutdatedTitle");
    public static string OutdatedBody => Get("TestCaseReviewOutdatedBody");
    public static string ErrorTitle => Get("RequirementReviewErrorTitle");
    public static string GenericError => Get("RequirementReviewGenericError");
    public static string RetryableError => Get("RequirementReviewRetryableError");
    public static string RateLimitedError => Get("RequirementReviewRateLimitedError");
    public static string Sources => Get("RequirementReviewSources");
    public static string Confidence => Get("RequirementReviewConfidence");
    public static string Fact => Get("RequirementReviewFact");
    public static string Interpretation => Get("RequirementReviewInterpretation");
    public static string Recommendation => Get("RequirementReviewRecommendation");
    public static string SuggestedChange => Get("RequirementReviewSuggestedChange");
    public static string Findings => Get("RequirementReviewFindings");
    public static string LoadingLatestTitle => Get("RequirementReviewLoadingLatestTitle");
    public static string LoadingLatestBody => Get("RequirementReviewLoadingLatestBody");
    public static string FeedbackTitle => Get("RequirementReviewFeedbackTitle");
    public static string FeedbackIntro => Get("TestCaseReviewFeedbackIntro");
    public static string Accept => Get("RequirementReviewFeedbackAccept");
    public static string Reject => Get("RequirementReviewFeedbackReject");
    public static string Comment => Get("RequirementReviewFeedbackComment");
    public static string CommentLabel => Get("RequirementReviewFeedbackCommentLabel");
    public static string CommentPlaceholder => Get("RequirementReviewFeedbackCommentPlaceholder");
    public static string SaveComment => Get("RequirementReviewFeedbackSaveComment");
    public static string History => Get("RequirementReviewFeedbackHistory");
    public static string Saved => Get("RequirementReviewFeedbackSaved");

    /// <summary>Supported display-language tag, falling back to English.</summary>
    public static string LanguageCode => LanguageHelper.SupportedLanguageOrEnglish(CultureInfo.CurrentUICulture.Name);

    /// <summary>Returns the localized display label for one review category.</summary>
    public static string Category(TestCaseReviewCategory category) => Get($"TestCaseReviewCategory{category}");

    /// <summary>Returns the localized display label for one finding severity.</summary>
    public static string Severity(TestCaseReviewSeverity severity) => Get($"RequirementReviewSeverity{severity}");

    /// <summary>Returns the localized form label for one reviewer-feedback decision value.</summary>
    public static string Decision(string decision) => Get("RequirementReviewFeedbackDecision" + decision);

    /// <summary>
    /// All members above go through this one lookup, so a renamed or misspelled resource key only
    /// appears as raw key text in the UI and never raises an exception.
    /// </summary>
    private static string Get(string name)
    {
        // GetString returns null when no resource set in the culture fallback chain defines the
        // key, and the key is shown instead. For example, an undefined numeric category 99 would
        // render as TestCaseReviewCategory99, because enum interpolation falls back to the number.
        return Localization.Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
    }
}
