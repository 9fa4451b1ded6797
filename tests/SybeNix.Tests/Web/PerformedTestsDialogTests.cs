using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class PerformedTestsDialogTests(WebServerFixture server)
{
    [Fact]
    public async Task AFoldersChildPermissionsArePreviewedAndRemoved()
    {
        string id = await server.CreateExampleProjectAsync("ChildPermissions");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["TestContainersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);
        int folderId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "container", ParentItemKind = "root", ParentId = 0, Title = "Release 2" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();
        int planId = (await (await user.PostAsJsonAsync("/project/performed-tests/create", new { ItemKind = "plan", ParentItemKind = "container", ParentId = folderId, Title = "Smoke" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ItemId").GetInt32();
        await user.PostAsJsonAsync("/project/performed-tests/permission/save", new { ItemKind = "plan", Id = planId, PermissionId = 0, UserGroupId = 1, AllowedPermissions = 1, Entail = false });

        var request = new { ItemKind = "container", Id = folderId };
        var preview = await (await user.PostAsJsonAsync("/project/performed-tests/permission/remove-child/preview", request)).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(1, preview.GetProperty("PermissionCount").GetInt32());
        Assert.Equal("Smoke", preview.GetProperty("Targets")[0].GetProperty("Title").GetString());
        Assert.Contains("\"success\":true", await (await user.PostAsJsonAsync("/project/performed-tests/permission/remove-child", request)).Content.ReadAsStringAsync());
        var plan = await user.GetFromJsonAsync<JsonElement>($"/project/performed-tests/item/plan/{planId}/detail-info");
        Assert.DoesNotContain(plan.GetProperty("Permissions").EnumerateArray(), permission => !permission.GetProperty("IsInherited").GetBoolean());
    }

    /// <summary>
    /// The toolbar's "New test folder" and "New test plan" at the root and in a folder are offered to a user with the rights.
    /// </summary>
    [Fact]
    public async Task TheToolbarOffersANewFolderAndPlanAtTheRootAndInAFolder()
    {
        string id = await server.CreateExampleProjectAsync("RootCreate");
        using HttpClient user = await server.SignInProjectAsync(id);
        var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
        ui["TestContainersEnabled"] = true;
        await user.PostAsJsonAsync("/project/ui-settings/save", ui);

        string page = await user.GetStringAsync("/project/performed-tests");
        Assert.Contains("CanCreateRootTestContainer: true", page);
        Assert.Contains("CanCreateRootTestPlan: true", page);
        // The folder "Release 1.0" offers a new folder and plan in it (the structure menu).
        Assert.Contains("\"CanCreateChildTestContainer\":true,\"CanCreateChildTestPlan\":true", page);
    }

    [Fact]
    public async Task AQuickPlannedCasesRowsAreSavedInTheirOrderThroughItsDialog()
    {
        string id = await server.CreateExampleProjectAsync("QuickRows");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = 0 });
        int styleId = (await (await user.PostAsJsonAsync("/project/quick-styles/save-style", new { Id = 0, Name = "Checklist" }))
            .Content.ReadFromJsonAsync<JsonElement>()).GetProperty("model").GetProperty("Id").GetInt32();
        foreach (var (input, name, main, type) in new[] { (true, "Step", "InputGeneric", "NormalText"), (false, "Outcome", "ResultGeneric", "NormalText") })
            await user.PostAsJsonAsync("/project/quick-styles/save-field", new { Id = 0, StyleId = styleId, IsForInput = input, Name = name, FieldMainType = main, FieldType = type, DefaultWidthInGrids = 100, HeightInLines = 1 });
        await user.PostAsJsonAsync("/project/quick-tests/save", new { AllowQuickTestCases = true, DefaultQuickStyleId = styleId });
        var created = await WebServerFixture.PostFormAsync(user, "/project/test-library/unit/1", "/project/test-library/create",
            new() { ["ItemKind"] = "quick-case", ["ParentUnitId"] = "1", ["Title"] = "Quick checks" });
        int caseId = int.Parse(created.Headers.Location!.OriginalString.Split('/').Last());
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 1, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = Array.Empty<int>(), TestCaseIds = new[] { caseId }, TestCaseVariantIds = Array.Empty<int>(),
        });
        await user.PostAsJsonAsync("/project/personal-settings/save", new { Settings = new[] { new { Key = "CanOpenDialogsForPlannedItems", Value = true } } });
        string plannedId = Regex.Match(await user.GetStringAsync("/project/performed-tests"), "data-performed-tests-delete=\"planned-case\" data-id=\"(\\d+)\"").Groups[1].Value;
        string url = $"/project/performed-tests/planned-case/{plannedId}/detail";

        var detail = await user.GetFromJsonAsync<JsonElement>(url + "-info");
        Assert.True(detail.GetProperty("HasQuickRowsGrid").GetBoolean() && detail.GetProperty("CanEditQuickRows").GetBoolean());
        var field = detail.GetProperty("QuickStyle").GetProperty("Fields")[0];
        int fieldId = field.GetProperty("Id").GetInt32();
        object Row(int? rowId, string value) => new { Id = rowId, Cells = new[] { new { QuickStyleFieldId = fieldId, Value = value } } };
        int variantId = detail.GetProperty("SelectedVariantId").GetInt32();
        await user.PostAsJsonAsync(url, new { Title = "Quick checks", SelectedVariantId = variantId, QuickRows = new[] { Row(null, "Open the cart"), Row(null, "Pay") } });
        var rows = (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("QuickRowsDataAsDictionary");
        string column = field.GetProperty("StableNameForGrid").GetString()!;
        // The second row moved up and the first one dropped: the stored rows follow the posted ones.
        var saved = await user.PostAsJsonAsync(url, new { Title = "Quick checks", SelectedVariantId = variantId, QuickRows = new[] { Row(rows[1].GetProperty("_ZT_HIDDEN_COLUMN").GetInt32(), "Pay now") } });
        Assert.Contains("\"IsSuccess\":true", await saved.Content.ReadAsStringAsync());
        rows = (await user.GetFromJsonAsync<JsonElement>(url + "-info")).GetProperty("QuickRowsDataAsDictionary");
        Assert.Equal(new[] { "Pay now" }, rows.EnumerateArray().Select(row => row.GetProperty(column).GetString()));
    }
}
