/*
 * Adapts the bug-tracker interface to the GitHub REST API, covering repositories as projects,
 * issues, comments as notes, and labels, assignees and milestones as list fields. Each public
 * operation validates its inputs first, then opens a fresh Transport. It resolves the numeric
 * repository ID to a checked "owner/name" path and only then reads or writes issue data. Transport
 * sends each request synchronously against the API root and reads paged lists through Link
 * headers. All requests of one operation share a single 30-second deadline. Every malformed,
 * missing or rejected response surfaces as a GitHubApiException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerApi.Implementations.GitHub
{
    internal sealed partial class GitHubApi : IBugTrackerApiImplementation
    {
        BugTrackerApiSettings settings;

        /// <summary>
        /// Listings read up to 100 rows per page and at most 50 pages, so 5,000 rows, before
        /// ListLimit is thrown. Exact issue lookups are capped at 100 distinct numbers.
        /// </summary>
        const int MaxIssueLookups = 100, PageSize = 100, MaxPages = 50;

        public GitHubApi(BugTrackerApiSettings settings) => this.settings = settings;

        public CapabilitiesResult GetCapabilities(CapabilitiesInformation information)
        {
            var result = new CapabilitiesResult();
            result.SupportsAttachments = false;
            result.CanGetIssuesByIDs = true;
            result.CanGetIssuesSearchString = true;
            // These keys are the same ones that GetListValues and SetIssueFields handle. Any other
            // key gets no list values and is never sent when an issue is created.
            result.SupportedAdvancedSettingsNames = ["labels", "assignees", "milestone"];
            return result;
        }

        public CustomFieldsResult GetCustomFields(CustomFieldsInformation information)
            => new() { Fields = [] };

        public ProjectsResult GetProjects(ProjectsInformation information)
        {
            using var client = OpenTransport();

            // The spread materializes the lazy listing while the client is still open.
            // Repositories without issues, and archived or disabled ones, are skipped, and IDs
            // above int.MaxValue are dropped rather than truncated. ToProject only builds a URL,
            // so there is no extra request per row.
            return new()
            {
                Infos = [.. client.List("user/repos", "sort=full_name&direction=asc")
                    // Ralvenor Test Management stores repositories in signed 32-bit fields.
                    .Where(static row => !(row.Value<bool?>("has_issues") == false ||
                        row.Value<bool?>("archived") == true || row.Value<bool?>("disabled") == true))
                    .Select(static row => (Item: row, Repository: LongNumber(row, "id")))
                    .Where(static repository => repository.Repository <= int.MaxValue)
                    .Select(repository => ToProject(client, (int)repository.Repository, RepositoryName(repository.Item)))],
            };
        }

        public ProjectResult GetProject(ProjectInformation information)
        {
            // ProjectID arrives here as text, so it is trimmed and parsed. ResolveRepository then
            // confirms the repository exists and supplies its canonical name.
            var trimmed = information.ProjectID.AsSpan().Trim();
            if (!GitHubSettings.TryParseId(trimmed, out var repository)) throw GitHubApiException.ForConfiguration("ProjectRequired");

            using var client = OpenTransport();
            var name = ResolveRepository(client, repository);
            return new() { Info = ToProject(client, repository, name) };
        }

        public FieldListValuesResult GetListValues(FieldListValuesInformation information)
        {
            // For milestones the displayed name is the title but the stored value is the milestone
            // number. Only open milestones are listed. Text accepts integer tokens, so that number
            // comes back as a string.
            var (endpoint, query, nameField, valueField) = information.SettingKey switch
            {
                "labels" => ("labels", "", "name", "name"),
                "assignees" => ("assignees", "", "login", "login"),
                "milestone" => ("milestones", "state=open", "title", "number"),
                _ => ("", "", "", ""),
            };
            // An unsupported key yields null rather than an empty list, and no request is made.
            if (endpoint.Length == 0) return null;

            using var client = OpenTransport();
            var name = ResolveRepository(client, RequireRepository(information.ProjectID));
            return new()
            {
                Values = [.. client.List($"repos/{name}/{endpoint}", query)
                    .Select(row => new DorbevanListItem { Name = Text(row, nameField), Value = Text(row, valueField) })
                    .Where(static row => !string.IsNullOrWhiteSpace(row.Name) && !string.IsNullOrWhiteSpace(row.Value))],
            };
        }

        /// <summary>
        /// Every issue and comment path is built from the name returned here, never from caller
        /// input. The echoed id must equal the requested one. The push check rejects only an
        /// explicit false, so a response without a permissions object passes.
        /// </summary>
        static string ResolveRepository(Transport client, int repository, bool requiresPush = false)
        {
            var value = client.GetObject($"repositories/{repository}");
            if (LongNumber(value, "id") != repository) throw GitHubApiException.InvalidResponse();
            if (requiresPush && (value["permissions"] as JObject)?.Value<bool?>("push") == false)
                throw GitHubApiException.ForConfiguration("MetadataPermissionRequired");

            return RepositoryName(value);
        }

        static DorbevanProject ToProject(Transport client, int repository, string name)
            => new()
            {
                Name = name,
                Value = repository.ToString(CultureInfo.InvariantCulture),
                WebUrl = client.RepositoryWebUrl(name),
            };

        /// <summary>
        /// full_name must be exactly two segments of ASCII letters, digits, '-', '.' or '_', and
        /// neither segment may be "." or "..". For example, "octo/tools" passes, while "a/b/c"
        /// (three parts) and "../x" both throw. This keeps an interpolated name to exactly two path
        /// segments.
        /// </summary>
        static string RepositoryName(JObject row)
        {
            var name = Text(row, "full_name");
            var parts = name?.Split('/');
            if (parts is not { Length: 2 } || Array.Exists(parts, static segment =>
                segment.Length == 0 || segment is "." or ".." ||
                !Array.TrueForAll(segment.ToCharArray(), static character => char.IsAsciiLetterOrDigit(character) ||
                    character is '-' or '.' or '_')))
                throw GitHubApiException.InvalidResponse();

            return name;
        }
        /// <summary>
        /// Rejects zero and negative IDs before any request is made.
        /// </summary>
        static int RequireRepository(int repository)
            => repository > 0 ? repository : throw GitHubApiException.ForConfiguration("ProjectRequired");

        static int RequireIssue(int number)
            => number > 0 ? number : throw GitHubApiException.ForConfiguration("InvalidIssueId");
        /// <summary>
        /// Only string and integer tokens are read, so an integer 42 becomes "42". Booleans,
        /// floats, objects, a missing key or a null row all give null.
        /// </summary>
        static string Text(JObject row, string key)
            => row?[key] is JValue { Type: JTokenType.String or JTokenType.Integer } value
                ? value.ToString(CultureInfo.InvariantCulture)
                : null;

        /// <summary>
        /// Used for issue numbers, which must pass GitHubSettings.TryParseId; anything else counts
        /// as a malformed response.
        /// </summary>
        static int Number(JObject row, string key)
            => GitHubSettings.TryParseId(Text(row, key).AsSpan(), out var number)
                ? number
                : throw GitHubApiException.InvalidResponse();

        // Repository IDs are native 64-bit numbers and may exceed signed 32-bit.
        static long LongNumber(JObject row, string key)
            => long.TryParse(Text(row, key), NumberStyles.None, CultureInfo.InvariantCulture,
                   out var number) && number > 0 ? number : throw GitHubApiException.InvalidResponse();
        public IssueAddResult AddIssue(IssueAddInformation information)
        {
            var repositoryId = RequireRepository(information.ProjectID);
            var issue = information.Issue;
            // The title is required and trimmed. A description is converted to Markdown only when
            // it is not blank.
            if (string.IsNullOrWhiteSpace(issue?.Summary)) throw GitHubApiException.ForConfiguration("TitleRequired");

            var input = new JObject { ["title"] = issue.Summary.Trim() };
            if (!string.IsNullOrWhiteSpace(issue.Description))
                input["body"] = IssueMarkdown.Convert(issue.Description);

            // This runs before the transport opens, so an invalid milestone fails without any
            // network traffic. A true result means at least one field was set, which makes
            // ResolveRepository require push permission.
            var repositorySettings = SetIssueFields(input, issue.AdvancedSettings);

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryId, repositorySettings);
            // The callback runs after the repository has been checked and just before the create
            // request is sent.
            information.BeforeCreateRequest?.Invoke();
            var created = client.PostObject($"repos/{repository}/issues", input);
            // A created row that reports itself as a pull request is treated as a malformed
            // response.
            if (IsPullRequest(created)) throw GitHubApiException.InvalidResponse();
            var number = Number(created, "number");
            var result = new IssueAddResult { IssueID = number, AlternativeIssueID = GitHubSettings.FormatIssueReference(repositoryId, number) };
            information.IssueCreated?.Invoke(result);
            return result;
        }

        public IssueResult GetIssue(IssueInformation information)
        {
            // A qualified reference carries its own repository and overrides the selected project.
            var (repositoryID, number) = ResolveIssue(information.ProjectID, information.IssueID);

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryID);
            return new() { Issue = ToIssue(repositoryID, ReadIssue(client, repository, number)) };
        }

        public IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information)
        {
            var repositoryID = RequireRepository(information.ProjectID);
            var number = RequireIssue(information.BugID);

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryID);
            // FindIssue gives null both for a 404 and for a pull request, so a pull request number
            // reports as not existing.
            return new() { Exists = FindIssue(client, repository, number) != null };
        }

        public IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information)
        {
            var repositoryID = RequireRepository(information.ProjectID);

            // One 100-row request cannot prove that a GitHub filter covers
            // every possible page. Exact IDs are unmistakable, bounded, and
            // verified against all filters in one REST round trip each.
            int[] exactNumbers = information.IssueIDs is { Length: > 0 }
                ? [.. information.IssueIDs.Select(reference => MatchIssueReference(repositoryID, reference))
                    .OfType<int>().Distinct().Take(MaxIssueLookups + 1)]
                : null;

            // IDs were supplied but none match this repository, so the result is empty and no
            // request is sent.
            if (exactNumbers is { Length: 0 })
                return new() { Issues = [] };
            if (exactNumbers is { Length: > MaxIssueLookups })
                throw GitHubApiException.ForConfiguration("ListLimit");

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryID);
            var label = information.Label?.Trim();
            // GitHub's issue endpoint also returns pull requests. Include closed
            // rows so a closed synchronized record can be resolved later.
            var query = "state=all";
            // The label filter is sent to the server for paged listing. It is checked again below
            // because exact lookups bypass the query.
            if (!string.IsNullOrEmpty(label)) query += "&labels=" + Uri.EscapeDataString(label);
            // Exact lookups run one request per number, and missing numbers or pull requests are
            // skipped. The paged listing stays lazy and is only enumerated by the spread at the
            // return, inside the client's scope.
            IEnumerable<JObject> rows = exactNumbers is not null
                ? [.. exactNumbers.Select(number => FindIssue(client, repository, number)).OfType<JObject>()]
                : client.List($"repos/{repository}/issues", query).Where(row => !IsPullRequest(row));

            var search = information.SearchText?.Trim();
            // The search is applied locally as a case-insensitive substring match on title or
            // body.
            if (!string.IsNullOrEmpty(search))
                rows = rows.Where(row => (Text(row, "title")?.Contains(search, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (Text(row, "body")?.Contains(search, StringComparison.OrdinalIgnoreCase) ?? false));
            // A row is kept only if one of its labels matches by name, ignoring case.
            if (!string.IsNullOrEmpty(label))
                rows = rows.Where(row => row["labels"] is JArray labels && labels.OfType<JObject>()
                    .Any(item => string.Equals(Text(item, "name"), label, StringComparison.OrdinalIgnoreCase)));

            return new() { Issues = [.. rows.Select(row => ToIssue(repositoryID, row))] };
        }

        /// <summary>
        /// Only falls back to the selected project text when the reference is not qualified. An
        /// unqualified reference that cannot be parsed throws InvalidIssueId.
        /// </summary>
        static (int RepositoryID, int IssueNumber) ResolveIssue(string selected, string reference)
        {
            if (GitHubSettings.TryParseQualifiedIssueReference(reference, out var repository,
                out var qualifiedNumber))
                return (repository, qualifiedNumber);

            if (!GitHubSettings.TryParseId(selected.AsSpan().Trim(), out repository))
                throw GitHubApiException.ForConfiguration("ProjectRequired");

            return (repository, MatchIssueReference(repository, reference)
                 ?? throw GitHubApiException.ForConfiguration("InvalidIssueId"));
        }

        /// <summary>
        /// Returns null for a qualified reference to another repository. Otherwise it trims the
        /// input and strips one leading '#', so " #12 " becomes 12.
        /// </summary>
        static int? MatchIssueReference(int repository, string reference)
        {
            if (GitHubSettings.TryParseQualifiedIssueReference(reference, out var qualifiedRepository,
                out var number))
                return qualifiedRepository == repository ? number : null;

            var value = reference.AsSpan().Trim();
            if (value.StartsWith("#", StringComparison.Ordinal)) value = value[1..];
            return GitHubSettings.TryParseId(value, out number) ? number : null;
        }

        static string IssuePath(string repository, int number) => $"repos/{repository}/issues/{number}";

        /// <summary>
        /// Used as an existence check before comment operations. A pull request counts as missing
        /// and gives the same NotFound rejection.
        /// </summary>
        static JObject ReadIssue(Transport client, string repository, int number)
            => FindIssue(client, repository, number) ?? throw GitHubApiException.Rejected(HttpStatusCode.NotFound, false);

        static JObject FindIssue(Transport client, string repository, int number)
        {
            var value = client.GetObjectIfExists(IssuePath(repository, number));
            if (value is null || IsPullRequest(value)) return null;
            // The number is path-generated, but validate the echoed value so a
            // hostile response cannot produce an unstable identifier.
            if (Number(value, "number") != number) throw GitHubApiException.InvalidResponse();

            return value;
        }

        /// <summary>
        /// Only a present and non-null pull_request value marks a row as a pull request.
        /// </summary>
        static bool IsPullRequest(JObject row) => row["pull_request"] is { } value && value.Type != JTokenType.Null;

        static DorbevanIssue ToIssue(int repository, JObject row)
        {
            // A row without a valid number throws, so one bad row fails the whole conversion.
            var number = Number(row, "number");
            return new()
            {
                IssueID = number.ToString(CultureInfo.InvariantCulture),
                AlternativeIssueID = GitHubSettings.FormatIssueReference(repository, number),
                Summary = Text(row, "title"),
                Description = Text(row, "body"),
                State = Text(row, "state"),
                UpdatedUtc = DateTimeOffset.TryParse(Text(row, "updated_at"), CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var updated) ? updated : null,
                Attachments = [],
                Fields =
                [
                    new() { ID = "labels", Name = "labels", Value = JoinField(row["labels"], "name") },
                    new() { ID = "assignees", Name = "assignees", Value = JoinField(row["assignees"], "login") },
                    new() { ID = "milestone", Name = "milestone", Value = Text(row["milestone"] as JObject, "title") },
                ],
            };
        }

        /// <summary>
        /// A non-array token gives null, while an empty array gives an empty string. For example,
        /// labels named "bug" and "ui" give "bug, ui".
        /// </summary>
        static string JoinField(JToken rows, string key)
            => rows is not JArray array ? null : string.Join(", ", array.OfType<JObject>()
                .Select(row => Text(row, key)).Where(static value => !string.IsNullOrEmpty(value)));

        /// <summary>
        /// Writes labels, assignees and a numeric milestone into the request body. It returns
        /// whether any of them was written.
        /// </summary>
        private bool SetIssueFields(JObject target, Dictionary<string, string> supplied)
        {
            var labels = SettingValue("labels", supplied);
            if (labels != null) target["labels"] = new JArray(ListValues(labels));
            var assignees = SettingValue("assignees", supplied);
            if (assignees != null) target["assignees"] = new JArray(ListValues(assignees));
            var milestone = SettingValue("milestone", supplied);
            if (milestone != null)
            {
                // The milestone must parse as an ID after cleanup, otherwise the request is
                // rejected before sending.
                if (!GitHubSettings.TryParseId(BugTrackerHelper.CleanupValue(milestone).AsSpan(), out var number))
                    throw GitHubApiException.ForConfiguration("InvalidRequest");
                target["milestone"] = number;
            }
            return labels != null || assignees != null || milestone != null;
        }

        // Supplied field rows are authoritative, including an empty row.
        private string SettingValue(string key, Dictionary<string, string> supplied)
            => (supplied?.GetValueOrDefault(key) ?? settings.AdvancedSettings?.GetValueOrDefault(key))
                is { } value && !string.IsNullOrWhiteSpace(value) ? value : null;
        /// <summary>
        /// Semicolons take precedence over commas, so "bug; ui, web" gives "bug" and "ui, web".
        /// Duplicates are removed ignoring case and the first spelling is kept, so "Bug,bug,ui"
        /// gives "Bug" and "ui".
        /// </summary>
        static IEnumerable<string> ListValues(string value)
            => value.Split(value.Contains(';') ? ';' : ',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                .Select(BugTrackerHelper.CleanupValue).Where(static part => part.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase);

        public NoteAddResult AddNote(NoteAddInformation information)
        {
            var repositoryID = RequireRepository(information.ProjectID);
            var issue = RequireIssue(information.BugID);
            // A null note is treated as empty. A blank conversion result throws before any request
            // is made.
            var markdown = IssueMarkdown.Convert(information.Note ?? "");
            if (string.IsNullOrWhiteSpace(markdown)) throw GitHubApiException.ForConfiguration("CommentRequired");

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryID);
            // Confirms the target is a real issue, not a pull request, before posting.
            ReadIssue(client, repository, issue);
            var created = client.PostObject(IssuePath(repository, issue) + "/comments", new() { ["body"] = markdown });
            var noteID = LongNumber(created, "id");
            // Ralvenor Test Management stores note identifiers as signed 32-bit.
            return new()
            {
                IssueID = issue,
                AlternativeIssueID = GitHubSettings.FormatIssueReference(repositoryID, issue),
                NoteID = noteID <= int.MaxValue ? (int)noteID : 0,
            };
        }

        public NotesQueryResult GetNotesForIssue(NotesQueryInformation information)
        {
            var repositoryID = RequireRepository(information.ProjectID);
            var number = RequireIssue(information.BugID);

            using var client = OpenTransport();
            var repository = ResolveRepository(client, repositoryID);
            // The issue is checked first, so a missing issue or a pull request gives NotFound
            // rather than an empty list.
            ReadIssue(client, repository, number);
            return new()
            {
                Notes = [.. client.List(IssuePath(repository, number) + "/comments")
                    .Select(row => ToNote(row, number))],
            };
        }

        /// <summary>
        /// An unparsable created_at throws, unlike the updated timestamp in ToIssue. The parsed
        /// time is reported in UTC.
        /// </summary>
        static DorbevanNote ToNote(JObject row, int number)
            => !DateTimeOffset.TryParse(Text(row, "created_at"), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal, out var created) ? throw GitHubApiException.InvalidResponse() : new()
                {
                    BugID = number,
                    NoteID = LongNumber(row, "id").ToString(CultureInfo.InvariantCulture),
                    NoteText = Text(row, "body"),
                    Date = created.UtcDateTime,
                    ReporterName = Text(row["user"] as JObject, "login"),
                };

        /// <summary>
        /// Opens a new transport for every operation, applies the configured
        /// proxy, sends the token only to the API root derived from the
        /// configured address, and does not follow redirects.
        /// </summary>
        Transport OpenTransport()
        {
            // Settings are re-read on every operation, so changes apply to the next call.
            if (!GitHubSettings.TryGetBaseAddress(settings.WebServiceUrl, out var webRoot))
                throw GitHubApiException.ForConfiguration("InvalidUrl");
            if (string.IsNullOrWhiteSpace(settings.TokenString))
                throw GitHubApiException.ForConfiguration("MissingToken");

            var token = settings.TokenString.Trim();
            // Tokens with spaces, control characters or non-ASCII characters are rejected with the
            // same MissingToken error as an absent token.
            if (token.Any(static character => character <= ' ' || character >= 127))
                throw GitHubApiException.ForConfiguration("MissingToken");

            // github.com uses the public API host. Any other host gets "api/v3/" resolved against
            // its web root.
            var apiRoot = webRoot.Host == "github.com"
                ? new Uri("https://api.github.com/", UriKind.Absolute)
                : new Uri(webRoot, "api/v3/");
            // A null proxy makes the Transport use the shared default client.
            return new(webRoot, apiRoot, token, settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke());
        }

        sealed partial class Transport : IDisposable
        {
            /// <summary>
            /// The shared client is static and is never disposed. A proxied client belongs to one
            /// Transport and is disposed with it.
            /// </summary>
            static readonly HttpClient DefaultClient = CreateClient(null);

            Uri _webRoot, _apiRoot;
            string _token;
            private readonly HttpClient _customClient;
            private readonly CancellationTokenSource _deadline;

            public Transport(Uri webRoot, Uri apiRoot, string token, IWebProxy proxy)
            {
                _webRoot = webRoot;
                _apiRoot = apiRoot;
                _token = token;
                _customClient = proxy is null ? null : CreateClient(proxy);
                // The deadline starts at construction, so every request of one operation,
                // including all pages of a listing, shares the same 30 seconds.
                _deadline = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            }

            static HttpClient CreateClient(IWebProxy configuredProxy)
            {
                // Redirects and cookies are off, and response bodies are capped at 16 MiB. Connect
                // attempts time out after 10 seconds, and pooled connections are recycled every 5
                // minutes.
                var client = new HttpClient(new SocketsHttpHandler
                {
                    Proxy = configuredProxy,
                    AllowAutoRedirect = false,
                    UseCookies = false,
                    PooledConnectionLifetime = TimeSpan.FromMinutes(5),
                    ConnectTimeout = TimeSpan.FromSeconds(10),
                })
                { MaxResponseContentBufferSize = 16L * 1024 * 1024 };
                return client;
            }

            internal string RepositoryWebUrl(string name) => new Uri(_webRoot, name).AbsoluteUri;

            internal JObject GetObject(string path)
            {
                using var response = Send(HttpMethod.Get, path);
                return Read<JObject>(response);
            }

            internal JObject GetObjectIfExists(string path)
            {
                using var response = Send(HttpMethod.Get, path, allowMissing: true);
                // A 404 gives null. Any other failure status has already thrown inside Send.
                return response.StatusCode == HttpStatusCode.NotFound ? null : Read<JObject>(response);
            }

            internal JObject PostObject(string path, JObject data)
            {
                // The body is sent as compact UTF-8 JSON.
                using var content = new StringContent(data.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");
                using var response = Send(HttpMethod.Post, path, data: content);
                return Read<JObject>(response);
            }

            /// <summary>
            /// This is a lazy iterator, so requests are sent only as the caller enumerates. The
            /// paging parameters come first and the caller's query follows.
            /// </summary>
            internal IEnumerable<JObject> List(string path, string query = "")
            {
                for (var page = 1; page <= MaxPages; page++)
                {
                    var pageQuery = $"per_page={PageSize}&page={page}";
                    if (query.Length > 0) pageQuery += "&" + query;
                    using var response = Send(HttpMethod.Get, path, pageQuery);
                    var array = Read<JArray>(response);
                    // A page larger than the requested size, or an item that is not an object, is
                    // treated as a malformed response.
                    if (array.Count > PageSize) throw GitHubApiException.InvalidResponse();
                    foreach (var item in array)
                        yield return item as JObject ?? throw GitHubApiException.InvalidResponse();
                    // Do not infer completeness from a full page; only a next
                    // link continues the listing.
                    if (!response.Headers.TryGetValues("Link", out var links) || !links.Any(static link =>
                        link.Contains("rel=\"next\"", StringComparison.OrdinalIgnoreCase))) yield break;
                }

                // Reached only when page 50 still had a next link. Rows already yielded are lost
                // because callers materialize the sequence.
                throw GitHubApiException.ForConfiguration("ListLimit");
            }

            private HttpResponseMessage Send(HttpMethod method, string path, string query = "",
                HttpContent data = null, bool allowMissing = false)
            {
                var suffix = query.Length == 0 ? "" : "?" + query;
                // Paths are relative with no leading slash, so they resolve under the API root's
                // path, such as "api/v3/", instead of replacing it.
                using var request = new HttpRequestMessage(method, new Uri(_apiRoot, path + suffix)) { Content = data };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                request.Headers.Accept.ParseAdd("application/vnd.github+json");
                request.Headers.UserAgent.ParseAdd("SybeNixManagement");
                request.Headers.Add("X-GitHub-Api-Version", "2022-11-28");
                try
                {
                    // The response is handed to the caller, who disposes it through a using
                    // declaration.
                    var response = (_customClient ?? DefaultClient).SendAsync(request, _deadline.Token).GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode || allowMissing && response.StatusCode == HttpStatusCode.NotFound)
                        return response;

                    // A failure status is reported as rate limited when Retry-After is present or
                    // when X-RateLimit-Remaining is "0".
                    using (response)
                        throw GitHubApiException.Rejected(response.StatusCode,
                            response.Headers.RetryAfter != null || response.Headers.TryGetValues(
                            "X-RateLimit-Remaining", out var remaining) && remaining.Contains("0"));
                }
                catch (HttpRequestException exception) when (exception is not GitHubApiException)
                {
                    // The filter keeps a GitHubApiException from being wrapped a second time. Only
                    // the request error kind is carried over into the IOException.
                    throw GitHubApiException.ConnectionFailed(new IOException(exception.HttpRequestError.ToString()));
                }
                catch (OperationCanceledException exception)
                {
                    // Cancellation here comes from the shared deadline and is reported as a
                    // connection timeout.
                    throw GitHubApiException.ConnectionFailed(new TimeoutException(exception.GetType().Name));
                }
            }

            public void Dispose()
            {
                // Only resources owned by this instance are released. The static default client
                // stays open.
                _deadline.Dispose();
                _customClient?.Dispose();
            }
        }
    }
}
