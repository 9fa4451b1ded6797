/*
 * Checks the admin Schedules pages and the notification digest store. The recalculation fact seeds
 * a test case with cleared heading numbers, saves a daily schedule and scrapes the schedule id and
 * revision from the list page to trigger a run. It then polls the history page until the Hangfire
 * job reaches Succeeded or Failed, and finally checks that the heading numbers were restored. The
 * digest fact reaches an internal store through reflection.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class WebScheduleTests(WebServerFixture server)
{
    /// <summary>
    /// A recalculation saved and run on the Schedules pages goes through Hangfire and restores the
    /// project's heading numbers.
    /// </summary>
    [Fact]
    public async Task ScheduledRecalculationRunsThroughHangfireAndRestoresTheHeadingNumbers()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "Scheduled");
        server.WithProject(projectId, project =>
        {
            var unit = project.TestUnitManager.CreateNewTestUnit();
            unit.Title = "Sign-in";
            unit.Store();
            var testCase = project.TestCaseManager.CreateNewTestCase();
            testCase.Title = "Valid password";
            testCase.TestUnit = unit;
            testCase.Store();
            // Clearing HeadingNumbers gives the recalculation something to restore. The final
            // check reads the column without a filter, expecting this case's row.
            project.DataQuerier.ExecuteNonQuery("UPDATE [TestCases] SET [HeadingNumbers]=NULL");
            return testCase.ID;
        });

        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/schedules/new", "/admin/schedules/save", new()
        {
            ["Name"] = "Nightly recalculation", ["Kind"] = "recalculate", ["ProjectUniqueId"] = projectId,
            ["Mode"] = "daily", ["Time"] = "03:00", ["TimeZoneId"] = "UTC", ["Enabled"] = "true"
        });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        string list = await admin.GetStringAsync("/admin/schedules");
        // The run form's action holds the schedule id in group 1, and its hidden revision field
        // holds group 2. The run post sends that revision back.
        Match row = Regex.Match(list, "action=\"/admin/schedules/(\\d+)/run\"><input type=\"hidden\" name=\"revision\" value=\"(\\d+)\"");
        var run = await WebServerFixture.PostFormAsync(admin, "/admin/schedules", $"/admin/schedules/{row.Groups[1].Value}/run",
            new() { ["revision"] = row.Groups[2].Value });
        Assert.Equal(HttpStatusCode.Redirect, run.StatusCode);

        string history = "";
        // Polls at most 60 times, one second apart, so it waits about a minute. It stops early on
        // either terminal state, so a Failed run fails the assertion below without waiting out the
        // loop.
        for (int attempt = 0; attempt < 60 && !history.Contains("<td>Succeeded</td>") && !history.Contains("<td>Failed</td>"); attempt++)
        {
            await Task.Delay(1000);
            history = await admin.GetStringAsync($"/admin/schedules/{row.Groups[1].Value}/history");
        }
        Assert.Contains("<td>Succeeded</td>", history);
        // With one unit holding one case, the restored heading number is expected to be "1.1".
        Assert.Equal("1.1", server.WithProject(projectId, project => project.DataQuerier.ExecuteRow("SELECT [HeadingNumbers] FROM [TestCases]")["HeadingNumbers"]));
    }

    [Fact]
    public async Task AScheduleWithItsOwnCronIsSavedWithTheModeTheEditorOffers()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "Cron");
        // The editor's last mode is the one for a cron of one's own.
        string modes = Regex.Match(await admin.GetStringAsync("/admin/schedules/new"), "name=\"Mode\">[\\s\\S]*?</select>").Value;
        string mode = Regex.Matches(modes, "<option value=\"(\\w+)\"").Last().Groups[1].Value;

        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/schedules/new", "/admin/schedules/save", new()
        {
            ["Name"] = "Weekday recalculation", ["Kind"] = "recalculate", ["ProjectUniqueId"] = projectId,
            ["Mode"] = mode, ["Cron"] = "15 3 * * 1-5", ["TimeZoneId"] = "UTC", ["Enabled"] = "true"
        });

        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        Assert.Contains("15 3 * * 1-5", await admin.GetStringAsync("/admin/schedules"));
    }

    /// <summary>
    /// A queued digest entry with no detail id (an ordinary notification) is read back for the
    /// digest mail instead of failing the digest run.
    /// </summary>
    [Fact]
    public void AQueuedDigestEntryWithoutDetailIdIsReadBack()
    {
        // Loads the store type by name from the web assembly, located through a public type in it,
        // and resolves the instance from the fixture's services. Its members are non-public, so
        // they are reached with Instance and NonPublic binding flags.
        var type = typeof(SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage.AdminDatabaseStorageHelper)
            .Assembly.GetType("SybeNix.WebMvcApplication.Code.Notifications.NotificationDigestStore", true)!;
        object store = server.Services.GetService(type)!;
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        Guid projectId = Guid.NewGuid(), userId = Guid.NewGuid();
        DateTime created = DateTime.UtcNow.AddMinutes(-1);
        // The digest is enabled for this project and user first. TryQueue is then asserted to
        // return true for the entry.
        type.GetMethod("SetEnabled", flags)!.Invoke(store, [projectId, userId, true, "en"]);
        var entry = new SybeNix.Runtime.Code.BusinessLogic.Notifications.ProjectNotification(0, 7,
            default, 3, default, 11, Guid.NewGuid(), created);
        Assert.True((bool)type.GetMethod("TryQueue", flags)!.Invoke(store, [projectId, userId, entry])!);
        // Reading as of now, the entry stamped a minute earlier must come back as the only row.
        var rows = (System.Collections.IList)type.GetMethod("Read", flags)!.Invoke(store, [projectId, userId, DateTime.UtcNow])!;
        Assert.Single(rows);
    }
}
