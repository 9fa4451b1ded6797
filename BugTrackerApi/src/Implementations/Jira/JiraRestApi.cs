/*
 * Adapts the generic bug tracker interface to a Jira REST client. Each interface method builds a
 * JiraClient through getClient and converts between the interface's request and result objects and
 * the Jira model; most methods first clean the request's advanced settings. Issue creation
 * resolves the project, issue type and priority, then fills optional standard and custom fields
 * from "Jira-" advanced settings before posting, invoking the callbacks and uploading attachments.
 * Searches build one JQL string by ANDing the request's filters and add a project clause unless
 * the manual query already names a project. getClient writes non-empty advanced settings into the
 * shared settings object, so later calls that pass none reuse the last ones stored.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel;
using BugTrackerApi.Internals;
using BugTrackerApi.Properties;
using Newtonsoft.Json;
using Issue=BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.Issue;
using Version = BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.Version;

namespace BugTrackerApi.Implementations.Jira
{
  // Note: The URLs in the advanced properties are all following the Jira REST API structure.
  // The Web service URL is however actually pointing to the website, so it looks like this: https://jira.my-domain.com/
  internal class JiraRestApi : IBugTrackerApiImplementation
  {
    /// <summary>
    /// Accepted values for "Jira-AuthMode". getJiraAuthMode maps case-insensitive input onto these
    /// exact spellings before they reach JiraAccount.AuthMode.
    /// </summary>
    private const string JiraAuthModeBasic = "Basic";
    private const string JiraAuthModeBearer = "Bearer";
    private const string JiraAuthModeCustomHeader = "CustomHeader";

    #region Attributes
    /// <summary>
    /// Set once by the constructor and never null afterwards. getClient overwrites its
    /// AdvancedSettings whenever a call brings a non-empty dictionary, so that part is shared state
    /// between calls on one instance.
    /// </summary>
    private readonly BugTrackerApiSettings _settings;
    #endregion

    /// <summary>
    /// The steps run in a fixed order: resolve the project, issue type and priority, add the
    /// optional fields, fire BeforeCreateRequest, create the issue, fire IssueCreated, then upload
    /// attachments against the new issue's id.
    /// </summary>
    IssueAddResult IBugTrackerApiImplementation.AddIssue(IssueAddInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

      // Passing the issue's own settings also stores them in _settings when they are non-empty
      // (see getClient).
      JiraClient client = getClient(information.Issue.AdvancedSettings);

      // The project is looked up by its numeric ID formatted with the invariant culture, and the
      // server's project id is used in the create request.
      CreateIssue issue = new CreateIssue(
        client.GetProject(information.ProjectID.ToString(CultureInfo.InvariantCulture)).id,
        information.Issue.Summary,
        information.Issue.Description,
        getIssueType(client, information),
        getPriority(information));

      // The optional fields must be in the request before it is sent, because the issue is created
      // in a single call.
      fillAdvancedSettings(client, issue, information);

      // Invoked only after every lookup has succeeded, immediately before the create call goes to
      // the server.
      information.BeforeCreateRequest?.Invoke();
      BasicIssue jissue = client.CreateIssue(issue);

      // The numeric Jira id string becomes IssueID, for example "10042" gives 10042, and the issue
      // key such as "ABC-12" is kept as AlternativeIssueID.
      IssueAddResult iar = new IssueAddResult
      {
        IssueID = Convert.ToInt32(jissue.id),
        AlternativeIssueID = jissue.key
      };

      // The callback receives the result before any attachment is uploaded, so a failed upload
      // happens after the caller has already been told the issue exists.
      information.IssueCreated?.Invoke(iar);

      if (information.Issue.Attachments != null &&
          information.Issue.Attachments.Length > 0)
      {
        // Each attachment is uploaded separately under its file name without the directory part,
        // for example "/tmp/logs/run.txt" is sent as "run.txt".
        foreach (DorbevanAttachment att in information.Issue.Attachments)
        {
          client.UploadAttachment(jissue.id, Path.GetFileName(att.FileName), att.FileContent);
        }
      }

      return iar;
    }

    /// <summary>
    /// Returns the raw "Jira-Priority" setting, or null when the key is absent, and passes it
    /// unchanged to the create request.
    /// </summary>
    private static string getPriority(IssueAddInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

      string priority = BugTrackerHelper.GetAdvancedSettingValue(
        information.Issue.AdvancedSettings, "Jira-Priority", null);
      return priority;
    }

    /// <summary>
    /// An explicit "Jira-IssueType" setting wins. Without one, the id of the first issue type whose
    /// name equals "Bug" (ignoring case) is used; otherwise the result stays empty.
    /// </summary>
    private static string getIssueType(JiraClient c, IssueAddInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

      // Set the issue type to a default value
      List<IssueType> iss = c.GetIssueTypes();
      // Select a default values for issue type set alpha expecting that the
      // first actual reasonable issue type has been selected
      string issueType = setIfNonEmpty(String.Empty,
        BugTrackerHelper.GetAdvancedSettingValue(information.Issue.AdvancedSettings,
          "Jira-IssueType", null));
      // The server list is searched only when no explicit type was configured. Example: types [{id
      // "1", name "Task"}, {id "3", name "bug"}] give "3".
      if (string.IsNullOrEmpty(issueType) && iss != null)
      {
        foreach (IssueType it in iss)
        {
          // Null entries in the server list are skipped, and the loop stops at the first match.
          if (it != null && StringExtensions.EqualsNoCase(it.name, "Bug"))
          {
            issueType = it.id;
            break;
          }
        }
      }

      // Override issue type if set in bugtracker advanced settings
      if (string.IsNullOrEmpty(issueType))
      {
        issueType =
          setIfNonEmpty(issueType,
            BugTrackerHelper.GetAdvancedSettingValue(information.Issue.AdvancedSettings,
              "Jira-IssueType", null));
      }

      return issueType;
    }

    /// <summary>
    /// Null and empty both count as unset. setIfNonEmpty("a", "") gives "a", and setIfNonEmpty("a",
    /// "b") gives "b".
    /// </summary>
    private static string setIfNonEmpty(string currentValue, string newValue)
    {
      if (!string.IsNullOrEmpty(newValue))
      {
        return newValue;
      }

      return currentValue;
    }

    /// <summary>
    /// Adds every optional field that has a configured value to the create request, reading each
    /// value from its "Jira-" advanced setting. Afterwards it scans all "Jira-Custom-" keys and
    /// maps them onto the server's custom fields.
    /// </summary>
    private void fillAdvancedSettings(JiraClient c, CreateIssue issue, IssueAddInformation information)
    {
      #region Check parameters
      BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);
      #endregion Check parameters

      Dictionary<string, string> advancedSettings = information.Issue.AdvancedSettings;
      // Cloud instances identify users by account id and other instances by user name, so assignee
      // and reporter are sent as {"id": value} or {"name": value}. A missing "Jira-IsCloudJira"
      // key counts as false.
      string fieldName = ConvertHelper.ToBoolean(BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-IsCloudJira", bool.FalseString))
        ? "id"
        : "name";

      // AdvancedSettings: assignee (ID)
      issue.AddFieldIfNonEmpty("assignee", makeDictionary(fieldName, BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-Assignee", null)));

      // AdvancedSettings: environment
      issue.AddFieldIfNonEmpty("environment", BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-Environment", null));

      // AdvancedSettings: components
      issue.AddFieldIfNonEmpty("components",
        getComponents(c, information.ProjectID,
          BugTrackerHelper.GetStringArray(BugTrackerHelper.GetAdvancedSettingValue(
            advancedSettings, "Jira-Components", null))));

      // AdvancedSettings: duedate
      issue.AddFieldIfNonEmpty("duedate", BugTrackerHelper.GetDateOrNullAsYyyymmddString(
        BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Jira-DueDate", null)));

      // AdvancedSettings: status
      issue.AddFieldIfNonEmpty("status", BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-Status", null));

      // AdvancedSettings: fixVersions
      issue.AddFieldIfNonEmpty("fixVersions", getVersions(c, information.ProjectID,
        BugTrackerHelper.GetStringArray(BugTrackerHelper.GetAdvancedSettingValue(
          advancedSettings, "Jira-FixVersions", null))));

      // AdvancedSettings: versions
      issue.AddFieldIfNonEmpty("versions", getVersions(c, information.ProjectID,
        BugTrackerHelper.GetStringArray(BugTrackerHelper.GetAdvancedSettingValue(
          advancedSettings, "Jira-AffectedVersions", null))));

      // AdvancedSettings: reporter
      issue.AddFieldIfNonEmpty("reporter", makeDictionary(fieldName, BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-Reporter", null)));

      // AdvancedSettings: resolution
      issue.AddFieldIfNonEmpty("resolution", BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings, "Jira-Resolution", null));

      // AdvancedSettings: votes
      issue.AddFieldIfNonEmpty("votes", BugTrackerHelper.GetLongOrNull(
        BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Jira-Votes", null)));

      // AdvancedSettings: customfields: "Jira-Custom-" followed by the custom field ID.
      // Custom fields are named like: 'customfield_10000'. For the key of the custom field,
      // just look at the final digits of the full custom field name.
      if (advancedSettings != null)
      {
        // The field list is fetched once per call, and only the custom fields are kept for
        // matching against the settings keys.
        List<Field> f = c.GetFields().Where(f => f.custom).ToList();

        foreach (KeyValuePair<string, string> ri in advancedSettings)
        {
          // Keys without the custom prefix were already handled above or are not field values, so
          // they are ignored here.
          if (!ri.Key.StartsWith("Jira-Custom-"))
          {
            continue;
          }

          // Example: "Jira-Custom-10000" gives the customKey "10000".
          string customKey = ri.Key.Substring("Jira-Custom-".Length);
          // The key is compared with the field schema's customId as text. A field without a schema
          // compares as "0", and no match leaves fi null.
          Field? fi = f.FirstOrDefault(ff
            => StringExtensions.EqualsNoCase((ff.schema?.customId ?? 0).ToString(), customKey));

          // Only a matched field whose schema type is "array" counts as an array field; an
          // unmatched key gives false.
          bool isArray = fi != null && fi.schema != null && StringExtensions.EqualsNoCase(fi.schema.type, "array");
          // Takes the text after the last colon of the schema's custom type and lowercases it, for
          // example "x.y:multiselect" gives "multiselect". Text with no colon is kept whole,
          // because LastIndexOf returns -1 and the start index becomes 0. An unmatched field gives
          // an empty type, so its value falls through to the default branch.
          string customType = fi?.schema?.custom != null
            ? fi.schema.custom.Substring(fi.schema.custom.LastIndexOf(':') + 1).ToLowerInvariant()
            : string.Empty;

          // Splits the setting into an array for the select branches. The exact separator handling
          // belongs to GetStringArray.
          string[] arr = BugTrackerHelper.GetStringArray(ri.Value);

          // Multi-select lists, and select lists whose schema type is an array, are sent as a sequence
          // of wrapped values, a single-choice select list as one wrapped value, number fields as a
          // double, and everything else as the unchanged setting text. An empty select setting sends
          // nothing.
          object? cv = customType switch
          {
            "multiselect" => arr?.Select(v => new j<string>(v)),
            "select" or "selectlist" => isArray ? arr?.Select(v => new j<string>(v)) : makeDictionary("value", ri.Value),
            "numberfield" => ConvertHelper.ToDouble(ri.Value),
            _ => ri.Value
          };

          // The field key is rebuilt from the numeric part, so even a key that matched no server
          // field is sent as "customfield_" plus that text with the raw setting value.
          issue.AddFieldIfNonEmpty("customfield_" + customKey, cv);
        }
      }
    }

    /// <summary>
    /// Returns null instead of a dictionary holding an empty value. An unset assignee, reporter or
    /// select value is therefore passed on as null.
    /// </summary>
    private static Dictionary<string, object>? makeDictionary(string name, string value)
    {
      if (!string.IsNullOrEmpty(value))
      {
        return new Dictionary<string, object>() { { name, value } };
      }

      return null;
    }

    /// <summary>
    /// Fetches every version of the project and keeps those whose id or name equals any requested
    /// entry, ignoring case. The result holds only ids, in the order of the server list, and
    /// requested entries that match nothing are dropped silently. Example: versions [{id "100",
    /// name "1.0"}, {id "101", name "2.0"}] and request ["2.0"] give [{id "101"}]. A null server
    /// list gives null, and a null request gives an empty list.
    /// </summary>
    private static List<IDElement>? getVersions(JiraClient c, int projectID, string[] versionIDsOrNames)
    {
      List<Version>? versions = c.GetProjectVersions(projectID.ToString(CultureInfo.InvariantCulture));
      if (versions == null)
      {
        return null;
      }

      return versions.Where(version =>
              version != null && versionIDsOrNames != null &&
              versionIDsOrNames.Any(ion =>
                StringExtensions.EqualsNoCase(version.id ?? string.Empty, ion) ||
                StringExtensions.EqualsNoCase(version.name ?? string.Empty, ion)))
        .Select(b => new IDElement { id = b.id }).ToList();
    }

    /// <summary>
    /// Same matching as getVersions, applied to the project's components. Ids and names are
    /// accepted alike, and only the ids are returned.
    /// </summary>
    private static List<IDElement>? getComponents(JiraClient c, int projectID, string[] componentIDsOrNames)
    {
      List<Component>? components = c.GetProjectComponents(projectID.ToString(CultureInfo.InvariantCulture));
      if (components == null)
      {
        return null;
      }

      return components.Where(component =>
              component != null && componentIDsOrNames != null &&
              componentIDsOrNames.Any(ion =>
                StringExtensions.EqualsNoCase(component.id ?? string.Empty, ion) ||
                StringExtensions.EqualsNoCase(component.name ?? string.Empty, ion)))
        .Select(b => new IDElement() { id = b.id }).ToList();
    }

    /// <summary>
    /// A null settings object is rejected immediately, so every other method can use _settings
    /// without a check.
    /// </summary>
    public JiraRestApi(BugTrackerApiSettings? settings)
    {
      if (settings != null)
      {
        _settings = settings;
      }
      else
      {
        throw new ArgumentException(Resources.MissingBugTrackerApiSettings, "settings");
      }
    }

    /// <summary>
    /// Builds a new client on every call from the stored URL, credentials, token and proxy.
    /// Non-empty advanced settings replace the stored ones; a null or empty dictionary falls back
    /// to whatever was stored last.
    /// </summary>
    private JiraClient getClient(Dictionary<string, string>? advancedSettings = null)
    {
      if (advancedSettings != null &&
          advancedSettings.Count > 0)
      {
        _settings.AdvancedSettings = advancedSettings;
      }
      else
      {
        advancedSettings = _settings.AdvancedSettings;
      }

      string jiraAuthMode = getJiraAuthMode(advancedSettings);

      // The proxy comes from the protector's delegate when one is configured, and is null
      // otherwise.
      return new JiraClient(new JiraAccount
      {
        ServerUrl = _settings.WebServiceUrl,
        User = _settings.UserName,
        Password = _settings.Password,
        Token = _settings.TokenString,
        AuthMode = jiraAuthMode,
        AuthHeaderName = BugTrackerHelper.GetAdvancedSettingValue(
          advancedSettings,
          "Jira-AuthHeaderName",
          null),
        AuthHeaderPrefix = BugTrackerHelper.GetAdvancedSettingValue(
          advancedSettings,
          "Jira-AuthHeaderPrefix",
          null)
      }, _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke());
    }

    /// <summary>
    /// A missing key defaults to Basic, and a blank value is also treated as Basic. Other values
    /// are trimmed and compared ignoring case, so " bearer " gives "Bearer". Any unknown value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private static string getJiraAuthMode(Dictionary<string, string> advancedSettings)
    {
      string configured = BugTrackerHelper.GetAdvancedSettingValue(
        advancedSettings,
        "Jira-AuthMode",
        JiraAuthModeBasic);

      if (string.IsNullOrWhiteSpace(configured))
      {
        return JiraAuthModeBasic;
      }

      string trimmed = configured.Trim();
      if (StringExtensions.EqualsNoCase(trimmed, JiraAuthModeBasic))
      {
        return JiraAuthModeBasic;
      }

      if (StringExtensions.EqualsNoCase(trimmed, JiraAuthModeBearer))
      {
        return JiraAuthModeBearer;
      }

      if (StringExtensions.EqualsNoCase(trimmed, JiraAuthModeCustomHeader))
      {
        return JiraAuthModeCustomHeader;
      }

      throw new ArgumentOutOfRangeException(
        nameof(advancedSettings),
        $"Unsupported value '{trimmed}' for '{"Jira-AuthMode"}'.");
    }

    /// <summary>
    /// Adds the comment first, then loads the issue so that attachments already on it can be
    /// skipped before uploading the note's attachments.
    /// </summary>
    NoteAddResult IBugTrackerApiImplementation.AddNote(NoteAddInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      JiraClient client = getClient(information.AdvancedSettings);

      // The HTML flag comes from a simple markup test on the note text (see containsHtml).
      Comment c = client.AddComment(information.BugID.ToString(CultureInfo.InvariantCulture),
                                    information.Note, containsHtml(information.Note));
      Issue iss = client.GetIssue(ConvertHelper.ToString(information.BugID));

      if (information.Attachments != null && information.Attachments.Length > 0)
      {
        // Skips any attachment whose trimmed FileName equals the file name of an attachment
        // already on the issue. Upload then uses the issue's internal id.
        foreach (DorbevanAttachment att in information.Attachments.Where(att => iss.fields.attachment.All(x => x.filename != att.FileName.Trim())).ToList())
        {
          client.UploadAttachment(iss.id, Path.GetFileName(att.FileName), att.FileContent);
        }
      }

      // The comment id string is converted to the numeric NoteID.
      return new NoteAddResult()
      {
        IssueID = information.BugID,
        NoteID = ConvertHelper.ToInt32(c.id)
      };
    }

    /// <summary>
    /// Treats text as HTML only when it contains both "&lt;" and "&lt;/". For example "a &lt; b"
    /// gives false, and "&lt;b&gt;x&lt;/b&gt;" gives true.
    /// </summary>
    private static bool containsHtml(string note)
    {
      return !string.IsNullOrEmpty(note) && note.Contains("<") && note.Contains("</");
    }

    /// <summary>
    /// A JiraApiException from the lookup, or a null issue, gives false. Any other exception
    /// propagates to the caller.
    /// </summary>
    IssueIDExistsResult IBugTrackerApiImplementation.IssueIDExists(IssueIDExistsInformation information)
    {
      try
      {
        Issue? issue = getClient(information.AdvancedSettings).GetIssue(information.BugID.ToString(CultureInfo.InvariantCulture));
        return new IssueIDExistsResult() { Exists = issue != null };
      }
      catch (JiraApiException)
      {
        //  Return false if the issue can't be found
        return new IssueIDExistsResult() { Exists = false };
      }
    }

    /// <summary>
    /// Passes information.IssueID straight to the client, without cleaning the settings, and leaves
    /// the conversion to doGetIssue.
    /// </summary>
    IssueResult IBugTrackerApiImplementation.GetIssue(IssueInformation information)
    {
      JiraClient client = getClient(information.AdvancedSettings);

      Issue jiraIssue = client.GetIssue(information.IssueID);
      DorbevanIssue iss = doGetIssue(client, jiraIssue, information.IncludeAttachments);

      return new IssueResult() { Issue = iss };
    }

    /// <summary>
    /// Each comment becomes one note. The author's e-mail, name and display name stay null when the
    /// comment has no author.
    /// </summary>
    NotesQueryResult IBugTrackerApiImplementation.GetNotesForIssue(
      NotesQueryInformation information)
    {
      JiraClient client = getClient(information.AdvancedSettings);

      List<Comment> comments = client.GetIssueComments(
        information.BugID.ToString(CultureInfo.InvariantCulture));

      NotesQueryResult nqr = new NotesQueryResult
      {
        Notes = comments.Select(i => new DorbevanNote
        {
          BugID = information.BugID,
          NoteID = i.id,
          Date = ConvertHelper.ToDateTime(i.created),
          NoteText = i.body,
          ReporterEMail = i.author?.emailAddress,
          ReporterName = i.author?.name,
          ReporterRealName = i.author?.displayName
        }).ToArray()
      };

      return nqr;
    }

    /// <summary>
    /// Each filter is ANDed onto the JQL in turn. Example: ManualQuery "status=Open", IssueType
    /// "Bug" and ProjectID 10008 give ((status=Open) and (issueType="Bug")) and (project=10008).
    /// </summary>
    IssuesForProjectResult IBugTrackerApiImplementation.GetIssuesForProject(
      IssuesForProjectInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      JiraClient client = getClient(information.AdvancedSettings);

      string jql = string.Empty;

      if (!string.IsNullOrEmpty(information.ManualQuery))
      {
        jql = information.ManualQuery;
      }

      if (!string.IsNullOrEmpty(information.IssueType))
      {
        // User-supplied values always pass through quoteJql, so quotes and backslashes inside them
        // cannot end the JQL string early.
        jql = checkAddJql(jql, "issueType=" + quoteJql(information.IssueType));
      }

      if (!string.IsNullOrEmpty(information.SearchText))
      {
        // A trailing wildcard makes this a prefix match inside the quotes, for example "login"
        // gives summary ~ "login*".
        jql = checkAddJql(jql, "summary ~ " + quoteJql(information.SearchText + "*"));
      }

      if (information.IssueIDs != null &&
          information.IssueIDs.Length > 0)
      {
        // Each key is quoted on its own, and a null entry becomes an empty quoted string. Example:
        // ["A-1", "B-2"] gives issueKey in ("A-1","B-2").
        jql = checkAddJql(jql, "issueKey in (" + string.Join(",", information.IssueIDs.Select(id => quoteJql(id ?? string.Empty))) + ")");
      }

      if (!string.IsNullOrWhiteSpace(information.Sprint))
      {
        string sprintValue = information.Sprint.Trim();
        string sprintJql;

        // NumberStyles.None accepts digits only, with no sign or spaces, so "42" becomes the
        // unquoted sprint id 42 and "Sprint 5" is quoted as a name.
        if (int.TryParse(sprintValue, NumberStyles.None, CultureInfo.InvariantCulture, out int sprintID))
        {
          sprintJql = sprintID.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          sprintJql = quoteJql(sprintValue);
        }

        jql = checkAddJql(jql, "sprint = " + sprintJql);
      }

      if (!string.IsNullOrWhiteSpace(information.Label))
      {
        jql = checkAddJql(jql, "labels = " + quoteJql(information.Label.Trim()));
      }

      // Prevent user from accidentally querying outside the project
      if (!Regex.IsMatch(
            information.ManualQuery ?? string.Empty,
            @"\bproject\b\s*=",
            RegexOptions.IgnoreCase))
      {
        jql = checkAddJql(jql, FormattableString.Invariant($"project={information.ProjectID}"));
      }

      // Returns at most 5000 issues, starting at offset 0.
      Issues? doc = client.GetIssuesByJql(jql, 0, 5000);

      List<DorbevanIssue> issues = new List<DorbevanIssue>();

      if (doc != null)
      {
        // Each returned issue is converted separately, with attachments included only when the
        // request asks for them.
        issues.AddRange(doc.issues.Select(i => doGetIssue(client, i, information.IncludeAttachments)));
      }

      IssuesForProjectResult ifpr = new IssuesForProjectResult();
      ifpr.Issues = issues.ToArray();

      return ifpr;
    }

    /// <summary>
    /// A new JiraRestIssueController is created for each issue and fills an empty issue object from
    /// the Jira model.
    /// </summary>
    private DorbevanIssue doGetIssue(JiraClient c, Issue jiraIssue, bool includeAttachments)
    {
      DorbevanIssue iss = new DorbevanIssue();

      new JiraRestIssueController(c, _settings)
        .FillIssueFromJira(iss, jiraIssue, includeAttachments);

      return iss;
    }

    /// <summary>
    /// Backslashes are escaped before quotes, so the backslashes added for quotes are not doubled
    /// again. Example: a"b\c becomes "a\"b\\c".
    /// </summary>
    private static string quoteJql(string value)
    {
      return "\"" + value.Replace("\\", "\\\\", StringComparison.Ordinal).Replace("\"", "\\\"", StringComparison.Ordinal) + "\"";
    }

    /// <summary>
    /// Both sides are wrapped in parentheses to keep an "or" from binding across them. Example: "a
    /// or b" plus "c" gives "(a or b) and (c)". An empty jql returns the addition unchanged.
    /// </summary>
    private static string checkAddJql(string jql, string jqlToAdd)
    {
      if (!string.IsNullOrEmpty(jql))
      {
        return $"({jql}) and ({jqlToAdd})";
      }

      return jqlToAdd;
    }

    /// <summary>
    /// Settings entered as free text return null. List-backed settings return the server's values
    /// as name and id pairs. Custom keys return null, and any other unknown key throws.
    /// </summary>
    FieldListValuesResult? IBugTrackerApiImplementation.GetListValues(
      FieldListValuesInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      JiraClient c = getClient(information.AdvancedSettings);

      switch (information.SettingKey)
      {
        case "Jira-Assignee":
          return null;

        case "Jira-Components":
          List<Component>? components = c.GetProjectComponents(
            information.ProjectID.ToString(CultureInfo.InvariantCulture));
          // An empty or missing component list gives null rather than an empty result. The
          // priority, issue type, version and resolution cases follow the same rule.
          if (components == null || components.Count <= 0)
          {
            return null;
          }

          return new FieldListValuesResult
          {
            Values = components.Select(component => new DorbevanListItem
            {
              Name = component.name,
              Value = component.id
            }).ToArray()
          };

        case "Jira-DueDate":
          return null;

        case "Jira-Environment":
          return null;

        // Unlike the other lists, statuses are mapped without a null or empty check.
        case "Jira-Status":
          return new FieldListValuesResult
          {
            Values = c.GetStatuses().Select(status => new DorbevanListItem
            {
              Value = status.id,
              Name = status.name
            }).ToArray()
          };

        case "Jira-Priority":
          List<Priority>? prios = c.GetPriorities();
          if (prios == null || prios.Count <= 0)
          {
            return null;
          }

          return new FieldListValuesResult
          {
            Values = prios.Select(priority => new DorbevanListItem
            {
              Name = priority.name,
              Value = priority.id
            }).ToArray()
          };

        case "Jira-Reporter":
          return null;

        case "Jira-IssueType":
          List<IssueType>? issueTypes = c.GetIssueTypes();
          if (issueTypes == null || issueTypes.Count <= 0)
          {
            return null;
          }

          return new FieldListValuesResult
          {
            Values = issueTypes.Select(issueType => new DorbevanListItem
            {
              Name = issueType.name,
              Value = issueType.id
            }).ToArray()
          };

        // Fix versions and affected versions both choose from the same project version list.
        case "Jira-FixVersions":
        case "Jira-AffectedVersions":
          List<Version>? versions = c.GetProjectVersions(
            information.ProjectID.ToString(CultureInfo.InvariantCulture));
          if (versions == null || versions.Count <= 0)
          {
            return null;
          }

          return new FieldListValuesResult
          {
            Values = versions.Select(version => new DorbevanListItem
            {
              Name = version.name,
              Value = version.id
            }).ToArray()
          };

        case "Jira-Resolution":
          List<Resolution>? resolutions = c.GetResolutions();
          if (resolutions == null || resolutions.Count <= 0)
          {
            return null;
          }

          return new FieldListValuesResult
          {
            Values = resolutions.Select(resolution => new DorbevanListItem
            {
              Name = resolution.name,
              Value = resolution.id
            }).ToArray()
          };

        case "Jira-Votes":
          return null;

        default:
          // Custom fields have no value list here. Only a key that is neither listed above nor
          // prefixed as custom is treated as invalid.
          if (information.SettingKey.StartsWith("Jira-Custom-"))
          {
            return null;
          }

          throw new ArgumentOutOfRangeException("information");
      }
    }

    /// <summary>
    /// Project name and id are copied into the result as its Name and Value.
    /// </summary>
    ProjectResult IBugTrackerApiImplementation.GetProject(ProjectInformation information)
    {
      Project restProj = getClient(information.AdvancedSettings).GetProject(information.ProjectID);
      DorbevanProject project = new DorbevanProject { Name = restProj.name, Value = restProj.id };
      return new ProjectResult { Info = project };
    }

    ProjectsResult IBugTrackerApiImplementation.GetProjects(ProjectsInformation information)
    {
      return new ProjectsResult
      {
        Infos = getClient(information.AdvancedSettings).GetProjects().Select(p => new
          DorbevanProject {Name = p.name, Value = p.id}).ToArray()
      };
    }

    /// <summary>
    /// Only custom fields are returned, each with its id as Value and its schema type. Fields stays
    /// at its default when the client returns no list.
    /// </summary>
    CustomFieldsResult IBugTrackerApiImplementation.GetCustomFields(CustomFieldsInformation information)
    {
      CustomFieldsResult cfr = new CustomFieldsResult();

      List<Field> fields = getClient(information.AdvancedSettings).GetFields();

      if (fields != null)
      {
        cfr.Fields = fields.Where(f => f.custom).Select(f => new DorbevanCustomField
        {
          Name = f.name,
          Value = f.id,
          Type = f.schema?.type
        }).ToArray();
      }

      return cfr;
    }

    /// <summary>
    /// Issue types are fetched from the server only when the caller asks for them; every other
    /// capability is fixed.
    /// </summary>
    CapabilitiesResult IBugTrackerApiImplementation.GetCapabilities(CapabilitiesInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      return new CapabilitiesResult
      {
        CanGetIssuesByFreeQuery = true,
        CanGetIssuesByIDs = true,
        CanGetIssuesByType = true,
        CanGetIssuesSearchString = true,
        IssueTypes = information.WantIssueTypes
          ? (getIssueTypes(information.AdvancedSettings))
          : null,
        AcceptsHtmlInput = true,
        AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription(),
        SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames(),
        CustomSettingsPropertyGridProvider = new JiraRestCustomSettingsPropertyGridProvider(_settings)
      };
    }

    /// <summary>
    /// A null list from the server gives an empty array, never null.
    /// </summary>
    private DorbevanListItem[] getIssueTypes(Dictionary<string, string> advancedSettings)
    {
      List<IssueType>? types = getClient(advancedSettings).GetIssueTypes();
      DorbevanListItem[] ids = types?.Select(type => new DorbevanListItem
      {
        Name = type.name,
        Value = type.id
      }).ToArray() ?? Array.Empty<DorbevanListItem>();

      return ids;
    }

    /// <summary>
    /// Builds the help text shown for the advanced settings. The custom-field example is formatted
    /// from the same "Jira-Custom-" prefix that fillAdvancedSettings parses.
    /// </summary>
    private static string getAdvancedSettingValuesDescription()
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Use the following formats for the URLs:");
      sb.AppendLine();
      sb.AppendLine("Web service URL = https://bugs.my-domain.com/");
      sb.AppendLine("Project URL = https://bugs.my-domain.com/secure/project/ViewProject.jspa?pid={ProjectID}");
      sb.AppendLine("Root URL = http://bugs.my-domain.com");
      sb.AppendLine("Ticket URL = https://bugs.my-domain.com/browse/{BugID}");

      sb.AppendLine();
      sb.AppendLine("See https://bitly.com/jira-rest-api-url-structure for details about the REST API URL format.");
      sb.AppendLine();
      sb.AppendLine(string.Format(
        "Pass custom values with a prefix '{0}', followed by the custom field ID, e.g. '{0}10000'.",
        "Jira-Custom-"));
      sb.AppendLine();
      sb.AppendLine(
        "Place cryptic values with description in angle brackets like 'Some value <5>' or 'Some other value <6>'.");
      sb.AppendLine();
      sb.AppendLine("Separator character for a multi-select field is the semicolon (';').");

      sb.AppendLine();
      sb.AppendLine("---");
      sb.AppendLine();

      sb.AppendLine(
        "To get the project ID value you can go to the admin control panel in Jira and mouse over the project you want. You will see the link address is like:");
      sb.AppendLine();
      sb.AppendLine("http://JIRA/secure/project/ViewProject.jspa?pid=10008");
      sb.AppendLine();
      sb.AppendLine("The number after pid= is your project ID (10008 in the example).");

      sb.AppendLine();
      sb.AppendLine("---");
      sb.AppendLine();
      sb.AppendLine(
        "Set 'Jira-IsCloudJira' to 'TRUE' in the advanced settings dialog, if you are using a cloud version of Jira instead of on-premises.");

      sb.AppendLine();
      sb.AppendLine("Authentication mode can be set via 'Jira-AuthMode' in the advanced settings dialog:");
      sb.AppendLine("- Basic: Use user name and password fields.");
      sb.AppendLine("  For Jira Cloud this means: user = e-mail address, password = Atlassian API token.");
      sb.AppendLine("- Bearer: Use security token field as bearer token.");
      sb.AppendLine("  Typical for Jira Data Center personal access tokens.");
      sb.AppendLine("- CustomHeader: Use security token field in a custom HTTP header.");
      sb.AppendLine("  Optional header keys: 'Jira-AuthHeaderName' and 'Jira-AuthHeaderPrefix'.");

      return sb.ToString();
    }

    /// <summary>
    /// "Jira-Custom-" appears as a prefix entry rather than a full key, and the list is sorted
    /// before it is returned.
    /// </summary>
    private static string[] getSupportedAdvancedSettingsNames()
    {
      List<string> lst = new List<string>()
      {
        "Jira-Assignee",
        "Jira-Components",
        "Jira-DueDate",
        "Jira-Environment",
        "Jira-Priority",
        "Jira-Reporter",
        "Jira-IssueType",
        "Jira-AffectedVersions",
        "Jira-FixVersions",
        "Jira-Resolution",
        "Jira-Votes",
        "Jira-Custom-",
        "Jira-IsCloudJira",
        "Jira-AuthMode",
        "Jira-AuthHeaderName",
        "Jira-AuthHeaderPrefix",
      };

      lst.Sort();

      return lst.ToArray();
    }

    /// <summary>
    /// Checks every input before any network call. It then confirms that the issue belongs to the
    /// given project before creating or updating its remote link.
    /// </summary>
    internal void UpsertReleaseReviewLink(
      string issueKey,
      string projectId,
      string globalId,
      string url,
      string status,
      Dictionary<string, string>? advancedSettings = null)
    {
      // Keys need a letter first, then letters, digits or underscores, a dash and a number without
      // leading zeros, at most 100 characters. "ABC-12" passes; "ABC-012" and "1AB-5" fail.
      if (string.IsNullOrEmpty(issueKey) ||
          issueKey.Length > 100 ||
          !Regex.IsMatch(issueKey, @"\A[A-Za-z][A-Za-z0-9_]*-[1-9][0-9]*\z"))
      {
        throw new ArgumentException(
          "Invalid Jira issue key.",
          nameof(issueKey));
      }

      // The global id must be non-blank, at most 255 characters, and free of control characters.
      if (string.IsNullOrWhiteSpace(globalId) ||
          globalId.Length > 255 ||
          globalId.Any(char.IsControl))
      {
        throw new ArgumentException(
          "Invalid Jira global link ID.",
          nameof(globalId));
      }

      // Exactly three status spellings are accepted, compared with case.
      if (status != "Passed" && status != "Blocked" && status != "Inconclusive")
      {
        throw new ArgumentException(
          "Invalid release review status.",
          nameof(status));
      }

      if (!Uri.TryCreate(url, UriKind.Absolute, out Uri? uri) ||
          uri.Scheme != Uri.UriSchemeHttps &&
          (!uri.IsLoopback || uri.Scheme != Uri.UriSchemeHttp) ||
          uri.UserInfo.Length != 0 ||
          uri.Query.Length != 0 ||
          uri.Fragment.Length != 0)
      {
        throw new ArgumentException(
          "Invalid release review URL.",
          nameof(url));
      }

      if (string.IsNullOrWhiteSpace(projectId))
      {
        throw new ArgumentException(
          "Missing Jira project ID.",
          nameof(projectId));
      }

      JiraClient client = getClient(advancedSettings);

      // Requests only the project field, which is all the checks below need.
      Issue? issue = client.GetIssue(issueKey, new[] { "project" });
      string? internalIssueId = issue?.id;

      // The internal id must be all ASCII digits, and the issue's project id must equal projectId
      // exactly. A key from another project is therefore reported as not found.
      if (internalIssueId == null ||
          internalIssueId.Length == 0 ||
          internalIssueId.Any(character => !char.IsAsciiDigit(character)) ||
          !string.Equals(
            issue!.fields?.project?.id,
            projectId,
            StringComparison.Ordinal))
      {
        throw new KeyNotFoundException(
          "Jira issue not found in the configured project.");
      }

      // The link is written against the numeric internal id, using the parsed URI's absolute form.
      client.UpsertReleaseReviewLink(
        internalIssueId,
        globalId,
        uri.AbsoluteUri,
        status);
    }

    #region Private types
    /// <summary>
    /// Gives {"id": ...} objects for the version and component lists; Newtonsoft.Json's default
    /// naming keeps the lowercase property name as the JSON key.
    /// </summary>
    private class IDElement
    {
      public object? id { get; set; }
    }
    #endregion Private types
  }
}
