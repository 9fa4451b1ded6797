// Stand-in bug tracker server: the route table, one block per tracker, with the reply shapes each client reads.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace BugTrackerServer
{
	public sealed partial class TrackerServer
	{
		private const string User = "stand-in", Token = "stand-in-token";

		private static readonly Route[] Routes =
		{
			// MantisBT REST (JSON)
			new Route("mantis", "POST", @"issues", c =>
			{
				var issue = c.Add((string)c.Json["project"]?["id"], (string)c.Json["summary"], (string)c.Json["description"]);
				issue.Category = (string)c.Json["category"]?["name"];
				return Json(new JObject { ["issue"] = Mantis(issue) }, 201);
			}),
			new Route("mantis", "GET", @"issues/(\d+)", c => Json(Mantis(c.Issue()))),
			new Route("mantis", "GET", @"issues", c => Json(new JObject { ["issues"] = new JArray(c.Page(c.Of(c.Query["project_id"]), out _).Select(Mantis)) })),
			new Route("mantis", "POST", @"issues/(\d+)/notes", c => Json(new JObject { ["note"] = MantisNote(c.Note(c.Issue(), (string)c.Json["note"]?["text"])) }, 201)),
			// The stand-in configures no enumerations (severities, priorities …): each option's value is empty.
			new Route("mantis", "GET", @"config", c => Json(new JObject { ["config"] = c.Query["option"], ["value"] = "" })),
			new Route("mantis", "GET", @"projects", c => Json(new JObject { ["projects"] = new JArray(c.All.Select(i => i.Project).Distinct().Select(MantisProject)) })),
			new Route("mantis", "GET", @"projects/(\d+)", c => Json(MantisProject(c[1]))),
			// A project's categories are those its issues were filed under, numbered in the order they were first used.
			new Route("mantis", "GET", @"projects/(\d+)/categories", c => Json(new JObject { ["categories"] = new JArray(c.Of(c[1]).Select(i => i.Category)
				.Where(name => name != null).Distinct().Select((name, index) => new JObject { ["id"] = index + 1, ["name"] = name })) })),
			new Route("mantis", "GET", @"issues/(\d+)/notes", c => Json(new JObject { ["notes"] = new JArray(c.Issue().Notes.Select(MantisNote)) })),

			// Redmine (XML); a note is an issue update
			new Route("redmine", "POST", @"issues\.xml", c => Xml(new XElement("issue", new XElement("id", c.Add((string)c.Xml.Element("project_id"), (string)c.Xml.Element("subject"), (string)c.Xml.Element("description")).Id)), 201)),
			new Route("redmine", "PUT", @"issues/(\d+)\.xml", c => { c.Note(c.Issue(), (string)c.Xml.Element("notes")); return Text(""); }),
			new Route("redmine", "GET", @"issues/(\d+)\.xml", c => Xml(Redmine(c.Issue()))),
			new Route("redmine", "GET", @"issues\.xml", c => RedmineList(c, "issues", c.Of(c.Query["project_id"]), Redmine)),
			// A project is named by the issues filed in it.
			new Route("redmine", "GET", @"projects\.xml", c => RedmineList(c, "projects", c.All.Select(i => i.Project).Distinct(), p => new XElement("project", new XElement("id", p), new XElement("name", "Project " + p)))),

			// FogBugz: api.xml names the endpoint, whose "cmd" picks the command
			new Route("fogbugz", "GET", @"api\.xml", c => Xml(new XElement("response", new XElement("version", 8), new XElement("url", "api.asp?")))),
			new Route("fogbugz", "*", @"api\.asp", FogBugz),

			// Request Tracker REST 1.0 (text)
			new Route("rt", "POST", @"queue/(\d+)", c => Rt($"id: queue/{c[1]}\nName: Queue {c[1]}")),
			new Route("rt", "POST", @"ticket/new", c => Rt($"# Ticket {c.Add(c.RtContent["Queue"], c.RtContent["Subject"], c.RtContent["Text"]).Id} created.")),
			new Route("rt", "POST", @"ticket/(\d+)/comment", c => { c.Note(c.Issue(), c.RtContent["Text"]); return Rt("# Message recorded"); }),
			new Route("rt", "POST", @"ticket/(\d+)/show", c => c.Find(c[1]) is { } i ? Rt($"id: ticket/{i.Id}\nQueue: {i.Project}\nSubject: {i.Summary}") : Rt($"# Ticket {c[1]} does not exist.")),

			// Pivotal Tracker v3 (XML)
			new Route("pivotal", "GET", @"tokens/active", c => Xml(new XElement("token", new XElement("guid", Token), new XElement("id", 1)))),
			new Route("pivotal", "GET", @"projects/(\d+)", c => Xml(new XElement("project", new XElement("id", c[1]), new XElement("name", "Project " + c[1])))),
			new Route("pivotal", "POST", @"projects/(\d+)/stories", c => Xml(Story(c.Add(c[1], (string)c.Xml.Element("name"), (string)c.Xml.Element("description"))))),
			new Route("pivotal", "GET", @"projects/(\d+)/stories", c => Xml(new XElement("stories", new XAttribute("type", "array"), c.All.Where(i => i.Project == c[1] && PivotalFilter(c.Query["filter"], i)).Select(Story)))),
			new Route("pivotal", "POST", @"projects/(\d+)/stories/(\d+)/notes", c => Xml(PivotalNote(c.Note(c.Issue(2), (string)c.Xml.Element("text"))))),

			// Jira REST v2 (JSON); issues answer to their id and to their key SN-id
			new Route("jira", "GET", @"project", c => Json(new JArray(c.All.Select(i => i.Project).Distinct().Select(JiraProject)))),
			new Route("jira", "GET", @"project/([^/]+)", c => Json(JiraProject(c[1]))),
			new Route("jira", "GET", @"project/([^/]+)/(components|versions)", c => Json(new JArray())),
			new Route("jira", "GET", @"issuetype", c => Json(new JArray(new JObject { ["id"] = "1", ["name"] = "Bug" }))),
			new Route("jira", "GET", @"field", c => Json(new JArray(((JObject)Jira(new StoredIssue())["fields"]).Properties().Select(JiraField).Append(JiraSelectField())))),
			// As Jira, a value for the single-choice select list that is not an option object {"value": …} is refused.
			new Route("jira", "POST", @"issue", c => c.Json["fields"]["customfield_10000"] is { } option && option.Type != JTokenType.Object
				? Json(new JObject { ["errorMessages"] = new JArray(), ["errors"] = new JObject { ["customfield_10000"] = "data was not an object" } }, 400)
				: Json(JiraRef(c.Add((string)c.Json["fields"]["project"]["id"], (string)c.Json["fields"]["summary"], (string)c.Json["fields"]["description"])), 201)),
			new Route("jira", "GET", @"issue/(?:SN-)?(\d+)", c => Json(Jira(c.Issue()))),
			new Route("jira", "POST", @"issue/(?:SN-)?(\d+)/comment", c => Json(JiraComment(c.Note(c.Issue(), (string)c.Json["body"])), 201)),
			new Route("jira", "GET", @"issue/(?:SN-)?(\d+)/comment", c => Json(new JObject { ["comments"] = new JArray(c.Issue().Notes.Select(JiraComment)) })),
			new Route("jira", "GET", @"search", JiraSearch),

			// Azure DevOps (JSON); a project's name is its id, work items are created from a JSON patch
			new Route("azure", "GET", @"_apis/projects/([0-9a-f-]{36})", c => Json(new JObject { ["id"] = c[1], ["name"] = c[1] })),
			new Route("azure", "POST", @"([0-9a-f-]{36})/_apis/wit/workitems/\$[^/]+", c => Json(Azure(c.Add(c[1], PatchValue(c.Json, "System.Title"), PatchValue(c.Json, "System.Description"))))),
			new Route("azure", "GET", @"([0-9a-f-]{36})/_apis/wit/workitems/(\d+)", c => Json(Azure(c.Issue(2)))),
			new Route("azure", "POST", @"([0-9a-f-]{36})/_apis/wit/wiql", c => Json(new JObject { ["workItems"] = new JArray(c.Of(c[1]).Where(i => WiqlMatches((string)c.Json["query"], c[1], i))
				.Take(int.TryParse(c.Query["$top"], out var top) ? top : int.MaxValue).Select(i => new JObject { ["id"] = i.Id })) })),
			new Route("azure", "GET", @"([0-9a-f-]{36})/_apis/wit/workitems", c => Json(new JObject { ["value"] = new JArray((c.Query["ids"] ?? "").Split(',').Select(c.Find).Where(i => i != null).Select(Azure)) })),
			new Route("azure", "POST", @"([0-9a-f-]{36})/_apis/wit/workitems/(\d+)/comments", c => Json(AzureComment(c.Note(c.Issue(2), (string)c.Json["text"])))),
			new Route("azure", "GET", @"([0-9a-f-]{36})/_apis/wit/workitems/(\d+)/comments", c => Json(new JObject { ["comments"] = new JArray(c.Issue(2).Notes.Select(AzureComment)) })),

			// GitLab v4 (JSON)
			new Route("gitlab", "GET", @"projects", c => Listed(c, c.All.Select(i => i.Project).Distinct(), GitLabProject)),
			new Route("gitlab", "GET", @"projects/(\d+)", c => Json(GitLabProject(c[1]))),
			new Route("gitlab", "POST", @"projects/(\d+)/issues", c => Json(GitLab(c.Add(c[1], (string)c.Json["title"], (string)c.Json["description"])), 201)),
			new Route("gitlab", "GET", @"projects/(\d+)/issues/(\d+)", c => Json(GitLab(c.Issue(2)))),
			new Route("gitlab", "GET", @"projects/(\d+)/issues", c => Listed(c, c.Of(c[1]).Where(i => GitLabFilter(c.Query, i)), GitLab)),
			new Route("gitlab", "POST", @"projects/(\d+)/issues/(\d+)/notes", c => Json(GitLabNote(c.Note(c.Issue(2), (string)c.Json["body"])), 201)),
			new Route("gitlab", "GET", @"projects/(\d+)/issues/(\d+)/notes", c => Json(new JArray(c.Issue(2).Notes.Select(GitLabNote)))),

			// GitHub v3 (JSON); repository N is named sybenix/repoN
			new Route("github", "GET", @"repositories/(\d+)", c => Json(new JObject { ["id"] = long.Parse(c[1]), ["full_name"] = "sybenix/repo" + c[1], ["permissions"] = new JObject { ["push"] = true } })),
			new Route("github", "POST", @"repos/sybenix/repo(\d+)/issues", c => Json(GitHub(c.Add(c[1], (string)c.Json["title"], (string)c.Json["body"])), 201)),
			new Route("github", "GET", @"repos/sybenix/repo(\d+)/issues/(\d+)", c => Json(GitHub(c.Issue(2)))),
			new Route("github", "GET", @"repos/sybenix/repo(\d+)/issues", c => Listed(c, c.Of(c[1]).Where(i => c.Query["labels"] == null), GitHub)),
			new Route("github", "POST", @"repos/sybenix/repo(\d+)/issues/(\d+)/comments", c => Json(GitHubComment(c.Note(c.Issue(2), (string)c.Json["body"])), 201)),
			new Route("github", "GET", @"repos/sybenix/repo(\d+)/issues/(\d+)/comments", c => Json(new JArray(c.Issue(2).Notes.Select(GitHubComment)))),
		};

		private static JObject Mantis(StoredIssue i) => new JObject { ["id"] = i.Id, ["summary"] = i.Summary, ["description"] = i.Description, ["project"] = new JObject { ["id"] = int.Parse(i.Project) } };

		// A project is named by the issues filed in it; any id answers.
		private static JObject MantisProject(string id) => new JObject { ["id"] = int.Parse(id), ["name"] = "Project " + id };

		private static JObject MantisNote(StoredNote n) => new JObject { ["id"] = n.Id, ["text"] = n.Text, ["reporter"] = new JObject { ["id"] = 1, ["name"] = User }, ["date_submitted"] = Iso(n.Created), ["last_modified"] = Iso(n.Created) };

		private static XElement Redmine(StoredIssue i) => new XElement("issue", new XElement("id", i.Id), new XElement("project", new XAttribute("id", i.Project)),
			new XElement("subject", i.Summary), new XElement("description", i.Description),
			new XElement("journals", new XAttribute("type", "array"), i.Notes.Select(n => new XElement("journal", new XAttribute("id", n.Id),
				new XElement("user", new XAttribute("id", 1), new XAttribute("name", User)), new XElement("notes", n.Text), new XElement("created_on", Iso(n.Created))))));

		/// <summary>
		/// A page of a Redmine list: "limit" items (25 unless asked, 100 at most) from "offset", with the whole count in total_count.
		/// </summary>
		private static Reply RedmineList<T>(Call c, string name, IEnumerable<T> items, Func<T, XElement> shape)
		{
			var all = items.ToList();
			int offset = int.TryParse(c.Query["offset"], out var o) ? o : 0, limit = int.TryParse(c.Query["limit"], out var l) ? Math.Min(l, 100) : 25;
			return Xml(new XElement(name, new XAttribute("total_count", all.Count), new XAttribute("offset", offset), new XAttribute("limit", limit), new XAttribute("type", "array"),
				all.Skip(offset).Take(limit).Select(shape)));
		}

		private static Reply FogBugz(Call c)
		{
			XElement Case(StoredIssue i) => new XElement("case", new XAttribute("ixBug", i.Id));
			switch (c.Query["cmd"])
			{
				case "logon": return Xml(new XElement("response", new XElement("token", Token)));
				case "new": return Xml(new XElement("response", Case(c.Add(c.Form["ixProject"], c.Form["sTitle"], c.Form["sEvent"]))));
				case "edit":
					var issue = c.Issue(c.Form["ixBug"]);
					c.Note(issue, c.Form["sEvent"]);
					return Xml(new XElement("response", Case(issue)));
				case "search": return Xml(new XElement("response", new XElement("cases", c.Find(c.Query["q"]) is { } found ? Case(found) : null)));
				default: return Xml(new XElement("response", new XElement("error", new XAttribute("code", 0), "Unknown command")));
			}
		}

		private static Reply Rt(string text) => Text("RT/4.0.0 200 Ok\n\n" + text + "\n");

		private static XElement Story(StoredIssue i) => new XElement("story", new XElement("id", i.Id), new XElement("project_id", i.Project),
			new XElement("story_type", "bug"), new XElement("current_state", "unstarted"), new XElement("name", i.Summary), new XElement("description", i.Description),
			new XElement("notes", new XAttribute("type", "array"), i.Notes.Select(PivotalNote)));

		private static XElement PivotalNote(StoredNote n) => new XElement("note", new XElement("id", n.Id), new XElement("text", n.Text), new XElement("author", User),
			new XElement("noted_at", n.Created.ToString("yyyy/MM/dd HH:mm:ss") + " UTC"));

		/// <summary>
		/// A filter such as "id:1,2 type:bug login": the ids, the story type (all stories are bugs) and the words, each found in
		/// the name or the description.
		/// </summary>
		private static bool PivotalFilter(string filter, StoredIssue i) => (filter ?? "").Split(' ').Where(term => term.Length > 0).All(term =>
			term.StartsWith("id:") ? term.Substring(3).Split(',').Contains(i.Id.ToString())
			: term.StartsWith("type:") ? term.Substring(5) == "bug"
			: Contains(i.Summary, term) || Contains(i.Description, term));

		private static bool Contains(string text, string part) => text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>
		/// A JQL search whose clauses are joined by "and": "field = value", "field ~ text" (a trailing * is a prefix match)
		/// and "field in (a, b)", over project, summary, description, key (the key or the id), issuetype and status.
		/// A field the stand-in doesn't keep (labels, sprint …) matches no issue.
		/// </summary>
		private static Reply JiraSearch(Call c)
		{
			var clauses = Regex.Matches(c.Query["jql"] ?? "", @"(\w+)\s*(=|~|\bin\b)\s*(""(?:[^""\\]|\\.)*""|\([^)]*\)|[^\s()]+)", RegexOptions.IgnoreCase).Cast<Match>().ToList();
			var found = c.All.Where(i => clauses.All(clause =>
			{
				string field = clause.Groups[1].Value.ToLowerInvariant(), op = clause.Groups[2].Value.ToLowerInvariant(), value = clause.Groups[3].Value;
				string[] own = field switch
				{
					"project" => new[] { i.Project }, "summary" => new[] { i.Summary }, "description" => new[] { i.Description },
					"issuekey" or "key" or "id" => new[] { "SN-" + i.Id, i.Id.ToString() }, "issuetype" => new[] { "Bug" }, "status" => new[] { "Open" }, _ => new string[0],
				};
				var values = (op == "in" ? value.Trim('(', ')').Split(',') : new[] { value }).Select(v => Regex.Unescape(v.Trim().Trim('"')));
				return values.Any(v => own.Any(o => op == "~" ? Contains(o, v.TrimEnd('*')) : string.Equals(o, v, StringComparison.OrdinalIgnoreCase)));
			})).OrderBy(i => i.Id).ToList();
			int start = int.TryParse(c.Query["startAt"], out var s) ? s : 0, max = int.TryParse(c.Query["maxResults"], out var m) ? m : 50;
			return Json(new JObject { ["startAt"] = start, ["maxResults"] = max, ["total"] = found.Count, ["issues"] = new JArray(found.Skip(start).Take(max).Select(Jira)) });
		}

		// A project is named by the issues filed in it; any id answers.
		private static JObject JiraProject(string id) => new JObject { ["id"] = id, ["key"] = "SN", ["name"] = "Project " + id };

		private static JObject JiraRef(StoredIssue i) => new JObject { ["id"] = i.Id.ToString(), ["key"] = "SN-" + i.Id };

		private static JObject Jira(StoredIssue i)
		{
			var issue = JiraRef(i);
			issue["fields"] = new JObject
			{
				["summary"] = i.Summary, ["description"] = i.Description, ["project"] = new JObject { ["id"] = i.Project }, ["updated"] = Iso(i.Updated),
				["issuetype"] = new JObject { ["id"] = "1", ["name"] = "Bug" }, ["status"] = new JObject { ["id"] = "1", ["name"] = "Open" }, ["attachment"] = new JArray(),
			};
			return issue;
		}

		/// <summary>
		/// A field an issue is answered with, none of them custom; its schema type is the value's kind (an object's is its name).
		/// </summary>
		private static JObject JiraField(JProperty field) => new JObject
		{
			["id"] = field.Name, ["name"] = field.Name, ["custom"] = false,
			["schema"] = new JObject { ["type"] = field.Value.Type == JTokenType.Array ? "array" : field.Value.Type == JTokenType.Object ? field.Name : "string" },
		};

		/// <summary>
		/// The one custom field, customfield_10000: a single-choice select list.
		/// </summary>
		private static JObject JiraSelectField() => new JObject
		{
			["id"] = "customfield_10000", ["name"] = "Severity", ["custom"] = true,
			["schema"] = new JObject { ["type"] = "option", ["custom"] = "com.atlassian.jira.plugin.system.customfieldtypes:select", ["customId"] = 10000 },
		};

		private static JObject JiraComment(StoredNote n) => new JObject { ["id"] = n.Id.ToString(), ["body"] = n.Text, ["created"] = Iso(n.Created), ["author"] = new JObject { ["name"] = User, ["displayName"] = User } };

		/// <summary>
		/// A WIQL query's conditions, all joined by AND: "[field] = 'value'", "[field] CONTAINS 'text'" and "[System.Id] > n",
		/// over the fields a work item is answered with; @project is the project in the path.
		/// </summary>
		private static bool WiqlMatches(string query, string project, StoredIssue i)
		{
			var fields = (JObject)Azure(i)["fields"];
			return Regex.Matches(query ?? "", @"\[([\w.]+)\]\s*(=|>|CONTAINS)\s*('(?:[^']|'')*'|@\w+|\d+)", RegexOptions.IgnoreCase).Cast<Match>().All(condition =>
			{
				string field = condition.Groups[1].Value, value = condition.Groups[3].Value;
				value = value == "@project" ? project : value.StartsWith("'") ? value.Substring(1, value.Length - 2).Replace("''", "'") : value;
				if (field == "System.Id") return condition.Groups[2].Value == ">" ? i.Id > int.Parse(value) : i.Id.ToString() == value;
				return condition.Groups[2].Value == "=" ? string.Equals((string)fields[field], value, StringComparison.OrdinalIgnoreCase) : Contains((string)fields[field], value);
			});
		}

		/// <summary>
		/// GitLab's issue list filters: "iids[]" (several), "search" in the title or description; no issue has labels.
		/// </summary>
		private static bool GitLabFilter(System.Collections.Specialized.NameValueCollection query, StoredIssue i)
			=> (query.GetValues("iids[]") is not { } iids || iids.Contains(i.Id.ToString()))
				&& (query["search"] is not { } search || Contains(i.Summary, search) || Contains(i.Description, search))
				&& query["labels"] == null;

		/// <summary>
		/// A page of a JSON list; GitLab reads whether another follows from X-Next-Page, GitHub from the Link header.
		/// </summary>
		private static Reply Listed<T>(Call c, IEnumerable<T> issues, Func<T, JObject> shape)
		{
			var reply = Json(new JArray(c.Page(issues, out bool more).Select(shape)));
			string next = ((int.TryParse(c.Query["page"], out var page) && page > 0 ? page : 1) + 1).ToString();
			reply.Headers["X-Next-Page"] = more ? next : "";
			if (more) reply.Headers["Link"] = "<?page=" + next + ">; rel=\"next\"";
			return reply;
		}

		private static string PatchValue(JToken patch, string field) => (string)patch.FirstOrDefault(op => (string)op["path"] == "/fields/" + field)?["value"];

		private static JObject Azure(StoredIssue i) => new JObject
		{
			["id"] = i.Id,
			["fields"] = new JObject
			{
				["System.TeamProject"] = i.Project, ["System.Title"] = i.Summary, ["System.Description"] = i.Description,
				["System.WorkItemType"] = "Bug", ["System.State"] = "New", ["System.ChangedDate"] = Iso(i.Updated),
			},
		};

		private static JObject AzureComment(StoredNote n) => new JObject { ["id"] = n.Id, ["text"] = n.Text, ["createdDate"] = Iso(n.Created), ["createdBy"] = new JObject { ["uniqueName"] = User, ["displayName"] = User } };

		private static JObject GitLab(StoredIssue i) => new JObject
		{
			["id"] = 1000 + i.Id, ["iid"] = i.Id, ["project_id"] = int.Parse(i.Project), ["title"] = i.Summary, ["description"] = i.Description,
			["state"] = "opened", ["issue_type"] = "issue", ["updated_at"] = Iso(i.Updated), ["labels"] = new JArray(), ["assignees"] = new JArray(),
		};

		// A project is named by the issues filed in it; any id answers.
		private static JObject GitLabProject(string id) => new JObject { ["id"] = int.Parse(id), ["name"] = "Project " + id, ["path_with_namespace"] = "sybenix/project" + id };

		private static JObject GitLabNote(StoredNote n) => new JObject { ["id"] = n.Id, ["body"] = n.Text, ["system"] = false, ["created_at"] = Iso(n.Created), ["author"] = new JObject { ["username"] = User, ["name"] = User } };

		private static JObject GitHub(StoredIssue i) => new JObject
		{
			["number"] = i.Id, ["title"] = i.Summary, ["body"] = i.Description, ["state"] = "open", ["updated_at"] = Iso(i.Updated),
			["labels"] = new JArray(), ["assignees"] = new JArray(), ["milestone"] = null,
		};

		private static JObject GitHubComment(StoredNote n) => new JObject { ["id"] = n.Id, ["body"] = n.Text, ["created_at"] = Iso(n.Created), ["user"] = new JObject { ["login"] = User } };
	}
}
