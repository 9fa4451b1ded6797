namespace SybeNix.WebMain.UI.MainWindow.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
    using DevExpress.Utils;
    using DevExpress.Web;
    using DevExpress.XtraCharts;
	using DevExpress.XtraCharts.Web;
	using Ralvenor.VoyagerLibrary.Core.Common;
	using SybeNix.Runtime.Code.Helper;
	using SybeNix.Runtime.Code.ThreadPooling;
	using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
	using SybeNix.WebMain.Code.AppHost;
	using SybeNix.WebMain.Code.Base;
	using SybeNix.WebMain.Code.BusinessLogic;
	using SybeNix.WebMain.Code.RepeaterItems.Reports;
	using SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns;
	using System.Globalization;

	/// <summary>
	/// This user control shows all test cases and their stats
	/// </summary>
	public partial class DashboardControl : SybeNixUserControlBase
	{
		#region PROPERTIES
		/// <summary>
		/// The datatable that belongs to the current control's unique ID
		/// </summary>
		public DataTable CachedDatasource
		{
			get
			{
				// Keyed by the control's unique ID so several dashboards in one session keep
				// separate tables.
				return (DataTable)Session[UniqueControlID + ".CachedDatasource"];
			}

			set
			{
				Session[UniqueControlID + ".CachedDatasource"] = value;
			}
		}
		#endregion

		#region PAGE EVENTS
		/// <summary>
		/// OnLoad implements the loading routines
		/// </summary>
		/// <param name="sender">object that sends the event</param>
		/// <param name="e">the accompanying arguments</param>
		protected void Page_Load(object sender, EventArgs e)
		{
		}
		#endregion

		#region PUBLIC REFRESH FUNCTION
		/// <summary>
		/// Refreshes the package dashboard...
		/// </summary>
		/// <param name="pId">The pid for the package</param>
		public void Refresh(object pId)
		{
			int myId = ConvertHelper.ToInt32(pId);
			fillTestCasesDashboard(myId);
		}

		/// <summary>
		///Refreshes the package dashboard
		/// </summary>
		/// <param name="pId">The PID for the package.</param>
		/// <param name="width">The width of the chart</param>
		/// <param name="height">The height of the chart</param>
		public void Refresh(object pId, object width, object height)
		{
			int myId = ConvertHelper.ToInt32(pId);
			fillTestCasesDashboard(myId);

			string myWidth = ConvertHelper.ToString(width);
			string myHeight = ConvertHelper.ToString(height);

			// Sizes may come as CSS text such as "400px"; the unit is stripped before parsing to
			// 400.
			myWidth = myWidth.Replace("px", string.Empty);
			myHeight = myHeight.Replace("px", string.Empty);

			int pxWidth = ConvertHelper.ToInt32(myWidth);
			int pxHeight = ConvertHelper.ToInt32(myHeight);
			updateUI(pxWidth, pxHeight);
		}
		#endregion

		#region PRIVATE FUNCTIONS
		/// <summary>
		/// Updates the size of the dashboard control..
		/// </summary>
		/// <param name="width">The width of the chart.</param>
		/// <param name="height">The height of the chart.</param>
		private void updateUI(int width, int height)
		{
			DashboardTestResultsChartControl.Height = height;
			DashboardTestResultsChartControl.Width = width;
		}

		/// <summary>
		/// Populates the dashboard with test case information for the specified test case
		/// </summary>
		/// <param name="pId">the PID for the test case</param>
		private void fillTestCasesDashboard(int pId)
		{
			// The hierarchy IDs computed here scope both the chart query and the child counts
			// below.
			Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer tc = WebFormsHost.Current.CurrentProject.TestContainerManager.GetTestContainerByID(pId);
			string hierarchyIDs = Runtime.Code.BusinessLogic.Hierarchy.HierarchyHelper.RecalculateMyHierarchyIDs(tc);

			string queryToExecute = DashboardQueryController.GetQuery(pId, hierarchyIDs);

			DataTable resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(queryToExecute);

		    // An empty result still needs one slice: a single row of the empty result with count 1
		    // and 100 percent, so the pie and legend are never blank. The row is added before its
		    // fields are set; the columns must exist in the query's table.
		    if (resultDataTable.Rows.Count <= 0)
		    {
		        DataRow dr = resultDataTable.NewRow();
		        resultDataTable.Rows.Add(dr);
		        dr["Count"] = 1;
		        dr["Result"] = Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
		        dr["Percent"] = 100.0;
		    }

		    applyDataSource(resultDataTable);

			TestPlansSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildTestPlansDeepFlat(hierarchyIDs, true));
			TestRunsSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildTestRunsDeepFlat(hierarchyIDs, true));
			TestPackagesSummaryLabel.Text = ConvertHelper.ToString(WebFormsHost.Current.CurrentProject.TestContainerManager.CountChildPackagesDeep(hierarchyIDs));
			PackageNameLabel.Text = (tc == null) ? string.Empty : tc.Name;

			if (tc != null)
			{
				List<ReportingTreeItemContextMenuStripInformation> reports = ReportItemController.SelectReportItems("TestContainer", tc.ID);
				DashboardMenuCell.Visible = reports.Count > 0;

				bool useSeperator = true;
				foreach (ReportingTreeItemContextMenuStripInformation ri in reports)
				{
					string name = ConvertHelper.ToString(ri.Hash);

					// Items are keyed by report hash so that a second refresh of the same menu
					// does not add duplicates; only the first newly added item starts a group,
					// drawing the separator.
					if (ASPxPopupMenu1.Items.FindByName(name) == null)
					{
						MenuItem mi = new MenuItem
						{
							Name = name,
							Text = ri.MenuText,
							NavigateUrl = ri.Url,
							Target = "_blank",
							BeginGroup = useSeperator,
						};

						ASPxPopupMenu1.Items.Add(mi);
						useSeperator = false;
					}
				}

				ModifiedLabel.Text = string.Format("{0:d}, {1}", tc.DateModified, tc.UserModified.NameIntelli);
				CreatedLabel.Text = string.Format("{0:d}, {1}", tc.DateCreated, tc.UserCreated.NameIntelli);
			}
			else
			{
				// With no container, the fixed "Reports" item is hidden along with the date rows;
				// it must exist in the markup.
				MenuItem reportsMenu = ASPxPopupMenu1.Items.FindByName("Reports");
				reportsMenu.Visible = false;
				ModifiedLabel.Visible = false;
				CreatedLabel.Visible = false;
			}
		}

		/// <summary>
		/// Caches the data source (or takes the cached one)
		/// and fills the chart with it.
		/// </summary>
		/// <param name="resultDataTable">The resulting DataTable</param>
		private void applyDataSource(DataTable resultDataTable)
		{
			// A null table reuses the session copy for this control; any other table replaces it.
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
		/// This fills the chart with frequency for each distinct progress result...
		/// </summary>
		/// <param name="t">The source datatable.</param>
		private void fillDistinctChart(DataTable t)
		{
			WebChartControl o = DashboardTestResultsChartControl;

			Series series1 = new Series("TestRunDashboard_fillDistinctChart_Results", ViewType.Pie);

			Palette p = new Palette("CustomPalette");

			series1.LabelsVisibility = DefaultBoolean.True;
			series1.Label.Border.Visibility = DefaultBoolean.False;

			series1.Label.MaxWidth = 100;
			series1.Label.TextPattern = "{A}";

			int rowcounter = 0;
			int countTotalSummary = 0;
			double percentTotalSummary = 0;

			List<DashboardChartLegendItem> legendItems = new List<DashboardChartLegendItem>();
            foreach (DataRow dr in t.Rows)
			{
				// Checks for cancellation once every 100 rows, e.g. after rows 100, 200 and 300,
				// not on every row.
				if ((++rowcounter % 100) == 0)
				{
					ThreadPoolManager.CheckWantCancel();
				}

				// Lägg till en ny dataserie för testresultatens progress...
				string progress = dr["Result"] as string ?? TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
				int count = ConvertHelper.ToInt32(dr["Count"]);
			    // Percent may arrive in exponent form, e.g. "1E2", which plain number parsing
			    // would reject.
			    double percent = ConvertHelper.ToDouble(dr["Percent"], NumberStyles.Number | NumberStyles.AllowExponent);
				
				countTotalSummary = countTotalSummary + count;
				percentTotalSummary = percentTotalSummary + percent;
				
				// Argument text doubles as the slice label through the "{A}" pattern. With percent
				// 12.5, result "Passed" and count 1234 it reads "12.50% Passed 1,234"; names are
				// cut to 25 characters.
				string argument = string.Format("{0:f}% {1} {2:,0}", percent, SybeNixStringHelper.MakeMaxLength(progress, 25), count);

                SeriesPoint sp = new SeriesPoint(argument, percent) { Tag = argument };

				series1.Points.Add(sp);

                TestResult tr = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestResultByName(progress);

				// One palette entry is added per point, in row order, so the nth slice gets the
				// colour of the nth row's test result. Adding or skipping a point without its
				// entry would shift every later colour.
				PaletteEntry cpe = new PaletteEntry(tr.ChartColorInfo.NormalizedColor);
				p.Add(cpe);

				DashboardChartLegendItem item = new DashboardChartLegendItem
					{
						TestResultName = progress,
						Count = string.Format("{0:,0}", count),
						Percent = string.Format("{0:f}%", percent),
						Color = tr.TextColorInfo.NormalizedColor
					};

				legendItems.Add(item);
			}

			// på repeatern sätter vi våra legend items...
			DashboardChartLegendRepeater.DataSource = legendItems;
			DashboardChartLegendRepeater.DataBind();
			
			ChartLegendSummaryTotalSummaryCountItemsControl.Text = string.Format("{0:,0}", countTotalSummary);
			// The total is the sum of the rows' own percents, so rounding in the query can make it
			// differ slightly from 100%.
			ChartLegendSummaryTotalSummaryPercentControl.Text = string.Format("{0:f}%", percentTotalSummary);

			o.Series.Clear();
			o.Series.Add(series1);

			o.Legend.Visibility = DefaultBoolean.False;

			// The palette is cleared and registered again each time, so colours always follow the
			// current rows.
			o.PaletteRepository.Clear();
			o.PaletteRepository.RegisterPalette(p);
			o.PaletteName = "CustomPalette";

			PieSeriesView seriesView = (PieSeriesView)series1.View;

			seriesView.FillStyle.FillMode = FillMode.Solid;
		}
		#endregion
	}
}
