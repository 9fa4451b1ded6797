using System.IO;
using System.Web;

namespace Ralvenor.VoyagerLibrary.WebForms
{
    /// <summary>
    /// Serves "X.js.axd" as the script file "X.js" beside it, so that a page or control can ask for the script
    /// that belongs to it ("PerformTests.aspx.js.axd" is "PerformTests.aspx.js").
    /// </summary>
    public sealed class ScriptFileHandler : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            var path = context.Request.PhysicalPath;
            var scriptPath = path.Substring(0, path.Length - ".axd".Length);
            if (!File.Exists(scriptPath))
            {
                context.Response.StatusCode = 404;
                return;
            }

            context.Response.ContentType = "text/javascript";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.WriteFile(scriptPath);
        }
    }
}
