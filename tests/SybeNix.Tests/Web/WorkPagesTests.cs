using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class WorkPagesTests(WebServerFixture server)
{
    [Fact]
    public async Task ATestUnitAndACaseWithTwoStepsAreCreatedAndReadBackFromTheLibraryPage()
    {
        var (id, _) = await server.CreateUpgradedProjectAsync("Iota");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        var unit = await WebServerFixture.PostFormAsync(user, "/project/test-library", "/project/test-library/create",
            new() { ["ItemKind"] = "unit", ["Title"] = "Login" });
        Assert.Equal(HttpStatusCode.Redirect, unit.StatusCode);
        string unitPath = unit.Headers.Location!.OriginalString;
        string unitId = unitPath.Split('/').Last();
        var testCase = await WebServerFixture.PostFormAsync(user, unitPath, "/project/test-library/create",
            new() { ["ItemKind"] = "case", ["ParentUnitId"] = unitId, ["Title"] = "Sign in" });
        string casePath = testCase.Headers.Location!.OriginalString;

        string casePage = await user.GetStringAsync(casePath);
        string variantId = Regex.Match(casePage, "name=\"VariantId\" value=\"(\\d+)\"").Groups[1].Value;
        var request = new HttpRequestMessage(HttpMethod.Post, "/project/test-library/case/variant-texts")
        {
            Content = new StringContent($$"""{"TestCaseId":{{casePath.Split('/').Last()}},"VariantId":{{variantId}},"TestStepsHtml":"<ol><li>Open the page</li><li>Enter the password</li></ol>"}""",
                System.Text.Encoding.UTF8, "application/json"),
        };
        Assert.Contains("\"IsSuccess\":true", await (await user.SendAsync(request)).Content.ReadAsStringAsync());

        string library = await user.GetStringAsync("/project/test-library");
        Assert.Contains("Login</a>", library);
        Assert.Contains($"href=\"{casePath}\"", library);
        Assert.Contains("<li>Open the page</li><li>Enter the password</li>", await user.GetStringAsync(casePath));
    }
}
