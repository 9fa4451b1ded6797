/*
 * Talks to a Jenkins server over HTTP for a stored CiConnection. It triggers a job build, polls
 * first the queue item and then the build for its state, and downloads the configured artifact
 * from a finished build. Every request is built by Request, which refuses targets outside the
 * connection's base URL and adds Basic authentication from the user name and secret. Response
 * bodies are read under size limits by ReadBytesAsync.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Code.CiIntegration;

public sealed class CiJenkinsTransport(HttpClient client)
{
    public const string ClientName = "CiJenkins";

    /// <summary>
    /// With redirects off, a 3xx comes back as-is and RequireSuccess rejects it; with cookies off,
    /// none are stored or sent.
    /// </summary>
    public static SocketsHttpHandler CreateHandler() => new()
    {
        AllowAutoRedirect = false,
        UseCookies = false,
        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        ConnectTimeout = TimeSpan.FromSeconds(10)
    };

    /// <summary>
    /// Only 201 Created with a Location header counts as a confirmed start; anything else,
    /// including 200, throws StartNotConfirmed. The queue location is resolved through
    /// CiEndpoint.Queue and returned as an absolute URI.
    /// </summary>
    internal async Task<string> StartAsync(CiConnection connection, CancellationToken cancellationToken)
    {
        using var request = Request(connection, HttpMethod.Post, CiEndpoint.Job(connection.Settings, "build"));
        using var response = await client.SendAsync(
            request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        if (response.StatusCode != HttpStatusCode.Created || response.Headers.Location is null)
        {
            throw new CiIntegrationException("StartNotConfirmed");
        }

        return CiEndpoint.Queue(connection.Settings, response.Headers.Location.OriginalString)
            .AbsoluteUri;
    }

    /// <summary>
    /// Without a build number, the queue item decides the result: cancelled, still queued, or
    /// assigned a build whose number and URL are validated. Once a number is known, the build's own
    /// JSON decides, and the number is returned with the state.
    /// </summary>
    internal async Task<(CiOperationState State, long? BuildNumber)> StatusAsync(
        CiConnection connection, CiOperation operation, CancellationToken cancellationToken)
    {
        var number = operation.BuildNumber;
        if (number is null)
        {
            if (operation.QueuePath is null)
            {
                // With neither a build number nor a queue path, the operation cannot be located.
                throw new CiIntegrationException("UnknownNoRetry");
            }

            var queue = CiEndpoint.Queue(connection.Settings, operation.QueuePath);
            using var queueJson = await JsonAsync(connection, new Uri(queue, "api/json"), cancellationToken);
            if (queueJson.RootElement.TryGetProperty("cancelled", out var cancelled) && cancelled.GetBoolean())
            {
                return (CiOperationState.Cancelled, null);
            }

            if (!queueJson.RootElement.TryGetProperty("executable", out var executable) ||
                executable.ValueKind == JsonValueKind.Null)
            {
                // A missing or null executable means Jenkins has not yet assigned a build.
                return (CiOperationState.Queued, null);
            }

            number = executable.GetProperty("number").GetInt64();
            CiEndpoint.ValidateBuildLocation(connection.Settings, number.Value,
                executable.GetProperty("url").GetString());
        }

        using var json = await JsonAsync(
            connection, CiEndpoint.Build(connection.Settings, number.Value, "api/json"), cancellationToken);
        // The build number in the response must match the one requested, or InvalidBuild is
        // thrown.
        if (json.RootElement.GetProperty("number").GetInt64() != number)
        {
            throw new CiIntegrationException("InvalidBuild");
        }

        if (json.RootElement.GetProperty("building").GetBoolean())
        {
            return (CiOperationState.Running, number);
        }

        // For example, UNSTABLE maps to Failed and ABORTED to Cancelled. A null or unrecognised
        // result throws InvalidBuildState.
        return (json.RootElement.GetProperty("result").GetString() switch
        {
            "SUCCESS" => CiOperationState.Succeeded,
            "FAILURE" or "UNSTABLE" or "NOT_BUILT" => CiOperationState.Failed,
            "ABORTED" => CiOperationState.Cancelled,
            _ => throw new CiIntegrationException("InvalidBuildState")
        }, number);
    }

    internal async Task<byte[]> ArtifactAsync(
        CiConnection connection, long buildNumber, CancellationToken cancellationToken)
    {
        using var build = await JsonAsync(
            connection, CiEndpoint.Build(connection.Settings, buildNumber, "api/json"), cancellationToken);
        // The build must carry this number and no longer be building before its artifact is
        // fetched; a mismatched number also throws BuildNotFinished.
        if (build.RootElement.GetProperty("number").GetInt64() != buildNumber ||
            build.RootElement.GetProperty("building").GetBoolean())
        {
            throw new CiIntegrationException("BuildNotFinished");
        }

        using var request = Request(connection, HttpMethod.Get,
            CiEndpoint.Build(connection.Settings, buildNumber, "artifact/" + connection.Settings.ArtifactPath));
        using var response = await client.SendAsync(
            request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            throw new CiIntegrationException("ArtifactFileMissing");
        }

        RequireSuccess(response);
        // Artifacts are capped at 2 MiB, that is 2,097,152 bytes.
        return await ReadBytesAsync(response.Content, 2 * 1024 * 1024, cancellationToken);
    }

    private async Task<JsonDocument> JsonAsync(
        CiConnection connection, Uri target, CancellationToken cancellationToken)
    {
        using var request = Request(connection, HttpMethod.Get, target);
        using var response = await client.SendAsync(
            request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        RequireSuccess(response);
        // JSON responses are capped at 256 KiB and parsed with a nesting limit of 32.
        var bytes = await ReadBytesAsync(response.Content, 262144, cancellationToken);
        return JsonDocument.Parse(bytes, new JsonDocumentOptions { MaxDepth = 32 });
    }

    private static HttpRequestMessage Request(CiConnection connection, HttpMethod method, Uri target)
    {
        var baseUrl = CiEndpoint.Base(connection.Settings);
        // The target must share scheme, host and port with the base URL, start with its path, and
        // carry no user info, query or fragment. Only then are credentials attached.
        if (target.Scheme != baseUrl.Scheme || target.Host != baseUrl.Host ||
            target.Port != baseUrl.Port || !target.AbsolutePath.StartsWith(
                baseUrl.AbsolutePath, StringComparison.Ordinal) ||
            target.UserInfo.Length != 0 || target.Query.Length != 0 || target.Fragment.Length != 0)
        {
            throw new CiIntegrationException("InvalidTarget");
        }

        var request = new HttpRequestMessage(method, target);
        // Every request sends user:secret in UTF-8, base64 encoded, as Basic authentication.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{connection.Settings.UserName}:{connection.Secret}")));
        return request;
    }

    private static void RequireSuccess(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            var status = (int)response.StatusCode;
            // A 3xx gets its own code, RedirectRejected, because redirects are never followed;
            // every other non-success status is ProviderRejected.
            throw new CiIntegrationException(status is >= 300 and < 400
                ? "RedirectRejected"
                : "ProviderRejected");
        }
    }

    internal static async Task<byte[]> ReadBytesAsync(
        HttpContent content, int maximumBytes, CancellationToken cancellationToken)
    {
        // The declared Content-Length is checked first, but the body is still counted while
        // reading. For example, with a limit of 262144, a chunk that would bring the total to
        // 262145 throws PayloadSize before it is written.
        if (content.Headers.ContentLength > maximumBytes)
        {
            throw new CiIntegrationException("PayloadSize");
        }

        await using var input = await content.ReadAsStreamAsync(cancellationToken);
        using var output = new MemoryStream();
        var buffer = new byte[16 * 1024];
        int read;
        while ((read = await input.ReadAsync(buffer, cancellationToken)) != 0)
        {
            if (output.Length + read > maximumBytes)
            {
                throw new CiIntegrationException("PayloadSize");
            }

            await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
        }

        return output.ToArray();
    }

    /// <summary>
    /// Decodes as UTF-8, switching to another encoding if the bytes start with a byte order mark.
    /// </summary>
    internal static string DecodeArtifact(byte[] bytes)
    {
        using var input = new MemoryStream(bytes, false);
        using var reader = new StreamReader(input, Encoding.UTF8, true);
        return reader.ReadToEnd();
    }
}
