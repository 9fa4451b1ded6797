/*
 * Tests ServerBackendWebApiCallerCore against a real HTTP listener on a loopback port. withServer
 * starts a listener, answers exactly one request on a background task with the bytes the test's
 * handler returns, and runs the caller in between. The tests check the URL built from action,
 * controller and query values, the BSON and JSON bodies in both directions, and the api-key
 * header. They also check that an unsuccessful result either throws with the server's trimmed
 * message or goes to a HandleUnsuccessfulResult callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.BackendCommunication;
using Xunit;

namespace SybeNix.Tests.RuntimeFrontend
{
    public sealed class ServerBackendWebApiCallerCoreTests
    {
        /// <summary>
        /// These are minimal models on the shared base classes, which supply ApiKey, IsSuccess and
        /// ErrorMessage.
        /// </summary>
        public sealed class PingInput : ClientServerCommunicationToServerBaseModel
        {
            public string Text { get; set; }
            public string Password { get; set; }
        }

        public sealed class PingResult : ClientServerCommunicationFromServerBaseModel
        {
            public string Echo { get; set; }
        }

        [Fact]
        public void PostBsonSendsModelToClientAreaAndReadsBsonReply()
        {
            // These are filled inside the server callback, which runs on another task. They are
            // read only after withServer has waited for that task.
            string path = null, contentType = null, apiKey = null;
            PingInput received = null;
            var result = withServer(request =>
            {
                path = request.Url.PathAndQuery;
                contentType = request.ContentType;
                apiKey = request.Headers["api-key"];
                // The request body is read as BSON, so deserializing fails if the client sent any
                // other format.
                using (var reader = new BsonDataReader(request.InputStream))
                    received = new JsonSerializer().Deserialize<PingInput>(reader);
                var ms = new MemoryStream();
                using (var writer = new BsonDataWriter(ms))
                    new JsonSerializer().Serialize(writer, new PingResult { IsSuccess = true, Echo = received.Text + "!" });
                return ms.ToArray();
            }, caller => caller.PostBson<PingInput, PingResult>(new PingInput { ApiKey = "k1", Text = "hello", Password = "secret" }, "Ping"));

            // No controller is given, so the path uses Client/WindowsClientService with the action
            // name.
            Assert.Equal("/Client/WindowsClientService/Ping", path);
            Assert.Equal("application/bson", contentType);
            Assert.Equal("k1", apiKey);
            // Passwords are masked only in the log, the server gets the real value.
            Assert.Equal("secret", received.Password);
            Assert.Equal("hello!", result.Echo);
        }

        [Fact]
        public void UnsuccessfulJsonResultThrowsWithTheServersMessage()
        {
            string path = null;
            var exception = Assert.Throws<Exception>(() => withServer(request =>
            {
                path = request.Url.PathAndQuery;
                // The message has surrounding spaces, and the assertion below expects them
                // trimmed.
                return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PingResult { IsSuccess = false, ErrorMessage = "  Project is locked. " }));
            }, caller => caller.PostJson<PingInput, PingResult>(new PingInput(), "Open", "Projects", new { id = 5, mode = "a b", empty = (string)null })));

            // The query values come out as follows: 5 as it is, the space in "a b" encoded as "+",
            // and a null value written as the bare name.
            Assert.Equal("/Client/Projects/Open?id=5&mode=a+b&empty", path);
            Assert.Equal("Project is locked.", exception.Message);
            // The raw result JSON is also attached to exception.Data under
            // ResultObjectJsonDataKey.
            Assert.Contains("Project is locked.", (string)exception.Data[ServerBackendWebApiCallerCore.ResultObjectJsonDataKey]);
        }

        [Fact]
        public void HandlerCanTakeAnUnsuccessfulResultInsteadOfThrowing()
        {
            // HandleUnsuccessfulResult returns ThrowException false for "expired", so PostJson
            // hands back the unsuccessful result instead of throwing.
            var result = withServer(
                request => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PingResult { IsSuccess = false, ErrorMessage = "expired" })),
                caller => caller.PostJson<PingInput, PingResult>(new PingInput(), "Open", new PostJsonInformation<PingResult>
                {
                    HandleUnsuccessfulResult = r => new UnsuccessfulResultContinue { ThrowException = r.ErrorMessage != "expired" }
                }));

            Assert.False(result.IsSuccess);
            Assert.Equal("expired", result.ErrorMessage);
        }

        // Answers one request on a loopback listener of the test with the body the handler returns.
        private static T withServer<T>(Func<HttpListenerRequest, byte[]> handle, Func<ServerBackendWebApiCallerCore, T> call)
        {
            // Binding to port 0 lets the operating system choose a free port, which is read and
            // then released for the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                // GetContext blocks until the one request arrives. The task then writes the
                // handler's bytes and closes the response, so the listener answers only a single
                // request.
                var server = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = handle(context.Request);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                var caller = new ServerBackendWebApiCallerCore(new ServerBackendWebApiCallerInformation { Url = $"http://127.0.0.1:{port}" });
                try
                {
                    return call(caller);
                }
                finally
                {
                    // Waiting lets the handler finish, and rethrows its exception, before the test
                    // asserts. The 10-second limit keeps a request that never arrives from hanging
                    // the test.
                    server.Wait(TimeSpan.FromSeconds(10));
                }
            }
            finally
            {
                // The listener is closed and its port released even when the call throws.
                listener.Close();
            }
        }
    }
}
