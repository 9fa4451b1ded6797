using System.Net;
using System.Net.Sockets;
using SybeNix.WebMvcApplication.Localization;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The admin area's pages as the administrator uses them: each form posted as the browser posts it.
/// </summary>
[Collection("WebServer")]
public sealed class AdminPagesTests(WebServerFixture server)
{
    async Task<HttpClient> AdminAsync()
    {
        HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        return admin;
    }

    [Fact]
    public async Task TheSmtpTestReportsAServerThatCannotBeReached()
    {
        using HttpClient admin = await AdminAsync();
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/save", new()
        {
            ["Host"] = "127.0.0.1", ["Port"] = port.ToString(), ["Security"] = "2", ["Authentication"] = "0", ["FromAddress"] = "sybenix@example.test"
        });
        try
        {
            var tested = await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/test", new() { ["recipient"] = "admin@example.test" });

            Assert.Contains(AdminRes.SmtpTestConnectionError, await tested.Content.ReadAsStringAsync());
        }
        finally
        {
            await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/restore", new());
        }
    }

    [Fact]
    public async Task TheLogFilesPageListsTheLogThatLoggingWrites()
    {
        using HttpClient admin = await AdminAsync();
        await WebServerFixture.PostFormAsync(admin, "/admin/log-files", "/admin/log-files/logging", new() { ["enabled"] = "true" });
        try
        {
            Assert.Contains("<td>garravio-web.log</td>", await admin.GetStringAsync("/admin/log-files"));
        }
        finally
        {
            await WebServerFixture.PostFormAsync(admin, "/admin/log-files", "/admin/log-files/logging", new() { ["enabled"] = "false" });
        }
    }

    [Fact]
    public async Task TheExampleProjectIsOpened()
    {
        using HttpClient admin = await AdminAsync();

        var opened = await WebServerFixture.PostFormAsync(admin, "/admin/opened-projects", "/admin/opened-projects/open-standard-example", new());

        Assert.Equal(HttpStatusCode.Redirect, opened.StatusCode);
        Assert.Contains(Path.Combine(server.Projects.FullName, "Standard"), await admin.GetStringAsync("/admin/opened-projects"));
    }

    [Fact]
    public async Task AnOutOfRangeChatMemoryShowsTheValidationMessage()
    {
        using HttpClient admin = await AdminAsync();

        var refused = await WebServerFixture.PostFormAsync(admin, "/admin/ai/chat-context", "/admin/ai/chat-context", new()
        {
            ["Mode"] = "0", ["MaximumHistoryTurns"] = "99", ["MaximumPreviousQuestionCharacters"] = "2000",
            ["MaximumPreviousAnswerCharacters"] = "4000", ["MaximumHistoryTokens"] = "16000"
        });

        Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
        Assert.Contains("between 0 and 20", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheAiEvaluationPassesItsCases()
    {
        using HttpClient admin = await AdminAsync();

        var run = await WebServerFixture.PostFormAsync(admin, "/admin/ai/evaluation", "/admin/ai/evaluation/run", new());

        Assert.Equal(HttpStatusCode.Redirect, run.StatusCode);
        Assert.Contains("<strong>16 / 16</strong>", await admin.GetStringAsync(run.Headers.Location!.OriginalString));
    }
}
