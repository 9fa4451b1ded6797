/*
 * Converts a Jira REST issue into a DorbevanIssue. FillIssueFromJira runs doFillIssue and then
 * doFillAttachments. doFillIssue copies the scalar values and builds a list of named fields, one
 * per getIssueField helper. Each helper returns null when its Jira value is missing, and those
 * nulls are filtered out. State and Type are then read back from the fields by name. Attachment
 * content is downloaded through the client only when the caller asks for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel;
using RestSharp;
using Component = BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.Component;
using Version = BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.Version;

namespace BugTrackerApi.Implementations.Jira
{
	internal sealed class JiraRestIssueController
	{
		/// <summary>
		/// Used here only to download attachment bytes from the URL each attachment carries.
		/// </summary>
		private readonly BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraClient _client;
		private readonly BugTrackerApiSettings _settings;

		#region Constructor

		public JiraRestIssueController(BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraClient client, BugTrackerApiSettings settings)
		{
			_client = client;
			_settings = settings;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// With includeAttachments false, attachment names are still copied but each FileContent is
		/// an empty array, so no downloads happen.
		/// </summary>
		public void FillIssueFromJira(DorbevanIssue zetaIssue, Issue jiraIssue, bool includeAttachments)
		{
			doFillIssue(zetaIssue, jiraIssue);
			doFillAttachments(zetaIssue, jiraIssue, includeAttachments);
		}

		#endregion

		#region Support Methods

		private void doFillIssue(DorbevanIssue zetaIssue, Issue jiraIssue)
		{
			zetaIssue.IssueID = jiraIssue.id;
			zetaIssue.AlternativeIssueID = jiraIssue.key;
			zetaIssue.Summary = jiraIssue.fields.summary;
			zetaIssue.Description = jiraIssue.fields.description;
			// A missing project leaves SourceProjectID null instead of throwing.
			zetaIssue.SourceProjectID = jiraIssue.fields.project?.id;
			// A string with an offset is converted to UTC by AdjustToUniversal. The trailing 'Z'
			// form is read as UTC because of AssumeUniversal. A null or unmatched string gives
			// null instead of an exception.
			zetaIssue.UpdatedUtc = DateTimeOffset.TryParseExact(jiraIssue.fields.updated, new[] { "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'" }, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var updated) ? updated : (DateTimeOffset?)null;
			// A blank or whitespace-only parent id is stored as null, so callers see only null or
			// a real id.
			zetaIssue.ParentIssueID = string.IsNullOrWhiteSpace(jiraIssue.fields.parent?.id) ? null : jiraIssue.fields.parent?.id;

			// List order sets the order of Fields. Absent Jira values arrive here as null entries.
			var fields = new List<DorbevanIssueField>
			{
				getIssueFieldReporter(jiraIssue),
				getIssueFieldStatus(jiraIssue),
				getIssueFieldIssueType(jiraIssue),
				getIssueFieldPriority(jiraIssue),
				getIssueFieldDueDate(jiraIssue),
				getIssueFieldComponents(jiraIssue),
				getIssueFieldAffectedVersions(jiraIssue),
				getIssueFieldAsignee(jiraIssue),
				getIssueFieldEnvironment(jiraIssue),
				getIssueFieldFixVersions(jiraIssue),
				getIssueFieldResolution(jiraIssue),
				getIssueFieldVotes(jiraIssue),
			};
			fields.AddRange(getIssueFieldCustomFields(jiraIssue));

			// Removing the nulls means Fields holds only values the issue actually has.
			zetaIssue.Fields = fields.Where(f => f != null).ToArray();
			// These lookups depend on the literal names "Jira-Status" and "Jira-IssueType" set in
			// getIssueFieldStatus and getIssueFieldIssueType. Renaming either one silently breaks
			// State or Type.
			zetaIssue.State = zetaIssue.GetFieldByName("Jira-Status").SafeGetValue();
			zetaIssue.Type = zetaIssue.GetFieldByName("Jira-IssueType").SafeGetValue();
		}

		private void doFillAttachments(DorbevanIssue zetaIssue, Issue jiraIssue, bool includeAttachments)
		{
			var ja = jiraIssue.fields.attachment;
			// A null or empty attachment list leaves zetaIssue.Attachments as it was. It is not
			// reset to empty.
			if (ja != null && ja.Count > 0)
			{
				// A blank content URL also yields an empty byte array, even when
				// includeAttachments is true.
				zetaIssue.Attachments = ja.Select(ja => new DorbevanAttachment
				{
					FileContent = includeAttachments && !string.IsNullOrWhiteSpace(ja.content) ? _client.DownloadAttachmentContent(ja.content) : new byte[0],
					FileName = ja.filename,
				}).ToArray();
			}
		}

		#endregion

		#region Custom Fields

		private IEnumerable<DorbevanIssueField> getIssueFieldCustomFields(Issue jiraIssue)
		{
			var result = new List<DorbevanIssueField>();

			return result;
		}

		/// <summary>
		/// The vote count serves as both Value and ID. Invariant formatting writes 1200 as "1200",
		/// with no culture-specific group separator.
		/// </summary>
		private DorbevanIssueField getIssueFieldVotes(Issue jiraIssue)
		{
			if (jiraIssue.fields.votes == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Votes",
				Value = jiraIssue.fields.votes.votes.ToString(CultureInfo.InvariantCulture),
				ID = jiraIssue.fields.votes.votes.ToString(CultureInfo.InvariantCulture),
			};
		}

		private DorbevanIssueField getIssueFieldResolution(Issue jiraIssue)
		{
			if (jiraIssue.fields.resolution == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Resolution",
				Value = jiraIssue.fields.resolution.name,
				ID = jiraIssue.fields.resolution.id,
			};
		}

		/// <summary>
		/// Several versions can apply, so they go into PairValueArray as (name, id) pairs and ID
		/// stays null. An empty list is treated like a missing one.
		/// </summary>
		private DorbevanIssueField getIssueFieldFixVersions(Issue jiraIssue)
		{
			var jfv = jiraIssue.fields.fixVersions;
			if (jfv == null || jfv.Count <= 0)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-FixVersions",
				PairValueArray = jiraIssue.fields.fixVersions.Select(fixVersion => new Tuple<string, string>(fixVersion.name, fixVersion.id)).ToArray(),
				ID = null,
			};
		}

		/// <summary>
		/// Free text is used as both value and ID. An empty string counts as absent.
		/// </summary>
		private DorbevanIssueField getIssueFieldEnvironment(Issue jiraIssue)
		{
			if (string.IsNullOrEmpty(jiraIssue.fields.environment))
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Environment",
				Value = jiraIssue.fields.environment,
				ID = jiraIssue.fields.environment,
			};
		}

		/// <summary>
		/// The display name is the visible value, and the account name is the identifier.
		/// </summary>
		private DorbevanIssueField getIssueFieldAsignee(Issue jiraIssue)
		{
			if (jiraIssue.fields.assignee == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Assignee",
				Value = jiraIssue.fields.assignee.displayName,
				ID = jiraIssue.fields.assignee.name,
			};
		}

		/// <summary>
		/// Same shape as fix versions: (name, id) pairs, ID null, and null for an empty list.
		/// </summary>
		private DorbevanIssueField getIssueFieldAffectedVersions(Issue jiraIssue)
		{
			var jav = jiraIssue.fields.versions;
			if (jav == null || jav.Count <= 0)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-AffectedVersions",
				PairValueArray = jiraIssue.fields.versions.Select(av => new Tuple<string, string>(av.name, av.id)).ToArray(),
				ID = null,
			};
		}

		/// <summary>
		/// Components follow the same (name, id) pair layout as the version fields.
		/// </summary>
		private DorbevanIssueField getIssueFieldComponents(Issue jiraIssue)
		{
			var jc = jiraIssue.fields.components;
			if (jc == null || jc.Count <= 0)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Components",
				PairValueArray = jiraIssue.fields.components.Select(av => new Tuple<string, string>(av.name, av.id)).ToArray(),
				ID = null,
			};
		}

		/// <summary>
		/// The due date is kept as the raw Jira string, not parsed, and serves as both value and
		/// ID.
		/// </summary>
		private DorbevanIssueField getIssueFieldDueDate(Issue jiraIssue)
		{
			if (string.IsNullOrEmpty(jiraIssue.fields.duedate))
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-DueDate",
				Value = jiraIssue.fields.duedate,
				ID = jiraIssue.fields.duedate,
			};
		}

		/// <summary>
		/// Named Jira objects such as priority map their name to Value and their id to ID.
		/// </summary>
		private DorbevanIssueField getIssueFieldPriority(Issue jiraIssue)
		{
			if (jiraIssue.fields.priority == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Priority",
				Value = jiraIssue.fields.priority.name,
				ID = jiraIssue.fields.priority.id,
			};
		}

		private DorbevanIssueField getIssueFieldIssueType(Issue jiraIssue)
		{
			if (jiraIssue.fields.issuetype == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-IssueType",
				Value = jiraIssue.fields.issuetype.name,
				ID = jiraIssue.fields.issuetype.id,
			};
		}

		/// <summary>
		/// The "Jira-Status" name is what doFillIssue looks up to set State.
		/// </summary>
		private DorbevanIssueField getIssueFieldStatus(Issue jiraIssue)
		{
			if (jiraIssue.fields.status == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Status",
				Value = jiraIssue.fields.status.name,
				ID = jiraIssue.fields.status.id,
			};
		}

		/// <summary>
		/// Same mapping as the assignee: display name as Value, account name as ID.
		/// </summary>
		private DorbevanIssueField getIssueFieldReporter(Issue jiraIssue)
		{
			if (jiraIssue.fields.reporter == null)
				return null;

			return new DorbevanIssueField
			{
				Name = "Jira-Reporter",
				Value = jiraIssue.fields.reporter.displayName,
				ID = jiraIssue.fields.reporter.name,
			};
		}

		#endregion
	}
}
