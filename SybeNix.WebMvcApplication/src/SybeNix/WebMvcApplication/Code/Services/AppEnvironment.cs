/*
 * Exposes the web host's content root as the application base folder through IAppEnvironment, and
 * reads it on each access.
 */
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.Services;

public sealed class AppEnvironment : IAppEnvironment
{
    private IWebHostEnvironment webHostEnvironment;
    public AppEnvironment(IWebHostEnvironment webHostEnvironment)
    {
        this.webHostEnvironment = webHostEnvironment;
    }
    public string AppBaseFolderPath => webHostEnvironment.ContentRootPath;
}
