using System;
using RestSharp.Authenticators;

namespace BugTrackerApi.Implementations.Jira.AnotherJiraRestClient
{
	/// <summary>
	/// Represents a <see cref="http://www.atlassian.com/software/jira">JIRA</see> user account.
	/// </summary>
	[Serializable]
	public class JiraAccount
	{
		/// <summary>
		/// The accepted values for AuthMode.
		/// </summary>
		public const string AuthModeBasic = "Basic";
		public const string AuthModeBearer = "Bearer";
		public const string AuthModeCustomHeader = "CustomHeader";

		/// <summary>
		/// Gets or sets the URL of the JIRA server.
		/// </summary>
		public string ServerUrl { get; set; }

		/// <summary>
		/// Gets or sets the JIRA username.
		/// </summary>
		public string User { get; set; }

		/// <summary>
		/// Gets or sets the JIRA password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Expected to hold one of the AuthMode constants above.
		/// </summary>
		public string AuthMode { get; set; } // "Basic"|"Bearer"|"CustomHeader"
		public string Token { get; set; }
		/// <summary>
		/// Used only together with AuthModeCustomHeader.
		/// </summary>
		public string AuthHeaderName { get; set; }   // for CustomHeader
		public string AuthHeaderPrefix { get; set; } // for CustomHeader
	}
}
