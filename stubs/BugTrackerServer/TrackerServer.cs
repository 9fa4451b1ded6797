// Stand-in bug tracker server: one loopback HttpListener that answers the requests BugTrackerApi sends
// to Mantis, Redmine, FogBugz, Request Tracker, Pivotal Tracker, Jira, Azure DevOps, GitLab and GitHub, each
// under its own path, and keeps the issues and notes it is given in memory. No authentication is checked.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerServer
{
	public sealed class StoredNote
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public DateTime Created { get; set; }
	}

	public sealed class StoredIssue
	{
		public int Id { get; set; }
		public string Project { get; set; }
		public string Summary { get; set; }
		public string Description { get; set; }
		/// <summary>The Mantis category it was filed under.</summary>
		public string Category { get; set; }
		/// <summary>When the issue was filed or last got a note; the trackers answer it as the issue's update time.</summary>
		public DateTime Updated { get; set; }
		public List<StoredNote> Notes { get; } = new List<StoredNote>();
	}

	public sealed partial class TrackerServer : IDisposable
	{
		/// <summary>
		/// Where each tracker's API lives below the base URL; route patterns are relative to it.
		/// GitHub's API sits under the web root, as for a GitHub Enterprise server.
		/// </summary>
		public static readonly Dictionary<string, string> Paths = new Dictionary<string, string>
		{
			["mantis"] = "mantis/api/rest/", ["redmine"] = "redmine/", ["fogbugz"] = "fogbugz/", ["rt"] = "rt/REST/1.0/",
			["pivotal"] = "pivotal/services/v3/", ["jira"] = "jira/rest/api/2/", ["azure"] = "azure/org/",
			["gitlab"] = "gitlab/api/v4/", ["github"] = "api/v3/",
		};

		private readonly HttpListener _listener = new HttpListener();
		private readonly Dictionary<string, List<StoredIssue>> _issues = new Dictionary<string, List<StoredIssue>>();
		private int _lastNoteId;

		/// <param name="port">0 picks a free port.</param>
		public TrackerServer(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			BaseUrl = $"http://127.0.0.1:{port}/";
			_listener.Prefixes.Add(BaseUrl);
			_listener.Start();
			new Thread(serve) { IsBackground = true }.Start();
		}

		public string BaseUrl { get; }

		/// <summary>
		/// The issues a tracker (a key of <see cref="Paths"/>) has been given so far.
		/// </summary>
		public IReadOnlyList<StoredIssue> Issues(string tracker)
		{
			lock (_issues) return _issues.TryGetValue(tracker, out var list) ? list.ToArray() : new StoredIssue[0];
		}

		public void Dispose() => _listener.Close();

		/// <summary>
		/// Serves until the process is stopped (Ctrl+C or a signal), so it also runs in the background with no console input.
		/// </summary>
		private static void Main(string[] args)
		{
			using var server = new TrackerServer(args.Length > 0 ? int.Parse(args[0]) : 0);
			Console.WriteLine("Bug tracker stand-in at " + server.BaseUrl + " (" + string.Join(", ", Paths.Select(p => p.Key + ": " + p.Value)) + "); Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
		}

		private void serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => answer(context));
			}
		}

		private void answer(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
				lock (_issues) reply = route(context.Request.HttpMethod, path, context.Request.QueryString, body);
			}
			catch (KeyNotFoundException) { reply = Text("not found", 404); }
			catch (Exception ex) { reply = Text(ex.ToString(), 500); }

			var response = context.Response;
			response.StatusCode = reply.Status;
			response.ContentType = reply.ContentType;
			foreach (var header in reply.Headers) response.AddHeader(header.Key, header.Value);
			byte[] bytes = Encoding.UTF8.GetBytes(reply.Body ?? "");
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private Reply route(string method, string path, NameValueCollection query, string body)
		{
			foreach (var r in Routes)
			{
				Match match;
				if ((r.Method == method || r.Method == "*") && (match = Regex.Match(path, "^" + Regex.Escape(Paths[r.Tracker]) + r.Pattern + "$")).Success)
				{
					if (!_issues.TryGetValue(r.Tracker, out var issues)) _issues[r.Tracker] = issues = new List<StoredIssue>();
					return r.Handle(new Call(this, r.Tracker, issues, match, query, body));
				}
			}

			return Text("no route for " + method + " " + path, 404);
		}

		private sealed class Route
		{
			public Route(string tracker, string method, string pattern, Func<Call, Reply> handle) { Tracker = tracker; Method = method; Pattern = pattern; Handle = handle; }
			public string Tracker { get; }
			public string Method { get; }
			public string Pattern { get; }
			public Func<Call, Reply> Handle { get; }
		}

		private sealed class Reply
		{
			public int Status { get; set; } = 200;
			public string ContentType { get; set; }
			public string Body { get; set; }
			public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
		}

		/// <summary>
		/// One request: the route's match, the query, the body and the tracker's issue list.
		/// GitLab and GitHub number issues per project (repository), named by the route's first group; the others number
		/// them across the tracker.
		/// </summary>
		private sealed class Call
		{
			private readonly TrackerServer _server;
			private readonly List<StoredIssue> _issues;
			private readonly Match _match;
			private readonly bool _numberedPerProject;

			public Call(TrackerServer server, string tracker, List<StoredIssue> issues, Match match, NameValueCollection query, string body)
			{
				_server = server; _issues = issues; _match = match; Query = query; Body = body;
				_numberedPerProject = tracker == "gitlab" || tracker == "github";
			}

			public NameValueCollection Query { get; }
			public string Body { get; }
			public IEnumerable<StoredIssue> All => _issues;
			public string this[int group] => _match.Groups[group].Value;
			public JToken Json => JToken.Parse(Body);
			public XElement Xml => XDocument.Parse(Body).Root;
			public NameValueCollection Form => HttpUtility.ParseQueryString(Body);

			/// <summary>
			/// Request Tracker's "content=Name: value\n..." body, each name and value URL-encoded.
			/// </summary>
			public Dictionary<string, string> RtContent => Body.Substring(Body.IndexOf('=') + 1).TrimEnd('&').Split('\n')
				.Where(line => line.Contains(": ")).ToDictionary(line => HttpUtility.UrlDecode(line.Substring(0, line.IndexOf(": "))), line => HttpUtility.UrlDecode(line.Substring(line.IndexOf(": ") + 2)));

			public StoredIssue Find(string id) => _issues.FirstOrDefault(i => i.Id.ToString() == id && (!_numberedPerProject || i.Project == this[1]));

			/// <summary>
			/// The issues of the given project, by id.
			/// </summary>
			public IEnumerable<StoredIssue> Of(string project) => _issues.Where(i => i.Project == project).OrderBy(i => i.Id);

			/// <summary>
			/// One page of a list, as the query's "page" (from 1) and "per_page" ask; also tells whether another page follows.
			/// </summary>
			public List<T> Page<T>(IEnumerable<T> issues, out bool more)
			{
				int page = int.TryParse(Query["page"], out var p) && p > 0 ? p : 1, size = int.TryParse(Query["per_page"], out var s) && s > 0 ? s : 20;
				var all = issues.ToList();
				more = all.Count > page * size;
				return all.Skip((page - 1) * size).Take(size).ToList();
			}

			/// <summary>
			/// The issue whose id the given group (or value) holds; a missing one answers 404.
			/// </summary>
			public StoredIssue Issue(int group = 1) => Find(this[group]) ?? throw new KeyNotFoundException();

			public StoredIssue Issue(string id) => Find(id) ?? throw new KeyNotFoundException();

			public StoredIssue Add(string project, string summary, string description)
			{
				var issue = new StoredIssue { Id = (_numberedPerProject ? _issues.Count(i => i.Project == project) : _issues.Count) + 1, Project = project, Summary = summary, Description = description, Updated = DateTime.UtcNow };
				_issues.Add(issue);
				return issue;
			}

			public StoredNote Note(StoredIssue issue, string text)
			{
				var note = new StoredNote { Id = ++_server._lastNoteId, Text = text, Created = DateTime.UtcNow };
				issue.Notes.Add(note);
				issue.Updated = note.Created;
				return note;
			}
		}

		private static Reply Json(JToken body, int status = 200) => new Reply { Status = status, ContentType = "application/json", Body = body.ToString(Formatting.None) };

		private static Reply Xml(XElement body, int status = 200) => new Reply { Status = status, ContentType = "application/xml", Body = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + body };

		private static Reply Text(string body, int status = 200) => new Reply { Status = status, ContentType = "text/plain", Body = body };

		private static string Iso(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
	}
}
