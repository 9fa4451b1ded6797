/*
 * Renders a dashboard for the tree node selected in the main window: a summary of the related
 * database object, a pie chart of test results with its own legend, report items, a filter, and a
 * grid of planned test case variants. Refresh (directly or replayed by OnDashboardContentCallback)
 * collects the selected object's planned test case variants into a cumulated grid, sends the
 * distinct-results table to the chart and the object to the summary. The grid callback rebuilds
 * the same data but binds the cumulated table to the grid and caches it in session, so Page_Init
 * can rebind it on the next request. Session entries keyed by UniqueControlID hold that table and
 * the last id, type and size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Utils;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Web;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.Code.UI.MainTreeItems;
using SybeNix.WebMain.UI.MainWindow.Packages;

namespace SybeNix.WebMain.UI.MainWindow.Start
{
    public partial class DashboardControl : SybeNixUserControlBase
    {
        // Events
        public event EventHandler NeedTreeNode;


        // Properties
        public Code.UI.MainTreeItems.Base.IVirtualListItem SelectedTreeObject
        {
            // When no node has been assigned yet, NeedTreeNode is raised so a subscriber can
            // assign one through the setter. The value returned is whatever that handler set, so
            // it can still be null if the handler sets nothing.
            get
            {
                if (_selectedTreeObject == null)
                {
                    // Need this, because the Start page is the first page that is shown by default and it can happen, that the setter
                    // was not executed yet.
                    NeedTreeNode.Invoke(this, null);
                }

                return _selectedTreeObject;
            }
            set { _selectedTreeObject = value; }
        }

        /// <summary>
        /// The "filter" request value is converted to an int and looked up in the project's
        /// FilterManager. A filter is used only when it belongs to the node that is selected now.
        /// For example, if filter=5 names a filter whose TreeNodeKeyValue differs from the selected
        /// node's key, the result is null and the dashboard data is built without a filter.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.Filtering.DashboardFilter currentFilter
        {
            get
            {
                SybeNix.Runtime.Code.BusinessLogic.Filtering.DashboardFilter r = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(Request["filter"]));

                // Note that in some cases, Dashboard isn't aware of the current item.
                if (r == null ||
                    SelectedTreeObject.GetNodeKeyValue() != r.TreeNodeKeyValue)
                {
                    return null;
                }

                return r;
            }
        }

        /// <summary>
        /// Holds the last grid table for this session. The key includes UniqueControlID, so each
        /// instance of the control keeps its own copy.
        /// </summary>
        public DataTable CachedResultsDatasource
        {
            get { return (DataTable)Session[UniqueControlID + ".CachedResultsDatasource"]; }
            set { Session[UniqueControlID + ".CachedResultsDatasource"] = value; }
        }


        // event handler
        protected void Page_Init(object sender, EventArgs e)
        {
            // Passing null makes applyResultDataTable rebind the table cached in session. This
            // re-creates the grid columns that were added in code on an earlier request, because
            // columns added that way do not survive on their own from one request to the next.
            applyResultDataTable(null);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Registers the control's client script once per control type under the key
            // "DashboardControl". The URL is resolved relative to this control.
            ScriptManager.RegisterClientScriptInclude(this, GetType(),
                "DashboardControl", ResolveClientUrl("DashboardControl.ascx.js.axd"));
        }




        /// <summary>
        /// Same data refresh as the four-argument overload, but without resizing the chart or
        /// storing values in session. A later content callback therefore replays only the values
        /// stored by the other overload.
        /// </summary>
        public void Refresh(object oId, object oType)
        {
            int id = ConvertHelper.ToInt32(oId);
            string type = ConvertHelper.ToString(oType);

            fillDashboard(type, id);
        }

        /// <summary>
        /// Width and height may arrive as CSS strings; "px" is stripped before conversion, so
        /// "1200px" becomes 1200. The raw, unstripped values are what go into session, and
        /// OnDashboardContentCallback passes them back through this same stripping.
        /// </summary>
        public void Refresh(object oId, object oType, object width, object height)
        {
            int id = ConvertHelper.ToInt32(oId);
            string type = ConvertHelper.ToString(oType);

            // The object shown comes from SelectedTreeObject; type only chooses which summary rows
            // fillSummary shows.
            fillDashboard(type, id);

            string sWidth = ConvertHelper.ToString(width);
            string sHeight = ConvertHelper.ToString(height);
            sWidth = sWidth.Replace("px", string.Empty);
            sHeight = sHeight.Replace("px", string.Empty);

            int w = ConvertHelper.ToInt32(sWidth);
            int h = ConvertHelper.ToInt32(sHeight);

            updateUI(w, h);

            Session[UniqueControlID + "_id"] = id;
            Session[UniqueControlID + "_type"] = type;
            Session[UniqueControlID + "_width"] = width;
            Session[UniqueControlID + "_height"] = height;
        }

        /// <summary>
        /// Builds fresh fill information for the current project, then pulls every planned test
        /// case variant below the selected object using the grid's ad hoc cache. The object must
        /// implement both IPlannedTestCaseVariantsDeepProvider and IVisualPathProvider, since both
        /// casts are unchecked and would throw otherwise.
        /// </summary>
        private void fillDashboard(string type, int id)
        {
            DashboardFillInformation info = new DashboardFillInformation(WebFormsHost.Current.CurrentProject);
            info.ObjectToDisplay = SelectedTreeObject.GetRelatedDbObject();
            // The cumulated table is cleared before its columns are added again, so
            // AddCumulatedRows starts from an empty table with the expected schema.
            info.Grid.CumulatedTable.Clear();
            info.Grid.AddCumulatedTableColumns();

            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.IPlannedTestCaseVariantsDeepProvider provider =
                (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.IPlannedTestCaseVariantsDeepProvider)info.ObjectToDisplay;
            PlannedTestCaseVariantCollection plannedTestCaseVariants = provider.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation() { AdHocCache = info.Grid.AdHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Normal });
            TimeSpan duration;

            // Rows are cumulated in dashboard mode with the filter from currentFilter, or with
            // none if it returns null. The chart then reads DistinctTestResultsTable as filled by
            // this call.
            info.Grid.AddCumulatedRows(null, plannedTestCaseVariants, (IVisualPathProvider)provider, forDashboard: true, duration: out duration, filter: currentFilter);

            applyChartDataSource(info.Grid.DistinctTestResultsTable);

            fillSummary(type, info);

            // Apply filter values to Dashboard's Filter instance
            Filter.Fill();
        }

        /// <summary>
        /// Every optional summary row is hidden first, so only the rows set in the matching case
        /// are visible afterwards. A type string that matches no case leaves those rows hidden,
        /// leaves the count labels unchanged and fills no report.
        /// </summary>
        private void fillSummary(string type, DashboardFillInformation info)
        {
            TestPlansSummaryPanel.Visible = TestRunsSummaryPanel.Visible = TestPackagesSummaryPanel.Visible = TestUnitsSummaryPanel.Visible = TestCasesSummaryPanel.Visible = TestRunStatusPanel.Visible = TestRunStartDatePanel.Visible = TestRunFinishDatePanel.Visible = SpacerPanelTestRunDates.Visible = false;
            if (info.ObjectToDisplay != null)
            {
                // The comparison ignores case, so "TestRun" and "testrun" pick the same branch.
                switch (type.ToLowerInvariant())
                {
                    case "testcontainer":
                        // The type string must agree with the real class of ObjectToDisplay, since
                        // each case casts without checking.
                        var testContainer = (TestContainer)info.ObjectToDisplay;
                        TestObjectNameLabel.Text = testContainer.Name;
                        // Plans and runs are counted over the whole subtree, while packages are
                        // counted only as direct children.
                        TestPlansSummaryLabel.Text = testContainer.ChildTestPlansDeepFlat.Count.ToString();
                        TestRunsSummaryLabel.Text = testContainer.ChildTestRunsDeepFlat.Count.ToString();
                        TestPackagesSummaryLabel.Text = testContainer.ChildPackages.Count.ToString();
                        TestPlansSummaryPanel.Visible = TestRunsSummaryPanel.Visible = TestPackagesSummaryPanel.Visible = true;
                        // Report items are selected by the type name and the object's ID, and are
                        // filled into the report control.
                        Report.Fill(Code.BusinessLogic.ReportItemController.SelectReportItems("TestContainer", testContainer.ID));
                        break;

                    case "testplan":
                        var testPlan = (TestPlan)info.ObjectToDisplay;
                        TestObjectNameLabel.Text = testPlan.Name;
                        TestRunsSummaryLabel.Text = testPlan.TestRuns.Count.ToString();
                        TestUnitsSummaryLabel.Text = testPlan.TemplateAllPlannedTestUnits.Count.ToString();
                        TestCasesSummaryLabel.Text = testPlan.TemplateAllPlannedTestCases.Count.ToString();
                        TestRunsSummaryPanel.Visible = TestUnitsSummaryPanel.Visible = TestCasesSummaryPanel.Visible = true;
                        Report.Fill(Code.BusinessLogic.ReportItemController.SelectReportItems("TestPlan", testPlan.ID));
                        break;

                    case "testenvironment":
                        var testEnvironment = (TestEnvironment)info.ObjectToDisplay;

                        NodeTypeName.Text = testEnvironment.UserReadableObjectType;
                        TestRunsSummaryLabel.Text = testEnvironment.TestRuns.Count.ToString();
                        TestObjectNameLabel.Text = testEnvironment.Name;

                        TestRunsSummaryPanel.Visible = true;
                        Report.Fill(Code.BusinessLogic.ReportItemController.SelectReportItems("TestEnvironment", testEnvironment.ID));
                        break;

                    case "testrun":
                        var testRun = (TestRun)info.ObjectToDisplay;
                        TestObjectNameLabel.Text = testRun.Name;
                        TestUnitsSummaryLabel.Text = testRun.GetAllPlannedTestUnits().Count.ToString();
                        TestCasesSummaryLabel.Text = testRun.GetAllPlannedTestCases().Count.ToString();
                        // The run state is shown through its enum description, not its raw name.
                        TestRunStatusLabel.Text = StringHelper.GetEnumDescription(testRun.State, true);
                        TestRunStartDateLabel.Text = testRun.DateStarted.ToShortDateString();
                        // A finish date is shown only for finished runs; any other state shows
                        // "-".
                        TestRunFinishDateLabel.Text = testRun.State == TestRunState.Finished ? testRun.DateFinished.ToShortDateString() : "-";

                        TestUnitsSummaryPanel.Visible = TestCasesSummaryPanel.Visible = TestRunStatusPanel.Visible = TestRunStartDatePanel.Visible = TestRunFinishDatePanel.Visible = SpacerPanelTestRunDates.Visible = true;
                        Report.Fill(Code.BusinessLogic.ReportItemController.SelectReportItems("TestRun", testRun.ID));
                        break;
                }
            }
            else
            {
                // With no object, the modified and created rows are hidden.
                ModifiedLabel.Visible = false;
                CreatedLabel.Visible = false;
            }

            // Set after the switch, so this value replaces the one written in the test environment
            // case.
            NodeTypeName.Text = info.ObjectToDisplay.UserReadableObjectType;

            // "{0:d}" writes the short date of the current culture, followed by the user's display
            // name.
            ModifiedLabel.Text = string.Format("{0:d}, {1}", info.ObjectToDisplay.DateModified, info.ObjectToDisplay.UserModified.NameIntelli);
            CreatedLabel.Text = string.Format("{0:d}, {1}", info.ObjectToDisplay.DateCreated, info.ObjectToDisplay.UserCreated.NameIntelli);
        }

        /// <summary>
        /// The chart takes the full height, and its width is the given width less 435. For example,
        /// 1000 gives a chart 565 wide.
        /// </summary>
        private void updateUI(int width, int height)
        {
            DashboardTestResultsChartControl.Height = new Unit(height);
            DashboardTestResultsChartControl.Width = new Unit(width - 435);
        }

        /// <summary>
        /// Builds a flat result table from the variants that GetPlannedTestCaseVariants returns for
        /// the query. Each non-empty variant gives one row, plus one extra column per displayable
        /// attribute of the project's default test result style.
        /// </summary>
        private static DataTable createResultDataSource(string query)
        {
            // Prepare TestCaseRuns table
            DataTable table = new DataTable();
            table.Columns.Add("Date");
            table.Columns.Add("Description");
            table.Columns.Add("Duration");
            table.Columns.Add("Environment");
            table.Columns.Add("Path");
            table.Columns.Add("Result");
            table.Columns.Add("TestCase");
            table.Columns.Add("TestCaseID");
            table.Columns.Add("Tester");
            table.Columns.Add("TesterAlt");
            table.Columns.Add("Variant");

            // Call procedure
            var mpur = WebFormsHost.Current.CurrentProject.TestRunManager;
            PlannedTestCaseVariantCollection cases = mpur.GetPlannedTestCaseVariants(query);

            // Fill the datatable in a loop.
            foreach (PlannedTestCaseVariant plannedTestCaseVariant in cases)
            {
                // Null or empty variants produce no row.
                if (DBObjectBase.IsNullOrEmpty(plannedTestCaseVariant))
                    continue;

                PlannedTestCaseResultItem resultItem = plannedTestCaseVariant.ResultItem;

                DataRow row = table.NewRow();

                // The row is added before its cells are set. Each later assignment writes into the
                // row that is already in the table.
                table.Rows.Add(row);

                // Without a result item, the project's empty test result supplies the Result
                // title.
                TestResult result = resultItem == null ? TestResult.GetEmpty(WebFormsHost.Current.CurrentProject) : resultItem.TestResult;

                // Date stays empty when there is no result item or when DateStarted equals
                // DateTime.MinValue. Otherwise it holds the start date.
                row["Date"] = resultItem == null
                    ? (object)DBNull.Value
                    : (resultItem.DateStarted == DateTime.MinValue
                        ? null
                        : (object)resultItem.DateStarted);
                row["Result"] = result == null ? string.Empty : result.Title;
                // The description is cut to the default excerpt length, and newlines are turned
                // into whitespace first.
                row["Description"] = SybeNixHtmlHelper.GetHtmlExcerpt(resultItem?.Description, DBObjectBase.DefaultExcerptLength, HtmlExcerptOptions.ConvertNewLinesToWhitespaceFirst);

                var testCase = plannedTestCaseVariant.PlannedTestCase;
                var testRun = testCase?.TestRun;
                var testEnvironment = testRun?.TestEnvironment;

                row["TestCase"] = testCase?.TitleIntelligent;
                row["Environment"] = testEnvironment?.Name;
                // TestCaseID falls back to 0 when the variant has no planned test case.
                row["TestCaseID"] = testCase?.TestCaseID ?? 0;

                // Variant is filled only when the project uses test variants; otherwise the column
                // stays empty.
                if (WebFormsHost.Current.CurrentProject.Settings.UseTestVariants)
                {
                    var variant = plannedTestCaseVariant.TestCaseVariant;
                    row["Variant"] = variant?.TitleIntelligent;
                }

                var userModified = resultItem?.UserModified;
                var testingUser = resultItem?.TestingUser;

                // Duration is TimeSpan.Zero when there is no result item. Tester comes from the
                // user who modified the result, and TesterAlt from the testing user.
                row["Duration"] = resultItem?.Duration ?? TimeSpan.Zero;
                row["Tester"] = userModified == null ? string.Empty : userModified.NameIntelli;
                row["TesterAlt"] = testingUser == null ? string.Empty : testingUser.NameIntelli;

                // For each displayable field of the default test result style, a column named
                // after the field is added the first time it appears. Rows added earlier have no
                // value in that column. A cell gets the attribute value, or DBNull when the
                // attribute is null or empty.
                var styleToUse = WebFormsHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestResult);
                if (styleToUse != null && resultItem != null)
                {
                    var resultItemAttributeAware = (IAttributeAware)resultItem;
                    foreach (var field in styleToUse.ListDisplayableFields)
                    {
                        var attribute = resultItemAttributeAware.GetAttribute(field);
                        if (!table.Columns.Contains(field.Name))
                            table.Columns.Add(field.Name);

                        row[field.Name] = DBObjectBase.IsNullOrEmpty(attribute) == false ? (object)attribute.Value : DBNull.Value;
                    }
                }
            }

            return table;
        }

        #region dispatching of the data source into the chart and the grid


        /// <summary>
        /// The chart is filled from the distinct-results table only; the grid is bound separately
        /// by applyResultDataTable.
        /// </summary>
        private void applyChartDataSource(DataTable table)
        {
            fillDistinctChart(table);
        }

        /// <summary>
        /// Null means reuse the table cached in session (the Page_Init path). A non-null table
        /// replaces the cache (the grid callback path). Nothing is bound when both are null.
        /// </summary>
        private void applyResultDataTable(DataTable table)
        {
            if (table == null)
            {
                table = CachedResultsDatasource;
            }
            else
            {
                CachedResultsDatasource = table;
            }
            if (table != null)
            {
                foreach (DataColumn col in table.Columns)
                {
                    // Columns flagged true under the "INV" extended property get no grid column.
                    // Any other column gets a text column with its name as caption and field,
                    // unless the grid already has a column of that name.
                    bool inv = ConvertHelper.ToBoolean(col.ExtendedProperties["INV"]);
                    if (!inv && PlannedTestCaseVariantsGridView.Columns[col.ColumnName] == null)
                    {
                        GridViewColumnCollection c = PlannedTestCaseVariantsGridView.Columns;
                        GridViewDataTextColumn nt = new GridViewDataTextColumn();
                        nt.Caption = col.ColumnName;
                        nt.FieldName = col.ColumnName;
                        c.Add(nt);
                    }
                }

                // The TestCaseID, TestCaseVariantID and Variant columns must exist in the grid by
                // now, from markup or from the table, because the indexer result is used directly.
                // Their visibility follows the project's ShowTestCaseIDs and UseTestVariants
                // settings.
                PlannedTestCaseVariantsGridView.Columns["TestCaseID"].Visible = PlannedTestCaseVariantsGridView.Columns["TestCaseVariantID"].Visible = WebFormsHost.Current.CurrentProject.Settings.ShowTestCaseIDs;
                PlannedTestCaseVariantsGridView.Columns["Variant"].Visible = WebFormsHost.Current.CurrentProject.Settings.UseTestVariants;

                PlannedTestCaseVariantsGridView.DataSource = table;
                PlannedTestCaseVariantsGridView.DataBind();
            }
        }

        #endregion

        /// <summary>
        /// Expects Result, Count and Percent columns and makes one pie point per row. A row with
        /// Percent 12.5 and Result "Passed" gets a label starting "12.50% Passed" (decimal
        /// separator per culture), followed by the count. Names longer than 25 characters are cut
        /// by MakeMaxLength.
        /// </summary>
        private void fillDistinctChart(DataTable t)
        {
            WebChartControl chart = DashboardTestResultsChartControl;
            Series series = new Series("TestRunDashboard_fillDistinctChart_Results", ViewType.Pie);
            Palette customPalette = new Palette("CustomPalette");

            // Series Labels
            series.LabelsVisibility = DefaultBoolean.True;
            series.Label.Border.Visibility = DefaultBoolean.False;
            series.Label.MaxWidth = 100;
            series.Label.TextPattern = "{A}";

            int i = 0;

            int total = 0;
            double total_percent = 0;

            var items = new List<DashboardChartLegendItem>();

            // Create series points and palette entries for the results
            foreach (DataRow row in t.Rows)
            {
                // The counter is pre-incremented, so ThreadPoolManager.CheckWantCancel is called
                // at rows 100, 200 and so on. This lets a long loop respond to a cancel request.
                if (++i % 100 == 0)
                    ThreadPoolManager.CheckWantCancel();

                // A Result that is not a string, such as DBNull, falls back to the name of the
                // project's empty test result.
                var result = row["Result"] as string ?? TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
                int testCount = ConvertHelper.ToInt32(row["Count"]);
                var testCountPercent = ConvertHelper.ToDouble(row["Percent"]);

                total += testCount;
                total_percent += testCountPercent;

                string l = string.Format("{0:f}% {1} {2:,0}", testCountPercent, SybeNixStringHelper.MakeMaxLength(result, 25), (long)testCount);
                SeriesPoint point = new SeriesPoint(l, new double[] { testCountPercent }) { Tag = l };
                series.Points.Add(point);

                // calculating palette color from result's color
                TestResult testResult = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestResultByName(result);
                // One palette entry is added per row, in row order, so the nth slice takes the nth
                // color, which is the result's chart color. The result name must resolve to a test
                // result, since the lookup result is used directly. The legend item uses the text
                // color instead.
                PaletteEntry paletteEntry = new PaletteEntry(testResult.ChartColorInfo.NormalizedColor);
                customPalette.Add(paletteEntry);

                items.Add(
                    new DashboardChartLegendItem()
                {
                    TestResultName = result,
                    Count = string.Format("{0:,0}", testCount),
                    Percent = string.Format("{0:f}%", testCountPercent),
                    Color = testResult.TextColorInfo.NormalizedColor
                });
            }

            DashboardChartLegendRepeater.DataSource = items;
            DashboardChartLegendRepeater.DataBind();
            // Both totals are sums over the rows; the total percent adds up the row percents
            // instead of computing a new figure.
            ChartLegendSummaryTotalSummaryCountItemsControl.Text = string.Format("{0:,0}", total);
            ChartLegendSummaryTotalSummaryPercentControl.Text = string.Format("{0:f}%", total_percent);

            // Populate the chart with the series.
            chart.Series.Clear();
            // The existing series are cleared first, so repeated refreshes do not stack series.
            // The chart's own legend is hidden because the repeater above renders the legend.
            chart.Series.Add(series);
            chart.Legend.Visibility = DefaultBoolean.False;

            // add our custom palette to the chart
            chart.PaletteRepository.Clear();
            // The palette is registered under the same name the Palette was created with, and that
            // name is then selected, so the chart uses exactly the colors collected above.
            chart.PaletteRepository.RegisterPalette(customPalette);
            chart.PaletteName = "CustomPalette";

            // Cast the series view to the pie view type, to access its fill style.
            PieSeriesView view = (PieSeriesView)series.View;
            // This cast is valid because the series was created with ViewType.Pie.
            view.FillStyle.FillMode = FillMode.Solid;
        }

        // Fields
        private Code.UI.MainTreeItems.Base.IVirtualListItem _selectedTreeObject;

        /// <summary>
        /// These server controls are assigned by ASP.NET from the control's markup, matched by ID.
        /// </summary>
        protected ASPxPageControl DashboardTabControl;
        protected WebChartControl DashboardTestResultsChartControl;
        protected HtmlTableRow PackageNamePanel;
        protected Literal NodeTypeName;
        protected Literal TestObjectNameLabel;
        protected HtmlTableRow TestRunStatusPanel;
        protected Literal TestRunStatusLabel;
        protected HtmlTableRow TestRunStartDatePanel;
        protected Literal TestRunStartDateLabel;
        protected HtmlTableRow TestRunFinishDatePanel;
        protected Literal TestRunFinishDateLabel;
        protected HtmlTableRow SpacerPanelTestRunDates;
        protected HtmlTableRow TestPlansSummaryPanel;
        protected Localize Localize2;
        protected Literal TestPlansSummaryLabel;
        protected HtmlTableRow TestPackagesSummaryPanel;
        protected Localize Localize3;
        protected Literal TestPackagesSummaryLabel;
        protected HtmlTableRow TestRunsSummaryPanel;
        protected Localize Localize4;
        protected Literal TestRunsSummaryLabel;
        protected HtmlTableRow TestUnitsSummaryPanel;
        protected Literal TestUnitsSummaryLabel;
        protected HtmlTableRow TestCasesSummaryPanel;
        protected Literal TestCasesSummaryLabel;
        protected HtmlTableRow SpacerPanel;
        protected HtmlTableRow ModifiedPanel;
        protected Localize Localize5;
        protected Literal ModifiedLabel;
        protected HtmlTableRow CreatedPanel;
        protected Localize Localize6;
        protected Literal CreatedLabel;
        protected Localize Localize8;
        protected Localize Localize9;
        protected Localize Localize10;
        protected Repeater DashboardChartLegendRepeater;
        protected HtmlTableRow ChartLegendSummary;
        protected Localize Localize11;
        protected Literal ChartLegendSummaryTotalSummaryCountItemsControl;
        protected Literal ChartLegendSummaryTotalSummaryPercentControl;
        protected DashboardReportControl Report;
        protected MainWindow.Start.DashboardFilter.DashboardFilterControl Filter;
        protected PersistentStateGridView PlannedTestCaseVariantsGridView;

        // event handler
        protected void OnDashboardContentCallback(object sender, CallbackEventArgsBase e)
        {
            // Replays the last sized Refresh using the id, type, width and height stored in
            // session by the four-argument overload.
            this.Refresh(
                Session[UniqueControlID + "_id"],
                Session[UniqueControlID + "_type"],
                Session[UniqueControlID + "_width"],
                Session[UniqueControlID + "_height"]);
        }

        protected void OnFilterNeedAttributeAwareItem(object sender, EventArgs e)
        {
            // Gives the filter control the selected node when it asks for the item it should read
            // attributes from.
            Filter.TreeNode = SelectedTreeObject;
        }

        /// <summary>
        /// Gathers the data the same way fillDashboard does, including the same filter. The result
        /// goes only to the grid and its session cache; the chart and summary are untouched.
        /// </summary>
        protected void OnPlannedTestCaseVariantsGridViewCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
            DashboardFillInformation info = new DashboardFillInformation(WebFormsHost.Current.CurrentProject);
            info.ObjectToDisplay = SelectedTreeObject.GetRelatedDbObject();
            info.Grid.CumulatedTable.Clear();
            info.Grid.AddCumulatedTableColumns();

            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.IPlannedTestCaseVariantsDeepProvider provider =
                (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.IPlannedTestCaseVariantsDeepProvider)info.ObjectToDisplay;
            PlannedTestCaseVariantCollection plannedTestCaseVariants = provider.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation() { AdHocCache = info.Grid.AdHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Normal });
            TimeSpan duration;

            info.Grid.AddCumulatedRows(null, plannedTestCaseVariants, (IVisualPathProvider)provider, forDashboard: true, duration: out duration, filter: currentFilter);

            // The cumulated table, not the distinct-results table, feeds the grid. Storing it here
            // is what lets Page_Init rebuild the grid on the next request.
            this.applyResultDataTable(info.Grid.CumulatedTable);
        }
    }
}
