/*
 * Gathers what a dashboard shows: a title, the object to display, a summary property table, a
 * results grid built from the given project, and the type of control that renders it. The
 * extension method flattens the summary into a two-column string table.
 */
using System;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

public class DashboardFillInformation
	{
		/// <summary>
		/// The grid is created here and has no setter, so it stays tied to this project.
		/// </summary>
		public DashboardFillInformation(Project project)
			{
			Grid = new TestResultsGridFillInformation(project);
			}

		public string Title { get; set; }
		public DBObjectBase ObjectToDisplay { get; set; }

		public ExtendedPropertyTable Summary { get; set; } = new ExtendedPropertyTable ();

		public TestResultsGridFillInformation Grid { get; }

		public Type DashboardControlType { get; set; }
		}

	public static class DashboardFillInformationExtensions
		{
		public static DataTable GetSummaryAsTable(this DashboardFillInformation information)
			{
			var toRet = new DataTable("summary");
			toRet.Columns.Add(new DataColumn("Name", typeof (string)));
			toRet.Columns.Add(new DataColumn("Value", typeof (string)));
			// Each summary property becomes one row: its Name fills the Name column and its
			// DefaultValue fills the Value column.
			foreach (PropertySpec prop in information.Summary. Properties)
				{
				var row = toRet.NewRow ();
				toRet.Rows.Add(row);
				row ["Name"] = prop.Name;
				row ["Value"] = prop.DefaultValue;
				}
			return toRet;
			}
		}
