/*
 * Renders a summary dashboard for one test container, test plan, test environment or test run: a
 * pie chart of test result counts, a legend, header labels and report links. A Refresh overload
 * turns the object's ID and type name into a call to the matching fill method. That method loads
 * the object, builds a grouped SQL query with getQuery, runs it and passes the table to
 * applyDataSource. applyDataSource keeps the latest table in session state and calls
 * fillDistinctChart, which builds the pie series, its palette and the legend repeater. The fill
 * method then sets the header labels, hides summary rows that do not apply to that object type,
 * and adds report menu items to the popup menu.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Web;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Web;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Data.SqlTypes;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.WebMain.UI.MainWindow.Packages;

namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns
{
    public partial class DashboardControl : SybeNixUserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    
        #region SelectedTreeObject

        /// <summary>
        /// Backing field for SelectedTreeObject; it stays null until a NeedTreeNode handler or an
        /// outside caller assigns it through the setter.
        /// </summary>
        IVirtualListItem _selectedTreeObject = null;


        public IVirtualListItem SelectedTreeObject
        {
            // Lazy lookup: while no object is set, NeedTreeNode is raised so a subscriber can push
            // one in through the setter. The field is returned afterwards, so the result is still
            // null when there is no subscriber or the handler assigns nothing.
            get 
            {
                if (_selectedTreeObject == null)
                {
                    if (NeedTreeNode != null)
                    {
                        NeedTreeNode(this, null);
                    }
                }
                return _selectedTreeObject; 
            }
            set { _selectedTreeObject = value; }
        }

        public event EventHandler NeedTreeNode;

        #endregion

        /// <summary>
        /// Last result table, kept in Session under a key prefixed with UniqueControlID so that
        /// several instances of this control in one session do not overwrite each other's data.
        /// </summary>
        public DataTable CachedDatasource
        {
            get => (DataTable)Session[UniqueControlID + ".CachedDatasource"];
            set => Session[UniqueControlID + ".CachedDatasource"] = value;
        }

        /// <summary>
        /// Reloads chart and labels for the object given by ID and type name, without changing the
        /// chart size.
        /// </summary>
        public void Refresh(object oId, object oType)
        {
            int id = ConvertHelper.ToInt32(oId);
            string type = ConvertHelper.ToString(oType);

            fillTestCasesDashboard(type, id);
        }

        /// <summary>
        /// Same as the two-argument Refresh, then resizes the chart from CSS-like size strings.
        /// </summary>
        public void Refresh(object oId, object oType,  object width, object height)
        {
            int id = ConvertHelper.ToInt32(oId);
            string type = ConvertHelper.ToString(oType);

            fillTestCasesDashboard(type, id);

            string Width = ConvertHelper.ToString(width);
            string Height = ConvertHelper.ToString(height);

            // Strips the unit so that, for example, "640px" becomes "640" and then 640 before it
            // is applied as a pixel size.
            Width = Width.Replace("px", string.Empty);
            Height = Height.Replace("px", string.Empty);

            int iWidth = ConvertHelper.ToInt32(Width); 
            int iHeight = ConvertHelper.ToInt32(Height); 

            updateUI(iWidth, iHeight);
        }

        void fillTestCasesDashboard(string type, int id)
        {
            // Matching is case-insensitive because the type is lowered first, so "TestPlan" and
            // "testplan" both reach the test plan branch. An unknown type matches no case, so
            // nothing is reloaded and the control keeps its previous contents.
            switch (type.ToLowerInvariant())
            {
                case "testcontainer":
                    fillTestContainerDashboard(id);
                    break;
                case "testplan":
                    fillTestPlanDashboard(id);
                    break;
                case "testenvironment":
                    fillTestEnvironmentDashboard(id);
                    break;
                case "testrun":
                    fillTestRunDashboard(id);
                    break;
            }
        }

        void updateUI(int width, int height)
        {
            DashboardTestResultsChartControl.Height = height;
            DashboardTestResultsChartControl.Width = width;
        }

        /// <summary>
        /// Fills the dashboard for a test container. Here all three summary rows stay visible:
        /// child test plans, child test runs and packages, each counted across the whole subtree
        /// through the hierarchy IDs.
        /// </summary>
        void fillTestContainerDashboard(int oId)
        {
            TestContainer testContainer = WebFormsHost.Current.CurrentProject.TestContainerManager.GetTestContainerByID(oId);

            // The hierarchy ID string is reused twice: as the LIKE prefix in the chart query and
            // as input to the deep child counts below.
            var myHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(testContainer);

            string query = getQuery(oId, myHierarchyIDs, nameof(TestContainer));
            var resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
            // With no result rows, a single placeholder row is added (Count 1, Percent 100, the
            // empty result's name). The pie then shows one full slice instead of rendering empty.
            if (resultDataTable.Rows.Count <= 0)
            {
                var row = resultDataTable.NewRow();
                resultDataTable.Rows.Add(row);
                row["Count"] = 1;
                row["Result"] = TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                row["Percent"] = 100d;
            }

            // The chart is filled before the null check, so it is drawn even when no container was
            // found for the ID.
            applyDataSource(resultDataTable);
        
            if (testContainer != null)
            {
                NodeTypeName.Text = testContainer.UserReadableObjectType;
                TestPlansSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildTestPlansDeepFlat(myHierarchyIDs, true));
                TestRunsSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildTestRunsDeepFlat(myHierarchyIDs, true));
                TestPackagesSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildPackagesDeep(myHierarchyIDs));

                TestObjectNameLabel.Text = System.Web.HttpUtility.HtmlEncode(testContainer.Name);

                //
                // Report Menu Items
                //
                var items = ReportItemController.SelectReportItems(nameof(TestContainer), testContainer.ID);
                // The whole menu row is shown only when at least one report item exists for this
                // object.
                DashboardMenuCell.Visible = items.Count > 0;
                bool firstrun = true;
                foreach (var oneMenuItem in items)
                {
                    string hash = ConvertHelper.ToString(oneMenuItem.Hash);
                    // Items are keyed by their hash as menu item name; one that is already in the
                    // popup menu is skipped, so repeated refreshes do not add duplicates.
                    if (ASPxPopupMenu1.Items.FindByName(hash) == null)
                    {
                        // BeginGroup is true only for the first item actually added in this pass,
                        // which starts a new group ahead of the report links.
                        var item = new DevExpress.Web.MenuItem()
                        {
                            Name = hash,
                            Text = oneMenuItem.MenuText,
                            NavigateUrl = oneMenuItem.Url,
                            Target = "_blank",
                            BeginGroup = firstrun
                        };

                        ASPxPopupMenu1.Items.Add(item);
                        firstrun = false;
                    }
                }

                // ":d" writes the short date of the current culture. The whole text, including the
                // user name, is HTML-encoded because the Literal writes it out as raw markup.
                ModifiedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{testContainer.DateModified:d}, {testContainer.UserModified.NameIntelli}");
                CreatedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{testContainer.DateCreated:d}, {testContainer.UserCreated.NameIntelli}");
            }
            else
            {
                // When the object is missing, the "Reports" menu entry and the modified/created
                // lines are hidden. The other labels keep whatever text they had.
                var reportingMenu = ASPxPopupMenu1.Items.FindByName("Reports");
                if (reportingMenu != null)
                {
                    reportingMenu.Visible = false;
                }

                ModifiedLabel.Visible = false;
                CreatedLabel.Visible = false;
            }
        }

        /// <summary>
        /// Fills the dashboard for a test plan. Only the test run count applies, so the plan and
        /// package summary rows are hidden.
        /// </summary>
        void fillTestPlanDashboard(int oId)
        {
            TestPlan oSelectedTestPlan = WebFormsHost.Current.CurrentProject.TestPlanManager.GetTestPlanByID(oId);

            var myHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(oSelectedTestPlan);

            string query = getQuery(oId, myHierarchyIDs, nameof(TestPlan));
            var resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
            if (resultDataTable.Rows.Count <= 0)
            {
                var row = resultDataTable.NewRow();
                resultDataTable.Rows.Add(row);
                row["Count"] = 1;
                row["Result"] = TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                row["Percent"] = 100d;
            }

            applyDataSource(resultDataTable);

            if (oSelectedTestPlan != null)
            {
                NodeTypeName.Text = oSelectedTestPlan.UserReadableObjectType;
                // The run count is computed from the plan's deep, flat run list, using a fresh
                // AdHocBusinessLogicCache for this call only.
                TestRunsSummaryLabel.Text = ConvertHelper.ToString(oSelectedTestPlan.GetAllTestRunsDeepFlat(new AdHocBusinessLogicCache()).Count);

                TestObjectNameLabel.Text = System.Web.HttpUtility.HtmlEncode(oSelectedTestPlan.Name);

                TestPlansSummaryPanel.Visible = false;
                TestPackagesSummaryPanel.Visible = false;

                //
                // Report Menu Items
                //
                var items = ReportItemController.SelectReportItems(nameof(TestPlan), oSelectedTestPlan.ID);
                DashboardMenuCell.Visible = items.Count > 0;
                bool firstrun = true;
                foreach (var oneMenuItem in items)
                {
                    string hash = ConvertHelper.ToString(oneMenuItem.Hash);
                    if (ASPxPopupMenu1.Items.FindByName(hash) == null)
                    {
                        var item = new DevExpress.Web.MenuItem()
                        {
                            Name = hash,
                            Text = oneMenuItem.MenuText,
                            NavigateUrl = oneMenuItem.Url,
                            Target = "_blank",
                            BeginGroup = firstrun
                        };

                        ASPxPopupMenu1.Items.Add(item);
                        firstrun = false;
                    }
                }

                ModifiedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{oSelectedTestPlan.DateModified:d}, {oSelectedTestPlan.UserModified.NameIntelli}");
                CreatedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{oSelectedTestPlan.DateCreated:d}, {oSelectedTestPlan.UserCreated.NameIntelli}");
            }
            else
            {
                var reportingMenu = ASPxPopupMenu1.Items.FindByName("Reports");
                if (reportingMenu != null)
                {
                    reportingMenu.Visible = false;
                }
                ModifiedLabel.Visible = false;
                CreatedLabel.Visible = false;
            }
        }


        /// <summary>
        /// Fills the dashboard for a test environment. The run count comes straight from its
        /// TestRuns collection, and the plan and package rows are hidden.
        /// </summary>
        void fillTestEnvironmentDashboard(int oId)
        {
            TestEnvironment te = WebFormsHost.Current.CurrentProject.TestEnvironmentManager.GetTestEnvironmentByID(oId);

            var myHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(te);

            string query = getQuery(oId, myHierarchyIDs, nameof(TestEnvironment));
            var resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
            if (resultDataTable.Rows.Count <= 0)
            {
                var row = resultDataTable.NewRow();
                resultDataTable.Rows.Add(row);
                row["Count"] = 1;
                row["Result"] = TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                row["Percent"] = 100d;
            }

            applyDataSource(resultDataTable);

            if (te != null)
            {
                NodeTypeName.Text = te.UserReadableObjectType;
                TestRunsSummaryLabel.Text = ConvertHelper.ToString(te.TestRuns.Count);

                TestObjectNameLabel.Text = System.Web.HttpUtility.HtmlEncode(te.Name);

                TestPlansSummaryPanel.Visible = false;
                TestPackagesSummaryPanel.Visible = false;

                //
                // Report Menu Items
                //
                var items = ReportItemController.SelectReportItems(nameof(TestEnvironment), te.ID);
                DashboardMenuCell.Visible = items.Count > 0;
                bool firstrun = true;
                foreach (var oneMenuItem in items)
                {
                    string hash = ConvertHelper.ToString(oneMenuItem.Hash);
                    if (ASPxPopupMenu1.Items.FindByName(hash) == null)
                    {
                        var item = new DevExpress.Web.MenuItem()
                        {
                            Name = hash,
                            Text = oneMenuItem.MenuText,
                            NavigateUrl = oneMenuItem.Url,
                            Target = "_blank",
                            BeginGroup = firstrun
                        };

                        ASPxPopupMenu1.Items.Add(item);
                        firstrun = false;
                    }
                }

                ModifiedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{te.DateModified:d}, {te.UserModified.NameIntelli}");
                CreatedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{te.DateCreated:d}, {te.UserCreated.NameIntelli}");
            }
            else
            {
                var reportingMenu = ASPxPopupMenu1.Items.FindByName("Reports");
                if (reportingMenu != null)
                {
                    reportingMenu.Visible = false;
                }

                ModifiedLabel.Visible = false;
                CreatedLabel.Visible = false;
            }
        }


        /// <summary>
        /// Fills the dashboard for a single test run. All summary rows and the spacer row are
        /// hidden, leaving only the name, the dates and the chart.
        /// </summary>
        void fillTestRunDashboard(int oId)
        {
            TestRun oSelectedTestRun = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestRunByID(oId);

            var myHierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(oSelectedTestRun);

            string query = getQuery(oId, myHierarchyIDs, nameof(TestRun));
            var resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
            if (resultDataTable.Rows.Count <= 0)
            {
                var row = resultDataTable.NewRow();
                resultDataTable.Rows.Add(row);
                row["Count"] = 1;
                row["Result"] = TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                row["Percent"] = 100d;
            }

            applyDataSource(resultDataTable);
           
            if (oSelectedTestRun != null)
            {
                NodeTypeName.Text = oSelectedTestRun.UserReadableObjectType;
                TestPlansSummaryPanel.Visible = false;
                TestRunsSummaryPanel.Visible = false;
                TestPackagesSummaryPanel.Visible = false;
                SpacerPanel.Visible = false;
                TestObjectNameLabel.Text = System.Web.HttpUtility.HtmlEncode(oSelectedTestRun.Name);

                //
                // Report Menu Items
                //
                var items = ReportItemController.SelectReportItems(nameof(TestRun), oSelectedTestRun.ID);
                DashboardMenuCell.Visible = items.Count > 0;
                bool firstrun = true;
                foreach (var oneMenuItem in items)
                {
                    string hash = ConvertHelper.ToString(oneMenuItem.Hash);
                    if (ASPxPopupMenu1.Items.FindByName(hash) == null)
                    {
                        var item = new DevExpress.Web.MenuItem()
                        {
                            Name = hash,
                            Text = oneMenuItem.MenuText,
                            NavigateUrl = oneMenuItem.Url,
                            Target = "_blank",
                            BeginGroup = firstrun
                        };

                        ASPxPopupMenu1.Items.Add(item);
                        firstrun = false;
                    }
                }

                ModifiedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{oSelectedTestRun.DateModified:d}, {oSelectedTestRun.UserModified.NameIntelli}");
                CreatedLabel.Text = System.Web.HttpUtility.HtmlEncode($"{oSelectedTestRun.DateCreated:d}, {oSelectedTestRun.UserCreated.NameIntelli}");
            }
            else
            {
                var reportingMenu = ASPxPopupMenu1.Items.FindByName("Reports");
                if (reportingMenu != null)
                {
                    reportingMenu.Visible = false;
                }

                ModifiedLabel.Visible = false;
                CreatedLabel.Visible = false;
            }
        }

        /// <summary>
        /// Builds the SQL for the chart. It returns one row per test result name with 'Result',
        /// 'Count' and 'Percent', where Percent is the group's share of all matching rows. For
        /// example, 3 rows of one result and 1 of another give 75.0 and 25.0.
        /// </summary>
        static string getQuery(int id, string phIds, string type)
        {
            // The default filter "1=1" applies when the type is unknown or phIds is empty. Only
            // IsActive then restricts the rows.
            string where = "1=1";

            switch (type.ToLowerInvariant())
            {
                case "testcontainer":
                    // For each type, the filter keeps the object itself by ID plus every row whose
                    // ParentHierarchyIDs starts with phIds, so the whole subtree is counted. The
                    // table alias (p, tp, te, tr) picks the level being filtered.
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                    {
                        where = @"p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ";
                    }
                    break;

                case "testplan":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                    {
                        where = @"tp.ID = {0} OR tp.ParentHierarchyIDs LIKE '{1}%' ";
                    }
                    break;

                case "testenvironment":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                    {
                        where = @"te.ID = {0} OR te.ParentHierarchyIDs LIKE '{1}%' ";
                    }
                    break;

                case "testrun":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                    {
                        where = @"tr.ID = {0} OR tr.ParentHierarchyIDs LIKE '{1}%' ";
                    }
                    break;
            }

            // Two substitution passes happen here. The interpolated string first inserts the
            // chosen WHERE text, which carries {0} and {1}. string.Format then fills {0} with id
            // and {1} with phIds, whose single quotes are doubled so that a'b becomes 'a''b%'.
            // With "1=1" the two arguments are not used. "$(true)" contains no braces, so it
            // passes through both passes unchanged. The subquery repeats the same joins and filter
            // so the percentage divisor counts exactly the rows being grouped.
            return string.Format(
                $@"
                SELECT   
	                tre.Name as 'Result',      
	                COUNT(*) as 'Count',   
	                COUNT(*) * 100.0 / 
                        (SELECT COUNT(*) FROM 
                            [TestContainers] as p
	                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
                            INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
                            INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
                            LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
                            INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
                            LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
                            LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
                            LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                       WHERE
                            IsActive=$(true)
                        AND
	                        ( {where} ) 
                    ) as 'Percent'
                    FROM 
                        [TestContainers] as p   
                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
		                INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
		                INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
		                LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
		                INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
		                LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
		                LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
		                LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                    WHERE
                        IsActive=$(true)
                    AND
	                    ( {where} ) 
                    GROUP BY tre.Name", id, phIds?.Replace("'", "''"));
        }

        /// <summary>
        /// A null table means "redraw from the session copy". A non-null table replaces the session
        /// copy before drawing, so the cache always holds the most recent data shown.
        /// </summary>
        void applyDataSource(DataTable resultDataTable)
        {
            if (resultDataTable == null)
            {
                resultDataTable = CachedDatasource;
            }
            else
            {
                CachedDatasource = resultDataTable;
            }

            fillDistinctChart(resultDataTable);
        }

        /// <summary>
        /// Turns the grouped result table into one pie slice and one legend entry per row. It also
        /// sums the counts and percentages for the totals line.
        /// </summary>
        private void fillDistinctChart(DataTable t)
        {
            WebChartControl oWebChartControl = DashboardTestResultsChartControl;

            #region Access Modificator Pie

            // A new series and palette are created on every call. The chart's old series and
            // palettes are cleared below, so each refresh fully replaces the previous pie.
            var testResult0Series = new Series("TestRunDashboard_fillDistinctChart_Results", ViewType.Pie);
            var customPalette = new Palette("CustomPalette");

            testResult0Series.LabelsVisibility = DefaultBoolean.True;
            testResult0Series.Label.Border.Visibility = DefaultBoolean.False;
            testResult0Series.Label.MaxWidth = 100;
            // "{A}" makes each slice label show its argument text, so the percent, name and count
            // built below are what appear on the chart.
            testResult0Series.Label.TextPattern = "{A}"; // Need to change Argument object (if needed) to update Pie Chart labels

            int i = 0;
            var rowCount = 0;
            var totalRowCount = 0;
            double totalPercent = 0;
            List<DashboardChartLegendItem> legend = new List<DashboardChartLegendItem>();
            foreach (DataRow row in t.Rows)
            {
                // Every 100th row (i = 100, 200, ...) checks whether the surrounding thread-pool
                // work should be cancelled.
                if (((++i)%100) == 0)
                {
                    ThreadPoolManager.CheckWantCancel();
                }
                
                // Rows from the LEFT OUTER JOIN with no result have a DBNull name, which is not a
                // string. They are therefore shown under the empty result's name.
                string name = (row["Result"] as string) ?? TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                rowCount = ConvertHelper.ToInt32(row["Count"]);
                double percent = ConvertHelper.ToDouble(row["Percent"]);

                totalRowCount += rowCount;
                totalPercent += percent;

                // Builds a label like "75.00% Passed 3": percent with two decimals, name cut to 25
                // characters, and count with thousands grouping, so 1234 becomes "1,234" in
                // cultures using a comma.
                var itemArgumentText = $"{percent:f}% {SybeNixStringHelper.MakeMaxLength(name, 25)} {rowCount:,0}";
                var samplePoint = new SeriesPoint(itemArgumentText, percent) { Tag = itemArgumentText };
                testResult0Series.Points.Add(samplePoint);

                // The slice colour comes from the result found by name. Palette entries are added
                // in the same order as the points, so point n is drawn with entry n.
                TestResult tr = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestResultByName(name);
                var myPaletteEntry = new PaletteEntry(tr.ChartColorInfo.NormalizedColor);
                customPalette.Add(myPaletteEntry);

                // The legend row uses the result's text colour rather than the chart colour used
                // for the slice.
                legend.Add(new DashboardChartLegendItem()
                {
                    TestResultName = name,
                    Count = $"{rowCount:,0}",
                    Percent = $"{percent:f}%",
                    Color = tr.TextColorInfo.NormalizedColor
                });
            }


            // The legend is a separate repeater; the chart's own legend is switched off below.
            this.DashboardChartLegendRepeater.DataSource = legend;
            this.DashboardChartLegendRepeater.DataBind();

            // Totals sum the per-row values. The percent total can differ slightly from 100
            // because each row's share is rounded separately by the query.
            this.ChartLegendSummaryTotalSummaryCountItemsControl.Text = string.Format("{0:,0}", totalRowCount);
            this.ChartLegendSummaryTotalSummaryPercentControl.Text = string.Format("{0:f}%", totalPercent);

            // Add Series to Chart
            oWebChartControl.Series.Clear();
            oWebChartControl.Series.Add(testResult0Series);
            // Hide the chart's own Legend for Pie Chart
            oWebChartControl.Legend.Visibility = DefaultBoolean.False;
            // Set Unique Palette for Pie Chart
            oWebChartControl.PaletteRepository.Clear();
            // The palette repository is cleared and the custom palette registered under the name
            // then assigned to the chart, so slice colours follow the row order built above.
            oWebChartControl.PaletteRepository.RegisterPalette(customPalette);
            oWebChartControl.PaletteName = "CustomPalette";
            // Solid fill is set on the series view, which is the pie view because the series was
            // created with ViewType.Pie.
            var pieView = (PieSeriesView)testResult0Series.View;
            pieView.FillStyle.FillMode = FillMode.Solid;

            #endregion
        }
    }
}
