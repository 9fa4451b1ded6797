using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using SybeNix.Tests.Net48.Programs;
using Xunit;

namespace SybeNix.Tests.Net48.WebForms;

/// <summary>
/// The WebForms site served by the xsp4 stand-in from a folder of the session that links the site's files, signed in to the
/// session's project as the user through the site's settings (autoLogInProjectFolderPath, autoLogInUserName in config.json
/// beside the links, with the packaging folder that the site's settings find from the site's own folder), and a browser's
/// requests: pages with their cookies, and the forms' fields posted with a control's callback as the client library posts them.
/// </summary>
sealed class SiteHost : IDisposable
{
    private readonly Process _server;
    private readonly HttpClient _browser = new(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
    private readonly Dictionary<string, string> _form = new();
    private string _address;

    public SiteHost(WebFormsSession session, string userName)
    {
        var site = session.Root.CreateSubdirectory("Site").FullName;
        File.WriteAllText(Path.Combine(site, "config.json"), new JavaScriptSerializer().Serialize(new { Settings = new[]
        {
            new { Name = "autoLogInProjectFolderPath", Value = session.ProjectFolder.FullName }, new { Name = "autoLogInUserName", Value = userName },
            new { Name = "alternativePackagingFolderPath", Value = Path.GetFullPath(Path.Combine(siteFolder(), "../../SybeNix.Runtime/Packaging")) },
        } }));
        Process.Start("ln", $"-s -t \"{site}\" " + string.Join(" ", Directory.GetFileSystemEntries(siteFolder()).Select(entry => $"\"{entry}\"")))!.WaitForExit();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(MonoProgram.BinFolder, "xsp4-host.exe")}\" --address 127.0.0.1 --port {port} --root .")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = site,
            EnvironmentVariables = { ["MONO_IOMAP"] = "all" },
        })!;
        // It listens once it has written its first line; its log goes on to the end.
        _server.StandardOutput.ReadLine();
        Task.Run(() => _server.StandardOutput.ReadToEnd());
        _browser.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
    }

    /// <summary>The site's address.</summary>
    public Uri Address => _browser.BaseAddress;

    /// <summary>The page last opened or posted.</summary>
    public string Page { get; private set; }

    /// <summary>Opens a page (after the sign-in it redirects to) and takes its form's fields.</summary>
    public string Open(string path)
    {
        var answer = _browser.GetAsync(path).Result;
        _address = answer.RequestMessage.RequestUri.PathAndQuery;
        return take(answer);
    }

    /// <summary>Sets an input of the page's form, named by the end of its name.</summary>
    public void Fill(string nameEnd, string value) => _form[_form.Keys.Single(k => k.EndsWith(nameEnd))] = value;

    /// <summary>Posts the form back, as a link button's click.</summary>
    public string PostBack(string targetNameEnd)
    {
        var fields = new Dictionary<string, string>(_form) { ["__EVENTTARGET"] = Regex.Match(Page, "__doPostBack\\((?:'|&#39;)([^'&]*" + Regex.Escape(targetNameEnd) + ")").Groups[1].Value };
        return take(_browser.PostAsync(_address, new FormUrlEncodedContent(fields)).Result);
    }

    /// <summary>
    /// Sends a control's callback (named by its client instance name) with the form; its answer's inputs replace those it
    /// rendered before, as the client library puts the answer into the page.
    /// </summary>
    public string Callback(string clientName, string argument)
    {
        var fields = new Dictionary<string, string>(_form)
        {
            ["__CALLBACKID"] = Regex.Match(Page, "\"uniqueId\":\"([^\"]+)\",\"name\":\"" + clientName + "\"").Groups[1].Value,
            ["__CALLBACKPARAM"] = argument,
        };
        var text = _browser.PostAsync(_address, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        var prefix = Regex.Match(text, "^(\\d+)\\|");
        var answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text.Substring(prefix.Length + (prefix.Success ? int.Parse(prefix.Groups[1].Value) : 0)));
        Assert.False(answer.ContainsKey("error"), answer.TryGetValue("error", out var error) ? error as string : null);
        var result = answer["result"] as string ?? string.Empty;
        takeInputs(result);
        return result;
    }

    private string take(HttpResponseMessage answer)
    {
        Page = answer.Content.ReadAsStringAsync().Result;
        Assert.True(answer.IsSuccessStatusCode, Page);
        _form.Clear();
        takeInputs(Page);
        return Page;
    }

    private void takeInputs(string html)
    {
        foreach (Match input in Regex.Matches(html, "<input([^>]*)>"))
        {
            var attributes = Regex.Matches(input.Groups[1].Value, "([\\w-]+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(a => a.Groups[1].Value, a => HttpUtility.HtmlDecode(a.Groups[2].Value));
            attributes.TryGetValue("type", out var type);
            if (attributes.TryGetValue("name", out var name) && type is not ("submit" or "button" or "file") && (type is not ("checkbox" or "radio") || attributes.ContainsKey("checked")))
                _form[name] = attributes.TryGetValue("value", out var value) ? value : string.Empty;
        }
    }

    public void Dispose()
    {
        _browser.Dispose();
        if (!_server.HasExited)
            _server.Kill();
        _server.WaitForExit();
    }

    private static string siteFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../../SybeNix.WebMain/src"));
}
