/*
 * Sets up the review master page on full page loads. It fills a quick bar with the current
 * project's web user tools, or hides that bar's splitter pane when there is nothing to show. It
 * then passes the splitter and info-message handling to base helpers.
 */
using System;

using DevExpress.Web;

using JetBrains.Annotations;


using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
    public partial class TestCaseReviewMasterPage : SybeNixMasterPageBase
    {
        protected void Page_Load([UsedImplicitly] object sender, [NotNull] EventArgs e)
        {
            // Callback requests skip all pane and repeater setup, which runs only on full loads
            // and postbacks.
            if (Page.IsCallback)
                return;

            checkFillHideQuickBarSplitterPane();
            CheckHideSplitterPanes(MS);
            Page.HandleLoadInfoMessage(null);
        }

        private void checkFillHideQuickBarSplitterPane()
        {
            var project = WebFormsHost.Current.CurrentProject;
            // With no current project, or a null or empty tool list, the pane is hidden and the
            // repeater is never bound.
            if (project is null)
            {
                MS.GetPaneByName("QuickBarSplitterPane").Visible = false;
                return;
            }

            var pagesWithQuickbarItems = project.Settings.WebUserTools;
            if (pagesWithQuickbarItems is null || pagesWithQuickbarItems.Length == 0)
            {
                MS.GetPaneByName("QuickBarSplitterPane").Visible = false;
                return;
            }

            QuickBarItemsRepeater.DataSource = pagesWithQuickbarItems;
            QuickBarItemsRepeater.DataBind();
        }
    }
}
