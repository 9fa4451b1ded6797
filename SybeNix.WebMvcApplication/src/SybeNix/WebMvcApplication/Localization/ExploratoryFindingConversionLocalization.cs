/*
 * Turns exceptions from converting exploratory findings into user-facing text. Error picks a
 * resource key from the exception, and Get resolves that key against the current UI culture.
 */
using System.Resources;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
namespace SybeNix.WebMvcApplication.Localization;
using Resources = ExploratoryFindingConversionRes;
public static class ExploratoryFindingConversionLocalization
{
    /// <summary>
    /// Passes CultureInfo.CurrentUICulture explicitly, so the class's Culture setting does not
    /// affect this lookup; a key with no resource falls back to the Unknown text.
    /// </summary>
    public static string Get(string key) => Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? Resources.Unknown;

    /// <summary>
    /// An UnauthorizedAccessException shows UnavailableRetained. Any code that starts with
    /// "Evidence", compared case-sensitively, shows EvidenceError; for example, "EvidenceTooLarge"
    /// does. Unlisted codes and other exceptions show Unknown.
    /// </summary>
    public static string Error(Exception exception) => Get(exception switch
    {
        UnauthorizedAccessException => "UnavailableRetained",
        _ when exception is ExploratoryTestingException ex => ex.Code switch
        {
            "ConversionPreviewExpired" => "PreviewExpired",
            "RequestConflict" or "ConversionStale" or "RevisionConflict" or "ConversionConflict" => "Conflict",
            "RequestRequired" or "InvalidInput" or "DraftInvalid" or "ConversionInvalid" or "ConversionSourceInvalid" => "InvalidInput",
            var code when code.StartsWith("Evidence", StringComparison.Ordinal) => "EvidenceError",
            _ => "Unknown"
        },
        _ => "Unknown"
    });
}
