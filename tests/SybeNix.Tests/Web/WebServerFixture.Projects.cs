using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Projects made by the program's own admin jobs, their users signed in, and the service API key
/// the Windows client sends.
/// </summary>
public sealed partial class WebServerFixture
{
    public const string ServiceApiKey = "desktop-service-key";

    // Read by Program from the "Settings" section before the host is built.
    static WebServerFixture() => Environment.SetEnvironmentVariable("Settings__serviceApiKey", ServiceApiKey);

    /// <summary>
    /// The admin creates the project and upgrades it to the current schema; the answer is its
    /// unique ID and folder.
    /// </summary>
    public async Task<(string ProjectId, string FolderPath)> CreateUpgradedProjectAsync(string name)
    {
        using HttpClient admin = CreateClient();
        await SignInAdminAsync(admin);
        var create = new HttpRequestMessage(HttpMethod.Post, "/admin/opened-projects/create");
        create.Headers.Accept.ParseAdd("application/json");
        JsonElement created = await (await SendAdminFormAsync(admin, create, new() { ["ProjectName"] = name, ["DatabaseKind"] = "vistadb" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        string projectId = Uri.UnescapeDataString(created.GetProperty("switchUrl").GetString()!.Split("Project=")[1].Split('&')[0]);
        var upgraded = await SendAdminFormAsync(admin, new HttpRequestMessage(HttpMethod.Post, "/admin/projects/upgrade"), new()
        {
            ["ProjectUnique"] = projectId, ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString()
        });
        Assert.True((await upgraded.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Succeeded").GetBoolean());
        return (projectId, created.GetProperty("folderPath").GetString()!);
    }

    /// <summary>
    /// Signs the project's "admin" user (no password in a new project) in on the client.
    /// </summary>
    public async Task SignInProjectAdminAsync(HttpClient client, string projectId)
    {
        var signedIn = await PostFormAsync(client, SignInTokenPage, "/project/account/login",
            new() { ["ProjectId"] = projectId, ["UserName"] = "admin", ["Password"] = "" });
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
    }

    static Task<HttpResponseMessage> SendAdminFormAsync(HttpClient client, HttpRequestMessage request, Dictionary<string, string> fields) =>
        SendFormAsync(client, AdminTokenPage, request, fields);
}
