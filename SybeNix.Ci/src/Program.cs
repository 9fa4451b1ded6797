/*
 * Entry point that reads the options, takes the API key from the environment variable they name,
 * and runs one command through a single OperationsClient. The commands are release-status (read
 * the release gate), list-runs, and the default, which imports reports. Most printed output goes
 * through Redact, so the key's exact text is replaced wherever it occurs. Exceptions map to exit
 * codes: 20 for input and key errors, 21 for transfer, parse and format errors, and 22 for access,
 * workload and invalid-operation errors. Release-status returns 0, 2 or 4 for Passed, Blocked or
 * Inconclusive.
 */
using System.Text;
using System.Text.Json;

namespace SybeNix.Ci;

internal static class Program
{
    internal static async Task<int> Main(string[] args)
    {
        // The key is declared outside the try so the catch blocks can redact it. It is still null
        // if the failure happens before it is read, and then Redact leaves the text unchanged.
        string? key = null;
        try
        {
            var options = CliOptions.Parse(args);
            // A null parse result means help was asked for, so help is printed and the program
            // exits with 0.
            if (options is null)
            {
                Console.WriteLine(CliText.Help());
                return 0;
            }
            key = Environment.GetEnvironmentVariable(options.KeyEnvironmentName);
            // A missing key, an empty key, or one with a space, control or non-ASCII character is
            // rejected.
            if (string.IsNullOrEmpty(key) || key.Any(character => character is < '!' or > '~'))
                return Fail(20, CliText.Get("InvalidKey"));
            using var client = new OperationsClient(options, key);
            // Release-status is the only command whose exit code depends on the server's answer.
            if (options.Command == "release-status")
                return await ReleaseStatus(client, options, key);
            if (options.Command == "list-runs")
                await ListRuns(client, options.Json, key);
            else
                await Reports.Import(client, options, report => WriteReport(options, key, report));
            return 0;
        }
        catch (InputException exception) { return Fail(20, exception.Message); }
        catch (TransferException exception) { return Fail(21, exception.Message); }
        catch (TimeoutException exception) { return Fail(21, exception.Message); }
        catch (OperationCanceledException exception) { return Fail(21, exception.Message); }
        catch (HttpRequestException exception) { return Fail(21, exception.Message); }
        catch (JsonException exception) { return Fail(21, exception.Message); }
        catch (IOException exception) { return Fail(21, exception.Message); }
        catch (KeyNotFoundException exception) { return Fail(21, Redact(exception.Message, key)); }
        catch (FormatException exception) { return Fail(21, Redact(exception.Message, key)); }
        catch (OverflowException exception) { return Fail(21, Redact(exception.Message, key)); }
        catch (UnauthorizedAccessException exception) { return Fail(22, Redact(exception.Message, key)); }
        catch (WorkloadException exception) { return Fail(22, Redact(exception.Message, key)); }
        catch (InvalidOperationException exception) { return Fail(22, Redact(exception.Message, key)); }
    }

    private static async Task<int> ReleaseStatus(OperationsClient client, CliOptions options, string key)
    {
        var result = await client.Post("garravio_release_gate_read", new { SnapshotId = options.Snapshot, BuildId = options.Build });

        var snapshot = result.GetProperty("SnapshotId").GetGuid();
        var status = result.GetProperty("Status").GetString();
        // A status outside the three known values throws JsonException, which ends with exit code
        // 21.
        var exitCode = status switch
        {
            "Passed" => 0,
            "Blocked" => 2,
            "Inconclusive" => 4,
            _ => throw new JsonException()
        };
        var reasons = result.GetProperty("Reasons").EnumerateArray().Select(reason =>
        {
            var code = reason.GetProperty("Code").GetString();
            var count = reason.GetProperty("Count").GetInt32();
            // Codes must be non-blank and free of control characters, and counts must not be
            // negative. Any breach counts as a malformed reply.
            if (string.IsNullOrWhiteSpace(code) || code.Any(char.IsControl) || count < 0)
                throw new JsonException();
            return new { code = Redact(code, key), count };
        }).ToArray();
        // The reply must name the snapshot that was asked for and give at least one reason.
        if (snapshot != options.Snapshot || reasons.Length == 0)
            throw new JsonException();
        if (options.Json)
            Write(JsonSerializer.Serialize(new { snapshot, status, reasons }));
        else
        {
            // The label text is looked up by status, for example ReleaseStatusBlocked.
            Write(Redact($"{snapshot:D}  {CliText.Get($"ReleaseStatus{status}")}", key));
            foreach (var reason in reasons)
                Write(Redact($"  {reason.code}  {reason.count}", key));
        }
        return exitCode;
    }
    private static async Task ListRuns(OperationsClient client, bool json, string key)
    {
        var snapshot = await client.Post("garravio_project_query", new { Question = "List open test runs" });
        // Single throws InvalidOperationException unless there is exactly one step, which gives
        // exit code 22.
        var step = snapshot.GetProperty("data").GetProperty("steps").EnumerateArray().Single();
        var rows = step.GetProperty("Rows").EnumerateArray().Select(row => row.GetProperty("Values"))
            .Select(values => new RunEntry(
                int.Parse(values.GetProperty("id").GetString()!, System.Globalization.CultureInfo.InvariantCulture),
                values.GetProperty("title").GetString() ?? "")).ToArray();
        var truncated = step.GetProperty("IsTruncated").GetBoolean();
        if (json) Write(Redact(JsonSerializer.Serialize(new { rows, truncated }), key));
        else
        {
            foreach (var row in rows) Write(Redact($"{row.Id}  {Visible(row.Title)}", key));
            // The truncation notice goes to standard error, so standard output holds only run
            // rows.
            if (truncated) Console.Error.WriteLine(CliText.Get("TruncatedRuns"));
        }
    }
    private static void WriteReport(CliOptions options, string key, object report)
    {
        // The report is turned into a JsonElement so the text path can read its receipts by
        // property name.
        var element = JsonSerializer.SerializeToElement(report);
        if (options.Json)
            Write(Redact(element.GetRawText(), key));
        else
            foreach (var receipt in element.GetProperty("receipts").EnumerateArray())
            {
                var rows = receipt.GetProperty("Rows").EnumerateArray().ToArray();
                // Codes are counted in the order they first appear. Rows coded Imported, Imported,
                // Failed give "Imported: 2, Failed: 1".
                var summary = string.Join(", ", rows.GroupBy(row => row.GetProperty("Code").GetString())
                    .Select(group => $"{group.Key}: {group.Count()}"));
                Write(Redact($"{receipt.GetProperty("ImportId").GetGuid():D}  {summary}", key));
                // Only rows that were not imported, either now or before, are listed one by one
                // under their receipt.
                foreach (var row in rows.Where(row => row.GetProperty("Code").GetString() is not ("Imported" or "AlreadyImported")))
                {
                    var name = Visible(row.GetProperty("Name").GetString() ?? "");
                    Write(Redact($"  {row.GetProperty("ExternalCaseId").GetString()}  {row.GetProperty("Code").GetString()}  {name}", key));
                }
            }
    }
    /// <summary>
    /// Control characters are removed so that names and titles cannot break the one-line-per-entry
    /// layout.
    /// </summary>
    private static string Visible(string text) =>
        new(text.Where(character => !char.IsControl(character)).ToArray());
    /// <summary>
    /// Every ordinal occurrence of the key is replaced, and a null or empty key leaves the text
    /// unchanged.
    /// </summary>
    private static string Redact(string text, string? key) =>
        string.IsNullOrEmpty(key) ? text : text.Replace(key, "[redacted]", StringComparison.Ordinal);
    private static void Write(string text) => Console.WriteLine(text);
    /// <summary>
    /// The message goes to standard error and the code becomes the process exit code.
    /// </summary>
    private static int Fail(int code, string message)
    {
        Console.Error.WriteLine(message);
        return code;
    }

    private sealed record RunEntry(int Id, string Title);
}
