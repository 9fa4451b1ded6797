/*
 * Turns exploratory-testing exceptions into localized messages. Error maps each exception to a
 * resource key, and Get looks that key up in the current UI culture.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Localization;

using Resources = ExploratoryTestingRes;

public static class ExploratoryTestingLocalization
{
    /// <summary>
    /// A key with no resource returns the Unknown text instead of null, so callers always get
    /// displayable text.
    /// </summary>
    public static string Get(string key) =>
        Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? Resources.Unknown;

    /// <summary>
    /// Several codes share one message. "EvidenceSize" and "EvidenceTooLarge" both show
    /// EvidenceTooLarge, and "SessionEvidenceLimit" shows EvidenceLimit. Evidence codes are matched
    /// one by one, so an unlisted code such as "EvidenceMissing" falls to Unknown. An
    /// UnauthorizedAccessException shows Unavailable.
    /// </summary>
    public static string Error(Exception exception) => Get(exception switch
    {
        UnauthorizedAccessException => "Unavailable",
        _ when exception is ExploratoryTestingException ex => ex.Code switch
        {
            "RevisionConflict" or "RequestConflict" => "Conflict",
            "EvidenceTooLarge" or "EvidenceSize" => "EvidenceTooLarge",
            "EvidenceName" or "EvidenceNotAllowed" or "EvidenceExtension" => "EvidenceNotAllowed",
            "StateConflict" => "InvalidState",
            "SummaryRequired" => "SummaryRequired",
            "EntryLimit" => "EntryLimit",
            "SessionEvidenceLimit" => "EvidenceLimit",
            "RequestRequired" or "InvalidInput" or "DraftInvalid" or "EntryInvalid" or "InvalidLimit" or "TransitionInvalid" or "SummaryInvalid" => "InvalidInput",
            _ => "Unknown"
        },
        _ => "Unknown"
    });
}
