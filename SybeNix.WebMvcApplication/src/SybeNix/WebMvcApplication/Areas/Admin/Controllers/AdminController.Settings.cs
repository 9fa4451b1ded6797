using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

public sealed partial class AdminController : AdminMvcBaseController
{
    /// <summary>
    /// The project menu's "License": the admin area shows the server's licence on its system health page, among its checks.
    /// </summary>
    [HttpGet("settings")]
    public IActionResult Settings() => Redirect(Url.Content("~/admin/system-health"));
}
