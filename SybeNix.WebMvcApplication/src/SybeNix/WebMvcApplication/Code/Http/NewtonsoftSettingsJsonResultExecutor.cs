using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace SybeNix.WebMvcApplication.Code.Http;

/// <summary>
/// Writes a JsonResult whose serializer settings are Newtonsoft.Json's (the comment, edit-presence and library
/// maintenance actions) with Newtonsoft.Json; every other JsonResult goes to MVC's own executor.
/// </summary>
internal sealed class NewtonsoftSettingsJsonResultExecutor(IActionResultExecutor<JsonResult> inner) : IActionResultExecutor<JsonResult>
{
	public Task ExecuteAsync(ActionContext context, JsonResult result)
	{
		if (result.SerializerSettings is not Newtonsoft.Json.JsonSerializerSettings settings)
			return inner.ExecuteAsync(context, result);
		HttpResponse response = context.HttpContext.Response;
		response.ContentType = result.ContentType ?? "application/json; charset=utf-8";
		if (result.StatusCode is int status)
			response.StatusCode = status;
		return response.WriteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(result.Value, settings));
	}

	/// <summary>Puts this executor in front of the one MVC registered.</summary>
	internal static void Register(IServiceCollection services)
	{
		ServiceDescriptor registered = services.Last(descriptor => descriptor.ServiceType == typeof(IActionResultExecutor<JsonResult>));
		services.AddSingleton<IActionResultExecutor<JsonResult>>(provider => new NewtonsoftSettingsJsonResultExecutor(
			(IActionResultExecutor<JsonResult>)ActivatorUtilities.CreateInstance(provider, registered.ImplementationType!)));
	}
}
