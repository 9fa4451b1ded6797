/*
 * Runs an external screen configuration reader as a hidden child process and turns the JSON file
 * it writes into a validated snapshot. Read creates a unique temporary directory and passes the
 * output file path as the reader's only argument. It waits for the reader within the configured
 * timeout, then checks the exit code, the file and the parsed screens. Every failure comes back as
 * a Failed result with a diagnostic text rather than propagating, including thrown exceptions such
 * as a missing reader. The temporary directory is removed in all cases.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.ScreenConfiguration;

namespace SybeNix.Main.App.HighDpi;

/// <summary>
/// Success true means Snapshot holds at least one screen with nonzero effective DPI and RawJson
/// holds the file text. On failure both are null and only Diagnostic is set.
/// </summary>
internal sealed record ScreenConfigurationReadResult(
    bool Success,
    ScreenConfigurationSnapshot? Snapshot,
    string Diagnostic,
    string? RawJson)
{
    public static ScreenConfigurationReadResult Failed(string diagnostic) =>
        new(false, null, diagnostic, null);
}

internal static class ScreenConfigurationReaderCaller
{
    private const string ReaderExeName = "garravio-screen-config-reader.exe";

    public static ScreenConfigurationReadResult Read(HighDpiStartupOptions options)
    {
        // A fresh GUID folder per call keeps repeated or concurrent reads from sharing an output
        // file.
        string temporaryDirectory = Path.Combine(
            Path.GetTempPath(),
            "SybeNixManagement",
            "ScreenConfiguration",
            Guid.NewGuid().ToString("D"));

        try
        {
            Directory.CreateDirectory(temporaryDirectory);
            string outputPath = Path.Combine(temporaryDirectory, "screen-configuration.json");
            string readerPath = ResolveReaderPath(options.ReaderPath);

            var startInfo = new ProcessStartInfo
            {
                FileName = readerPath,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = temporaryDirectory
            };
            startInfo.ArgumentList.Add(outputPath);

            using var process = new Process { StartInfo = startInfo };
            if (!process.Start())
                return ScreenConfigurationReadResult.Failed($"The screen configuration reader '{readerPath}' did not start.");

            // Both pipes are drained asynchronously before waiting. Without this, a reader that
            // writes a lot of output could block on a full pipe and stall until the timeout.
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(options.ReaderTimeoutMilliseconds))
            {
                // On timeout the whole process tree is killed before the result is built. The
                // diagnostic reports whether termination was confirmed.
                string cleanupResult = TerminateProcess(process);
                return ScreenConfigurationReadResult.Failed(
                    $"The screen configuration reader timed out after {options.ReaderTimeoutMilliseconds} ms. {cleanupResult}");
            }

            string standardOutput = stdoutTask.GetAwaiter().GetResult().Trim();
            string standardError = stderrTask.GetAwaiter().GetResult().Trim();
            if (process.ExitCode != 0)
            {
                return ScreenConfigurationReadResult.Failed(
                    $"The screen configuration reader exited with code {process.ExitCode}. " +
                    $"Standard output: '{standardOutput}'. Standard error: '{standardError}'.");
            }

            if (!File.Exists(outputPath))
                return ScreenConfigurationReadResult.Failed($"The screen configuration reader did not create '{outputPath}'.");

            string json = File.ReadAllText(outputPath);
            var snapshot = JsonSerializer.Deserialize<ScreenConfigurationSnapshot>(
                json,
                new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            // A null snapshot, a missing Screens array and an empty one all fail here. Property
            // names in the JSON are matched ignoring case.
            if (snapshot?.Screens is not { Length: > 0 })
                return ScreenConfigurationReadResult.Failed($"The screen configuration reader returned no screens. JSON: '{json}'.");
            // A zero DPI on either axis for any single screen rejects the whole snapshot.
            if (snapshot.Screens.Any(screen => screen.EffectiveDpiX == 0 || screen.EffectiveDpiY == 0))
                return ScreenConfigurationReadResult.Failed($"The screen configuration reader returned an invalid effective DPI. JSON: '{json}'.");

            return new ScreenConfigurationReadResult(
                true,
                snapshot,
                $"Read {snapshot.Screens.Length} screen(s) using '{readerPath}'.",
                json);
        }
        catch (Exception exception)
        {
            Trace.TraceError("Screen configuration reader failed: {0}", exception);
            return ScreenConfigurationReadResult.Failed($"Screen configuration reader failed: {exception}");
        }
        finally
        {
            // This runs after every return above, including the timeout and failure paths.
            TryDeleteDirectory(temporaryDirectory);
        }
    }

    private static string ResolveReaderPath(string? configuredPath)
    {
        // A relative configured path is resolved against the application's base directory, not the
        // current directory. A blank path uses the default executable name beside the application.
        // The FileNotFoundException is caught by Read and becomes a failed result.
        string readerPath = string.IsNullOrWhiteSpace(configuredPath)
            ? Path.Combine(AppContext.BaseDirectory, ReaderExeName)
            : Path.GetFullPath(configuredPath, AppContext.BaseDirectory);
        if (!File.Exists(readerPath))
            throw new FileNotFoundException($"Cannot find the screen configuration reader '{readerPath}'.", readerPath);

        return readerPath;
    }

    private static string TerminateProcess(Process process)
    {
        try
        {
            process.Kill(entireProcessTree: true);
            // A further wait of up to 3000 ms after Kill decides which message is reported. Any
            // error becomes a message instead of an exception.
            return process.WaitForExit(3000)
                ? "The process was terminated."
                : "The process could not be confirmed as terminated within 3000 ms.";
        }
        catch (Exception exception)
        {
            Trace.TraceError("Terminating the screen configuration reader failed: {0}", exception);
            return $"Terminating the process failed: {exception}";
        }
    }

    private static void TryDeleteDirectory(string path)
    {
        try
        {
            // Deletion errors are only traced as warnings, so they never change the result Read
            // returns.
            if (Directory.Exists(path))
                Directory.Delete(path, recursive: true);
        }
        catch (Exception exception)
        {
            Trace.TraceWarning(
                "Could not delete temporary screen configuration directory '{0}': {1}",
                path,
                exception);
        }
    }
}
