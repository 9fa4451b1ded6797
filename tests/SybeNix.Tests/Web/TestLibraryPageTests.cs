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
    /// <summary>A signed-in project admin whose requests carry the antiforgery token of the page.</summary>
    async Task<HttpClient> SignInAsync(string projectId, string page)
    {
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        user.DefaultRequestHeaders.Add("RequestVerificationToken",
            Regex.Match(await user.GetStringAsync(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
        return user;
    }

    [Fact]
    public async Task AnImageInAReusableStepIsServedToTheSessionThatReadItsText()
    {
        string id = await server.CreateExampleProjectAsync("Reusable step image");
        using HttpClient user = await SignInAsync(id, "/project/test-library");
        await user.PostAsJsonAsync("/project/ui-settings/save", new { WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30, ReusableTestStepsEnabled = true });
        // The image as the HTML editor stores it: a file of the project's test case image folder, named by the placeholder.
        string file = Guid.NewGuid() + ".png";
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        string folder = server.WithProject(id, project => Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase"));
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, file), image);
        var block = new { ID = "", TestUnitID = 1, Title = "Sign in", StepsRaw = $"<p>Open the page</p><img src=\"http://pseudo-image-folder-path/{file}\">", ExpectedRaw = "", Note = "", Archived = false };
        JsonElement prepared = await (await user.PostAsJsonAsync("/project/reusable-test-steps/prepare", new
        {
            CapabilityID = "project.reusable-test-step.save", IdempotencyKey = Guid.NewGuid().ToString("N"), Arguments = new { block, expectedFingerprint = "" }
        })).Content.ReadFromJsonAsync<JsonElement>();
        await user.PostAsJsonAsync("/project/reusable-test-steps/commit", new
        {
            CapabilityID = "project.reusable-test-step.save", PreviewToken = prepared.GetProperty("Datum").GetProperty("Token").GetString()
        });

        JsonElement list = await user.GetFromJsonAsync<JsonElement>("/project/reusable-test-steps/read?operation=list");
        string steps = list.GetProperty("Datum").GetProperty("blocks")[0].GetProperty("StepsHtml").GetString()!;
        string source = Regex.Match(steps, "src=\"(/project/Attachment/GetInlineImage\\?id=[^\"]+)\"").Groups[1].Value;
        Assert.Equal(image, await user.GetByteArrayAsync(source));
        // The link's folder is registered for the session that read the text only.
        using HttpClient other = await SignInAsync(id, "/project/test-library");
        Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync(source)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync(source.Insert(source.LastIndexOf('/') + 1, "../"))).StatusCode);
    }
}
