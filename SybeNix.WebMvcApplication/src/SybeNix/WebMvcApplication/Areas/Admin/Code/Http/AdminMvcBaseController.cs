using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Http;

/// <summary>
/// Base of the admin controllers: the app manager, settings, toasts and the exception wrapper.
/// </summary>
public abstract class AdminMvcBaseController(
    AdminAppManager manager,
    IToastNotification toastNotification,
    IWebHostEnvironment webHostEnvironment) : Controller
{
    public AdminAppManager Am { get; } = manager;
    protected AdminAppManager AppHost => Am;
    public IAppSettings AppSettings => Am.Settings;
    public ILogger Logger => Am.Logger;
    public IToastNotification ToastNotification { get; } = toastNotification;
    public IWebHostEnvironment WebHostEnvironment { get; } = webHostEnvironment;

    /// <summary>
    /// Logs to the framework logger and the central log, then rethrows so the error pipeline
    /// still produces the response.
    /// </summary>
    protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func) where T : IActionResult
    {
        try
        {
            return await func();
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, exc.Message);
            Current.Error(exc, exc.Message);
            throw;
        }
    }

    // For actions whose branches return different kinds of results.
    protected Task<IActionResult> DoCallExceptionWrapped(Func<Task<IActionResult>> func) => DoCallExceptionWrapped<IActionResult>(func);

    protected IActionResult DoCallExceptionWrapped(Func<IActionResult> func) => DoCallExceptionWrapped<IActionResult>(func);

    protected T DoCallExceptionWrapped<T>(Func<T> func) where T : IActionResult
    {
        try
        {
            return func();
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, exc.Message);
            Current.Error(exc, exc.Message);
            throw;
        }
    }
}
