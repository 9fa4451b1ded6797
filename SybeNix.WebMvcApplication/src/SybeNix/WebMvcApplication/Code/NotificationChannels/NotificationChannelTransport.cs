/*
 * Sends one channel event as an HTTP POST and returns the outcome as an attempt record. SendAsync
 * checks the address, then builds either the full event as JSON (webhooks) or a one-line text
 * payload. It adds a delivery id header and, when a secret is set, an HMAC of the exact body.
 * Finally it maps the response status to delivered or rejected, with a retry flag.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

/// <summary>
/// Posts one channel event to its destination: a message text for Teams and Slack, the event as
/// JSON for a webhook, signed with HMAC-SHA256 over the body when the channel has a secret.
/// </summary>
public sealed class NotificationChannelTransport(IHttpClientFactory httpClientFactory)
{
    /// <summary>
    /// An absolute http(s) address.
    /// </summary>
    internal static bool IsValidAddress(string address) =>
        Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);

    internal async Task<NotificationChannelAttempt> SendAsync(NotificationChannelDestination destination,
        NotificationChannelEvent message, Guid deliveryId, CancellationToken cancellation)
    {
        // A bad address makes no request and returns with no status and no retry.
        if (!IsValidAddress(destination.Address))
            return new NotificationChannelAttempt(null, "invalidDestination", false);
        string text = $"{message.ProjectName}: {message.Title} – {message.ObjectName} {message.TargetUrl}";
        // Matches "webhook" exactly, case included; any other kind gets {"text": ...}.
        string body = destination.Kind == "webhook"
            ? JsonSerializer.Serialize(new { id = deliveryId, kind = message.Kind, title = message.Title, objectName = message.ObjectName,
                projectName = message.ProjectName, targetUrl = message.TargetUrl, occurredUtc = message.OccurredUtc, occurrences = message.Occurrences })
            : JsonSerializer.Serialize(new { text });
        using var request = new HttpRequestMessage(HttpMethod.Post, destination.Address)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json")
        };
        request.Headers.Add("X-Delivery-Id", deliveryId.ToString("D"));
        // The hash covers the exact body string sent, as lowercase hex, so changing body after
        // this line breaks verification.
        if (!string.IsNullOrEmpty(destination.SigningSecret))
            request.Headers.Add("X-Signature-SHA256", Convert.ToHexString(
                HMACSHA256.HashData(Encoding.UTF8.GetBytes(destination.SigningSecret), Encoding.UTF8.GetBytes(body))).ToLowerInvariant());
        using HttpResponseMessage response = await httpClientFactory.CreateClient(nameof(NotificationChannelTransport)).SendAsync(request, cancellation);
        int status = (int)response.StatusCode;
        // Only 5xx and 429 are marked retryable: 503 retries, 404 does not.
        return response.IsSuccessStatusCode
            ? new NotificationChannelAttempt(status, "delivered", false)
            : new NotificationChannelAttempt(status, "rejected", status >= 500 || status == 429);
    }
}
