/*
 * Wraps an HttpClient to talk to an AI execution server over JSON: submitting executions,
 * uploading attachments, reading status, cancelling, and fetching results and capabilities. Each
 * public call builds a fresh request through CreateRequest, which adds the key, session and Accept
 * headers. That request then goes through SendAsync or SendWithoutResultAsync, which compare the
 * response status with one expected code and turn any other code into an AiServerException.
 * WaitForCompletionAsync repeats GetStatusAsync with growing delays until the execution is no
 * longer queued or running.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.RuntimeFrontend.AI
{
    public sealed class AiServerClient
    {
        private readonly HttpClient client;
        private readonly AiServerClientOptions settings;

        public AiServerClient(HttpClient httpClient, AiServerClientOptions options) { client = httpClient; settings = options; }

        public async Task<AiExecutionReceiptModel> SubmitAsync(AiExecutionRequestModel request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            // Serialized once, outside the loop, but each attempt still builds a new
            // HttpRequestMessage, because HttpClient refuses to send the same message instance
            // twice.
            string json = AiContractJson.Serialize(request);
            int attempt = 0;
            while (true)
            {
                // Only HttpRequestException is retried, and only while attempt is below
                // SubmitTransportRetryCount. With the default of 1, a first transport failure is
                // retried once and a second one propagates. Status mismatches throw
                // AiServerException, which this filter does not catch.
                try
                {
                    using HttpRequestMessage message = CreateRequest(HttpMethod.Post, "executions", json);
                    return await SendAsync<AiExecutionReceiptModel>(message, HttpStatusCode.Accepted, cancellationToken);
                }
                catch (HttpRequestException exception) when (attempt < settings.SubmitTransportRetryCount)
                {
                    LogHandledException(exception, "AI submit transport retry scheduled; no request content was logged.");
                }

                attempt++;
            }
        }

        public async Task<AiAttachmentTicketModel> UploadAttachmentAsync(string fileName, string mimeType, ReadOnlyMemory<byte> content, CancellationToken cancellationToken)
        {
            // All three parts are required; empty content is rejected as well as blank names.
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(mimeType) || content.IsEmpty) {
                throw new ArgumentException(Localization.AiServerLocalization.AttachmentIncomplete);
            }
            using HttpRequestMessage message = CreateRequest(HttpMethod.Post, "attachments");
            // The file name is percent-escaped so reserved or non-ASCII characters fit in a header
            // value; the MIME type is sent as given.
            message.Headers.TryAddWithoutValidation("garravio-ai-file-name", Uri.EscapeDataString(fileName));
            message.Headers.TryAddWithoutValidation("garravio-ai-mime-type", mimeType);
            // ToArray copies the caller's memory into a new array for the request body.
            message.Content = new ByteArrayContent(content.ToArray());
            message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return await SendAsync<AiAttachmentTicketModel>(message, HttpStatusCode.Created, cancellationToken);
        }

        public async Task<AiExecutionSnapshotModel> GetStatusAsync(Guid executionId, CancellationToken cancellationToken)
        {
            using HttpRequestMessage message = CreateRequest(HttpMethod.Get, $"executions/{executionId:D}");
            return await SendAsync<AiExecutionSnapshotModel>(message, HttpStatusCode.OK, cancellationToken);
        }

        public async Task CancelAsync(Guid executionId, CancellationToken cancellationToken)
        {
            using HttpRequestMessage message = CreateRequest(HttpMethod.Post, $"executions/{executionId:D}/cancel");
            await SendWithoutResultAsync(message, HttpStatusCode.Accepted, cancellationToken);
        }

        public async Task<AiExecutionResultModel> GetResultAsync(Guid executionId, CancellationToken cancellationToken)
        {
            using HttpRequestMessage message = CreateRequest(HttpMethod.Get, $"executions/{executionId:D}/result");
            return await SendAsync<AiExecutionResultModel>(message, HttpStatusCode.OK, cancellationToken);
        }

        public async Task<AiFoundationCapabilitiesModel> GetCapabilitiesAsync(string scenarioId, CancellationToken cancellationToken)
        {
            // A blank or whitespace scenario id requests capabilities without the query filter.
            string route = string.IsNullOrWhiteSpace(scenarioId) ? "capabilities" : "capabilities?scenarioId=" + Uri.EscapeDataString(scenarioId);
            using HttpRequestMessage message = CreateRequest(HttpMethod.Get, route);
            return await SendAsync<AiFoundationCapabilitiesModel>(message, HttpStatusCode.OK, cancellationToken);
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string relativeRoute, string? json = null)
        {
            Uri uri = new(settings.BaseUri, "api/v1/ai/" + relativeRoute);
            HttpRequestMessage message = new(method, uri);
            message.Headers.TryAddWithoutValidation("api-key", settings.ApiKey);
            message.Headers.TryAddWithoutValidation("garravio-ai-session-id", settings.SessionId);
            message.Headers.Accept.ParseAdd("application/json");
            if (json is not null) {
                message.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            return message;
        }

        private async Task<T> SendAsync<T>(HttpRequestMessage message, HttpStatusCode expectedStatus, CancellationToken cancellationToken)
        {
            using HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // The body is read before the status check so the error path can parse it; with
            // ResponseHeadersRead it is only buffered at this point.
            string json = await ReadResponseAsync(response, cancellationToken);
            if (response.StatusCode != expectedStatus) {
                throw CreateException(response, json);
            }
            return AiContractJson.Deserialize<T>(json);
        }

        private async Task SendWithoutResultAsync(HttpRequestMessage message, HttpStatusCode expectedStatus, CancellationToken cancellationToken)
        {
            using HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // On success the body is never read, since no result is expected.
            if (response.StatusCode != expectedStatus) {
                string json = await ReadResponseAsync(response, cancellationToken);
                throw CreateException(response, json);
            }
        }

        private void LogHandledException(Exception exception, string diagnosticContext)
        {
            Trace.TraceWarning("{0}{1}{2}", diagnosticContext, System.Environment.NewLine, exception);
        }

        public async Task<AiExecutionSnapshotModel> WaitForCompletionAsync(Guid executionId, CancellationToken cancellationToken)
        {
            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The linked source ends the wait when either the caller cancels or PollingTimeout
            // elapses. This covers both status requests and delays, and either way an
            // OperationCanceledException surfaces.
            timeout.CancelAfter(settings.PollingTimeout);
            TimeSpan delay = settings.InitialPollingDelay;
            while (true) {
                AiExecutionSnapshotModel snapshot = await GetStatusAsync(executionId, timeout.Token);
                // Any status other than Queued or Running is returned as final.
                if (snapshot.Status is not AiExecutionStatus.Queued and not AiExecutionStatus.Running) {
                    return snapshot;
                }
                await Task.Delay(delay, timeout.Token);
                // Each delay grows by a factor of 1.7 up to MaximumPollingDelay; with defaults the
                // delays are 500, 850, 1445, about 2457, about 4176, then 5000 ms for every later
                // round.
                delay = TimeSpan.FromMilliseconds(Math.Min(settings.MaximumPollingDelay.TotalMilliseconds, delay.TotalMilliseconds * 1.7));
            }
        }

        private static async Task<string> ReadResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            string json = await response.Content.ReadAsStringAsync(cancellationToken);
            // The limit is 1,048,576 UTF-16 characters of the decoded string, not bytes, and it is
            // checked only after the whole body has been read.
            if (json.Length > 1 * 1024 * 1024) {
                throw new InvalidDataException(Localization.AiServerLocalization.ResponseTooLarge);
            }
            return json;
        }

        private AiServerException CreateException(HttpResponseMessage response, string json)
        {
            AiErrorModel error;
            try {
                error = AiContractJson.Deserialize<AiErrorModel>(json);
            } catch (Exception exception) {
                LogHandledException(exception, "AI server error response could not be parsed; no response content was logged.");
                // When the error body cannot be parsed, a fallback is built: status 429 maps to
                // AttachmentLimitExceeded, every other status to WorkerRejected, with a generic
                // localized message.
                error = new AiErrorModel { Code = response.StatusCode == HttpStatusCode.TooManyRequests ? AiErrorCode.AttachmentLimitExceeded : AiErrorCode.WorkerRejected, Message = Localization.AiServerLocalization.RequestFailed };
            }
            return new AiServerException(error, (int)response.StatusCode);
        }
    }

    /// <summary>
    /// Init-only settings read by AiServerClient on every request; BaseUri should end with a slash
    /// for the route to be appended rather than replace its last segment.
    /// </summary>
    public sealed class AiServerClientOptions
    {
        public required Uri BaseUri { get; init; }
        public required string ApiKey { get; init; }
        public required string SessionId { get; init; }
        /// <summary>
        /// Extra submit attempts allowed after transport failures; 0 disables retrying.
        /// </summary>
        public int SubmitTransportRetryCount { get; init; } = 1;
        public TimeSpan InitialPollingDelay { get; init; } = TimeSpan.FromMilliseconds(500);
        public TimeSpan MaximumPollingDelay { get; init; } = TimeSpan.FromSeconds(5);
        public TimeSpan PollingTimeout { get; init; } = TimeSpan.FromMinutes(10);
    }

    public sealed class AiServerException : Exception
    {
        /// <summary>
        /// The exception message comes from the error model; a null error leaves the base
        /// Exception's default message.
        /// </summary>
        public AiServerException(AiErrorModel error, int statusCode) : base(error?.Message)
        {
            Error = error;
            StatusCode = statusCode;
        }

        public AiErrorModel Error { get; }
        public int StatusCode { get; }
    }
}
