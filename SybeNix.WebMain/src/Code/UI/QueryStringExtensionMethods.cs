using System;
using System.Web;
using System.Web.UI;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.WebForms;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMain.Code.UI
{
    public static class QueryStringExtensionMethods
    {
        public static QueryString SetFriendlyParameter(this QueryString qs, string name, string value)
        {
            // Remove optional braces. These exist to mark friendly parameters if needed.
            name = name.Trim(new [] {'{', '}'});
            // Replaces a "{name}" placeholder in the part before the query, e.g. "{id}" with "42";
            // every occurrence is replaced.
            qs.BeforeUrl = qs.BeforeUrl.Replace(string.Format("{{{0}}}", name), value);
            return qs;
        }

        public static QueryString RedirectIntelligent(this QueryString qs)
        {
            // Outside a page handler, such as a generic handler, fall back to the plain redirect.
            var page = HttpContext.Current.Handler as Page;
            if (page == null)
            {
                qs.Redirect();
                return qs;
            }

            // We simply use DevExp's version of redirect instead whenever possible.
            if (page.IsCallback)
            {
                // A callback response cannot carry a normal redirect, so the URL is passed to the
                // client script instead.
                ASPxWebControl.RedirectOnCallback(qs.AllUrl);
                return qs;
            }

            // When not in callback, the call below will occasionally fail
            // with an application exception because response-header has
            // already been written to the client. 
            try
            {
                qs.Redirect();
            }
            catch (ApplicationException apex)
            {
                // Only ApplicationException is caught; any other exception from the redirect
                // propagates.
                LogCentral.Current.LogWarn("Ignoring application exception while redirecting. Trying DevExpress redirect instead.", apex);

                // Too late for server.transfer, but DevExp's redirect seems to 
                // work even outside callbacks (although in a different way)?
                ASPxWebControl.RedirectOnCallback(qs.AllUrl);
            }

            return qs;
        }
    }
}
