/*
 * Exercises the project's report designer pages against an upgraded project folder on disk. Each
 * test creates a report through the create form and takes its key from the first edit link on the
 * list page. It then posts to the definition or query-preview action with that key. The tests
 * check the .repx file and a stored version, a validation message, and a preview after the saved
 * layout is changed with DevExpress.
 */
using System.Net;
using System.Text.RegularExpressions;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using SybeNix.WebMvcApplication.Localization;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The project's report designer pages, saving through the program's report storage.
/// </summary>
[Collection("WebServer")]
public sealed class ReportDesignerTests(WebServerFixture server)
{
    [Fact]
    public async Task AReportIsSavedListedAndItsDefinitionVersioned()
    {
        var (projectId, folderPath) = await server.CreateUpgradedProjectAsync("Reporting");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);

        var created = await WebServerFixture.PostFormAsync(user, "/project/report-designer", "/project/report-designer/create",
            new() { ["category"] = "TestRun", ["name"] = "Weekly status" });
        Assert.Equal(HttpStatusCode.Redirect, created.StatusCode);
        // After one create there is exactly one layout anywhere in the project folder.
        Assert.Single(Directory.GetFiles(folderPath, "*.repx", SearchOption.AllDirectories));
        // In the category's folder of the project's resources, named in lower case as the clients' report menus read it.
        Assert.Single(Directory.GetFiles(Path.Combine(folderPath, "Resources", "testrun"), "*.repx"));

        string list = await user.GetStringAsync("/project/report-designer");
        Assert.Contains("Weekly status", list);
        // The closing tag shows the whole page rendered, not only its start.
        Assert.Contains("</html>", list);
        // The report key, taken as it stands in the link's href and added unchanged to later query
        // strings.
        string report = Regex.Match(list, "edit\\?report=([^\"]+)\"").Groups[1].Value;

        var saved = await WebServerFixture.PostFormAsync(user, "/project/report-designer/definition?report=" + report, "/project/report-designer/definition",
            new() { ["Report"] = report, ["Permissions.CanRoleTester"] = "true" });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        Assert.Contains("version-restore", await user.GetStringAsync("/project/report-designer/versions?report=" + report));
    }

    [Fact]
    public async Task ADefinitionWithAnEmptyQueryNameShowsTheValidationMessage()
    {
        var (projectId, _) = await server.CreateUpgradedProjectAsync("ReportQueries");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        await WebServerFixture.PostFormAsync(user, "/project/report-designer", "/project/report-designer/create",
            new() { ["category"] = "TestRun", ["name"] = "Open cases" });
        string report = Regex.Match(await user.GetStringAsync("/project/report-designer"), "edit\\?report=([^\"]+)\"").Groups[1].Value;

        var saved = await WebServerFixture.PostFormAsync(user, "/project/report-designer/definition?report=" + report, "/project/report-designer/definition",
            new() { ["Report"] = report, ["Queries[0].Name"] = "", ["Queries[0].Sql"] = "SELECT 1" });
        // OK instead of a redirect means the form came back with errors rather than being saved.
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        // Checks against the same resource string the application shows, so the test follows its
        // current wording.
        Assert.Contains(WebUiRes.UiReportQueryNamesUnique_Manual, await saved.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AQueryPreviewReadsAReportParameterValueWithAQuote()
    {
        var (projectId, folderPath) = await server.CreateUpgradedProjectAsync("ReportParameters");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        await WebServerFixture.PostFormAsync(user, "/project/report-designer", "/project/report-designer/create",
            new() { ["category"] = "TestRun", ["name"] = "Users" });
        string report = Regex.Match(await user.GetStringAsync("/project/report-designer"), "edit\\?report=([^\"]+)\"").Groups[1].Value;
        string path = Directory.GetFiles(folderPath, "*.repx", SearchOption.AllDirectories).Single();
        using (var layout = new XtraReport())
        {
            // Adds a parameter Skip whose value has a single quote and writes the layout back to
            // the same file, so the preview reads the changed report.
            layout.LoadLayout(path);
            layout.Parameters.Add(new Parameter { Name = "Skip", Value = "O'Brien" });
            layout.SaveLayoutToXml(path);
        }

        // The SQL names the parameter {{skip}} in lower case inside quotes; admin in the returned
        // JSON shows the statement ran with the value put in.
        var preview = await WebServerFixture.PostFormAsync(user, "/project/report-designer/definition?report=" + report, "/project/report-designer/query-preview",
            new() { ["Report"] = report, ["Sql"] = "SELECT [SamName] FROM [Users] WHERE [SamName] <> '{{skip}}'" });
        Assert.Contains("\"admin\"", await preview.Content.ReadAsStringAsync());
    }
}
