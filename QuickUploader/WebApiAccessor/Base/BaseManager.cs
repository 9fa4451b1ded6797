using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using QuickUploader.RuntimeWebApiModels;
using QuickUploader.WebApiAccessor.Internals.Helper;
using QuickUploader.WebApiAccessor.Models;

using RestSharp;
using RestSharp.Authenticators;

using ZetaShortPaths; // NOSONAR

namespace QuickUploader.WebApiAccessor.Base
{
    /// <summary>
    /// Basic manager with all base functions of the manager concept.
    /// </summary>
    public abstract class BaseManager
    {
        /// <summary>
        /// Server information object.
        /// </summary>
        protected ServerInformation Si { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="si">Server information object to use.</param>
        protected internal BaseManager(ServerInformation si)
        {
            // The base URL is logged before validation, so a null argument still leaves a log
            // line, with an empty URL.
            string info = $"Verwende Basis-URL '{si?.BaseUrl}'";
            System.Diagnostics.Trace.TraceInformation(info);
            si?.LoggingSink?.LogInfo(info);

            if (si == null)
            {
                throw new ArgumentNullException(nameof(si));
            }

            if (string.IsNullOrEmpty(si.BaseUrl))
            {
                throw new ArgumentOutOfRangeException(nameof(si.BaseUrl));
            }

            Si = si;

            // A trailing slash is removed so that appending "/v1.0" never yields a double slash.
            Si.BaseUrl = Si.BaseUrl?.TrimEnd('/');
        }

        /// <summary>
        /// Creates a new REST client object without any authentication.
        /// </summary>
        /// <param name="authenticator">Optional authenticator object to use.</param>
        /// <returns>Unauthenticated REST client instance.</returns>
        protected RestClient CreateClient(IAuthenticator authenticator = null)
        {
            return DoCallExceptionWrapped<RestClient>(nameof(BaseManager) + "." + nameof(CreateClient), () =>
            {
                // Every client addresses version 1.0 of the API under the base URL.
                var options = new RestClientOptions(Si.BaseUrl + "/v1.0")
                {
                    Credentials = Si.Credentials,
                    Proxy = Si.Proxy,
                    ThrowOnDeserializationError = true,
                    FailOnDeserializationError = true,
                    Authenticator = authenticator
                };

                RestClient result = new RestClient(options);

                return result;
            });
        }

        /// <summary>
        /// Creates a new REST client object and enforces an authentication.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Authenticated REST client instance.</returns>
        protected async Task<RestClient> CreateAuthenticatedClientAsync(CancellationToken cancellationToken = default)
        {
            return await DoCallExceptionWrappedAsync(nameof(BaseManager) + "." + nameof(CreateAuthenticatedClientAsync), async () =>
            {
                // The API key is sent as the password field, so an empty key is rejected before
                // any network call.
                if (string.IsNullOrEmpty(Si.ApiKey))
                {
                    throw new System.Exception("No password specified.");
                }

                var client = CreateClient();

                try
                {
                    string info = $"Fange mit Authentifizieren an.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    RestRequest request = new RestRequest("user/authenticate", Method.Get)
                        .AddJsonBody(new AuthenticateRequestApiModel()
                        {
                            UserName = Si.EMail.IfNullOrEmpty("console-client@uploader.example"),
                            Password = Si.ApiKey
                        });

                    info = $"Sende Request gleich ab.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    // The request is built as GET, but this helper's name implies it is sent as a
                    // POST; the server must accept that.
                    var authenticateResponse = await client.IntelliPostAsync<AuthenticateResponseApiModel>(request, cancellationToken);
                    string token = authenticateResponse?.Token;

                    info = $"Request abgesendet, Response empfangen.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    // A response without a token is treated as a failed sign-in, so callers never
                    // get a client without a token.
                    if (string.IsNullOrEmpty(token))
                    {
                        throw new System.Exception("Empty token received. Check your credentials and your server connection settings.");
                    }

                    info = $"Request abgesendet.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    // A new client is built with the token authenticator, and the unauthenticated
                    // one is disposed first.
                    client.Dispose();
                    client = CreateClient(new JwtAuthenticator(token));

                    info = $"Authenticator gesetzt.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    return client;
                }
                catch (Exception ex)
                {
                    string info = $"Fehler '{ex.Message}'.";
                    System.Diagnostics.Trace.TraceInformation(info);
                    Si.LoggingSink?.LogInfo(info);

                    // Only the current client is disposed on failure; the error is then rethrown
                    // so the wrapper logs it again.
                    client.Dispose();

                    throw;
                }
            });
        }

        /// <summary>
        /// Checks the <paramref name="result"/> until it throws an exception.
        /// </summary>
        /// <param name="result">The result to check.</param>
        protected void CheckThrowResult(object result)
        {
            if (result == null)
            {
                throw new System.Exception("Received empty response from Web API call.");
            }
        }

        /// <summary>
        /// Checks the <paramref name="result"/> until it throws an exception.
        /// </summary>
        /// <param name="result">The result to check.</param>
        protected void CheckThrowResult(RestResponse result)
        {
            if (result is null)
            {
                throw new System.Exception("Received empty response from Web API call.");
            }

            // A response that arrives but carries an error status throws too; the status and body
            // are not added to the message.
            if (!result.IsSuccessful)
            {
                throw new System.Exception("Received unsuccessful response from Web API call.");
            }
        }

        /// <summary>
        /// Executes the <paramref name="func"/> and wraps it with exception reports to all known trace destinations.
        /// </summary>
        /// <typeparam name="T">The type of result.</typeparam>
        /// <param name="context">The context name.</param>
        /// <param name="func">The function.</param>
        /// <returns>Whatever the <paramref name="func"/> returns.</returns>
        protected T DoCallExceptionWrapped<T>(string context, Func<T> func)
        {
            string info = $"Beginn '{context}'.";
            System.Diagnostics.Trace.TraceInformation(info);
            Si.LoggingSink?.LogInfo(info);

            // The flag lets the finally block report success or failure without catching the
            // exception again.
            bool error = false;
            try
            {
                var result = func.Invoke();

                return result;
            }
            catch (Exception ex)
            {
                error = true;

                info = $"Fehler in '{context}': {ex.Message}";
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                info = ex.ToString();
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                // The bare rethrow keeps the original stack trace for callers.
                throw;
            }
            finally
            {
                info = $"Ende '{context}' ({(error ? "FEHLER" : "KEIN Fehler")}).";
                System.Diagnostics.Trace.TraceInformation(info);
                Si.LoggingSink?.LogInfo(info);
            }
        }

        /// <summary>
        /// Executes the <paramref name="func"/> and wraps it with exception reports to all known trace destinations.
        /// </summary>
        /// <typeparam name="T">The type of result.</typeparam>
        /// <param name="context">The context name.</param>
        /// <param name="func">The function.</param>
        /// <returns>Whatever the <paramref name="func"/> returns.</returns>
        protected async Task<T> DoCallExceptionWrappedAsync<T>(string context, Func<Task<T>> func)
        {
            string info = $"Beginn '{context}'.";
            System.Diagnostics.Trace.TraceInformation(info);
            Si.LoggingSink?.LogInfo(info);

            bool error = false;
            try
            {
                // Awaiting inside the try makes asynchronous failures pass through the same
                // logging as synchronous ones.
                var result = await func.Invoke();

                return result;
            }
            catch (Exception ex)
            {
                error = true;

                info = $"Fehler in '{context}': {ex.Message}";
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                info = ex.ToString();
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                throw;
            }
            finally
            {
                info = $"Ende '{context}' ({(error ? "FEHLER" : "KEIN Fehler")}).";
                System.Diagnostics.Trace.TraceInformation(info);
                Si.LoggingSink?.LogInfo(info);
            }
        }

        /// <summary>
        /// Executes the <paramref name="func"/> and wraps it with exception reports to all known trace destinations.
        /// </summary>
        /// <param name="context">The context name.</param>
        /// <param name="func">The function.</param>
        protected async Task DoCallExceptionWrappedAsync(string context, Func<Task> func)
        {
            string info = $"Beginn '{context}'.";
            System.Diagnostics.Trace.TraceInformation(info);
            Si.LoggingSink?.LogInfo(info);

            bool error = false;
            try
            {
                await func.Invoke();

                return;
            }
            catch (Exception ex)
            {
                error = true;

                info = $"Fehler in '{context}': {ex.Message}";
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                info = ex.ToString();
                System.Diagnostics.Trace.TraceError(info);
                Si.LoggingSink?.LogError(info);

                throw;
            }
            finally
            {
                info = $"Ende '{context}' ({(error ? "FEHLER" : "KEIN Fehler")}).";
                System.Diagnostics.Trace.TraceInformation(info);
                Si.LoggingSink?.LogInfo(info);
            }
        }
    }
}
