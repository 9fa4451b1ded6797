using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using Xunit;

namespace SybeNix.Tests.Web;

public sealed partial class WebServerFixture
{
    /// <summary>
    /// The program's own service provider.
    /// </summary>
    public IServiceProvider Services => factory.Services;

    /// <summary>
    /// The admin creates a project and upgrades it to the current schema; answers its id.
    /// </summary>
    public async Task<string> CreateUpgradedProjectAsync(HttpClient admin, string name)
    {
        var create = new HttpRequestMessage(HttpMethod.Post, "/admin/opened-projects/create");
        create.Headers.Accept.ParseAdd("application/json");
        var created = await SendFormAsync(admin, AdminTokenPage, create, new() { ["ProjectName"] = name, ["DatabaseKind"] = "vistadb" });
        string loginPath = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("switchUrl").GetString()!;
        string projectId = Uri.UnescapeDataString(loginPath.Split("Project=")[1].Split('&')[0]);
        var upgraded = await SendFormAsync(admin, AdminTokenPage, new HttpRequestMessage(HttpMethod.Post, "/admin/projects/upgrade"),
            new() { ["ProjectUnique"] = projectId, ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString() });
        Assert.True((await upgraded.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Succeeded").GetBoolean());
        return projectId;
    }

    /// <summary>
    /// A client signed in to the project as its "admin" user (no password in a new project).
    /// </summary>
    public async Task<HttpClient> SignInProjectAsync(string projectId)
    {
        HttpClient client = CreateClient();
        var signedIn = await PostFormAsync(client, SignInTokenPage, "/project/account/login",
            new() { ["ProjectId"] = projectId, ["UserName"] = "admin", ["Password"] = "" });
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
        return client;
    }

    /// <summary>
    /// Sends a request with the antiforgery token of the page: as form field, or as header for a JSON body.
    /// </summary>
    public static async Task<HttpResponseMessage> SendFormAsync(HttpClient client, string pagePath, HttpRequestMessage request,
        Dictionary<string, string>? fields = null)
    {
        string token = AntiforgeryToken().Match(await client.GetStringAsync(pagePath)).Groups[1].Value;
        if (fields == null)
            request.Headers.Add("RequestVerificationToken", token);
        else
        {
            fields["__RequestVerificationToken"] = token;
            request.Content = new FormUrlEncodedContent(fields);
        }
        return await client.SendAsync(request);
    }

    /// <summary>
    /// Switches MCP (and its write actions) on for the server and the project through their key pages,
    /// and makes a project API key with the given write capabilities; answers its secret.
    /// </summary>
    public async Task<string> CreateProjectApiKeyAsync(HttpClient admin, HttpClient user, params string[] writeCapabilities)
    {
        var settings = new Dictionary<string, string> { ["IsEnabled"] = "true", ["WritesEnabled"] = "true" };
        Assert.Equal(HttpStatusCode.Redirect, (await PostFormAsync(admin, "/admin/mcp/api-keys/manage", "/admin/mcp/api-keys/settings", new(settings))).StatusCode);
        Assert.Equal(HttpStatusCode.Redirect, (await PostFormAsync(user, "/project/mcp/api-keys/manage", "/project/mcp/api-keys/settings", new(settings))).StatusCode);
        var create = new HttpRequestMessage(HttpMethod.Post, "/project/mcp/api-keys")
        {
            Content = JsonContent.Create(new { Label = "tests", AllowedWriteCapabilities = writeCapabilities })
        };
        var created = await SendFormAsync(user, "/project/mcp/api-keys/manage", create);
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        return (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("secret").GetString()!;
    }

    /// <summary>
    /// Runs the query on the project as the scheduled jobs load it.
    /// </summary>
    public T WithProject<T>(string projectId, Func<Project, T> query)
    {
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetForScheduledMaintenance(projectId, Services.GetRequiredService<AdminAppManager>());
        return query(loaded.Project);
    }
}
