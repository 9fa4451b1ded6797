/*
 * Drives the requirements pages over HTTP as a signed-in project admin, and in a few places
 * through a headless browser, then checks the project's stored state through server.WithProject.
 * SignInAsync creates an example project for each test and signs a client into it. AddAsync posts
 * the create form and reads the new item's ID back from the tree page. SendJsonAsync and
 * PreviewAsync post JSON or multipart bodies through WebServerFixture.SendFormAsync, naming the
 * page the request comes from. The Word import takes three calls in order: a preview with the file
 * returns a token and the file's items, a second preview with the token and the chosen items
 * returns a fingerprint, and only then is the import posted with that fingerprint; the ticket
 * import likewise applies with its preview's fingerprint.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>The requirement detail pages (folder, document, chapter), their Word import and the import of tracker tickets.</summary>
[Collection("WebServer")]
public sealed class RequirementPagesTests(WebServerFixture server)
{
    /// <summary>
    /// Builds a folder, document and chapter chain; a folder can only be made here because
    /// SignInAsync switched folders on for this project.
    /// </summary>
    [Fact]
    public async Task AFolderDocumentAndChapterOpenOnTheirDetailPageWithItsActionsAndExports()
    {
        using HttpClient user = await SignInAsync("RequirementPages", foldersEnabled: true);
        // An item at the top of the tree has the parent kind "root" and the parent ID "0".
        string folder = await AddAsync(user, "folder", "root", "0", "Shop");
        string document = await AddAsync(user, "document", "folder", folder, "Specification");
        string chapter = await AddAsync(user, "chapter", "document", document, "Sign-in");

        // Each kind has its own detail route, and all three must answer 200.
        foreach (var (kind, id) in new[] { ("folder", folder), ("document", document), ("chapter", chapter) })
            Assert.Equal(HttpStatusCode.OK, (await user.GetAsync($"/project/requirements/{kind}/{id}")).StatusCode);

        // A search hit and the AI chat's link lead to the document's page.
        Assert.Contains($"\"Url\":\"/project/requirements/document/{document}\"", await user.GetStringAsync("/project/Search/load-general-list?query=Specification&searchIn=All"));
        // The link builder runs outside a request, so it gets a DefaultHttpContext whose
        // RequestServices is the server's container, which lets the LinkGenerator resolve the
        // folder route.
        var links = new ProjectAiChatLinkBuilder(server.Services.GetRequiredService<LinkGenerator>(),
            new HttpContextAccessor { HttpContext = new DefaultHttpContext { RequestServices = server.Services } });
        Assert.Equal("/project/requirements/folder/" + folder, links.RequirementFolder(int.Parse(folder)));
        // In the browser, the search page keeps its results grid's search text for the next visit.
        using (var browser = await HeadlessBrowser.StartAsync())
        {
            // The same URI is loaded twice: the second load shows whether the grid's search text
            // outlived the first.
            var search = new Uri(server.BaseAddress, "/project/Search/Result?q=Specification");
            // The browser signs into a fresh example project of its own; the text "Shop" need not
            // match any result to be kept.
            await browser.OpenSignedInAsync(server.BaseAddress, await server.CreateExampleProjectAsync("Search state"), search.PathAndQuery);
            // arguments[0] is the script's completion callback; calling it only after 2.5 s gives
            // the page time to store the grid state before the reload.
            await browser.RunAsync("$('#ProjectSearchGeneralResultsGrid').dxDataGrid('instance').option('searchPanel.text', 'Shop'); setTimeout(arguments[0], 2500);");
            await browser.OpenAsync(search);
            // After the reload the script waits another 500 ms so the grid has restored its state
            // before the text is read.
            var kept = await browser.RunAsync("const done = arguments[0]; setTimeout(() => done($('#ProjectSearchGeneralResultsGrid').dxDataGrid('instance').option('searchPanel.text')), 500);");
            Assert.Equal("Shop", kept.GetString());
        }

        string documentPage = "/project/requirements/document/" + document;
        // The page writes its edit fingerprint into a script variable; the regex captures the
        // quoted value, which is empty if the variable is missing.
        string fingerprint = Regex.Match(await user.GetStringAsync(documentPage), "requirementDetailBasicsEditFingerprint = \"([^\"]*)\"").Groups[1].Value;
        var saved = await SendJsonAsync(user, documentPage, "/project/requirements/save",
            new { Id = int.Parse(document), ItemKind = "document", Title = "Shop specification", DescriptionHtml = "<p>All pages</p>", ExpectedEditFingerprint = fingerprint });
        Assert.True(saved.GetProperty("IsSuccess").GetBoolean());
        Assert.Contains("Shop specification", await user.GetStringAsync(documentPage));
        // The same fingerprint again after a successful save no longer matches the changed
        // document, so this save must be refused.
        var stale = await SendJsonAsync(user, documentPage, "/project/requirements/save",
            new { Id = int.Parse(document), ItemKind = "document", Title = "Old", DescriptionHtml = "", ExpectedEditFingerprint = fingerprint });
        Assert.False(stale.GetProperty("IsSuccess").GetBoolean());

        // The report export is an xlsx workbook, which is a zip archive whose cell texts sit in
        // xl/sharedStrings.xml, so the chapter title must appear there.
        using (var report = new ZipArchive(await user.GetStreamAsync(documentPage + "/report-export")))
            Assert.Contains("Sign-in", new StreamReader(report.GetEntry("xl/sharedStrings.xml")!.Open()).ReadToEnd());
        // A docx is also a zip archive, and every zip archive begins with the two bytes "PK".
        Assert.Equal("PK"u8.ToArray(), (await user.GetByteArrayAsync(documentPage + "/word-export?format=docx"))[..2]);

        // Deleting the chapter answers with a non-null TrashEntryId, and afterwards its detail
        // page gives 404.
        var deleted = await SendJsonAsync(user, documentPage, "/project/requirements/delete", new { Id = int.Parse(chapter), ItemKind = "chapter" });
        Assert.NotEqual(JsonValueKind.Null, deleted.GetProperty("TrashEntryId").ValueKind);
        Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync("/project/requirements/chapter/" + chapter)).StatusCode);
    }

    /// <summary>
    /// The Word file comes from exporting a document with two chapters; it is then imported into a
    /// second document that already holds the chapter "Scope".
    /// </summary>
    [Fact]
    public async Task AWordDocumentIsPreviewedAndImportedIntoADocument()
    {
        using HttpClient user = await SignInAsync("RequirementWordImport");
        string source = await AddAsync(user, "document", "root", "0", "Handbook");
        await AddAsync(user, "chapter", "document", source, "Checkout");
        await AddAsync(user, "chapter", "document", source, "Payment");
        byte[] docx = await user.GetByteArrayAsync($"/project/requirements/document/{source}/word-export?format=docx");
        string target = await AddAsync(user, "document", "root", "0", "Imported");
        await AddAsync(user, "chapter", "document", target, "Scope");
        string page = "/project/requirements/document/" + target;

        // The document read and previewed with the choice of its two chapters, as a browser tab does; the import takes only the fingerprint of that preview.
        async Task<object> ReadAndChooseAsync()
        {
            // The first preview sends the file and no token; its answer lists the file's items
            // with their IDs and titles, plus a Token naming that read.
            var preview = await PreviewAsync(user, page, new() { ["ItemKind"] = "document", ["Id"] = target }, docx);
            // Only the items titled Checkout or Payment are chosen, so the document's own entry in
            // the file is left out.
            string[] chapters = preview.GetProperty("Items").EnumerateArray().Where(item => item.GetProperty("Title").GetString() is "Checkout" or "Payment").Select(item => item.GetProperty("Id").GetString()!).ToArray();
            string token = preview.GetProperty("Token").GetString()!;
            // The second preview sends the token instead of the file and the chosen IDs joined by
            // newlines, which PreviewAsync splits back into repeated form fields; its Fingerprint
            // describes the target as this preview saw it.
            string fingerprint = (await PreviewAsync(user, page, new() { ["ItemKind"] = "document", ["Id"] = target, ["Token"] = token, ["SelectedUniques"] = string.Join("\n", chapters) })).GetProperty("Fingerprint").GetString()!;
            return new { Id = int.Parse(target), ItemKind = "document", Token = token, SelectedUniques = chapters, ExistingChapterHandling = "IgnoreExisting", ExpectedFingerprint = fingerprint };
        }
        // Both reads happen before any import, so both carry the fingerprint of the document's
        // state before the import.
        object tab = await ReadAndChooseAsync(), otherTab = await ReadAndChooseAsync();
        // The first import succeeds and answers with the target document's page URL.
        var imported = await SendJsonAsync(user, page, "/project/requirements/word-import", tab);
        Assert.Equal(page, imported.GetProperty("Url").GetString());
        // The other tab's preview no longer matches the document: its import is refused.
        Assert.Equal("TargetChanged", (await SendJsonAsync(user, page, "/project/requirements/word-import", otherTab)).GetProperty("Code").GetString());
        string tree = await user.GetStringAsync("/project/requirements");
        // Checkout now shows twice in the tree: the source document's chapter and its imported
        // copy.
        Assert.Equal(2, Regex.Matches(tree, "/project/requirements/chapter/\\d+\">[^<]*Checkout<").Count);
        // The imported chapters follow the document's chapter, numbered in sequence.
        Assert.Matches("(?s)\">1 &#x2013; Scope<.*\">2 &#x2013; Checkout<.*\">3 &#x2013; Payment<", tree);
    }

    /// <summary>
    /// One chapter is imported once, then the same file is previewed again with two other handlings
    /// to read the counts each would produce.
    /// </summary>
    [Fact]
    public async Task AWordImportOverChaptersImportedBeforeCountsThemAsOverwritten()
    {
        using HttpClient user = await SignInAsync("RequirementWordOverwrite");
        string source = await AddAsync(user, "document", "root", "0", "Handbook");
        await AddAsync(user, "chapter", "document", source, "Checkout");
        byte[] docx = await user.GetByteArrayAsync($"/project/requirements/document/{source}/word-export?format=docx");
        string target = await AddAsync(user, "document", "root", "0", "Imported");
        string page = "/project/requirements/document/" + target;

        // The handling goes into the second preview as well as the import, so the fingerprint
        // matches the handling the import asks for; the preview's "Preview" section holds the
        // counts.
        async Task<(object Import, JsonElement Preview)> ReadAndChooseAsync(string handling)
        {
            var read = await PreviewAsync(user, page, new() { ["ItemKind"] = "document", ["Id"] = target }, docx);
            // Single throws unless exactly one item is titled Checkout.
            string chapter = read.GetProperty("Items").EnumerateArray().Single(item => item.GetProperty("Title").GetString() == "Checkout").GetProperty("Id").GetString()!;
            string token = read.GetProperty("Token").GetString()!;
            var preview = await PreviewAsync(user, page, new() { ["ItemKind"] = "document", ["Id"] = target, ["Token"] = token, ["SelectedUniques"] = chapter, ["ExistingChapterHandling"] = handling });
            return (new { Id = int.Parse(target), ItemKind = "document", Token = token, SelectedUniques = new[] { chapter }, ExistingChapterHandling = handling,
                ExpectedFingerprint = preview.GetProperty("Fingerprint").GetString() }, preview.GetProperty("Preview"));
        }
        // The first import, into a document with no chapters, creates the chapter; its answer is
        // not checked.
        await SendJsonAsync(user, page, "/project/requirements/word-import", (await ReadAndChooseAsync("IgnoreExisting")).Import);

        // The same heading read again finds the chapter it made: overwriting it counts it as overwritten, skipping as skipped.
        var overwrite = (await ReadAndChooseAsync("OverwriteExisting")).Preview;
        // The tuple reads (created, overwritten, skipped): with OverwriteExisting the one chapter
        // counts as overwritten and none is created.
        Assert.Equal((0, 1, 0), (overwrite.GetProperty("ChapterCreateCount").GetInt32(), overwrite.GetProperty("ChapterOverwriteCount").GetInt32(), overwrite.GetProperty("ChapterSkipCount").GetInt32()));
        var skip = (await ReadAndChooseAsync("SkipExisting")).Preview;
        Assert.Equal((0, 0, 1), (skip.GetProperty("ChapterCreateCount").GetInt32(), skip.GetProperty("ChapterOverwriteCount").GetInt32(), skip.GetProperty("ChapterSkipCount").GetInt32()));
    }

    /// <summary>
    /// A chapter whose description holds an inline image placeholder is turned into a test case,
    /// and the image file must follow into the new case's folder.
    /// </summary>
    [Fact]
    public async Task AChapterCreatesCasesThroughItsDialog()
    {
        string id = await server.CreateExampleProjectAsync("RequirementDialogs");
        using HttpClient user = await server.SignInProjectAsync(id);
        string document = await AddAsync(user, "document", "root", "0", "Manual");
        string chapter = await AddAsync(user, "chapter", "document", document, "Login");
        // A GUID file name keeps the image from clashing with any file already in the folder.
        string page = "/project/requirements/chapter/" + chapter, file = Guid.NewGuid() + ".png";
        // The chapter's description shows an image of its folder.
        string folder = server.WithProject(id, project => project.RequirementsManager.GetChapterByID(int.Parse(chapter)).HtmlEditorInlineImagesFolderPath.FullName);
        Directory.CreateDirectory(folder);
        // A few bytes are enough, since the test checks only that the file reaches the case's
        // folder.
        File.WriteAllBytes(Path.Combine(folder, file), [0x89, 0x50, 0x4E, 0x47]);
        // The description refers to the image by the placeholder host and the file name; this save
        // sends no fingerprint and its answer is not checked.
        await SendJsonAsync(user, page, "/project/requirements/save", new { Id = int.Parse(chapter), ItemKind = "chapter", Title = "Login",
            DescriptionHtml = $"<img src=\"http://pseudo-image-folder-path/{file}\">" });

        // The create dialog's request, as its script sends it.
        var created = await SendJsonAsync(user, page, "/project/requirements/create-test-cases",
            new { ItemId = int.Parse(chapter), ItemKind = "chapter", DestinationTestUnitIds = new[] { 2 }, KeepTreeStructure = false });
        Assert.Equal(1, created.GetProperty("CreatedCount").GetInt32());
        string details = created.GetProperty("DetailsUrl").GetString()!;
        // The chapter page then links to the new case's details.
        Assert.Contains(details, await user.GetStringAsync(page));
        // The new case keeps the placeholder, and its own image folder holds the image.
        var (text, caseFolder) = server.WithProject(id, project =>
        {
            // The case ID is the last segment of DetailsUrl, so "…/17" yields 17.
            var testCase = project.TestCaseManager.GetTestCaseByID(int.Parse(details[(details.LastIndexOf('/') + 1)..]));
            // KeepPlaceHolders reads the raw description without turning the placeholders into
            // session links.
            return (testCase.GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.KeepPlaceHolders), testCase.HtmlEditorInlineImagesFolderPath.FullName);
        });
        // The copied image may carry a new file name, so the name is taken from the case's
        // description and looked up in the case's own folder.
        string copied = Regex.Match(text, "src=\"http://pseudo-image-folder-path/([^\"]+)\"").Groups[1].Value;
        Assert.True(File.Exists(Path.Combine(caseFolder, copied)));
    }

    /// <summary>
    /// An in-process tracker serves a GitLab-style API under "gitlab/"; two issues are created in
    /// it before the project connects.
    /// </summary>
    [Fact]
    public async Task TicketsOfTheTrackerBecomeChaptersOfADocumentAndAChapterLinksAnIssue()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        using (var http = new HttpClient())
            foreach (string title in new[] { "Checkout fails", "Login is slow" })
                (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title, description = "Seen in production" })).EnsureSuccessStatusCode();
        using HttpClient user = await SignInAsync("RequirementTickets");
        await WebServerFixture.ConnectGitLabAsync(user, url);
        string document = await AddAsync(user, "document", "root", "0", "Tickets");
        // The document page offers the ticket import for that document.
        Assert.Contains($"ticket-import?documentId={document}", await user.GetStringAsync("/project/requirements/document/" + document));
        string page = "/project/requirements/ticket-import?documentId=" + document;
        Assert.Contains("GitLab", await user.GetStringAsync(page));

        // The search text matches one of the two issues, and its single row is marked "new",
        // meaning it would be created.
        var preview = await SendJsonAsync(user, page, "/project/requirements/ticket-import/preview", new { DocumentId = int.Parse(document), SearchText = "Checkout" });
        Assert.Equal("new", Assert.Single(preview.GetProperty("Rows").EnumerateArray()).GetProperty("Change").GetString());
        // Applying with the preview's fingerprint creates exactly that one chapter.
        var applied = await SendJsonAsync(user, page, "/project/requirements/ticket-import/apply",
            new { DocumentId = int.Parse(document), SearchText = "Checkout", Fingerprint = preview.GetProperty("Fingerprint").GetString() });
        Assert.Equal(1, applied.GetProperty("Created").GetInt32());
        // The new chapter's ID is taken from its link in the tree, matched by the issue's title.
        string chapter = Regex.Match(await user.GetStringAsync("/project/requirements"), "/project/requirements/chapter/(\\d+)\">[^<]*Checkout fails<").Groups[1].Value;

        // The chapter's bug-tracker section finds the other issue by its ID and links it.
        string chapterPage = "/project/requirements/chapter/" + chapter;
        // Mode "ids" searches by issue ID; the test expects ID 2 to be the second issue posted.
        var found = await SendJsonAsync(user, chapterPage, $"/project/requirements/chapter/{chapter}/bugtracker/issues/search", new { Mode = "ids", Query = "2" });
        var issue = Assert.Single(found.GetProperty("Issues").EnumerateArray());
        Assert.Equal("Login is slow", issue.GetProperty("Summary").GetString());
        // The issue element from the search is sent back unchanged as the link request's item.
        var linked = await SendJsonAsync(user, chapterPage, $"/project/requirements/chapter/{chapter}/bugtracker/issues/link", new { Issues = new[] { issue } });
        Assert.True(linked.GetProperty("IsSuccess").GetBoolean());
        // After linking, the chapter has exactly one bug tracker item.
        Assert.Single(linked.GetProperty("BugTrackerItems").EnumerateArray());
    }

    /// <summary>
    /// The issue's description has a CRLF line break, which must survive the import into the
    /// chapter's HTML.
    /// </summary>
    [Fact]
    public async Task AnImportedTicketKeepsTheLineBreaksOfItsDescription()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        using (var http = new HttpClient())
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title = "Checkout fails", description = "Seen in production\r\nOn the last step" })).EnsureSuccessStatusCode();
        string id = await server.CreateExampleProjectAsync("RequirementTicketLines");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await WebServerFixture.ConnectGitLabAsync(user, url);
        string document = await AddAsync(user, "document", "root", "0", "Tickets");
        string page = "/project/requirements/ticket-import?documentId=" + document;
        var preview = await SendJsonAsync(user, page, "/project/requirements/ticket-import/preview", new { DocumentId = int.Parse(document), SearchText = "Checkout" });
        await SendJsonAsync(user, page, "/project/requirements/ticket-import/apply",
            new { DocumentId = int.Parse(document), SearchText = "Checkout", Fingerprint = preview.GetProperty("Fingerprint").GetString() });
        string chapter = Regex.Match(await user.GetStringAsync("/project/requirements"), "/project/requirements/chapter/(\\d+)\">[^<]*Checkout fails<").Groups[1].Value;
        // Each line of the ticket's description stays a line of the chapter's text.
        string stored = server.WithProject(id, project => project.RequirementsManager.GetChapterByID(int.Parse(chapter)).DescriptionRaw);
        // The pattern accepts <br>, <br/> and <br /> between the two lines.
        Assert.Matches("Seen in production<br\\s*/?>On the last step", stored);
    }

    /// <summary>
    /// Stores an image placeholder in a chapter's description, then checks in a browser that the
    /// editor shows the image before and after a save from the page.
    /// </summary>
    [Fact]
    public async Task AnImageInAChaptersDescriptionShowsInItsEditorAndStaysThroughAnEditAndSave()
    {
        string id = await server.CreateExampleProjectAsync("Chapter image");
        using HttpClient user = await server.SignInProjectAsync(id);
        string document = await AddAsync(user, "document", "root", "0", "Manual");
        string chapter = await AddAsync(user, "chapter", "document", document, "Login");
        string page = "/project/requirements/chapter/" + chapter, file = Guid.NewGuid() + ".png";
        string folder = server.WithProject(id, project => project.RequirementsManager.GetChapterByID(int.Parse(chapter)).HtmlEditorInlineImagesFolderPath.FullName);
        Directory.CreateDirectory(folder);
        // A 1×1 PNG, as the HTML editor stores it: a file of the chapter's image folder, named by the placeholder.
        File.WriteAllBytes(Path.Combine(folder, file), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        // The save below needs the page's current edit fingerprint.
        string fingerprint = Regex.Match(await user.GetStringAsync(page), "requirementDetailBasicsEditFingerprint = \"([^\"]*)\"").Groups[1].Value;
        await SendJsonAsync(user, page, "/project/requirements/save", new { Id = int.Parse(chapter), ItemKind = "chapter", Title = "Login",
            DescriptionHtml = $"<p>The form</p><img src=\"http://pseudo-image-folder-path/{file}\">", ExpectedEditFingerprint = fingerprint });

        // In the browser, the editor shows the image; the title edited and saved with the page's button, the image is still there.
        using var browser = await HeadlessBrowser.StartAsync();
        // The browser signs in by script: it copies the login form that has a ProjectId field,
        // fills project, user admin and an empty password, and posts it with fetch, so the session
        // cookie lands in the browser.
        await browser.OpenAsync(new Uri(server.BaseAddress, "/project/account/login"));
        await browser.RunAsync("""
            const [projectId, done] = arguments, form = document.querySelector('form:has([name=ProjectId])'), data = new FormData(form);
            data.set('ProjectId', projectId); data.set('UserName', 'admin'); data.set('Password', '');
            fetch(form.action, { method: 'POST', body: data }).then(answer => done(answer.status));
            """, id);
        // The script polls every 100 ms until the editor's image has finished loading and returns
        // its naturalWidth; 1 means the 1×1 picture actually loaded.
        const string image = """
            const done = arguments[arguments.length - 1], shown = () => {
                const image = document.querySelector('#RequirementDetailDescriptionEditor img');
                if (image?.complete) done(image.naturalWidth); else setTimeout(shown, 100);
            };
            shown();
            """;
        await browser.OpenAsync(new Uri(server.BaseAddress, page));
        Assert.Equal(1, (await browser.RunAsync(image)).GetInt32());
        // The title is changed through the text box widget and the page's save handler is called;
        // its promise settles the script with true or false.
        Assert.True((await browser.RunAsync("""
            const done = arguments[0];
            $('#RequirementDetailTitleTextBox').dxTextBox('instance').option('value', 'Login form');
            RequirementDetailSaveButton_Click().then(() => done(true), () => done(false));
            """)).GetBoolean());
        // The page is reloaded so the image check runs on the saved state, not on the editor's
        // memory.
        await browser.OpenAsync(new Uri(server.BaseAddress, page));
        Assert.Equal(1, (await browser.RunAsync(image)).GetInt32());
        // The saved text keeps the placeholder, not the session's link.
        string stored = server.WithProject(id, project => project.RequirementsManager.GetChapterByID(int.Parse(chapter)).GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.KeepPlaceHolders));
        Assert.Contains($"src=\"http://pseudo-image-folder-path/{file}\"", stored);
    }

    /// <summary>
    /// Creates an example project under the given name and signs a fresh client in as its admin.
    /// </summary>
    async Task<HttpClient> SignInAsync(string name, bool foldersEnabled = false)
    {
        string id = await server.CreateExampleProjectAsync(name);
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        if (foldersEnabled)
        {
            // When folders are wanted, the whole settings model is fetched, the one flag set and
            // the model posted back, so the other settings keep their loaded values.
            var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
            ui["ReqFoldersEnabled"] = true;
            await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        }
        return user;
    }

    /// <summary>Adds an item with the requirements page's form; the answer is its ID, read from the page's tree.</summary>
    internal static async Task<string> AddAsync(HttpClient user, string kind, string parentKind, string parentId, string title)
    {
        // Posts the requirements page's create form with kind, parent and title; no answer is read
        // from it.
        await WebServerFixture.PostFormAsync(user, "/project/requirements", "/project/requirements/create",
            new() { ["ItemKind"] = kind, ["ParentItemKind"] = parentKind, ["ParentId"] = parentId, ["Title"] = title });
        // The title is part of the pattern, and Last takes the final matching link in the tree's
        // order when several items share a title.
        return Regex.Matches(await user.GetStringAsync("/project/requirements"), $"/project/requirements/{kind}/(\\d+)\">[^<]*{title}<").Last().Groups[1].Value;
    }

    /// <summary>
    /// Posts the body as JSON through SendFormAsync with the given page as origin, and parses the
    /// answer as JSON whatever its status.
    /// </summary>
    static async Task<JsonElement> SendJsonAsync(HttpClient user, string page, string path, object body) =>
        await (await WebServerFixture.SendFormAsync(user, page, new(HttpMethod.Post, path) { Content = JsonContent.Create(body) })).Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// Builds a multipart preview request for the Word import; the answer is parsed as JSON.
    /// </summary>
    static async Task<JsonElement> PreviewAsync(HttpClient user, string page, Dictionary<string, string> fields, byte[]? file = null)
    {
        var content = new MultipartFormDataContent();
        // Each value is split on '\n' and every piece becomes its own part under the same name, so
        // a list is sent as a repeated field.
        foreach (var (name, value) in fields) foreach (string part in value.Split('\n')) content.Add(new StringContent(part), name);
        // When given, the Word file goes in the "file" part under the name Handbook.docx.
        if (file != null) content.Add(new ByteArrayContent(file), "file", "Handbook.docx");
        var answer = await WebServerFixture.SendFormAsync(user, page, new(HttpMethod.Post, "/project/requirements/word-import/preview") { Content = content });
        return await answer.Content.ReadFromJsonAsync<JsonElement>();
    }
}
