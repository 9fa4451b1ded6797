/*
 * Drives the web application end to end over HTTP the way a signed-in browser would. Each test
 * makes its own project on the shared server under its own name, signs a client in, posts forms
 * and JSON to the project's routes, and reads pages back. IDs, tokens and edit fingerprints that a
 * later request needs are scraped from the returned HTML or inline scripts with regular
 * expressions, so the order of requests matters: each read supplies the values for the next write.
 * A redirect's Location header carries the path of a newly made item, and its last segment is the
 * item's ID. Some tests also run page scripts in a headless browser, or use a local bug-tracker
 * server whose issues the application reads and writes.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// xUnit runs the tests of this collection one after another and gives each test class the same
/// server fixture through its constructor, so every test must keep to its own project, which the
/// distinct project names below ensure.
/// </summary>
[Collection("WebServer")]
public sealed class WorkPagesTests(WebServerFixture server)
{
    /// <summary>
    /// Builds a unit, a case under it and the case's steps, then checks them in three views: the
    /// tree's titles, the tree's JSON and the case page. It ends by saving the case's basics twice
    /// with one fingerprint.
    /// </summary>
    [Fact]
    public async Task ATestUnitAndACaseWithTwoStepsAreCreatedAndReadBackFromTheLibraryPage()
    {
        // The project's ID is the first item of the returned pair; the second item is not needed
        // here.
        var (id, _) = await server.CreateUpgradedProjectAsync("Iota");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        // The unit is created from the library page; the answer is a redirect, not a page, and its
        // Location holds the new unit's path.
        var unit = await WebServerFixture.PostFormAsync(user, "/project/test-library", "/project/test-library/create",
            new() { ["ItemKind"] = "unit", ["Title"] = "Login" });
        // Anything other than a redirect means the create form was refused, and the Location read
        // next would be missing.
        Assert.Equal(HttpStatusCode.Redirect, unit.StatusCode);
        string unitPath = unit.Headers.Location!.OriginalString;
        // For a Location ending in "/5", splitting on '/' and taking the last piece gives "5", the
        // ID the case's ParentUnitId needs.
        string unitId = unitPath.Split('/').Last();
        // The case form is posted from the unit's own page; its redirect gives the case's path,
        // whose last segment is the case ID used in the JSON below.
        var testCase = await WebServerFixture.PostFormAsync(user, unitPath, "/project/test-library/create",
            new() { ["ItemKind"] = "case", ["ParentUnitId"] = unitId, ["Title"] = "Sign in" });
        string casePath = testCase.Headers.Location!.OriginalString;

        // The case page is read to find the variant that the new case received, because the step
        // texts are stored per variant.
        string casePage = await user.GetStringAsync(casePath);
        // The pattern takes the digits of the hidden VariantId input, so name="VariantId"
        // value="12" yields "12".
        string variantId = Regex.Match(casePage, "name=\"VariantId\" value=\"(\\d+)\"").Groups[1].Value;
        // With $$ in front of the raw string, single braces stay literal JSON and only {{...}} is
        // interpolated; both IDs go in unquoted as JSON numbers.
        var request = new HttpRequestMessage(HttpMethod.Post, "/project/test-library/case/variant-texts")
        {
            Content = new StringContent($$"""{"TestCaseId":{{casePath.Split('/').Last()}},"VariantId":{{variantId}},"TestStepsHtml":"<ol><li>Open the page</li><li>Enter the password</li></ol>"}""",
                System.Text.Encoding.UTF8, "application/json"),
        };
        // The answer is checked as text; the steps count as saved only when it reports IsSuccess
        // true.
        Assert.Contains("\"IsSuccess\":true", await (await user.SendAsync(request)).Content.ReadAsStringAsync());

        // The unit title must be followed by a line break in the helper's text, so a title that
        // merely starts with "Login" does not pass.
        Assert.Contains("Login\n", await TestLibraryPageTests.LibraryTreeTitlesAsync(user));
        // Case nodes in the tree's JSON carry the id "case-" plus the case's ID, which keeps them
        // apart from unit nodes with the same number.
        Assert.Contains($"\"Id\":\"case-{casePath.Split('/').Last()}\"", await user.GetStringAsync("/project/test-library/tree"));
        // The ordered list posted as steps comes back in the case page unchanged.
        Assert.Contains("<li>Open the page</li><li>Enter the password</li>", await user.GetStringAsync(casePath));

        // A second save with the fingerprint the page was read with (another tab's) is refused with the conflict sentence.
        string fingerprint = Regex.Match(await user.GetStringAsync(casePath), "name=\"ExpectedEditFingerprint\" value=\"([^\"]*)\"").Groups[1].Value;
        // Id is parsed to a number because the route takes the case ID as an int, and ItemKind
        // "case" tells it which kind of library item the ID belongs to.
        var basics = new { ItemKind = "case", Id = int.Parse(casePath.Split('/').Last()), Title = "Sign in again", ExpectedEditFingerprint = fingerprint };
        // The first save carries the fingerprint that matches the stored item, so it succeeds, and
        // it changes the item and with it the fingerprint.
        Assert.Contains("\"IsSuccess\":true", await (await user.PostAsJsonAsync("/project/test-library/item/basics", basics)).Content.ReadAsStringAsync());
        // The with expression copies the anonymous object and changes only the title, so the old
        // fingerprint is sent again after the item has changed.
        var stale = await user.PostAsJsonAsync("/project/test-library/item/basics", basics with { Title = "Sign in later" });
        // The refusal comes as JSON whose lowercase "message" property holds the conflict
        // sentence, compared word for word.
        Assert.Equal("The item was changed in the meantime. Read it again and repeat your change.", (await stale.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString());
    }

    /// <summary>
    /// Puts the library's units into a plan's template, starts a run from it, saves one Failed
    /// result, and checks the stored evidence, the run page and the figures of the details page.
    /// </summary>
    [Fact]
    public async Task ARunCreatedFromAPlanTakesAResultAndItsFiguresChange()
    {
        string id = await server.CreateExampleProjectAsync("Kappa");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The library's two units go into the template of the plan "Regression" (ID 2).
        var added = await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // Two units bring four cases into the template, the count the response reports; the start
        // page test sees the same four cases.
        Assert.Contains("\"AddedCaseCount\":4", await added.Content.ReadAsStringAsync());

        // AllTestCases and AllVariants take every planned case and variant into the run; the
        // redirect points at the new run's page.
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Nightly", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        string runPath = created.Headers.Location!.OriginalString;
        string runId = runPath.Split('/').Last();
        string runPage = await user.GetStringAsync(runPath);
        // The run page opens on its first case; that case's run-side ID, the Failed option's value
        // and the page's retest token all go into the save JSON below.
        string caseId = Regex.Match(runPage, "data-test-run-current-test-case-id=\"(\\d+)\"").Groups[1].Value;
        string failed = Regex.Match(runPage, "<option value=\"(\\d+)\">Failed</option>").Groups[1].Value;
        // The token sits in a script as RetestExecutionToken: '...', and \w+ takes only letters,
        // digits and underscores up to the closing quote.
        string execution = Regex.Match(runPage, "RetestExecutionToken: '(\\w+)'").Groups[1].Value;
        // Before any save the tested count is 0; this is the baseline for the count of 1 checked
        // after the save.
        Assert.Contains("class=\"tested-count\">0<", await user.GetStringAsync("/project/TestRun/details/" + runId));

        // The run's save takes the whole model as JSON inside one form field named jsonModel;
        // Duration is hh:mm:ss text, and the run page shows it again below.
        var saved = await WebServerFixture.PostFormAsync(user, runPath, "/project/TestRun/save", new()
        {
            ["jsonModel"] = $$"""{"TestRunId":{{runId}},"TestCaseId":{{caseId}},"CanEdit":true,"AttributeList":{},"ResultId":{{failed}},"ResultDescription":"Crashes","Duration":"00:02:30","RetestExecutionToken":"{{execution}}"}""",
        });
        // A successful save answers with the JSON string "OK", quotes included.
        Assert.Equal("\"OK\"", await saved.Content.ReadAsStringAsync());
        // The execution the page began is the result's evidence, which a release's overview reads.
        Assert.Contains("\"TestRunID\":" + runId, server.WithProject(id, project =>
            project.DataQuerier.ExecuteRow("SELECT TOP 1 [RetestEvidence] FROM [RunnableTestCaseResultItems] ORDER BY [ID] DESC")["RetestEvidence"] as string));
        // Opening the run on the saved case through ?testCaseId shows the stored duration in the
        // run-duration input.
        Assert.Contains("id=\"run-duration\" value=\"00:02:30\"", await user.GetStringAsync(runPath + "?testCaseId=" + caseId));
        string details = await user.GetStringAsync("/project/TestRun/details/" + runId);
        // One saved result moves the tested count from 0 to 1, and because that result is Failed
        // the problem count becomes 1 as well.
        Assert.Contains("class=\"tested-count\">1<", details);
        Assert.Contains("class=\"problem-count\">1<", details);
        // A unit's progress row names it after the run's path, as a path.
        Assert.Matches("Nightly » \\S[^<]*</a>", details);
    }

    /// <summary>
    /// Gives case 3 texts and a dependency on case 4, puts both into the plan, and checks that the
    /// run shows the texts and links the dependency both ways.
    /// </summary>
    [Fact]
    public async Task APerformedCaseShowsTheTextsOfItsLibraryCaseAndItsDependencies()
    {
        string id = await server.CreateExampleProjectAsync("Perform texts");
        using HttpClient user = await server.SignInProjectAsync(id);
        // The whole settings model is read, one flag is changed and the model is posted back, so
        // the other settings keep their values.
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["EnableTestCaseDependencies"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        // "Add an article" (3) depends on "Remove an article" (4), which the run holds too.
        await user.PostAsJsonAsync("/project/test-library/case/dependency/add-bulk", new { TestCaseId = 3, TestCaseIds = new[] { 4 }, TestUnitIds = Array.Empty<int>() });
        // Case 3's variant ID comes from its hidden input, as in the first test; int.Parse throws
        // if the input is not found, so the test stops here.
        int variantId = int.Parse(Regex.Match(await user.GetStringAsync("/project/test-library/case/3"), "name=\"VariantId\" value=\"(\\d+)\"").Groups[1].Value);
        await user.PostAsJsonAsync("/project/test-library/case/variant-texts", new
        {
            TestCaseId = 3, VariantId = variantId, PrerequisitesHtml = "<p>A signed-in customer</p>", TestStepsHtml = "<p>Add the article</p>", ExpectedResultsHtml = "<p>The cart holds it</p>",
        });
        // Only cases 3 and 4 go into the template, so both ends of the dependency become planned
        // cases of the run.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = Array.Empty<int>(), TestCaseIds = new[] { 3, 4 }, TestCaseVariantIds = Array.Empty<int>(),
        });
        // The run takes every case and variant; its redirect is read straight away to open the run
        // page.
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Cart", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });

        string runPage = await user.GetStringAsync(created.Headers.Location!.OriginalString);
        // The prerequisites and expected results are checked inside their span wrappers; the steps
        // are checked only as the posted paragraph.
        Assert.Contains("<span><p>A signed-in customer</p></span>", runPage);
        Assert.Contains("<p>Add the article</p>", runPage);
        Assert.Contains("<span><p>The cart holds it</p></span>", runPage);
        // The dependency leads to the run's own case of "Remove an article", which lists "Add an article" as depending on it.
        string other = Regex.Match(runPage, "onclick=\"GotoTestCase_Click\\((\\d+)\\)\"[^>]*>\\s*[\\d.]+ &#x2013; Remove an article").Groups[1].Value;
        // The page opens on its first case, "Add an article", which has a dependency on another
        // case, so its "Depends on others" section is present.
        Assert.Contains("Depends on others", runPage);
        // load-content returns the panel of one run case; other is the run's own ID for "Remove an
        // article", taken from its link, not library ID 4.
        string otherContent = await user.GetStringAsync($"/project/TestRun/load-content?testRunId={created.Headers.Location!.OriginalString.Split('/').Last()}&testCaseId={other}");
        Assert.Contains("Depends on me", otherContent);
        // The reverse link must lead back to "Add an article", shown with its number, an en dash
        // entity and its title.
        Assert.Matches("GotoTestCase_Click\\(\\d+\\)\"[^>]*>\\s*[\\d.]+ &#x2013; Add an article", otherContent);
        // The case's details page leads to its sections, counting its dependency.
        string caseDetails = await user.GetStringAsync("/project/TestCase/details/" + other);
        // The lazy [\s\S]*? crosses line breaks but stops at the first nav count after the
        // dependencies link, so the 1 belongs to that section.
        Assert.Matches("href=\"#TestCaseDetailsDependenciesSection\"[\\s\\S]*?testcase-details-nav-count\">1<", caseDetails);
    }

    /// <summary>
    /// Writes an image file into the project's planned-case image folder, points a planned case's
    /// description at it, and checks that the run page serves the same bytes.
    /// </summary>
    [Fact]
    public async Task AnImageInAPlannedCasesDescriptionShowsOnTheRunPage()
    {
        // Only case 1 goes into the template below, so the run's current case is the one that gets
        // the image.
        string id = await server.CreateExampleProjectAsync("Run image");
        using HttpClient user = await server.SignInProjectAsync(id);
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = Array.Empty<int>(), TestCaseIds = new[] { 1 }, TestCaseVariantIds = Array.Empty<int>(),
        });
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Login", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        string runPath = created.Headers.Location!.OriginalString;
        // The run page's current case is the only planned case, and its ID is the one the detail
        // route needs.
        string caseId = Regex.Match(await user.GetStringAsync(runPath), "data-test-run-current-test-case-id=\"(\\d+)\"").Groups[1].Value;
        // The run's case gets an image in its description through its item dialog, which the user's setting opens.
        string file = Guid.NewGuid() + ".png";
        // These bytes are only written to disk and compared with what the image route returns; the
        // comparison at the end needs them unchanged.
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 7, 8, 9];
        // The folder is the project's inline image base folder plus PlannedTestCase;
        // CreateDirectory does nothing if the folder exists already.
        string folder = server.WithProject(id, project => Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "PlannedTestCase"));
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);
        // Without this personal setting the planned case's dialog is not editable, as the plan
        // test below shows through CanEdit.
        await user.PostAsJsonAsync("/project/personal-settings/save", new { Settings = new[] { new { Key = "CanOpenDialogsForPlannedItems", Value = true } } });
        // The image src ends in the file's name, which is how its rewritten source is found on the
        // run page below.
        await user.PostAsJsonAsync($"/project/performed-tests/planned-case/{caseId}/detail", new { Title = "Valid password", DescriptionHtml = $"<p>The form</p><img src=\"http://pseudo-image-folder-path/{file}\">" });

        // The run page links the image to the session's inline image route.
        string source = Regex.Match(await user.GetStringAsync(runPath), $"src=\"([^\"]+/{file})\"").Groups[1].Value;
        // The rewritten source is an absolute address on the test server, pointing at the inline
        // image action with an id parameter.
        Assert.StartsWith(server.BaseAddress + "project/Attachment/GetInlineImage?id=", source);
        // Fetching that address with the same signed-in client must return exactly the bytes
        // written to the folder.
        Assert.Equal(image, await user.GetByteArrayAsync(source));
    }

    /// <summary>
    /// Makes a quick-test style with one input field and two result fields, fills a quick case's
    /// rows, and saves a run result through the grid's model. It then checks that the saved cells
    /// come back and that the case's result is Failed.
    /// </summary>
    [Fact]
    public async Task AQuickCasesRowsAreFilledOnTheRunPageAndCumulateItsResult()
    {
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("Perform quick"));
        // Quick cases are switched on first with no default style (0), because the style made next
        // is set as the default only after its fields exist.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });
        // The new style's ID comes from the model in the answer; every field below is added to it.
        int styleId = (await (await user.PostAsJsonAsync("/project/quick-styles/save-style", new { Id = 0, Name = "Checklist" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("model").GetProperty("Id").GetInt32();
        // The only input field, so it is InputFields[0] in the style model read below.
        await user.PostAsJsonAsync("/project/quick-styles/save-field", new { Id = 0, StyleId = styleId, IsForInput = true, Name = "Step", FieldMainType = "InputGeneric", FieldType = "NormalText", DefaultWidthInGrids = 100, HeightInLines = 1 });
        // The first result type the style page offers, a check box, beside a drop-down list of outcomes.
        await user.PostAsJsonAsync("/project/quick-styles/save-field", new { Id = 0, StyleId = styleId, IsForInput = false, Name = "Done", FieldMainType = "ResultAsCheckBox", FieldType = "None", DefaultWidthInGrids = 100, HeightInLines = 1 });
        // The answer to the last field save holds the whole style model, so the IDs of all three
        // fields are read from it.
        var style = (await (await user.PostAsJsonAsync("/project/quick-styles/save-field", new { Id = 0, StyleId = styleId, IsForInput = false, Name = "Outcome", FieldMainType = "ResultAsDropDownList", FieldType = "Status", DefaultWidthInGrids = 100, HeightInLines = 1 }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("model");
        // Making the style the default means the quick case created next uses this style.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = styleId });
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library/unit/1", "/project/test-library/create",
            new() { ["ItemKind"] = "quick-case", ["ParentUnitId"] = "1", ["Title"] = "Quick checks" });
        int caseId = int.Parse(created.Headers.Location!.OriginalString.Split('/').Last());
        // The test reads the result fields in the order they were saved: the check box at 0 and
        // the drop-down list at 1.
        int stepId = style.GetProperty("InputFields")[0].GetProperty("Id").GetInt32(), outcomeId = style.GetProperty("ResultFields")[1].GetProperty("Id").GetInt32();
        int doneId = style.GetProperty("ResultFields")[0].GetProperty("Id").GetInt32();
        // Each row has a null Id, which makes it a new row, and one cell holding the step text for
        // the input field; VariantId is 0.
        await user.PostAsJsonAsync("/project/test-library/case/quick-rows", new
        {
            TestCaseId = caseId, VariantId = 0, Rows = new[] { "Open the cart", "Pay" }.Select(step => new { Id = (int?)null, Cells = new[] { new { QuickStyleFieldId = stepId, Value = step } } }),
        });
        // Only the quick case goes into the template, so it is the run's current case.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = Array.Empty<int>(), TestCaseIds = new[] { caseId }, TestCaseVariantIds = Array.Empty<int>(),
        });
        // The run's path is taken straight from the redirect, as in the other tests.
        string runPath = (await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Quick", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        })).Headers.Location!.OriginalString;

        // The grid's rows: each planned row under its ID, the step under its field's grid name; the result column offers the outcomes.
        string runPage = await user.GetStringAsync(runPath);
        // The grid's rows are the JSON array assigned to quicks in a script; the greedy (.*) runs
        // to the last semicolon on that line, so the array must be on one line.
        var rows = JsonNode.Parse(Regex.Match(runPage, "var quicks = (.*);").Groups[1].Value)!.AsArray();
        // Each row keys its cells by "Field" plus the field's ID, for example "Field7", and the
        // two steps must come back in the order they were posted.
        Assert.Equal(new[] { "Open the cart", "Pay" }, rows.Select(row => (string)row![$"Field{stepId}"]!));
        // The outcome list offers Failed with ID 3, the value written into the first row below.
        Assert.Contains("\"ID\":3,\"Name\":\"Failed\"", runPage);
        // The check box field shows as a boolean column captioned with the field's name.
        Assert.Contains($"\"dataField\":\"Field{doneId}\",\"caption\":\"Done\",\"dataType\":\"boolean\"", runPage);
        // The first row's outcome becomes Failed and the second row's check box is ticked.
        rows[0]![$"Field{outcomeId}"] = 3;
        rows[1]![$"Field{doneId}"] = true;
        // The run page's current case is the run-side ID of the quick case, the case the save must
        // name.
        string caseIdInRun = Regex.Match(runPage, "data-test-run-current-test-case-id=\"(\\d+)\"").Groups[1].Value;
        // The model is built the way the page posts it; the caption origins are copied from the
        // page unchanged, and the rows are a deep copy of the edited array.
        var model = new JsonObject
        {
            ["TestRunId"] = int.Parse(runPath.Split('/').Last()), ["TestCaseId"] = int.Parse(caseIdInRun), ["CanEdit"] = true, ["AttributeList"] = new JsonObject(),
            ["Duration"] = "00:02:00", ["QuickGridView"] = rows.DeepClone(),
            ["QuickCaptionOrigins"] = JsonNode.Parse(Regex.Match(runPage, "var quickCaptionOrigins = (.*);").Groups[1].Value),
        };
        // The save is posted like the ordinary result save, with the model serialized into the
        // jsonModel form field.
        var saved = await WebServerFixture.PostFormAsync(user, runPath, "/project/TestRun/save", new() { ["jsonModel"] = model.ToJsonString() });
        Assert.Equal("\"OK\"", await saved.Content.ReadAsStringAsync());

        // The run is opened on the quick case again to read what the server stored.
        string again = await user.GetStringAsync(runPath + "?testCaseId=" + caseIdInRun);
        // One row with the outcome Failed makes the case's result Failed.
        Assert.Contains("Result: Failed", again);
        // The stored rows come back through the same quicks script variable, each cell under its
        // field key.
        var kept = JsonNode.Parse(Regex.Match(again, "var quicks = (.*);").Groups[1].Value)!;
        // Both edited cells kept their values: the outcome ID 3 in the first row and the ticked
        // box in the second.
        Assert.Equal(3, (int)kept[0]![$"Field{outcomeId}"]!);
        Assert.True((bool)kept[1]![$"Field{doneId}"]!);
    }

    [Fact]
    public async Task ARunsDetailsPageSavesTheBasicsItsEditorPosts()
    {
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("Run details"));
        // Run 1 is the example project's run; its details page embeds the editor's model as a
        // script constant.
        string page = await user.GetStringAsync("/project/TestRun/details/1");
        // The editor posts the run's basics as the page holds them.
        var edit = JsonNode.Parse(Regex.Match(page, "const testRunDetailsEditModel = (.*);").Groups[1].Value)!.AsObject();
        // Only the title changes; every other basic is posted as the page held it.
        edit["Title"] = "Renamed run";
        var saved = await user.PostAsJsonAsync("/project/TestRun/details/1/basics", edit);
        // This route answers with camel-cased isSuccess, unlike most of the routes in this file.
        Assert.Contains("\"isSuccess\":true", await saved.Content.ReadAsStringAsync());
        // The renamed title shows in the details page read again afterwards.
        Assert.Contains("\"Title\":\"Renamed run\"", await user.GetStringAsync("/project/TestRun/details/1"));
    }

    /// <summary>
    /// With Mantis connected, a run's bug-tracker settings offer the tracker's setting names as keys, and a key's values
    /// as the tracker lists them: the categories of the project's issues.
    /// </summary>
    [Fact]
    public async Task ARunsBugTrackerSettingsOfferTheTrackersKeysAndValues()
    {
        // The tracker server lives until the end of the test and is disposed there.
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "mantis/api/rest/";
        // One issue with the category Checkout is made on the tracker directly, so the category
        // list has exactly one entry.
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "issues", new { project = new { id = 1 }, summary = "Checkout fails", category = new { name = "Checkout" } })).EnsureSuccessStatusCode();
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("Run tracker keys"));
        // ConnectMantisAsync stores the tracker settings for the project through the signed-in
        // client.
        await WebServerFixture.ConnectMantisAsync(user, url);

        string page = await user.GetStringAsync("/project/TestRun/details/1");
        // The supported setting names are a JSON array assigned to a script constant on the
        // details page.
        var keys = JsonNode.Parse(Regex.Match(page, "const testRunDetailsBugTrackerSupportedAdvancedSettingNames = (.*);").Groups[1].Value)!.AsArray();
        Assert.Contains("Mantis-Category", keys.Select(key => (string)key!));
        // The page script appends the run's ID to a path fragment; the test does the same with run
        // 1 after taking the fragment from the script.
        string listValuesUrl = "/project/TestRun/" + Regex.Match(page, "testRunDetailsBugTrackerLoadListValuesUrl = testRunDetailsUrl \\+ '([^']+)'").Groups[1].Value + "1";
        // Id is the run and SettingKey the key whose values are wanted.
        var values = await (await user.PostAsJsonAsync(listValuesUrl, new { Id = 1, SettingKey = "Mantis-Category" })).Content.ReadFromJsonAsync<JsonElement>();
        // Assert.Single fails on zero or several values, so the tracker's one category must be the
        // only entry.
        Assert.Equal("Checkout", Assert.Single(values.GetProperty("Values").EnumerateArray()).GetProperty("Name").GetString());
    }

    /// <summary>
    /// Runs cloned from a run are listed by their titles under "sort:title", and every sort of the menu is named.
    /// </summary>
    [Fact]
    public async Task TheRunsListSortsItsRunsByTitle()
    {
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("Runs by title"));
        // Two clones of run 1 plus the example's own run make three runs in the list.
        foreach (string title in new[] { "Alpha", "Beta" })
            await user.PostAsJsonAsync("/project/TestRun/CloneTestRun/1", new { Title = title, Environment = "Standard", CloneMode = 1 });

        string list = await user.GetStringAsync("/project/TestRuns?filter=sort:title");
        // Run titles are the texts of the links to the run details pages, in the order the list
        // shows them.
        var titles = Regex.Matches(list, "TestRun/details/\\d+\">([^<]*)<").Select(match => match.Groups[1].Value).ToList();
        // Sorting the titles without regard to case must leave them as they are, which proves the
        // list is already ordered by title.
        Assert.Equal(titles.Order(StringComparer.CurrentCultureIgnoreCase), titles);
        // Three titles: the example's run and its two clones.
        Assert.Equal(3, titles.Count);
        // A sort button holding only an icon and no text would match, so no sort option may be
        // left unnamed.
        Assert.DoesNotMatch("data-test-run-sort-option=\"[^\"]+\"><i [^>]*></i></button>", list);
    }

    /// <summary>
    /// A result of the user's in a finished run opens that run from "My recent results".
    /// </summary>
    [Fact]
    public async Task AFinishedRunOpensFromMyRecentResults()
    {
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("Recent results"));
        // The link is the first entry of the list under the heading; \s* allows line breaks and
        // spaces between the tags.
        string link = Regex.Match(await user.GetStringAsync("/project/my-tests"), "<h2>My recent results</h2>\\s*<ul>\\s*<li><a href=\"([^\"]+)\"").Groups[1].Value;
        var opened = await user.GetAsync(link);
        // The link must open a page, not a redirect or an error, and that page must be a run's
        // details page.
        Assert.Equal(HttpStatusCode.OK, opened.StatusCode);
        Assert.Contains("class=\"test-run-details-title\"", await opened.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheStartPageStartsARunOfTheCasesAndVariantsItsChoosersTickAndKeepsThemWhenAStartIsRefused()
    {
        // Checks the run start page in two stages. Over HTTP it checks the cases and variants
        // offered; in the browser it ticks a subset, submits without a title, and checks that the
        // refused page keeps that choice and that a second start runs it.
        string id = await server.CreateExampleProjectAsync("Start page");
        using HttpClient user = await server.SignInProjectAsync(id);
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // Variants are switched on before the start page is read, so the page includes the variant
        // chooser.
        await user.PostAsJsonAsync("/project/test-variants/settings", new { UseTestVariants = true });
        // The plan option's value is a hash, not the plan's ID, so it is picked by the option text
        // Regression and passed back as ?h=.
        string hash = Regex.Match(await user.GetStringAsync("/project/TestRun/new"), "<option value=\"([^\"]+)\"[^>]*>Regression<").Groups[1].Value;
        string page = await user.GetStringAsync("/project/TestRun/new?h=" + hash);
        // The page's cases are a JSON array in a script; the two units contribute four.
        var cases = JsonNode.Parse(Regex.Match(page, "const testRunStartTestCases = (.*);").Groups[1].Value)!.AsArray();
        Assert.Equal(4, cases.Count);
        // The data rows' chooser offers each variant of the plan.
        Assert.Equal(4, JsonNode.Parse(await user.GetStringAsync("/project/TestRun/new/data-rows?testPlanId=2"))!["Variants"]!.AsArray().Count);

        // In the browser, the opened choosers tick three cases, and the variants but the first case's. A start without a
        // title is refused, and the page comes back with its choosers open on those; started from there, the run takes them.
        using var browser = await HeadlessBrowser.StartAsync();
        // The browser opens the same start page, signed in as this project's user.
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/TestRun/new?h=" + hash);
        // The script polls every 100 ms until the start button is enabled and the variant grid has
        // a selection. On a pass with ticked set, it opens both choosers, selects the given case
        // keys and every variant but the first, then clears ticked. On the next pass it records
        // the count of validation summaries and both selections, sets the title, starts and
        // returns the record through done.
        const string start = """
            let [ticked, title, done] = arguments, tree = getTestCasesTreeListInstance(), grid = getVariantsGridInstance(), wait = () => {
                if ($('#StartButton').prop('disabled') || !grid.getSelectedRowKeys().length) return setTimeout(wait, 100);
                if (ticked) {
                    ChooseTestCases_Click();
                    ChooseVariants_Click();
                    tree.selectRows(ticked, false);
                    grid.selectRows(variants.slice(1).map(variant => variant.Id), false);
                    ticked = null;
                    return setTimeout(wait, 100);
                }
                const chosen = `${$('.validation-summary-errors').length} ${tree.getSelectedRowKeys()} ${grid.getSelectedRowKeys()}`;
                document.querySelector('#startForm [name=Title]').value = title;
                StartButton_Click();
                done(chosen);
            };
            wait();
            """;
        // Cases at indices 0, 1 and 3 are ticked and the title is empty, so the start is refused;
        // the record begins with "0" because the page had no error summary yet.
        string chosen = (await browser.RunAsync(start, new[] { 0, 1, 3 }.Select(index => (int)cases[index]!["TestCaseId"]!), "")).GetString()!;
        // The second call passes no ticks and the title Chosen; on the refused page one summary is
        // expected and the same selections, so a record "0 5,6,8 …" must come back as "1 5,6,8 …".
        Assert.Equal("1" + chosen[1..], (await browser.RunAsync(start, null!, "Chosen")).GetString());
        // After the second start the browser is on the new run's page; its path is returned and
        // read over HTTP.
        string runPage = await user.GetStringAsync((await browser.RunAsync("arguments[0](location.pathname)")).GetString());
        // Only the cases at indices 1 and 3 are expected in the run, since the first case's
        // variant was unticked. The run's links are compared with the titles after their last en
        // dash, both sides sorted.
        Assert.Equal(new[] { 1, 3 }.Select(index => ((string)cases[index]!["TitleIntelligent"]!).Split("\u2013 ").Last()).Order(),
            Regex.Matches(runPage, "GotoTestCase_Click\\(\\d+\\)\"[^>]*>\\s*[\\d.]+ &#x2013; ([^<&]*)").Select(match => match.Groups[1].Value.Trim()).Order());
    }

    [Fact]
    public async Task TheRetestOfAFinishedRunListsItsCasesWithTheirReasons()
    {
        // The retest analysis compares the plan's template with the example's finished run (ID 1).
        string id = await server.CreateExampleProjectAsync("Retest");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The plan's template takes the library; its cases are compared with the finished run (ID 1), each with its reasons' text.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The analysis form is posted from the retest page opened for reference run 1, naming the
        // plan, the reference run and the environment.
        var analysed = await WebServerFixture.PostFormAsync(user, "/project/TestRun/retest?referenceRunId=1", "/project/TestRun/retest/analyze",
            new() { ["PlanId"] = "2", ["ReferenceRunId"] = "1", ["Environment"] = "Standard" });
        // The analysis answers with a page (200), not a redirect.
        Assert.Equal(HttpStatusCode.OK, analysed.StatusCode);
        // The library case "Add an article" shows as a table cell of the analysis.
        Assert.Contains("<td>Add an article</td>", await analysed.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ARunHandedOverToAnotherUserIsListedAmongThatUsersTests()
    {
        // Makes a second project user, hands a new run over to that user, and checks that the run
        // moves from the admin's "my tests" list to the recipient's.
        string id = await server.CreateExampleProjectAsync("Handover");
        // A second user (past the licence check: the stand-in grants no seat), put into the Administrators group.
        server.AddProjectUser(Path.Combine(server.Projects.FullName, "Handover"), "rita", "Rita-password-1");
        using HttpClient admin = server.CreateClient();
        await server.SignInProjectAdminAsync(admin, id);
        // The users' grid data lists every project user with its ID and account name.
        var users = await admin.GetFromJsonAsync<JsonElement>("/project/users/load");
        // Single fails if the account is missing or listed twice, so the ID taken is unambiguous.
        int ritaId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "rita").GetProperty("Id").GetInt32();
        // The second user joins group 1, which puts them into the Administrators group named in
        // the comment above.
        await admin.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 1, UserIds = new[] { ritaId } });
        await admin.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The run created here is the one handed over below.
        var created = await WebServerFixture.PostFormAsync(admin, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Evening", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        string runId = created.Headers.Location!.OriginalString.Split('/').Last();
        string dialog = "/project/TestRun/handover/dialog?id=" + runId;
        // The handover dialog offers the second user as a recipient option, its value being their
        // ID.
        Assert.Contains($"<option value=\"{ritaId}\">rita</option>", await admin.GetStringAsync(dialog));

        // The handover names the run, its revision 0 (the new run has not been edited) and the
        // recipient.
        var handedOver = await WebServerFixture.PostFormAsync(admin, dialog, "/project/TestRun/handover",
            new() { ["id"] = runId, ["revision"] = "0", ["recipientUserId"] = ritaId.ToString() });
        // A redirect shows the handover was accepted.
        Assert.Equal(HttpStatusCode.Redirect, handedOver.StatusCode);
        using HttpClient rita = server.CreateClient();
        // The second user signs in to the same project with their own account and password.
        await WebServerFixture.SignInProjectAsync(rita, id, "rita", "Rita-password-1");
        // The run now shows among the recipient's tests and no longer among the admin's.
        Assert.Contains(">Evening</a>", await rita.GetStringAsync("/project/my-tests"));
        Assert.DoesNotContain(">Evening</a>", await admin.GetStringAsync("/project/my-tests"));
    }

    [Fact]
    public async Task ARequirementChapterIsAddedAndATestCaseCoversIt()
    {
        // Adds a document and a chapter to the requirements, links a library case to the chapter,
        // and checks the link from the chapter page and from the change-impact view.
        string id = await server.CreateExampleProjectAsync("Lambda");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The document is created at the root: ParentItemKind root and ParentId 0.
        await WebServerFixture.PostFormAsync(user, "/project/requirements", "/project/requirements/create",
            new() { ["ItemKind"] = "document", ["ParentItemKind"] = "root", ["ParentId"] = "0", ["Title"] = "Specification" });
        // The page's form for adding under a document holds a hidden ItemKind input with the value
        // document, followed by a hidden ParentId; the first such pair gives the new document's
        // ID.
        string documentId = Regex.Match(await user.GetStringAsync("/project/requirements"),
            "value=\"document\" />\\s*<input type=\"hidden\" name=\"ParentId\" value=\"(\\d+)\"").Groups[1].Value;
        // The chapter is created under the document whose ID was just read.
        await WebServerFixture.PostFormAsync(user, "/project/requirements", "/project/requirements/create",
            new() { ["ItemKind"] = "chapter", ["ParentItemKind"] = "document", ["ParentId"] = documentId, ["Title"] = "Sign-in" });
        // The chapter's ID is the number in the link whose text ends in Sign-in.
        string chapterId = Regex.Match(await user.GetStringAsync("/project/requirements"), "/project/requirements/chapter/(\\d+)\">[^<]*Sign-in<").Groups[1].Value;

        // Case 999 does not exist in the example project, so the link is refused with a message.
        var unknown = await user.PostAsJsonAsync("/project/requirements/link-test-case", new { ChapterId = int.Parse(chapterId), TestCaseId = 999 });
        Assert.Contains("No test case has this ID", await unknown.Content.ReadAsStringAsync());
        // Case 1 exists, so the same request succeeds.
        var linked = await user.PostAsJsonAsync("/project/requirements/link-test-case", new { ChapterId = int.Parse(chapterId), TestCaseId = 1 });
        Assert.Contains("\"IsSuccess\":true", await linked.Content.ReadAsStringAsync());
        // The chapter page links the covering case to its library page under its title.
        Assert.Contains("href=\"/project/test-library/case/1\">Valid password</a>", await user.GetStringAsync("/project/requirements/chapter/" + chapterId));
        // The change impact of the chapter (library maintenance) lists the library case that covers it (in its grid's rows).
        Assert.Matches("\\{\"context\":\"library\",\"testCaseID\":1,[^}]*\"title\":\"[^\"]*Valid password\"",
            await user.GetStringAsync("/project/library-maintenance?tab=impact&SourceType=requirement&SourceID=" + chapterId));
    }

    [Fact]
    public async Task LibraryMaintenanceLinksTheBaselinesOnlyWhileTheirModuleIsOn()
    {
        // Shows that the library maintenance page offers the baselines link only while the module
        // is on, and that the baselines page then opens.
        string id = await server.CreateExampleProjectAsync("Baselines link");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // With the module off, the maintenance page has no link to the baselines page.
        Assert.DoesNotContain("href=\"/project/reference-baselines\"", await user.GetStringAsync("/project/library-maintenance"));
        // The posted settings include ReferenceBaselinesEnabled, which turns the baselines module
        // on.
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, ReferenceBaselinesEnabled = true });
        Assert.Contains("href=\"/project/reference-baselines\"", await user.GetStringAsync("/project/library-maintenance"));
        // Once the module is on, the baselines page itself answers 200.
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("/project/reference-baselines")).StatusCode);
    }

    [Fact]
    public async Task TheTestStabilityTabOpensOnceAnAutomatedRunIsImportedAndListsTheFailedCase()
    {
        // Imports an automated result into a new run through preview, mapping and commit, then
        // checks the maintenance page's results tab.
        string id = await server.CreateExampleProjectAsync("Stability");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Before the import the maintenance page has no results tab.
        Assert.DoesNotContain("tab=results", await user.GetStringAsync("/project/library-maintenance"));
        // Only unit 1 goes into the template, so the run holds its cases, among them "Valid
        // password".
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Nightly", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        string runId = created.Headers.Location!.OriginalString.Split('/').Last();
        // The import page for the new run supplies the antiforgery token that the hand-built
        // multipart post needs.
        string page = await user.GetStringAsync("/project/automation-imports?testRunId=" + runId);
        // The upload carries the token, the run's ID, a fresh import ID, the source "ci" and one
        // test suite file with a single test named after the library case.
        using var upload = new MultipartFormDataContent
        {
            { new StringContent(Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" },
            { new StringContent(runId), "TestRunId" }, { new StringContent(Guid.NewGuid().ToString()), "ImportId" }, { new StringContent("ci"), "Source" },
            { new ByteArrayContent("<testsuite><testcase classname=\"login\" name=\"Valid password\" time=\"1\"/></testsuite>"u8.ToArray()), "File", "junit.xml" },
        };
        // The preview answer is a page with a token and a form row for each imported test.
        string preview = await (await user.PostAsync("/project/automation-imports/preview", upload)).Content.ReadAsStringAsync();
        // The preview token ties the mapping post to this preview.
        string token = Regex.Match(preview, "name=\"Token\" value=\"([^\"]+)\"").Groups[1].Value;
        // Row 0 is mapped to the planned variant whose option names Valid password and to the
        // Passed result; both option values come from the preview page.
        string mapped = await (await WebServerFixture.PostFormAsync(user, "/project/automation-imports", "/project/automation-imports/mapping", new()
        {
            ["Token"] = token, ["Rows[0].ExternalCaseId"] = Regex.Match(preview, "name=\"Rows\\[0\\].ExternalCaseId\" value=\"([^\"]+)\"").Groups[1].Value,
            ["Rows[0].PlannedVariantId"] = Regex.Match(preview, "<option value=\"(\\d+)\"[^>]*>[^<]*Valid password").Groups[1].Value,
            ["Rows[0].ResultDefinitionId"] = Regex.Match(preview, "<option value=\"(\\d+)\"[^>]*>Passed<").Groups[1].Value,
        })).Content.ReadAsStringAsync();
        // The commit takes the lowercase token field read from the mapping answer.
        var committed = await WebServerFixture.PostFormAsync(user, "/project/automation-imports", "/project/automation-imports/commit",
            new() { ["token"] = Regex.Match(mapped, "name=\"token\" value=\"([^\"]+)\"").Groups[1].Value });
        // The committed page must report that the results were imported.
        Assert.Contains("Imported", await committed.Content.ReadAsStringAsync());

        // The example's finished run failed "Wrong password": the results tab lists it among the unstable tests.
        string results = await user.GetStringAsync("/project/library-maintenance?tab=results");
        // With an imported run in the project, the results tab opens and lists unstable tests.
        Assert.Contains("Unstable tests", results);
        Assert.Contains(">Wrong password</a>", results);
    }

    [Fact]
    public async Task TheLibraryIsExportedToAnXlsxFileThatHoldsItsCases()
    {
        // Exports the library as an xlsx workbook and looks for a case title in it.
        string id = await server.CreateExampleProjectAsync("Mu");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var export = await user.GetAsync("/project/test-library/export/xlsx");
        Assert.Equal(HttpStatusCode.OK, export.StatusCode);
        // An xlsx file is a zip archive, so ZipArchive opens the response stream directly.
        using var workbook = new ZipArchive(await export.Content.ReadAsStreamAsync());
        // The workbook's shared strings part holds the texts of its cells; GetEntry returns null
        // if the part is absent, and the ! then leads to a null reference exception.
        using var strings = new StreamReader(workbook.GetEntry("xl/sharedStrings.xml")!.Open());
        Assert.Contains("Valid password", await strings.ReadToEndAsync());
    }

    [Fact]
    public async Task TheSearchFindsTheCase()
    {
        // Searches the project and checks the case, run and plan hits with their links.
        string id = await server.CreateExampleProjectAsync("Nu");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The general list holds named hits, each with the URL it opens.
        string found = await user.GetStringAsync("/project/Search/load-general-list?query=Valid");
        Assert.Contains("\"Name\":\"Valid password\"", found);
        // The case hit links to library case 1's page.
        Assert.Contains("\"Url\":\"/project/test-library/case/1\"", found);
        // "Matches in test runs" lists the example run with its planned case, whose link opens it.
        string inRuns = await user.GetStringAsync("/project/Search/loadlist?query=Valid&searchIn=TestRuns");
        // The example run is found with its planned case, whose element ID is 1.
        Assert.Contains("\"Name\":\"Regression run 1\",\"TestCases\":[{\"ElementId\":1,", inRuns);
        // The case details page that the run hit opens shows the case's title.
        Assert.Contains("Valid password", await user.GetStringAsync("/project/TestCase/details/1"));
        // A test plan found opens on the performed-tests page, focused.
        Assert.Contains("\"Url\":\"/project/performed-tests?focusKind=plan\\u0026focusId=2\"", await user.GetStringAsync("/project/Search/load-general-list?query=Regression"));
    }

    [Fact]
    public async Task ThePerformedTestsPageListsAPlansCasesAddedFromTheLibraryAndRemovesOne()
    {
        // Adds a unit to the plan without runs through the library dialog's routes, then deletes
        // one of the planned cases.
        string id = await server.CreateExampleProjectAsync("Xi");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The first plan (no runs) gets the unit "Sign-in" through the page's library dialog.
        string offered = await user.GetStringAsync("/project/performed-tests/library-items?targetKind=test-plan-template&targetId=1");
        // The dialog's item list offers the unit Sign-in as a test-unit item.
        Assert.Contains("\"Kind\":\"test-unit\",\"Title\":\"Sign-in\"", offered);
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The performed tests page then holds the unit's cases, each with a delete button carrying
        // its planned-case ID.
        string page = await user.GetStringAsync("/project/performed-tests");
        // The first planned case's delete button gives the ID removed below.
        string caseId = Regex.Match(page, "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Groups[1].Value;
        Assert.Contains("Wrong password</span>", page);

        // The delete names the planned case's ID and its kind.
        var removed = await user.PostAsJsonAsync("/project/performed-tests/delete", new { Id = int.Parse(caseId), ItemKind = "planned-case" });
        Assert.Contains("\"IsSuccess\":true", await removed.Content.ReadAsStringAsync());
        // The page read afterwards no longer has an element with that ID.
        Assert.DoesNotContain($"data-id=\"{caseId}\"", await user.GetStringAsync("/project/performed-tests"));
    }

    [Fact]
    public async Task ThePerformedTestsTreePastesAndMovesAPlannedCaseAndIsExported()
    {
        // Copies a planned case within its unit, moves the copy up, and checks the order on the
        // page and in the exported tree.
        string id = await server.CreateExampleProjectAsync("Pi");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        string page = await user.GetStringAsync("/project/performed-tests");
        // The first planned unit on the page becomes the target of the paste.
        string unitId = Regex.Match(page, "data-item-kind=\"planned-unit\" data-item-id=\"(\\d+)\"").Groups[1].Value;
        // The second planned case on the page is the one copied.
        string caseId = Regex.Matches(page, "data-item-kind=\"planned-case\" data-item-id=\"(\\d+)\"")[1].Groups[1].Value;

        // Operation copy keeps the source and adds a copy under the target unit.
        var pasted = await user.PostAsJsonAsync("/project/performed-tests/paste", new
        {
            SourceId = int.Parse(caseId), SourceItemKind = "planned-case", TargetParentId = int.Parse(unitId), TargetParentItemKind = "planned-unit", Operation = "copy",
        });
        Assert.Contains("\"success\":true", await pasted.Content.ReadAsStringAsync());
        // The test takes the third planned case on the reloaded page as the copy.
        string copyId = Regex.Matches(await user.GetStringAsync("/project/performed-tests"), "data-item-kind=\"planned-case\" data-item-id=\"(\\d+)\"")[2].Groups[1].Value;
        // Moving the copy up once puts it ahead of the case it was made from.
        var moved = await user.PostAsJsonAsync("/project/performed-tests/move", new { Id = int.Parse(copyId), ItemKind = "planned-case", Direction = "up" });
        Assert.Contains("\"success\":true", await moved.Content.ReadAsStringAsync());
        // The copy now appears before the original, whose title follows an en dash entity.
        Assert.Matches("Copy of Wrong password</span>[\\s\\S]*&#x2013; Wrong password</span>", await user.GetStringAsync("/project/performed-tests"));

        // The tree export is also an xlsx zip whose shared strings part holds the cell texts.
        using var workbook = new ZipArchive(await (await user.GetAsync("/project/performed-tests/export/tree")).Content.ReadAsStreamAsync());
        using var strings = new StreamReader(workbook.GetEntry("xl/sharedStrings.xml")!.Open());
        string cells = await strings.ReadToEndAsync();
        Assert.Contains("Copy of Wrong password", cells);
        // Type, state and progress of the run's row.
        Assert.Contains(">Test run<", cells);
        Assert.Contains(">Finished<", cells);
        // The example's finished run shows four of four cases done.
        Assert.Contains(">4/4<", cells);
    }

    [Fact]
    public async Task ARunIsClonedEditedAndDeletedFromThePerformedTestsPage()
    {
        // Clones run 1, edits the clone with a fingerprint, shows a second edit with the same
        // fingerprint is refused, and deletes the clone.
        string id = await server.CreateExampleProjectAsync("Sigma");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The clone dialog's info lists the project's environments; the example project has only
        // Standard.
        Assert.Contains("\"Environments\":[\"Standard\"]", await user.GetStringAsync("/project/TestRun/CloneTestRunInfo/1"));
        var cloned = await user.PostAsJsonAsync("/project/TestRun/CloneTestRun/1", new { Title = "Retest", Environment = "Standard", CloneMode = 1 });
        // The first "Id" number in the clone's answer is taken as the new run's ID.
        string cloneId = Regex.Match(await cloned.Content.ReadAsStringAsync(), "\"Id\":(\\d+)").Groups[1].Value;

        // The edit info gives the fingerprint of the clone as stored now.
        string info = await user.GetStringAsync($"/project/performed-tests/test-run/{cloneId}/edit-info");
        string fingerprint = Regex.Match(info, "\"ExpectedEditFingerprint\":\"([^\"]*)\"").Groups[1].Value;
        // The first edit with that fingerprint succeeds and changes it.
        var edited = await user.PostAsJsonAsync($"/project/performed-tests/test-run/{cloneId}/edit", new
        {
            Title = "Retest on Monday", Environment = "Standard", State = 0, ExpectedEditFingerprint = fingerprint,
        });
        Assert.Contains("\"IsSuccess\":true", await edited.Content.ReadAsStringAsync());
        // The same fingerprint is sent again after the change, so this edit is refused with 409
        // Conflict instead of a JSON failure.
        var stale = await user.PostAsJsonAsync($"/project/performed-tests/test-run/{cloneId}/edit", new
        {
            Title = "Retest on Tuesday", Environment = "Standard", State = 0, ExpectedEditFingerprint = fingerprint,
        });
        Assert.Equal(HttpStatusCode.Conflict, stale.StatusCode);
        // The performed tests page links the clone under the title of the first edit, not the
        // refused one.
        Assert.Contains($"/project/TestRun/details/{cloneId}\">Retest on Monday</a>", await user.GetStringAsync("/project/performed-tests"));

        // The delete is posted with no body.
        var deleted = await user.PostAsync($"/project/TestRun/Delete/{cloneId}", null);
        // This route answers with a Result flag rather than IsSuccess.
        Assert.Contains("\"Result\":true", await deleted.Content.ReadAsStringAsync());
        Assert.DoesNotContain("Retest on Monday", await user.GetStringAsync("/project/performed-tests"));
    }

    [Fact]
    public async Task WithOneEnvironmentTheCloneDialogLeavesTheEnvironmentOutAndClonesWithIt()
    {
        // The personal setting that hides a single environment is on by default; the example project has one.
        string id = await server.CreateExampleProjectAsync("CloneOneEnvironment");
        // The browser is signed in to this project and opened on the performed tests page.
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/performed-tests");
        // The script opens the clone modal and polls every 100 ms until its title box is visible.
        // It then records whether the environment box is visible, fills in the title and submits,
        // waits up to 250 polls (about 25 seconds) for the modal to close, and returns the
        // recorded flag through done.
        var shown = await browser.RunAsync("""
            const done = arguments[0], visible = selector => $(selector).is(':visible');
            performedTestsOpenCloneRunModal({ TestRunId: 1, Title: 'Run' });
            const opened = () => visible('#PerformedTestsCloneRunTitle') ? save() : setTimeout(opened, 100);
            function save() {
                const environmentShown = visible('#PerformedTestsCloneRunEnvironment');
                $('#PerformedTestsCloneRunTitle').val('Retest');
                $('#PerformedTestsCloneRunForm').trigger('submit');
                const closed = (tries) => visible('#PerformedTestsCloneRunTitle') && tries > 0 ? setTimeout(() => closed(tries - 1), 100) : done(environmentShown);
                closed(250);
            }
            opened();
            """);
        // The environment box must have been hidden in the clone modal.
        Assert.False(shown.GetBoolean());
        // The server's own model holds the clone made through the browser, with the single
        // environment Standard.
        Assert.Equal("Standard", server.WithProject(id, project => project.TestRunManager.GetAllTestRunsDeepFlat().Single(run => run.Title == "Retest").TestEnvironment.Name));
        // The run page's clone dialog leaves it out too and posts that environment.
        await browser.OpenAsync(new Uri(server.BaseAddress, "/project/TestRun/details/1"));
        // The details page's dialog is opened for run 1, and once its title box is visible the
        // script returns the environment box's visibility and the environment the dialog would
        // post.
        var details = await browser.RunAsync("""
            const done = arguments[0], visible = selector => $(selector).is(':visible');
            openTestRunDetailsCloneDialog(1);
            const opened = () => visible('#TestRunDetailsCloneTestRunTitleTextBox')
                ? done([visible('#TestRunDetailsCloneTestRunEnvironmentSelectBox'), readTestRunDetailsCloneTestRun().Environment]) : setTimeout(opened, 100);
            opened();
            """);
        // The raw JSON compares both values at once: the box hidden and Standard posted.
        Assert.Equal("[false,\"Standard\"]", details.GetRawText());
    }

    /// <summary>
    /// The results page's grid lists the outcomes, its create popup saves a new one and its edit popup gives it one of the
    /// predefined images.
    /// </summary>
    [Fact]
    public async Task AnOutcomeAddedOnTheResultsPageIsListedAndItsImageEdited()
    {
        // Adds an outcome on the results page and then gives it one of the page's predefined
        // images.
        string id = await server.CreateExampleProjectAsync("Omicron");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The page is read first because its predefined image buttons carry the image data used in
        // the edit below.
        string page = await user.GetStringAsync("/project/results");
        // Id 0 makes a new outcome; the answer holds the saved row with its new ID.
        var saved = await (await user.PostAsJsonAsync("/project/results/save", new { Id = 0, Name = "Blocked", Mode = 3, OrderPosition = 3, IsSelectableByEndUser = true }))
            .Content.ReadFromJsonAsync<JsonElement>();
        // The grid's data read afterwards lists the new outcome by name.
        Assert.Contains("\"Name\":\"Blocked\"", await user.GetStringAsync("/project/results/load"));

        // The image address is taken from an HTML attribute, so its entities are decoded before it
        // is posted.
        string image = WebUtility.HtmlDecode(Regex.Match(page, "data-project-test-result-predefined-image=\"edit\" data-image-url=\"([^\"]+)\"").Groups[1].Value);
        // The edit names the new row's ID and keeps the name, changing only the image.
        var edited = await user.PostAsJsonAsync("/project/results/update-basics", new { Id = saved.GetProperty("Row").GetProperty("Id").GetInt32(), Name = "Blocked", ImageDataUrl = image });
        // The saved row returns its image as a data URL.
        Assert.StartsWith("data:image/", (await edited.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Row").GetProperty("ImageSrcAsDataUrl").GetString());
    }

    [Fact]
    public async Task APlansBasicsAndAttachmentAndAPlannedCasesStepsAreSavedThroughTheItemDialogs()
    {
        // Saves a plan's basics and an attachment through its dialogs, then edits a planned case's
        // steps once the personal setting allows it.
        string id = await server.CreateExampleProjectAsync("Rho");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The basics dialog of the plan "Regression" (ID 2): read, saved, read again.
        Assert.Contains("\"Title\":\"Regression\"", await user.GetStringAsync("/project/performed-tests/item/plan/2/detail-info"));
        // The basics of plan 2 get a new title and description.
        var saved = await user.PostAsJsonAsync("/project/performed-tests/update-basics",
            new { Id = 2, ItemKind = "plan", Title = "Regression suite", DescriptionHtml = "<p>Every release</p>" });
        Assert.Contains("\"IsSuccess\":true", await saved.Content.ReadAsStringAsync());
        // Reading the detail info again returns both saved values exactly.
        var basics = await user.GetFromJsonAsync<JsonElement>("/project/performed-tests/item/plan/2/detail-info");
        Assert.Equal("Regression suite", basics.GetProperty("Title").GetString());
        Assert.Equal("<p>Every release</p>", basics.GetProperty("DescriptionHtml").GetString());

        // The upload sends one text file under the form field files.
        using var upload = new MultipartFormDataContent { { new ByteArrayContent("release notes"u8.ToArray()), "files", "notes.txt" } };
        await user.PostAsync("/project/performed-tests/attachments/plan/2/upload", upload);
        // The plan's attachment list then names the uploaded file.
        Assert.Contains("\"FileName\":\"notes.txt\"", await user.GetStringAsync("/project/performed-tests/attachments/plan/2"));

        // A planned case of the template is edited by a user whose personal setting opens dialogs for planned items.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The first planned case's delete button gives its ID for the detail routes.
        string caseId = Regex.Match(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Groups[1].Value;
        string caseUrl = $"/project/performed-tests/planned-case/{caseId}/detail";
        // Without the personal setting the planned case's detail cannot be edited.
        Assert.False((await user.GetFromJsonAsync<JsonElement>(caseUrl + "-info")).GetProperty("CanEdit").GetBoolean());
        // The personal setting is saved as a key and value pair.
        await user.PostAsJsonAsync("/project/personal-settings/save", new { Settings = new[] { new { Key = "CanOpenDialogsForPlannedItems", Value = true } } });
        var detail = await user.GetFromJsonAsync<JsonElement>(caseUrl + "-info");
        // With the setting on, the same info reports CanEdit true.
        Assert.True(detail.GetProperty("CanEdit").GetBoolean());
        // The info names the variant selected for the case, which the save must send back.
        int variantId = detail.GetProperty("SelectedVariantId").GetInt32();
        // The save posts the title, the selected variant and new step texts.
        var stored = await user.PostAsJsonAsync(caseUrl, new { Title = "Valid password", SelectedVariantId = variantId, TestStepsHtml = "<p>Enter the password</p>" });
        Assert.Contains("\"IsSuccess\":true", await stored.Content.ReadAsStringAsync());
        // The stored steps come back in the info unchanged.
        Assert.Equal("<p>Enter the password</p>", (await user.GetFromJsonAsync<JsonElement>(caseUrl + "-info")).GetProperty("TestStepsHtml").GetString());
    }

    /// <summary>
    /// The GitLab stand-in's issue 1 in project 42, the project's tracker, and a new run "Nightly" of the plan "Regression" whose
    /// first case failed, its issue linked. The tracker's settings need a group role (README): the admin joins a new group with
    /// the role (ID 2).
    /// </summary>
    async Task<(HttpClient User, string RunId, string CaseId)> AFailedResultWithALinkedIssueAsync(string url, string name, string role, bool importComments)
    {
        // The issue is made on the tracker first, so it exists as issue 1 when the result links to
        // it.
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title = "Checkout fails" })).EnsureSuccessStatusCode();
        string id = await server.CreateExampleProjectAsync(name);
        // The client is returned to the caller, which disposes it; it is therefore not in a using
        // here.
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The group's name and role are both the role passed in.
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = role, Role = role, IsActive = true });
        // The new group is expected to have ID 2, and user 1 is the signed-in admin.
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        // The settings save is sent with JSON content from the settings page; importComments
        // decides whether comments may be imported from the tracker.
        var settings = await WebServerFixture.SendFormAsync(user, "/project/bugtracker-settings", new(HttpMethod.Post, "/project/bugtracker-settings/save")
        {
            Content = JsonContent.Create(new
            {
                BugTrackerIsActive = true, BugtrackerType = 14, BugTrackerRootUrl = url, BugTrackerWebServiceUrl = url, BugTrackerProjectId = 42,
                BugTrackerSecurityToken = "token", ChangeBugTrackerSecurityToken = true, EnableImportTestRunCommentsFromBugTracker = importComments,
            }),
        });
        // The tracker settings must be accepted before a run can link an issue.
        Assert.Contains("\"IsSuccess\":true", await settings.Content.ReadAsStringAsync());
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Nightly", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        // The run's path and its ID, its last segment, are both needed below.
        string runPath = created.Headers.Location!.OriginalString, runId = runPath.Split('/').Last();
        string runPage = await user.GetStringAsync(runPath);
        string caseId = Regex.Match(runPage, "data-test-run-current-test-case-id=\"(\\d+)\"").Groups[1].Value;
        string failed = Regex.Match(runPage, "<option value=\"(\\d+)\">Failed</option>").Groups[1].Value;
        // The first case of the run is saved as Failed, with no retest token.
        await WebServerFixture.PostFormAsync(user, runPath, "/project/TestRun/save", new()
        {
            ["jsonModel"] = $$"""{"TestRunId":{{runId}},"TestCaseId":{{caseId}},"CanEdit":true,"AttributeList":{},"ResultId":{{failed}},"ResultDescription":"Crashes","Duration":"00:01:00"}""",
        });
        // Key and IssueId both name issue 1 in project 42 on the tracker.
        var linked = await user.PostAsJsonAsync($"/project/TestRun/LinkBugTrackerIssues?testRunId={runId}&testCaseId={caseId}", new { Issues = new[] { new { Key = "1", IssueId = "1" } } });
        Assert.Contains("\"IsSuccess\":true", await linked.Content.ReadAsStringAsync());
        // The caller receives the signed-in client and the IDs needed for the run's bug-tracker
        // routes.
        return (user, runId, caseId);
    }

    [Fact]
    public async Task AResultsLinkedIssueIsListedOnTheRunPageHasItsStatusRefreshedAndIsRemoved()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        // The issue and run are prepared with the Tester role and comment import off.
        var (user, runId, caseId) = await AFailedResultWithALinkedIssueAsync(tracker.BaseUrl + "gitlab/", "Upsilon", "Tester", false);
        // The discard in the using declaration disposes the helper's client when the test ends.
        using var _ = user;
        // Every bug-tracker route of a run case takes the run and the run-side case as query
        // parameters.
        string query = $"?testRunId={runId}&testCaseId={caseId}";
        // The refresh reads the one linked issue's state from the tracker and reports its count
        // and state.
        string refreshed = await (await user.PostAsJsonAsync("/project/TestRun/bugtracker/status/refresh" + query, new { })).Content.ReadAsStringAsync();
        Assert.Contains("\"IsSuccess\":true", refreshed);
        Assert.Contains("\"Count\":1", refreshed);
        Assert.Contains("\"State\":\"opened\"", refreshed);
        // The case's content lists the link with its removal; removing empties the list.
        string content = await user.GetStringAsync("/project/TestRun/load-content" + query);
        // The case's content holds a removal call for each link; its number is the link's ID.
        string link = Regex.Match(content, "removeTestRunBugTrackerItem\\((\\d+)\\)").Groups[1].Value;
        // The link shows as project 42 and issue 1.
        Assert.Contains(">42#1<", content);
        // Removing the link by that ID leaves the case without the issue.
        var removed = await user.PostAsync($"/project/TestRun/bugtracker/items/{link}/remove" + query, null);
        Assert.Contains("\"IsSuccess\":true", await removed.Content.ReadAsStringAsync());
        Assert.DoesNotContain(">42#1<", await user.GetStringAsync("/project/TestRun/load-content" + query));
    }

    /// <summary>
    /// The runs list refreshes the linked issues' states of the whole project and imports the issues' comments into the
    /// results they are linked to, each listed with its run; the last import is shown again.
    /// </summary>
    [Fact]
    public async Task TheRunsListRefreshesItsIssuesStatesAndImportsTheirComments()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        // This time the role is ProjectManager and comment import is on.
        var (user, runId, _) = await AFailedResultWithALinkedIssueAsync(url, "RunsListTracker", "ProjectManager", true);
        using var _ = user;
        // A note is added to issue 1 directly on the tracker, so there is a comment to import.
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues/1/notes", new { body = "Fixed in build 7" })).EnsureSuccessStatusCode();

        // The open runs list shows only the new run, since the example's run is finished.
        string list = await user.GetStringAsync("/project/TestRuns?filter=is:open");
        // "is:open" leaves out the example project's finished run.
        Assert.Contains($"TestRun/details/{runId}\">Nightly", Assert.Single(Regex.Matches(list, "<tr>\\s*<td>.*?</tr>", RegexOptions.Singleline)).Value);

        // The project-wide refresh reads the state of the one linked issue.
        var refreshed = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/status/refresh", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(refreshed.GetProperty("IsSuccess").GetBoolean());
        // Count is 1 because only one issue is linked in the whole project.
        Assert.Equal(1, refreshed.GetProperty("Count").GetInt32());

        // The import returns the comments of the linked issues, each with the run of the result it
        // was linked from.
        var imported = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/comments/import", new { })).Content.ReadFromJsonAsync<JsonElement>();
        // The issue's comments: the one above and the backlink note that linking it added.
        var comment = imported.GetProperty("Items").EnumerateArray().Single(item => item.GetProperty("BugTrackerText").GetString() == "Fixed in build 7");
        // The imported comment points at the details page of the run holding the result.
        Assert.Equal($"/project/TestRun/details/{runId}", comment.GetProperty("TestRunUrl").GetString());
        var last = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/comments/last-result", new { })).Content.ReadFromJsonAsync<JsonElement>();
        // The last-result route returns the same items as the import, compared as JSON text.
        Assert.Equal(imported.GetProperty("Items").ToString(), last.GetProperty("Items").ToString());
    }

    [Fact]
    public async Task AMantisIssueMadeFromACasesPageGetsANoteAndLinksBackToTheCase()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "mantis/api/rest/";
        // Connects the project to the tracker, makes an issue from a library case's page, adds a
        // note, and reads both on the tracker.
        string id = await server.CreateExampleProjectAsync("Mantis");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await WebServerFixture.ConnectMantisAsync(user, url);
        // With the tracker connected, the case page has a form for making an issue.
        Assert.Contains("action=\"/project/test-library/case/1/bugtracker/items\"", await user.GetStringAsync("/project/test-library/case/1"));

        // The issue's title is the only field value sent.
        var created = await user.PostAsJsonAsync("/project/test-library/case/1/bugtracker/items", new { FieldValues = new { BugTitle = "Sign-in fails" } });
        Assert.Contains("\"IsSuccess\":true", await created.Content.ReadAsStringAsync());
        // The case page then has a note form for the new issue, whose action holds the link's ID.
        string note = Regex.Match(await user.GetStringAsync("/project/test-library/case/1"), "action=\"(/project/test-library/case/1/bugtracker/items/\\d+/note)\"").Groups[1].Value;
        // The note is posted to that action.
        Assert.Contains("\"IsSuccess\":true", await (await user.PostAsJsonAsync(note, new { Comment = "Still fails" })).Content.ReadAsStringAsync());

        using var http = new HttpClient();
        // The issue's notes on the tracker hold the backlink to the case and the posted note.
        string notes = await http.GetStringAsync(url + "issues/1/notes");
        Assert.Matches("from Test case: garravio://TestCases/\\d+/1\"", notes);
        Assert.Contains("\"text\":\"Still fails\"", notes);
    }

    [Fact]
    public async Task AJiraIssueIsMadeForALibraryTestCase()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "jira/";
        // Makes an issue for library case 1 on a tracker connected with a user name and password,
        // and checks the issue on the tracker.
        string id = await server.CreateExampleProjectAsync("JiraIssue");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // As in the helper above, the admin joins a new group with the Tester role before the
        // tracker settings are saved.
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        // These settings use a user name and password instead of a token; ChangeBugTrackerPassword
        // makes the posted password count.
        var settings = await WebServerFixture.SendFormAsync(user, "/project/bugtracker-settings", new(HttpMethod.Post, "/project/bugtracker-settings/save")
        {
            Content = JsonContent.Create(new
            {
                BugTrackerIsActive = true, BugtrackerType = 12, BugTrackerRootUrl = url, BugTrackerWebServiceUrl = url, BugTrackerProjectId = 10000,
                BugTrackerUserName = "tester", BugTrackerPassword = "secret", ChangeBugTrackerPassword = true,
            }),
        });
        Assert.Contains("\"IsSuccess\":true", await settings.Content.ReadAsStringAsync());

        // A dictionary serializes to the same JSON object as the anonymous object in the previous
        // test.
        var created = await user.PostAsJsonAsync("/project/test-library/case/1/bugtracker/items", new { FieldValues = new Dictionary<string, string> { ["BugTitle"] = "Checkout fails" } });

        Assert.Contains("\"IsSuccess\":true", await created.Content.ReadAsStringAsync());
        // Exactly one issue exists on the tracker, in project 10000 with the given summary.
        Assert.Equal(("10000", "Checkout fails"), (Assert.Single(tracker.Issues("jira")).Project, tracker.Issues("jira")[0].Summary));
    }

    [Theory]
    [InlineData(BugTrackerApi.Common.BugTrackerType.JiraRest, "jira/", "rest/api/2/issue")]
    [InlineData(BugTrackerApi.Common.BugTrackerType.GitLab, "gitlab/", "api/v4/projects/42/issues")]
    public async Task TheConnectionTestReachesATrackerAndListsItsProjects(BugTrackerApi.Common.BugTrackerType type, string path, string issuePath)
    {
        // Runs once for each data row; each row names a tracker type, its path on the tracker
        // server and its issue path.
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + path;
        // One body carries both the fields object and the title, so the same post serves both data
        // rows.
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + issuePath, new { fields = new { project = new { id = "10000" }, summary = "Checkout fails" }, title = "Checkout fails" })).EnsureSuccessStatusCode();
        // The project name is Tracker plus the path without its slash, one project per data row.
        string id = await server.CreateExampleProjectAsync("Tracker" + path.TrimEnd('/'));
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        // The connection test sends both a password and a token with their change flags, so the
        // same body serves either tracker type.
        var tested = await WebServerFixture.SendFormAsync(user, "/project/bugtracker-settings", new(HttpMethod.Post, "/project/bugtracker-settings/test-connection")
        {
            Content = JsonContent.Create(new
            {
                BugtrackerType = type, BugTrackerWebServiceUrl = url, BugTrackerUserName = "tester", BugTrackerPassword = "secret",
                ChangeBugTrackerPassword = true, BugTrackerSecurityToken = "token", ChangeBugTrackerSecurityToken = true,
            }),
        });
        // The answer must report success with the sentence saying the projects are listed.
        var answer = await tested.Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(answer.GetProperty("IsSuccess").GetBoolean());
        Assert.Equal("Connected. The bug tracker's projects are listed.", answer.GetProperty("Message").GetString());
    }

    [Fact]
    public async Task CoverageOpensOnceRequirementFoldersAreSwitchedOnInTheUiSettings()
    {
        // Shows that coverage opens only after requirement folders are switched on, then builds a
        // release with a covered chapter and the finished run and reads its coverage.
        string id = await server.CreateExampleProjectAsync("Coverage");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // With requirement folders off, coverage answers 403 Forbidden.
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("/project/coverage")).StatusCode);
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["ReqFoldersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        // After the setting is saved, the same page answers 200.
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("/project/coverage")).StatusCode);

        // A release made on the releases pages takes a chapter that case 1 covers and the example's finished run.
        await WebServerFixture.PostFormAsync(user, "/project/requirements", "/project/requirements/create",
            new() { ["ItemKind"] = "document", ["ParentItemKind"] = "root", ["ParentId"] = "0", ["Title"] = "Specification" });
        // The document's ID is read as in the requirement test above.
        string documentId = Regex.Match(await user.GetStringAsync("/project/requirements"), "value=\"document\" />\\s*<input type=\"hidden\" name=\"ParentId\" value=\"(\\d+)\"").Groups[1].Value;
        await WebServerFixture.PostFormAsync(user, "/project/requirements", "/project/requirements/create",
            new() { ["ItemKind"] = "chapter", ["ParentItemKind"] = "document", ["ParentId"] = documentId, ["Title"] = "Sign-in" });
        // The first chapter link on the page belongs to the only chapter.
        string chapterId = Regex.Match(await user.GetStringAsync("/project/requirements"), "/project/requirements/chapter/(\\d+)\">").Groups[1].Value;
        await user.PostAsJsonAsync("/project/requirements/link-test-case", new { ChapterId = int.Parse(chapterId), TestCaseId = 1 });
        // The release takes run 1 and revision 0, and the redirect names it.
        var created = await WebServerFixture.PostFormAsync(user, "/project/releases/new", "/project/releases/new", new() { ["title"] = "R1", ["runId"] = "1", ["revision"] = "0" });
        // The Location must be exactly a 36-character ID followed by ?runId=1, for example
        // "/project/releases/<id>?runId=1"; the ID is captured.
        string release = Regex.Match(created.Headers.Location!.OriginalString, "^/project/releases/([0-9a-f-]{36})\\?runId=1$").Groups[1].Value;
        string edit = await user.GetStringAsync($"/project/releases/{release}/edit");
        // The edit page offers the chapter as a RequirementIds input.
        Assert.Contains($"name=\"RequirementIds\" value=\"{chapterId}\"", edit);
        // The context save carries the revision read from the edit page along with the run and the
        // chapter.
        await WebServerFixture.PostFormAsync(user, $"/project/releases/{release}/edit", "/project/releases/context/save", new()
        {
            ["Id"] = release, ["Revision"] = Regex.Match(edit, "name=\"Revision\" value=\"(\\d+)\"").Groups[1].Value, ["Title"] = "R1", ["Kind"] = "1", ["Status"] = "1",
            ["TestRunIds"] = "1", ["RequirementIds"] = chapterId,
        });
        // Coverage for the release counts one requirement, shown as passed.
        string coverage = await user.GetStringAsync("/project/coverage?releaseId=" + release);
        Assert.Contains("class=\"total-requirements\">1<", coverage);
        Assert.Contains("class=\"coverage-passed\"", coverage);
    }

    [Fact]
    public async Task ThePerformedTestsResultFilterKeepsTheRunsCasesWithTheChosenResult()
    {
        // Filters the performed tests page by a result and checks which of the run's cases remain.
        string id = await server.CreateExampleProjectAsync("ResultFilter");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The filter's options include Failed with ID 3.
        Assert.Contains("{\"Id\":3,\"Text\":\"Failed\"}", await user.GetStringAsync("/project/performed-tests"));
        // Filtering on ID 3 keeps the run's failed case and drops the passed one.
        string failed = await user.GetStringAsync("/project/performed-tests?resultStatusIds=3");
        Assert.Contains("Wrong password</span>", failed);
        Assert.DoesNotContain("Valid password</span>", failed);
    }

    [Fact]
    public async Task ARunsEditDialogShowsAndSavesItsPromotedAttribute()
    {
        // Turns attributes on, gives the test runs a default style with a promoted text field, and
        // edits that field through a run's edit dialog.
        string id = await server.CreateExampleProjectAsync("RunAttributes");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Attributes switched on, a style with a promoted text field, made the test runs' default style.
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true });
        // The style save answers with the new style under detail, unlike the quick styles route.
        int styleId = (await (await user.PostAsJsonAsync("/project/attribute-styles/save-style", new { Id = 0, Name = "Run facts" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetProperty("Id").GetInt32();
        await user.PostAsJsonAsync("/project/attribute-styles/save-field", new { Id = 0, StyleId = styleId, Name = "Build", FieldType = "TextBoxSingleLine", IsPromoted = true });
        // The default styles are saved again with the new style for test runs.
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true, Items = new[] { new { StyleFor = "TestRuns", StyleId = styleId } } });

        const string url = "/project/performed-tests/test-run/1/edit";
        // The edit info wraps the model and the fingerprint under Model.
        var info = (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("Model");
        // The first dynamic attribute is the style's promoted field.
        var attribute = info.GetProperty("DynamicAttributes")[0];
        Assert.Equal("TextBoxSingleLine", attribute.GetProperty("TypeString").GetString());
        // The edit posts the attribute's ID and value, taking the ID from the info's ID property.
        var edited = await user.PostAsJsonAsync(url, new
        {
            Title = "Regression run 1", Environment = "Standard", State = 2, ExpectedEditFingerprint = info.GetProperty("ExpectedEditFingerprint").GetString(),
            DynamicAttributes = new[] { new { Id = attribute.GetProperty("ID").GetInt32(), Value = "1.2.3" } },
        });
        Assert.Contains("\"IsSuccess\":true", await edited.Content.ReadAsStringAsync());
        // The value read back from the info is the one posted.
        Assert.Equal("1.2.3", (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("Model").GetProperty("DynamicAttributes")[0].GetProperty("Value").GetString());
    }

    [Fact]
    public async Task ARunsReportDataExportHoldsTheProjectAttributeInEachResultRow()
    {
        // Adds a project attribute and checks that each result row of run 1's report data export
        // holds its value.
        string id = await server.CreateExampleProjectAsync("ReportData");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true });
        // The project attribute is saved in the General category.
        await user.PostAsJsonAsync("/project/attributes/save", new { Id = 0, CategoryName = "General", Name = "Customer", Value = "ACME" });

        // The details page links to the report data export.
        Assert.Contains("/project/TestRun/details/1/report-data/export", await user.GetStringAsync("/project/TestRun/details/1"));
        using var zip = new ZipArchive(new MemoryStream(await user.GetByteArrayAsync("/project/TestRun/details/1/report-data/export")));
        // details.csv is read whole, trimmed and split on line feeds.
        string[] rows = new StreamReader(zip.GetEntry("details.csv")!.Open()).ReadToEnd().Trim().Split('\n');
        // Five rows: one header row and four result rows.
        Assert.Equal(5, rows.Length);
        // Every row after the header ends in the quoted attribute value; TrimEnd removes a
        // carriage return left by the split.
        Assert.All(rows.Skip(1), row => Assert.EndsWith("\"ACME\"", row.TrimEnd()));
    }

    [Fact]
    public async Task ACasePageShowsItsStylesFieldAndTheProjectsAttributeAndSavesTheField()
    {
        // Adds a style with a promoted field for test cases and a project attribute, checks both
        // on a case page, and saves the field's value.
        string id = await server.CreateExampleProjectAsync("CaseAttributes");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true });
        int styleId = (await (await user.PostAsJsonAsync("/project/attribute-styles/save-style", new { Id = 0, Name = "Case facts" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetProperty("Id").GetInt32();
        await user.PostAsJsonAsync("/project/attribute-styles/save-field", new { Id = 0, StyleId = styleId, Name = "Owner", FieldType = "TextBoxSingleLine", IsPromoted = true });
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new
        {
            AttributesEnabled = true, AttributeTabsEnabled = true, Items = new[] { new { StyleFor = "TestCases", StyleId = styleId } },
        });
        await user.PostAsJsonAsync("/project/attributes/save", new { Id = 0, CategoryName = "General", Name = "Customer", Value = "ACME" });

        string page = await user.GetStringAsync("/project/test-library/case/1");
        // The case page shows the project attribute with its value, marked as inherited.
        Assert.Contains("<p>Customer: ACME <small>Inherited</small></p>", page);
        // The field's ID is the number before its Key in the page's JSON.
        string fieldId = Regex.Match(page, "\"ID\":(\\d+),\"Key\":\"Owner\"").Groups[1].Value;
        // The save names the case, its kind and one attribute value.
        var saved = await user.PostAsJsonAsync("/project/test-library/item/attributes", new { ItemKind = "case", Id = 1, Attributes = new[] { new { Id = int.Parse(fieldId), Value = "Rita" } } });
        Assert.Contains("\"IsSuccess\":true", await saved.Content.ReadAsStringAsync());
        // The case page read again holds the new value under the field's key.
        Assert.Contains("\"Key\":\"Owner\",\"Value\":\"Rita\"", await user.GetStringAsync("/project/test-library/case/1"));
    }

    [Fact]
    public async Task TwoFieldsAreAddedInARowToTheStyleThePageKeepsChosenAfterASave()
    {
        // Adds two fields in a row to one style, each time posting the style that the reloaded
        // page keeps chosen.
        string id = await server.CreateExampleProjectAsync("StyleFields");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true });
        int styleId = (await (await user.PostAsJsonAsync("/project/attribute-styles/save-style", new { Id = 0, Name = "Review" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetProperty("Id").GetInt32();
        // Each pass reloads the page for the style and adds one field.
        foreach (string name in new[] { "Reviewer", "Reviewed on" })
        {
            // The page that the field form's save reloads (its address holds the chosen style) posts that style.
            string page = await user.GetStringAsync("/project/attribute-styles?style=" + styleId);
            // The style ID is taken from the page's hidden input, not from the earlier answer.
            int chosen = int.Parse(Regex.Match(page, "name=\"StyleId\" data-number data-detail-id value=\"(\\d+)\"").Groups[1].Value);
            var saved = await user.PostAsJsonAsync("/project/attribute-styles/save-field", new { Id = 0, StyleId = chosen, Name = name, FieldType = "TextBoxSingleLine" });
            // This route answers with a lowercase success flag.
            Assert.Contains("\"success\":true", await saved.Content.ReadAsStringAsync());
        }
        // The style's detail then holds both fields.
        Assert.Equal(2, (await user.GetFromJsonAsync<JsonElement>("/project/attribute-styles/detail?id=" + styleId)).GetProperty("data").GetProperty("Fields").GetArrayLength());
    }

    [Fact]
    public async Task TheLibraryTableShowsADateAttributeAsADateColumn()
    {
        // Gives the test cases a style with a date field and checks the column the library table
        // offers for it.
        string id = await server.CreateExampleProjectAsync("TableAttributes");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true });
        int styleId = (await (await user.PostAsJsonAsync("/project/attribute-styles/save-style", new { Id = 0, Name = "Case facts" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetProperty("Id").GetInt32();
        // DatePicker's ToString gives an alias of the value ("Date"); the table's column kinds follow the declared name.
        await user.PostAsJsonAsync("/project/attribute-styles/save-field", new { Id = 0, StyleId = styleId, Name = "Due", FieldType = "DatePicker" });
        // The style becomes the test cases' default, so the table offers its field as a column.
        await user.PostAsJsonAsync("/project/attribute-default-styles/save", new { AttributesEnabled = true, Items = new[] { new { StyleFor = "TestCases", StyleId = styleId } } });

        // unitId 0 with includeDescendants asks for the rows of the whole library together with
        // the table's columns.
        var page = await user.GetFromJsonAsync<JsonElement>("/project/test-library/table/rows?unitId=0&includeDescendants=true");
        // The Due column must have the kind Date.
        Assert.Contains(page.GetProperty("Columns").EnumerateArray(), column => column.GetProperty("Caption").GetString() == "Due" && column.GetProperty("Kind").GetString() == "Date");
    }

    [Fact]
    public async Task APackageIsCopiedAndArchivedFromThePackagesPage()
    {
        // Turns a container into a package, copies it, makes the copy an archive, and archives the
        // package into it.
        string id = await server.CreateExampleProjectAsync("Packages");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        // Containers are switched on by reading the whole settings model, changing one flag and
        // posting it back.
        ui["TestContainersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        // Container 1 becomes a package with a new title.
        await user.PostAsJsonAsync("/project/performed-tests/update-basics", new { Id = 1, ItemKind = "container", Title = "Release 1.0", IsPackage = true });
        // The packages page offers the Carry over option once a package exists.
        Assert.Contains("Carry over</option>", await user.GetStringAsync("/project/packages"));

        // The copy gets the suffix " copy" after the package's title.
        var copied = await user.PostAsJsonAsync("/project/packages/copy", new { PackageId = 1, NameSuffix = " copy", CloneMode = 1 });
        int copyId = (await copied.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("CopiedPackageId").GetInt32();
        // The title "Release 1.0" plus the suffix gives "Release 1.0 copy".
        Assert.Contains("\"Title\":\"Release 1.0 copy\"", await user.GetStringAsync("/project/packages/load"));
        // The copy is turned from a package into an archive with the title Archive.
        await user.PostAsJsonAsync("/project/performed-tests/update-basics", new { Id = copyId, ItemKind = "container", Title = "Archive", IsPackage = false, IsArchive = true });
        // The archive targets for package 1 include the copy.
        Assert.Contains($"\"Id\":{copyId}", await user.GetStringAsync("/project/packages/archive-targets/1"));
        // Package 1 is archived into the copy.
        var archived = await user.PostAsJsonAsync("/project/packages/archive", new { PackageId = 1, ArchiveId = copyId });
        Assert.Contains("\"IsSuccess\":true", await archived.Content.ReadAsStringAsync());
        // The package then lists Archive as its parent path.
        Assert.Contains("\"ParentPath\":\"Archive\"", await user.GetStringAsync("/project/packages/load"));
    }

    [Fact]
    public async Task ACaseReportTemplateDownloadsAsAPdfHoldingTheCaseTitle()
    {
        // Places a report template in the project's folder and downloads it for case 1 as a PDF.
        string id = await server.CreateExampleProjectAsync("CaseReport");
        // A report template of the test cases: report-*.html in the project's Resources/testcase.
        var templates = Directory.CreateDirectory(Path.Combine(server.Projects.FullName, "CaseReport", "Resources", "testcase"));
        // The template's heading holds an expression between [$= and $] that reads the current
        // case's title.
        File.WriteAllText(Path.Combine(templates.FullName, "report-Summary.html"), "<html><body><h1>[$= he(Context.Scope.CurrentTestCase.Title) $]</h1></body></html>");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        // The template's file name is passed in the query of the PDF route.
        const string pdfPath = "/project/test-library/case/1/report/html-template/pdf?templateFileName=report-Summary.html";
        // The case page links to that route, which shows the template is found.
        Assert.Contains(pdfPath, await user.GetStringAsync("/project/test-library/case/1"));
        byte[] pdf = await user.GetByteArrayAsync(pdfPath);
        // The download starts with the PDF header bytes.
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        using var document = UglyToad.PdfPig.PdfDocument.Open(pdf);
        // The words of the first page are joined with spaces, so the two-word title can be found
        // across word boundaries.
        Assert.Contains("Valid password", string.Join(" ", document.GetPage(1).GetWords().Select(word => word.Text)));
    }
}
