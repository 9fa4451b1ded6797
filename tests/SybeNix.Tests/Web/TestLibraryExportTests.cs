/*
 * Two integration tests check the test library's spreadsheet exports against the shared web
 * server. The first builds a project through the admin endpoints, upgrades it and signs in on its
 * login path. It then downloads the legacy .xls export and asks the same route, and a coverage
 * report route, for a JSON preview with reportPreview=1. The second signs into an example project
 * and stores step text made of HTML paragraphs through the JSON editing endpoint. It then opens
 * the .xlsx export with ClosedXML to check that the cells hold that text without tags.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Being in the xUnit "WebServer" collection gives the class the shared WebServerFixture and keeps
/// it from running in parallel with the other classes of that collection.
/// </summary>
[Collection("WebServer")]
public sealed class TestLibraryExportTests(WebServerFixture server)
{
    [Fact]
    public async Task TestLibraryExportsLegacyExcelThatItsPreviewReadsBack()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        JsonElement created = await WebServerTests.CreateProjectAsync(admin, "Gamma");
        string loginPath = created.GetProperty("switchUrl").GetString()!;
        string projectId = WebServerTests.ProjectId(loginPath);
        // The upgrade form needs both confirmations and a fresh OperationId, and it runs before
        // the user signs in to the project.
        await WebServerTests.SendFormAsync(admin, new HttpRequestMessage(HttpMethod.Post, "/admin/projects/upgrade"), new() { ["ProjectUnique"] = projectId,
            ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString() });
        using HttpClient user = server.CreateClient();
        // The project's admin signs in with an empty password on the login path taken from the
        // switchUrl.
        await WebServerFixture.PostFormAsync(user, loginPath, "/project/account/login", new() { ["ProjectId"] = projectId, ["UserName"] = "admin", ["Password"] = "" });

        var export = await user.GetAsync("/project/test-library/export/xls");
        Assert.Equal(HttpStatusCode.OK, export.StatusCode);
        // A legacy .xls file is an OLE2 compound document.
        Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, (await export.Content.ReadAsByteArrayAsync())[..4]);

        // The report preview loads the .xls, upgrades it to .xlsx and shows the sheet with its header row.
        JsonElement preview = await user.GetFromJsonAsync<JsonElement>("/project/test-library/export/xls?reportPreview=1");
        // Assert.Single fails unless the preview holds exactly one sheet; the sheet's first row is
        // its header row.
        JsonElement sheet = Assert.Single(preview.GetProperty("preview").GetProperty("sheets").EnumerateArray());
        Assert.Contains("TestCase_Title", sheet.GetProperty("Rows")[0].EnumerateArray().Select(cell => cell.GetString()));

        // A root report of the reports page previews its workbook as well.
        JsonElement coverage = await user.GetFromJsonAsync<JsonElement>("/project/test-library/report/test-case-coverage/export?includeChildUnits=true&reportPreview=1");
        Assert.Single(coverage.GetProperty("preview").GetProperty("sheets").EnumerateArray());
    }

    [Fact]
    public async Task TheLibraryExportWithoutChosenColumnsHasPlainTextCells()
    {
        string id = await server.CreateExampleProjectAsync("Plain export");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        int variantId = server.WithProject(id, project => project.TestCaseManager.GetTestCaseByID(1).PrimaryVariant.ID);
        // The antiforgery token is read from the library page's hidden input and sent as a header,
        // so the JSON post below is accepted.
        user.DefaultRequestHeaders.Add("RequestVerificationToken",
            Regex.Match(await user.GetStringAsync("/project/test-library"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
        // Two paragraphs are stored so the export has markup it must turn into plain text.
        await user.PostAsJsonAsync("/project/test-library/case/variant-texts", new { TestCaseId = 1, VariantId = variantId, TestStepsHtml = "<p>Sign in</p><p>Pay</p>" });

        var export = await user.GetAsync("/project/test-library/export/xlsx");
        Assert.Equal(HttpStatusCode.OK, export.StatusCode);
        using var workbook = new ClosedXML.Excel.XLWorkbook(await export.Content.ReadAsStreamAsync());
        var cells = workbook.Worksheets.First().CellsUsed().Select(cell => cell.GetString()).ToArray();
        Assert.NotEmpty(cells);
        Assert.Contains(cells, text => text.Contains("Sign in", StringComparison.Ordinal));
        // No cell may keep a closing paragraph tag, so the export wrote text and not the stored
        // HTML.
        Assert.DoesNotContain(cells, text => text.Contains("</p>", StringComparison.Ordinal));
    }
}
