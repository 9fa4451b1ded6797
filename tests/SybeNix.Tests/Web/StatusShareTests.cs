using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class StatusShareTests(WebServerFixture server)
{
    /// <summary>
    /// A standing report request ("schedule") borrows a link to the target the user shared last, saves a
    /// report for the chosen recipient that ends with that link, and leaves no live link behind.
    /// </summary>
    [Fact]
    public async Task AStandingReportRequestSchedulesTheLastSharedTargetAndRevokesTheBorrowedLink()
    {
        string projectId = await server.CreateExampleProjectAsync("Status reports");
        int planId = server.WithProject(projectId, project =>
        {
            project.Settings.SmtpServer = "127.0.0.1";
            project.Settings.WebAccessBaseUrl = server.BaseAddress.AbsoluteUri;
            project.Settings.Store();
            var admin = project.UserManager.GetUserBySamName("admin");
            admin.EMail = "lead@example.com";
            admin.Store();
            return project.TestPlanManager.GetAllTestPlansDeepFlat().First().ID;
        });
        using HttpClient user = await server.SignInProjectAsync(projectId);
        var fields = new Dictionary<string, string> { ["days"] = "20", ["includeErrors"] = "false", ["includeFindings"] = "false" };

        // Without a link of the kind there is nothing to schedule.
        var refused = await WebServerFixture.PostFormAsync(user, "/project/shared-links", "/project/share/plan/schedule",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "0" });
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);

        // The link is stored before the dialog page renders.
        var created = await WebServerFixture.PostFormAsync(user, "/project/shared-links", $"/project/share/plan/{planId}",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "" });
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        var saved = await WebServerFixture.PostFormAsync(user, "/project/shared-links", "/project/share/plan/schedule",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "0" });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);

        string links = await user.GetStringAsync("/project/shared-links");
        // The first link stays live; the borrowed one is revoked; the report goes to the user ("self").
        Assert.Single(Regex.Matches(links, "/revoke\""));
        Assert.Single(Regex.Matches(links, "revoked "));
        Assert.Contains("<td>weekly 08:00</td>\n                <td>lead@example.com</td>", links);

        // In the browser, "Edit" opens the report's dialog on the list; its Save shows the list with a notice and the new recipient.
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, projectId, "/project/shared-links");
        await browser.RunAsync("""
            const done = arguments[0], edit = () => {
                const dialog = document.querySelector('#statusShareDialog.show');
                if (!dialog) return setTimeout(edit, 100);
                dialog.querySelector('textarea').value = 'qa@example.com';
                dialog.querySelector('#statusSharePrimary').click(); done();
            };
            document.querySelector('a[href$="/edit"]').click(); edit();
            """);
        string list = "";
        for (int i = 0; i < 50 && list.Length == 0; i++, await Task.Delay(200))
            list = (await browser.RunAsync("arguments[0](document.querySelector('.notice') ? document.body.innerText : '')")).GetString()!;
        Assert.Contains("Report saved.", list);
        Assert.Contains("qa@example.com", list);

        // Without mail settings the regular report is not saved, and the list tells why.
        server.WithProject(projectId, project => { project.Settings.SmtpServer = ""; project.Settings.Store(); return 0; });
        await WebServerFixture.PostFormAsync(user, "/project/shared-links", "/project/share/plan/schedule",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "0" });
        links = await user.GetStringAsync("/project/shared-links");
        Assert.Contains("SMTP server or web access base URL", links);
        Assert.DoesNotContain("Report saved.", links);
    }

    /// <summary>
    /// "Send now" on a report saved from the Share dialog runs the scheduled status report job, whose mail reaches the
    /// project's SMTP server (a loopback listener) with the report's texts as subject and body.
    /// </summary>
    [Fact]
    public async Task AReportSentNowMailsItsTextsToTheRecipient()
    {
        var smtp = new TcpListener(IPAddress.Loopback, 0);
        smtp.Start();
        string projectId = await server.CreateExampleProjectAsync("Status report mail");
        (int planId, string title) = server.WithProject(projectId, project =>
        {
            project.Settings.SmtpServer = "127.0.0.1";
            project.Settings.SmtpPort = ((IPEndPoint)smtp.LocalEndpoint).Port;
            project.Settings.EMailDefaultSenderAddress = "sybenix@example.test";
            project.Settings.WebAccessBaseUrl = server.BaseAddress.AbsoluteUri;
            project.Settings.Store();
            var admin = project.UserManager.GetUserBySamName("admin");
            admin.EMail = "lead@example.com";
            admin.Store();
            var plan = project.TestPlanManager.GetAllTestPlansDeepFlat().First();
            return (plan.ID, plan.Title);
        });
        using HttpClient user = await server.SignInProjectAsync(projectId);
        var fields = new Dictionary<string, string> { ["days"] = "20", ["includeErrors"] = "false", ["includeFindings"] = "false" };
        await WebServerFixture.PostFormAsync(user, "/project/shared-links", $"/project/share/plan/{planId}",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "" });
        await WebServerFixture.PostFormAsync(user, "/project/shared-links", "/project/share/plan/schedule",
            new(fields) { ["requestId"] = Guid.NewGuid().ToString(), ["email"] = "0" });
        Match send = Regex.Match(await user.GetStringAsync("/project/shared-links"), "schedules/(\\d+)/send\">.*?name=\"revision\" value=\"(\\d+)\"");

        var mail = AdminPagesTests.ReceiveMailAsync(smtp);
        await WebServerFixture.PostFormAsync(user, "/project/shared-links", $"/project/shared-links/schedules/{send.Groups[1].Value}/send",
            new() { ["revision"] = send.Groups[2].Value });
        var message = await mail.WaitAsync(TimeSpan.FromSeconds(60));
        smtp.Stop();
        Assert.Equal("Test status report: " + title, message.Subject);
        Assert.Contains("This is the first report.", message.TextBody);
    }
}
