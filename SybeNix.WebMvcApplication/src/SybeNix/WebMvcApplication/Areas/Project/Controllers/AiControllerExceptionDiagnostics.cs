using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Logs an AI exception that a controller action handled itself, labelled with controller and action.
/// </summary>
internal static class AiControllerExceptionDiagnostics
{
    public static void LogHandledAiException(ILogger logger, Exception exception, string controllerName, string actionName) =>
        AiHandledExceptionLogger.Log(logger, exception, controllerName + "." + actionName);
}
