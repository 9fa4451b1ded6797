using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls;

namespace SybeNix.WebMain.App_Start
{
    /// <summary>
    /// The short URLs the pages link to ("~/login", "~/testrun/run" …), the hubs' messages and extensionless
    /// URLs for the other pages.
    /// </summary>
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.MapHubs();
            routes.MapPageRoute("login", "login", "~/UI/Entrance/LogIn.aspx");
            routes.MapPageRoute("error", "error", "~/UI/Helper/Error.aspx");
            routes.MapPageRoute("start", "start", "~/UI/MainWindow/Start/Index.aspx");
            routes.MapPageRoute("packages", "packages", "~/UI/MainWindow/Packages/Index.aspx");
            routes.MapPageRoute("testplansandruns", "testplansandruns", "~/UI/MainWindow/TestPlansAndRuns/Index.aspx");
            routes.MapPageRoute("reviews", "reviews", "~/UI/MainWindow/Reviews/Index.aspx");
            routes.MapPageRoute("search", "search", "~/UI/MainWindow/Search/Index.aspx");
            routes.MapPageRoute("testruns", "testruns", "~/UI/TestPlansAndRuns/TestRuns/CurrentTestRuns.aspx");
            routes.MapPageRoute("testrun.new", "testrun/new", "~/UI/TestPlansAndRuns/TestRuns/QueryTestRunStartParameters.aspx");
            routes.MapPageRoute("testrun.run", "testrun/run", "~/UI/TestPlansAndRuns/TestRuns/PerformTests.aspx");
            routes.MapPageRoute("testrun", "testrun/{id}", "~/UI/TestPlansAndRuns/TestRuns/TestRunDetails.aspx");
            routes.MapPageRoute("testcase.edit", "testcase/edit/{id}", "~/UI/TestUnitsAndCases/TestCases/TestCaseEdit.aspx", false, new RouteValueDictionary { { "id", string.Empty } });
            routes.MapPageRoute("testcase", "testcase/{id}", "~/UI/TestUnitsAndCases/TestCases/TestCaseDetails.aspx");
            routes.MapPageRoute("report", "report/{id}", "~/UI/Reporting/ShowReport.aspx");
            routes.MapPageRoute("home", string.Empty, "~/UI/MainWindow/Start/Index.aspx");
            routes.EnableFriendlyUrls();
        }
    }
}
