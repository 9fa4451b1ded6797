using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Tests.Web;
using Xunit;

namespace SybeNix.Tests.Ci;

/// <summary>
/// The CI tool run as a process, as a pipeline runs it, against the web server's operations API.
/// </summary>
[Collection("WebServer")]
public sealed class CiToolTests(WebServerFixture server) : IDisposable
{
    readonly DirectoryInfo _folder = Directory.CreateTempSubdirectory("sybenix-ci-");

    public void Dispose() => _folder.Delete(true);

    (int ExitCode, string Output, string Error) Run(string key, params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = _folder.FullName,
        };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SybeNix.Ci.dll"));
        foreach (var arg in args) startInfo.ArgumentList.Add(arg);
        startInfo.Environment["GARRAVIO_API_KEY"] = key;
        startInfo.Environment.Remove("GARRAVIO_BASE_URL");
        startInfo.Environment.Remove("GARRAVIO_PROJECT_UNIQUE_ID");
        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        Assert.True(process.WaitForExit(120_000));
        return (process.ExitCode, output.Result, error.Result);
    }

    [Fact]
    public async Task A_dry_run_upload_previews_a_JUnit_and_a_TRX_report_without_writing_results()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "CiUpload");
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user);
        int runId = server.WithProject(projectId, project =>
        {
            var container = project.TestContainerManager.CreateNewTestContainer();
            container.Name = "Release 1";
            container.Store();
            var plan = project.TestRunManager.CreateNewTestPlan();
            plan.Name = "Regression";
            plan.TestContainer = container;
            plan.Store();
            var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
            environment.Name = "Linux";
            environment.TestPlan = plan;
            environment.Store();
            var run = project.TestRunManager.CreateNewTestRun();
            run.Name = "Nightly";
            run.TestPlan = plan;
            run.TestEnvironment = environment;
            run.State = TestRunState.InProgress;
            run.Store();
            return run.ID;
        });
        File.WriteAllText(Path.Combine(_folder.FullName, "junit.xml"),
            "<testsuite name=\"login\"><testcase classname=\"Login\" name=\"accepts a valid password\" time=\"0.5\"/>" +
            "<testcase classname=\"Login\" name=\"refuses a wrong password\"><failure message=\"no error shown\"/></testcase></testsuite>");
        Directory.CreateDirectory(Path.Combine(_folder.FullName, "trx"));
        File.WriteAllText(Path.Combine(_folder.FullName, "trx", "nightly.trx"),
            "<TestRun xmlns=\"http://microsoft.com/schemas/VisualStudio/TeamTest/2010\"><Results>" +
            "<UnitTestResult testId=\"9d2c6a8e-1f3b-4c5d-8e7f-0a1b2c3d4e5f\" testName=\"Export.WritesCsv\" outcome=\"Passed\" duration=\"00:00:01\"/>" +
            "</Results><TestDefinitions><UnitTest id=\"9d2c6a8e-1f3b-4c5d-8e7f-0a1b2c3d4e5f\" name=\"Export.WritesCsv\">" +
            "<TestMethod className=\"Export\" name=\"WritesCsv\"/></UnitTest></TestDefinitions></TestRun>");
        string[] upload = ["results", "upload", "--url", server.BaseAddress.AbsoluteUri, "--project", projectId, "--run", runId.ToString(),
            "--file", "junit.xml", "--file", "trx/*.trx", "--source", "Pipeline", "--build-id", "b-7", "--dry-run"];

        var result = Run(key, [.. upload, "--json"]);

        Assert.True(result.ExitCode == 0, result.Error);
        var receipts = JsonDocument.Parse(result.Output).RootElement.GetProperty("receipts").EnumerateArray().ToArray();
        Assert.Equal(2, receipts.Length);
        Assert.Equal(["accepts a valid password", "refuses a wrong password", "Export.WritesCsv"],
            receipts.SelectMany(receipt => receipt.GetProperty("Rows").EnumerateArray()).Select(row => row.GetProperty("Name").GetString()));
        Assert.All(receipts.SelectMany(receipt => receipt.GetProperty("Rows").EnumerateArray()), row => Assert.Equal("Unmapped", row.GetProperty("Code").GetString()));
        Assert.Equal(0, server.WithProject(projectId, project => Convert.ToInt32(project.DataQuerier.ExecuteRow("SELECT COUNT(*) AS [Count] FROM [RunnableTestCaseResultItems]")["Count"])));

        // Unmapped cases fail the pipeline when it asks for that; the receipts are still written.
        var failing = Run(key, [.. upload, "--fail-on-unmapped"]);
        Assert.Equal(22, failing.ExitCode);
        Assert.Contains("Unmapped: 2", failing.Output);
    }

    [Fact]
    public async Task Release_status_maps_a_blocked_gate_to_exit_code_2()
    {
        var snapshot = Guid.NewGuid();
        using var listener = new HttpListener();
        int port = Random.Shared.Next(20000, 60000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var answered = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            var request = JsonDocument.Parse(body).RootElement;
            var reply = context.Request.Url!.AbsolutePath == "/api/v1/operations/garravio_release_gate_read"
                && context.Request.Headers["Authorization"] == "Bearer key-1" && request.GetProperty("buildId").GetString() == "b-9"
                ? JsonSerializer.Serialize(new { SnapshotId = request.GetProperty("snapshotId").GetGuid(), Status = "Blocked", Reasons = new[] { new { Code = "OpenFailures", Count = 3 } } })
                : "{}";
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(reply));
            context.Response.Close();
        });

        var result = Run("key-1", "release", "status", "--url", $"http://127.0.0.1:{port}", "--project", Guid.NewGuid().ToString(),
            "--snapshot", snapshot.ToString(), "--build-id", "b-9");
        await answered;

        Assert.True(result.ExitCode == 2, result.Error);
        Assert.Contains("OpenFailures  3", result.Output);
    }

    [Fact]
    public void An_empty_key_is_refused_with_exit_code_20()
    {
        var result = Run("", "runs", "list", "--url", "http://127.0.0.1:9", "--project", Guid.NewGuid().ToString());

        Assert.True(result.ExitCode == 20, result.Error);
    }

    [Fact]
    public async Task Runs_list_exits_with_21_on_a_reply_without_its_data()
    {
        using var listener = new HttpListener();
        int port = Random.Shared.Next(20000, 60000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var answered = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync("{}"u8.ToArray());
            context.Response.Close();
        });

        var result = Run("key-1", "runs", "list", "--url", $"http://127.0.0.1:{port}", "--project", Guid.NewGuid().ToString());
        await answered;

        Assert.True(result.ExitCode == 21, result.Error);
    }

    static HttpRequestMessage Operation(string name, string key, string projectId, object body)
    {
        var message = new HttpRequestMessage(HttpMethod.Post, "/api/v1/operations/" + name) { Content = JsonContent.Create(body) };
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", key);
        message.Headers.Add("X-GARRAVIO-Project-UniqueId", projectId);
        return message;
    }

    /// <summary>
    /// The example run cloned on the web (its results empty) and the tool's upload of a passed and a failed case into it,
    /// mapped through a mapping file; answers the signed-in user, the run and the upload's arguments.
    /// </summary>
    async Task<(HttpClient User, string Key, string RunId, string[] Upload, (int ExitCode, string Output, string Error) Result)> UploadIntoACloneAsync(string name)
    {
        string projectId = await server.CreateExampleProjectAsync(name);
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.automation-import.commit");
        // The clone carries the example run's bug-tracker items over on empty results, which an import may fill.
        var cloned = await user.PostAsJsonAsync("/project/TestRun/CloneTestRun/1", new { Title = "Nightly", Environment = "Standard", CloneMode = 1 });
        string runId = Regex.Match(await cloned.Content.ReadAsStringAsync(), "\"Id\":(\\d+)").Groups[1].Value;
        using HttpClient client = server.CreateClient();
        var targets = (await (await client.SendAsync(Operation("garravio_automation_import_read", key, projectId, new { testRunId = int.Parse(runId) })))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Targets").EnumerateArray().Select(target => target.GetProperty("Id").GetInt32()).ToArray();
        File.WriteAllText(Path.Combine(_folder.FullName, "junit.xml"), "<testsuite name=\"login\"><testcase classname=\"Login\" name=\"accepts a valid password\"/>" +
            "<testcase classname=\"Login\" name=\"refuses a wrong password\"><failure message=\"no error shown\"/></testcase></testsuite>");
        string[] upload = ["results", "upload", "--url", server.BaseAddress.AbsoluteUri, "--project", projectId, "--run", runId, "--file", "junit.xml", "--build-id", "b-8"];
        var rows = JsonDocument.Parse(Run(key, [.. upload, "--dry-run", "--json"]).Output).RootElement.GetProperty("receipts")[0].GetProperty("Rows").EnumerateArray();
        File.WriteAllText(Path.Combine(_folder.FullName, "garravio-mappings.json"), JsonSerializer.Serialize(
            rows.Select((row, index) => new { externalCaseId = row.GetProperty("ExternalCaseId").GetString(), plannedVariantId = targets[index] })));
        return (user, key, runId, upload, Run(key, upload));
    }

    [Fact]
    public async Task An_upload_into_a_run_cloned_on_the_web_writes_its_results()
    {
        var (user, key, _, upload, result) = await UploadIntoACloneAsync("CiClone");
        using (user)
        {
            Assert.True(result.ExitCode == 0, result.Error + result.Output);
            Assert.Contains("Imported: 2", result.Output);

            // The same upload again, as a pipeline retries it, finds the results it wrote: its dry run and its upload say so and pass.
            Assert.Contains("AlreadyImported: 2", Run(key, [.. upload, "--dry-run"]).Output);
            var retried = Run(key, upload);
            Assert.True(retried.ExitCode == 0, retried.Error + retried.Output);
            Assert.Contains("AlreadyImported: 2", retried.Output);

            // Another build's upload finds the results there: its dry run refuses the cases as its upload does.
            string[] again = [.. upload[..^1], "b-9"];
            Assert.Contains("ExistingResult: 2", Run(key, [.. again, "--dry-run"]).Output);
            var refused = Run(key, again);
            Assert.True(refused.ExitCode == 0, refused.Error + refused.Output);
            Assert.Contains("ExistingResult: 2", refused.Output);
        }
    }

    [Fact]
    public async Task A_release_counts_the_results_that_the_tool_imported_into_its_run()
    {
        var (user, _, runId, _, result) = await UploadIntoACloneAsync("CiRelease");
        using (user)
        {
            Assert.Contains("Imported: 2", result.Output);
            var created = await WebServerFixture.PostFormAsync(user, "/project/releases/new", "/project/releases/new", new() { ["title"] = "R1", ["runId"] = runId, ["revision"] = "0" });
            string release = Regex.Match(created.Headers.Location!.OriginalString, "^/project/releases/([0-9a-f-]{36})").Groups[1].Value;
            string edit = await user.GetStringAsync($"/project/releases/{release}/edit");
            await WebServerFixture.PostFormAsync(user, $"/project/releases/{release}/edit", "/project/releases/context/save", new()
            {
                ["Id"] = release, ["Revision"] = Regex.Match(edit, "name=\"Revision\" value=\"(\\d+)\"").Groups[1].Value, ["Title"] = "R1", ["Kind"] = "1", ["Status"] = "1",
                ["TestRunIds"] = runId,
            });

            var captured = await WebServerFixture.PostFormAsync(user, $"/project/releases/{release}/edit", "/project/releases/reports/capture",
                new() { ["TargetId"] = release, ["BaseId"] = Guid.Empty.ToString(), ["TargetRunIds"] = runId, [$"TargetScopeRunIds[{runId}]"] = runId });
            var overview = await user.GetAsync(captured.Headers.Location!.OriginalString);
            while (overview.StatusCode == HttpStatusCode.Redirect) overview = await user.GetAsync(overview.Headers.Location!.OriginalString);
            Assert.Contains("<th>Passed</th><td>1</td><th>Failed</th><td>1</td>", await overview.Content.ReadAsStringAsync());
        }
    }

    [Fact]
    public async Task Release_status_answers_blocked_for_a_rejected_snapshot_whose_run_lies_in_its_scope()
    {
        string projectId = await server.CreateExampleProjectAsync("CiGate");
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        using HttpClient user = await server.SignInProjectAsync(projectId);
        string key = await server.CreateProjectApiKeyAsync(admin, user, "project.release-review.snapshot-create");
        async Task<string> CreateReleaseAsync(string title)
        {
            string revision = Regex.Match(await user.GetStringAsync("/project/releases/new"), "name=\"revision\" value=\"(\\d+)\"").Groups[1].Value;
            var created = await WebServerFixture.PostFormAsync(user, "/project/releases/new", "/project/releases/new",
                new() { ["title"] = title, ["runId"] = "1", ["revision"] = revision });
            return Regex.Match(created.Headers.Location!.OriginalString, "^/project/releases/([0-9a-f-]{36})").Groups[1].Value;
        }
        string baseline = await CreateReleaseAsync("R0"), release = await CreateReleaseAsync("R1");
        string edit = await user.GetStringAsync($"/project/releases/{release}/edit");
        await WebServerFixture.PostFormAsync(user, $"/project/releases/{release}/edit", "/project/releases/context/save", new()
        {
            ["Id"] = release, ["Revision"] = Regex.Match(edit, "name=\"Revision\" value=\"(\\d+)\"").Groups[1].Value, ["Title"] = "R1", ["Kind"] = "1", ["Status"] = "2",
            ["ExternalReference"] = "b-9", ["TestRunIds"] = "1",
        });
        // The run is its own scope, so its executed results are the release's expected tests.
        var query = new { baseId = baseline, targetId = release, baseRunIds = new[] { 1 }, targetRunIds = new[] { 1 },
            baseScopeRunIds = new[] { new { runId = 1, scopeRunId = 1 } }, targetScopeRunIds = new[] { new { runId = 1, scopeRunId = 1 } } };
        using HttpClient client = server.CreateClient();
        string fingerprint = (await (await client.SendAsync(Operation("garravio_release_compare", key, projectId, query))).Content.ReadFromJsonAsync<JsonElement>())
            .GetProperty("Fingerprint").GetString()!;
        string token = (await (await client.SendAsync(Operation("garravio_project_action_prepare", key, projectId, new
        {
            capabilityId = "project.release-review.snapshot-create", idempotencyKey = "gate-" + Guid.NewGuid().ToString("N"),
            arguments = new { query, name = "R1 gate", fingerprint },
        }))).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetProperty("previewToken").GetString()!;
        string snapshot = (await (await client.SendAsync(Operation("garravio_project_action_commit", key, projectId,
            new { capabilityId = "project.release-review.snapshot-create", previewToken = token }))).Content.ReadFromJsonAsync<JsonElement>())
            .GetProperty("data").GetProperty("result").GetProperty("snapshotId").GetString()!;
        await WebServerFixture.PostFormAsync(user, $"/project/releases/reviews/{snapshot}", "/project/releases/reviews/decide", new()
        {
            ["SnapshotId"] = snapshot, ["TargetId"] = release, ["Revision"] = "0", ["RequestId"] = Guid.NewGuid().ToString(), ["Outcome"] = "3",
            ["ResponsibleUserId"] = "1", ["Comment"] = "A case fails.", ["OpenPoints"] = "",
        });

        var result = Run(key, "release", "status", "--url", server.BaseAddress.AbsoluteUri, "--project", projectId, "--snapshot", snapshot, "--build-id", "b-9");

        Assert.True(result.ExitCode == 2, result.Error + result.Output);
        Assert.Contains("CiDecisionBlocked", result.Output);
    }
}
