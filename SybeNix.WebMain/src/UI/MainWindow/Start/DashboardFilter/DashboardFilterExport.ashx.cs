/*
 * Sends a dashboard filter to the browser as an XML file download. The filter is looked up by the
 * integer "filter" request parameter in the current project's filter manager. It is then
 * serialized with ToXml and written to the response. The handler asks for session state so that
 * the current project can be resolved for the request.
 */
using System;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    /// <summary>
    /// Handler responsible for exporting filter to XML.
    /// </summary>
    public class DashboardFilterExport : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(System.Web.HttpContext context)
        {                        
            SybeNix.Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(context.Request["filter"]));
            // If no filter matches the ID, nothing is written and the response stays empty.
            if (filter != null)
            {
                string xml = filter.ToXml();

                // The no-cache header and an expiry at DateTime.MinValue make the browser fetch
                // every export again instead of reusing a stored copy.
                context.Response.AddHeader("Cache-Control", "no-cache");
                context.Response.Cache.SetExpires(DateTime.MinValue);
                context.Response.ContentType = "text/xml;name=" + filter.Name + ".xml";
                // The filter name, percent-encoded, is used as the download file name: quoted in
                // filename and as UTF-8 in filename*.
                string encodedName = Uri.EscapeDataString(filter.Name + ".xml");
                context.Response.AddHeader("content-disposition", "attachment;filename=\"" + encodedName + "\";filename*=UTF-8''" + encodedName);
                context.Response.Write(xml);                
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
