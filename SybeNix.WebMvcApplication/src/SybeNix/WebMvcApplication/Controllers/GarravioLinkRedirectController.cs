using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Linking;

namespace SybeNix.WebMvcApplication.Controllers
{
    // The page behind the "~/garravio/…" links that WindowsClientServiceController.GenerateGarravioRedirectLink hands
    // out (the desktop client's "Copy link"): it opens the link in the desktop client. Moved from the MVC5
    // Controllers/SearchController.cs, which stays out of the build; the route is the one the links are made with.
    [Route("garravio/{**to}")]
    [AllowAnonymous]
    public class GarravioLinkRedirectController : Controller
    {
        [AllowAnonymous]
        [HttpGet]
        // GET: GarravioLinkRedirect
        public ActionResult Index(string to)
        {
            // Rebuilds the custom-scheme link from the path, trimming slashes at both ends so the
            // scheme is not followed by extra slashes. A null path throws.
            string redirToUrl = UrlScheme.Scheme + to.Trim('/');
            LogCentral.Current.Info("GARRAVIO://-redirecting to '" + redirToUrl + "'.");
            var m = new SybeNix.WebMvcApplication.ViewModels.GarravioLinkRedirect.GarravioLinkRedirectModel()
            {
                RedirectToUrl = redirToUrl
            };
            return View("Redirect", m);
        }
    }
}
