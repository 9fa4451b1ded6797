/*
 * Implements the bug-tracker interface against the Azure DevOps REST API. It lists projects, work
 * item types, field values and work items, creates work items, comments and attachments, and reads
 * them back. Each public method first resolves the project GUID from advanced settings, then opens
 * a Transport built from the configured URL, token and optional proxy, and makes blocking HTTP
 * calls whose JSON replies are mapped onto the Dorbevan result objects. Single work item reads go
 * through ReadIssue, which reports items from another project as NotFound. Listings page with
 * continuation tokens or by ascending id, and throw a ListLimit configuration error once MaxPages
 * pages are used up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerApi.Implementations.AzureDevOps;

/// <summary>
/// Holds no state of its own besides the settings. A method that needs the server opens its own
/// Transport and disposes it before it returns.
/// </summary>
internal sealed class AzureDevOpsApi : IBugTrackerApiImplementation
{
    /// <summary>
    /// Settings supplied at construction. WebServiceUrl, TokenString and the proxy protector feed
    /// OpenTransport, and AdvancedSettings is the fallback for per-call advanced settings.
    /// </summary>
    private BugTrackerApiSettings di;

    /// <summary>
    /// Serves as the $top page size of every listing and as the batch size for reading work items
    /// by id. With MaxPages this gives 100 × 50 = 5000, the same cap the explicit ListLimit checks
    /// use.
    /// </summary>
    private const int PageSize = 100;
    private const int MaxPages = 50;
    private const string ApiVersion = "7.1";
    /// <summary>
    /// The comments endpoints are called with this preview version, which is passed per call. Every
    /// other request uses ApiVersion.
    /// </summary>
    private const string CommentsApiVersion = "7.1-preview.4";
    /// <summary>
    /// 33554432 bytes is 32 MiB. It is the largest attachment Attach will upload, and also the
    /// HttpClient response buffer limit, so a larger response of any kind fails.
    /// </summary>
    private const int MaxAttachmentBytes = 33554432;
    /// <summary>
    /// Creating and updating work items takes JSON Patch bodies, so those requests are sent with
    /// this media type.
    /// </summary>
    private const string PatchMediaType = "application/json-patch+json";

    /// <summary>
    /// These fields are copied from advanced settings into new work items, advertised as supported
    /// setting names, and accepted as keys by GetListValues.
    /// </summary>
    private static readonly string[] EditableFields =
    [
        "System.AreaPath", "System.IterationPath", "Microsoft.VSTS.Common.Priority",
        "Microsoft.VSTS.Common.Severity", "System.AssignedTo", "System.Tags"
    ];

    public AzureDevOpsApi(BugTrackerApiSettings settings) => this.di = settings;

    /// <summary>
    /// The project id comes from the explicit argument first, then the instance settings, then the
    /// passed advanced settings. A non-null explicit id is used even when it is not a GUID, so
    /// "abc" parses to Guid.Empty and throws ProjectRequired. The result is the lowercase
    /// hyphenated "D" form, which is then placed directly into URL paths.
    /// </summary>
    private string ProjectPath(Dictionary<string, string>? advanced = null, string? explicitId = null)
    {
        _ = Guid.TryParse(explicitId ?? Read(this.di.AdvancedSettings, "AzureDevOps.ProjectId")
                              ?? Read(advanced, "AzureDevOps.ProjectId"), out Guid id);
        return id != Guid.Empty
            ? id.ToString("D")
            : throw AzureDevOpsApiException.ForConfiguration("ProjectRequired");
    }

    /// <summary>
    /// An explicit type wins. Otherwise the per-call setting, then the instance setting, then "Bug"
    /// is used. The value becomes a URL path segment, so an empty value, ".", or ".." is refused
    /// because it would act as path navigation rather than a type name.
    /// </summary>
    private string WorkItemType(Dictionary<string, string>? advanced, string? explicitType = null)
    {
        var value = string.IsNullOrWhiteSpace(explicitType)
            ? (this.Setting("AzureDevOps.WorkItemType", advanced) ?? "Bug")
            : BugTrackerHelper.CleanupValue(explicitType)!;
        return value is { Length: > 0 } and not "." and not ".."
            ? value
            : throw AzureDevOpsApiException.ForConfiguration("InvalidRequest");
    }

    /// <summary>
    /// Lookup order is the per-call dictionary first, then the instance settings.
    /// </summary>
    private string? Setting(string key, Dictionary<string, string>? advanced) =>
        Read(advanced, key) ?? Read(this.di.AdvancedSettings, key);

    /// <summary>
    /// Returns null when the dictionary is null, when the key is missing, or when the value is
    /// blank. Otherwise it returns the value passed through CleanupValue.
    /// </summary>
    private static string? Read(Dictionary<string, string>? values, string key) =>
        values?.TryGetValue(key, out string? value) == true && !string.IsNullOrWhiteSpace(value)
            ? BugTrackerHelper.CleanupValue(value)
            : null;

    /// <summary>
    /// Percent-encodes a value so that it stays a single path or query component.
    /// </summary>
    private static string Segment(string value) => Uri.EscapeDataString(value);

    /// <summary>
    /// Formats a positive id with the invariant culture. Zero or negative ids throw
    /// InvalidWorkItemId before any request is made.
    /// </summary>
    private static string ItemNumber(int id)
    {
        return id <= 0
            ? throw AzureDevOpsApiException.ForConfiguration("InvalidWorkItemId")
            : id.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// NumberStyles.None rejects signs, whitespace and separators. "42" gives 42, while "+42", "
    /// 42", "0" and "4,2" all throw InvalidWorkItemId.
    /// </summary>
    private static int ParseItemNumber(string value)
    {
        return int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out int id) && id > 0
            ? id
            : throw AzureDevOpsApiException.ForConfiguration("InvalidWorkItemId");
    }

    /// <summary>
    /// ProjectID is used only when it parses as a non-empty GUID. Otherwise the project comes from
    /// settings, and ReadProject confirms that the server returns the same id.
    /// </summary>
    public ProjectResult GetProject(ProjectInformation information)
    {
        string project = this.ProjectPath(information.AdvancedSettings,
            Guid.TryParse(information.ProjectID, out Guid id) && id != Guid.Empty ? information.ProjectID : null);
        using Transport client = this.OpenTransport();
        return new ProjectResult { Info = ReadProject(client, project) };
    }

    /// <summary>
    /// Pages are followed through the x-ms-continuationtoken header. A page without a token returns
    /// everything collected so far. A token that repeats the previous one, or more than 50 pages,
    /// ends in a ListLimit error.
    /// </summary>
    public ProjectsResult GetProjects(ProjectsInformation information)
    {
        using Transport client = this.OpenTransport();
        var projects = new List<DorbevanProject>();
        // An empty cursor means the first page, and CursorParameter then adds no token parameter.
        string cursor = "";
        for (int page = 0; page < MaxPages; page++)
        {
            (JObject data, string? next) = client.JsonPage(HttpMethod.Get, "_apis/projects",
                $"$top={PageSize}{CursorParameter(cursor)}");
            projects.AddRange(Items(data, "value").Select(ToProject));
            if (string.IsNullOrWhiteSpace(next)) return new ProjectsResult { Infos = [.. projects] };
            if (next == cursor) break;
            cursor = next;
        }
        throw AzureDevOpsApiException.ForConfiguration("ListLimit");
    }

    /// <summary>
    /// Issue types are loaded only when the caller asks for them. That requires a configured
    /// project and one server call.
    /// </summary>
    public CapabilitiesResult GetCapabilities(CapabilitiesInformation information) => new()
    {
        AcceptsHtmlInput = true,
        CanGetIssuesByIDs = true,
        CanGetIssuesByType = true,
        CanGetIssuesSearchString = true,
        IssueTypes = information.WantIssueTypes ? LoadIssueTypes(information.AdvancedSettings) : null,
        SupportedAdvancedSettingsNames = ["AzureDevOps.ProjectId", "AzureDevOps.WorkItemType", .. EditableFields]
    };

    /// <summary>
    /// Dispatches on the setting key. Project, work item type and state keys get dedicated queries,
    /// area and iteration paths come from classification trees, and other editable or custom fields
    /// return the allowed values of that field on the configured work item type.
    /// </summary>
    public FieldListValuesResult GetListValues(FieldListValuesInformation information)
    {
        string key = information.SettingKey;
        // Lists every reachable project through GetProjects with default paging, so it can also
        // throw ListLimit.
        if (key == "AzureDevOps.ProjectId")
            return new FieldListValuesResult
                { Values = this.GetProjects(new ProjectsInformation()).Infos?.Select(p => new DorbevanListItem { Name = p.Name, Value = p.Value }).ToArray() };
        if (key == "AzureDevOps.WorkItemType")
            return new FieldListValuesResult { Values = LoadIssueTypes(information.AdvancedSettings) };
        // States belong to the configured work item type, so both the project and the type must
        // resolve.
        if (key == "System.State")
        {
            string project = this.ProjectPath(information.AdvancedSettings);
            string type = this.WorkItemType(information.AdvancedSettings);
            using Transport client = this.OpenTransport();
            return new FieldListValuesResult
            {
                Values = Items(client.Json(HttpMethod.Get,
                        $"{project}/_apis/wit/workitemtypes/{Segment(type)}/states"), "value")
                    .Select(row => ToListItem(Text(row, "name"))).OfType<DorbevanListItem>().ToArray()
            };
        }
        // A null key, or a key that is neither an editable field nor a custom field, gets a null
        // result instead of a request.
        if (key is null || (!EditableFields.Contains(key) && !IsCustomField(key)))
            return null;
        // Tags are free text, so no value list is offered.
        if (key == "System.Tags") return null;
        string projectPath = this.ProjectPath(information.AdvancedSettings);
        using Transport transport = this.OpenTransport();
        if (key is "System.AreaPath" or "System.IterationPath")
        {
            string scope = key == "System.AreaPath" ? "areas" : "iterations";
            // $depth=10 bounds how far down the tree the server expands. ClassificationValues then
            // flattens whatever arrives.
            JObject data = transport.Json(HttpMethod.Get, $"{projectPath}/_apis/wit/classificationnodes/{scope}", "$depth=10");
            return new FieldListValuesResult { Values = ClassificationValues(data) };
        }
        string workItemType = this.WorkItemType(information.AdvancedSettings);
        // The field is matched case-insensitively by reference name among the type's fields, with
        // allowed values expanded. A missing field, or one without an allowedValues array, returns
        // null.
        if (ReadTypeFields(transport, projectPath, workItemType).FirstOrDefault(row =>
                    string.Equals(Text(row, "referenceName"), key, StringComparison.OrdinalIgnoreCase))?["allowedValues"]
                is not JArray values)
            return null;
        // Identity entries arrive as objects and use uniqueName, falling back to displayName.
        // Blank entries become null in ToListItem and are dropped by OfType.
        return new FieldListValuesResult
        {
            Values = values.Select(value => ToListItem(value.Type == JTokenType.Object
                ? Text((JObject?)value, "uniqueName") ?? Text((JObject?)value, "displayName")
                : value.ToString())).OfType<DorbevanListItem>().ToArray()
        };
    }

    /// <summary>
    /// Offers project fields that are not read-only, that pass IsCustomField, and that also appear
    /// on the configured work item type. This takes two requests: project fields and type fields.
    /// </summary>
    public CustomFieldsResult GetCustomFields(CustomFieldsInformation information)
    {
        string project = this.ProjectPath(information.AdvancedSettings);
        string type = this.WorkItemType(information.AdvancedSettings);
        using Transport client = this.OpenTransport();
        HashSet<string?> available = ReadTypeFields(client, project, type).Select(row => Text(row, "referenceName"))
            .ToHashSet();
        IEnumerable<JObject> editable = ReadFields(client, project).Where(row =>
            row.Value<bool?>("readOnly") != true && IsCustomField(Text(row, "referenceName")) &&
            available.Contains(Text(row, "referenceName")));
        return new CustomFieldsResult
        {
            Fields = editable.Select(row => new DorbevanCustomField
            {
                Name = Text(row, "name")!, Value = Text(row, "referenceName")!, Type = Text(row, "type")
            }).ToArray()
        };
    }

    /// <summary>
    /// Disabled work item types are left out. Blank names are dropped through ToListItem.
    /// </summary>
    private DorbevanListItem[] LoadIssueTypes(Dictionary<string, string>? advanced)
    {
        string project = this.ProjectPath(advanced);
        using Transport client = this.OpenTransport();
        return Items(client.Json(HttpMethod.Get, $"{project}/_apis/wit/workitemtypes"), "value")
            .Where(row => row.Value<bool?>("isDisabled") != true)
            .Select(row => ToListItem(Text(row, "name"))).OfType<DorbevanListItem>().ToArray();
    }

    /// <summary>
    /// Walks the tree depth-first and names each node by its backslash-joined path, root included.
    /// A root "Proj" with child "Web" yields "Proj" and then "Proj\Web". A node without a name
    /// throws InvalidResponse.
    /// </summary>
    private static DorbevanListItem[] ClassificationValues(JObject root)
    {
        var values = new List<DorbevanListItem>();
        void AddChildren(JObject node, string parent)
        {
            string? name = Text(node, "name");
            if (string.IsNullOrWhiteSpace(name))
                throw AzureDevOpsApiException.InvalidResponse(null);
            string value = parent.Length is 0 ? name : $"{parent}\\{name}";
            // The check runs before each add, so the 5001st node throws ListLimit.
            if (values.Count == 5000) throw AzureDevOpsApiException.ForConfiguration("ListLimit");
            values.Add(new DorbevanListItem { Name = value, Value = value });
            // Leaf nodes carry no children array, and the walk stops there.
            if (node["children"] is not JArray children) return;
            foreach (JObject child in children.OfType<JObject>()) AddChildren(child, value);
        }
        AddChildren(root, "");
        return [.. values];
    }

    /// <summary>
    /// Fetches the project by GUID and requires the returned id to equal the requested one,
    /// ignoring case. The returned name is what MatchesProject compares work items against.
    /// </summary>
    private static DorbevanProject ReadProject(Transport client, string project)
    {
        DorbevanProject result = ToProject(client.Json(HttpMethod.Get, $"_apis/projects/{project}"));
        return string.Equals(result.Value, project, StringComparison.OrdinalIgnoreCase)
            ? result
            : throw AzureDevOpsApiException.InvalidResponse(null);
    }

    /// <summary>
    /// Requires a non-empty GUID id and a non-blank name, and otherwise throws InvalidResponse.
    /// Value is re-formatted in the "D" form so that comparisons with ProjectPath results line up.
    /// </summary>
    private static DorbevanProject ToProject(JObject row)
    {
        string? name = Text(row, "name");
        return !Guid.TryParse(Text(row, "id"), out Guid id) || id == Guid.Empty || string.IsNullOrWhiteSpace(name)
            ? throw AzureDevOpsApiException.InvalidResponse(null)
            : new DorbevanProject { Name = name, Value = id.ToString("D") };
    }

    private static IEnumerable<JObject> ReadFields(Transport client, string project) =>
        Items(client.Json(HttpMethod.Get, $"{project}/_apis/wit/fields"), "value");

    private static IEnumerable<JObject> ReadTypeFields(Transport client, string project, string type) =>
        Items(client.Json(HttpMethod.Get, $"{project}/_apis/wit/workitemtypes/{Segment(type)}/fields",
            "$expand=AllowedValues"), "value");

    private static DorbevanListItem? ToListItem(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : new DorbevanListItem { Name = value, Value = value };

    /// <summary>
    /// A custom field needs a dot, must not start with System., Microsoft. or AzureDevOps., and may
    /// use only ASCII letters, digits, '-', '.' and '_'. "Custom.Risk" passes. "System.Title",
    /// "Risk" (no dot) and "Custom.Risk Level" (space) fail. Passing keys are written unescaped
    /// into /fields/ patch paths.
    /// </summary>
    private static bool IsCustomField(string? key) =>
        !string.IsNullOrEmpty(key) &&
        key.Contains('.') &&
        !key.StartsWith("System.", StringComparison.OrdinalIgnoreCase) &&
        !key.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase) &&
        !key.StartsWith("AzureDevOps.", StringComparison.OrdinalIgnoreCase) &&
        key.All(ch => char.IsAsciiLetterOrDigit(ch) || ch is '-' or '.' or '_');

    /// <summary>
    /// Escapes the token and appends it as continuationToken. An empty cursor adds nothing.
    /// </summary>
    private static string CursorParameter(string cursor) =>
        cursor.Length == 0 ? "" : $"&continuationToken={Segment(cursor)}";

    /// <summary>
    /// A missing or non-array key throws InvalidResponse. Array elements that are not objects are
    /// skipped silently.
    /// </summary>
    private static IEnumerable<JObject> Items(JObject data, string key = "value") =>
        data[key] is JArray values
            ? values.OfType<JObject>()
            : throw AzureDevOpsApiException.InvalidResponse(null);

    /// <summary>
    /// Scalar values are returned as invariant-culture strings. A missing property, a JSON null, an
    /// object or an array all give null.
    /// </summary>
    private static string? Text(JObject? row, string field) =>
        row?[field] is JValue value && value.Type != JTokenType.Null
            ? value.ToString(CultureInfo.InvariantCulture)
            : null;

    /// <summary>
    /// Accepts only positive integers written without sign or whitespace. Anything else is treated
    /// as a malformed server reply.
    /// </summary>
    private static int Number(JObject row, string field)
    {
        return int.TryParse(Text(row, field), NumberStyles.None, CultureInfo.InvariantCulture, out int value) && value > 0
            ? value
            : throw AzureDevOpsApiException.InvalidResponse(null);
    }

    /// <summary>
    /// Explicit IDs are parsed and de-duplicated; otherwise a WIQL search supplies them. Ids are
    /// read in batches of 100 with errorPolicy=omit, so ids that do not exist are skipped instead
    /// of failing the batch. Every returned item is filtered again by project name and by the
    /// request's filters, and this applies to explicit IDs too.
    /// </summary>
    public IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information)
    {
        string project = this.ProjectPath();
        using Transport client = this.OpenTransport();
        string projectName = ReadProject(client, project).Name;
        int[] ids = information.IssueIDs is { Length: > 0 }
            ? information.IssueIDs.Select(ParseItemNumber).Distinct().ToArray()
            : Search(client, project, information);
        // More than 5000 ids are refused before any batch is fetched.
        if (ids.Length > 5000) throw AzureDevOpsApiException.ForConfiguration("ListLimit");
        var result = new List<DorbevanIssue>();
        foreach (int[] chunk in ids.Chunk(PageSize))
        {
            string query = $"ids={string.Join(',', chunk.Select(ItemNumber))}&errorPolicy=omit";
            string expansion = Expansion(information.IncludeAttachments);
            if (expansion.Length != 0) query += $"&{expansion}";
            // Each batch is one GET. When attachments are requested, ToIssue adds one download per
            // attached file.
            JObject data = client.Json(HttpMethod.Get, $"{project}/_apis/wit/workitems", query);
            result.AddRange(Items(data, "value").Where(row => MatchesProject(row, projectName))
                .Where(row => MatchesFilters(row, information))
                .Select(row => ToIssue(client, project, row, information.IncludeAttachments)));
        }
        return new IssuesForProjectResult { Issues = [.. result] };
    }

    /// <summary>
    /// Each query asks for ids greater than the last one seen, in ascending order, 100 at a time.
    /// If a page ends at 812, the next query uses [System.Id] &gt; 812. A final page of exactly 100
    /// ids leads to one more query that returns none.
    /// </summary>
    private static int[] Search(Transport client, string project, IssuesForProjectInformation filters)
    {
        var ids = new List<int>();
        int lastID = 0;
        // Keyset pagination on System.Id
        for (int page = 0; page < MaxPages; page++)
        {
            // @project is resolved by the server from the project in the request path, and the
            // filters below are added as escaped WIQL string literals.
            string query =
                $"SELECT [System.Id] FROM WorkItems WHERE [System.TeamProject] = @project AND [System.Id] > {lastID.ToString(CultureInfo.InvariantCulture)}";
            if (!string.IsNullOrWhiteSpace(filters.SearchText))
                query +=
                    $" AND [System.Title] CONTAINS {WiqlString(filters.SearchText.Trim())}";
            if (!string.IsNullOrWhiteSpace(filters.IssueType))
                query +=
                    $" AND [System.WorkItemType] = {WiqlString(filters.IssueType.Trim())}";
            if (!string.IsNullOrWhiteSpace(filters.IterationPath))
                query +=
                    $" AND [System.IterationPath] = {WiqlString(filters.IterationPath.Trim())}";
            if (!string.IsNullOrWhiteSpace(filters.Label))
                query +=
                    $" AND [System.Tags] CONTAINS {WiqlString(filters.Label.Trim())}";
            query += " ORDER BY [System.Id] ASC";
            int[] pageIds = Items(client.Json(HttpMethod.Post, $"{project}/_apis/wit/wiql",
                        $"$top={PageSize}", new JObject { ["query"] = query }), "workItems")
                .Select(row => Number(row, "id")).ToArray();
            foreach (int id in pageIds)
            {
                // Ids must arrive strictly ascending. A repeated or out-of-order id would break
                // the keyset cursor, so it throws InvalidResponse instead.
                if (id <= lastID)
                    throw AzureDevOpsApiException.InvalidResponse(null);
                ids.Add(id);
                lastID = id;
            }
            // A short page means the search is exhausted. Only full pages continue the loop.
            if (pageIds.Length < PageSize) return [.. ids];
        }
        throw AzureDevOpsApiException.ForConfiguration("ListLimit");
    }

    /// <summary>
    /// Repeats the filters on the fetched fields. Type and iteration must match exactly, ignoring
    /// case. The title must contain the search text. The label must equal one whole tag after
    /// splitting on ';' and trimming, so the tags "ui; Backend" match the label "backend" but not
    /// "back".
    /// </summary>
    private static bool MatchesFilters(JObject row, IssuesForProjectInformation information)
    {
        JObject? fields = row["fields"] as JObject;
        return (string.IsNullOrWhiteSpace(information.IssueType) ||
                string.Equals(Text(fields, "System.WorkItemType"), information.IssueType.Trim(),
                    StringComparison.OrdinalIgnoreCase)) &&
               (string.IsNullOrWhiteSpace(information.SearchText) ||
                (Text(fields, "System.Title")?.Contains(information.SearchText.Trim(),
                    StringComparison.OrdinalIgnoreCase) ?? false)) &&
               (string.IsNullOrWhiteSpace(information.IterationPath) ||
                string.Equals(Text(fields, "System.IterationPath"), information.IterationPath.Trim(),
                    StringComparison.OrdinalIgnoreCase)) &&
               (string.IsNullOrWhiteSpace(information.Label) ||
                Text(fields, "System.Tags")?.Split(';', StringSplitOptions.TrimEntries)
                    .Contains(information.Label.Trim(), StringComparer.OrdinalIgnoreCase) == true);
    }

    // WIQL escapes string delimiters by doubling them
    private static string WiqlString(string value) =>
        $"'{value.Replace("'", "''", StringComparison.Ordinal)}'";

    /// <summary>
    /// The base address comes from TryGetBaseAddress and the token is trimmed. The proxy callback
    /// may return null, and then the Transport uses the shared client.
    /// </summary>
    private Transport OpenTransport()
    {
        if (!AzureDevOpsSettings.TryGetBaseAddress(this.di.WebServiceUrl, out Uri? root))
            throw AzureDevOpsApiException.ForConfiguration("InvalidUrl");
        return string.IsNullOrWhiteSpace(this.di.TokenString)
            ? throw AzureDevOpsApiException.ForConfiguration("MissingToken")
            : new Transport(root, this.di.TokenString.Trim(), this.di.BugTrackerHttpProxyProtector?.Proxy?.Invoke());
    }

    /// <summary>
    /// Builds a JSON Patch with the title, an optional HTML description, the editable fields
    /// present in settings, and the custom fields known to the project. It then calls
    /// BeforeCreateRequest, creates the item, calls IssueCreated, and finally uploads attachments.
    /// An attachment failure therefore throws after the work item already exists and IssueCreated
    /// has run.
    /// </summary>
    public IssueAddResult AddIssue(IssueAddInformation information)
    {
        // A null issue reaches the null-conditional check below and throws TitleRequired.
        DorbevanIssue issue = information.Issue!;
        if (string.IsNullOrWhiteSpace(issue?.Summary))
            throw AzureDevOpsApiException.ForConfiguration("TitleRequired");
        string project = this.ProjectPath();
        // The issue's own Type wins over the WorkItemType setting.
        string type = this.WorkItemType(issue.AdvancedSettings, issue.Type);
        using Transport client = this.OpenTransport();
        var patch = new JArray(SetField("System.Title", issue.Summary.Trim()));
        if (!string.IsNullOrWhiteSpace(issue.Description))
            patch.Add(SetField("System.Description", AsHtml(issue.Description)));
        // Priority is sent as an integer when it parses as one. The other editable fields are sent
        // as strings.
        foreach (string field in EditableFields)
        {
            string? value = this.Setting(field, issue.AdvancedSettings);
            if (value is not null)
                patch.Add(SetField(field, FieldValue(value, field == "Microsoft.VSTS.Common.Priority" ? "integer" : null)));
        }
        // Custom fields come from the issue's advanced settings when that dictionary exists, and
        // from the instance settings otherwise. The two are not merged.
        KeyValuePair<string, string>[]? customFields = (issue.AdvancedSettings ?? this.di.AdvancedSettings)
            ?.Where(entry => IsCustomField(entry.Key) && !string.IsNullOrWhiteSpace(entry.Value)).ToArray();
        if (customFields is { Length: > 0 })
        {
            // Project field definitions are fetched only when custom fields are present. Read-only
            // and non-custom definitions are excluded.
            Dictionary<string, JObject> definitions = ReadFields(client, project).Where(field =>
                    IsCustomField(Text(field, "referenceName")) && field.Value<bool?>("readOnly") != true)
                .ToDictionary(field => Text(field, "referenceName")!);
            // Keys are matched with the default case-sensitive comparer. Unknown or read-only keys
            // are dropped without error, and known ones are converted according to the field's
            // declared type.
            foreach ((string key, string customValue) in customFields)
                if (definitions.TryGetValue(key, out JObject? definition))
                    patch.Add(SetField(key, FieldValue(customValue, Text(definition, "type"))));
        }
        information.BeforeCreateRequest?.Invoke();
        // The literal '$' before the escaped type forms the create-by-type route. The POST carries
        // no query besides api-version.
        int id = Number(client.Json(HttpMethod.Post, $"{project}/_apis/wit/workitems/${Segment(type)}",
            "", patch, PatchMediaType), "id");
        var result = new IssueAddResult { IssueID = id, AlternativeIssueID = ItemNumber(id) };
        information.IssueCreated?.Invoke(result);
        Attach(client, project, id, issue.Attachments);
        return result;
    }

    public IssueResult GetIssue(IssueInformation information)
    {
        string project = this.ProjectPath();
        int id = ParseItemNumber(information.IssueID);
        using Transport client = this.OpenTransport();
        JObject data = ReadIssue(client, project, id, information.IncludeAttachments);
        return new IssueResult { Issue = ToIssue(client, project, data, information.IncludeAttachments) };
    }

    /// <summary>
    /// A NotFound reply, or a work item from another project, which ReadIssue reports as NotFound,
    /// yields false. Every other failure propagates.
    /// </summary>
    public IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information)
    {
        string project = this.ProjectPath();
        using Transport client = this.OpenTransport();
        try
        {
            // Hide out-of-scope work items by reusing the same project guard used by reads
            ReadIssue(client, project, information.BugID, false);
            return new IssueIDExistsResult { Exists = true };
        }
        catch (AzureDevOpsApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            Trace.TraceInformation("Azure DevOps work item {0} not found: {1}", information.BugID, ex);
            return new IssueIDExistsResult { Exists = false };
        }
    }

    /// <summary>
    /// First confirms that the work item exists in the configured project. It then posts the note
    /// as HTML, with null treated as empty, attaches any files, and returns the new comment's id.
    /// </summary>
    public NoteAddResult AddNote(NoteAddInformation information)
    {
        string project = this.ProjectPath();
        using Transport client = this.OpenTransport();
        ReadIssue(client, project, information.BugID, false);
        JObject comment = client.Json(HttpMethod.Post, CommentsPath(project, information.BugID),
            "format=html", new JObject { ["text"] = AsHtml(information.Note ?? "") }, apiVersion: CommentsApiVersion);
        Attach(client, project, information.BugID, information.Attachments);
        return new NoteAddResult { IssueID = information.BugID, NoteID = CommentNumber(comment) };
    }

    /// <summary>
    /// Confirms project ownership first, then pages through comments. The next cursor comes from
    /// the response header or, failing that, from the body's continuationToken.
    /// </summary>
    public NotesQueryResult GetNotesForIssue(NotesQueryInformation information)
    {
        string project = this.ProjectPath();
        using Transport client = this.OpenTransport();
        ReadIssue(client, project, information.BugID, false);
        var notes = new List<DorbevanNote>();
        string cursor = "";
        for (int page = 0; page < MaxPages; page++)
        {
            (JObject data, string? next) =
                client.JsonPage(HttpMethod.Get, CommentsPath(project, information.BugID),
                    $"$top={PageSize}{CursorParameter(cursor)}", apiVersion: CommentsApiVersion);
            foreach (JObject row in Items(data, "comments"))
            {
                JObject? author = row["createdBy"] as JObject;
                // An unparseable or missing date leaves created at its default value. The note is
                // still added.
                DateTimeOffset.TryParse(Text(row, "createdDate"), CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal, out DateTimeOffset created);
                // ReporterName and ReporterEMail are both filled from uniqueName.
                notes.Add(new DorbevanNote
                {
                    BugID = information.BugID, Date = created.UtcDateTime,
                    NoteID = ItemNumber(CommentNumber(row)), NoteText = Text(row, "text"), ReporterName = Text(author,
                        "uniqueName"), ReporterEMail = Text(author, "uniqueName"), ReporterRealName = Text(author,
                        "displayName")
                });
            }
            string? nextCursor = next ?? Text(data, "continuationToken");
            if (string.IsNullOrWhiteSpace(nextCursor)) return new NotesQueryResult { Notes = notes.ToArray() };
            if (nextCursor == cursor) break;
            cursor = nextCursor;
        }
        throw AzureDevOpsApiException.ForConfiguration("ListLimit");
    }

    private static string CommentsPath(string project, int id) =>
        $"{project}/_apis/wit/workitems/{ItemNumber(id)}/comments";

    /// <summary>
    /// Uses commentId when the reply carries it, and id otherwise.
    /// </summary>
    private static int CommentNumber(JObject row) => Number(row, row.ContainsKey("commentId") ? "commentId" : "id");

    /// <summary>
    /// Costs two requests, the item and its project. An item from another project throws NotFound,
    /// so callers cannot tell it apart from a missing one.
    /// </summary>
    private static JObject ReadIssue(Transport client, string project, int id, bool attachments)
    {
        JObject data = client.Json(HttpMethod.Get, $"{project}/_apis/wit/workitems/{ItemNumber(id)}",
            Expansion(attachments));
        return MatchesProject(data, ReadProject(client, project).Name)
            ? data
            : throw AzureDevOpsApiException.Rejected(HttpStatusCode.NotFound);
    }

    /// <summary>
    /// A blank project name never matches, and neither does an item without fields or without
    /// System.TeamProject.
    /// </summary>
    private static bool MatchesProject(JObject issue, string projectName) =>
        !string.IsNullOrWhiteSpace(projectName) &&
        string.Equals(Text(issue["fields"] as JObject, "System.TeamProject"), projectName,
            StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Relations are expanded only when attachments are wanted, since ToIssue reads attachments
    /// from them.
    /// </summary>
    private static string Expansion(bool includeAttachments) => includeAttachments ? "$expand=relations" : "";

    /// <summary>
    /// Maps a work item object onto DorbevanIssue. The id must be a positive number and fields must
    /// be an object, or InvalidResponse is thrown.
    /// </summary>
    private static DorbevanIssue ToIssue(Transport client, string project, JObject data, bool includeAttachments)
    {
        string id = ItemNumber(Number(data, "id"));
        JObject fields = data["fields"] as JObject ??
                         throw AzureDevOpsApiException.InvalidResponse(null);
        // Accepts whole seconds with up to seven optional fraction digits and a zone designator.
        // Any other text leaves UpdatedUtc null.
        bool changedKnown = DateTimeOffset.TryParseExact(Text(fields, "System.ChangedDate"),
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK", CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTimeOffset changed);
        // Only a positive parent number written without sign or whitespace sets ParentIssueID.
        bool hasParent = int.TryParse(Text(fields, "System.Parent"), NumberStyles.None, CultureInfo.InvariantCulture,
            out int parent) && parent > 0;
        var attachments = new List<DorbevanAttachment>();
        // Only AttachedFile relations count. Each one must carry a parseable attachment URL, and
        // each is downloaded in its own request.
        if (includeAttachments && data["relations"] is JArray relations)
            foreach (JObject relation in relations.OfType<JObject>()
                         .Where(row => Text(row, "rel") == "AttachedFile"))
                if (!TryAttachmentId(Text(relation, "url"), out Guid attachmentID))
                    throw AzureDevOpsApiException.InvalidResponse(null);
                else
                {
                    // The name is reduced to a bare file name before it is used both for the
                    // download query and for the result.
                    string name = FileName(Text(relation["attributes"] as JObject, "name"));
                    attachments.Add(new DorbevanAttachment
                        { FileName = name, FileContent = client.Download(project, attachmentID, name) });
                }
        return new DorbevanIssue
        {
            IssueID = id, AlternativeIssueID = id, Summary = Text(fields, "System.Title"),
            Description = Text(fields, "System.Description"), Type = Text(fields, "System.WorkItemType"),
            State = Text(fields, "System.State"), UpdatedUtc = changedKnown ? changed : null,
            ParentIssueID = hasParent ? ItemNumber(parent) : null, Attachments = [.. attachments],
            Fields = fields.Properties().Select(field => new DorbevanIssueField
            {
                ID = field.Name, Name = field.Name, Value = field.Value.Type == JTokenType.Object
                    ? Text((JObject?)field.Value, "displayName")
                    : Text(fields, field.Name)
            }).ToArray()
        };
    }

    /// <summary>
    /// Uploads each file, collects one relation operation per upload, then links them all with a
    /// single PATCH. An oversized file throws before anything after it is uploaded, and files
    /// already uploaded stay unlinked.
    /// </summary>
    private static void Attach(Transport client, string project, int id, DorbevanAttachment[]? attachments)
    {
        if (attachments is not { Length: > 0 }) return;
        var operations = new JArray();
        foreach (DorbevanAttachment attachment in attachments)
        {
            // Null content is uploaded as a zero-byte file.
            byte[] bytes = attachment.FileContent ?? [];
            if (bytes.Length > MaxAttachmentBytes)
                throw AzureDevOpsApiException.Rejected(HttpStatusCode.RequestEntityTooLarge);
            JObject uploaded = client.Upload(project, FileName(attachment.FileName), bytes);
            // The attachment id is read from the reply's id field first, and otherwise parsed from
            // its url.
            _ = Guid.TryParse(Text(uploaded, "id"), out Guid attachmentID);
            if (attachmentID == Guid.Empty && !TryAttachmentId(Text(uploaded, "url"), out attachmentID))
                throw AzureDevOpsApiException.InvalidResponse(null);
            // The "/relations/-" path appends a relation rather than replacing one at an index.
            operations.Add(PatchValue("/relations/-", new JObject
            {
                ["rel"] = "AttachedFile", ["url"] = client.AttachmentRelationUrl(attachmentID)
            }));
        }
        client.Json(HttpMethod.Patch, $"{project}/_apis/wit/workitems/{ItemNumber(id)}", "", operations,
            PatchMediaType);
    }

    /// <summary>
    /// Requires an absolute URL whose last two segments are "attachments/" and a non-empty GUID. A
    /// URL ending in ".../_apis/wit/attachments/&lt;guid&gt;" succeeds, and the query string is
    /// ignored because it is not part of Segments.
    /// </summary>
    private static bool TryAttachmentId(string? url, out Guid id)
    {
        id = Guid.Empty;
        return Uri.TryCreate(url, UriKind.Absolute, out Uri? uri) && uri.Segments.Length >= 2 &&
               uri.Segments[^2].Equals("attachments/", StringComparison.OrdinalIgnoreCase) &&
               Guid.TryParse(uri.Segments[^1], out id) && id != Guid.Empty;
    }

    /// <summary>
    /// Backslashes become slashes so that Windows-style paths also reduce to their last part:
    /// "C:\tmp\a.txt" gives "a.txt". Empty, ".", and ".." fall back to "attachment".
    /// </summary>
    private static string FileName(string? value)
    {
        string name = Path.GetFileName(value?.Replace('\\', '/')) ?? "";
        return string.IsNullOrWhiteSpace(name) || name is "." or ".." ? "attachment" : name;
    }

    private static JObject SetField(string field, JToken value) => PatchValue($"/fields/{field}", value);

    private static JObject PatchValue(string path, JToken value) => new()
        { ["op"] = "add", ["path"] = path, ["value"] = value };

    /// <summary>
    /// The type name is compared in lowercase. Values that fail to parse, as well as NaN or
    /// infinite doubles, are sent as plain strings. With type "integer", "3" becomes the JSON
    /// number 3 while "abc" stays a string.
    /// </summary>
    private static JToken FieldValue(string value, string? type) => type?.ToLowerInvariant() switch
    {
        "integer" when int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int integer) =>
            new JValue(integer),
        "double" when double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) &&
                      double.IsFinite(number) => new JValue(number),
        "boolean" when bool.TryParse(value, out bool boolean) => new JValue(boolean),
        "html" => new JValue(AsHtml(value)),
        _ => new JValue(value)
    };

    /// <summary>
    /// Text containing both '&lt;' and '&gt;' is passed through as HTML. Anything else is
    /// HTML-encoded with newlines turned into &lt;br&gt;, so "a&lt;b" becomes "a&amp;lt;b" and
    /// "x\r\ny" becomes "x&lt;br&gt;y".
    /// </summary>
    private static string AsHtml(string content) => content.Contains('<') && content.Contains('>')
        ? content
        : WebUtility.HtmlEncode(content).Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace("\n", "<br>", StringComparison.Ordinal);

    /// <summary>
    /// Wraps one HttpClient choice plus the base address and personal access token. Every request
    /// made through it is blocking.
    /// </summary>
    private sealed class Transport(Uri root, string pat, IWebProxy? proxy) : IDisposable
    {
        /// <summary>
        /// Shared by every Transport without a proxy. It is static and is not disposed by Dispose.
        /// </summary>
        private static readonly HttpClient DefaultClient = CreateClient(null);

        /// <summary>
        /// Created per Transport only when a proxy is given, and disposed with that Transport.
        /// </summary>
        private readonly HttpClient? customClient = proxy is null ? null : CreateClient(proxy);

        /// <summary>
        /// Redirects are not followed, so a 3xx reply counts as a failure in Send. Cookies are off,
        /// and pooled connections are replaced after five minutes.
        /// </summary>
        private static HttpClient CreateClient(IWebProxy? configuredProxy) => new(new SocketsHttpHandler
        {
            Proxy = configuredProxy, AllowAutoRedirect = false, UseCookies = false,
            PooledConnectionLifetime = TimeSpan.FromMinutes(5), ConnectTimeout = TimeSpan.FromSeconds(10)
        })
        {
            Timeout = TimeSpan.FromSeconds(30), MaxResponseContentBufferSize = MaxAttachmentBytes
        };

        internal JObject Json(HttpMethod method, string path, string query = "", JToken? data = null,
            string mediaType = "application/json", string apiVersion = ApiVersion) =>
            this.JsonPage(method, path, query, data, mediaType, apiVersion).Data;

        /// <summary>
        /// The body, if any, is serialized as compact UTF-8 JSON under the given media type. The
        /// continuation token is the first x-ms-continuationtoken header value, or null when the
        /// header is absent.
        /// </summary>
        internal (JObject Data, string? Continuation) JsonPage(HttpMethod method, string path, string query,
            JToken? data = null, string mediaType = "application/json", string apiVersion = ApiVersion)
        {
            StringContent? body = data is null
                ? null
                : new StringContent(data.ToString(Formatting.None), Encoding.UTF8, mediaType);
            using HttpResponseMessage response = this.Send(method, path, query, body, apiVersion);
            return (ReadObject(response.Content),
                response.Headers.TryGetValues("x-ms-continuationtoken", out IEnumerable<string>? values)
                    ? values.FirstOrDefault()
                    : null);
        }

        /// <summary>
        /// Sends the raw bytes as octet-stream, with the file name as an escaped query parameter,
        /// and returns the reply describing the stored attachment.
        /// </summary>
        internal JObject Upload(string project, string fileName, byte[] bytes)
        {
            using var content = new ByteArrayContent(bytes);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            using HttpResponseMessage response = this.Send(HttpMethod.Post, $"{project}/_apis/wit/attachments",
                "fileName=" + AzureDevOpsApi.Segment(fileName), content);
            return ReadObject(response.Content);
        }

        internal byte[] Download(string project, Guid id, string fileName)
        {
            using HttpResponseMessage response = this.Send(HttpMethod.Get, $"{project}/_apis/wit/attachments/{id:D}",
                "fileName=" + AzureDevOpsApi.Segment(fileName));
            // The whole attachment is buffered, which is subject to the MaxAttachmentBytes
            // response limit.
            return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Resolved against the base address so that the relation points at the same server the
        /// Transport talks to.
        /// </summary>
        internal string AttachmentRelationUrl(Guid id)
            => new Uri(root, $"_apis/wit/attachments/{id:D}").AbsoluteUri;

        /// <summary>
        /// The URL is root + path + "?api-version=" + version, followed by "&amp;" and the query
        /// when one is given. The path "…/_apis/wit/fields" with no query becomes
        /// "…/_apis/wit/fields?api-version=7.1".
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, string query, HttpContent? data = null,
            string apiVersion = ApiVersion)
        {
            string suffix = string.IsNullOrEmpty(query) ? "" : "&" + query;
            using var request = new HttpRequestMessage(method, new Uri(root, path + "?api-version=" + apiVersion + suffix))
                { Content = data };
            // Basic authentication with an empty user name: the token is the password in the
            // base64 of ":" + pat.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(":" + pat)));
            try
            {
                HttpResponseMessage response = (this.customClient ?? DefaultClient).SendAsync(request)
                    .GetAwaiter().GetResult();
                // A failed response is disposed here and only its status code travels on, inside
                // the Rejected exception.
                if (response.IsSuccessStatusCode) return response;
                HttpStatusCode code = response.StatusCode;
                response.Dispose();
                throw AzureDevOpsApiException.Rejected(code);
            }
            catch (HttpRequestException ex) when (ex is not AzureDevOpsApiException)
            {
                throw AzureDevOpsApiException.ConnectionFailed(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw AzureDevOpsApiException.ConnectionFailed(ex);
            }
        }

        /// <summary>
        /// DateParseHandling.None keeps date strings as the raw text that ToIssue and
        /// GetNotesForIssue parse themselves. A body that is malformed, nested deeper than 64
        /// levels, or not a JSON object becomes InvalidResponse, which carries only the parser
        /// exception's type name.
        /// </summary>
        private static JObject ReadObject(HttpContent content)
        {
            try
            {
                using var reader = new JsonTextReader(new StringReader(content.ReadAsStringAsync()
                    .GetAwaiter().GetResult())) { DateParseHandling = DateParseHandling.None, MaxDepth = 64 };
                return JObject.Load(reader);
            }
            catch (JsonException ex)
            {
                throw AzureDevOpsApiException.InvalidResponse(new FormatException(ex.GetType().Name));
            }
        }

        public void Dispose() => this.customClient?.Dispose();
    }
}
