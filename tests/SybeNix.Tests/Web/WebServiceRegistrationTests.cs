using System.Net;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class WebServiceRegistrationTests(WebServerFixture server)
{
    /// <summary>
    /// Every controller is made as the framework makes it for a request, from the program's own
    /// registrations, and none keeps a non-nullable field of its own empty.
    /// </summary>
    [Fact]
    public void EveryControllerIsCreatedWithItsServicesAndFields()
    {
        var feature = new ControllerFeature();
        server.Services.GetRequiredService<ApplicationPartManager>().PopulateFeature(feature);
        var activator = server.Services.GetRequiredService<IControllerActivator>();
        var accessor = server.Services.GetRequiredService<IHttpContextAccessor>();
        var nullability = new NullabilityInfoContext();
        var failures = new List<string>();
        foreach (TypeInfo controllerType in feature.Controllers)
        {
            using IServiceScope scope = server.Services.CreateScope();
            var httpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
            httpContext.Features.Set<IAnonymousIdFeature>(new AnonymousIdFeature());
            accessor.HttpContext = httpContext;
            var context = new ControllerContext(new ActionContext(httpContext, new RouteData(),
                new ControllerActionDescriptor { ControllerTypeInfo = controllerType }));
            object controller;
            try
            {
                controller = activator.Create(context);
            }
            catch (Exception exception)
            {
                failures.Add($"{controllerType.FullName}: {exception.GetBaseException().Message}");
                continue;
            }
            for (Type? type = controllerType; type != null && type.Assembly == controllerType.Assembly; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!field.FieldType.IsValueType && field.GetValue(controller) == null
                        && nullability.Create(field).WriteState == NullabilityState.NotNull)
                        failures.Add($"{controllerType.FullName}: field {field.Name} ({field.FieldType.Name}) left empty");
        }
        accessor.HttpContext = null;
        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }

    [Fact]
    public async Task CiRequirementsAndReportDesignerPagesAnswerTheProjectAdministrator()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string projectId = await server.CreateUpgradedProjectAsync(admin, "Services");
        using HttpClient user = await server.SignInProjectAsync(projectId);

        var ci = await user.GetAsync("/project/ci");
        Assert.Equal(HttpStatusCode.OK, ci.StatusCode);
        Assert.Contains("name=\"testRunId\"", await ci.Content.ReadAsStringAsync());

        var requirements = await user.PostAsync("/project/requirements/save-object-attributes",
            JsonContent.Create(new { Id = 0, ItemKind = "chapter" }));
        Assert.Equal(HttpStatusCode.OK, requirements.StatusCode);
        Assert.False((await requirements.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

        // A missing report is the caller's mistake.
        Assert.Equal(HttpStatusCode.BadRequest, (await user.GetAsync("/project/report-designer/versions")).StatusCode);
    }
}
