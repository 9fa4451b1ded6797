using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

/// <summary>
/// Reads a .feature file at a commit from a git repository that the server is configured to trust, so its
/// origin is verified rather than reported. A project's repositories are local clones configured as
/// "VendorImports:GherkinRepositories:{project id}:{source key}" = folder.
/// </summary>
internal static class ConfiguredGherkinRepository
{
    private const int MaximumBytes = 1024 * 1024;

    internal static async Task<VendorMigrationPackage> ReadPackageAsync(IConfiguration configuration, Guid projectId, string sourceKey,
        string gitCommit, string repositoryPath, CancellationToken cancellationToken)
    {
        var root = configuration[$"VendorImports:GherkinRepositories:{projectId:D}:{sourceKey}"];
        var path = repositoryPath.Replace('\\', '/').Trim('/');
        if (string.IsNullOrWhiteSpace(root) || !Directory.Exists(root) || path.Length == 0
            || path.Split('/').Any(part => part is "" or "." or ".."))
            throw new VendorMigrationPackageException("InvalidSource");
        if (gitCommit is not ({ Length: 40 } or { Length: 64 }) || !gitCommit.All(char.IsAsciiHexDigit))
            throw new VendorMigrationPackageException("InvalidGherkinCommit");
        var start = new ProcessStartInfo("git") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        foreach (var argument in new[] { "-C", root, "show", gitCommit + ":" + path })
            start.ArgumentList.Add(argument);
        using var process = Process.Start(start) ?? throw new VendorMigrationPackageException("InvalidSource");
        // One byte more than allowed is read, so an oversized file fails in the reader as too large.
        var content = new MemoryStream();
        var buffer = new byte[81920];
        int read;
        while (content.Length <= MaximumBytes
               && (read = await process.StandardOutput.BaseStream.ReadAsync(buffer, cancellationToken)) > 0)
            content.Write(buffer, 0, read);
        if (content.Length > MaximumBytes)
            process.Kill(true);
        await process.WaitForExitAsync(cancellationToken);
        if (content.Length <= MaximumBytes && process.ExitCode != 0)
            throw new VendorMigrationPackageException("InvalidSource");
        var package = VendorMigrationPackageReader.ReadGherkin(content.ToArray(), Path.GetFileName(path), sourceKey, gitCommit);
        return package with { Gherkin = package.Gherkin with { RepositoryKey = sourceKey, RepositoryPath = path } };
    }
}
