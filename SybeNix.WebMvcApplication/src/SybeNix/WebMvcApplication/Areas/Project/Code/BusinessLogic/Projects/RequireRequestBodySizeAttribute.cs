using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

/// <summary>
/// Refuses a request whose body is larger than the given number of bytes with 413.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RequireRequestBodySizeAttribute(long maximumBytes) : Attribute, IResourceFilter
{
    public void OnResourceExecuting(ResourceExecutingContext context)
    {
        if (context.HttpContext.Request.ContentLength > maximumBytes)
            context.Result = new StatusCodeResult(StatusCodes.Status413PayloadTooLarge);
    }

    public void OnResourceExecuted(ResourceExecutedContext context)
    {
    }
}
