/*
 * Adapts the bug-tracker interface to the GitLab REST API v4. Each public operation first checks
 * its inputs (positive project ID and issue IID), then opens a Transport that sends every request
 * with a PRIVATE-TOKEN header, pages through list results and maps non-success statuses to
 * GitLabApiException. Replies are checked against the request, so a wrong project_id or iid throws
 * InvalidResponse. Issue and note text is converted to Markdown with quick-action lines escaped.
 * Attachments are uploaded to project uploads and linked in a note; on read, they are found again
 * by parsing upload links in the description and user notes, then downloaded.
 */
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerApi.Implementations.GitLab;

internal sealed partial class GitLabApi : IBugTrackerApiImplementation
{
    /// <summary>
    /// Supplies the base URL, token and proxy for OpenTransport, and the default advanced settings
    /// that SettingValue uses when a call supplies none.
    /// </summary>
    private readonly BugTrackerApiSettings settings;
    /// <summary>
    /// The advanced setting keys that are advertised, listed by GetListValues and written by
    /// SetIssueFields.
    /// </summary>
    private static readonly string[] EditableFields = ["labels", "assignee_id", "assignee_ids", "milestone_id"];
    /// <summary>
    /// Caps attachments per upload or fetch. ParseUpload also uses it as the required length of the
    /// hex upload secret.
    /// </summary>
    private const int MaxAttachments = 32;
    /// <summary>
    /// Rows requested per page by List, and the chunk size for IID batches in GetIssuesForProject.
    /// </summary>
    private const int PageSize = 100;
    /// <summary>
    /// With PageSize this bounds List at 5000 rows. A longer listing throws ListLimit instead of
    /// being cut short.
    /// </summary>
    private const int MaxPages = 50;
    /// <summary>
    /// 32 MiB. It limits each uploaded file, the total bytes downloaded for one issue and every
    /// buffered HTTP response.
    /// </summary>
    private const int MaxAttachmentBytes = 32 * 1024 * 1024;

    public GitLabApi(BugTrackerApiSettings settings) => this.settings = settings;

    /// <summary>Advertises the supported read operations and editable advanced fields.</summary>
    public CapabilitiesResult GetCapabilities(CapabilitiesInformation information) =>
        new()
        {
            CanGetIssuesByIDs = true,
            CanGetIssuesSearchString = true,
            SupportedAdvancedSettingsNames = EditableFields
        };

    /// <summary>No custom fields are exposed.</summary>
    public CustomFieldsResult GetCustomFields(CustomFieldsInformation information) => new() { Fields = [] };

    /// <summary>GET /projects with membership and non-archived filters.</summary>
    public ProjectsResult GetProjects(ProjectsInformation information)
    {
        using var client = OpenTransport();
        // List pages lazily. ToArray drives every page request before the transport is disposed.
        var projects = client.List("projects", "membership=true&archived=false").Select(row => ToProject(client, row)).ToArray();
        return new() { Infos = projects };
    }

    /// <summary>GET /projects/{id}.</summary>
    public ProjectResult GetProject(ProjectInformation information)
    {
        var project = RequireProject(information.ProjectID);
        using var client = OpenTransport();
        var data = client.GetObject(ProjectPath(project));
        var result = ToProject(client, data);
        // Rejects a reply describing a different project than the one requested.
        if (result.ValueAsInt != project) throw GitLabApiException.InvalidResponse();
        return new() { Info = result };
    }

    /// <summary>Lists labels, members or active milestones for an advanced setting.</summary>
    public FieldListValuesResult GetListValues(FieldListValuesInformation information)
    {
        // Maps the setting key to a sub-resource, a query and the JSON property shown as the item
        // name. An unknown key gives an empty resource, so null is returned below.
        var (resource, query, labelKey) = information.SettingKey switch
        {
            "labels" => ("labels", "include_ancestor_groups=true", "name"),
            "assignee_id" or "assignee_ids" => ("members/all", "", "username"),
            "milestone_id" => ("milestones", "state=active&include_ancestors=true", "title"),
            _ => ("", "", "")
        };
        if (resource.Length == 0) return null;
        var project = ProjectPath(RequireProject(information.ProjectID));
        using var client = OpenTransport();
        // Labels are returned by name because SetIssueFields sends labels by name. Members and
        // milestones are returned by numeric ID, e.g. a member {id:7, username:"ann"} becomes Name
        // "ann", Value "7". Archived labels and items with blank names are dropped.
        var values = client.List($"{project}/{resource}", query)
            .Where(row => resource != "labels" || row.Value<bool?>("archived") != true)
            .Select(row => new DorbevanListItem
            {
                Name = Text(row, labelKey),
                Value = resource == "labels" ? Text(row, "name") : Number(row, "id").ToString(CultureInfo.InvariantCulture)
            })
            .Where(item => !string.IsNullOrWhiteSpace(item.Name))
            .ToArray();
        return new() { Values = values };
    }

    /// <summary>
    /// Falls back from name_with_namespace to path_with_namespace to name. WebUrl is null when the
    /// path fails ProjectWebUrl's checks.
    /// </summary>
    private static DorbevanProject ToProject(Transport client, JObject row) => new()
    {
        Name = Text(row, "name_with_namespace") ?? Text(row, "path_with_namespace") ?? Text(row, "name"),
        Value = Number(row, "id").ToString(CultureInfo.InvariantCulture),
        WebUrl = client.ProjectWebUrl(Text(row, "path_with_namespace"))
    };

    private static int RequireProject(string value)
    {
        // The ID text is trimmed before parsing. A parse failure is a configuration error, not a
        // response error.
        if (!GitLabSettings.TryParseId(value.AsSpan().Trim(), out var project)) throw GitLabApiException.ForConfiguration("ProjectRequired");
        return project;
    }

    /// <summary>
    /// Only positive IDs pass. Zero or negative values throw ProjectRequired or InvalidIssueId.
    /// </summary>
    private static int RequireProject(int project) => project > 0 ? project : throw GitLabApiException.ForConfiguration("ProjectRequired");
    private static int RequireIssue(int iid) => iid > 0 ? iid : throw GitLabApiException.ForConfiguration("InvalidIssueId");
    private static string ProjectPath(int project) => FormattableString.Invariant($"projects/{project}");
    /// <summary>
    /// Builds the project-qualified form, e.g. project 12 and IID 5 give "12#5". It is returned as
    /// AlternativeIssueID.
    /// </summary>
    private static string Reference(int project, int iid) => FormattableString.Invariant($"{project}#{iid}");
    /// <summary>
    /// Returns null for a null row, a missing key, a JSON null, or an object or array value. Other
    /// scalars are rendered with the invariant culture.
    /// </summary>
    private static string Text(JObject row, string key) => row?[key] is JValue { Type: not JTokenType.Null } value ? value.ToString(CultureInfo.InvariantCulture) : null;
    /// <summary>
    /// Any missing or non-numeric ID in a reply throws InvalidResponse rather than yielding a
    /// default.
    /// </summary>
    private static int Number(JObject row, string key) => GitLabSettings.TryParseId(Text(row, key).AsSpan(), out var value) ? value : throw GitLabApiException.InvalidResponse();

    /// <summary>Creates a project issue and posts links to uploaded attachments as a note.</summary>
    public IssueAddResult AddIssue(IssueAddInformation information)
    {
        var project = RequireProject(information.ProjectID);
        var issue = information.Issue;
        // The title is required and sent trimmed. A null issue also fails here.
        if (string.IsNullOrWhiteSpace(issue?.Summary)) throw GitLabApiException.ForConfiguration("TitleRequired");
        var body = new JObject { ["title"] = issue.Summary.Trim() };
        if (!string.IsNullOrWhiteSpace(issue.Description)) body["description"] = AsMarkdown(issue.Description);
        SetIssueFields(body, issue.AdvancedSettings);
        using var client = OpenTransport();
        // Runs after the token and URL checks but before the create request is sent.
        information.BeforeCreateRequest?.Invoke();
        var created = client.PostObject($"{ProjectPath(project)}/issues", body);
        // The IID is read before the project check, so a reply without an iid fails first.
        var iid = Number(created, "iid");
        ValidateIssueProject(created, project);
        var result = new IssueAddResult { IssueID = iid, AlternativeIssueID = Reference(project, iid) };
        // Fires before attachments are uploaded. A later upload failure still throws, but the
        // caller already knows the issue exists.
        information.IssueCreated?.Invoke(result);
        if (issue.Attachments?.Length > 0)
        {
            // Attachments go into one follow-up note, not the description.
            var links = UploadLinks(client, project, issue.Attachments);
            client.PostObject(NotesPath(project, iid), new JObject { ["body"] = links });
        }
        return result;
    }

    /// <summary>GET /projects/{id}/issues/{iid}.</summary>
    public IssueResult GetIssue(IssueInformation information)
    {
        // A qualified reference such as "12#5" overrides the selected project.
        var (project, iid) = ResolveIssue(information.ProjectID, information.IssueID);
        using var client = OpenTransport();
        var data = client.GetObject(IssuePath(project, iid));
        ValidateIssue(data, project, iid);
        return new() { Issue = ToIssue(client, project, data, information.IncludeAttachments) };
    }

    /// <summary>GET issue; HTTP 404 means the issue does not exist.</summary>
    public IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information)
    {
        var project = RequireProject(information.ProjectID);
        var iid = RequireIssue(information.BugID);
        using var client = OpenTransport();
        // Only 404 becomes null. Other failures throw from Send.
        var data = client.GetObjectIfExists(IssuePath(project, iid));
        if (data is not null) ValidateIssue(data, project, iid);
        return new() { Exists = data is not null };
    }

    /// <summary>Lists or batch-fetches project issues with scope=all.</summary>
    public IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information)
    {
        var project = RequireProject(information.ProjectID);
        using var client = OpenTransport();
        var path = $"{ProjectPath(project)}/issues";
        var query = "scope=all";
        var label = information.Label?.Trim();
        // An empty label and the values "Any" and "None" add no label filter to the query. Label
        // and search text are URL-escaped.
        if (!string.IsNullOrEmpty(label) && label is not ("Any" or "None"))
            query += "&labels=" + Uri.EscapeDataString(label);
        if (!string.IsNullOrWhiteSpace(information.SearchText))
            query += "&search=" + Uri.EscapeDataString(information.SearchText.Trim());
        if (information.IssueIDs is not { Length: > 0 })
        {
            // Without explicit IDs, every matching issue is listed up to the List page limit.
            var issues = client.List(path, query).Where(row => MatchesLabel(row, label)).Select(row => ToIssue(client, project, row, information.IncludeAttachments)).ToArray();
            return new() { Issues = issues };
        }
        // References qualified for another project and unparseable entries become null and are
        // dropped. Duplicates are removed before the 5000 check, which matches the List row limit.
        var iids = information.IssueIDs.Select(reference => MatchIssueReference(project, reference)).OfType<int>().Distinct().ToArray();
        if (iids.Length > 5000) throw GitLabApiException.ForConfiguration("ListLimit");
        var result = new List<DorbevanIssue>();
        foreach (var chunk in iids.Chunk(PageSize))
        {
            // Encodes "iids[]" parameters, e.g. chunk [3,8] gives "iids%5B%5D=3&iids%5B%5D=8".
            var batch = string.Join('&', chunk.Select(iid => FormattableString.Invariant($"iids%5B%5D={iid}")));
            foreach (var data in client.List(path, query + "&" + batch))
            {
                var iid = Number(data, "iid");
                // An issue outside the requested chunk means the server ignored the filter, so the
                // whole call fails.
                if (!chunk.Contains(iid)) throw GitLabApiException.InvalidResponse();
                if (MatchesLabel(data, label)) result.Add(ToIssue(client, project, data, information.IncludeAttachments));
            }
        }
        return new() { Issues = result.ToArray() };
    }

    /// <summary>
    /// A null or empty label matches every row. Otherwise the row's labels must contain it,
    /// ignoring case.
    /// </summary>
    private static bool MatchesLabel(JObject row, string label) =>
        string.IsNullOrEmpty(label) || row["labels"] is JArray labels && labels.Values<string>().Contains(label, StringComparer.OrdinalIgnoreCase);

    private static (int Project, int Issue) ResolveIssue(string selectedProject, string reference)
    {
        // A qualified reference needs no selected project. Only unqualified references require
        // one.
        if (GitLabSettings.TryParseQualifiedIssueReference(reference, out var project, out var issue)) return (project, issue);
        var selected = RequireProject(selectedProject);
        // Passing project 0 makes any qualified form yield null. Qualified forms were already
        // handled above, so only "5" or "#5" style input succeeds.
        var unqualified = MatchIssueReference(0, reference) ?? throw GitLabApiException.ForConfiguration("InvalidIssueId");
        return (selected, unqualified);
    }

    /// <summary>
    /// With project 12: "12#5" gives 5, "13#5" gives null, and " #7 " gives 7 after trimming and
    /// dropping the leading '#'.
    /// </summary>
    private static int? MatchIssueReference(int project, string reference)
    {
        if (GitLabSettings.TryParseQualifiedIssueReference(reference, out var qualifiedProject, out var issue))
            return qualifiedProject == project ? issue : null;
        var value = reference.AsSpan().Trim();
        if (value.StartsWith("#", StringComparison.Ordinal)) value = value[1..];
        return GitLabSettings.TryParseId(value, out issue) ? issue : null;
    }

    private static string IssuePath(int project, int iid) => FormattableString.Invariant($"{ProjectPath(project)}/issues/{iid}");
    private static void ValidateIssueProject(JObject row, int project) { if (Number(row, "project_id") != project) throw GitLabApiException.InvalidResponse(); }
    private static void ValidateIssue(JObject row, int project, int iid) { ValidateIssueProject(row, project); if (Number(row, "iid") != iid) throw GitLabApiException.InvalidResponse(); }

    private static DorbevanIssue ToIssue(Transport client, int project, JObject row, bool includeAttachments)
    {
        // Every listed or fetched row must belong to the requested project.
        ValidateIssueProject(row, project);
        var iid = Number(row, "iid");
        var description = Text(row, "description");
        return new()
        {
            IssueID = iid.ToString(CultureInfo.InvariantCulture),
            AlternativeIssueID = Reference(project, iid),
            Summary = Text(row, "title"),
            Description = description,
            Type = Text(row, "issue_type"),
            State = Text(row, "state"),
            UpdatedUtc = DateTimeOffset.TryParse(Text(row, "updated_at"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var updated) ? updated : null,
            Attachments = includeAttachments ? FetchAttachments(client, project, iid, description) : [],
            Fields =
            [
                new() { ID = "labels", Name = "labels", Value = JoinValues(row["labels"]?.Select(label => label.Value<string>())) },
                new() { ID = "assignee_ids", Name = "assignee_ids", Value = JoinValues(row["assignees"]?.OfType<JObject>().Select(user => Text(user, "username"))) },
                new() { ID = "milestone_id", Name = "milestone_id", Value = Text(row["milestone"] as JObject, "title") }
            ]
        };
    }

    /// <summary>
    /// Empty entries are skipped, e.g. ["bug", "", "ui"] gives "bug, ui".
    /// </summary>
    private static string JoinValues(IEnumerable<string> values) => values is null ? null : string.Join(", ", values.Where(value => !string.IsNullOrEmpty(value)));

    private void SetIssueFields(JObject target, Dictionary<string, string> supplied)
    {
        var labels = SettingValue("labels", supplied);
        // Labels are sent by name as one comma-separated string.
        if (labels is not null) target["labels"] = string.Join(',', ListValues(labels));
        var milestone = SettingValue("milestone_id", supplied);
        if (milestone is not null) target["milestone_id"] = ParseFieldId(BugTrackerHelper.CleanupValue(milestone));
        // assignee_ids takes precedence over assignee_id when both resolve to a value.
        var assignee = SettingValue("assignee_ids", supplied) ?? SettingValue("assignee_id", supplied);
        if (assignee is null) return;
        // For example, "4;9;4" gives [4,9], sent as an assignee_ids array. A single distinct ID is
        // sent as scalar assignee_id. A non-numeric ID throws InvalidRequest.
        var ids = ListValues(assignee).Select(ParseFieldId).Distinct().ToArray();
        if (ids.Length == 1) target["assignee_id"] = ids[0];
        else if (ids.Length > 1) target["assignee_ids"] = new JArray(ids);
    }

    private string SettingValue(string key, Dictionary<string, string> supplied)
    {
        // A key present in supplied wins even when blank. The blank value then becomes null, so it
        // suppresses the settings default instead of falling back to it.
        var value = (supplied != null ? CollectionExtensions.GetValueOrDefault(supplied, key) : null) ?? settings.AdvancedSettings?.GetValueOrDefault(key);
        return string.IsNullOrWhiteSpace(value) ? null : value;
    }

    /// <summary>
    /// A semicolon anywhere makes ';' the separator, otherwise ','. For example, "a,b;c" splits
    /// into "a,b" and "c". Empty parts are removed before and after cleanup.
    /// </summary>
    private static IEnumerable<string> ListValues(string value) =>
        value.Split(value.Contains(';') ? ';' : ',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            .Select(BugTrackerHelper.CleanupValue)
            .Where(part => part.Length > 0);

    private static int ParseFieldId(string value) =>
        GitLabSettings.TryParseId(value.AsSpan(), out var id) ? id : throw GitLabApiException.ForConfiguration("InvalidRequest");

    /// <summary>
    /// Carriage returns are removed first so each line ends in "\n" for the multiline anchors.
    /// Lines starting with optional indentation and "/word" have the slash escaped so GitLab does
    /// not run them as quick actions, e.g. "  /close" becomes "  \/close". "/path/to" is left alone
    /// because '/' is not a space, tab or line end.
    /// </summary>
    private static string AsMarkdown(string value) => QuickActionLines().Replace(IssueMarkdown.Convert(value).Replace("\r", ""), "${indent}\\/${command}");

    [GeneratedRegex(@"^(?<indent>[ \t]*)/(?<command>[a-zA-Z][a-zA-Z0-9_]*(?:[ \t]|$))", RegexOptions.Multiline | RegexOptions.NonBacktracking)]
    private static partial Regex QuickActionLines();

    /// <summary>POST issue note; optional text and uploaded references are combined in one note.</summary>
    public NoteAddResult AddNote(NoteAddInformation information)
    {
        var project = RequireProject(information.ProjectID);
        var iid = RequireIssue(information.BugID);
        using var client = OpenTransport();
        // The issue is fetched and validated before any upload or note, so nothing is posted to a
        // missing or mismatched issue.
        ValidateIssue(client.GetObject(IssuePath(project, iid)), project, iid);
        // Uploads happen before the empty check, so with no note text and no attachments the call
        // fails without any writes.
        string[] parts = [AsMarkdown(information.Note ?? ""), UploadLinks(client, project, information.Attachments)];
        var body = string.Join("\n\n", parts.Where(section => !string.IsNullOrWhiteSpace(section)));
        if (body.Length == 0) throw GitLabApiException.ForConfiguration("InvalidRequest");
        var created = client.PostObject(NotesPath(project, iid), new JObject { ["body"] = body });
        var noteID = NoteNumber(created);
        // Note IDs are parsed as long. One above int.MaxValue is reported as 0.
        return new() { IssueID = iid, AlternativeIssueID = Reference(project, iid), NoteID = noteID <= int.MaxValue ? (int)noteID : 0 };
    }

    /// <summary>GET issue then paginated notes; system notes are not returned as user comments.</summary>
    public NotesQueryResult GetNotesForIssue(NotesQueryInformation information)
    {
        var project = RequireProject(information.ProjectID);
        var iid = RequireIssue(information.BugID);
        using var client = OpenTransport();
        // Fails with Rejected(404) for a missing issue instead of returning an empty list.
        ValidateIssue(client.GetObject(IssuePath(project, iid)), project, iid);
        return new() { Notes = ReadNotes(client, project, iid).Select(row => ToNote(row, iid)).ToArray() };
    }

    private static DorbevanNote ToNote(JObject row, int iid)
    {
        var author = row["author"] as JObject;
        // An unparseable created_at leaves the default DateTimeOffset in date. A missing author
        // gives null reporter fields because Text accepts a null row.
        DateTimeOffset.TryParse(Text(row, "created_at"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date);
        return new()
        {
            BugID = iid,
            NoteID = NoteNumber(row).ToString(CultureInfo.InvariantCulture),
            NoteText = Text(row, "body"),
            Date = date.UtcDateTime,
            ReporterName = Text(author, "username"), ReporterRealName = Text(author, "name"), ReporterEMail = Text(author, "public_email")
        };
    }

    /// <summary>
    /// NumberStyles.None accepts only plain digits, so signs, spaces and zero all throw
    /// InvalidResponse.
    /// </summary>
    private static long NoteNumber(JObject row) => long.TryParse(Text(row, "id"), NumberStyles.None, CultureInfo.InvariantCulture, out var id) && id > 0 ? id : throw GitLabApiException.InvalidResponse();
    private static string NotesPath(int project, int iid) => IssuePath(project, iid) + "/notes";
    /// <summary>
    /// Only notes flagged system=true are excluded. A missing or false flag is kept.
    /// </summary>
    private static IEnumerable<JObject> ReadNotes(Transport client, int project, int iid) => client.List(NotesPath(project, iid)).Where(row => row.Value<bool?>("system") != true);

    private static string UploadLinks(Transport client, int project, DorbevanAttachment[] attachments)
    {
        if (attachments is null || attachments.Length == 0) return string.Empty;
        if (attachments.Length > MaxAttachments) throw GitLabApiException.ForConfiguration("TooManyAttachments");
        var links = new List<string>(attachments.Length);
        foreach (var file in attachments)
        {
            // A null content is uploaded as an empty file. The size check is per file, not
            // cumulative.
            var bytes = file.FileContent ?? [];
            if (bytes.Length > MaxAttachmentBytes) throw GitLabApiException.Rejected(HttpStatusCode.RequestEntityTooLarge);
            var name = SafeFileName(file.FileName);
            var uploaded = client.Upload(ProjectPath(project) + "/uploads", name, bytes);
            // The upload reference is taken from url, then full_path, then the first link in the
            // markdown text. The link is rebuilt in the canonical "/uploads/{secret}/{escaped
            // name}" form instead of reusing the returned markdown.
            var reference = ParseUpload(client, project, Text(uploaded, "url")) ?? ParseUpload(client, project, Text(uploaded, "full_path")) ?? FindUploads(client, project, Text(uploaded, "markdown")).FirstOrDefault()
                ?? throw GitLabApiException.InvalidResponse();
            links.Add(FormattableString.Invariant($"[{IssueMarkdown.EscapeLinkLabel(name)}](/uploads/{reference.Secret}/{Uri.EscapeDataString(reference.FileName)})"));
        }
        return string.Join("\n", links);
    }

    private static DorbevanAttachment[] FetchAttachments(Transport client, int project, int iid, string description)
    {
        // Collects links from the description first, then from each user note. Distinct relies on
        // record equality of secret and name. Taking MaxAttachments + 1 detects an overflow
        // without reading further notes.
        var references = FindUploads(client, project, description).Concat(ReadNotes(client, project, iid).SelectMany(row => FindUploads(client, project, Text(row, "body")))).Distinct().Take(MaxAttachments + 1).ToArray();
        if (references.Length > MaxAttachments) throw GitLabApiException.ForConfiguration("TooManyAttachments");
        var result = new List<DorbevanAttachment>(references.Length);
        long totalBytes = 0;
        foreach (var reference in references)
        {
            var bytes = client.Download($"{ProjectPath(project)}/uploads/{reference.Secret}/{Uri.EscapeDataString(reference.FileName)}");
            totalBytes += bytes.Length;
            // The limit applies to the running total across all downloads, not to each file.
            if (totalBytes > MaxAttachmentBytes) throw GitLabApiException.Rejected(HttpStatusCode.RequestEntityTooLarge);
            result.Add(new() { FileName = SafeFileName(reference.FileName), FileContent = bytes });
        }
        return result.ToArray();
    }

    /// <summary>
    /// Lazily yields upload references from every Markdown link target in body, skipping links that
    /// are not uploads.
    /// </summary>
    private static IEnumerable<UploadReference> FindUploads(Transport client, int project, string body)
    {
        if (string.IsNullOrEmpty(body)) yield break;
        foreach (Match match in MarkdownLinks().Matches(body))
            if (ParseUpload(client, project, match.Groups["url"].Value) is { } reference)
                yield return reference;
    }

    private static UploadReference ParseUpload(Transport client, int project, string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        var path = client.GetUploadPath(url);
        if (path is null) return null;
        // Strips the "/-/project/{id}" prefix only when it names this same project. Another
        // project's prefix leaves four-plus parts and is rejected below.
        var projectUploadPath = FormattableString.Invariant($"/-/project/{project}");
        if (path.StartsWith(projectUploadPath + "/", StringComparison.Ordinal))
            path = path[projectUploadPath.Length..];
        var parts = path.Split('/');
        // Splitting "/uploads/{secret}/{name}" gives exactly ["", "uploads", secret, name]. The
        // secret must be 32 hex characters.
        if (parts.Length != 4 || parts[0] != "" || parts[1] != "uploads" || parts[2].Length != MaxAttachments || !parts[2].All(char.IsAsciiHexDigit)) return null;
        var fileName = Uri.UnescapeDataString(parts[3]);
        // '%' is rejected after unescaping, so double-encoded names are refused, along with dot
        // names, slashes and control characters.
        if (fileName.Length == 0 || fileName is "." or ".." || fileName.Any(character => char.IsControl(character) || character is '/' or '\\' or '%')) return null;
        return new(parts[2], fileName);
    }

    private static string SafeFileName(string value)
    {
        // Backslashes become '/' so Path.GetFileName drops directories on any platform, e.g.
        // "C:\tmp\a?.txt" gives "a?.txt", then "a_.txt" below.
        var name = Path.GetFileName(value?.Replace('\\', '/'));
        // Null, blank, "." and ".." names become "attachment". Control characters and the listed
        // reserved characters become '_'.
        return string.IsNullOrWhiteSpace(name) || name is "." or ".." ? "attachment" : new string(name.Select(character => char.IsControl(character) || character is '"' or '*' or ':' or '<' or '>' or '?' or '|' ? '_' : character).ToArray());
    }

    /// <summary>
    /// Captures the target of "](url)" or "](&lt;url&gt;)". The target stops at whitespace, angle
    /// brackets or ')'.
    /// </summary>
    [GeneratedRegex(@"\]\(<?(?<url>[^\s<>\)]+)>?\)", RegexOptions.NonBacktracking)]
    private static partial Regex MarkdownLinks();

    private Transport OpenTransport()
    {
        // Checks the base address first, then the token, so a bad URL is reported even when the
        // token is also missing.
        if (!GitLabSettings.TryGetBaseAddress(settings.WebServiceUrl, out var root)) throw GitLabApiException.ForConfiguration("InvalidUrl");
        var token = settings.TokenString?.Trim();
        // The token is trimmed and must be non-blank and free of control characters before it goes
        // into a header.
        if (string.IsNullOrWhiteSpace(token) || token.Any(char.IsControl)) throw GitLabApiException.ForConfiguration("MissingToken");
        return new(root, token, settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke());
    }

    /// <summary>
    /// Value equality on both members is what lets Distinct remove repeated links.
    /// </summary>
    private sealed record UploadReference(string Secret, string FileName);

    private sealed partial class Transport(Uri root, string token, System.Net.IWebProxy proxy) : IDisposable
    {
        /// <summary>
        /// Shared by all transports without a proxy and never disposed. A proxied transport gets
        /// its own client, which Dispose releases.
        /// </summary>
        private static readonly HttpClient DefaultClient = CreateClient(null);
        private readonly HttpClient customClient = proxy is null ? null : CreateClient(proxy);

        private static HttpClient CreateClient(System.Net.IWebProxy configuredProxy)
        {
            var handler = new SocketsHttpHandler
            {
                Proxy = configuredProxy,
                AllowAutoRedirect = false,
                UseCookies = false,
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),
                ConnectTimeout = TimeSpan.FromSeconds(10)
            };
            // 30 seconds covers the whole request. The buffer cap applies to JSON replies and
            // downloads alike.
            return new(handler) { Timeout = TimeSpan.FromSeconds(30), MaxResponseContentBufferSize = MaxAttachmentBytes };
        }

        internal JObject GetObject(string path)
        {
            using var response = Send(HttpMethod.Get, path);
            return Read<JObject>(response);
        }

        internal JObject GetObjectIfExists(string path)
        {
            using var response = Send(HttpMethod.Get, path, allowMissing: true);
            // Send passes a 404 through only because allowMissing is set.
            return response.StatusCode == HttpStatusCode.NotFound ? null : Read<JObject>(response);
        }

        internal JObject PostObject(string path, JObject data)
        {
            // The body is sent as compact UTF-8 JSON.
            using var content = new StringContent(data.ToString(Formatting.None), Encoding.UTF8, "application/json");
            using var response = Send(HttpMethod.Post, path, data: content);
            return Read<JObject>(response);
        }

        internal JObject Upload(string path, string name, byte[] bytes)
        {
            using var content = new MultipartFormDataContent();
            // The form field is named "file" and carries the already sanitized file name.
            content.Add(new ByteArrayContent(bytes), "file", name);
            using var response = Send(HttpMethod.Post, path, data: content);
            return Read<JObject>(response);
        }

        internal byte[] Download(string path)
        {
            using var response = Send(HttpMethod.Get, path);
            // Blocks on the async read, like every call in this class.
            return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Lazy iterator. Each page request is sent only when enumeration reaches it, and each
        /// response is disposed after its rows are yielded.
        /// </summary>
        internal IEnumerable<JObject> List(string path, string query = "")
        {
            for (var page = 1; page <= MaxPages; page++)
            {
                // Paging parameters come first, and the caller's query is appended after them.
                var paging = FormattableString.Invariant($"per_page={PageSize}&page={page}");
                if (query.Length > 0) paging += "&" + query;
                using var response = Send(HttpMethod.Get, path, paging);
                var rows = Read<JArray>(response);
                // More rows than requested means the server ignored per_page.
                if (rows.Count > PageSize) throw GitLabApiException.InvalidResponse();
                foreach (var item in rows)
                    yield return item as JObject ?? throw GitLabApiException.InvalidResponse();
                if (!HasNextPage(response, rows.Count, page)) yield break;
            }
            // Reached only when page 50 still reports a next page.
            throw GitLabApiException.ForConfiguration("ListLimit");
        }

        /// <summary>
        /// Prefers X-Next-Page, where empty means the last page. On page 3, "4" continues and "6"
        /// throws. Without that header, a Link header with rel="next" decides. Without either, only
        /// a full page of 100 rows continues.
        /// </summary>
        private static bool HasNextPage(HttpResponseMessage response, int rowCount, int current)
        {
            if (response.Headers.TryGetValues("X-Next-Page", out var values))
            {
                var next = values.FirstOrDefault();
                if (string.IsNullOrWhiteSpace(next)) return false;
                if (!int.TryParse(next, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed) || parsed != current + 1) throw GitLabApiException.InvalidResponse();
                return true;
            }
            return response.Headers.TryGetValues("Link", out var links) ? links.Any(link => link.Contains("rel=\"next\"", StringComparison.OrdinalIgnoreCase)) : rowCount == PageSize;
        }

        internal string ProjectWebUrl(string namespacePath)
        {
            if (string.IsNullOrWhiteSpace(namespacePath)) return null;
            var segments = namespacePath.Split('/');
            // Needs at least two segments, each containing only ASCII letters, digits, '-', '.' or
            // '_' and not "." or "..". Otherwise null is returned.
            if (segments.Length < 2 || segments.Any(segment => segment.Length == 0 || segment is "." or ".." || !segment.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '.' or '_'))) return null;
            // Each segment is escaped and the result is resolved relative to root.
            return new Uri(root, string.Join('/', segments.Select(Uri.EscapeDataString))).AbsoluteUri;
        }

        internal string GetUploadPath(string url)
        {
            // Relative form: a single leading slash and no query or fragment. "/uploads/..." is
            // returned as is. Otherwise the root's path prefix is stripped, e.g. root path
            // "/gitlab/" turns "/gitlab/-/project/12/uploads/x/f" into
            // "/-/project/12/uploads/x/f".
            if (url.StartsWith('/') && !url.StartsWith("//", StringComparison.Ordinal) && !url.Contains('?') && !url.Contains('#'))
            {
                if (url.StartsWith("/uploads/", StringComparison.Ordinal)) return url;
                var baseUrlPath = root.AbsolutePath.TrimEnd('/');
                return url.StartsWith(baseUrlPath + "/", StringComparison.Ordinal) ? url[baseUrlPath.Length..] : null;
            }
            // An absolute URL must match root's scheme and authority (ignoring case), have no user
            // info, query or fragment, and lie under root's path.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var candidate) || candidate.Scheme != root.Scheme || candidate.UserInfo.Length != 0 || candidate.Query.Length != 0 || candidate.Fragment.Length != 0 || !string.Equals(candidate.Authority, root.Authority, StringComparison.OrdinalIgnoreCase) || !candidate.AbsolutePath.StartsWith(root.AbsolutePath, StringComparison.Ordinal)) return null;
            return "/" + candidate.AbsolutePath[root.AbsolutePath.Length..];
        }

        private HttpResponseMessage Send(HttpMethod method, string path, string query = "", HttpContent data = null, bool allowMissing = false)
        {
            // Every path is resolved under "api/v4/" relative to root, with the query appended
            // only when non-empty.
            var url = new Uri(root, "api/v4/" + path + (query.Length == 0 ? "" : "?" + query));
            using var request = new HttpRequestMessage(method, url) { Content = data };
            request.Headers.Add("PRIVATE-TOKEN", token);
            try
            {
                var response = (customClient ?? DefaultClient).SendAsync(request).GetAwaiter().GetResult();
                // The returned response is owned and disposed by the caller. Failed responses are
                // disposed here before throwing.
                if (response.IsSuccessStatusCode || (allowMissing && response.StatusCode == HttpStatusCode.NotFound)) return response;
                var status = response.StatusCode;
                response.Dispose();
                throw GitLabApiException.Rejected(status);
            }
            catch (HttpRequestException exception) when (exception is not GitLabApiException)
            {
                throw GitLabApiException.ConnectionFailed(new IOException(exception.HttpRequestError.ToString()));
            }
            catch (OperationCanceledException exception)
            {
                throw GitLabApiException.ConnectionFailed(new TimeoutException(exception.GetType().Name));
            }
        }

        /// <summary>
        /// Disposes only the per-transport proxy client, never the shared one.
        /// </summary>
        public void Dispose() => customClient?.Dispose();
    }
}
