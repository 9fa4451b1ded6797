/*
 * Exposes the quality-lens interface texts as static properties and formatting methods backed by
 * the shared RuntimeWebMain resource file. Each lookup adds the prefix "QualityLens" to the
 * member's key and reads that resource for the current UI culture. A missing resource yields the
 * bare key rather than null, so every member returns a string. The six title methods insert one
 * argument into their resource text, using culture-aware formatting.
 */
using System.Globalization;

namespace RuntimeWebMain.AI.QualityLenses;

public static class QualityLensLocalization
{
    /// <summary>
    /// These properties have expression bodies, so each access does a fresh lookup and nothing is
    /// cached; if CurrentUICulture changes between two reads, the second read returns the text for
    /// the new culture.
    /// </summary>
    public static string PageTitle => Get("PageTitle");
    public static string PageEyebrow => Get("PageEyebrow");
    public static string PageDescription => Get("PageDescription");
    public static string EmptyTitle => Get("EmptyTitle");
    public static string EmptyDescription => Get("EmptyDescription");
    public static string OpenChat => Get("OpenChat");
    public static string Personal => Get("Personal");
    public static string Project => Get("Project");
    public static string LastEvaluation => Get("LastEvaluation");
    public static string NeverEvaluated => Get("NeverEvaluated");
    public static string DefinitionChanged => Get("DefinitionChanged");
    public static string AuthorizedMatches => Get("AuthorizedMatches");
    public static string OpenLens => Get("OpenLens");
    public static string ViewAll => Get("ViewAll");
    public static string BackToOverview => Get("BackToOverview");
    public static string LiveEvaluation => Get("LiveEvaluation");
    public static string LiveEvaluationDescription =>
        Get("LiveEvaluationDescription");
    public static string Refresh => Get("Refresh");
    public static string Refreshing => Get("Refreshing");
    public static string RefreshFailed => Get("RefreshFailed");
    public static string ActionFailed => Get("ActionFailed");
    public static string CurrentData => Get("CurrentData");
    public static string ChangeSinceLastEvaluation =>
        Get("ChangeSinceLastEvaluation");
    public static string FirstEvaluation => Get("FirstEvaluation");
    public static string Unchanged => Get("Unchanged");
    public static string Changed => Get("Changed");
    public static string BaselineReset => Get("BaselineReset");
    public static string More => Get("More");
    public static string Fewer => Get("Fewer");
    public static string VisibleSources => Get("VisibleSources");
    public static string DisplayedRows => Get("DisplayedRows");
    public static string DataAndSources => Get("DataAndSources");
    public static string StatementLimits => Get("StatementLimits");
    public static string NoMatchingData => Get("NoMatchingData");
    public static string Manage => Get("Manage");
    public static string Edit => Get("Edit");
    public static string Delete => Get("Delete");
    public static string DeletePreview => Get("DeletePreview");
    public static string DeleteCompleted => Get("DeleteCompleted");
    public static string SaveAsLens => Get("SaveAsLens");
    public static string SaveAsLensDescription => Get("SaveAsLensDescription");
    public static string LensTitle => Get("LensTitle");
    public static string Visibility => Get("Visibility");
    public static string SavePreview => Get("SavePreview");
    public static string Saving => Get("Saving");
    public static string Saved => Get("Saved");
    public static string Cancel => Get("Cancel");
    public static string Close => Get("Close");
    public static string Confirm => Get("Confirm");
    public static string EditTitle => Get("EditTitle");
    public static string EditDescription => Get("EditDescription");
    public static string SourceAnswerUnavailable =>
        Get("SourceAnswerUnavailable");
    public static string StructuredQueryRequired =>
        Get("StructuredQueryRequired");
    public static string LensUnavailable => Get("LensUnavailable");
    public static string InvalidRequest => Get("InvalidRequest");
    public static string RequestConflict => Get("RequestConflict");
    public static string PrepareFailed => Get("PrepareFailed");
    public static string VersionConflict => Get("VersionConflict");
    public static string ProjectVisibilityRequiresManager =>
        Get("ProjectVisibilityRequiresManager");
    /// <summary>
    /// The Flight texts use the same scheme, so FlightTitle reads the resource named
    /// QualityLensFlightTitle.
    /// </summary>
    public static string FlightTitle => Get("FlightTitle");
    public static string FlightDescription => Get("FlightDescription");
    public static string FlightEmpty => Get("FlightEmpty");
    public static string FlightMilestone => Get("FlightMilestone");
    public static string FlightMilestoneName => Get("FlightMilestoneName");
    public static string FlightCapture => Get("FlightCapture");
    public static string FlightCapturing => Get("FlightCapturing");
    public static string FlightCaptured => Get("FlightCaptured");
    public static string FlightCaptureFailed => Get("FlightCaptureFailed");
    public static string FlightCaptureInvalid => Get("FlightCaptureInvalid");
    public static string FlightBaseline => Get("FlightBaseline");
    public static string FlightTestStart => Get("FlightTestStart");
    public static string FlightFreeze => Get("FlightFreeze");
    public static string FlightCompletion => Get("FlightCompletion");
    public static string FlightCustom => Get("FlightCustom");
    public static string FlightFirstSnapshot => Get("FlightFirstSnapshot");
    public static string FlightUnchanged => Get("FlightUnchanged");
    public static string FlightChanged => Get("FlightChanged");
    public static string FlightDefinitionChanged =>
        Get("FlightDefinitionChanged");
    public static string FlightPermissionChanged =>
        Get("FlightPermissionChanged");
    public static string FlightHistoricalDetailsHidden =>
        Get("FlightHistoricalDetailsHidden");
    public static string FlightChangedSteps => Get("FlightChangedSteps");
    public static string FlightChangedSources => Get("FlightChangedSources");
    public static string FlightDataAsOf => Get("FlightDataAsOf");

    /// <summary>
    /// Each of these methods passes its title as argument {0}, and the resource text decides where
    /// the title appears or whether it appears at all.
    /// </summary>
    public static string PreviewCreate(string title) =>
        Format("PreviewCreate", title);
    public static string PreviewUpdate(string title) =>
        Format("PreviewUpdate", title);
    public static string PreviewDelete(string title) =>
        Format("PreviewDelete", title);
    public static string Created(string title) => Format("Created", title);
    public static string Updated(string title) => Format("Updated", title);
    public static string Deleted(string title) => Format("Deleted", title);

    /// <summary>
    /// Builds the resource name by adding the prefix "QualityLens", so PageTitle looks up
    /// QualityLensPageTitle. If the resource manager finds no entry for that name in the current UI
    /// culture or its fallback cultures, the unprefixed name is returned, so a missing translation
    /// appears as a raw key such as PageTitle.
    /// </summary>
    private static string Get(string name) =>
        RuntimeWebMain.Localization.Resources.ResourceManager.GetString(
            "QualityLens" + name,
            CultureInfo.CurrentUICulture) ?? name;

    /// <summary>
    /// Gets the format text through Get and fills it in with string.Format under the current UI
    /// culture, so any numbers or dates in values follow that culture. If the resource is missing,
    /// the fallback key has no placeholders and the values are dropped: PreviewCreate("Weekly")
    /// returns just "PreviewCreate". Every caller here passes one value, so a text that refers to
    /// {1} or higher throws FormatException.
    /// </summary>
    private static string Format(string name, params object[] values) =>
        string.Format(CultureInfo.CurrentUICulture, Get(name), values);
}
