/*
 * Exercises the local bridge in two ways: by starting its host as a separate dotnet process and
 * speaking the length-prefixed stdin/stdout framing, and by passing JSON request frames straight
 * to a BridgeRequestHandler. Each test instance gets its own temp folder. That folder holds a
 * policy.json allowing one echo process action and .txt linked files under an allowed subfolder,
 * and Dispose deletes it. Handler requests go through Send, which wraps the method and parameters
 * in a version 1 frame and turns the response into a JsonElement, so tests read isSuccess, result
 * and error.code by their wire names.
 */
using System.Buffers.Binary;
using System.Diagnostics;
using System.Text.Json;
using SybeNix.LocalBridge;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;
using Xunit;

namespace SybeNix.Tests.LocalBridge;

public class LocalBridgeTests : IDisposable
{
    /// <summary>
    /// The host is started with this origin as its argument and answers; another extension origin
    /// makes it exit with code 1.
    /// </summary>
    const string ExtensionOrigin = "chrome-extension://cmpdmjhlegecmhmoebiajgkmklgmlenf/";
    const string PageOrigin = "https://sybenix.test";
    readonly string _folder = Directory.CreateTempSubdirectory("local-bridge-").FullName;
    /// <summary>
    /// Collects each ProcessStartInfo the handler passes to its start callback; linked-file tests
    /// read it to see what would be opened, and that nothing is when a request is refused.
    /// </summary>
    readonly List<ProcessStartInfo> _started = new();
    readonly BridgeRequestHandler _handler;

    public LocalBridgeTests()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "allowed"));
        // The policy allows only the echo action, whose single argument is filled from the
        // request's greeting value, and linked files with a .txt extension below the allowed
        // folder.
        var policy = new
        {
            schemaVersion = 1,
            processActions = new[] { new { id = "echo", displayName = "Echo", executablePath = "/bin/echo", arguments = new[] { "{{greeting}}" } } },
            linkedFiles = new { enabled = true, allowOpen = true, allowedRoots = new[] { Path.Combine(_folder, "allowed") }, allowedExtensions = new[] { ".txt" } }
        };
        File.WriteAllText(Path.Combine(_folder, "policy.json"), JsonSerializer.Serialize(policy));
        _handler = new BridgeRequestHandler(new BridgePolicyProvider(Path.Combine(_folder, "policy.json")), _started.Add);
    }

    public void Dispose() => Directory.Delete(_folder, true);

    JsonElement Send(string method, object parameters)
    {
        // Every request uses the same requestId; the handler tests check only the outcome.
        var payload = JsonSerializer.SerializeToUtf8Bytes(new { protocolVersion = 1, requestId = "r1", method, parameters });
        // Serializing with NativeMessageJson.Options gives the property names the tests look up,
        // such as isSuccess, result and error.code.
        return JsonSerializer.SerializeToElement(_handler.Handle(payload), NativeMessageJson.Options);
    }

    static Process StartHost(string callerOrigin)
    {
        // The test output holds the referenced host's dll beside its runtimeconfig.
        var startInfo = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SybeNix.LocalBridge.dll"));
        startInfo.ArgumentList.Add(callerOrigin);
        // The policy path variable points to a temp file that no test writes, so the host process
        // runs without the policy the handler tests use.
        startInfo.Environment[BridgePolicyProvider.PolicyPathVariable] = Path.Combine(Path.GetTempPath(), "no-local-bridge-policy.json");
        return Process.Start(startInfo)!;
    }

    [Fact]
    public void Host_process_answers_a_ping_frame()
    {
        using var host = StartHost(ExtensionOrigin);
        var request = JsonSerializer.SerializeToUtf8Bytes(new { protocolVersion = 1, requestId = "p1", method = "bridge.ping" });
        var stdin = host.StandardInput.BaseStream;
        // A frame is a 4-byte length followed by the UTF-8 JSON; BitConverter writes in machine
        // byte order while the reply length is read as little-endian, so both agree on
        // little-endian machines.
        stdin.Write(BitConverter.GetBytes(request.Length));
        stdin.Write(request);
        stdin.Flush();

        var stdout = host.StandardOutput.BaseStream;
        var header = new byte[4];
        stdout.ReadExactly(header);
        var reply = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
        stdout.ReadExactly(reply);
        // Closing stdin ends the input stream, which lets the host finish; exit code 0 is expected
        // within ten seconds.
        host.StandardInput.Close();
        Assert.True(host.WaitForExit(10_000));

        var response = JsonDocument.Parse(reply).RootElement;
        Assert.Equal("p1", response.GetProperty("requestId").GetString());
        Assert.True(response.GetProperty("isSuccess").GetBoolean());
        Assert.Equal("pong", response.GetProperty("result").GetProperty("message").GetString());
        Assert.Equal(0, host.ExitCode);
    }

    [Fact]
    public void Host_process_refuses_an_unknown_extension()
    {
        using var host = StartHost("chrome-extension://someotherextension/");
        // No frame is written: the origin argument alone makes the host exit with code 1.
        Assert.True(host.WaitForExit(10_000));
        Assert.Equal(1, host.ExitCode);
    }

    [Fact]
    public void Configured_process_job_runs_to_completion()
    {
        var started = Send("externalTool.startConfiguredProcessJob",
            new { callerOrigin = PageOrigin, actionId = "echo", values = new { greeting = "hello bridge" } });
        Assert.True(started.GetProperty("isSuccess").GetBoolean());
        var jobId = started.GetProperty("result").GetProperty("jobId").GetString();

        var watch = Stopwatch.StartNew();
        JsonElement job;
        // Polls every 50 ms while the job reports running and gives up after 20 seconds, so a hung
        // job fails the status assertion instead of hanging the run.
        do
        {
            Thread.Sleep(50);
            job = Send("externalTool.getConfiguredProcessJob", new { callerOrigin = PageOrigin, jobId }).GetProperty("result");
        }
        while (job.GetProperty("status").GetString() == "running" && watch.Elapsed < TimeSpan.FromSeconds(20));

        Assert.Equal("completed", job.GetProperty("status").GetString());
        var result = job.GetProperty("result");
        Assert.Equal(0, result.GetProperty("exitCode").GetInt32());
        Assert.True(result.GetProperty("wasSuccessful").GetBoolean());
        // echo ends its output with a newline, hence the Trim.
        Assert.Equal("hello bridge", result.GetProperty("output").GetString()!.Trim());
    }

    [Fact]
    public void Action_missing_from_the_policy_is_refused()
    {
        // No callerOrigin is sent here; the refusal code names the action that the policy does not
        // list.
        var response = Send("externalTool.runConfiguredProcess", new { actionId = "format-disk", values = new { } });
        Assert.False(response.GetProperty("isSuccess").GetBoolean());
        Assert.Equal("process_action_not_allowed", response.GetProperty("error").GetProperty("code").GetString());
    }

    [Fact]
    public void Linked_file_outside_the_allowed_roots_is_refused()
    {
        // The file sits directly in the temp folder, one level above the allowed root, and has the
        // allowed .txt extension, so only the root rule can refuse it.
        var outside = Path.Combine(_folder, "report.txt");
        File.WriteAllText(outside, "x");
        var response = Send("linkedFile.open", new { callerOrigin = PageOrigin, filePath = outside, fileName = "report.txt" });
        Assert.Equal("linked_file_not_allowed", response.GetProperty("error").GetProperty("code").GetString());
        Assert.Empty(_started);
    }

    [Fact]
    public void Linked_file_under_a_root_folder_mapping_is_opened_from_the_mapped_folder()
    {
        var mapped = Path.Combine(_folder, "allowed", "root-mapped.txt");
        File.WriteAllText(mapped, "x");
        var root = Path.GetPathRoot(_folder)!;
        // The mapping file is written beside policy.json after the handler was built and is still
        // applied, so it is read when the request is handled; it maps the drive root, for example
        // / on Linux, to the allowed folder by prefix.
        File.WriteAllText(Path.Combine(_folder, "foldermappings.json"),
            JsonSerializer.Serialize(new { startsWithMappings = new[] { new { client = root, server = Path.Combine(_folder, "allowed") } } }));

        // Swapping the root prefix for the allowed folder turns this client path into the file
        // created above, which is the one handed to the start callback.
        var response = Send("linkedFile.open", new { callerOrigin = PageOrigin, filePath = Path.Combine(root, "root-mapped.txt"), fileName = "root-mapped.txt" });
        Assert.True(response.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(mapped, Assert.Single(_started).FileName);
    }

    [Fact]
    public void Caller_origin_that_is_not_http_is_refused()
    {
        var response = Send("externalTool.startConfiguredProcessJob",
            new { callerOrigin = "file:///C:/", actionId = "echo", values = new { greeting = "x" } });
        Assert.Equal("invalid_caller_origin", response.GetProperty("error").GetProperty("code").GetString());
    }
}
