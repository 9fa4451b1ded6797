using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace SybeNix.Tests.Web;

/// <summary>
/// Headless Chromium driven through chromedriver (WebDriver over HTTP), for the jobs that a page's own scripts do.
/// </summary>
public sealed class HeadlessBrowser : IDisposable
{
    readonly Process driver;
    readonly HttpClient http;
    string session = "";

    HeadlessBrowser(int port)
    {
        driver = Process.Start(new ProcessStartInfo("chromedriver", $"--port={port} --silent") { UseShellExecute = false })!;
        http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
    }

    public static async Task<HeadlessBrowser> StartAsync()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var browser = new HeadlessBrowser(port);
        for (int i = 0; i < 100; i++)
        {
            try { await browser.http.GetAsync("status"); break; }
            catch (HttpRequestException) { await Task.Delay(100); }
        }
        var created = await browser.SendAsync("session", new
        {
            capabilities = new { alwaysMatch = new Dictionary<string, object> { ["goog:chromeOptions"] = new { args = new[] { "--headless=new", "--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage" } } } }
        });
        browser.session = created.GetProperty("sessionId").GetString()!;
        return browser;
    }

    public Task OpenAsync(Uri url) => SendAsync($"session/{session}/url", new { url });

    /// <summary>Signs in to the project as its admin through the login page's form, then opens the page.</summary>
    public async Task OpenSignedInAsync(Uri site, string projectId, string page)
    {
        await OpenAsync(new Uri(site, "/project/account/login"));
        await RunAsync("""
            const [projectId, done] = arguments, form = document.querySelector('form:has([name=ProjectId])'), data = new FormData(form);
            data.set('ProjectId', projectId); data.set('UserName', 'admin'); data.set('Password', '');
            fetch(form.action, { method: 'POST', body: data }).then(answer => done(answer.status));
            """, projectId);
        await OpenAsync(new Uri(site, page));
    }

    /// <summary>Runs a script on the open page; it hands its result to its last argument.</summary>
    public Task<JsonElement> RunAsync(string script, params object[] args) => SendAsync($"session/{session}/execute/async", new { script, args });

    async Task<JsonElement> SendAsync(string path, object body)
    {
        // chromedriver reads no chunked bodies: the body goes with its length.
        var response = await http.PostAsync(path, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
        var value = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("value");
        return response.IsSuccessStatusCode ? value : throw new InvalidOperationException(value.ToString());
    }

    public void Dispose()
    {
        if (session.Length > 0)
            http.DeleteAsync($"session/{session}").Wait();
        driver.Kill();
        driver.Dispose();
        http.Dispose();
    }
}
