/*
 * Authorizes Web API requests by reading a Basic Authorization header, splitting it into an API
 * key and secret, and comparing both with the webApiKey and webApiSecret app settings.
 * OnAuthorizationAsync and OnAuthorization run the same steps: they skip the check when
 * AllowAnonymous is present, then call GetApiKey to parse the header and isValidApiKey to compare
 * the values. A header that is missing or cannot be parsed yields 400 Bad Request, and a pair that
 * does not match yields 401 Unauthorized. Setting actionContext.Response stops the request before
 * the action runs, and any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary> Simple API authorization using one API key for all users. </summary>
    public class WebApiAuthorizeAttribute : AuthorizeAttribute
    {
        #region OnAuthorization
        /// <summary> Central method for authorizing the user for the web API calls. </summary>
        /// <param name="actionContext"> Action context. </param>
        /// <param name="cancellationToken"> Cancellation token. </param>
        /// <returns> Task context. </returns>
        public override Task OnAuthorizationAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            try
            {
                LogCentral.Current.Info("Entering 'OnAuthorizationAsync' for Web API to check API key and API secret.");
                // An AllowAnonymous attribute on either the action or its controller is enough to
                // skip the key check.
                bool skipAuth =
                   actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any() ||
                   actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any();

                if (skipAuth)
                {
                    // Skip authorization.
                    LogCentral.Current.Info("Skipping authorization.");
                    // A completed task with no Response set lets the request go on to the action.
                    return Task.FromResult<object>(null);
                }

                string apiKey;
                string apiSecret;
                // When GetApiKey returns false, apiKey is still the empty string it was
                // initialized to, so the warning below logs an empty key.
                if (GetApiKey(actionContext, out apiKey, out apiSecret))
                {
                    if (!isValidApiKey(apiKey, apiSecret))
                    {
                        LogCentral.Current.Warn("API key '" + apiKey + "', together with the given API secret, was not recognized as valid.");
                        // The header was read but the pair did not match, so the caller gets 401
                        // rather than 400.
                        actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                    }
                }
                else
                {
                    LogCentral.Current.Warn("Getting API key '" + apiKey + "', together with the API secret, failed.");
                    // Reached when there is no Authorization header, no "Basic" scheme, invalid
                    // Base64, or a decoded value that does not split into exactly two parts.
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
                // The task completes either way; a Response set above is what blocks the action.
                return Task.FromResult<object>(null);
            }
            catch (Exception ex)
            {
                LogCentral.Current.Error(ex, "Error during WebApiAuthorizeAttribute.OnAuthorizationAsync().");
                // A bare throw rethrows the exception with its original stack trace after it has
                // been logged.
                throw;
            }
        }

        /// <summary>
        /// Synchronous counterpart of OnAuthorizationAsync with the same skip, parse and validate
        /// steps and the same status codes.
        /// </summary>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            try
            {
                LogCentral.Current.Info("Entering 'OnAuthorization' for Web API to check API key and API secret.");
                bool skipAuth =
                   actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any() ||
                   actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any();

                if (skipAuth)
                {
                    // Skip authorization.
                    LogCentral.Current.Info("Skipping authorization.");
                    return;
                }

                string apiKey;
                string apiSecret;
                if (GetApiKey(actionContext, out apiKey, out apiSecret))
                {
                    if (!isValidApiKey(apiKey, apiSecret))
                    {
                        LogCentral.Current.Warn("API key '" + apiKey + "', together with the given API secret, was not recognized as valid.");
                        actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                    }
                }
                else
                {
                    LogCentral.Current.Warn("Getting API key '" + apiKey + "', together with the API secret, failed.");
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
            }
            catch (Exception ex)
            {
                LogCentral.Current.Error(ex, "Error during WebApiAuthorizeAttribute.OnAuthorization().");
                throw;
            }
        }

        private static bool isValidApiKey(string apiKey, string apiSecret)
        {
            // A blank key or secret is rejected before the configuration is read.
            if (string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(apiSecret))
                return false;
            string correctApiKey = FlexibleConfigurationManager.AppSettings["webApiKey"];
            string correctApiSecret = FlexibleConfigurationManager.AppSettings["webApiSecret"];
            // Both values must match their configured settings; a correct key with a wrong secret
            // still fails.
            return apiKey.EqualsNoCase(correctApiKey) && apiSecret.EqualsNoCase(correctApiSecret);
        }

        /// <summary> Get API Key. </summary>
        /// <param name="actionContext"> Action context. </param>
        /// <param name="apiKey"> The API key read. </param>
        /// <param name="apiSecret"> The API secret read. </param>
        /// <returns> true for success; false otherwise. </returns>
        private bool GetApiKey(HttpActionContext actionContext, out string apiKey, out string apiSecret)
        {
            // The out values start empty so that every early return leaves them defined.
            bool ret = false;
            apiKey = string.Empty;
            apiSecret = string.Empty;

            // See also https://developer.atlassian.com/display/CROWDDEV/Crowd+REST+Resources.
            IEnumerable<string> authCode;
            if (actionContext.Request.Headers.TryGetValues("Authorization", out authCode))
            {
                string encodedData = authCode.FirstOrDefault();

                if (encodedData != null)
                {
                    // For example, "Basic abc" splits into "Basic" and "abc", and the second part
                    // is then Base64-decoded.
                    string[] sections = encodedData.Split(' ');
                    // A header with no space leaves only one section and is treated as malformed.
                    if (sections.Length > 1 && sections[0].Contains("Basic"))
                    {
                        string decodedData;
                        try
                        {
                            decodedData = decodeFrom64(sections[1]);
                        }
                        catch (FormatException)
                        {
                            // Invalid Base64 is reported as a failed read, which leads to 400
                            // rather than an exception.
                            return false;
                        }
                        // "key:secret" gives two parts and is accepted; a value with no colon, or
                        // with more than one colon, gives a different count and leaves ret false.
                        string[] userNamePasswordArray = decodedData.Split(':');

                        if (userNamePasswordArray.Length == 2)
                        {
                            // Surrounding whitespace is trimmed from both parts before they are
                            // compared.
                            apiKey = userNamePasswordArray[0]?.Trim();
                            apiSecret = userNamePasswordArray[1]?.Trim();
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary> Decode BASe64 encoded api key. </summary>
        /// <param name="encodedData"> The encoded data. </param>
        /// <returns> Decoded. </returns>
        private static string decodeFrom64(string encodedData)
        {
            byte[] binaryData = Convert.FromBase64String(encodedData);
            // The decoded bytes are read as ASCII, so each byte maps to one character.
            string decodedData = System.Text.ASCIIEncoding.ASCII.GetString(binaryData);
            return decodedData;
        }
        #endregion OnAuthorization
    }
}
