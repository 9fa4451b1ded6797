/*
 * Runs the client setup executable under Mono in a temporary tree that holds Setup/Bin for the
 * copied setup and Setup/Applications for empty client files and their config. HOME and TMPDIR
 * point into the same tree, so Mono's per-user registry and any temporary files land there, and
 * Dispose removes them with everything else. Each test writes its own starting config, runs setup
 * silently with command-line switches, and then reads the config's appSettings or the registry
 * files back.
 */
using System.Xml;
using Xunit;

namespace SybeNix.Tests.Net48.Programs;

/// <summary>
/// The client setup run as a process beside an "Applications" folder holding the client, as the setup package lays it out.
/// </summary>
public sealed class ClientSetupTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, named by a fresh
    /// GUID.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "sybenix-setup-" + Guid.NewGuid().ToString("N"));
    private readonly string _setupPath;
    private readonly string _configPath;

    public ClientSetupTests()
    {
        // The form's resources are read through System.Resources.Extensions, which the resources name.
        _setupPath = MonoProgram.CopyTo("SybeNix.ClientSetup.exe", Path.Combine(_root, "Setup", "Bin"), "System.Resources.Extensions.dll");
        var applications = Directory.CreateDirectory(Path.Combine(_root, "Setup", "Applications")).FullName;
        // Written empty; the asserts look only at the config and the registry, never at these
        // files.
        File.WriteAllText(Path.Combine(applications, "sybenix.dll"), string.Empty);
        File.WriteAllText(Path.Combine(applications, "sybenix.exe"), string.Empty);
        // Only the path is fixed here; each test writes its own config before running setup.
        _configPath = Path.Combine(applications, "sybenix.dll.config");
    }

    /// <summary>
    /// The deletion is recursive, so it also removes the per-user registry written under the fake
    /// HOME.
    /// </summary>
    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Redirecting HOME also moves Mono's registry under _root, which the first test then reads as
    /// files.
    /// </summary>
    private (int ExitCode, string Output, string Error) runSetup(params string[] arguments) =>
        MonoProgram.Run(_setupPath, new Dictionary<string, string> { ["HOME"] = _root, ["TMPDIR"] = _root }, arguments);

    private Dictionary<string, string> appSettings()
    {
        var xml = new XmlDocument();
        xml.Load(_configPath);
        // ToDictionary throws on a repeated key, and its keys are case-sensitive, so differently
        // cased keys would appear as separate entries.
        return xml.SelectNodes("/configuration/appSettings/add").Cast<XmlElement>().ToDictionary(e => e.GetAttribute("key"), e => e.GetAttribute("value"));
    }

    [Fact]
    public void Silent_setup_sets_the_four_settings_and_registers_extension_and_url_scheme()
    {
        File.WriteAllText(_configPath, "<configuration><appSettings><add key=\"language\" value=\"de\" /><add key=\"ALTERNATIVESETTINGSFOLDERPATH\" value=\"\" /></appSettings></configuration>");

        // With /config=true, setup rewrites the settings, and /shortcuts=false keeps it from
        // creating shortcuts.
        var result = runSetup("/silent", "/config=true", "/shortcuts=false");

        // The message carries both output streams, so a failing run shows what setup printed.
        Assert.True(result.ExitCode == 0, $"exit {result.ExitCode}: {result.Error} {result.Output}");
        var settings = appSettings();
        Assert.Equal("de", settings["language"]);
        Assert.Equal(@"${SpecialFolder.ExecutingAssembly}\..\Packaging\Resources", settings["alternativeResourcesBaseFolderPath"]);
        Assert.Equal(string.Empty, settings["alternativeResourcesFolderPath"]);
        Assert.Equal(@"${SpecialFolder.ExecutingAssembly}\..\Settings", settings["alternativeSettingsFolderPath"]);
        Assert.Equal(string.Empty, settings["alternativeStationaryFolderPath"]);
        // The config started with two entries and ends with five: language plus the four
        // alternative paths. The upper-case key therefore does not survive as a sixth entry.
        Assert.Equal(5, settings.Count);

        // Mono keeps the current user's registry under ~/.mono/registry.
        var classes = Path.Combine(_root, ".mono", "registry", "CurrentUser", "software", "classes");
        // The file extension's values file must name the project type; case is ignored.
        Assert.Contains("sybenix.project", File.ReadAllText(Path.Combine(classes, ".ztproj", "values.xml")), StringComparison.OrdinalIgnoreCase);
        // The open command stores the client path and "%1" in quotes, XML-escaped as &quot; in the
        // values file.
        Assert.Contains("sybenix.exe&quot; &quot;%1&quot;", File.ReadAllText(Path.Combine(classes, "garravio", "shell", "open", "command", "values.xml")));
    }

    [Fact]
    public void An_adjusted_configuration_stays_as_it_is_when_config_is_switched_off()
    {
        const string adjusted = "<configuration><appSettings><add key=\"alternativeSettingsFolderPath\" value=\"D:\\Settings\" /></appSettings></configuration>";
        File.WriteAllText(_configPath, adjusted);

        // With "/config=no" setup must leave the config untouched.
        var result = runSetup("/silent", "/config=no", "/shortcuts=false");

        Assert.True(result.ExitCode == 0, $"exit {result.ExitCode}: {result.Error} {result.Output}");
        // Compared as raw text, so even reformatting the file would fail the test.
        Assert.Equal(adjusted, File.ReadAllText(_configPath));
    }
}
