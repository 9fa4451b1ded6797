/*
 * Runs the bug tracker client of each tracker type against a local TrackerServer. It adds issues
 * and notes, then reads them back both from the server's record and through the client. Settings
 * points each type at its own path under the server's base URL and gives it a dictionary as
 * backend storage. The last test checks the rule that plain HTTP is accepted only for loopback
 * addresses, both in the URL checks and in the client before it sends anything.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerServer;
using Xunit;
using Api = BugTrackerApi.Common.BugTrackerApi;

namespace SybeNix.Tests.BugTracker;

public class BugTrackerApiTests
{
    /// <summary>
    /// The project id placed in the advanced settings of the Azure DevOps type.
    /// </summary>
    const string AzureProject = "6ce954b1-ce1f-45d1-b94d-e6bf2464ba2c";

    // The project's settings, where Redmine keeps its custom connection settings.
    sealed class ProjectSettings : Dictionary<string, object>, IBugTrackerApiSettingsBackendStorage
    {
        /// <summary>
        /// Writing a name again overwrites its earlier value.
        /// </summary>
        public void PersistValue(string name, object value) => this[name] = value;
        /// <summary>
        /// A name that was never stored yields the fallback value.
        /// </summary>
        public object RetrieveValue(string name, object fallBackValue) => TryGetValue(name, out var value) ? value : fallBackValue;
    }

    static BugTrackerApiSettings Settings(BugTrackerType type, string baseUrl)
    {
        // Every type gets the same user, password and token, and each settings object gets its own
        // empty storage.
        var settings = new BugTrackerApiSettings { Type = type, UserName = "tester", Password = "secret", TokenString = "token", BackendStorage = new ProjectSettings() };
        // Each type is reached under its own path on the same server; GitHub has no case here and
        // uses the base URL itself.
        settings.WebServiceUrl = baseUrl + type switch
        {
            BugTrackerType.MantisBugTracker => "mantis/api/rest/",
            BugTrackerType.Redmine => "redmine/",
            BugTrackerType.FogBugz => "fogbugz/",
            BugTrackerType.RequestTracker => "rt/REST/1.0",
            BugTrackerType.PivotalTracker => "pivotal/services/v3",
            BugTrackerType.JiraRest => "jira/",
            BugTrackerType.AzureDevOps => "azure/org/",
            BugTrackerType.GitLab => "gitlab/",
            _ => "",
        };
        // Only the Azure DevOps type gets this project id.
        if (type == BugTrackerType.AzureDevOps) settings.AdvancedSettings = new() { [AzureDevOpsSettings.ProjectIdKey] = AzureProject };
        return settings;
    }

    [Theory]
    [InlineData(BugTrackerType.MantisBugTracker, "mantis")]
    [InlineData(BugTrackerType.Redmine, "redmine")]
    [InlineData(BugTrackerType.FogBugz, "fogbugz")]
    [InlineData(BugTrackerType.RequestTracker, "rt")]
    [InlineData(BugTrackerType.PivotalTracker, "pivotal")]
    [InlineData(BugTrackerType.JiraRest, "jira")]
    [InlineData(BugTrackerType.AzureDevOps, "azure")]
    [InlineData(BugTrackerType.GitLab, "gitlab")]
    [InlineData(BugTrackerType.GitHub, "github")]
    public void Adds_an_issue_and_a_note_and_reads_them_back(BugTrackerType type, string tracker)
    {
        // The server is disposed when the test ends, so each case starts with no issues.
        using var server = new TrackerServer();
        var api = new Api(Settings(type, server.BaseUrl));
        const int project = 42;

        var added = api.AddIssue(new IssueAddInformation { ProjectID = project, Issue = new DorbevanIssue { Summary = "Login fails", Description = "Press OK twice." } });
        api.AddNote(new NoteAddInformation { ProjectID = project, BugID = added.IssueID, Note = "Seen again in build 7." });

        // The server records issues per tracker path, so exactly one issue must have arrived under
        // this tracker.
        var stored = Assert.Single(server.Issues(tracker));
        Assert.Equal(added.IssueID, stored.Id);
        Assert.Equal(("Login fails", "Seen again in build 7."), (stored.Summary, Assert.Single(stored.Notes).Text));
        Assert.True(api.IssueIDExists(new IssueIDExistsInformation { ProjectID = project, BugID = added.IssueID }).Exists);

        // FogBugz and Request Tracker read neither issues nor notes back; Pivotal Tracker reads issues through the project list.
        if (type is BugTrackerType.FogBugz or BugTrackerType.RequestTracker) return;
        // Pivotal Tracker reads the issue through the project list filtered by id; the others read
        // it directly, with string ids.
        var issue = type == BugTrackerType.PivotalTracker
            ? Assert.Single(api.GetIssuesForProject(new IssuesForProjectInformation { ProjectID = project, IssueIDs = [added.IssueID.ToString()] }).Issues)
            : api.GetIssue(new IssueInformation { ProjectID = project.ToString(), IssueID = added.IssueID.ToString() }).Issue;
        Assert.Equal(added.IssueID.ToString(), issue.IssueID);
        Assert.Equal("Login fails", issue.Summary);
        // The note added above is the issue's only note.
        var note = Assert.Single(api.GetNotesForIssue(new NotesQueryInformation { ProjectID = project, BugID = added.IssueID }).Notes);
        Assert.Equal("Seen again in build 7.", note.NoteText);
    }

    // FogBugz and Request Tracker have no issue list in their clients.
    [Theory]
    [InlineData(BugTrackerType.MantisBugTracker)]
    [InlineData(BugTrackerType.Redmine)]
    [InlineData(BugTrackerType.PivotalTracker)]
    [InlineData(BugTrackerType.JiraRest)]
    [InlineData(BugTrackerType.AzureDevOps)]
    [InlineData(BugTrackerType.GitLab)]
    [InlineData(BugTrackerType.GitHub)]
    public void Lists_a_projects_issues_and_searches_them(BugTrackerType type)
    {
        using var server = new TrackerServer();
        var api = new Api(Settings(type, server.BaseUrl));
        const int project = 42;
        int Add(string summary) => api.AddIssue(new IssueAddInformation { ProjectID = project, Issue = new DorbevanIssue { Summary = summary, Description = "Seen in build 7." } }).IssueID;
        // The ids are kept as strings in the order they were created.
        var ids = new[] { Add("Login fails"), Add("Crash on save") }.Select(id => id.ToString()).ToArray();

        var all = api.GetIssuesForProject(new IssuesForProjectInformation { ProjectID = project }).Issues;
        // The listed ids are sorted as strings before being compared with the creation order.
        Assert.Equal(ids, all.Select(i => i.IssueID).OrderBy(id => id));
        // The lower-case search text finds Login fails, so the search ignores letter case.
        var found = Assert.Single(api.GetIssuesForProject(new IssuesForProjectInformation { ProjectID = project, SearchText = "login" }).Issues);
        Assert.Equal((ids[0], "Login fails"), (found.IssueID, found.Summary));
    }

    [Fact]
    public void Jira_sends_a_single_choice_select_custom_field_as_one_option()
    {
        using var server = new TrackerServer();
        var api = new Api(Settings(BugTrackerType.JiraRest, server.BaseUrl));

        // Custom field 10000 is the stand-in's single-choice select list.
        var issue = new DorbevanIssue { Summary = "Login fails", Description = "Press OK twice.", AdvancedSettings = new() { ["Jira-Custom-10000"] = "High" } };
        api.AddIssue(new IssueAddInformation { ProjectID = 42, Issue = issue });

        // The issue is stored, so the server accepted how the field was sent.
        Assert.Equal("Login fails", Assert.Single(server.Issues("jira")).Summary);
    }

    [Fact]
    public void Redmine_searches_the_issues_beyond_the_first_page()
    {
        using var server = new TrackerServer();
        var api = new Api(Settings(BugTrackerType.Redmine, server.BaseUrl));
        const int project = 42;
        int Add(string summary) => api.AddIssue(new IssueAddInformation { ProjectID = project, Issue = new DorbevanIssue { Summary = summary, Description = "Seen in build 7." } }).IssueID;
        // Twenty-five issues come before the match.
        for (int i = 1; i <= 25; i++) Add("Login fails " + i);
        // The only match is the last of twenty-six issues.
        int last = Add("Crash on save");

        var found = Assert.Single(api.GetIssuesForProject(new IssuesForProjectInformation { ProjectID = project, SearchText = "crash" }).Issues);
        Assert.Equal(last.ToString(), found.IssueID);
    }

    [Fact]
    public void Redmine_lists_the_projects_beyond_the_first_page()
    {
        using var server = new TrackerServer();
        var api = new Api(Settings(BugTrackerType.Redmine, server.BaseUrl));

        // The stand-in knows a project by the issues filed in it.
        for (int project = 1; project <= 26; project++) api.AddIssue(new IssueAddInformation { ProjectID = project, Issue = new DorbevanIssue { Summary = "Login fails", Description = "Seen in build 7." } });

        // Every one of the twenty-six projects is listed.
        Assert.Equal(26, api.GetProjects(new ProjectsInformation()).Infos.Length);
    }

    [Fact]
    public void Plain_http_is_allowed_only_for_loopback_addresses()
    {
        // Plain HTTP passes for loopback addresses, and HTTPS passes for any host.
        Assert.True(GitHubSettings.IsValidBaseUrl("http://127.0.0.1:8080/"));
        Assert.True(GitLabSettings.IsValidBaseUrl("http://localhost/gitlab/"));
        Assert.True(AzureDevOpsSettings.IsValidOrganizationUrl("https://dev.example.com/org/"));
        // Plain HTTP to a host that is not a loopback address fails each check.
        Assert.False(GitHubSettings.IsValidBaseUrl("http://github.example.com/"));
        Assert.False(GitLabSettings.IsValidBaseUrl("http://gitlab.example.com/"));
        Assert.False(AzureDevOpsSettings.IsValidOrganizationUrl("http://dev.example.com/org/"));

        // The client refuses such an address before sending anything, with the message from its resources.
        var api = new Api(new BugTrackerApiSettings { Type = BugTrackerType.GitHub, WebServiceUrl = "http://github.example.com/", TokenString = "token" });
        var refused = Assert.Throws<GitHubApiException>(() => api.GetProject(new ProjectInformation { ProjectID = "42" }));
        Assert.Contains("plain HTTP only for a loopback address", refused.Message);
    }
}
