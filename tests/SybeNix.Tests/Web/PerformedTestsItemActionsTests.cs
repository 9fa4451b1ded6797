using System.IO.Compression;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The performed-tests tree's item actions on the "Example values" project: the folder "Release 1.0" (1) holds the plan
/// "Regression" (2) with its finished run; plan 1 is the one the upgrade left.
/// </summary>
[Collection("WebServer")]
public sealed class PerformedTestsItemActionsTests(WebServerFixture server)
{
    async Task<HttpClient> SignInWithFoldersAsync(string name)
    {
        string id = await server.CreateExampleProjectAsync(name);
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["TestContainersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        return user;
    }

    [Fact]
    public async Task APlansProgressAndReportDataExportAndItsValuesRecalculate()
    {
        using HttpClient user = await SignInWithFoldersAsync("PlanExports");
        string page = await user.GetStringAsync("/project/performed-tests");
        Assert.Matches("\"Id\":\"plan:2\"[^}]*\"CanExportProgress\":true,\"CanExportReportData\":true", page);

        using (var workbook = new XLWorkbook(await user.GetStreamAsync("/project/performed-tests/export/progress?itemKind=plan&itemId=2")))
        {
            var run = workbook.Worksheet(1).Row(2);
            Assert.Equal("Regression", run.Cell(1).GetString());
            Assert.Equal(4, run.Cell(3).GetValue<int>());
        }
        using (var zip = new ZipArchive(await user.GetStreamAsync("/project/performed-tests/export/report-data?itemKind=plan&itemId=2")))
        {
            using var details = new StreamReader(zip.GetEntry("details.csv")!.Open());
            Assert.Equal(5, (await details.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        }
        var recalculated = await user.PostAsJsonAsync("/project/performed-tests/test-plan/2/recalculate-values", new { });
        Assert.Contains("\"success\":true", await recalculated.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AFoldersChildrenSortAndAPlanDuplicatesUnderAnotherFolder()
    {
        using HttpClient user = await SignInWithFoldersAsync("SortDuplicate");
        await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "plan", ParentItemKind = "container", ParentId = 1, Title = "Acceptance" });
        int folderId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "container", ParentItemKind = "root", ParentId = 0, Title = "Release 2.0" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();

        var sorted = await user.PostAsJsonAsync("/project/performed-tests/sort-children", new { ParentItemKind = "container", ParentId = 1 });
        Assert.Contains("\"success\":true", await sorted.Content.ReadAsStringAsync());
        string page = await user.GetStringAsync("/project/performed-tests");
        Assert.True(page.IndexOf("<strong>Acceptance</strong>") < page.IndexOf("<strong>Regression</strong>"));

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
        Assert.Matches($"\"Id\":\"plan:{duplicated.GetProperty("DuplicatedItemId").GetInt32()}\",\"ItemKind\":\"plan\",\"ItemTableName\":\"\\w+\",\"ParentId\":\"container:{folderId}\"", page);
    }

    [Fact]
    public async Task SeveralPlannedRowsArePastedAndDeletedAtOnceAndTheTreeShowsItsResultSignals()
    {
        using HttpClient user = await SignInWithFoldersAsync("ManyRows");
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        string page = await user.GetStringAsync("/project/performed-tests");
        var units = Regex.Matches(page, "data-performed-tests-delete=\"planned-unit\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        var cases = Regex.Matches(page, "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        int target = units[^1];
        var sources = cases.TakeLast(4).Take(2).Select(id => new { SourceItemKind = "planned-case", SourceId = id }).ToArray();

        var pasted = await user.PostAsJsonAsync("/project/performed-tests/paste-many", new { Items = sources, TargetParentItemKind = "planned-unit", TargetParentId = target, Operation = "copy" });
        Assert.Contains("\"success\":true", await pasted.Content.ReadAsStringAsync());
        var now = Regex.Matches(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        var copies = now.Except(cases).ToArray();
        Assert.Equal(2, copies.Length);

        var deleted = await user.PostAsJsonAsync("/project/performed-tests/delete-many", new { Items = copies.Select(id => new { ItemKind = "planned-case", Id = id }) });
        Assert.Contains("\"IsSuccess\":true", await deleted.Content.ReadAsStringAsync());
        Assert.Equal(cases, Regex.Matches(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)));

        // The example run: two passed, one partially passed, one failed.
        var signals = await user.GetFromJsonAsync<JsonElement>("/project/performed-tests/tree-signals");
        var run = signals.EnumerateArray().Single(signal => signal.GetProperty("Id").GetString() == "run:1");
        Assert.Equal("performed-tests-tree-status-dot", run.GetProperty("ResultSignalCssClass").GetString());
        Assert.Equal("Failed", run.GetProperty("ResultSignalCaption").GetString());
        Assert.DoesNotContain(signals.EnumerateArray(), signal => signal.GetProperty("Id").GetString()!.StartsWith("template:"));
    }
}
