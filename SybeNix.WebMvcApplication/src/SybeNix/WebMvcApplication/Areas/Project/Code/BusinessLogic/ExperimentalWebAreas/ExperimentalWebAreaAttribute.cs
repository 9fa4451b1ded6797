/*
 * Gates a controller or action behind an experimental area key. Before the action runs, it asks
 * ProjectExperimentalWebAreas whether the key is enabled. If the key is disabled, it returns a 404
 * carrying the disabled-area message instead of running the action.
 */
using System;

using Microsoft.AspNetCore.Mvc;

using Microsoft.AspNetCore.Mvc.Filters;

using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Code.Services;



namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;



[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]

public sealed class ExperimentalWebAreaAttribute(string areaKey) : Attribute, IAsyncActionFilter

{

    public string AreaKey { get; } = areaKey;



    public async System.Threading.Tasks.Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)

    {

        // If no IAppSettings service is registered, the check is skipped and the action runs.
        if (context.HttpContext.RequestServices.GetService(typeof(IAppSettings)) is IAppSettings settings &&

            !ProjectExperimentalWebAreas.IsEnabled(settings, AreaKey))

        {

            context.Result = new NotFoundObjectResult(ProjectExperimentalWebAreas.GetDisabledMessage());

            return;

        }

        await next();

    }

}
