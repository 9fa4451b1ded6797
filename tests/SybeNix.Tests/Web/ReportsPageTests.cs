/*
 * Checks downloads from the project's reports and CI pages against data each test first adds to an
 * example project, and checks how the inline image URL converter behaves across tasks. SheetText
 * opens each exported .xlsx as a ZIP and returns its shared strings, so asserts search the cell
 * text without parsing sheets.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Belongs to the WebServer collection, so xUnit runs these tests one after another with the other
/// web tests on the same fixture.
/// </summary>
[Collection("WebServer")]
public sealed class ReportsPageTests(WebServerFixture server)
{
    /// <summary>
    /// The reports page's library downloads give their files with the project's data: the attachments of the visible
    /// test cases as a ZIP (by unit and case) and the coverage, requirement links and attachments workbooks.
    /// </summary>
    [Fact]
    public async Task TheLibraryDownloadsOfTheReportsPageGiveTheProjectsData()
    {
        string id = await server.CreateExampleProjectAsync("Reports downloads");
        using HttpClient user = await server.SignInProjectAsync(id);
        var upload = new MultipartFormDataContent { { new ByteArrayContent("seen twice"u8.ToArray()), "file", "log.txt" } };
        // An attachment on case 1, which the ZIP later holds under its unit and case folders.
        Assert.Equal(HttpStatusCode.OK, (await user.PostAsync("/project/test-library/case/1/attachments/upload", upload)).StatusCode);
        // Runs inside the server's project to create a requirement document and a chapter in it,
        // returning the chapter's ID for the link below.
        int chapterId = server.WithProject(id, project =>
        {
            var service = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureService();
            var admin = project.UserManager.GetUserBySamName("admin");
            return service.CreateChapter(project, admin, service.CreateDocument(project, admin, null, "Specification").Item, null, "Sign-in rules", null).Item.ID;
        });
        await user.PostAsJsonAsync("/project/requirements/link-test-case", new { ChapterId = chapterId, TestCaseId = 1 });

        using (var zip = new ZipArchive(await user.GetStreamAsync("/project/test-library/attachments/download-all")))
            Assert.EndsWith("Valid password/log.txt", Assert.Single(zip.Entries).FullName);
        // Regression run 1 is not created here, so it comes with the example project.
        Assert.Contains("Regression run 1", await SheetText(user, "test-case-coverage"));
        Assert.Contains("Sign-in rules", await SheetText(user, "requirement-links"));
        Assert.Contains("log.txt", await SheetText(user, "attachments"));
    }

    /// <summary>
    /// The reports page's review status and bug-tracker links workbooks hold a case's review state and its linked issue.
    /// </summary>
    [Fact]
    public async Task TheReviewStatusAndBugTrackerLinkWorkbooksGiveTheProjectsData()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title = "Cart loses the article" })).EnsureSuccessStatusCode();
        string id = await server.CreateExampleProjectAsync("Review and issue reports");
        using HttpClient user = await server.SignInProjectAsync(id);
        // Review is turned on before a review of case 3 is started.
        await user.PostAsJsonAsync("/project/review-settings/save", new { EnableReview = true, DefaultReviewUserGroupId = 1, ReviewCommentMinCharacters = 0 });
        await user.PostAsJsonAsync("/project/reviews/start", new { ObjectTableName = "TestCases", ObjectId = 3 });
        await WebServerFixture.ConnectGitLabAsync(user, url);
        await user.PostAsJsonAsync("/project/test-library/case/3/bugtracker/issues/link", new { Issues = new[] { new { Key = "1", IssueId = "1" } } });

        Assert.Contains("ForReview", await SheetText(user, "review-status"));
        // The linked issue appears with its project as 42#1.
        Assert.Contains("42#1", await SheetText(user, "bugtracker-links"));
    }

    static async Task<string> SheetText(HttpClient user, string report)
    {
        // Exports the named report with child units; an .xlsx keeps its text cells in
        // xl/sharedStrings.xml, and the ! takes that entry to exist.
        using var workbook = new ZipArchive(await user.GetStreamAsync($"/project/test-library/report/{report}/export?includeChildUnits=true"));
        using var strings = new StreamReader(workbook.GetEntry("xl/sharedStrings.xml")!.Open());
        return await strings.ReadToEndAsync();
    }

    /// <summary>
    /// The CI page offers the CI tool that the build lays out, and its download gives it.
    /// </summary>
    [Fact]
    public async Task TheCiPageDownloadsTheCiTool()
    {
        string id = await server.CreateExampleProjectAsync("CI tool");
        using HttpClient user = await server.SignInProjectAsync(id);
        // The page for run 1 links the Linux tool, while the Windows tool is downloaded directly.
        Assert.Contains("/project/ci/tools/linux", await user.GetStringAsync("/project/ci?testRunId=1"));
        var tool = await user.GetAsync("/project/ci/tools/windows");
        Assert.Equal("garravio.exe", tool.Content.Headers.ContentDisposition!.FileName);
        // The first two bytes MZ begin every Windows executable.
        Assert.Equal("MZ"u8.ToArray(), (await tool.Content.ReadAsByteArrayAsync())[..2]);
    }

    /// <summary>
    /// Two reports rendered at the same time under different base addresses each keep their own base URL for inline images.
    /// </summary>
    [Fact]
    public async Task ParallelReportRendersKeepTheirOwnInlineImageBaseUrl()
    {
        // Only the ServerBaseUrl property is used here, and the constructor gets null!.
        var converter = new SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FastWebApiHostInlineImageUrlConverter(null!);
        // The two semaphores force the order: the first task sets its URL, then the second URL is
        // set, then the first task reads.
        var firstSet = new SemaphoreSlim(0);
        var secondSet = new SemaphoreSlim(0);
        Task<string> first = Task.Run(async () =>
        {
            converter.ServerBaseUrl = "http://first.example/";
            firstSet.Release();
            await secondSet.WaitAsync();
            return converter.ServerBaseUrl;
        });
        await firstSet.WaitAsync();
        // The second address is set from a separate task between the first task's write and its
        // read; the assert holds only if that write leaves what the first task reads unchanged,
        // which one shared field would not.
        await Task.Run(() => converter.ServerBaseUrl = "https://second.example/");
        secondSet.Release();
        Assert.Equal("http://first.example/", await first);
    }
}
