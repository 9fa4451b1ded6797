using Xunit;

namespace SybeNix.Tests.Net48.Programs;

/// <summary>
/// The screen configuration reader run as a process, as the desktop client starts it.
/// </summary>
public sealed class ScreenConfigurationReaderTests
{
    private static readonly string ReaderPath = Path.Combine(MonoProgram.BinFolder, "garravio-screen-config-reader.exe");

    [Fact]
    public void A_bad_argument_list_exits_with_the_invalid_arguments_code()
    {
        var result = MonoProgram.Run(ReaderPath, new Dictionary<string, string>(), "a.json", "b.json");

        Assert.Equal(2, result.ExitCode);
        Assert.Contains("output path", result.Error);
    }
}
