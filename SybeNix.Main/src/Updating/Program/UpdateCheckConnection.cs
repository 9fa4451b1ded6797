/*
 * Runs an update-check request and throws InvalidOperationException when offline is simulated.
 * Network, timeout and JSON failures become InvalidOperationException with a localized message
 * from the supplied resource lookup, and the original exception is kept as inner. Other exceptions
 * pass through unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SybeNix.Main.Updating.Program;

internal static class UpdateCheckConnection
{
    internal static T Execute<T>(
        bool simulateOffline,
        Uri endpoint,
        Func<T> request,
        Func<string, string> resource)
    {
        if (simulateOffline)
            throw new InvalidOperationException(resource("UpdateCheckOfflineSimulation"));

        try
        {
            return request();
        }
        catch (Exception exception) when (
            exception is HttpRequestException or TaskCanceledException or JsonException)
        {
            var target = endpoint.GetComponents(
                UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path,
                UriFormat.UriEscaped);
            // An HttpRequestException without a status code falls through to the connection
            // failure message.
            var messageName = exception switch
            {
                HttpRequestException { StatusCode: not null } => "UpdateCheckHttpFailure",
                TaskCanceledException => "UpdateCheckTimeout",
                JsonException => "UpdateCheckInvalidResponse",
                _ => "UpdateCheckConnectionFailure"
            };
            // The message format gets the target and this status, which is empty unless the server
            // sent a status code, for example "503".
            var status = exception is HttpRequestException { StatusCode: { } statusCode }
                ? ((int)statusCode).ToString()
                : "";
            throw new InvalidOperationException(
                string.Format(resource(messageName), target, status),
                exception);
        }
    }
}
