/*
 * Answers an anonymous HTTP GET with the plain text "Pong" and does no other work.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace SybeNix.WebMvcApplication.Controllers
{
  public class PingController : Controller
  {
    [AllowAnonymous]
    [HttpGet]
    public ActionResult Index()
    {
      return Content("Pong");
    }
  }
}
