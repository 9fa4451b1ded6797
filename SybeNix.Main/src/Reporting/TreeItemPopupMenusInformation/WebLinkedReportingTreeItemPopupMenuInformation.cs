using System.Drawing;
using System.Globalization;
using DevExpress.XtraBars;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    /// <summary>
    /// A report menu entry that opens a report page of the browser client, signed in as the current
    /// user; the popup menu shows these entries only while the project shows web links.
    /// </summary>
    public class WebLinkedReportingTreeItemPopupMenuInformation : IReportingTreeItemPopupMenuInformation
    {
        private static readonly System.Resources.ResourceManager Texts = new System.Resources.ResourceManager("SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.WebContextResources", typeof(WebLinkedReportingTreeItemPopupMenuInformation).Assembly);

        public WebLinkedReportKind? Kind { get; set; }

        /// <summary>The page, relative to the web server's root.</summary>
        public string Destination { get; set; }

        public Image MenuImage { get; set; }
        public string MenuText { get; set; }
        public ItemClickEventHandler Handler { get; set; }

        /// <summary>The release overview; for a test run, with that run as the release's target.</summary>
        public static void AddReleaseOverview(ReportingTreeItemPopupMenusInformationBase information)
        {
            var destination = information.Item is TestRun run
                ? "project/releases/overview?targetRunIds=" + run.ID.ToString(CultureInfo.InvariantCulture)
                : "project/releases/overview";
            add(information, "ReleaseOverview", destination, WebLinkedReportKind.ReleaseOverview);
        }

        /// <summary>The project's quality lenses.</summary>
        public static void AddQualityReports(ReportingTreeItemPopupMenusInformationBase information)
            => add(information, "QualityReports", "project/quality-lenses", null);

        private static void add(ReportingTreeItemPopupMenusInformationBase information, string key, string destination, WebLinkedReportKind? kind)
        {
            information.MenuEntries.Add(new WebLinkedReportingTreeItemPopupMenuInformation
            {
                Kind = kind,
                Destination = destination,
                MenuText = Texts.GetString(key),
                Handler = (_, _) => WebAccessOpenFromWindowsUiController.CheckOpen(destination),
            });
        }
    }
}
