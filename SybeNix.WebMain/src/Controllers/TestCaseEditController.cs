namespace SybeNix.WebMain.Controllers
{
    using System.Web.Mvc;

    /// <summary>
    /// Test-Fall Edit-Controller.
    /// </summary>
    public class TestCaseEditController : Controller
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
