/*
 * Exercises the project's programmatic entry points end to end against the shared web server
 * fixture. Each fact signs in the admin, creates a project, opens a project session and mints a
 * project API key, sometimes scoped to one capability. It then drives either the JSON-RPC endpoint
 * at /mcp through RpcAsync or the operations routes through Operation. Both helpers attach the
 * bearer key and the project id header, so a key is always presented together with the project it
 * claims. Actions run in two steps, prepare then commit, and the preview token returned by prepare
 * is what commit consumes.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The programmatic surface: MCP's JSON-RPC endpoint and the operations API over the same tools,
/// with a project API key made on the project's key page.
/// </summary>
[Collection("WebServer")]
public sealed class WebApiTests(WebServerFixture server)
{
    /// <summary>
    /// Posts one JSON-RPC request and returns the parsed body. It asserts HTTP 200 on every call,
    /// so refusals and protocol errors are expected inside the JSON-RPC error object rather than as
    /// HTTP status codes. A null key sends no Authorization header, which is how the keyless case
    /// below is produced.
    /// </summary>
    static async Task<JsonElement> RpcAsync(HttpClient client, string? key, string projectId, object request)
    {
        var message = new HttpRequestMessage(HttpMethod.Post, "/mcp") { Content = JsonContent.Create(request) };
        if (key != null)
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", key);
        message.Headers.Add("X-GARRAVIO-Project-UniqueId", projectId);
        var response = await client.SendAsync(message);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>
    /// Builds the request but does not send it. Unlike RpcAsync, the key is required and the status
    /// is left for the caller to check, because the operations API reports refusal with an HTTP
    /// status. A body is serialized as JSON only when given, so GET requests carry no content.
    /// </summary>
    static HttpRequestMessage Operation(HttpMethod method, string path, string key, string projectId, object? body = null)
    {
        var message = new HttpRequestMessage(method, path);
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", key);
        message.Headers.Add("X-GARRAVIO-Project-UniqueId", projectId);
        if (body != null)
            message.Content = JsonContent.Create(body);
        return message;
    }

    [Fact]
    public async Task McpListsAndCallsToolsWithTheProjectsKeyAndRefusesOtherCallers()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "McpOwn");
        string otherId = await server.CreateUpgradedProjectAsync(admin, "McpOther");
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user);
        using HttpClient client = server.CreateClient();

        // The handshake and tool listing come before the call. The freshly upgraded project has no
        // runs yet, so the read tool's OpenRuns array is expected to be empty.
        JsonElement initialized = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 1, method = "initialize" });
        Assert.Equal("2024-11-05", initialized.GetProperty("result").GetProperty("protocolVersion").GetString());
        JsonElement tools = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 2, method = "tools/list" });
        Assert.Contains(tools.GetProperty("result").GetProperty("tools").EnumerateArray(), tool => tool.GetProperty("name").GetString() == "garravio_my_work_read");
        JsonElement called = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 3, method = "tools/call",
            @params = new { name = "garravio_my_work_read", arguments = new { } } });
        Assert.False(called.GetProperty("result").GetProperty("isError").GetBoolean());
        Assert.Equal(0, called.GetProperty("result").GetProperty("structuredContent").GetProperty("OpenRuns").GetArrayLength());

        // Both refusals carry the same server-defined code. One sends no key at all. The other
        // sends a valid key with a different project's id, which shows the key is accepted only
        // for the project it was made on.
        JsonElement keyless = await RpcAsync(client, null, projectId, new { jsonrpc = "2.0", id = 4, method = "tools/list" });
        Assert.Equal(-32001, keyless.GetProperty("error").GetProperty("code").GetInt32());
        JsonElement foreign = await RpcAsync(client, key, otherId, new { jsonrpc = "2.0", id = 5, method = "tools/list" });
        Assert.Equal(-32001, foreign.GetProperty("error").GetProperty("code").GetInt32());
    }

    [Fact]
    public async Task OperationsApiListsTheToolsAndInvokesAProjectAction()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "Operations");
        using HttpClient user = await server.SignInProjectAsync(projectId);
        // The extra argument grants the key the one capability the prepare call names. The MCP
        // fact above mints its key without one, which is enough for listing and reading.
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.test-unit.create");
        using HttpClient client = server.CreateClient();

        var list = await client.SendAsync(Operation(HttpMethod.Get, "/api/v1/operations", key, projectId));
        Assert.Equal(HttpStatusCode.OK, list.StatusCode);
        Assert.Contains((await list.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("operations").EnumerateArray(),
            operation => operation.GetProperty("name").GetString() == "garravio_project_action_prepare");
        // The same route with no bearer key and no project header is refused with 401 rather than
        // answered with an empty list.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/v1/operations")).StatusCode);

        // The idempotency key gets a fresh GUID on each run, so no two runs ever send the same
        // one.
        var prepared = await client.SendAsync(Operation(HttpMethod.Post, "/api/v1/operations/garravio_project_action_prepare", key, projectId,
            new { capabilityId = "project.test-unit.create", idempotencyKey = "create-unit-" + Guid.NewGuid().ToString("N"), arguments = new { title = "Sign-in" } }));
        Assert.Equal(HttpStatusCode.OK, prepared.StatusCode);
        // Besides the capability id, the preview token from the prepare response's data object is
        // all the commit request carries.
        string token = (await prepared.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetProperty("previewToken").GetString()!;
        var committed = await client.SendAsync(Operation(HttpMethod.Post, "/api/v1/operations/garravio_project_action_commit", key, projectId,
            new { capabilityId = "project.test-unit.create", previewToken = token }));
        Assert.Equal(HttpStatusCode.OK, committed.StatusCode);

        // Reads the project's database directly, bypassing the web layer, to confirm that the
        // committed title was written to the TestSuits table.
        Assert.Equal("Sign-in", server.WithProject(projectId, project => project.DataQuerier.ExecuteRow("SELECT [Title] FROM [TestSuits]")["Title"]));
    }

    [Fact]
    public async Task McpUpdatingAFolderWithAnImageToItsOwnTextReportsNoChange()
    {
        string projectId = await server.CreateExampleProjectAsync("McpUnchangedFolder");
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.test-container.update");
        using HttpClient client = server.CreateClient();
        // The folder's description holds an image, stored with the image folder placeholder.
        string description = $"<p>Scope</p><img src=\"http://pseudo-image-folder-path/{Guid.NewGuid()}.png\">";
        // The folder is first saved through the project's own update page. The action is then
        // given the identical title and HTML, image placeholder included. Committing it must
        // therefore report changed as false.
        await user.PostAsJsonAsync("/project/performed-tests/update-basics", new { Id = 1, ItemKind = "container", Title = "Release 1.0", DescriptionHtml = description });

        // Wraps tools/call and unwraps result.structuredContent.data. It reuses id 1 for every
        // request because each HTTP call is answered on its own.
        async Task<JsonElement> call(string name, object arguments) => (await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 1, method = "tools/call",
            @params = new { name, arguments } })).GetProperty("result").GetProperty("structuredContent").GetProperty("data");
        string token = (await call("garravio_project_action_prepare", new { capabilityId = "project.test-container.update", idempotencyKey = "folder-" + Guid.NewGuid().ToString("N"),
            arguments = new { itemId = 1, title = "Release 1.0", descriptionHtml = description } })).GetProperty("previewToken").GetString()!;
        JsonElement committed = await call("garravio_project_action_commit", new { capabilityId = "project.test-container.update", previewToken = token });
        Assert.False(committed.GetProperty("result").GetProperty("changed").GetBoolean());
    }

    [Fact]
    public async Task McpCreatesAReleaseThatTheReleasesPageListsAndExportsItsOverviewAsAPdf()
    {
        string projectId = await server.CreateExampleProjectAsync("McpRelease");
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.release-context.create");
        using HttpClient client = server.CreateClient();

        // The arguments are nested twice. The outer object holds the prepare tool's own
        // parameters. The inner one holds the capability's arguments: the release title and the
        // run ids it covers, here run 1 of the example project.
        JsonElement prepared = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 1, method = "tools/call", @params = new { name = "garravio_project_action_prepare",
            arguments = new { capabilityId = "project.release-context.create", idempotencyKey = "release-" + Guid.NewGuid().ToString("N"), arguments = new { title = "Release 2.0", testRunIds = new[] { 1 } } } } });
        string token = prepared.GetProperty("result").GetProperty("structuredContent").GetProperty("data").GetProperty("previewToken").GetString()!;
        JsonElement committed = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 2, method = "tools/call", @params = new { name = "garravio_project_action_commit",
            arguments = new { capabilityId = "project.release-context.create", previewToken = token } } });
        Assert.False(committed.GetProperty("result").GetProperty("isError").GetBoolean());

        // The release created over MCP must also appear on the project's ordinary releases page.
        Assert.Contains("Release 2.0", await user.GetStringAsync("/project/releases"));
        // Its overview, whose metric sources are the run's results, is captured and exported as a PDF.
        string releaseId = committed.GetProperty("result").GetProperty("structuredContent").GetProperty("data").GetProperty("result").GetProperty("itemId").GetString()!;
        // The overview read returns a report and its reportId. Export takes that id and returns a
        // resource URI. resources/read then returns the file base64-encoded in contents[0].blob.
        JsonElement overview = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 3, method = "tools/call", @params = new { name = "garravio_release_overview_read",
            arguments = new { targetId = releaseId, targetRunIds = new[] { 1 } } } });
        JsonElement report = overview.GetProperty("result").GetProperty("structuredContent").GetProperty("data");
        Assert.NotEqual(0, report.GetProperty("report").GetProperty("MetricSources").GetArrayLength());
        JsonElement export = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 4, method = "tools/call", @params = new { name = "garravio_release_overview_export",
            arguments = new { reportId = report.GetProperty("reportId").GetString() } } });
        JsonElement pdf = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 5, method = "resources/read",
            @params = new { uri = export.GetProperty("result").GetProperty("structuredContent").GetProperty("data").GetProperty("resourceUri").GetString() } });
        // The decoded bytes must begin with the PDF file signature.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(pdf.GetProperty("result").GetProperty("contents")[0].GetProperty("blob").GetString()!)));
    }

    [Fact]
    public void McpArgumentsOutsideTheDecimalRangeAreInvalidParamsAndAnAdditionalPropertiesSchemaLeavesExtrasUnchecked()
    {
        // Calls the validator directly, without HTTP. 1e300 is valid JSON but beyond decimal's
        // range, so it must raise McpInvalidParamsException instead of overflowing. When
        // additionalProperties is a schema rather than false, an undeclared property must pass
        // without throwing.
        var numbers = JObject.Parse("""{"type":"object","properties":{"limit":{"type":"number"}}}""");
        Assert.Throws<McpInvalidParamsException>(() => McpInputSchemaValidator.Validate(numbers, JObject.Parse("""{"limit":1e300}"""), false));
        var open = JObject.Parse("""{"type":"object","additionalProperties":{"type":"string"}}""");
        McpInputSchemaValidator.Validate(open, JObject.Parse("""{"note":"kept"}"""), false);
    }

    [Fact]
    public async Task McpAnswersACallWithArrayParamsOrAnObjectMethodWithAJsonRpcError()
    {
        using HttpClient client = server.CreateClient();
        // Sent with no key and a project id of "none", so the malformed shape is reported instead
        // of the missing key. Array params get the standard JSON-RPC Invalid params code, and an
        // object in place of the method string gets Invalid Request.
        JsonElement arrayParams = await RpcAsync(client, null, "none", new { jsonrpc = "2.0", id = 1, method = "tools/call", @params = new[] { "garravio_my_work_read" } });
        Assert.Equal(-32602, arrayParams.GetProperty("error").GetProperty("code").GetInt32());
        JsonElement objectMethod = await RpcAsync(client, null, "none", new { jsonrpc = "2.0", id = 2, method = new { name = "tools/call" } });
        Assert.Equal(-32600, objectMethod.GetProperty("error").GetProperty("code").GetInt32());
    }

    [Fact]
    public async Task McpRefusesAnActionContextItemIdPastTheIntRangeAsInvalidArguments()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "McpLargeItemId");
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.test-container.update");
        using HttpClient client = server.CreateClient();

        // 3,000,000,000 exceeds int's maximum of 2,147,483,647. The item id is therefore refused
        // as an argument error, reported as actionErrorCode InvalidArguments inside the error data
        // rather than as an overflow.
        JsonElement refused = await RpcAsync(client, key, projectId, new { jsonrpc = "2.0", id = 1, method = "tools/call", @params = new { name = "garravio_project_action_context",
            arguments = new { capabilityId = "project.test-container.update", itemKind = "test-container", itemId = 3_000_000_000L } } });
        Assert.Equal("InvalidArguments", refused.GetProperty("error").GetProperty("data").GetProperty("actionErrorCode").GetString());
    }
}
