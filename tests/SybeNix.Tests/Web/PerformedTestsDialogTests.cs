/*
 * Exercises the performed-tests tree and its dialogs end to end through the running web server.
 * Each test signs in to a project it creates itself through the shared WebServerFixture, so the
 * tests do not depend on each other's data. Most tests call JSON endpoints and read the answers as
 * JsonElement. Some scrape ids and flags out of the rendered tree page with regular expressions,
 * and one drives the page's own script in a headless browser. Several expected values come from
 * the example project's seeded folder, plan and finished run.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Tests in the "WebServer" collection share one WebServerFixture instance, and xUnit runs them one
/// after another rather than in parallel.
/// </summary>
[Collection("WebServer")]
public sealed class PerformedTestsDialogTests(WebServerFixture server)
{
    /// <summary>
    /// Builds a folder, puts a plan in it and gives the plan an explicit permission. It then checks
    /// that the folder's child-permission preview counts that one permission and names the plan,
    /// and that removing them leaves the plan only inherited permissions.
    /// </summary>
    [Fact]
    public async Task AFoldersChildPermissionsArePreviewedAndRemoved()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("ChildPermissions");
        // Creating an item answers with JSON that carries the new item's ItemId; a root parent is
        // addressed as ParentItemKind "root" with ParentId 0.
        int folderId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "container", ParentItemKind = "root", ParentId = 0, Title = "Release 2" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();
        int planId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "plan", ParentItemKind = "container", ParentId = folderId, Title = "Smoke" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();
        // The answer is not checked here; the preview's count of 1 below is what shows the
        // permission was stored on the plan.
        await user.PostAsJsonAsync("/project/performed-tests/permission/save", new { ItemKind = "plan", Id = planId, PermissionId = 0, UserGroupId = 1, AllowedPermissions = 1, Entail = false });

        // The same body goes to both the preview and the removal, so the count that was checked is
        // the one that gets removed.
        var request = new { ItemKind = "container", Id = folderId };
        var preview = await (await user.PostAsJsonAsync("/project/performed-tests/permission/remove-child/preview", request)).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(1, preview.GetProperty("PermissionCount").GetInt32());
        Assert.Equal("Smoke", preview.GetProperty("Targets")[0].GetProperty("Title").GetString());
        Assert.Contains("\"success\":true", await (await user.PostAsJsonAsync("/project/performed-tests/permission/remove-child", request)).Content.ReadAsStringAsync());
        var plan = await user.GetFromJsonAsync<JsonElement>($"/project/performed-tests/item/plan/{planId}/detail-info");
        // The assertion passes when every remaining permission has IsInherited true, and also when
        // the list is empty.
        Assert.DoesNotContain(plan.GetProperty("Permissions").EnumerateArray(), permission => !permission.GetProperty("IsInherited").GetBoolean());
    }

    /// <summary>
    /// The toolbar's "New test folder" and "New test plan" at the root and in a folder are offered to a user with the rights.
    /// </summary>
    [Fact]
    public async Task TheToolbarOffersANewFolderAndPlanAtTheRootAndInAFolder()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("RootCreate");

        // The root flags are matched as script object text ("Name: true"), while the folder's
        // flags are matched as serialized JSON with the two properties adjacent, so both checks
        // depend on the page's exact formatting.
        string page = await user.GetStringAsync("/project/performed-tests");
        Assert.Contains("CanCreateRootTestContainer: true", page);
        Assert.Contains("CanCreateRootTestPlan: true", page);
        // The folder "Release 1.0" offers a new folder and plan in it (the structure menu).
        Assert.Contains("\"CanCreateChildTestContainer\":true,\"CanCreateChildTestPlan\":true", page);
    }

    /// <summary>
    /// Builds a quick style with one input field and one result field, then creates a quick case
    /// with it and plans the case in template 1. It saves two rows through the planned case's
    /// dialog, then saves only the second row with a changed value, and expects the stored rows to
    /// match the last post.
    /// </summary>
    [Fact]
    public async Task AQuickPlannedCasesRowsAreSavedInTheirOrderThroughItsDialog()
    {
        string id = await server.CreateExampleProjectAsync("QuickRows");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });
        int styleId = (await (await user.PostAsJsonAsync("/project/quick-styles/save-style", new { Id = 0, Name = "Checklist" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("model").GetProperty("Id").GetInt32();
        // The tuples are (IsForInput, Name, FieldMainType, FieldType): one input field "Step" and
        // one result field "Outcome".
        foreach (var (input, name, main, type) in new[] { (true, "Step", "InputGeneric", "NormalText"), (false, "Outcome", "ResultGeneric", "NormalText") })
            await user.PostAsJsonAsync("/project/quick-styles/save-field", new { Id = 0, StyleId = styleId, IsForInput = input, Name = name, FieldMainType = main, FieldType = type, DefaultWidthInGrids = 100, HeightInLines = 1 });
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = styleId });
        // The create form answers with a redirect, and the last path segment of its Location is
        // the new case's id; for example, a Location ending in "/17" gives caseId 17.
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library/unit/1", "/project/test-library/create",
            new() { ["ItemKind"] = "quick-case", ["ParentUnitId"] = "1", ["Title"] = "Quick checks" });
        int caseId = int.Parse(created.Headers.Location!.OriginalString.Split('/').Last());
        // Only the new case is selected by id, with no units or variants, and it is added to
        // template 1 with its tree structure kept.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = Array.Empty<int>(), TestCaseIds = new[] { caseId }, TestCaseVariantIds = Array.Empty<int>(),
        });
        // Turns on the user's CanOpenDialogsForPlannedItems setting before the planned case's
        // detail endpoints are used.
        await user.PostAsJsonAsync("/project/personal-settings/save", new { Settings = new[] { new { Key = "CanOpenDialogsForPlannedItems", Value = true } } });
        // Takes the first planned-case delete marker on the tree page as the planned case to edit.
        string plannedId = Regex.Match(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Groups[1].Value;
        // The same base URL serves both sides of the dialog: url + "-info" reads the dialog data,
        // and a POST to url itself saves it.
        string url = $"/project/performed-tests/planned-case/{plannedId}/detail";

        var detail = await user.GetFromJsonAsync<JsonElement>(url + "-info");
        Assert.True(detail.GetProperty("HasQuickRowsGrid").GetBoolean() && detail.GetProperty("CanEditQuickRows").GetBoolean());
        var field = detail.GetProperty("QuickStyle").GetProperty("Fields")[0];
        int fieldId = field.GetProperty("Id").GetInt32();
        // Each posted row has a single cell for that field; a null Id asks for a new row, while an
        // existing row's id updates that row.
        object Row(int? rowId, string value) => new { Id = rowId, Cells = new[] { new { QuickStyleFieldId = fieldId, Value = value } } };
        int variantId = detail.GetProperty("SelectedVariantId").GetInt32();
        // Posts two new rows, which are stored in the order they are posted.
        await user.PostAsJsonAsync(url, new { Title = "Quick checks", SelectedVariantId = variantId, QuickRows = new[] { Row(null, "Open the cart"), Row(null, "Pay") } });
        // QuickRowsDataAsDictionary is an array of rows keyed by each field's StableNameForGrid,
        // with the row's stored id under "_ZT_HIDDEN_COLUMN".
        var rows = (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("QuickRowsDataAsDictionary");
        string column = field.GetProperty("StableNameForGrid").GetString()!;
        // The second row moved up and the first one dropped: the stored rows follow the posted ones.
        var saved = await user.PostAsJsonAsync(url, new { Title = "Quick checks", SelectedVariantId = variantId, QuickRows = new[] { Row(rows[1].GetProperty("_ZT_HIDDEN_COLUMN").GetInt32(), "Pay now") } });
        Assert.Contains("\"IsSuccess\":true", await saved.Content.ReadAsStringAsync());
        rows = (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("QuickRowsDataAsDictionary");
        // Only one row is left, and it holds the updated value, so the first row was deleted
        // because it was left out of the post.
        Assert.Equal(new[] { "Pay now" }, rows.EnumerateArray().Select(row => row.GetProperty(column).GetString()));
    }

    // The tree's item actions on the "Example values" project: the folder "Release 1.0" (1) holds the plan "Regression" (2)
    // with its finished run; plan 1 is the one the upgrade left.

    [Fact]
    public async Task APlansProgressAndReportDataExport()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("PlanExports");
        // The tree page embeds each node as JSON, and the plan's export flags are read from there.
        string page = await user.GetStringAsync("/project/performed-tests");
        // The pattern anchors on the plan:2 node and allows any characters except braces, or flat
        // nested objects, before the two flags. This keeps the match from running past the node's
        // own closing brace.
        Assert.Matches("\"Id\":\"plan:2\"(?:[^{}]|\\{[^{}]*\\})*\"CanExportProgress\":true,\"CanExportReportData\":true", page);

        // The progress export is an Excel workbook. Row 2 is the first row after the header and
        // describes the plan's run, and the expected title and count come from the example
        // project's data.
        using (var workbook = new XLWorkbook(await user.GetStreamAsync("/project/performed-tests/export/progress?itemKind=plan&itemId=2")))
        {
            var run = workbook.Worksheet(1).Row(2);
            Assert.Equal("Regression", run.Cell(1).GetString());
            Assert.Equal(4, run.Cell(3).GetValue<int>());
        }
        // The report-data export is a zip archive. details.csv is counted by its non-empty lines,
        // so a trailing newline does not add a line to the expected 5.
        using (var zip = new ZipArchive(await user.GetStreamAsync("/project/performed-tests/export/report-data?itemKind=plan&itemId=2")))
        {
            using var details = new StreamReader(zip.GetEntry("details.csv")!.Open());
            Assert.Equal(5, (await details.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }

    /// <summary>
    /// Plans units 1 in plan 1, runs every case of it, fails each one and finishes the run. It then
    /// checks that, after the plan's values are recalculated, both the tree signal and the report
    /// data show "Failed".
    /// </summary>
    [Fact]
    public async Task APlansReportDataAndSignalFollowItsFinishedRunOnceItsValuesAreRecalculated()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("PlanFollowsRun");
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The new-run form redirects to the run page, and the last segment of that path is the run
        // id used for the saves and for finishing the run.
        string runPath = (await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "1", ["Title"] = "Nightly", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        })).Headers.Location!.OriginalString;
        string runPage = await user.GetStringAsync(runPath);
        // Reads the "Failed" result's option value and the retest execution token from the run
        // page, so that every save below can send them.
        string failed = Regex.Match(runPage, "<option value=\"(\\d+)\">Failed</option>").Groups[1].Value;
        string execution = Regex.Match(runPage, "RetestExecutionToken: '(\\w+)'").Groups[1].Value;
        // Case ids appear in two kinds of markup, and the alternation puts the id in group 1 or
        // group 2 with the other group empty, so their concatenation is the id. DistinctBy drops
        // repeats of identical markup.
        foreach (Match testCase in Regex.Matches(runPage, "data-test-run-current-test-case-id=\"(\\d+)\"|GotoTestCase_Click\\((\\d+)\\)").DistinctBy(match => match.Value))
            await WebServerFixture.PostFormAsync(user, runPath, "/project/TestRun/save", new()
            {
                ["jsonModel"] = $$"""{"TestRunId":{{runPath.Split('/').Last()}},"TestCaseId":{{testCase.Groups[1].Value + testCase.Groups[2].Value}},"CanEdit":true,"AttributeList":{},"ResultId":{{failed}},"Duration":"00:01:00","RetestExecutionToken":"{{execution}}"}""",
            });
        // Finishing the run answers JSON with "Result":true.
        Assert.Contains("\"Result\":true", await (await user.PostAsync("/project/TestRun/FinishTestRun/" + runPath.Split('/').Last(), null)).Content.ReadAsStringAsync());

        // The recalculation runs after the run is finished; the assertions that follow read the
        // plan's values only after this call.
        var recalculated = await user.PostAsJsonAsync("/project/performed-tests/test-plan/1/recalculate-values", new { });
        Assert.Equal("The test plan's values were recalculated.", (await recalculated.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Message").GetString());
        var signals = await user.GetFromJsonAsync<JsonElement>("/project/performed-tests/tree-signals");
        // Single fails the test unless there is exactly one signal with the id "plan:1".
        Assert.Equal("Failed", signals.EnumerateArray().Single(signal => signal.GetProperty("Id").GetString() == "plan:1").GetProperty("ResultSignalCaption").GetString());
        using var zip = new ZipArchive(await user.GetStreamAsync("/project/performed-tests/export/report-data?itemKind=plan&itemId=1"));
        using var main = new StreamReader(zip.GetEntry("main.csv")!.Open());
        // main.csv is semicolon-separated, and after trimming its last field must be the quoted
        // caption "Failed".
        Assert.EndsWith(";\"Failed\"", (await main.ReadToEndAsync()).Trim());
    }

    /// <summary>
    /// Adds the plan "Acceptance" after "Regression" in folder 1 and sorts the folder's children.
    /// It then duplicates plan 2 into a new root folder without its runs and checks where the copy
    /// appears in the tree.
    /// </summary>
    [Fact]
    public async Task AFoldersChildrenSortAndAPlanDuplicatesUnderAnotherFolder()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("SortDuplicate");
        await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "plan", ParentItemKind = "container", ParentId = 1, Title = "Acceptance" });
        int folderId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "container", ParentItemKind = "root", ParentId = 0, Title = "Release 2.0" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();

        var sorted = await user.PostAsJsonAsync("/project/performed-tests/sort-children", new { ParentItemKind = "container", ParentId = 1 });
        Assert.Contains("\"success\":true", await sorted.Content.ReadAsStringAsync());
        string page = await user.GetStringAsync("/project/performed-tests");
        // After sorting, Acceptance is rendered ahead of Regression, as compared by the positions
        // of their titles on the page.
        Assert.True(page.IndexOf("<strong>Acceptance</strong>") < page.IndexOf("<strong>Regression</strong>"));

        // The duplicate dialog's data preselects the plan's current folder (1), suggests "Copy of
        // " plus its title, and lists the new folder among the targets.
        var targets = (await user.GetFromJsonAsync<JsonElement>("/project/performed-tests/duplicate-targets?itemKind=plan&id=2")).GetProperty("Model");
        Assert.Equal(1, targets.GetProperty("SelectedTargetParentId").GetInt32());
        Assert.Equal("Copy of Regression", targets.GetProperty("SuggestedNewName").GetString());
        Assert.Contains(targets.GetProperty("Targets").EnumerateArray(), target => target.GetProperty("Id").GetInt32() == folderId);
        var duplicated = await (await user.PostAsJsonAsync("/project/performed-tests/duplicate-to", new
        {
            ItemKind = "plan", Id = 2, TargetParentId = folderId, NewName = "Regression 2", CopyTestRuns = false,
        })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(duplicated.GetProperty("IsSuccess").GetBoolean());
        page = await user.GetStringAsync("/project/performed-tests");
        // The copy's tree node must name the new folder as its parent; the pattern relies on
        // ParentId following ItemKind and ItemTableName in that order.
        Assert.Matches($"\"Id\":\"plan:{duplicated.GetProperty("DuplicatedItemId").GetInt32()}\",\"ItemKind\":\"plan\",\"ItemTableName\":\"\\w+\",\"ParentId\":\"container:{folderId}\"", page);
    }

    /// <summary>
    /// A plan duplicated with its test runs: the planned units of the copied runs belong to the new plan.
    /// </summary>
    [Fact]
    public async Task APlanDuplicatedWithItsRunsOwnsThePlannedUnitsOfTheCopiedRuns()
    {
        // Duplicates the plan that owns run 1 together with its runs, then reads the project's
        // object model directly to check who owns the copied runs' planned units.
        string id = await server.CreateExampleProjectAsync("DuplicateRuns");
        using HttpClient user = await server.SignInProjectAsync(id);
        // WithProject runs the lambda against the server-side project, bypassing HTTP; a plan with
        // no folder yields 0 as its parent.
        var (planId, folderId) = server.WithProject(id, project =>
        {
            var plan = project.TestRunManager.GetTestRunByID(1)!.TestPlan;
            return (plan.ID, plan.TestContainer?.ID ?? 0);
        });
        var duplicated = await (await user.PostAsJsonAsync("/project/performed-tests/duplicate-to", new
        {
            ItemKind = "plan", Id = planId, TargetParentId = folderId, NewName = "Regression 2", CloneMode = 1,
        })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(duplicated.GetProperty("IsSuccess").GetBoolean());
        int copyId = duplicated.GetProperty("DuplicatedItemId").GetInt32();
        // Walks the copy's environments, then their runs, then each run's root planned units, and
        // collects the distinct owning plan ids. If there are no units the array is empty and the
        // assertion fails, so at least one unit is required.
        int[] owners = server.WithProject(id, project => project.TestPlanManager.GetTestPlanByID(copyId).TestEnvironments
            .SelectMany(environment => environment.TestRuns).SelectMany(run => run.GetRootPlannedTestUnits())
            .Select(unit => unit.TestPlan.ID).Distinct().ToArray());
        Assert.Equal(new[] { copyId }, owners);
    }

    /// <summary>
    /// Plans units 1 and 2 in template 1, copies two planned cases into the last planned unit at
    /// once, and deletes both copies at once. It then checks the tree signals of the example run.
    /// </summary>
    [Fact]
    public async Task SeveralPlannedRowsArePastedAndDeletedAtOnceAndTheTreeShowsItsResultSignals()
    {
        using HttpClient user = await server.SignInExampleProjectWithFoldersAsync("ManyRows");
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        string page = await user.GetStringAsync("/project/performed-tests");
        // Ids are scraped from the delete markers, so each list keeps the page's order.
        var units = Regex.Matches(page, "data-performed-tests-delete=\"planned-unit\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        var cases = Regex.Matches(page, "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        int target = units[^1];
        // Picks two cases that sit before the last two. For example, with cases [a,b,c,d,e,f],
        // TakeLast(4) gives [c,d,e,f] and Take(2) gives [c,d].
        var sources = cases.TakeLast(4).Take(2).Select(id => new { SourceItemKind = "planned-case", SourceId = id }).ToArray();

        var pasted = await user.PostAsJsonAsync("/project/performed-tests/paste-many", new { Items = sources, TargetParentItemKind = "planned-unit", TargetParentId = target, Operation = "copy" });
        Assert.Contains("\"success\":true", await pasted.Content.ReadAsStringAsync());
        var now = Regex.Matches(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        // Except leaves only ids that did not exist before the paste, which are the copies.
        var copies = now.Except(cases).ToArray();
        Assert.Equal(2, copies.Length);

        var deleted = await user.PostAsJsonAsync("/project/performed-tests/delete-many", new { Items = copies.Select(id => new { ItemKind = "planned-case", Id = id }) });
        Assert.Contains("\"IsSuccess\":true", await deleted.Content.ReadAsStringAsync());
        // After the delete, the planned cases and their order on the page are the same as before
        // the paste.
        Assert.Equal(cases, Regex.Matches(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)));

        // The example run: two passed, one partially passed, one failed.
        var signals = await user.GetFromJsonAsync<JsonElement>("/project/performed-tests/tree-signals");
        var run = signals.EnumerateArray().Single(signal => signal.GetProperty("Id").GetString() == "run:1");
        Assert.Equal("performed-tests-tree-status-dot", run.GetProperty("ResultSignalCssClass").GetString());
        Assert.Equal("Failed", run.GetProperty("ResultSignalCaption").GetString());
        // Template nodes get no result signal at all.
        Assert.DoesNotContain(signals.EnumerateArray(), signal => signal.GetProperty("Id").GetString()!.StartsWith("template:"));
    }

    /// <summary>
    /// A run's built-in web report is offered in its row's report menu, whose entry opens its configure page, and Generate
    /// gives the report of the run's results.
    /// </summary>
    [Fact]
    public async Task ARunsBuiltInWebReportIsOfferedConfiguredAndGenerated()
    {
        // Checks in a headless browser that the run's reporting menu offers the standard report.
        // It then follows the URL that entry opens and posts the configure page's own form, so the
        // generated HTML can be asserted.
        string id = await server.CreateExampleProjectAsync("RunWebReport");
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/performed-tests");
        // The script replaces window.open so the URL the menu entry would open is passed to done,
        // the first script argument, which hands it back to RunAsync.
        string configure = (await browser.RunAsync("""
            const done = arguments[0];
            window.open = url => done(url);
            performedTestsCreateSelectedTreeReportingToolbarActions(performedTestsGetTreeRow('run:1'))
                .find(action => action.text === 'Standard report').onClick();
            """)).GetString()!;
        await browser.OpenAsync(new Uri(configure));
        // The form is posted with fetch instead of being submitted, so the generated report comes
        // back as text rather than replacing the page.
        var report = await browser.RunAsync("""
            const done = arguments[0], form = document.querySelector('form[action$="runtime-report/generate"]');
            fetch(form.action, { method: 'POST', body: new FormData(form) }).then(answer => answer.text()).then(done);
            """);
        // [\s\S]* crosses line breaks; the run's title, a "Failed" cell and the failure text must
        // appear in that order.
        Assert.Matches("Regression run 1[\\s\\S]*Failed</td>[\\s\\S]*Wrong password", report.GetString());
    }

    /// <summary>
    /// A plan's web report that refuses a parameter (its run comparison with one run) answers with its configure page again,
    /// the message on it, as a bad request.
    /// </summary>
    [Fact]
    public async Task APlansWebReportThatRefusesAParameterShowsItsMessage()
    {
        using HttpClient user = await server.SignInProjectAsync(await server.CreateExampleProjectAsync("PlanWebReport"));
        // Asks for the compare-runs report with a single run. The answer must be 400 with the
        // configure page rendered again, showing the refusal message and keeping the posted run
        // checked.
        const string report = "builtin.test-plan.compare-runs";
        var refused = await WebServerFixture.PostFormAsync(user, "/project/performed-tests/runtime-report/configure?itemKind=plan&itemId=2&report=" + report,
            "/project/performed-tests/runtime-report/generate",
            new() { ["itemKind"] = "plan", ["itemId"] = "2", ["report"] = report, ["testRuns"] = "1", ["format"] = "html" });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        string page = await refused.Content.ReadAsStringAsync();
        Assert.Contains("role=\"alert\">Select at least two items to compare.</p>", page);
        Assert.Contains("name=\"testRuns\" value=\"1\" checked=\"checked\"", page);
    }
}
