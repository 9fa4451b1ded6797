/*
 * Tests of the test library's import paths: taking cases from another project's reference
 * baseline, images served from a baseline's assets, the test data matrix, and vendor CSV import.
 * Each path is driven through the project pages by signed-in clients. PostAsync sends fields as
 * ordered name and value pairs, so repeated names such as ValueIds or Combinations survive, and
 * adds the antiforgery token read from the form's page. Field HTML-decodes hidden values so tokens
 * can be posted back unchanged. SignInWithBaselinesAsync signs in as the project admin and turns
 * reference baselines on before the baseline pages are used.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The test library's standards import and test data matrix, reached from the library page and used as their forms post.
/// </summary>
[Collection("WebServer")]
public sealed class LibraryImportPagesTests(WebServerFixture server)
{
    /// <summary>
    /// Unlike the raw read in the exploratory tests, the value is HTML-decoded, so "a&amp;amp;b"
    /// comes back as "a&amp;b". A missing field yields an empty string.
    /// </summary>
    static string Field(string page, string name) => WebUtility.HtmlDecode(Regex.Match(page, $"name=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);

    /// <summary>
    /// Posts the fields, repeated names included, with the antiforgery token of the page.
    /// </summary>
    static async Task<HttpResponseMessage> PostAsync(HttpClient user, string page, string action, params (string Name, string Value)[] fields) =>
        await user.PostAsync(action, new FormUrlEncodedContent(fields.Append(("__RequestVerificationToken",
            Regex.Match(await user.GetStringAsync(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value))
            .Select(field => KeyValuePair.Create(field.Item1, field.Item2))));

    /// <summary>
    /// Every call signs in a new client as the project admin and turns ReferenceBaselinesEnabled
    /// on. The reply to the settings save is not checked.
    /// </summary>
    async Task<HttpClient> SignInWithBaselinesAsync(string id)
    {
        var user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, ReferenceBaselinesEnabled = true });
        return user;
    }

    [Fact]
    public async Task ATestCaseIsTakenOverFromAnotherProjectsReferenceBaseline()
    {
        using HttpClient author = await SignInWithBaselinesAsync(await server.CreateExampleProjectAsync("Standards source"));
        string baselines = await author.GetStringAsync("/project/reference-baselines");
        // Release 1 is created in the source project from test unit 1, with the OperationID the
        // baselines page hands out.
        await PostAsync(author, "/project/reference-baselines", "/project/reference-baselines/create", ("OperationID", Field(baselines, "OperationID")),
            ("Name", "Release 1"), ("Reason", "Standard"), ("RequirementSelection", ":0"), ("TestUnitID", "1"));

        using HttpClient user = await SignInWithBaselinesAsync(await server.CreateExampleProjectAsync("Standards target"));
        Assert.Contains("href=\"/project/standards\"", await user.GetStringAsync("/project/test-library"));
        // Reads a JSON list and returns, as a string, the Id of the first item whose title
        // contains the given text. First throws if no item matches.
        async Task<string> first(string url, string title) => (await user.GetFromJsonAsync<JsonElement>(url)).GetProperty("Items").EnumerateArray()
            .First(item => item.GetProperty("Title").GetString()!.Contains(title)).GetProperty("Id").ToString();
        // Each lookup feeds the next: the source project's id selects its baselines, and the
        // baseline's id selects its items.
        string source = await first("/project/standards/sources", "Standards source");
        string baseline = await first("/project/standards/baselines?sourceProjectId=" + source, "Release 1");
        string item = await first($"/project/standards/items?sourceProjectId={source}&sourceBaselineId={baseline}", "Valid password");
        // The preview imports the chosen item into unit 2 with the prefix "STD ", so "Valid
        // password" arrives as "STD Valid password".
        var preview = await PostAsync(user, "/project/standards", "/project/standards/preview", ("OperationId", Field(await user.GetStringAsync("/project/standards"), "OperationId")),
            ("SourceProjectId", source), ("SourceBaselineId", baseline), ("TargetTestUnitId", "2"), ("NamePrefix", "STD "), ("ConflictHandling", "import"), ("SelectedIds", item));
        var committed = await PostAsync(user, "/project/standards", "/project/standards/commit", ("previewToken", Field(await preview.Content.ReadAsStringAsync(), "previewToken")));

        // Markup is stripped from the result page so that "STD Valid password" and ": created"
        // match even when tags separate them.
        Assert.Matches("STD Valid password\\s*: created", Regex.Replace(await user.GetStringAsync(committed.Headers.Location!.OriginalString), "<[^>]+>", ""));
        Assert.Contains("STD Valid password", await TestLibraryPageTests.LibraryTreeTitlesAsync(user));
    }

    [Fact]
    public async Task ABaselinesCaseShowsTheImagesOfItsDescriptionAndStepsFromTheBaselinesAssets()
    {
        string id = await server.CreateExampleProjectAsync("Baseline images");
        using HttpClient author = await SignInWithBaselinesAsync(id);
        byte[] image = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        // File names made from new GUIDs keep these files apart from any image already in the
        // folders.
        string description = Guid.NewGuid() + ".png", step = Guid.NewGuid() + ".png";
        // The image bytes are written directly into the case's description folder and its primary
        // variant's folder. The title and variant id come back for the edits that follow.
        var (title, variantId) = server.WithProject(id, project =>
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(1);
            foreach (var (folder, file) in new[] { (testCase.HtmlEditorInlineImagesFolderPath.FullName, description), (testCase.PrimaryVariant.HtmlEditorInlineImagesFolderPath.FullName, step) })
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, file), image);
            }
            return (testCase.Title, testCase.PrimaryVariant.ID);
        });
        // The JSON posts below carry the antiforgery token as a request header, because they have
        // no form field to put it in.
        author.DefaultRequestHeaders.Add("RequestVerificationToken",
            Regex.Match(await author.GetStringAsync("/project/test-library"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
        // The description refers to its image through the pseudo-image-folder-path host followed
        // by the file name. The expected fingerprint comes from the case page.
        await author.PostAsJsonAsync("/project/test-library/item/basics", new { ItemKind = "case", Id = 1, Title = title, Tags = "",
            ExpectedEditFingerprint = Field(await author.GetStringAsync("/project/test-library/case/1"), "ExpectedEditFingerprint"), DescriptionHtml = $"<p>The form</p><img src=\"http://pseudo-image-folder-path/{description}\">" });
        await author.PostAsJsonAsync("/project/test-library/case/variant-texts", new { TestCaseId = 1, VariantId = variantId, TestStepsHtml = $"<p>Sign in</p><img src=\"http://pseudo-image-folder-path/{step}\">" });
        string baselines = await author.GetStringAsync("/project/reference-baselines");
        var created = await PostAsync(author, "/project/reference-baselines", "/project/reference-baselines/create", ("OperationID", Field(baselines, "OperationID")),
            ("Name", "Release 1"), ("Reason", "Images"), ("RequirementSelection", ":0"), ("TestUnitID", "1"));
        // The new baseline's id is read from the redirect as 36 characters of hex digits and
        // hyphens.
        string baseline = Regex.Match(created.Headers.Location!.OriginalString, "reference-baselines/([0-9a-f-]{36})").Groups[1].Value;

        // Another sign-in's page of the case points both images at the baseline's asset route, which answers with the image.
        using HttpClient other = await SignInWithBaselinesAsync(id);
        string page = await other.GetStringAsync($"/project/reference-baselines/{baseline}?objectType=TestCases&objectID=1");
        // Duplicate sources are removed, so the description image and the step image have to give
        // exactly two different URLs.
        var sources = Regex.Matches(page, "<img[^>]* src=\"([^\"]+)\"").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).Distinct().ToArray();
        Assert.Equal(2, sources.Length);
        foreach (string source in sources)
        {
            Assert.StartsWith($"/project/reference-baselines/{baseline}/asset?inline=true&assetID=", source);
            // Each URL must point at the baseline's asset route and return the same bytes that
            // were written.
            Assert.Equal(image, await other.GetByteArrayAsync(source));
        }
    }

    [Fact]
    public async Task TheTestDataMatrixCreatesTheChosenCombinationsAsVariants()
    {
        string id = await server.CreateExampleProjectAsync("Test data matrix");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Variants are turned on, and two variables with two values each are saved, which gives 2
        // × 2 = 4 combinations.
        await user.PostAsJsonAsync("/project/test-variants/settings", new { UseTestVariants = true });
        await user.PostAsJsonAsync("/project/test-variants/save", new { Id = 0, Name = "Browser", ValuesText = "Chrome\nFirefox" });
        await user.PostAsJsonAsync("/project/test-variants/save", new { Id = 0, Name = "OS", ValuesText = "Linux\nWindows" });
        const string matrix = "/project/test-data-matrix?testCaseId=1";
        Assert.Contains("href=\"" + matrix + "\"", await user.GetStringAsync("/project/test-library/case/1"));

        // Every ValueIds checkbox on the matrix page is selected, so each value takes part in the
        // preview.
        var values = Regex.Matches(await user.GetStringAsync(matrix), "name=\"ValueIds\" value=\"(\\d+)\"").Select(m => ("ValueIds", m.Groups[1].Value));
        string preview = await (await PostAsync(user, matrix, "/project/test-data-matrix/preview", [("TestCaseId", "1"), .. values])).Content.ReadAsStringAsync();
        var combinations = Regex.Matches(preview, "name=\"Combinations\" value=\"([\\d,]+)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(4, combinations.Length);
        // Only the first and fourth of the four combinations are applied, together with the
        // preview's fingerprint.
        var applied = await PostAsync(user, matrix, "/project/test-data-matrix/apply", [("TestCaseId", "1"), ("ExpectedFingerprint", Field(preview, "ExpectedFingerprint")),
            .. values, ("Combinations", combinations[0]), ("Combinations", combinations[3])]);

        Assert.Equal(HttpStatusCode.Redirect, applied.StatusCode);
        string page = await user.GetStringAsync(matrix);
        // The page is expected to report the two applied combinations as Chrome · Linux and
        // Firefox · Windows, both newly added.
        Assert.Contains("2 combinations added, 0 already existed.", page);
        Assert.Contains("Chrome · Linux", WebUtility.HtmlDecode(page));
        Assert.Contains("Firefox · Windows", WebUtility.HtmlDecode(page));
    }

    [Fact]
    public async Task ACsvWithARowWithoutANameListsItsCasesAndIsNotImported()
    {
        string id = await server.CreateExampleProjectAsync("Vendor import with a bad row");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The upload is multipart: target unit 2, the antiforgery token from the imports page, and
        // a CSV whose third row, T-3, has no name.
        using var upload = new MultipartFormDataContent
        {
            { new StringContent("2"), "TargetUnitId" },
            { new StringContent(Regex.Match(await user.GetStringAsync("/project/vendor-imports"), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value), "__RequestVerificationToken" },
            { new ByteArrayContent("ExternalId,Name,Owner\nT-1,Pay by card,Ann\nT-2,Pay by invoice,Bob\nT-3,,Ann\n"u8.ToArray()), "Workbook", "cases.csv" },
        };
        // The upload reply carries an UploadToken, which the source step posts back with the
        // provider and source key.
        string source = await (await user.PostAsync("/project/vendor-imports/upload", upload)).Content.ReadAsStringAsync();
        string preview = await (await PostAsync(user, "/project/vendor-imports", "/project/vendor-imports/source",
            ("UploadToken", Field(source, "UploadToken")), ("Provider", "neutral"), ("SourceKey", "Shop tool"))).Content.ReadAsStringAsync();

        // The row without a name blocks the whole file: its cases are listed, and no import is offered.
        Assert.Contains("<td>T-1</td><td>Pay by card</td><td>Blocked</td>", preview);
        // T-3 is listed with an empty name. Like the valid rows, it is marked Blocked.
        Assert.Contains("<td>T-3</td><td></td><td>Blocked</td>", preview);
        Assert.Contains("The case has no usable ID or name.</td>", preview);
        Assert.Contains("What is listed as blocked keeps this file from being imported.", preview);
        // No commit action is offered, and the library tree gains none of the file's cases.
        Assert.DoesNotContain("vendor-imports/commit", preview);
        Assert.DoesNotContain("Pay by card", await TestLibraryPageTests.LibraryTreeTitlesAsync(user));
    }
}
