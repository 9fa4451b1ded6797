using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace SybeNix.WebMvcApplication.Code.Http;

/// <summary>
/// Renders a view to a string, for HTML that is sent on as content (PDF export, desktop views).
/// </summary>
public interface IViewRenderService
{
    Task<string> RenderPartialView(Controller controller, string viewName, object model);
}

public sealed class ViewRenderService(ICompositeViewEngine viewEngine) : IViewRenderService
{
    public async Task<string> RenderPartialView(Controller controller, string viewName, object model)
    {
        // A path ("~/…", "/…") names the view file; a bare name is looked up like View(name).
        ViewEngineResult result = viewName.StartsWith('~') || viewName.StartsWith('/')
            ? viewEngine.GetView(null, viewName, false)
            : viewEngine.FindView(controller.ControllerContext, viewName, false);
        if (!result.Success)
            throw new InvalidOperationException($"View '{viewName}' not found.");

        controller.ViewData.Model = model;
        await using var writer = new StringWriter();
        var viewContext = new ViewContext(controller.ControllerContext, result.View, controller.ViewData,
            controller.TempData, writer, new HtmlHelperOptions());
        await result.View.RenderAsync(viewContext);
        return writer.ToString();
    }
}
