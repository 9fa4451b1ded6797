using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public enum ProjectUserNavigationSelection
{
    UserOverview
}

/// <summary>
/// Marks which entry of the user pages' navigation the action belongs to.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SetProjectUserNavigationItemAttribute(ProjectUserNavigationSelection selection) : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (context.Controller is Controller controller)
            controller.ViewData[nameof(ProjectUserNavigationSelection)] = selection;
    }
}
