/*
 * Turns counterfactual release-risk enum values and reason codes into localized text for the
 * current UI culture. Each public method uses a switch to choose a resource key and passes that
 * key to Get. Get looks the key up in the shared Resources ResourceManager and returns the key
 * itself if no string is found. The note properties call Get on every read, so a change of UI
 * culture shows up on the next access.
 */
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.ReleaseRisk;

public static class ProjectReleaseRiskCounterfactualLocalization
{
    public static string Assumption(ProjectReleaseRiskCounterfactualAssumption value)
    {
        // Any value not named in the switch, including an out-of-range cast, gets the
        // changed-paths text.
        return Get(value switch
        {
            ProjectReleaseRiskCounterfactualAssumption.AllNotTestedResultsSucceed =>
                "ProjectReleaseRiskCounterfactualAssumptionNotTested",
            ProjectReleaseRiskCounterfactualAssumption.AllFailedResultsSucceed =>
                "ProjectReleaseRiskCounterfactualAssumptionFailed",
            ProjectReleaseRiskCounterfactualAssumption.AllVisibleRequirementsCovered =>
                "ProjectReleaseRiskCounterfactualAssumptionCoverage",
            _ => "ProjectReleaseRiskCounterfactualAssumptionChangedPaths"
        });
    }

    public static string Status(ProjectReleaseRiskCounterfactualStatus value)
    {
        // Only Simulated and AlreadySatisfied have their own keys. Any other value, including an
        // undefined one, shows the unavailable text.
        return Get(value switch
        {
            ProjectReleaseRiskCounterfactualStatus.Simulated =>
                "ProjectReleaseRiskCounterfactualStatusSimulated",
            ProjectReleaseRiskCounterfactualStatus.AlreadySatisfied =>
                "ProjectReleaseRiskCounterfactualStatusSatisfied",
            _ => "ProjectReleaseRiskCounterfactualStatusUnavailable"
        });
    }

    public static string Change(ProjectReleaseRiskCounterfactualChange value)
    {
        // Any value outside the six listed members, including an undefined one, gets the
        // not-simulated text.
        return Get(value switch
        {
            ProjectReleaseRiskCounterfactualChange.Unchanged =>
                "ProjectReleaseRiskCounterfactualChangeUnchanged",
            ProjectReleaseRiskCounterfactualChange.Improved =>
                "ProjectReleaseRiskCounterfactualChangeImproved",
            ProjectReleaseRiskCounterfactualChange.Worsened =>
                "ProjectReleaseRiskCounterfactualChangeWorsened",
            ProjectReleaseRiskCounterfactualChange.Changed =>
                "ProjectReleaseRiskCounterfactualChangeChanged",
            ProjectReleaseRiskCounterfactualChange.BecameAssessable =>
                "ProjectReleaseRiskCounterfactualChangeAssessable",
            ProjectReleaseRiskCounterfactualChange.BecameUnassessable =>
                "ProjectReleaseRiskCounterfactualChangeUnassessable",
            _ => "ProjectReleaseRiskCounterfactualChangeNotSimulated"
        });
    }

    public static string Reason(string code)
    {
        // Codes must match exactly and are case-sensitive. A null, unknown or differently cased
        // code falls to the no-manifest text without throwing.
        return Get(code switch
        {
            "none" => "ProjectReleaseRiskCounterfactualReasonNone",
            "no_completed_run" => "ProjectReleaseRiskCounterfactualReasonNoRun",
            "no_matching_results" => "ProjectReleaseRiskCounterfactualReasonNoResults",
            "no_visible_requirements" => "ProjectReleaseRiskCounterfactualReasonNoRequirements",
            "no_visible_test_case" => "ProjectReleaseRiskCounterfactualReasonNoTestCase",
            "requirements_disabled" => "ProjectReleaseRiskCounterfactualReasonRequirementsDisabled",
            "change_intelligence_not_authorized" => "ProjectReleaseRiskCounterfactualReasonChangeUnauthorized",
            _ => "ProjectReleaseRiskCounterfactualReasonNoManifest"
        });
    }

    /// <summary>
    /// These are expression-bodied properties, so each read does a fresh resource lookup rather
    /// than returning a cached string.
    /// </summary>
    public static string NoteSimulation =>
        Get("ProjectReleaseRiskCounterfactualNoteSimulation");

    public static string NoteNoPrediction =>
        Get("ProjectReleaseRiskCounterfactualNoteNoPrediction");

    public static string NotePermissionScope =>
        Get("ProjectReleaseRiskCounterfactualNotePermissionScope");

    public static string NoteNoScore =>
        Get("ProjectReleaseRiskCounterfactualNoteNoScore");

    /// <summary>
    /// ResourceManager falls back through parent cultures to the neutral resources. If nothing is
    /// found, GetString returns null and the key name itself is shown, so a missing entry appears
    /// as its literal key.
    /// </summary>
    private static string Get(string name)
    {
        return global::RuntimeWebMain.Localization.Resources.ResourceManager.GetString(
            name,
            global::System.Globalization.CultureInfo.CurrentUICulture) ?? name;
    }
}
