using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;

namespace SybeNix.Tests.Web;

/// <summary>
/// Projects made from the "Example values" template, project users signed in, and what the tests set up past the web
/// pages: a user past the licence check, an empty project.
/// </summary>
public sealed partial class WebServerFixture
{
    /// <summary>
    /// The admin creates the project from the "Example values" template (of the current schema); the answer is its
    /// unique ID.
    /// </summary>
    public async Task<string> CreateExampleProjectAsync(string name)
    {
        using HttpClient admin = CreateClient();
        await SignInAdminAsync(admin);
        var create = new HttpRequestMessage(HttpMethod.Post, "/admin/opened-projects/create");
        create.Headers.Accept.ParseAdd("application/json");
        JsonElement created = await (await SendAdminFormAsync(admin, create, new() { ["ProjectName"] = name, ["FillWithExampleValues"] = "true" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        return WebServerTests.ProjectId(created.GetProperty("switchUrl").GetString()!);
    }

    /// <summary>
    /// An "Example values" project with its test folders shown (the UI setting "Test containers enabled"), its admin signed in.
    /// </summary>
    public async Task<HttpClient> SignInExampleProjectWithFoldersAsync(string name)
    {
        HttpClient user = await SignInProjectAsync(await CreateExampleProjectAsync(name));
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["TestContainersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        return user;
    }

    /// <summary>
    /// Connects the signed-in project to the bug-tracker stand-in's GitLab (project 42) through the settings page; the
    /// tracker's settings need a group role (README), so the admin first joins a new group of testers (ID 2).
    /// </summary>
    public static Task<HttpResponseMessage> ConnectGitLabAsync(HttpClient user, string url, bool importCases = false) => ConnectBugTrackerAsync(user, new
    {
        BugTrackerIsActive = true, BugtrackerType = 14, BugTrackerRootUrl = url, BugTrackerWebServiceUrl = url, BugTrackerProjectId = 42,
        BugTrackerSecurityToken = "token", ChangeBugTrackerSecurityToken = true, EnableTestCaseImportFromBugTracker = importCases,
    });

    /// <summary>
    /// Connects the signed-in project to the bug-tracker stand-in's Mantis (project 1), as <see cref="ConnectGitLabAsync"/> does.
    /// </summary>
    public static Task<HttpResponseMessage> ConnectMantisAsync(HttpClient user, string url) => ConnectBugTrackerAsync(user, new
    {
        BugTrackerIsActive = true, BugtrackerType = 0, BugTrackerRootUrl = url, BugTrackerWebServiceUrl = url, BugTrackerProjectId = 1,
        BugTrackerUserName = "tester", BugTrackerPassword = "secret", ChangeBugTrackerPassword = true,
        BugTrackerSecurityToken = "token", ChangeBugTrackerSecurityToken = true,
    });

    private static async Task<HttpResponseMessage> ConnectBugTrackerAsync(HttpClient user, object settings)
    {
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        return await SendFormAsync(user, "/project/bugtracker-settings", new(HttpMethod.Post, "/project/bugtracker-settings/save") { Content = JsonContent.Create(settings) });
    }

    public static Task<HttpResponseMessage> SignInProjectAsync(HttpClient client, string projectId, string userName, string password) =>
        PostFormAsync(client, SignInTokenPage, "/project/account/login",
            new() { ["ProjectId"] = projectId, ["UserName"] = userName, ["Password"] = password });

    /// <summary>
    /// Stores a project user as the project's own user manager does, past the web editor's licence check (the
    /// licensing stand-in allows no seat): the project opened as the web server opens it.
    /// </summary>
    public void AddProjectUser(string folderPath, string userName, string password) => WithProject(folderPath, project =>
    {
        var user = project.UserManager.CreateNewUser();
        user.SamName = userName;
        user.Name = userName;
        user.IsActive = true;
        user.Password = password;
        user.Store();
    });

    /// <summary>
    /// Deletes the test plan that upgrading the blank template leaves ("Created automatically while upgrading"),
    /// which no page deletes yet, so that the project is empty again.
    /// </summary>
    public void DeleteUpgradePlaceholderPlan(string folderPath) => WithProject(folderPath, project =>
    {
        foreach (var plan in project.TestPlanManager.GetAllTestPlansDeepFlat())
            plan.Delete();
    });

    /// <summary>
    /// A requirements document holding one requirement, made by the web server's own requirement structure service as the
    /// project's admin user (no project page creates requirements yet); the answer is the requirement's ID.
    /// </summary>
    public int AddRequirement(string folderPath, string title, string descriptionHtml)
    {
        int id = 0;
        WithProject(folderPath, project =>
        {
            var service = new RequirementStructureService();
            var admin = project.UserManager.GetAllUsers().First(user => user.SamName == "admin");
            var document = service.CreateDocument(project, admin, null, "Specification").Item;
            id = service.CreateChapter(project, admin, document, null, title, descriptionHtml).Item.ID;
        });
        return id;
    }

    void WithProject(string folderPath, Action<Project> action)
    {
        var host = new FastWebApiHost(factory.Services.GetRequiredService<IHttpContextAccessor>());
        host.Initialize();
        var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        try
        {
            host.SetCurrentProject(project);
            project.Load(new DirectoryInfo(folderPath));
            action(project);
        }
        finally
        {
            project.Close(null, false);
        }
    }
}
