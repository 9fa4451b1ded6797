/*
 * Uses the project's settings pages as their forms and scripts post, each test on a fresh example
 * project signed in as admin. Field scrapes a named input's value from a page, which supplies
 * antiforgery tokens, request IDs and revisions to later posts. A shared helper adds a second user
 * to the review group and points the project's mail at a loopback TCP listener, from which
 * AdminPagesTests.ReceiveMailAsync reads the sent message. Cases cover the CSV library import
 * through upload, source, preview, commit and receipt, the own password, notification channels and
 * preferences, reviews and their mail texts, impact rules, trash restores and the wording of
 * settings values.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The project's library import, own password, settings pages and trash, used as their forms post.
/// </summary>
[Collection("WebServer")]
public sealed class SettingsPagesTests(WebServerFixture server)
{
    async Task<HttpClient> SignInAsync(string name)
    {
        string id = await server.CreateExampleProjectAsync(name);
        var user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        return user;
    }

    /// <summary>
    /// The name must come first and the value after it, with at most a hidden type attribute
    /// between; the first match wins, and an empty string is returned when there is none.
    /// </summary>
    static string Field(string page, string name) => Regex.Match(page, $"name=\"{name}\"(?: type=\"hidden\")? value=\"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public async Task ACsvOfTestCasesIsImportedIntoTheLibraryFromItsPreview()
    {
        using HttpClient user = await SignInAsync("Vendor import");
        // The upload form needs the page's antiforgery token.
        string token = Field(await user.GetStringAsync("/project/vendor-imports"), "__RequestVerificationToken");
        // The upload targets unit 2 with a one-row CSV whose header names ID, name, folder path
        // and steps.
        using var upload = new MultipartFormDataContent
        {
            { new StringContent("2"), "TargetUnitId" },
            { new StringContent(token), "__RequestVerificationToken" },
            { new ByteArrayContent("ExternalId,Name,FolderPath,Steps\nT-1,Pay by card,Payment,Pay with a card\n"u8.ToArray()), "Workbook", "cases.csv" },
        };
        // The answer page must recognise the file as a table of test cases.
        string source = await (await user.PostAsync("/project/vendor-imports/upload", upload)).Content.ReadAsStringAsync();
        Assert.Contains("Table of test cases (CSV or workbook)", source);

        // The source step sends the upload's token, the neutral provider and a source key, and
        // answers with the preview page.
        var preview = await WebServerFixture.PostFormAsync(user, "/project/vendor-imports", "/project/vendor-imports/source",
            new() { ["UploadToken"] = Field(source, "UploadToken"), ["Provider"] = "neutral", ["SourceKey"] = "Shop tool" });
        string previewPage = await preview.Content.ReadAsStringAsync();
        // The preview marks the one row as New.
        Assert.Contains("<td>Pay by card</td><td>New</td>", previewPage);
        // The preview's form posts its token with the mapping it was made with.
        var committed = await WebServerFixture.PostFormAsync(user, "/project/vendor-imports", "/project/vendor-imports/commit",
            Regex.Matches(previewPage, "name=\"(token|mapping\\[\\w+\\])\" value=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value));
        // The commit redirects to the job's page, which is then polled.
        string job = committed.Headers.Location!.OriginalString;
        // Polls at most 600 times, 100 ms apart (about a minute), until the job page shows
        // Completed.
        for (int i = 0; i < 600 && !(await user.GetStringAsync(job)).Contains("Completed"); i++) await Task.Delay(100);
        // The job's receipt names its sheet, columns and states in words.
        var receipt = await WebServerFixture.PostFormAsync(user, job, job + "/receipt", new());
        using (var workbook = new ClosedXML.Excel.XLWorkbook(await receipt.Content.ReadAsStreamAsync()))
        {
            var cases = workbook.Worksheet("Imported cases");
            // Row 1 holds the column titles and row 2 the imported case, whose state is written as
            // the word Created.
            Assert.Equal("Test case ID", cases.Cell(1, 4).GetString());
            Assert.Equal("Created", cases.Cell(2, 3).GetString());
        }

        // The imported sub-unit stands before the unit's cases, which are numbered after it.
        string library = await TestLibraryPageTests.LibraryTreeTitlesAsync(user);
        // The CSV's folder path Payment became sub-unit 2.1 of unit 2, its case 2.1.1, and the
        // unit's existing cases follow it, one of them now 2.3.
        Assert.Contains("2.1 – Payment", library);
        Assert.Contains("2.1.1 – Pay by card", library);
        Assert.Contains("2.3 – Remove an article", library);
    }

    [Fact]
    public async Task TheSignedInUserChangesTheirOwnPasswordAndSignsInWithIt()
    {
        string id = await server.CreateExampleProjectAsync("Own password");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The personal settings page links to the password change with a URL-encoded returnUrl
        // back to itself.
        Assert.Contains("href=\"/project/account/change-password?returnUrl=%2Fproject%2Fpersonal-settings\"", await user.GetStringAsync("/project/personal-settings"));

        // Only the new password is posted, and the page answers with its confirmation.
        var changed = await WebServerFixture.PostFormAsync(user, "/project/account/change-password", "/project/account/change-password",
            new() { ["NewPassword"] = "Project-password-1" });
        Assert.Contains("Your password was changed.", await changed.Content.ReadAsStringAsync());

        using HttpClient again = server.CreateClient();
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.SignInProjectAsync(again, id, "admin", "Project-password-1")).StatusCode);
    }

    [Fact]
    public async Task ANotificationChannelIsCreatedOnItsFormAndListed()
    {
        using HttpClient user = await SignInAsync("Channels");
        string form = await user.GetStringAsync("/project/notification-channels/new");
        // The channel is posted as a plain form with the token and RequestId from the new-channel
        // form and revision 0 for a new channel.
        var saved = await user.PostAsync("/project/notification-channels/new", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = Field(form, "__RequestVerificationToken"), ["RequestId"] = Field(form, "RequestId"), ["Revision"] = "0",
            ["Name"] = "Team chat", ["Kind"] = "slack", ["Events"] = "run_completed", ["Address"] = "https://127.0.0.1/hook",
        }));
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);

        string list = await user.GetStringAsync("/project/notification-channels");
        Assert.Contains("Team chat</a>", list);
        // The list names the event key run_completed in words.
        Assert.Contains("<td>A test run was completed</td>", list);
    }

    [Fact]
    public async Task QuickTestsAreSwitchedOnOnTheirPage()
    {
        using HttpClient user = await SignInAsync("Quick tests");
        Assert.Contains("Quick test cases are switched off for this project.", await user.GetStringAsync("/project/quick-tests"));

        // The switch is saved as JSON, and the page then shows its box checked.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });

        Assert.Contains("name=\"AllowQuickTestCases\" checked=\"checked\"", await user.GetStringAsync("/project/quick-tests"));
    }

    [Fact]
    public async Task AStartedReviewIsListedAndApprovedOnTheReviewsPage()
    {
        using HttpClient user = await SignInAsync("Reviews");
        // Review is switched on with group 1 as the default reviewers and no minimum comment
        // length.
        await user.PostAsJsonAsync("/project/review-settings/save", new { EnableReview = true, DefaultReviewUserGroupId = 1, ReviewCommentMinCharacters = 0 });
        Assert.Contains("action=\"/project/reviews/perform\"", await user.GetStringAsync("/project/reviews"));

        // Starting a review of test case 1 puts it on the list; its first row is that case.
        await user.PostAsJsonAsync("/project/reviews/start", new { ObjectTableName = "TestCases", ObjectId = 1 });
        var item = (await user.GetFromJsonAsync<JsonElement>("/project/reviews/load-list")).GetProperty("data")[0];
        Assert.Contains("Valid password", item.GetProperty("Name").GetString());
        // The preview renders the case's main-summary template.
        var preview = await user.GetFromJsonAsync<JsonElement>("/project/reviews/preview?objectId=1&objectTableName=TestCases");
        Assert.Contains("Valid password</h1>", preview.GetProperty("html").GetString());
        // The perform call repeats the row's revision fingerprint; after approval no item is left
        // to review.
        var performed = await user.PostAsJsonAsync("/project/reviews/perform", new
        {
            ObjectTableName = "TestCases", ObjectId = 1, TargetState = "ReadyToTest", Comment = "Right",
            ExpectedRevisionFingerprint = item.GetProperty("ExpectedRevisionFingerprint").GetString(),
        });

        Assert.Equal(0, (await performed.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("countItemsToReview").GetInt32());
    }

    /// <summary>
    /// The review settings page holds its state-change mail texts as rows of its form (from and to state, subject,
    /// content), with an empty row to add one; the form posts the rows as they stand, a deleted row left out.
    /// </summary>
    [Fact]
    public async Task AReviewMailTextIsAddedChangedAndDeletedOnTheReviewSettingsPage()
    {
        string id = await server.CreateExampleProjectAsync("Review mail texts");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        const string page = "/project/review-settings";
        // Posts the review settings with one mail text row per subject and returns the reloaded
        // page; the rows posted replace the stored ones.
        async Task<string> SaveAsync(params string[] subjects)
        {
            await user.PostAsJsonAsync(page + "/save", new
            {
                EnableReview = true, DefaultReviewUserGroupId = 1,
                EmailTexts = subjects.Select(subject => new { FromState = "Editing", ToState = "ForReview", Subject = subject, Content = "A case waits for you." }),
            });
            return await user.GetStringAsync(page);
        }

        string added = await SaveAsync("Please review");
        Assert.Contains("data-field=\"Subject\" value=\"Please review\"", added);
        Assert.Contains("<option value=\"ForReview\" selected=\"selected\">", added);
        // A second save with a changed subject replaces the first text.
        Assert.Contains("data-field=\"Subject\" value=\"Please review the case\"", await SaveAsync("Please review the case"));
        // In the browser, the page's script posts the empty row once its content is filled in (its textarea counts as a
        // value), and shows the server's refusal of a text without a subject.
        using (var browser = await HeadlessBrowser.StartAsync())
        {
            await browser.OpenSignedInAsync(server.BaseAddress, id, page);
            // The script fills only the empty row's content, watches the form's output element,
            // and submits; the server's refusal text is what the observer reports.
            var refused = await browser.RunAsync("""
                const done = arguments[0], output = document.querySelector('form[data-json-body] output');
                document.querySelector('[data-item]:last-child textarea').value = 'A case waits for you.';
                new MutationObserver(() => done(output.textContent)).observe(output, { childList: true });
                output.form.requestSubmit();
                """);
            Assert.Contains("The review email text subject is required", refused.GetString());
        }
        // The refused submit left the stored text unchanged.
        Assert.Contains("value=\"Please review the case\"", await user.GetStringAsync(page));
        // Saving with no rows deletes the text, so neither subject, both containing "Please
        // review", remains.
        Assert.DoesNotContain("Please review", await SaveAsync());
    }

    /// <summary>
    /// A comment mention and a reply each show once on the notification pages, and a mention follows the mention's
    /// preference.
    /// </summary>
    [Fact]
    public async Task ACommentMentionFollowsTheMentionsPreference()
    {
        // No mail is awaited here, so the listener is stopped at once.
        var (id, user, smtp) = await ReviewGroupWithRitaAsync("Mentions");
        smtp.Stop();
        using HttpClient rita = server.CreateClient();
        await WebServerFixture.SignInProjectAsync(rita, id, "rita", "Rita-password-1");
        var users = await user.GetFromJsonAsync<JsonElement>("/project/users/load");
        // The second user's ID is needed for the comment's mention list.
        int ritaId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "rita").GetProperty("Id").GetInt32();
        const string page = "/project/notifications/preferences";
        string preferences = await rita.GetStringAsync(page);
        // The reply kind must be listed once on the preferences page.
        Assert.Single(Regex.Matches(preferences, "Your comment was answered"));
        int Mentions(string text) => Regex.Matches(text, "You were mentioned in a comment").Count;
        Assert.Equal(1, Mentions(preferences));
        Assert.Equal(1, Mentions(await rita.GetStringAsync("/project/notifications")));
        async Task MentionWithPreferenceAsync(string channels)
        {
            // Each row's label and select name become a form field: the mention row gets the given
            // channel value, every other row "1".
            var fields = Regex.Matches(preferences, "<td>([^<]*)</td>\\s*<td>\\s*<select name=\"(channels\\[\\w+\\])\">")
                .ToDictionary(match => match.Groups[2].Value, match => match.Groups[1].Value == "You were mentioned in a comment" ? channels : "1");
            Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(rita, page, page, fields)).StatusCode);
            // A comment on test case 1 mentions the second user by name in its text and by ID in
            // MentionUserIds.
            var comment = new HttpRequestMessage(HttpMethod.Post, "/project/comments/add")
            {
                Content = JsonContent.Create(new { Kind = "test-case", Id = 1, CommentId = Guid.NewGuid(), Markdown = "@rita please look", MentionUserIds = new[] { ritaId } })
            };
            Assert.Equal(HttpStatusCode.OK, (await WebServerFixture.SendFormAsync(user, "/project/notifications", comment)).StatusCode);
        }

        // With "0" chosen the mention count on the notifications page stays 1; with "1" the next
        // mention raises it to 2.
        await MentionWithPreferenceAsync("0");
        Assert.Equal(1, Mentions(await rita.GetStringAsync("/project/notifications")));
        await MentionWithPreferenceAsync("1");
        Assert.Equal(2, Mentions(await rita.GetStringAsync("/project/notifications")));
    }

    /// <summary>
    /// A project whose review group holds rita (rita@example.test) beside its admin, and whose mail goes to a loopback
    /// SMTP listener.
    /// </summary>
    async Task<(string Id, HttpClient User, TcpListener Smtp)> ReviewGroupWithRitaAsync(string name)
    {
        string id = await server.CreateExampleProjectAsync(name);
        // The second user is added in the project's folder on disk, then found by name in the user
        // list.
        server.AddProjectUser(Path.Combine(server.Projects.FullName, name), "rita", "Rita-password-1");
        HttpClient user = await server.SignInProjectAsync(id);
        var users = await user.GetFromJsonAsync<JsonElement>("/project/users/load");
        int ritaId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "rita").GetProperty("Id").GetInt32();
        // The user gets an e-mail address and group 1, the group the review tests use as
        // reviewers.
        await user.PostAsJsonAsync("/project/users/update-basics", new { Id = ritaId, SamName = "rita", Name = "rita", EMail = "rita@example.test", IsActive = true, UserGroupIds = new[] { 1 } });
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for the
        // mail settings.
        var smtp = new TcpListener(IPAddress.Loopback, 0);
        smtp.Start();
        await user.PostAsJsonAsync("/project/mail-settings/save", new
        {
            EMailDefaultSenderAddress = "sybenix@example.test", SmtpServer = "127.0.0.1", SmtpPort = ((IPEndPoint)smtp.LocalEndpoint).Port, SmtpPasswordMode = "keep",
            WebAccessBaseUrl = "http://127.0.0.1/",
        });
        return (id, user, smtp);
    }

    /// <summary>
    /// A started review's mail (the review settings' text for Editing to For review) reaches the review group's other
    /// member through the project's SMTP server, here a loopback listener.
    /// </summary>
    [Fact]
    public async Task AStartedReviewMailsTheReviewGroup()
    {
        var (_, user, smtp) = await ReviewGroupWithRitaAsync("Review mail");
        // Receiving starts before the review is started, so the message cannot be sent before
        // anyone listens.
        var mail = AdminPagesTests.ReceiveMailAsync(smtp);
        await user.PostAsJsonAsync("/project/review-settings/save", new
        {
            EnableReview = true, DefaultReviewUserGroupId = 1, ReviewCommentMinCharacters = 0,
            EmailTexts = new[] { new { FromState = "Editing", ToState = "ForReview", Subject = "Please review", Content = "A case waits for you." } },
        });
        await user.PostAsJsonAsync("/project/reviews/start", new { ObjectTableName = "TestCases", ObjectId = 1 });

        // WaitAsync throws if no message arrives within 30 seconds.
        var message = await mail.WaitAsync(TimeSpan.FromSeconds(30));
        smtp.Stop();
        Assert.Contains("rita@example.test", message.To.Mailboxes.Select(mailbox => mailbox.Address));
        Assert.Equal("Please review", message.Subject);
    }

    /// <summary>
    /// A reviewer who chose e-mail on the notification preferences (whose rows read as the kinds' texts) gets the review
    /// request's notification mail, with no review mail text set.
    /// </summary>
    [Fact]
    public async Task AReviewerWhoChoseEMailGetsTheReviewRequestsNotificationMail()
    {
        var (id, user, smtp) = await ReviewGroupWithRitaAsync("Review notice");
        using HttpClient rita = server.CreateClient();
        await WebServerFixture.SignInProjectAsync(rita, id, "rita", "Rita-password-1");
        const string page = "/project/notifications/preferences";
        string preferences = await rita.GetStringAsync(page);
        Assert.Contains("<td>A review was requested from you</td>", preferences);
        // Each kind's last choice: in the project and by e-mail (for a reminder, in the project).
        await WebServerFixture.PostFormAsync(rita, page, page, Regex.Matches(preferences, "name=\"(channels\\[\\w+\\])\">(?:\\s*<option value=\"(\\d+)\"[^>]*>[^<]*</option>)+")
            .ToDictionary(match => match.Groups[1].Value, match => match.Groups[2].Value));
        var mail = AdminPagesTests.ReceiveMailAsync(smtp);
        // Review is enabled without any mail text, so the mail can only come from the notification
        // preference.
        await user.PostAsJsonAsync("/project/review-settings/save", new { EnableReview = true, DefaultReviewUserGroupId = 1 });
        await user.PostAsJsonAsync("/project/reviews/start", new { ObjectTableName = "TestCases", ObjectId = 1 });

        var message = await mail.WaitAsync(TimeSpan.FromSeconds(30));
        smtp.Stop();
        // The admin gets no mail: the single recipient is the second user.
        Assert.Equal("rita@example.test", message.To.Mailboxes.Single().Address);
        Assert.Equal("A review was requested from you", message.Subject);
    }

    [Fact]
    public async Task AnImpactRuleIsSavedFromItsEditorAndListed()
    {
        using HttpClient user = await SignInAsync("Change intelligence");
        const string page = "/project/settings/change-intelligence";
        // Guid.Empty as editManifest opens the editor for a new rule, whose Revision field the
        // save must repeat.
        string editor = await user.GetStringAsync(page + "?editManifest=" + Guid.Empty);
        var saved = await WebServerFixture.PostFormAsync(user, page, page + "/manifest/save", new()
        {
            ["Id"] = Guid.Empty.ToString(), ["Revision"] = Field(editor, "Revision"), ["Title"] = "Checkout service", ["SourceSystem"] = "Git", ["ExternalId"] = "CHK-1",
            ["ChangedUtc"] = "2026-01-02T10:00", ["Status"] = "3", ["ChangedPathsText"] = "src/checkout/Pay.cs",
        });
        // A redirect means the rule was saved; the list then shows its title.
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);

        Assert.Contains("<td>Checkout service</td>", await user.GetStringAsync(page));
    }

    [Fact]
    public async Task ADeletedTestCaseIsRestoredFromTheTrashUnderItsOwnTitle()
    {
        string id = await server.CreateExampleProjectAsync("Trash");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library", "/project/test-library/create",
            new() { ["ItemKind"] = "case", ["ParentUnitId"] = "1", ["Title"] = "Locked account" });
        // The create form redirects to the new case, whose ID is the last segment of the Location.
        int caseId = int.Parse(created.Headers.Location!.OriginalString.Split('/').Last());
        // No project page deletes a test case yet: the library's own structure service moves it into the trash.
        server.WithProject(id, project => new TestLibraryStructureService().DeleteTestCase(project,
            project.UserManager.GetAllUsers().First(admin => admin.SamName == "admin"), project.TestCaseManager.GetTestCaseByID(caseId)));

        // Field takes the first id field on the trash page, the only entry in this fresh project.
        var restored = await WebServerFixture.PostFormAsync(user, "/project/trash", "/project/trash/restore",
            new() { ["id"] = Field(await user.GetStringAsync("/project/trash"), "id") });
        Assert.Equal(HttpStatusCode.Redirect, restored.StatusCode);

        // The quotes around the title are HTML-encoded on the page.
        Assert.Contains("&quot;Locked account&quot; was restored.", await user.GetStringAsync("/project/trash"));
        Assert.Contains("Locked account", await TestLibraryPageTests.LibraryTreeTitlesAsync(user));
    }

    [Fact]
    public async Task ADeletedTestRunIsRestoredFromTheTrashWithItsResults()
    {
        using HttpClient user = await SignInAsync("Run trash");
        // The delete answers JSON whose Result is true, compared here without regard to case.
        var deleted = await WebServerFixture.PostFormAsync(user, "/project/performed-tests", "/project/TestRun/Delete/1", new() { ["id"] = "1" });
        Assert.Contains("\"Result\":true", await deleted.Content.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);

        var restored = await WebServerFixture.PostFormAsync(user, "/project/trash", "/project/trash/restore",
            new() { ["id"] = Field(await user.GetStringAsync("/project/trash"), "id") });
        Assert.Equal(HttpStatusCode.Redirect, restored.StatusCode);

        Assert.Contains("&quot;Regression run 1&quot; was restored.", await user.GetStringAsync("/project/trash"));
        // The restored run's details page shows its tested count of 2, so its results came back
        // with it.
        Assert.Contains("class=\"tested-count\">2<", await user.GetStringAsync("/project/TestRun/details/1"));
    }

    [Fact]
    public async Task SettingsPagesNameTheirValuesInWords()
    {
        using HttpClient user = await SignInAsync("Values in words");
        // The dashboard settings show their option labels in words and not the enum name
        // ExecutablesInPlan.
        string dashboard = await user.GetStringAsync("/project/dashboard-settings");
        Assert.Contains("Show simple dashboard", dashboard);
        Assert.DoesNotContain("ExecutablesInPlan", dashboard);
        Assert.Contains("Test manager", await user.GetStringAsync("/project/ai-access"));
        using HttpClient admin = server.CreateClient();
        // The SMTP page belongs to the admin area and needs a separate admin sign-in.
        await server.SignInAdminAsync(admin);
        string smtp = await admin.GetStringAsync("/admin/smtp");
        Assert.Contains(">STARTTLS</option>", smtp);
        Assert.Contains(">User name and password</option>", smtp);
    }
}
