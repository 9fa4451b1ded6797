/*
 * Sends one object as a JSON POST to a backend service and turns the JSON reply into a typed
 * object. Post joins endpoint and path into a URL, serializes the request, sends it synchronously
 * through a client from ProxyAwareHttpClientFactory, and deserializes the reply with the same
 * settings. PostAsync only runs Post on a thread-pool task. Those settings use a nested resolver
 * that adds every [DataMember] member, public or not, and marks it readable and writable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.WebAccess
{
    /// <summary>
    /// Generic REST client for DataContract style backend services.
    /// It posts one DataContract-like request object as JSON and deserializes the response object.
    /// </summary>
    internal static class BackendRestClient
    {
        /// <summary>
        /// Shared by both directions, so requests and responses follow the same member rules;
        /// DateTime parsing turns date-like strings in untyped values into DateTime.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DataMemberContractResolver(),
            DateParseHandling = DateParseHandling.DateTime
        };

        public static TResponse Post<TRequest, TResponse>(Uri serviceEndpoint, string relativePath, TRequest request)
        {
            string url = buildRestUrl(serviceEndpoint, relativePath);
            LogCentral.Current.LogInfo("Creating REST service call to URL '" + url + "'.");

            string requestJson = JsonConvert.SerializeObject(request, JsonSettings);

            using (HttpClient client = ProxyAwareHttpClientFactory.CreateForCurrentProxy())
            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");
                httpRequest.Headers.Accept.ParseAdd("application/json");

                // Send blocks the calling thread until the response arrives.
                using (HttpResponseMessage httpResponse = client.Send(httpRequest))
                {
                    // Any non-success status throws before the body is read, so an error body is
                    // never deserialized as TResponse.
                    httpResponse.EnsureSuccessStatusCode();

                    string responseJson = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    TResponse response = JsonConvert.DeserializeObject<TResponse>(responseJson, JsonSettings);

                    // A literal null body deserializes to null for reference types; throwing here
                    // means callers never receive null.
                    if (response == null)
                    {
                        throw new JsonSerializationException("REST service call to URL '" + url + "' returned no JSON result.");
                    }

                    return response;
                }
            }
        }

        public static async Task<TResponse> PostAsync<TRequest, TResponse>(Uri serviceEndpoint, string relativePath, TRequest request)
        {
            // Task.Run keeps the blocking Post off the caller's thread, and exceptions from Post
            // surface when the task is awaited.
            return await Task.Run(() => Post<TRequest, TResponse>(serviceEndpoint, relativePath, request));
        }

        private static string buildRestUrl(Uri serviceEndpoint, string relativePath)
        {
            // Trimming both sides yields exactly one slash: an endpoint ending in "api/" and the
            // path "/items" give ".../api/items".
            return serviceEndpoint.ToString().TrimEnd('/') + "/" + relativePath.TrimStart('/');
        }

        /// <summary>
        /// Makes DataContract request objects serializable through Newtonsoft.
        /// Request classes may expose public getter-only properties,
        /// which Newtonsoft by default does not deserialize because they have no public setter.
        /// Therefore we force serialization of [DataMember] members, including getter-only properties.
        /// </summary>
        private sealed class DataMemberContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = base.GetSerializableMembers(objectType);

                // NonPublic lets private fields and properties marked [DataMember] take part.
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

                IEnumerable<MemberInfo> dataMemberMembers = objectType
                    .GetProperties(flags)
                    .Where(p => p.GetIndexParameters().Length == 0)
                    .Cast<MemberInfo>()
                    .Concat(
                        objectType
                            .GetFields(flags)
                            .Cast<MemberInfo>()
                    )
                    .Where(m => m.GetCustomAttribute<DataMemberAttribute>() != null);

                foreach (MemberInfo member in dataMemberMembers)
                {
                    // Matching on name keeps a member that the base list already holds from being
                    // added twice.
                    if (members.All(m => m.Name != member.Name))
                    {
                        members.Add(member);
                    }
                }

                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);

                // Only [DataMember] members get this override; other members keep the readability
                // and writability the base resolver derived from their accessors.
                if (member.GetCustomAttribute<DataMemberAttribute>() != null)
                {
                    property.Readable = true;
                    property.Writable = true;
                }

                return property;
            }
        }
    }
}
