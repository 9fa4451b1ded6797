using System.Diagnostics;
using System.Reflection;

namespace SybeNix.Tests.Net48.Programs;

/// <summary>
/// Runs one of the net48 programs under Mono as its own process, as a user or the desktop client starts it.
/// </summary>
internal static class MonoProgram
{
    /// <summary>The test's own output folder (not the runner's shadow copy).</summary>
    public static string BinFolder => Path.GetDirectoryName(new Uri(typeof(MonoProgram).Assembly.CodeBase).LocalPath);

    public static (int ExitCode, string Output, string Error) Run(string exePath, IDictionary<string, string> environment, params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { exePath }.Concat(arguments).Select(a => "\"" + a + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Path.GetDirectoryName(exePath),
        };
        startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
        foreach (var pair in environment) startInfo.EnvironmentVariables[pair.Key] = pair.Value;

        using var process = Process.Start(startInfo);
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(120_000))
        {
            process.Kill();
            throw new TimeoutException(exePath + " did not exit.");
        }
        process.WaitForExit();
        return (process.ExitCode, output.Result, error.Result);
    }

    /// <summary>
    /// Copies a program from the test's output folder into <paramref name="folder"/>, with the assemblies it references from
    /// there and those it loads by name (<paramref name="loadedByName"/>).
    /// </summary>
    public static string CopyTo(string fileName, string folder, params string[] loadedByName)
    {
        Directory.CreateDirectory(folder);
        var pending = new Queue<string>(new[] { fileName }.Concat(loadedByName).Select(name => Path.Combine(BinFolder, name)));
        var copied = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        while (pending.Count > 0)
        {
            var path = pending.Dequeue();
            if (!copied.Add(Path.GetFileName(path))) continue;
            File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
            if (File.Exists(path + ".config")) File.Copy(path + ".config", Path.Combine(folder, Path.GetFileName(path) + ".config"), true);
            foreach (var reference in Assembly.ReflectionOnlyLoadFrom(path).GetReferencedAssemblies())
            {
                var referencePath = Path.Combine(BinFolder, reference.Name + ".dll");
                if (File.Exists(referencePath)) pending.Enqueue(referencePath);
            }
        }
        return Path.Combine(folder, fileName);
    }
}
