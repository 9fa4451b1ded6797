// Stand-in for the model classes of the Jira REST client library: the JSON shapes of Jira's REST API v2
// that BugTrackerApi reads and writes, with Jira's own (lower-case) field names.
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel
{
	public class JiraApiException : Exception
	{
		public JiraApiException(string message, HttpStatusCode statusCode, Exception inner = null) : base(message, inner)
		{
			// Callers read the HTTP status from here; 0 means no response arrived.
			if (statusCode != 0) Data["Response status code"] = statusCode;
		}
	}

	public class Project { public string id { get; set; } public string key { get; set; } public string name { get; set; } }

	public class IssueType { public string id { get; set; } public string name { get; set; } }

	public class Priority { public string id { get; set; } public string name { get; set; } }

	public class Status { public string id { get; set; } public string name { get; set; } }

	public class Resolution { public string id { get; set; } public string name { get; set; } }

	public class Component { public string id { get; set; } public string name { get; set; } }

	public class Version { public string id { get; set; } public string name { get; set; } }

	public class User { public string name { get; set; } public string displayName { get; set; } public string emailAddress { get; set; } }

	public class Votes { public int votes { get; set; } }

	public class Attachment { public string filename { get; set; } public string content { get; set; } }

	public class Comment
	{
		public string id { get; set; }
		public string body { get; set; }
		public string created { get; set; }
		public User author { get; set; }
	}

	public class BasicIssue { public string id { get; set; } public string key { get; set; } }

	public class Issue : BasicIssue { public IssueFields fields { get; set; } }

	public class IssueFields
	{
		public string summary { get; set; }
		public string description { get; set; }
		public string environment { get; set; }
		public string duedate { get; set; }
		public string updated { get; set; }
		public Project project { get; set; }
		public BasicIssue parent { get; set; }
		public IssueType issuetype { get; set; }
		public Priority priority { get; set; }
		public Status status { get; set; }
		public Resolution resolution { get; set; }
		public User assignee { get; set; }
		public User reporter { get; set; }
		public Votes votes { get; set; }
		public List<Version> versions { get; set; }
		public List<Version> fixVersions { get; set; }
		public List<Component> components { get; set; }
		public List<Attachment> attachment { get; set; }
	}

	public class Issues
	{
		public int startAt { get; set; }
		public int total { get; set; }
		public List<Issue> issues { get; set; } = new List<Issue>();
	}

	public class Field
	{
		public string id { get; set; }
		public string name { get; set; }
		public bool custom { get; set; }
		public FieldSchema schema { get; set; }
	}

	public class FieldSchema
	{
		public string type { get; set; }
		public string custom { get; set; }
		public int customId { get; set; }
	}

	/// <summary>
	/// A value wrapper, as Jira wants select-list values: {"value": ...}.
	/// </summary>
	public class j<T>
	{
		public j(T value) { this.value = value; }
		public T value { get; set; }
	}

	/// <summary>
	/// The body of a create request: {"fields": {...}}.
	/// </summary>
	public class CreateIssue
	{
		public CreateIssue(string projectId, string summary, string description, string issueTypeId, string priorityId)
		{
			fields["project"] = new Dictionary<string, object> { { "id", projectId } };
			fields["summary"] = summary;
			AddFieldIfNonEmpty("description", description);
			if (!string.IsNullOrEmpty(issueTypeId)) fields["issuetype"] = new Dictionary<string, object> { { "id", issueTypeId } };
			if (!string.IsNullOrEmpty(priorityId)) fields["priority"] = new Dictionary<string, object> { { "id", priorityId } };
		}

		public Dictionary<string, object> fields { get; } = new Dictionary<string, object>();

		/// <summary>
		/// Null, empty text and empty lists are left out, so Jira keeps its defaults for them.
		/// </summary>
		public void AddFieldIfNonEmpty(string name, object value)
		{
			if (value == null || value is string s && s.Length == 0 || value is IEnumerable e && !(value is string) && !e.GetEnumerator().MoveNext()) return;
			fields[name] = value;
		}
	}
}
