using SybeNix.Ci;
using Xunit;

namespace SybeNix.Tests.Ci;

/// <summary>
/// The CI tool's command line: each command with its options, help, and the refusals of bad input.
/// </summary>
public sealed class CiOptionsTests
{
    const string Project = "4f8b1c2e-7d3a-4e5f-9a6b-0c1d2e3f4a5b";

    [Fact]
    public void Parses_each_command_with_its_options()
    {
        var upload = CliOptions.Parse(["results", "upload", "--url", "https://ci.example/sybenix/", "--project", Project, "--run", "7",
            "--file", "a.xml", "--file", "reports/*.trx", "--format", "JUnit", "--source", " Nightly ", "--build-id", "b-42",
            "--mappings", "map.json", "--dry-run", "--fail-on-unmapped", "--timeout", "90", "--json"])!;
        Assert.Equal(("upload", "https://ci.example/sybenix/", 7, "junit", "Nightly", "b-42", "map.json"),
            (upload.Command, upload.BaseUrl.AbsoluteUri, upload.Run, upload.Format, upload.Source, upload.Build, upload.Mappings));
        Assert.Equal(["a.xml", "reports/*.trx"], upload.Files);
        Assert.True(upload.Preview && upload.FailOnUnmapped && upload.Json && !upload.ProjectMappings);
        Assert.Equal(TimeSpan.FromSeconds(90), upload.Timeout);

        var runs = CliOptions.Parse(["runs", "list", "--url", "http://127.0.0.1:5080", "--project", Project])!;
        Assert.Equal(("list-runs", new Uri("http://127.0.0.1:5080/"), Guid.Parse(Project), TimeSpan.FromSeconds(30)), (runs.Command, runs.BaseUrl, runs.Project, runs.Timeout));

        var release = CliOptions.Parse(["release", "status", "--url", "http://localhost:5080", "--project", Project,
            "--snapshot", "0b1c2d3e-4f5a-4b6c-8d7e-9f0a1b2c3d4e", "--build-id", " 2026.12 "])!;
        Assert.Equal(("release-status", Guid.Parse("0b1c2d3e-4f5a-4b6c-8d7e-9f0a1b2c3d4e"), " 2026.12 "), (release.Command, release.Snapshot, release.Build));

        Assert.Null(CliOptions.Parse([]));
        Assert.Null(CliOptions.Parse(["results", "upload", "--help"]));
    }

    [Theory]
    [InlineData("RunAndFile", "results", "upload", "--url", "https://ci.example", "--project", Project, "--file", "a.xml")]
    [InlineData("ServerUrl", "runs", "list", "--url", "http://ci.example:5080", "--project", Project)]
    [InlineData("ServerUrl", "runs", "list", "--url", "https://user:secret@ci.example", "--project", Project)]
    [InlineData("UnknownOption", "runs", "list", "--url", "https://ci.example", "--project", Project, "--run", "3")]
    [InlineData("DuplicateOption", "runs", "list", "--url", "https://ci.example", "--url", "https://ci.example", "--project", Project)]
    [InlineData("ConflictingMappingOptions", "results", "upload", "--url", "https://ci.example", "--project", Project, "--run", "3", "--file", "a.xml", "--mappings", "m.json", "--project-mappings")]
    [InlineData("ReleaseSnapshot", "release", "status", "--url", "https://ci.example", "--project", Project, "--build-id", "b")]
    [InlineData("UnknownCommand", "runs", "show")]
    public void Refuses_bad_input(string message, params string[] args)
    {
        var exception = Assert.Throws<InputException>(() => CliOptions.Parse(args));
        Assert.Equal(CliText.Get(message), exception.Message);
    }
}
