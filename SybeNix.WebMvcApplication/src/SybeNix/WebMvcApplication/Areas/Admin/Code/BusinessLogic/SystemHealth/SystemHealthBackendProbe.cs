/*
 * Queries a remote status endpoint over HTTP and turns the outcome into a
 * SystemHealthBackendResult for the health report. InspectAsync builds the URI and sends a GET
 * with a short timeout. It maps each outcome to a failure kind through Failed: a non-success
 * status, an empty or malformed body, a timeout or a network error. Only the malformed-body cases
 * mark the backend as reachable. Cancellation requested by the caller is not caught and propagates
 * to the caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.UpdateCheck;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public sealed class SystemHealthBackendProbe
{
    /// <summary>
    /// A timeout that expires shows up as an OperationCanceledException, which the filtered catch
    /// below reports as "timeout".
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(4);

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<SystemHealthBackendProbe> _logger;

    public SystemHealthBackendProbe(IHttpClientFactory httpClientFactory,
        ILogger<SystemHealthBackendProbe> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public async Task<SystemHealthBackendResult> InspectAsync(CancellationToken cancellationToken)
    {
        // Uri resolution applies here: if the base endpoint's path does not end with '/', its last
        // segment is replaced by "v1.0/status" rather than extended.
        var endpoint = new Uri(AdminProgramUpdateCheckClient.CreateServiceEndpoint(), "v1.0/status");
        using var client = _httpClientFactory.CreateClient();
        // The client is fresh from the factory, so Timeout can still be set; HttpClient rejects
        // changes once it has started sending requests.
        client.Timeout = RequestTimeout;
        try
        {
            using var response = await client.GetAsync(endpoint, cancellationToken);
            // Any non-2xx answer is reported as unreachable ("http"), even though the server
            // responded.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("GARRAVIO backend status check at {BackendEndpoint} returned HTTP {StatusCode}.",
                    endpoint, (int)response.StatusCode);
                return Failed(endpoint, "http");
            }
            var payload = await response.Content.ReadFromJsonAsync<BackendStatusPayload>(cancellationToken);
            // ReadFromJsonAsync yields null when the body is the JSON literal null; that counts as
            // reachable but invalid.
            if (payload is null)
            {
                _logger.LogWarning("GARRAVIO backend status check at {BackendEndpoint} returned no JSON payload.", endpoint);
                return Failed(endpoint, "invalid-response", true);
            }
            // A parsed payload always means reachable, and Success alone decides health: false
            // gives "unhealthy", true leaves FailureKind null.
            return new SystemHealthBackendResult
            {
                Endpoint = endpoint,
                IsReachable = true,
                IsHealthy = payload.Success,
                FailureKind = payload.Success ? null : "unhealthy"
            };
        }
        catch (OperationCanceledException exception)
            when (!cancellationToken.IsCancellationRequested)
        {
            // The filter catches only cancellations the caller did not request, which here means
            // the client timeout expired.
            _logger.LogWarning(exception, "GARRAVIO backend status check at {BackendEndpoint} timed out.", endpoint);
            return Failed(endpoint, "timeout");
        }
        catch (HttpRequestException exception)
        {
            _logger.LogWarning(exception, "GARRAVIO backend status check at {BackendEndpoint} failed.", endpoint);
            return Failed(endpoint, "network");
        }
        catch (JsonException exception)
        {
            // The server did answer with a body that could not be parsed, so the result marks it
            // reachable.
            _logger.LogWarning(exception, "GARRAVIO backend status check at {BackendEndpoint} returned invalid JSON.", endpoint);
            return Failed(endpoint, "invalid-response", true);
        }
    }

    /// <summary>
    /// Builds an unhealthy result; reachability defaults to false unless a caller passes true.
    /// </summary>
    private static SystemHealthBackendResult Failed(Uri endpoint, string failureKind, bool isReachable = false)
    {
        return new SystemHealthBackendResult
        {
            Endpoint = endpoint,
            IsReachable = isReachable,
            IsHealthy = false,
            FailureKind = failureKind
        };
    }

    /// <summary>
    /// Only Success is read from the response body. If the property is absent it stays false, so
    /// the backend is reported unhealthy.
    /// </summary>
    private sealed record BackendStatusPayload
    {
        public bool Success { get; init; }
    }
}
