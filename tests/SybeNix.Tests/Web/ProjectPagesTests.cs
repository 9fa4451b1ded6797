/*
 * Drives the project pages of the web application over HTTP, and in two cases through a headless
 * browser. It covers system settings and the change log, quick styles, users, groups and directory
 * imports, portable and full backups, environments, the administrator's project list and upgrade,
 * and test results. Each test creates its own project through the shared WebServerFixture and
 * signs in as needed. Each test saves through the page's endpoints and reads the value back from a
 * later page, a JSON load or the server-side project model. Some tests also check the status code
 * a refused request gets.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Shares the WebServerFixture with the other "WebServer" tests, which xUnit runs one after
/// another.
/// </summary>
[Collection("WebServer")]
public sealed class ProjectPagesTests(WebServerFixture server)
{
    [Fact]
    public async Task AProjectSettingIsSavedAndReadBackOnItsPage()
    {
        // The upgraded project's folder is not needed here, so it is discarded.
        var (id, _) = await server.CreateUpgradedProjectAsync("Delta");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        // The settings are posted as JSON, and the answer's "success" flag must be true.
        var saved = await user.PostAsJsonAsync("/project/system-settings/save",
            new { AlternativeTitle = "Nightly regression", PreventXss = true, AlternativeConnectionStringMode = "keep" });
        Assert.True((await saved.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

        string page = await user.GetStringAsync("/project/system-settings");
        Assert.Contains("name=\"AlternativeTitle\" value=\"Nightly regression\"", page);
        // The saved checkbox comes back rendered with checked="checked".
        Assert.Contains("name=\"PreventXss\" checked=\"checked\"", page);
    }

    [Fact]
    public async Task TheSystemSettingsShowTheChangeLogInThePage()
    {
        // The observer is attached before the click, so the first change to the box's children
        // after the load returns its text, which must be XML.
        var (id, _) = await server.CreateUpgradedProjectAsync("Change log");
        // In the browser, "show" loads the change log into the page's change log box.
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/system-settings");
        var changeLog = await browser.RunAsync("""
            const done = arguments[0], box = document.getElementById('ProjectChangeLog');
            new MutationObserver(() => done(box.textContent)).observe(box, { childList: true });
            document.querySelector('[data-change-log-show]').click();
            """);
        Assert.StartsWith("<?xml", changeLog.GetString());
    }

    /// <summary>
    /// A style counts as complete once it has an input field and a result field; this is read from
    /// the styleInList of the second field's answer.
    /// </summary>
    [Fact]
    public async Task AQuickStyleIsAddedWithAnInputAndAResultFieldAndIsThenComplete()
    {
        var (id, _) = await server.CreateUpgradedProjectAsync("Quickstyle");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Styles can be edited once quick test cases are on.
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });

        var style = await (await user.PostAsJsonAsync("/project/quick-styles/save-style", new { Id = 0, Name = "Checklist" })).Content.ReadFromJsonAsync<JsonElement>();
        int styleId = style.GetProperty("model").GetProperty("Id").GetInt32();
        // The first field's answer is not read; its drop-down items are sent with "\n" and checked
        // on the detail below.
        await user.PostAsJsonAsync("/project/quick-styles/save-field", new
        {
            StyleId = styleId, IsForInput = true, Name = "Step", FieldMainType = "InputGeneric", FieldType = "DropDownList", DropDownItemsText = "a\nb"
        });
        var saved = await (await user.PostAsJsonAsync("/project/quick-styles/save-field", new
        {
            StyleId = styleId, IsForInput = false, Name = "Done", FieldMainType = "ResultAsCheckBox", FieldType = "None", DefaultValue = "Unchecked"
        })).Content.ReadFromJsonAsync<JsonElement>();

        Assert.True(saved.GetProperty("styleInList").GetProperty("IsComplete").GetBoolean());
        var detail = await user.GetFromJsonAsync<JsonElement>("/project/quick-styles/detail?id=" + styleId);
        var input = detail.GetProperty("model").GetProperty("InputFields")[0];
        // The drop-down items come back joined by the platform's newline, so the expected text is
        // built with Environment.NewLine rather than "\n".
        Assert.Equal("a" + Environment.NewLine + "b", input.GetProperty("DropDownItemsText").GetString());
        Assert.Equal("Unchecked", detail.GetProperty("model").GetProperty("ResultFields")[0].GetProperty("DefaultValue").GetString());
    }

    /// <summary>
    /// A user added directly to the project folder is refused sign-in with 401 until an admin puts
    /// them in a group with a role. After that, sign-in answers with a redirect, but the Tester
    /// role gets 403 on the system settings.
    /// </summary>
    [Fact]
    public async Task AUserAddedToAGroupWithARoleSignsInAndIsRefusedTheAdministratorsSettings()
    {
        var (id, folder) = await server.CreateUpgradedProjectAsync("Epsilon");
        server.AddProjectUser(folder, "tess", "Tess-password-1");
        using HttpClient tess = server.CreateClient();
        // Without a group that has a role, the user may not sign in.
        Assert.Equal(HttpStatusCode.Unauthorized, (await WebServerFixture.SignInProjectAsync(tess, id, "tess", "Tess-password-1")).StatusCode);

        using HttpClient projectAdmin = server.CreateClient();
        await server.SignInProjectAdminAsync(projectAdmin, id);
        var group = await (await projectAdmin.PostAsJsonAsync("/project/users/groups/save",
            new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true })).Content.ReadFromJsonAsync<JsonElement>();
        var users = await projectAdmin.GetFromJsonAsync<JsonElement>("/project/users/load");
        // Single fails the test unless exactly one loaded user row has the login "tess".
        int tessId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "tess").GetProperty("Id").GetInt32();
        var added = await projectAdmin.PostAsJsonAsync("/project/users/groups/members/add",
            new { GroupId = group.GetProperty("group").GetProperty("Id").GetInt32(), UserIds = new[] { tessId } });
        Assert.True((await added.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

        var signedIn = await WebServerFixture.SignInProjectAsync(tess, id, "tess", "Tess-password-1");
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await tess.GetAsync("/project/system-settings")).StatusCode);
    }

    [Fact]
    public async Task ADirectoryImportSavedOnTheUsersPageIsReadBackFromAFreshLoad()
    {
        // Builds a new directory import the way the page would, then saves it and checks the
        // stored configuration.
        var (id, _) = await server.CreateUpgradedProjectAsync("Directory import");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The popup's fields as its edit action fills them for a new import, the schema of the directory type the user
        // picks (the page's defaults, as its script applies them), then what the user types in.
        var form = (await user.GetFromJsonAsync<JsonElement>("/project/users/ldap-import-configurations/edit?uniqueId="))
            .GetProperty("configuration").Deserialize<Dictionary<string, JsonElement>>()!;
        string page = await user.GetStringAsync("/project/users");
        // The directory defaults are read from a script variable on the page. The lazy match stops
        // at the first "];", and without Singleline the array must sit on one line.
        var defaults = JsonDocument.Parse(Regex.Match(page, "projectUserLdapDirectoryDefaults = (\\[.*?\\]);").Groups[1].Value).RootElement
            .EnumerateArray().Single(type => type.GetProperty("DirectoryType").GetString() == "ApacheDirectoryServer10X");
        // The defaults are applied first and the typed values after, so the user's Name, server
        // and base DN overwrite any defaults for those keys.
        foreach (var field in defaults.EnumerateObject())
            form[field.Name] = field.Value;
        form["Name"] = JsonSerializer.SerializeToElement("Head office");
        form["LdapServer"] = JsonSerializer.SerializeToElement("ldap.example.test");
        form["LdapBaseDN"] = JsonSerializer.SerializeToElement("dc=example,dc=test");
        var saved = await user.PostAsJsonAsync("/project/users/ldap-import-configurations/save", form);
        Assert.True((await saved.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

        // The server-side model must hold exactly one import, with the name and server that were
        // typed.
        Assert.Equal(["Head office ldap.example.test"],
            server.WithProject(id, project => project.Settings.LdapImportConfigurations.Select(c => c.Name + " " + c.LdapServer).ToArray()));
    }

    [Fact]
    public async Task AProjectIsBackedUpAsAPortableArchiveAndRestoredIntoAnEmptyProject()
    {
        // Exports one run of an example project as a portable archive and imports it into an
        // emptied project that has matching results. It then checks the restore summary and that
        // the import is no longer offered.
        string source = await server.CreateExampleProjectAsync("Zeta");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, source);
        string page = await user.GetStringAsync("/project/backup/portable");
        // The first option on the portable backup page supplies the run id to export.
        string runId = Regex.Match(page, "<option value=\"(\\d+)\">").Groups[1].Value;
        var export = await WebServerFixture.PostFormAsync(user, "/project/backup/portable", "/project/backup/portable/export", new() { ["runId"] = runId });
        byte[] archive = await export.Content.ReadAsByteArrayAsync();
        using (var zip = new ZipArchive(new MemoryStream(archive)))
            Assert.NotEmpty(zip.Entries);

        var (target, targetFolder) = await server.CreateUpgradedProjectAsync("Eta");
        // Removes the plan the upgrade leaves, so the target project counts as empty and offers
        // the import.
        server.DeleteUpgradePlaceholderPlan(targetFolder);
        using HttpClient restorer = server.CreateClient();
        await server.SignInProjectAdminAsync(restorer, target);
        // The results the archive's executions have: success, partial success, failure.
        foreach (var (mode, name) in new[] { (1, "Passed"), (2, "Partially passed"), (3, "Failed") })
            await restorer.PostAsJsonAsync("/project/results/save", new { Id = 0, Name = name, Mode = mode, IsSelectableByEndUser = true });
        string importPage = await restorer.GetStringAsync("/project/backup/portable");
        // The import is a multipart post that carries the antiforgery token scraped from the page,
        // the confirmation flag and the archive as a file.
        using var form = new MultipartFormDataContent
        {
            { new StringContent(Regex.Match(importPage, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" },
            { new StringContent("true"), "confirmed" },
            { new ByteArrayContent(archive), "archive", "archive.zip" },
        };
        var restored = await restorer.PostAsync("/project/backup/portable/import", form);

        Assert.Equal(HttpStatusCode.OK, restored.StatusCode);
        Assert.Contains("4 test cases", await restored.Content.ReadAsStringAsync());
        // The project is no longer empty: a second import is refused.
        Assert.DoesNotContain("name=\"archive\"", await restorer.GetStringAsync("/project/backup/portable"));
    }

    [Fact]
    public async Task ABackupIsDownloadedFromItsLinkUploadedAndRestoredAsANewProject()
    {
        // Creates a full backup, downloads it from the URL in the answer, and uploads it under the
        // file name the server gave it. The uploaded archive must be listed on the backup page and
        // restore into a new project folder.
        string id = await server.CreateExampleProjectAsync("Backed up");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var created = await (await user.PostAsJsonAsync("/project/backup/create", new { IncludeAttachments = true, IncludeProjectResources = true }))
            .Content.ReadFromJsonAsync<JsonElement>();
        byte[] archive = await user.GetByteArrayAsync(created.GetProperty("DownloadUrl").GetString());

        // Uploaded under the name the browser saved it as ("Backup - … .zip").
        using var form = new MultipartFormDataContent { { new ByteArrayContent(archive), "backupArchive", created.GetProperty("FileName").GetString()! } };
        var uploaded = await (await user.PostAsync("/project/backup/archive/upload", form)).Content.ReadFromJsonAsync<JsonElement>();
        string relativePath = uploaded.GetProperty("RestoreArchive").GetProperty("RelativePath").GetString()!;
        string page = await user.GetStringAsync("/project/backup");
        Assert.Contains(relativePath, page);
        var restored = await user.PostAsJsonAsync("/project/backup/restore", new { BackupArchiveRelativePath = relativePath, NewProjectFolderName = "Restored upload" });
        Assert.True((await restored.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("IsSuccess").GetBoolean());
    }

    /// <summary>
    /// Gives a user an e-mail address and a group, then posts back the user JSON exactly as read
    /// with only the name changed. The e-mail and group ids must survive that save.
    /// </summary>
    [Fact]
    public async Task AUserChosenOnTheUsersPageIsSavedAgainWithHisEMailAndGroupsKept()
    {
        var (id, folder) = await server.CreateUpgradedProjectAsync("Users kept");
        server.AddProjectUser(folder, "tess", "Tess-password-1");
        using HttpClient admin = server.CreateClient();
        await server.SignInProjectAdminAsync(admin, id);
        var group = await (await admin.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true }))
            .Content.ReadFromJsonAsync<JsonElement>();
        int groupId = group.GetProperty("group").GetProperty("Id").GetInt32();
        var users = await admin.GetFromJsonAsync<JsonElement>("/project/users/load");
        int tessId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "tess").GetProperty("Id").GetInt32();
        await admin.PostAsJsonAsync("/project/users/update-basics", new { Id = tessId, SamName = "tess", Name = "Tess", EMail = "tess@example.test", IsActive = true, UserGroupIds = new[] { groupId } });

        // The user form as choosing the user fills it, saved with another name.
        var chosen = (await admin.GetFromJsonAsync<JsonElement>($"/project/users/user/{tessId}")).GetProperty("user").Deserialize<Dictionary<string, JsonElement>>()!;
        chosen["Name"] = JsonSerializer.SerializeToElement("Tess Tester");
        Assert.True((await (await admin.PostAsJsonAsync("/project/users/update-basics", chosen)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("IsSuccess").GetBoolean());

        var saved = (await admin.GetFromJsonAsync<JsonElement>($"/project/users/user/{tessId}")).GetProperty("user");
        Assert.Equal("Tess Tester", saved.GetProperty("Name").GetString());
        Assert.Equal("tess@example.test", saved.GetProperty("EMail").GetString());
        Assert.Equal([groupId], saved.GetProperty("UserGroupIds").EnumerateArray().Select(value => value.GetInt32()));
    }

    [Fact]
    public async Task AnEnvironmentChosenAndRenamedOnItsPageKeepsItsDescription()
    {
        // Creates an environment whose description links an inline image through a placeholder
        // folder URL and writes the image file into the environment's image folder. It renames the
        // environment in the browser, then saves it without a description, and checks that the
        // description and the image survive.
        var (id, _) = await server.CreateUpgradedProjectAsync("Environments kept");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // A fresh GUID name keeps the image file apart from any other file in that folder.
        string file = Guid.NewGuid() + ".png";
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 7, 8, 9];
        var created = await (await user.PostAsJsonAsync("/project/environments/save", new { Id = 0, Name = "Lab", DescriptionHtml = $"<p>Two servers</p><img src=\"http://pseudo-image-folder-path/{file}\">" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        int environmentId = created.GetProperty("item").GetProperty("Id").GetInt32();
        // The environment's inline-image folder path is read from the server-side model, and the
        // folder is created if it is missing before the file is written.
        string folder = server.WithProject(id, project => project.TestEnvironmentManager.GetAllPredefinedEnvironments().Single(item => item.ID == environmentId).HtmlEditorInlineImagesFolderPath.FullName);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);

        // In the browser, choosing the environment fills its name and description; renamed, it is saved with the page's form.
        using (var browser = await HeadlessBrowser.StartAsync())
        {
            await browser.OpenAsync(new Uri(server.BaseAddress, "/project/account/login"));
            // Signs in through the page's login form with fetch, posting the project id, user
            // "admin" and an empty password.
            await browser.RunAsync("""
                const [projectId, done] = arguments, form = document.querySelector('form:has([name=ProjectId])'), data = new FormData(form);
                data.set('ProjectId', projectId); data.set('UserName', 'admin'); data.set('Password', '');
                fetch(form.action, { method: 'POST', body: data }).then(answer => done(answer.status));
                """, id);
            await browser.OpenAsync(new Uri(server.BaseAddress, "/project/environments"));
            // Selecting the environment fires "change", and the script polls every 100 ms until
            // the name is filled in. It then keeps the loaded description, renames the environment
            // and submits, returning the description once the output element changes.
            var saved = await browser.RunAsync("""
                const [environmentId, done] = arguments, form = document.querySelector('form[action$="/environments/save"]'), select = form.elements.Id;
                select.value = environmentId;
                select.dispatchEvent(new Event('change'));
                const filled = () => {
                    if (!form.elements.Name.value) return setTimeout(filled, 100);
                    const description = form.elements.DescriptionHtml.value;
                    form.elements.Name.value = 'Test lab';
                    new MutationObserver(() => done(description)).observe(form.querySelector('output'), { childList: true });
                    form.requestSubmit();
                };
                filled();
                """, environmentId.ToString());
            Assert.Contains("Two servers", saved.GetString());
        }
        Assert.Equal("Test lab", (await user.GetFromJsonAsync<JsonElement>("/project/environments/detail?id=" + environmentId)).GetProperty("item").GetProperty("Name").GetString());
        // A save without a description keeps it too; the stored text links the image for another session.
        await user.PostAsJsonAsync("/project/environments/save", new { Id = environmentId, Name = "Test lab" });
        using HttpClient other = server.CreateClient();
        await server.SignInProjectAdminAsync(other, id);
        var detail = (await other.GetFromJsonAsync<JsonElement>("/project/environments/detail?id=" + environmentId)).GetProperty("item");
        string source = Regex.Match(detail.GetProperty("DescriptionHtml").GetString()!, "src=\"([^\"]+)\"").Groups[1].Value;
        // The stored source is rewritten to the inline-image endpoint; the expected prefix assumes
        // BaseAddress ends with a slash.
        Assert.StartsWith(server.BaseAddress + "project/Attachment/GetInlineImage?id=", source);
        Assert.Equal(image, await other.GetByteArrayAsync(source));
    }

    /// <summary>
    /// An administrator creates a project, sees it listed with a link to its page, and upgrades it
    /// from that page.
    /// </summary>
    [Fact]
    public async Task TheAdminsProjectListShowsACreatedProjectAndItsPageUpgradesIt()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        // The Accept header asks for JSON, so the create answers with a switchUrl from which the
        // project id is taken.
        var create = new HttpRequestMessage(HttpMethod.Post, "/admin/opened-projects/create");
        create.Headers.Accept.ParseAdd("application/json");
        var created = await (await WebServerTests.SendFormAsync(admin, create, new() { ["ProjectName"] = "Theta" })).Content.ReadFromJsonAsync<JsonElement>();
        string id = WebServerTests.ProjectId(created.GetProperty("switchUrl").GetString()!);

        string list = await admin.GetStringAsync("/admin/opened-projects");
        Assert.Contains("<td>Theta</td>", list);
        Assert.Contains("/admin/projects?projectUnique=" + id, list);
        Assert.Matches("Schema version 1 of \\d+, upgrade required", await admin.GetStringAsync("/admin/projects?projectUnique=" + id));

        // The upgrade needs both confirmations and a fresh operation id.
        var upgraded = await WebServerTests.SendFormAsync(admin, new HttpRequestMessage(HttpMethod.Post, "/admin/projects/upgrade"), new() { ["ProjectUnique"] = id,
            ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString() });
        Assert.True((await upgraded.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Succeeded").GetBoolean());
        // The backreference \1 requires the current schema version to equal the latest one.
        Assert.Matches("Schema version (\\d+) of \\1\\.", await admin.GetStringAsync("/admin/projects?projectUnique=" + id));
    }

    [Fact]
    public async Task ATestResultKeepsItsShortNameWhenItsBasicsAreSavedWithoutOne()
    {
        // Stores a short name on the first result, then saves the result's basics without a
        // ShortName property, and expects the short name to be kept.
        string id = await server.CreateExampleProjectAsync("Result short name");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Reloads the results list on each call and returns its first row, so the check reads the
        // stored state rather than a copy.
        async Task<JsonElement> FirstResultAsync() => (await user.GetFromJsonAsync<JsonElement>("/project/results/load")).GetProperty("data")[0];
        JsonElement result = await FirstResultAsync();
        int resultId = result.GetProperty("Id").GetInt32();
        string name = result.GetProperty("Name").GetString()!;
        await user.PostAsJsonAsync("/project/results/update-basics", new { Id = resultId, Name = name, ShortName = "PS" });

        // A save that leaves the short name out keeps the stored one.
        var saved = await user.PostAsJsonAsync("/project/results/update-basics", new { Id = resultId, Name = name + " now" });
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        Assert.Equal("PS", (await FirstResultAsync()).GetProperty("ShortName").GetString());
    }
}
