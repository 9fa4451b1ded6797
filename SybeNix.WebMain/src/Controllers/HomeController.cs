namespace SybeNix.WebMain.Controllers
{
    using System.Web.Mvc;

    /// <summary>
    /// Summary description for HomeController
    /// </summary>
    public class HomeController : Controller
    {
        /// <summary>
        /// Indexes this instance.
        /// </summary>
        /// <returns>The view.</returns>
        public ActionResult Index()
        {
            return this.View();
        }
    }
}
