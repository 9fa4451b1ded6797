/*
 * Tests for the test library call its endpoints the way the page scripts do: JSON posts that carry
 * the antiforgery header, HTML that is scraped with regular expressions, and a headless browser
 * for the client-side widgets. SignInAsync returns a client signed in as project admin that
 * carries the token of a given page. LibraryTreeTitlesAsync flattens the tree's JSON into one
 * title per line so tests can check order. The image tests write a few bytes into a project's
 * inline image folder through WithProject and reference them with a placeholder URL. The
 * assertions then check that pages turn that placeholder into a per-session GetInlineImage link,
 * and that a save turns the link back into the placeholder. Each test creates its own example
 * project and shares only the server.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The test library's page (its tree, keys and quick capture), a case's page and the inline images of its texts, as
/// the pages' scripts call them.
/// </summary>
[Collection("WebServer")]
public sealed class TestLibraryPageTests(WebServerFixture server)
{
    /// <summary>The titles of the library tree's rows, as the page's tree reads them (one a line).</summary>
    public static async Task<string> LibraryTreeTitlesAsync(HttpClient user) => string.Join("\n",
        (await user.GetFromJsonAsync<JsonElement>("/project/test-library/tree")).EnumerateArray().Select(item => item.GetProperty("Title").GetString()));

    /// <summary>A signed-in project admin whose requests carry the antiforgery token of the page.</summary>
    async Task<HttpClient> SignInAsync(string projectId, string page)
    {
        // The client comes from the fixture, so it talks to the shared test server.
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        // The token is the value of the page's hidden __RequestVerificationToken input; as a
        // default header it goes with every later request of this client.
        user.DefaultRequestHeaders.Add("RequestVerificationToken",
            Regex.Match(await user.GetStringAsync(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
        return user;
    }

    /// <summary>
    /// A reusable step with an image, saved, read and saved again as the page loaded it: the second save names the copy
    /// the first one made, and is accepted; the image is served to the session that read the text only.
    /// </summary>
    [Fact]
    public async Task AnImageInAReusableStepSavedAgainAsLoadedIsServedToTheSessionThatReadItsText()
    {
        string id = await server.CreateExampleProjectAsync("Reusable step image");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // The settings save posts a full set of UI settings, here with reusable test steps
        // enabled, so that the reusable step endpoints below can be used.
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, ReusableTestStepsEnabled = true });
        // The image as the HTML editor stores it: a file of the project's test case image folder, named by the placeholder.
        string file = Guid.NewGuid() + ".png";
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        // Reusable step images live in the "TestCase" subfolder of the project's inline image base
        // folder, not in a case variant's own folder.
        string folder = server.WithProject(id, project => Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase"));
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);
        // Each save is two calls: prepare returns Success and a preview token, and commit posts
        // that token; the list read afterwards gives the stored block with its ID, fingerprint and
        // texts. A fresh IdempotencyKey is sent on each call.
        async Task<JsonElement> SaveAsync(object block, string fingerprint)
        {
            JsonElement prepared = await (await user.PostAsJsonAsync("/project/reusable-test-steps/prepare", new
            {
                CapabilityID = "project.reusable-test-step.save", IdempotencyKey = Guid.NewGuid().ToString("N"), Arguments = new { block, expectedFingerprint = fingerprint }
            })).Content.ReadFromJsonAsync<JsonElement>();
            // The whole prepare response goes into the failure message, so a refused save shows
            // its reason.
            Assert.True(prepared.GetProperty("Success").GetBoolean(), prepared.ToString());
            await user.PostAsJsonAsync("/project/reusable-test-steps/commit", new
            {
                CapabilityID = "project.reusable-test-step.save", PreviewToken = prepared.GetProperty("Datum").GetProperty("Token").GetString()
            });
            // Taking blocks[0] relies on this project having just the one block these saves write.
            return (await user.GetFromJsonAsync<JsonElement>("/project/reusable-test-steps/read?operation=list")).GetProperty("Datum").GetProperty("blocks")[0];
        }

        // An empty ID and an empty expected fingerprint create a new block whose steps reference
        // the image through the placeholder URL.
        JsonElement saved = await SaveAsync(new { ID = "", TestUnitID = 1, Title = "Sign in", StepsRaw = $"<p>Open the page</p><img src=\"http://pseudo-image-folder-path/{file}\">", ExpectedRaw = "", Note = "", Archived = false }, "");
        // The second save sends StepsRaw exactly as the read returned it, together with the
        // fingerprint from that read, as the page would after loading the block.
        saved = await SaveAsync(new
        {
            ID = saved.GetProperty("ID").GetString(), TestUnitID = 1, Title = "Sign in again", StepsRaw = saved.GetProperty("StepsRaw").GetString(), ExpectedRaw = "", Note = "", Archived = false
        }, saved.GetProperty("Fingerprint").GetString()!);

        Assert.Equal("Sign in again", saved.GetProperty("Title").GetString());
        // The link is taken from the rendered StepsHtml, where the placeholder has become the
        // session's GetInlineImage route.
        string source = Regex.Match(saved.GetProperty("StepsHtml").GetString()!, "src=\"(/project/Attachment/GetInlineImage\\?id=[^\"]+)\"").Groups[1].Value;
        Assert.Equal(image, await user.GetByteArrayAsync(source));
        // The link's folder is registered for the session that read the text only.
        using HttpClient other = await SignInAsync(id, "/project/test-library");
        // A second sign-in never read the text, so the same link gets NotFound for it.
        Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync(source)).StatusCode);
        // The link with "../" inserted right after its last slash is answered with NotFound as
        // well.
        Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync(source.Insert(source.LastIndexOf('/') + 1, "../"))).StatusCode);
    }

    [Fact]
    public async Task AnImageInACasesTextShowsOnTheCasePageAndItsAttachmentOpensInThePreview()
    {
        string id = await server.CreateExampleProjectAsync("Case text image");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        string file = Guid.NewGuid() + ".png";
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 4, 5, 6];
        var (folder, variantId) = server.WithProject(id, project =>
        {
            // Case texts store their images in the primary variant's own inline image folder.
            var variant = project.TestCaseManager.GetTestCaseByID(1).PrimaryVariant;
            return (variant.HtmlEditorInlineImagesFolderPath.FullName, variant.ID);
        });
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);
        // The steps are saved with the placeholder URL, as the editor stores them.
        await user.PostAsJsonAsync("/project/test-library/case/variant-texts", new { TestCaseId = 1, VariantId = variantId, PrerequisitesHtml = "", TestStepsHtml = $"<p>Open the page</p><img src=\"http://pseudo-image-folder-path/{file}\">", ExpectedResultsHtml = "" });
        // The attachment's content is the three bytes of "Log", which the preview should show as
        // text.
        var upload = new MultipartFormDataContent { { new ByteArrayContent("Log"u8.ToArray()), "file", "log.txt" } };
        await user.PostAsync("/project/test-library/case/1/attachments/upload", upload);

        string page = await user.GetStringAsync("/project/test-library/case/1");
        // The steps' image links to the session's inline image route; the attachment is marked for the preview.
        string source = Regex.Match(page, "<div class=\"test-steps\">.*?src=\"([^\"]+)\"", RegexOptions.Singleline).Groups[1].Value;
        // On the case page the image link is absolute, so it starts with the server's base
        // address.
        Assert.StartsWith(server.BaseAddress + "project/Attachment/GetInlineImage?id=", source);
        Assert.Equal(image, await user.GetByteArrayAsync(source));
        // The preview URL is the data-zt-preview-url attribute of the element marked for preview
        // whose text is log.txt.
        string preview = Regex.Match(page, "data-zt-attachment-preview=\"[^\"]*\"[^>]*data-zt-preview-url=\"([^\"]+)\"[^>]*>log.txt<").Groups[1].Value;
        Assert.Contains("\"text\":\"Log\"", await user.GetStringAsync(preview));

        // Saved back from the edit box with the session's link, the text keeps the placeholder: another session gets its own link.
        await user.PostAsJsonAsync("/project/test-library/case/variant-texts", new { TestCaseId = 1, VariantId = variantId, TestStepsHtml = $"<p>Open the page</p><img src=\"{source}\">" });
        using HttpClient other = await SignInAsync(id, "/project/test-library");
        // After the first session saved the text with its own link, a new session's page still
        // gets a link of its own, so the stored text kept the placeholder.
        string otherSource = Regex.Match(await other.GetStringAsync("/project/test-library/case/1"), "<div class=\"test-steps\">.*?src=\"([^\"]+)\"", RegexOptions.Singleline).Groups[1].Value;
        Assert.NotEqual(source, otherSource);
        // Each session's link serves the same image bytes.
        Assert.Equal(image, await other.GetByteArrayAsync(otherSource));
    }

    [Fact]
    public async Task AnImageInAUnitsDescriptionShowsOnItsPageInANewSignInAndASaveKeepsThePlaceholder()
    {
        string id = await server.CreateExampleProjectAsync("Unit image");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        string file = Guid.NewGuid() + ".png", page = "/project/test-library/unit/1";
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 7, 8, 9];
        var (folder, title) = server.WithProject(id, project =>
        {
            // A unit's description uses the unit's own inline image folder.
            var unit = project.TestUnitManager.GetTestUnitByID(1);
            return (unit.HtmlEditorInlineImagesFolderPath.FullName, unit.Title);
        });
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);
        // Each save reads the page's current ExpectedEditFingerprint first, so it matches the
        // stored version, and fails the test unless the response reports IsSuccess.
        async Task SaveAsync(HttpClient client, string html) => Assert.Contains("\"IsSuccess\":true", await (await client.PostAsJsonAsync("/project/test-library/item/basics", new
        {
            ItemKind = "unit", Id = 1, Title = title, DescriptionHtml = html,
            ExpectedEditFingerprint = Regex.Match(await client.GetStringAsync(page), "name=\"ExpectedEditFingerprint\" value=\"([^\"]*)\"").Groups[1].Value
        })).Content.ReadAsStringAsync());
        // The first save stores the description with the placeholder URL.
        await SaveAsync(user, $"<p>Sign-in</p><img src=\"http://pseudo-image-folder-path/{file}\">");

        // Another sign-in's unit page links the image to its session's image route, and saved back, the text keeps the placeholder.
        using HttpClient other = await SignInAsync(id, "/project/test-library");
        // The other session's unit page shows the image with a link of its own.
        string source = Regex.Match(await other.GetStringAsync(page), "<p>Sign-in</p><img src=\"([^\"]+)\"").Groups[1].Value;
        Assert.StartsWith(server.BaseAddress + "project/Attachment/GetInlineImage?id=", source);
        Assert.Equal(image, await other.GetByteArrayAsync(source));
        // Saving back the description that holds the session link also changes the paragraph text,
        // so a new version is written.
        await SaveAsync(other, $"<p>Sign-in form</p><img src=\"{source}\">");
        // Reading the raw description with KeepPlaceHolders shows the stored text: it must hold
        // the placeholder and not the session link.
        Assert.Contains($"src=\"http://pseudo-image-folder-path/{file}\"", server.WithProject(id, project =>
            project.TestUnitManager.GetTestUnitByID(1).GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.KeepPlaceHolders)));
    }

    [Fact]
    public async Task TheTreesKeysMoveCopyPasteAndDeleteItsRows()
    {
        string id = await server.CreateExampleProjectAsync("Library tree");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // The helper returns the response body as text, so tests can check IsSuccess or an error
        // message in it.
        async Task<string> post(string action, object body) => await (await user.PostAsJsonAsync("/project/test-library/" + action, body)).Content.ReadAsStringAsync();

        // Alt+Down moves "Valid password" below "Wrong password"; Ctrl+C and Ctrl+V copy it into "Shopping cart".
        Assert.Contains("\"IsSuccess\":true", await post("item/move", new { Id = 1, ItemKind = "case", Direction = "down" }));
        // Without RegexOptions.Singleline the dot does not cross a newline, so "Valid password"
        // must be on the line right after "Wrong password".
        Assert.Matches("Wrong password\n.*Valid password", await LibraryTreeTitlesAsync(user));
        // Case 1 is copied into unit 2 with one paste call.
        await post("items/paste", new { Items = new[] { new { SourceId = 1, SourceItemKind = "case" } }, TargetUnitId = 2, Operation = "copy" });
        JsonElement copy = (await user.GetFromJsonAsync<JsonElement>("/project/test-library/tree")).EnumerateArray()
            .Single(item => item.GetProperty("Title").GetString()!.EndsWith("Copy of Valid password"));
        // Tree keys carry the item kind, so unit 2 appears as "unit-2".
        Assert.Equal("unit-2", copy.GetProperty("ParentId").GetString());
        // Delete takes the copy into the trash; the case a run uses stays.
        Assert.Contains("\"IsSuccess\":true", await post("items/delete", new { Items = new[] { new { Id = copy.GetProperty("ItemId").GetInt32(), ItemKind = "case" } } }));
        // Case 1 is used by the example project's plans, so its delete returns this message
        // instead of success.
        Assert.Contains("The test case is used in test plans", await post("items/delete", new { Items = new[] { new { Id = 1, ItemKind = "case" } } }));
        // The copied case is gone from the tree after its delete.
        Assert.DoesNotContain("Copy of Valid password", await LibraryTreeTitlesAsync(user));
    }

    /// <summary>
    /// A unit copied with the tree's Ctrl+C and Ctrl+V keeps the dependency between two of its cases: the copy of the
    /// case depends on the copy of the case it depended on.
    /// </summary>
    [Fact]
    public async Task AUnitsCopyKeepsTheDependenciesBetweenItsCases()
    {
        string id = await server.CreateExampleProjectAsync("Library copy dependencies");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // Dependencies between cases are turned on before the candidate and add endpoints are
        // used.
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, EnableTestCaseDependencies = true });
        // Single fails unless the query "Wrong" matches exactly one candidate.
        JsonElement candidate = (await user.GetFromJsonAsync<JsonElement>("/project/test-library/case/1/dependency/candidates?query=Wrong")).EnumerateArray().Single();
        // Case 1 is made to depend on the case found by that query.
        await user.PostAsJsonAsync("/project/test-library/case/dependency/add", new { TestCaseId = 1, DependsOnTestCaseId = candidate.GetProperty("Value").GetInt32() });
        int unitId = server.WithProject(id, project => project.TestCaseManager.GetTestCaseByID(1).TestUnit.ID);

        // TargetUnitId 0 pastes the copy at the root, which is why the check below looks among the
        // root units.
        Assert.Contains("\"IsSuccess\":true", await (await user.PostAsJsonAsync("/project/test-library/items/paste",
            new { Items = new[] { new { SourceId = unitId, SourceItemKind = "unit" } }, TargetUnitId = 0, Operation = "copy" })).Content.ReadAsStringAsync());
        string dependency = server.WithProject(id, project =>
        {
            // The copy is the root unit titled "Sign-in" whose ID differs from the original's.
            var copy = project.TestUnitManager.GetRootTestUnits().Single(unit => unit.ID != unitId && unit.Title == "Sign-in");
            var cases = copy.ChildTestCases.ToArray();
            // The copied "Valid password" must have exactly one dependency; the next Single fails
            // if the case it names is not one of the copy's cases, so a dependency that still
            // points at the original case is caught.
            var dependsOn = cases.Single(item => item.Title == "Valid password").DependentTestCases.Single().DependsOnTestCaseID;
            return cases.Single(item => item.ID == dependsOn).Title;
        });
        Assert.Equal("Wrong password", dependency);
    }

    /// <summary>
    /// The tree's Delete takes a test unit into the trash, its reference check running in the trash's transaction; a
    /// unit whose cases a plan uses stays (the project's default setting).
    /// </summary>
    [Fact]
    public async Task ATestUnitIsDeletedIntoTheTrashUnlessAPlanUsesItsCases()
    {
        string id = await server.CreateExampleProjectAsync("Unit trash");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library", "/project/test-library/create",
            new() { ["ItemKind"] = "unit", ["Title"] = "Payments" });
        // The new unit's ID is the last path segment of the create redirect's Location.
        int unitId = int.Parse(created.Headers.Location!.OriginalString.Split('/').Last());
        async Task<string> delete(int unit) => await (await user.PostAsJsonAsync("/project/test-library/items/delete",
            new { Items = new[] { new { Id = unit, ItemKind = "unit" } } })).Content.ReadAsStringAsync();

        // The new unit has no cases in plans, so it goes into the trash.
        Assert.Contains("\"IsSuccess\":true", await delete(unitId));
        // Unit 1 holds cases that plans use, so it stays and the reply names the reason.
        Assert.Contains("The test unit is used in test plans", await delete(1));
        // The unit deleted before is listed on the trash page.
        Assert.Contains("Payments", await user.GetStringAsync("/project/trash"));
    }

    [Fact]
    public async Task AUnitsRowMenuOpensTheBugTrackerImportWithTheTrackersProject()
    {
        // A local tracker server stands in for the bug tracker; its "gitlab/" path takes
        // GitLab-style API calls.
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title = "Checkout fails", description = "Seen in production" })).EnsureSuccessStatusCode();
        string id = await server.CreateExampleProjectAsync("Library tracker import");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // The library is connected to the tracker with case import turned on.
        await WebServerFixture.ConnectGitLabAsync(user, url, importCases: true);
        // In the browser, the unit's row menu opens the import dialog, which lists the tracker's project.
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/test-library");
        // The script polls every 100 ms until row "unit-2" is in the tree, clicks its row action
        // link, picks the menu item whose text is the page's bug tracker import label, and then
        // waits until the import dialog's select box shows a text.
        var project = await browser.RunAsync("""
            const done = arguments[0], wait = (ready, then) => ready() ? then() : setTimeout(() => wait(ready, then), 100);
            wait(() => getTestLibraryTreeListInstance().getRowIndexByKey('unit-2') >= 0, () => {
                const tree = getTestLibraryTreeListInstance();
                $(tree.getRowElement(tree.getRowIndexByKey('unit-2'))).find('.test-library-row-action-link').trigger('click');
                $('.dx-menu-item').filter((_, item) => item.textContent === testLibraryText.BugTrackerImport).trigger('dxclick');
                const select = $('#TestLibraryBugTrackerImportProject').dxSelectBox('instance');
                wait(() => select.option('text'), () => done(select.option('text')));
            });
            """);
        // The dialog's select box shows the tracker's project 42 by its path.
        Assert.Equal("sybenix/project42", project.GetString());
    }

    [Fact]
    public async Task QuickCapturePreviewsTheLinesAndAddsThemAsCasesAndUnits()
    {
        string id = await server.CreateExampleProjectAsync("Quick capture");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // The indented line sits under "Invoice", so the preview expects two cases and one unit:
        // "Invoice" becomes the unit, "Pay by invoice" a case in it, and "Pay by card" a case next
        // to it.
        const string lines = "Pay by card\nInvoice\n  Pay by invoice\n";
        async Task<JsonElement> capture(object body) => await (await user.PostAsJsonAsync("/project/test-library/quick-capture", body)).Content.ReadFromJsonAsync<JsonElement>();

        // Preview = true only counts the lines and returns a fingerprint; the check below shows
        // that nothing was added yet.
        JsonElement preview = (await capture(new { ParentUnitId = 2, Mode = "cases", Text = lines, Preview = true })).GetProperty("Result");
        Assert.Equal(2, preview.GetProperty("CaseCount").GetInt32());
        Assert.Equal(1, preview.GetProperty("UnitCount").GetInt32());
        Assert.DoesNotContain("Pay by card", await LibraryTreeTitlesAsync(user));
        // A commit of other lines than the preview's is refused.
        Assert.Equal("StalePreview", (await capture(new { ParentUnitId = 2, Mode = "cases", Text = "Other", Fingerprint = preview.GetProperty("Fingerprint").GetString() }))
            .GetProperty("Result").GetProperty("Error").GetString());
        // Committing the same lines with the preview's fingerprint adds them, while other text
        // with that fingerprint was refused as StalePreview.
        JsonElement added = (await capture(new { ParentUnitId = 2, Mode = "cases", Text = lines, Fingerprint = preview.GetProperty("Fingerprint").GetString() })).GetProperty("Result");

        // Two case IDs come back, one for each case line.
        Assert.Equal(2, added.GetProperty("CaseIds").GetArrayLength());
        // The (?s) flag lets the dot cross lines, so only the order of the three titles in the
        // tree is checked.
        Assert.Matches("(?s)Invoice\n.*Pay by invoice\n.*Pay by card", await LibraryTreeTitlesAsync(user));
        // The receipt's "Start run" plans the new cases and opens the start of a run, whose case tree has exactly them chosen.
        JsonElement run = await (await user.PostAsJsonAsync("/project/test-library/quick-capture/run", new { CaseIds = added.GetProperty("CaseIds") })).Content.ReadFromJsonAsync<JsonElement>();
        using var browser = await HeadlessBrowser.StartAsync();
        // The run endpoint returns the URL of the run start page for the new cases.
        await browser.OpenSignedInAsync(server.BaseAddress, id, run.GetProperty("redirectUrl").GetString()!);
        // The script joins the intelligent titles of the selected leaf rows of the run's case
        // tree.
        var chosen = await browser.RunAsync("""
            const tree = $('#TestCasesTreeList').dxTreeList('instance');
            arguments[0](tree.getSelectedRowKeys('leavesOnly').map(key => tree.getNodeByKey(key).data.TitleIntelligent).join('\n'));
            """);
        // Only the two new cases are chosen, with "Pay by invoice" numbered under the new unit.
        Assert.Equal("1.1.1 – Pay by invoice\n1.2 – Pay by card", chosen.GetString());
    }

    [Fact]
    public async Task ACasePageShowsItsDependenciesAndExternalToolCode()
    {
        string id = await server.CreateExampleProjectAsync("Case sections");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // Dependencies must be enabled for the page's dependency section and endpoints.
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, EnableTestCaseDependencies = true });
        // External tool calling must be enabled for the startup code to be saved and shown.
        await user.PostAsJsonAsync("/project/external-tools/settings", new { EnableExternalToolCallingDuringTestRuns = true });

        // The dependency picker offers the other cases; the one added and the external tool's code saved show on the page in the browser.
        JsonElement candidate = (await user.GetFromJsonAsync<JsonElement>("/project/test-library/case/1/dependency/candidates?query=Wrong")).EnumerateArray().Single();
        // The candidate's Path is the unit that holds it.
        Assert.Equal("Sign-in", candidate.GetProperty("Path").GetString());
        await user.PostAsJsonAsync("/project/test-library/case/dependency/add", new { TestCaseId = 1, DependsOnTestCaseId = candidate.GetProperty("Value").GetInt32() });
        await user.PostAsJsonAsync("/project/test-library/case/external-tool/save", new { TestCaseId = 1, StartupCode = "start notepad.exe" });
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/test-library/case/1");
        // The script polls until the dependency grid has rows, then reports the rows' test case
        // IDs and the startup code text area's value.
        var shown = await browser.RunAsync("""
            const done = arguments[0], grid = $('#TestLibraryDependenciesGrid').dxDataGrid('instance'), code = $('#TestLibraryExternalToolStartupCodeTextArea').dxTextArea('instance');
            const wait = () => grid.getVisibleRows().length ? done(`${grid.getVisibleRows().map(row => row.data.TestCaseId)} ${code.option('value')}`) : setTimeout(wait, 100);
            wait();
            """);
        // "2" is the ID of the case that case 1 now depends on, followed by the saved code.
        Assert.Equal("2 start notepad.exe", shown.GetString());
    }

    [Fact]
    public async Task TheLibraryPageFocusesTheItemOfItsUrlAfterOpeningItsParentsAndLoadsItsStyleSheets()
    {
        string id = await server.CreateExampleProjectAsync("Library focus");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // The page's HTML is kept so its stylesheet links can be requested at the end.
        string page = await user.GetStringAsync("/project/test-library?focusKind=case&focusId=3");
        // In the browser, the loaded tree expands each parent row of the URL's item, then focuses and selects its row.
        using (var browser = await HeadlessBrowser.StartAsync())
        {
            await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/test-library?focusKind=case&focusId=3");
            // The script waits until the tree has a selected row that is loaded, then reports its
            // key, the focused row key, and whether each parent row above the root is expanded.
            var focus = await browser.RunAsync("""
                const done = arguments[0], wait = () => {
                    const tree = getTestLibraryTreeListInstance(), key = tree && tree.getSelectedRowKeys()[0];
                    if (!key || tree.getRowIndexByKey(key) < 0) return setTimeout(wait, 100);
                    const parents = [];
                    for (let node = tree.getNodeByKey(key).parent; node && node.level >= 0; node = node.parent) parents.push(tree.isRowExpanded(node.key));
                    done(`${key} ${tree.option('focusedRowKey')} ${parents}`);
                };
                wait();
                """);
            // Case 3 has one parent row, so a single "true" means that parent was expanded before
            // the row was focused.
            Assert.Equal("case-3 case-3 true", focus.GetString());
        }
        // Every stylesheet link of the page must answer with OK.
        foreach (Match sheet in Regex.Matches(page, "<link rel=\"stylesheet\" href=\"([^\"]+)\""))
            Assert.Equal(HttpStatusCode.OK, (await user.GetAsync(sheet.Groups[1].Value)).StatusCode);
    }

    [Fact]
    public async Task AQuickCasesRowsAreEnteredOnItsPageAndShownAgain()
    {
        string id = await server.CreateExampleProjectAsync("Quick rows");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        // Quick test cases are allowed first, with no default style yet.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });
        // Saving a style with ID 0 creates it and returns its new ID in model.Id.
        int styleId = (await (await user.PostAsJsonAsync("/project/quick-styles/save-style", new { Id = 0, Name = "Checklist" })).Content.ReadFromJsonAsync<JsonElement>())
            .GetProperty("model").GetProperty("Id").GetInt32();
        // One input field named "Step" gives the rows form one column.
        await user.PostAsJsonAsync("/project/quick-styles/save-field", new { StyleId = styleId, IsForInput = true, Name = "Step", FieldMainType = "InputGeneric", FieldType = "TextBoxSingleLine" });
        // The new style becomes the default, so a quick case created next uses it.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = styleId });
        // A quick case is created under unit 2, and the create redirect points to its page.
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library/unit/2", "/project/test-library/create",
            new() { ["ParentUnitId"] = "2", ["ItemKind"] = "quick-case", ["Title"] = "Checkout checks" });
        string casePage = await user.GetStringAsync(created.Headers.Location!.OriginalString);

        // The page's rows form: a column per input field of the style, posted as the form's script posts it.
        Match form = Regex.Match(casePage, "name=\"TestCaseId\" value=\"(\\d+)\"[^>]*>\\s*<input type=\"hidden\" name=\"VariantId\" value=\"(\\d+)\"[\\s\\S]*?<th>Step</th>[\\s\\S]*?data-quick-field=\"(\\d+)\"");
        // The match fails unless the form has the case and variant IDs, the "Step" column header
        // and a field ID.
        Assert.True(form.Success);
        // A row with a null Id is new; its one cell gives the "Step" field its value.
        var saved = await user.PostAsJsonAsync("/project/test-library/case/quick-rows", new
        {
            TestCaseId = int.Parse(form.Groups[1].Value), VariantId = int.Parse(form.Groups[2].Value),
            Rows = new[] { new { Id = (int?)null, Cells = new[] { new { QuickStyleFieldId = int.Parse(form.Groups[3].Value), Value = "Open the cart" } } } }
        });
        Assert.Contains("\"IsSuccess\":true", await saved.Content.ReadAsStringAsync());
        // Shown again, the row has a positive data-quick-row ID and its input keeps the saved
        // value.
        Assert.Matches("<tr data-quick-row=\"[1-9]\\d*\">\\s*<td>\\s*<input type=\"text\" data-quick-field=\"\\d+\" value=\"Open the cart\"",
            await user.GetStringAsync(created.Headers.Location!.OriginalString));
    }
}
