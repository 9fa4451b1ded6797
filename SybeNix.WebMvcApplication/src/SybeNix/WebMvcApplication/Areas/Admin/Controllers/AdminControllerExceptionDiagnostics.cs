/*
 * Extension methods on ILogger that pass a handled exception to AiHandledExceptionLogger.Log with
 * a message naming the controller and action. The action name comes from the calling member
 * through CallerMemberName unless the caller supplies it, so callers normally pass only the
 * exception and controller name.
 */
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

internal static class AdminControllerExceptionDiagnostics
{
    public static void LogHandledException(
        this ILogger logger,
        Exception exception,
        string controllerName,
        [System.Runtime.CompilerServices.CallerMemberName] string actionName = null)
    {
        AiHandledExceptionLogger.Log(
            logger,
            exception,
            $"Handled admin controller exception in {controllerName}.{actionName}.");
    }

    /// <summary>
    /// Same forwarding as LogHandledException, except that the message labels the exception as
    /// coming from an AI controller.
    /// </summary>
    public static void LogHandledAiException(
        this ILogger logger,
        Exception exception,
        string controllerName,
        [System.Runtime.CompilerServices.CallerMemberName] string actionName = null)
    {
        AiHandledExceptionLogger.Log(
            logger,
            exception,
            $"Handled AI controller exception in {controllerName}.{actionName}.");
    }
}
