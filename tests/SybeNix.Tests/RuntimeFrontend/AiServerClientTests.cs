/*
 * Tests AiServerClient through a scripted HttpMessageHandler instead of a network. The handler
 * records every request and answers them with its replies in order, so a test can trace retries
 * and the URL and headers the client sends. One test checks that a submit retries once after a
 * transport failure and posts to the executions endpoint with the key and session headers. The
 * other checks that an unreadable 429 body still gives an AiServerException carrying the
 * attachment-limit error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.RuntimeFrontend.AI;
using Xunit;

namespace SybeNix.Tests.RuntimeFrontend
{
    public sealed class AiServerClientTests
    {
        // Answers each request with the next reply; a null reply fails like a broken connection.
        private sealed class ScriptedHandler(params Func<HttpResponseMessage>[] replies) : HttpMessageHandler
        {
            public List<HttpRequestMessage> Requests { get; } = new();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                // Requests.Count - 1 picks the reply for this attempt: the first request gets
                // replies[0] and the second gets replies[1]. A script therefore needs one reply
                // for each expected request.
                var reply = replies[Requests.Count - 1]();
                // Throwing HttpRequestException mimics a failed connection rather than an HTTP
                // error status.
                return reply == null ? throw new HttpRequestException("connection reset") : Task.FromResult(reply);
            }
        }

        private static AiServerClient client(ScriptedHandler handler) => new(new HttpClient(handler), new AiServerClientOptions
        {
            BaseUri = new Uri("http://127.0.0.1:5080/"),
            ApiKey = "key1",
            SessionId = "session1"
        });

        private static HttpResponseMessage reply(HttpStatusCode status, string body) => new(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };

        [Fact]
        public async Task SubmitPostsTheExecutionAndRetriesOnceAfterATransportFailure()
        {
            var executionId = Guid.NewGuid();
            var handler = new ScriptedHandler(
                () => null,
                () => reply(HttpStatusCode.Accepted, AiContractJson.Serialize(new AiExecutionReceiptModel { ExecutionId = executionId })));

            var receipt = await client(handler).SubmitAsync(new AiExecutionRequestModel { ScenarioId = "s1", IdempotencyKey = "i1" }, CancellationToken.None);

            Assert.Equal(executionId, receipt.ExecutionId);
            // There are two requests: the first throws, and the retry gets 202 with the receipt.
            // The URL and headers are checked on the retry.
            Assert.Equal(2, handler.Requests.Count);
            var request = handler.Requests[1];
            Assert.Equal("http://127.0.0.1:5080/api/v1/ai/executions", request.RequestUri.ToString());
            Assert.Equal("key1", request.Headers.GetValues("api-key").Single());
            Assert.Equal("session1", request.Headers.GetValues("garravio-ai-session-id").Single());
        }

        [Fact]
        public async Task UnreadableErrorBodyOfTooManyRequestsBecomesAttachmentLimitError()
        {
            var handler = new ScriptedHandler(() => reply((HttpStatusCode)429, "not json"));

            var exception = await Assert.ThrowsAsync<AiServerException>(() => client(handler).GetStatusAsync(Guid.NewGuid(), CancellationToken.None));

            Assert.Equal(429, exception.StatusCode);
            // The body is not JSON, so the error is built from the 429 status alone, and its
            // message also becomes the exception's message.
            Assert.Equal(AiErrorCode.AttachmentLimitExceeded, exception.Error.Code);
            Assert.Equal(exception.Error.Message, exception.Message);
        }
    }
}
