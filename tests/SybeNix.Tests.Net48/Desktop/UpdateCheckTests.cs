extern alias desktop;

using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Licensing;
using desktop::SybeNix.Main.Main;
using DevExpress.XtraBars;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.RuntimeBase.Code.Config;
using UpdateServer;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's update check, asking the update server that its configuration file's "ws.url.checkUpdate"
/// names: the program runs in a domain of its own whose configuration file is the client's, pointed at the stand-in,
/// with the web server as its backend (which hands it the licence key that the check sends).
/// </summary>
[Collection("Desktop host")]
public class UpdateCheckTests(DesktopServer server)
{
    [UiFact]
    public void TheUpdateCheckReportsTheUpdateServersNewerVersionAndTheCurrentOneAsCurrent()
    {
        Assert.Equal("1.1.0", check("1.1.0"));
        string havingLatest = (string)typeof(MainHost).Assembly.GetType("SybeNix.Main.Properties.Resources")!
            .GetProperty("Str_ProgramUpdateChecker_HavingLatestVersion", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        Assert.Contains(havingLatest, check(typeof(MainHost).Assembly.GetName().Version!.ToString()));
    }

    [UiFact]
    public void TheUpdateDialogNamesTheNewerAndTheCurrentVersionWhenTheServerGivesNoInformationPage()
    {
        var desktop = typeof(MainHost).Assembly;
        var result = Activator.CreateInstance(desktop.GetType("SybeNix.Main.WebAccess.BackendContracts.UpdatePresentCheckResult")!, true)!;
        result.GetType().GetProperty("IsPresent")!.SetValue(result, true);
        result.GetType().GetProperty("NewVersionNumber")!.SetValue(result, "9.1.0");
        string? shown = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "UpdateAvailableMessageBoxForm") is not { } dialog) return;
            shown = dialog.Controls.Find("updateInformationFallback", true).SingleOrDefault()?.Text;
            ((MySimpleButton)dialog.Controls.Find("buttonCancel", true)[0]).PerformClick();
        };

        // Cancel keeps the current version.
        var checker = Activator.CreateInstance(desktop.GetType("SybeNix.Main.Updating.Program.ProgramUpdateChecker")!, true)!;
        checker.GetType().GetMethod("HandleUpdatePresentManualClick")!.Invoke(checker, new[] { result, false });
        Assert.Contains("9.1.0", shown);
        Assert.Contains(desktop.GetName().Version!.ToString(), shown);
    }

    /// <summary>
    /// What the client's "Check for updates" reports when the update server knows the given latest version: the newer
    /// version that it keeps for its update button, or the text of the message box that it shows.
    /// </summary>
    string? check(string latestVersion)
    {
        using var updates = new UpdateServerStandIn(0, latestVersion);
        var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "update-check-" + Guid.NewGuid().ToString("N")));
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SybeNix.Main.exe");
        var config = XDocument.Load(exe + ".config");
        config.Root!.Element("appSettings")!.Elements("add").Single(setting => (string)setting.Attribute("key")! == "ws.url.checkUpdate").SetAttributeValue("value", updates.BaseUrl);
        string configFile = Path.Combine(root.FullName, "SybeNix.Main.exe.config");
        config.Save(configFile);
        var client = AppDomain.CreateDomain("Update check", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
        try
        {
            client.SetData("repository", DesktopServer.RepositoryFolder());
            client.SetData("backend", server.Url);
            // On a thread of its own, as the program names the thread it starts on; the driver's timers run on it too.
            Exception? failed = null;
            var program = new System.Threading.Thread(() =>
            {
                try { client.DoCallBack(checkOnceStarted); client.ExecuteAssembly(exe, new[] { "alternativeCurrentUserStorageBaseFolderPath=" + Path.Combine(root.FullName, "Client") }); }
                catch (Exception exception) { failed = exception; }
            });
            program.Start();
            program.Join();
            Assert.Null(failed);
            Assert.Null(client.GetData("timedOut"));
            return (string?)client.GetData("reported");
        }
        finally
        {
            AppDomain.Unload(client);
            try { root.Delete(true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// In the client's domain, once its start (the trial window last) is done: "Check for updates", then what it reports
    /// (a message box, or the result kept for the update button while no project is open), then the client is closed.
    /// </summary>
    static void checkOnceStarted()
    {
        var domain = AppDomain.CurrentDomain;
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativePackagingFolderPath"] = Path.Combine((string)domain.GetData("repository"), "SybeNix.Runtime/Packaging");
        settings["backendServerUrl"] = (string)domain.GetData("backend");
        settings["backendServerApiKey"] = DesktopServer.ApiKey;
        settings["HostOptions.StartupBehaviour"] = "0";
        static IEnumerable<string> texts(Control control) => new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(texts));
        var step = 0;
        var driver = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        driver.Tick += (_, _) =>
        {
            var top = Application.OpenForms.Cast<Form>().LastOrDefault();
            var main = MainHost.Current?.MainForm;
            var kept = main == null ? null : typeof(MainForm).GetField("_postPonedUpdateAvailableResult", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(main);
            if (top is TrialForm)
            {
                step = Math.Max(step, 1);
                ((MySimpleButton)top.Controls.Find("buttonContinueTrial", true)[0]).PerformClick();
            }
            // The trial version's farewell, once the client is closed.
            else if (top is FreewareExitForm) top.Close();
            else if (step == 1 && top != null && top == main && main.Enabled)
            {
                step = 2;
                main.BeginInvoke((Action)((BarItem)typeof(MainForm).GetField("buttonCheckForUpdates", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(main)).PerformClick);
            }
            else if (step == 2 && top != null && top != main && top.Controls.Find("OK", true).FirstOrDefault() is MySimpleButton ok)
            {
                domain.SetData("reported", string.Join("\n", texts(top)));
                ok.PerformClick();
            }
            else if (step == 2 && (kept != null || domain.GetData("reported") != null) && top == main && main.Enabled)
            {
                step = 3;
                if (kept != null) domain.SetData("reported", kept.GetType().GetProperty("NewVersionNumber")!.GetValue(kept));
                main.BeginInvoke((Action)main.Close);
            }
        };
        // A client that does not get there is closed here.
        var guard = new System.Windows.Forms.Timer { Interval = 180000, Enabled = true };
        guard.Tick += (_, _) => { domain.SetData("timedOut", true); MainHost.Current?.MainForm?.Close(); };
    }
}
