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
/// Turns a <see cref="HttpResponseException"/> thrown by an action into its response: its status code, with its text
/// as the problem details' detail, which the desktop client shows as the error's message.
/// </summary>
public sealed class HttpResponseExceptionFilterAttribute : ExceptionFilterAttribute
{
    public override void OnException(ExceptionContext context)
    {
        if (context.Exception is not HttpResponseException exception) return;
        int status = (int)exception.Response.StatusCode;
        context.Result = new ObjectResult(new ProblemDetails
        {
            Status = status,
            Title = exception.Response.ReasonPhrase,
            Detail = exception.Response.Content?.ReadAsStringAsync().GetAwaiter().GetResult()
        })
        {
            StatusCode = status,
            ContentTypes = { "application/problem+json" }
        };
        context.ExceptionHandled = true;
    }
}
