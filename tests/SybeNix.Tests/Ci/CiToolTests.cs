using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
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
}
