/*
 * Sends one JSON POST per named operation to the configured service and returns the root of the
 * JSON reply. Post serializes the arguments, caps the request size, attaches the bearer key and
 * project header, and sends the request under a per-call timeout. A status other than 200, content
 * that is not JSON, or an oversized body becomes a TransferException with localized text. The body
 * is copied into memory in chunks against a byte cap before it is parsed, and the root is cloned
 * so it outlives the parsed document.
 */
using System.Net;
using System.Text.Json;

namespace SybeNix.Ci;

internal sealed class OperationsClient(CliOptions options, string key) : IDisposable
{
    private const int MaximumBodyBytes = 1048576;
    private const int MaximumResponseBytes = 16777216;

    /// <summary>
    /// Redirects are not followed, so a 3xx reply reaches the status check in Post. The handler's
    /// own timeout is infinite, which leaves the per-call token as the only time limit.
    /// </summary>
    private readonly HttpClient client = new(new HttpClientHandler
    {
        AllowAutoRedirect = false,
        UseCookies = false
    }) { Timeout = Timeout.InfiniteTimeSpan };

    internal async Task<JsonElement> Post(string operation, object arguments)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(
            arguments,
            new JsonSerializerOptions(JsonSerializerDefaults.Web));
        // The limit is 1 MiB of serialized UTF-8.
        if (bytes.Length > MaximumBodyBytes)
            throw new InputException(CliText.Get("OversizedRequest"));

        using var request = new HttpRequestMessage(
            HttpMethod.Post,
            new Uri(options.BaseUrl, $"api/v1/operations/{operation}"))
        {
            Content = new ByteArrayContent(bytes)
        };
        request.Content.Headers.ContentType = new("application/json");
        request.Headers.Authorization = new("Bearer", key);
        request.Headers.Add("X-GARRAVIO-Project-UniqueId", options.Project.ToString("D"));

        // The same token covers sending the request and every body read below, so the timeout
        // limits the whole exchange.
        using var timeout = new CancellationTokenSource(options.Timeout);
        // ResponseHeadersRead lets the status and content type be checked before the body arrives,
        // and lets the body be read and cut off in chunks.
        using var response = await client.SendAsync(
            request,
            HttpCompletionOption.ResponseHeadersRead,
            timeout.Token);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            // A 3xx status can only arrive here because redirects are disabled.
            var category = response.StatusCode switch
            {
                HttpStatusCode.Unauthorized => CliText.Get("Unauthorized"),
                HttpStatusCode.Forbidden => CliText.Get(options.Command == "release-status" ? "ReleaseForbidden" : "Forbidden"),
                HttpStatusCode.NotFound => CliText.Get("NotFound"),
                _ when (int)response.StatusCode is >= 300 and < 400 => CliText.Get("Redirect"),
                _ => CliText.Get(options.Command == "release-status" ? "ReleaseTransportError" : "StatusError")
            };
            throw new TransferException(
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    CliText.Get("HttpStatus"), (int)response.StatusCode, category));
        }
        if (response.Content.Headers.ContentType?.MediaType != "application/json")
            throw new TransferException(CliText.Get("NoJson"));

        await using var raw = await response.Content.ReadAsStreamAsync(timeout.Token);
        await using var bounded = new MemoryStream();
        var buffer = new byte[16 * 1024];
        int read;
        while ((read = await raw.ReadAsync(buffer, timeout.Token)) != 0)
        {
            // The cap is checked before each write. A body of exactly 16 MiB is accepted, and one
            // more byte throws.
            if (bounded.Length + read > MaximumResponseBytes)
                throw new TransferException(CliText.Get(
                    options.Command == "release-status" ? "ReleaseInvalidResponse" : "OversizedResponse"));
            bounded.Write(buffer, 0, read);
        }
        bounded.Position = 0;
        // Duplicate JSON property names are rejected only for release-status.
        using var document = JsonDocument.Parse(bounded, new JsonDocumentOptions
        {
            AllowDuplicateProperties = options.Command != "release-status"
        });
        // The clone is needed because the document is disposed when this method returns.
        return document.RootElement.Clone();
    }

    public void Dispose() => client.Dispose();
}
