// Stand-in for the Jira REST client library: the calls BugTrackerApi makes, sent to Jira's REST API v2 over HTTP
// (RestSharp for the transport, Newtonsoft.Json for the bodies).
using System.Collections.Generic;
using System.Net;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Version = BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.Version;

namespace BugTrackerApi.Implementations.Jira.AnotherJiraRestClient
{
	public class JiraClient
	{
		// Dates stay text, as the callers parse Jira's own format themselves.
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, NullValueHandling = NullValueHandling.Ignore };

		private readonly RestClient _client;

		public JiraClient(JiraAccount account, IWebProxy proxy = null)
		{
			var options = new RestClientOptions(account.ServerUrl.TrimEnd('/') + "/rest/api/2/") { Proxy = proxy };
			if (account.AuthMode == JiraAccount.AuthModeBearer) options.Authenticator = new JwtAuthenticator(account.Token);
			else if (account.AuthMode != JiraAccount.AuthModeCustomHeader) options.Authenticator = new HttpBasicAuthenticator(account.User, account.Password);
			_client = new RestClient(options);

			if (account.AuthMode == JiraAccount.AuthModeCustomHeader)
			{
				// The header defaults to Authorization; a prefix such as "Token" goes before the token.
				string name = string.IsNullOrWhiteSpace(account.AuthHeaderName) ? "Authorization" : account.AuthHeaderName.Trim();
				string prefix = account.AuthHeaderPrefix?.Trim();
				_client.AddDefaultHeader(name, string.IsNullOrEmpty(prefix) ? account.Token : prefix + " " + account.Token);
			}
		}

		public Project GetProject(string projectIdOrKey) => get<Project>("project/" + projectIdOrKey);

		public List<Project> GetProjects() => get<List<Project>>("project");

		public List<Version> GetProjectVersions(string projectIdOrKey) => get<List<Version>>("project/" + projectIdOrKey + "/versions");

		public List<Component> GetProjectComponents(string projectIdOrKey) => get<List<Component>>("project/" + projectIdOrKey + "/components");

		public List<IssueType> GetIssueTypes() => get<List<IssueType>>("issuetype");

		public List<Priority> GetPriorities() => get<List<Priority>>("priority");

		public List<Status> GetStatuses() => get<List<Status>>("status");

		public List<Resolution> GetResolutions() => get<List<Resolution>>("resolution");

		public List<Field> GetFields() => get<List<Field>>("field");

		public Issue GetIssue(string issueIdOrKey, string[] fields = null)
		{
			var request = new RestRequest("issue/" + issueIdOrKey);
			if (fields != null) request.AddQueryParameter("fields", string.Join(",", fields));
			return execute<Issue>(request);
		}

		public Issues GetIssuesByJql(string jql, int startAt, int maxResults)
		{
			var request = new RestRequest("search");
			request.AddQueryParameter("jql", jql);
			request.AddQueryParameter("startAt", startAt.ToString());
			request.AddQueryParameter("maxResults", maxResults.ToString());
			return execute<Issues>(request);
		}

		public BasicIssue CreateIssue(CreateIssue issue) => execute<BasicIssue>(json(new RestRequest("issue", Method.Post), issue));

		/// <summary>
		/// Jira renders comment bodies as wiki markup; HTML goes inside its {html} block.
		/// </summary>
		public Comment AddComment(string issueIdOrKey, string body, bool isHtml)
			=> execute<Comment>(json(new RestRequest("issue/" + issueIdOrKey + "/comment", Method.Post), new { body = isHtml ? "{html}" + body + "{html}" : body }));

		public List<Comment> GetIssueComments(string issueIdOrKey) => get<CommentList>("issue/" + issueIdOrKey + "/comment").comments;

		public void UploadAttachment(string issueIdOrKey, string fileName, byte[] content)
		{
			var request = new RestRequest("issue/" + issueIdOrKey + "/attachments", Method.Post);
			request.AddHeader("X-Atlassian-Token", "no-check");
			request.AddFile("file", content, fileName);
			execute<object>(request);
		}

		/// <summary>
		/// The content URL is absolute, as Jira lists it on the attachment.
		/// </summary>
		public byte[] DownloadAttachmentContent(string contentUrl)
		{
			var response = _client.Execute(new RestRequest(new Uri(contentUrl)));
			check(response);
			return response.RawBytes;
		}

		/// <summary>
		/// Jira replaces a remote link that has the same global ID, so calling again updates it.
		/// </summary>
		public void UpsertReleaseReviewLink(string issueId, string globalId, string url, string status)
			=> execute<object>(json(new RestRequest("issue/" + issueId + "/remotelink", Method.Post), new
			{
				globalId,
				@object = new { url, title = "Release review: " + status, status = new { resolved = status == "Passed" } }
			}));

		private T get<T>(string resource) => execute<T>(new RestRequest(resource));

		private static RestRequest json(RestRequest request, object body)
			=> request.AddStringBody(JsonConvert.SerializeObject(body, JsonSettings), ContentType.Json);

		private T execute<T>(RestRequest request)
		{
			var response = _client.Execute(request);
			check(response);
			return string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content, JsonSettings);
		}

		private static void check(RestResponse response)
		{
			if (!response.IsSuccessful)
			{
				throw new JiraApiException(response.StatusCode != 0 ? $"Jira answered {(int)response.StatusCode} {response.StatusDescription}: {response.Content}" : response.ErrorMessage, response.StatusCode, response.ErrorException);
			}
		}

		private sealed class CommentList
		{
			public List<Comment> comments { get; set; } = new List<Comment>();
		}
	}
}
