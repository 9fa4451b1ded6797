using System.Net;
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
    }
}
