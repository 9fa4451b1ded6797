/*
 * Provides the requirement-review UI texts as static properties, each looking up one fixed
 * resource key in the generated Resources class for the current UI culture. The properties are
 * expression-bodied, so every read does a fresh lookup, and a change to
 * CultureInfo.CurrentUICulture shows up on the next access. Category and Severity build the key by
 * appending the enum member's name to a fixed prefix, and Decision appends the given string, so
 * resource names must match those values exactly. LanguageCode passes the current UI culture name
 * to LanguageHelper.SupportedLanguageOrEnglish. All lookups go through Get, so a missing resource
 * never throws.
 */
using System.Globalization;
using RuntimeWebMain.BusinessLogic.Internationalization;
using RuntimeWebMain.Localization;
namespace RuntimeWebMain.AI.RequirementReview;
/// <summary>Statische ResX-Zugriffe für das Requirement-Review.</summary>
public static class RequirementReviewLocalization
{
    /// <summary>Menüaktion öffnen.</summary>
    public static string OpenButton => Get("RequirementReviewOpenButton");
    /// <summary>Panel-Eyebrow.</summary>
    public static string PanelEyebrow => Get("RequirementReviewPanelEyebrow");
    /// <summary>Panel-Titel.</summary>
    public static string PanelTitle => Get("RequirementReviewPanelTitle");
    /// <summary>Einleitungstext.</summary>
    public static string Intro => Get("RequirementReviewIntro");
    /// <summary>Lesender Hinweis.</summary>
    public static string ReadOnly => Get("RequirementReviewReadOnly");
    /// <summary>Fokus-Label.</summary>
    public static string FocusLabel => Get("RequirementReviewFocusLabel");
    /// <summary>Fokus-Platzhalter.</summary>
    public static string FocusPlaceholder => Get("RequirementReviewFocusPlaceholder");
    /// <summary>Startaktion.</summary>
    public static string Start => Get("RequirementReviewStart");
    /// <summary>Abbrechen.</summary>
    public static string Cancel => Get("RequirementReviewCancel");
    /// <summary>Schließen.</summary>
    public static string Close => Get("RequirementReviewClose");
    /// <summary>Bereit-Titel.</summary>
    public static string ReadyTitle => Get("RequirementReviewReadyTitle");
    /// <summary>Bereit-Text.</summary>
    public static string ReadyBody => Get("RequirementReviewReadyBody");
    /// <summary>Ausführungs-Titel.</summary>
    public static string RunningTitle => Get("RequirementReviewRunningTitle");
    /// <summary>Ausführungs-Text.</summary>
    public static string RunningBody => Get("RequirementReviewRunningBody");
    /// <summary>Abbruch-Titel.</summary>
    public static string CancelledTitle => Get("RequirementReviewCancelledTitle");
    /// <summary>Abbruch-Text.</summary>
    public static string CancelledBody => Get("RequirementReviewCancelledBody");
    /// <summary>Leer-Titel.</summary>
    public static string EmptyTitle => Get("RequirementReviewEmptyTitle");
    /// <summary>Leer-Text.</summary>
    public static string EmptyBody => Get("RequirementReviewEmptyBody");
    /// <summary>Veraltet-Titel.</summary>
    public static string OutdatedTitle => Get("RequirementReviewOutdatedTitle");
    /// <summary>Veraltet-Text.</summary>
    public static string OutdatedBody => Get("RequirementReviewOutdatedBody");
    /// <summary>Fehler-Titel.</summary>
    public static string ErrorTitle => Get("RequirementReviewErrorTitle");
    /// <summary>Neutraler Fehlertext.</summary>
    public static string GenericError => Get("RequirementReviewGenericError");
    /// <summary>Neutraler Fehlertext mit Wiederholungshinweis.</summary>
    public static string RetryableError => Get("RequirementReviewRetryableError");
    /// <summary>Warte-Fehlertext.</summary>
    public static string RateLimitedError => Get("RequirementReviewRateLimitedError");
    /// <summary>Quellen-Label.</summary>
    public static string Sources => Get("RequirementReviewSources");
    /// <summary>Confidence-Label.</summary>
    public static string Confidence => Get("RequirementReviewConfidence");
    /// <summary>Fakt-Label.</summary>
    public static string Fact => Get("RequirementReviewFact");
    /// <summary>Interpretation-Label.</summary>
    public static string Interpretation => Get("RequirementReviewInterpretation");
    /// <summary>Empfehlung-Label.</summary>
    public static string Recommendation => Get("RequirementReviewRecommendation");
    /// <summary>Änderungsvorschlag-Label.</summary>
    public static string SuggestedChange => Get("RequirementReviewSuggestedChange");
    /// <summary>Count-Label.</summary>
    public static string Findings => Get("RequirementReviewFindings");
    /// <summary>Ladender Ergebnis-Titel.</summary>
    public static string LoadingLatestTitle => Get("RequirementReviewLoadingLatestTitle");
    /// <summary>Ladender Ergebnis-Text.</summary>
    public static string LoadingLatestBody => Get("RequirementReviewLoadingLatestBody");
    /// <summary>Rückmeldungsbereichstitel.</summary>
    public static string FeedbackTitle => Get("RequirementReviewFeedbackTitle");
    /// <summary>Rückmeldungseinleitung.</summary>
    public static string FeedbackIntro => Get("RequirementReviewFeedbackIntro");
    /// <summary>Annehmen.</summary>
    public static string Accept => Get("RequirementReviewFeedbackAccept");
    /// <summary>Verwerfen.</summary>
    public static string Reject => Get("RequirementReviewFeedbackReject");
    /// <summary>Kommentarschaltfläche.</summary>
    public static string Comment => Get("RequirementReviewFeedbackComment");
    /// <summary>Kommentarfeld-Label.</summary>
    public static string CommentLabel => Get("RequirementReviewFeedbackCommentLabel");
    /// <summary>Kommentarplatzhalter.</summary>
    public static string CommentPlaceholder => Get("RequirementReviewFeedbackCommentPlaceholder");
    /// <summary>Kommentar speichern.</summary>
    public static string SaveComment => Get("RequirementReviewFeedbackSaveComment");
    /// <summary>Verlaufstitel.</summary>
    public static string History => Get("RequirementReviewFeedbackHistory");
    /// <summary>Gespeichert.</summary>
    public static string Saved => Get("RequirementReviewFeedbackSaved");
    /// <summary>Aktive Sprache.</summary>
    public static string LanguageCode =>
        LanguageHelper.SupportedLanguageOrEnglish(CultureInfo.CurrentUICulture.Name);
    /// <summary>Liefert eine lokalisierte Kategoriebezeichnung.</summary>
    public static string Category(RequirementReviewCategory category) =>
        Get($"RequirementReviewCategory{category}");
    /// <summary>Liefert eine lokalisierte Schweregradbezeichnung.</summary>
    public static string Severity(RequirementReviewSeverity severity) =>
        Get($"RequirementReviewSeverity{severity}");
    /// <summary>Liefert eine lokalisierte Entscheidungsbezeichnung.</summary>
    public static string Decision(string decision) =>
        Get("RequirementReviewFeedbackDecision" + decision);
    /// <summary>
    /// Looks the key up for CurrentUICulture. When the resource manager returns null, Get returns
    /// the key name itself. A missing entry therefore shows up as text such as
    /// RequirementReviewStart instead of an exception or a blank label, and Category and Severity
    /// show the built key for an enum member with no resource.
    /// </summary>
    private static string Get(string name) =>
        Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
}
