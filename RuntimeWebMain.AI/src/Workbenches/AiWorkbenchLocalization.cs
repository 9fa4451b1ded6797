/*
 * Supplies the localized texts for the AI workbench UI. Each property looks up the resource
 * "AiWorkbench" plus its own name in the current UI culture and falls back to the bare name when
 * no resource exists. Data zone captions map the enum to text. Format fills templates such as
 * OpenWorkbenchFormat using the current culture.
 */
using System.Globalization;
using RuntimeWebMain.Localization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.Workbenches;

public static class AiWorkbenchLocalization
{
    /// <summary>
    /// Each property is resolved on every read rather than cached, so a change of CurrentUICulture
    /// shows up on the next access.
    /// </summary>
    public static string RequirementReviewTitle => Get(nameof(RequirementReviewTitle));
    public static string RequirementReviewDescription => Get(nameof(RequirementReviewDescription));
    public static string TestCaseReviewTitle => Get(nameof(TestCaseReviewTitle));
    public static string TestCaseReviewDescription => Get(nameof(TestCaseReviewDescription));
    public static string TestGenerationTitle => Get(nameof(TestGenerationTitle));
    public static string TestGenerationDescription => Get(nameof(TestGenerationDescription));
    public static string TestDesignTitle => Get(nameof(TestDesignTitle));
    public static string TestDesignDescription => Get(nameof(TestDesignDescription));
    public static string TestSelectionTitle => Get(nameof(TestSelectionTitle));
    public static string TestSelectionDescription => Get(nameof(TestSelectionDescription));
    public static string TestPlanningTitle => Get(nameof(TestPlanningTitle));
    public static string TestPlanningDescription => Get(nameof(TestPlanningDescription));
    public static string Ready => Get(nameof(Ready));
    public static string NeedsContext => Get(nameof(NeedsContext));
    public static string Unavailable => Get(nameof(Unavailable));
    public static string ProjectScope => Get(nameof(ProjectScope));
    public static string ContextRequired => Get(nameof(ContextRequired));
    public static string ContextAmbiguous => Get(nameof(ContextAmbiguous));
    public static string ContextUnavailable => Get(nameof(ContextUnavailable));
    public static string PermissionUnavailable => Get(nameof(PermissionUnavailable));
    public static string ScenarioUnavailable => Get(nameof(ScenarioUnavailable));
    public static string OpenWorkbenchFormat => Get(nameof(OpenWorkbenchFormat));
    public static string PreparedDescriptionFormat => Get(nameof(PreparedDescriptionFormat));
    public static string SelectContextDescriptionFormat => Get(nameof(SelectContextDescriptionFormat));

    // Gemeinsame Einordnung der Prüfbank (z. B. Chat-Übergabe)
    public static string HandoffEyebrow => Get(nameof(HandoffEyebrow));
    public static string HandoffVerified => Get(nameof(HandoffVerified));
    public static string ReturnToChat => Get(nameof(ReturnToChat));

    /// <summary>
    /// The Local caption is a fixed literal and is not localized. The two external zones use keys
    /// with no matching property (AiWorkbenchDataZoneExternalEu, AiWorkbenchDataZoneExternal). Any
    /// other value falls back to the enum name.
    /// </summary>
    public static string DataZoneCaption(AiDataZone zone) => zone switch
    {
        AiDataZone.Local => "On-Premises",
        AiDataZone.ExternalEu => Get("DataZoneExternalEu"),
        AiDataZone.External => Get("DataZoneExternal"),
        _ => zone.ToString()
    };
    public static string DataZone => Get(nameof(DataZone));
    public static string Scope => Get(nameof(Scope));

    /// <summary>
    /// Argument formatting such as numbers and dates follows CurrentCulture, while the template
    /// text itself comes from CurrentUICulture. The two can differ.
    /// </summary>
    public static string Format(string template, params object?[] arguments) =>
        string.Format(CultureInfo.CurrentCulture, template, arguments);

    /// <summary>
    /// A missing resource returns the unprefixed name, for example "Ready", so the gap shows as
    /// visible text instead of null or empty.
    /// </summary>
    private static string Get(string name) =>
        Resources.ResourceManager.GetString($"AiWorkbench{name}", CultureInfo.CurrentUICulture) ?? name;
}
