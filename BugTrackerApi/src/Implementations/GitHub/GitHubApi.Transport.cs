using System;
using System.IO;
using System.Net.Http;
using BugTrackerApi.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerApi.Implementations.GitHub
{
    internal sealed partial class GitHubApi
    {
        sealed partial class Transport
        {
            /// <summary>
            /// Reads the body as the expected JSON shape. Dates stay text and nesting is capped; a
            /// body of another shape, or no JSON at all, is an invalid response that carries only
            /// the parser's exception type, not the content.
            /// </summary>
            static T Read<T>(HttpResponseMessage response) where T : JToken
            {
                try
                {
                    using var reader = new JsonTextReader(new StringReader(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()))
                        { DateParseHandling = DateParseHandling.None, MaxDepth = 64 };
                    return JToken.ReadFrom(reader) as T ?? throw GitHubApiException.InvalidResponse();
                }
                catch (JsonException exception)
                {
                    throw GitHubApiException.InvalidResponse(new FormatException(exception.GetType().Name));
                }
            }
        }
    }
}
