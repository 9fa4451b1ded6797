using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.Http;

/// <summary>
/// Ends a service call with the given response (status code and text), as the client's calls
/// expect from the service's error paths.
/// </summary>
public sealed class HttpResponseException(HttpResponseMessage response) : Exception(response.ReasonPhrase)
{
    public HttpResponseMessage Response { get; } = response;
}

/// <summary>
/// Turns a <see cref="HttpResponseException"/> thrown by an action into its response.
/// </summary>
public sealed class HttpResponseExceptionFilterAttribute : ExceptionFilterAttribute
{
    public override void OnException(ExceptionContext context)
    {
        if (context.Exception is not HttpResponseException exception) return;
        context.Result = new ContentResult
        {
            StatusCode = (int)exception.Response.StatusCode,
            Content = exception.Response.Content?.ReadAsStringAsync().GetAwaiter().GetResult(),
            ContentType = "text/plain; charset=utf-8"
        };
        context.ExceptionHandled = true;
    }
}
