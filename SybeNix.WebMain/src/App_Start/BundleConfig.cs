using System.Web.Optimization;

namespace SybeNix.WebMain.App_Start
{
    /// <summary>
    /// The script and style bundles the master page renders.
    /// </summary>
    public static class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            bundles.Add(new ScriptBundle("~/bundles/site").Include("~/Scripts/lib/jquery.min.js", "~/Scripts/site.js"));
            bundles.Add(new StyleBundle("~/bundles/styles").Include("~/design/site.css"));
        }
    }
}
