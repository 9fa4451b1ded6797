/*
 * Decides whether the request is in the mobile or desktop view. It then builds a link to the other
 * view through the FriendlyUrls switch route, with the current raw URL appended as ReturnUrl.
 */
using System;
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls.Resolvers;


namespace SybeNix.WebMain
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var isMobileView = WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));

            CurrentView = isMobileView ? "Mobile" : "Desktop";
            AlternateView = isMobileView ? "Desktop" : "Mobile";

            var switchViewRouteName = "AspNet.FriendlyUrls.SwitchView";
            var switchViewRoute = RouteTable.Routes[switchViewRouteName];
            // Without this route no switch URL can be built, so the control hides itself and
            // SwitchUrl stays null.
            if (switchViewRoute == null)
            {
                Visible = false;
                return;
            }

            var switchUrl = GetRouteUrl(switchViewRouteName, new { view = AlternateView, __FriendlyUrls_SwitchViews = true });
            switchUrl += "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl);

            SwitchUrl = switchUrl;
        }
    }
}
