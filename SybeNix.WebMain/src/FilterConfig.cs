/*
 * Adds MVC's HandleErrorAttribute as a global filter applied to every action.
 */
using System.Web.Mvc;

namespace SybeNix.WebMain
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
