using System.Text.Json;
using SybeNix.ScreenConfiguration;
using Xunit;

namespace SybeNix.Tests.Net48.Programs;

/// <summary>
/// The screen configuration reader run as a process, as the desktop client starts it.
/// </summary>
public sealed class ScreenConfigurationReaderTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "sybenix-screens-" + Guid.NewGuid().ToString("N"));
    private static readonly string ReaderPath = Path.Combine(MonoProgram.BinFolder, "garravio-screen-config-reader.exe");

    public void Dispose()
    {
        if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
    }

    [Fact]
    public void Writes_the_screens_or_fails_with_the_unknown_error_code_when_the_system_has_no_dpi_query()
    {
        var outputPath = Path.Combine(_folder, "sub", "screen-configuration.json");

        var result = MonoProgram.Run(ReaderPath, new Dictionary<string, string>(), outputPath);

        if (result.ExitCode == 0)
        {
            var snapshot = JsonSerializer.Deserialize<ScreenConfigurationSnapshot>(File.ReadAllText(outputPath));
            Assert.NotEmpty(snapshot.Screens);
            Assert.All(snapshot.Screens, screen => Assert.True(screen.EffectiveDpiX > 0 && screen.BoundsWidth > 0));
        }
        else
        {
            // Mono has neither User32's monitor lookup nor Shcore's DPI query: the reader reports an unknown error and writes nothing.
            Assert.Equal(1, result.ExitCode);
            Assert.Contains("MonitorFromPoint", result.Error);
            Assert.False(File.Exists(outputPath));
        }
    }

    [Theory]
    [InlineData()]
    [InlineData("a.json", "b.json")]
    [InlineData("  ")]
    public void A_bad_argument_list_exits_with_the_invalid_arguments_code(params string[] arguments)
    {
        var result = MonoProgram.Run(ReaderPath, new Dictionary<string, string>(), arguments);

        Assert.Equal(2, result.ExitCode);
        Assert.Contains("output path", result.Error);
    }
}
