/*
 * Checks that the CI page, the requirements service and the report designer each answer a
 * project's administrator on an upgraded project. A refused request there comes back as the
 * endpoint's own answer, not as a server failure.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class WebServiceRegistrationTests(WebServerFixture server)
{
    [Fact]
    public async Task CiRequirementsAndReportDesignerPagesAnswerTheProjectAdministrator()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "Services");
        using HttpClient user = await server.SignInProjectAsync(projectId);

        var ci = await user.GetAsync("/project/ci");
        Assert.Equal(HttpStatusCode.OK, ci.StatusCode);
        // The CI page holds the form's testRunId field.
        Assert.Contains("name=\"testRunId\"", await ci.Content.ReadAsStringAsync());

        var requirements = await user.PostAsync("/project/requirements/save-object-attributes",
            JsonContent.Create(new { Id = 0, ItemKind = "chapter" }));
        Assert.Equal(HttpStatusCode.OK, requirements.StatusCode);
        // Saving the attributes of item 0 answers 200 with success false, so the request reaches
        // the handler and is refused in its answer.
        Assert.False((await requirements.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

        // A missing report is the caller's mistake.
        Assert.Equal(HttpStatusCode.BadRequest, (await user.GetAsync("/project/report-designer/versions")).StatusCode);
    }
}
