/*
 * Supplies the user-facing status and error texts for probing and executing calls against the
 * OpenRouter service, reading each one from the WebUiRes resources when it is requested. Most
 * members return a fixed resource string. The two methods that take a status code put that integer
 * into a format resource.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

internal static class OpenRouterProviderLocalization
{
    /// <summary>
    /// Expression-bodied getters are not cached, so each read goes back to the resources and a
    /// culture change takes effect on the next access.
    /// </summary>
    public static string ProbeSucceeded
        => WebUiRes.AiOpenRouterProbeSucceeded;

    public static string ProbeUnavailableOrInvalid
        => WebUiRes.AiOpenRouterProbeUnavailableOrInvalid;

    public static string ProbeRejectedInvalid
        => WebUiRes.AiOpenRouterProbeRejectedInvalid;

    public static string ProbeRejectedCredentials
        => WebUiRes.AiOpenRouterProbeRejectedCredentials;

    public static string ProbeInsufficientCredit
        => WebUiRes.AiOpenRouterProbeInsufficientCredit;

    public static string ProbeRateLimited
        => WebUiRes.AiOpenRouterProbeRateLimited;

    public static string ProbeEndpointUnavailable
        => WebUiRes.AiOpenRouterProbeEndpointUnavailable;

    /// <summary>
    /// The number is formatted with the current UI culture; for example, a status of 429 fills the
    /// format's placeholder with "429".
    /// </summary>
    public static string ProbeRejectedWithHttpStatus(int statusCode) =>
        string.Format(
            CultureInfo.CurrentUICulture,
            WebUiRes.AiOpenRouterProbeRejectedWithHttpStatusFormat,
            statusCode);

    public static string InvalidConfiguration
        => WebUiRes.AiOpenRouterInvalidConfiguration;

    public static string ProbeTransportFailed
        => WebUiRes.AiOpenRouterProbeTransportFailed;

    public static string ProbeInvalidResponse
        => WebUiRes.AiOpenRouterProbeInvalidResponse;

    public static string ExecutionTransportFailed
        => WebUiRes.AiOpenRouterExecutionTransportFailed;

    public static string ExecutionInvalidResult
        => WebUiRes.AiOpenRouterExecutionInvalidResult;

    public static string InvalidEndpointForDataZone
        => WebUiRes.AiOpenRouterInvalidEndpointForDataZone;

    public static string InvalidProfileOrSecret
        => WebUiRes.AiOpenRouterInvalidProfileOrSecret;

    public static string ProviderErrorWithoutStatus
        => WebUiRes.AiOpenRouterProviderErrorWithoutStatus;

    /// <summary>
    /// This parallels ProbeRejectedWithHttpStatus, but uses the provider-error format resource.
    /// </summary>
    public static string ProviderErrorWithStatus(int statusCode) =>
        string.Format(
            CultureInfo.CurrentUICulture,
            WebUiRes.AiOpenRouterProviderErrorWithStatusFormat,
            statusCode);
}
