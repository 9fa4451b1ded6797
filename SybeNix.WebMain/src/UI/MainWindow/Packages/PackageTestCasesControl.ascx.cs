/*
 * Shows the planned test-case results of one package, or of the package and its descendants when a
 * hierarchy ID prefix is given, in a grid. Refresh runs a SQL query and post-processes the rows:
 * it fills empty result names, adds a display ID and a run link, and can append attribute columns.
 * It then binds the grid and keeps the table, package ID and prefix in a session container keyed
 * by the control's unique ID. On postback, Page_Init rebinds from that container, re-querying if
 * its table was cleared. The client callback reports which variants are locked, or batch-stores a
 * result and description on variants and then asks the client to refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Web.UI;
using DevExpress.Web;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using TestContainer = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer;

namespace SybeNix.WebMain.UI.MainWindow.Packages
{
	public partial class PackageTestCasesControl : SybeNixUserControlBase
	{
		#region Private Consts

		/// <summary>
		/// Query columns that applyGridColumns never turns into grid columns; they stay in the data
		/// table, so row IDs and the run link remain available to the grid.
		/// </summary>
		private readonly string[] _hiddenColumns = new[] {
			"IsPrimaryVariant", 
			"ResultItemID", 
			"TestRunID", 
			"TestCaseVariantID",
			"TestCaseUrl", 
			"DisplayTestCaseID" };

		#endregion

		#region Private Data members

		private TestContainer _selectedPackage;

		#endregion

		#region Properties

		public TestContainer selectedPackage
		{
			// Loads lazily by the cached PackageID, so on a postback the package comes from
			// session state. Refresh overwrites it directly.
			get => _selectedPackage ?? (_selectedPackage = WebFormsHost.Current.CurrentProject.TestContainerManager.GetTestContainerByID(this.CachedData.PackageID));
			set => _selectedPackage = value;
		}
		
		public string OnClientEndCallback
		{
			get => this.TestCasesGridView.ClientSideEvents.EndCallback;
			set => this.TestCasesGridView.ClientSideEvents.EndCallback = value;
		}

		private CachedDataContainer CachedData
		{
			get
			{
				// The key joins UniqueControlID with a fixed suffix, so each control instance
				// keeps its own cache. The getter stores a new empty container on first access, so
				// it never returns null.
				CachedDataContainer sList = (CachedDataContainer)this.Session[this.UniqueControlID + ".CachedDataContainer"];
				if (sList == null)
				{
					sList = new CachedDataContainer();
					this.CachedData = sList;
				}
				return sList;
			}
			set => this.Session[this.UniqueControlID + ".CachedDataContainer"] = value;
		}

		#endregion

		/// <summary>
		/// Holds what is needed to rebind or rebuild the grid without Refresh: the last table, plus
		/// the package ID and hierarchy prefix that getQuery takes.
		/// </summary>
		[Serializable]
		public class CachedDataContainer
		{
			public DataTable DataSource { get; set; }
			public int PackageID { get; set; }
			public string HierarchicalIDs { get; set; }
		}

		#region Events

		protected void Page_Init(object sender, EventArgs e)
		{
			// On postback the grid is rebound from the cache, so it has its columns and rows again
			// before postback events run. The script include is registered only on the first
			// request.
			if (IsPostBack)
			{
				this.applyDataSource(null);
				return;
			}
			this.initialize();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			this.updateUI();
		}

		protected void onTestCasesCallback(object source, CallbackEventArgs e)
		{
			this.doHandleOnTestCasesCallback(e);
		}

		#endregion

		#region Methods

		private void initialize()
		{
			ScriptManager.RegisterClientScriptInclude(this, GetType(), "PackageTestCasesControlScript", this.ResolveClientUrl("PackageTestCasesControl.ascx.js.axd"));
		}

		public void Refresh(int id, string phIds)
		{
			// Clearing the filter keeps an auto-filter typed for the previous package from hiding
			// rows of the new one.
			this.TestCasesGridView.FilterExpression = null;
			this.fillTestCasesGridView(id, phIds);
			this.updateUI();
		}

		private void fillTestCasesGridView(int id, string phIds)
		{
			// Set before post-processing because checkAppendDynamicColumns and updateUI read
			// selectedPackage; otherwise they would use the package loaded from the old cached ID.
			selectedPackage = WebFormsHost.Current.CurrentProject.TestContainerManager.GetTestContainerByID(id);
			string query = getQuery(id, phIds);
			DataTable resultDataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
			postProcessDataSource(resultDataTable);
			applyDataSource(resultDataTable);
			// Stores the table, id and phIds so later postbacks and getCachedDataSource can rebind
			// or re-query the same selection.
			applyCachedItems(resultDataTable, id, phIds);
		}

		private void postProcessDataSource(DataTable resultDataTable)
		{
			// The table always comes fresh from ExecuteTable, so these columns do not exist yet;
			// adding them twice to one table would throw.
			resultDataTable.Columns.Add("TestCaseUrl", typeof(string));
			resultDataTable.Columns.Add("DisplayTestCaseID", typeof(string));
			foreach (DataRow row in resultDataTable.Rows)
			{
				if (row["TestResultName"] == null || Convert.IsDBNull(row["TestResultName"]))
				{
					// Result names are null for variants with no result item or result, because
					// both joins are outer. The project's empty test result name is shown instead.
					row["TestResultName"] = TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).Name;
				}
				if (row["TestCaseID"] == null || Convert.IsDBNull(row["TestCaseID"]))
				{
					// TestCaseID is null when the runnable test case has no matching TestCases
					// row, which is a left outer join.
					row["DisplayTestCaseID"] = Resources.Resources.UI_Packages_PackageTestCasesControl_postProcessDataSource_Null;
				}
				else
				{
					row["DisplayTestCaseID"] = row["TestCaseID"];
				}
				// For example, TestRunID 12 and variant 34 give
				// "~/testrun/run?TestRunID=12&variant=34".
				row["TestCaseUrl"] = $"~/testrun/run?TestRunID={row["TestRunID"]}&variant={row["TestCaseVariantID"]}";
			}
			this.checkAppendDynamicColumns(resultDataTable);
		}

		private void applyDataSource(DataTable resultDataTable)
		{
			if (resultDataTable == null)
			{
				resultDataTable = getCachedDataSource();
			}
			applyGridColumns(resultDataTable);
			TestCasesGridView.DataSource = resultDataTable;
			TestCasesGridView.DataBind();
		}

		private void applyCachedItems(DataTable table, int id, string phIds)
		{
			CachedData.DataSource = table;
			CachedData.PackageID = id;
			CachedData.HierarchicalIDs = phIds;
		}

		/// <summary>
		/// The table is null after a batch finish clears it, or when nothing was cached yet. With a
		/// fresh container, PackageID is 0 and phIds is null, so the query filters on p.ID = 0.
		/// </summary>
		private DataTable getCachedDataSource()
		{
			if (CachedData.DataSource == null)
			{
				string query = getQuery(CachedData.PackageID, CachedData.HierarchicalIDs);
				DataTable dataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
				postProcessDataSource(dataTable);
				CachedData.DataSource = dataTable;
			}
			return CachedData.DataSource;
		}

		private void checkAppendDynamicColumns(DataTable resultDataTable)
		{
			if (selectedPackage != null
				&& selectedPackage.InheritedDisplayOptionalWebViewColumns)
			{
				// {0} receives the distinct test case IDs. The query returns each attribute value
				// whose field belongs to the project's default test-case attribute style and is
				// flagged IsDisplayedInLists.
				string query = @"
			SELECT 
				[Name], 
				[Value],
				[ObjectID],
				(SELECT FieldType FROM AttributeStyleFields WHERE AttributeStyleFieldID = ID) as FieldType
			FROM 
				[Attributes] as a
			WHERE 
				[ObjectType]='TestCases' 
			AND
				[ObjectID] IN ( {0} ) 
			AND 
				[AttributeStyleFieldID] IN 
			(
				SELECT 
					ID
				FROM 
					[AttributeStyleFields]
				WHERE 
					[AttributeStyleID] = 
					(
						SELECT CONVERT( INTEGER, CONVERT(NVARCHAR(100),[Settings].[Value]))
						FROM [Settings]
						WHERE [Settings].[Scope]='Project'
						AND [Settings].[Name]='DefaultAttributeStyleForTestCases' 	
					) 
				AND 
					[ID] IN
					(
						SELECT [Settings].[ScopeElementID]
						FROM [Settings]
						WHERE [Settings].[Scope]='AttributeStyleField'
						AND [Settings].[Name]='IsDisplayedInLists'
						AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
					)
			)";
				// Rows without a TestCaseID are dropped and duplicates removed. When no IDs
				// remain, the query is skipped, so no empty IN list is ever built.
				string[] ids = resultDataTable.Rows.Cast<DataRow>().Where(row => !Convert.IsDBNull(row["TestCaseID"])).Select(row => row["TestCaseID"].ToString()).Distinct().ToArray();
				if (ids.Any())
				{
					query = string.Format(query, string.Join(",", ids));
					System.Data.DataTable dataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
					if (dataTable == null || dataTable.Rows.Count <= 0)
					{
						return;
					}
					foreach (DataRow row in dataTable.Rows)
					{
						string columnName = row["Name"].ToString();
						object value = row["Value"];
						string fType = ConvertHelper.ToString(row["FieldType"]);
						int objectID = ConvertHelper.ToInt32(row["ObjectID"]);
						//check if column exists previosuly, if not and it is the designated column, append it to the resultDataTable.
						if (!resultDataTable.Columns.Contains(columnName) && selectedPackage.EffectiveInheritedWebViewColumnsToDisplay.Contains(columnName))
						{
							// The column type comes from the field type, so check fields become
							// bool columns.
							resultDataTable.Columns.Add(columnName, getType(fType));
						}
						// A value is written whenever a column of that name exists, including a
						// base query column or one added for an earlier attribute row.
						if (resultDataTable.Columns.Contains(columnName))
						{
							// One test case can appear in several runs, variants and tag rows.
							// Every matching row gets the value.
							DataRow[] rows = resultDataTable.Select("TestCaseID=" + objectID);
							foreach (DataRow r in rows)
							{
								r[columnName] = value;
							}
						}
					}
				}
			}
		}

		private Type getType(string fType)
		{
			// Parsing ignores case. Enum.Parse throws for a null string or for a name that is not
			// a member. Check maps to bool; every other type maps to string.
			AttributeStyleFieldType type = (AttributeStyleFieldType)Enum.Parse(typeof(AttributeStyleFieldType), fType, true);
			if (type == AttributeStyleFieldType.Check)
			{
				return typeof(bool);
			}
			return typeof(string);
		}

		private static string getQuery(int id, string phIds)
		{
			// The joins can yield several rows per variant, for example one per tag when a test
			// case has several tags, or one per result item.
			StringBuilder builder = new StringBuilder(@"
			SELECT 
				rtcri.DateModified as Date,
				tc.ID as TestCaseID,
				tre.Name as TestResultName,
				rtcri.PlainTextDescription as Description,
				tr.Name as TestRun,
				rtc.TestCaseTitle as TestCase,
				te.Name as Environment,
				p.Name as Package,
				t.Tag as Tag,
				rtcv.IsPrimary as IsPrimaryVariant,
				rtcri.ID as ResultItemID,
				tr.ID as TestRunID,
				rtcv.ID as TestCaseVariantID,
                (SELECT [Name] FROM [Users] WHERE [SamName] = rtcri.UserSamNameModified) as Editor,
				(SELECT CAST( CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS BIT) FROM [Locks] WHERE [Type] = 'RunnableTestCaseVariants' AND [ElementID] = rtcv.ID) as IsLocked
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
					LEFT OUTER JOIN [Tags] as t ON t.OwningID = tc.ID
			WHERE
				IsActive=$(true)
			AND
				IsPackage=$(true)
			 ");
			// An empty or whitespace phIds limits the query to the package itself. Otherwise any
			// container whose ParentHierarchyIDs starts with phIds is included, so "ab" matches
			// "ab" and "abc". Single quotes are doubled to stay inside the SQL literal.
			if (string.IsNullOrWhiteSpace(phIds))
			{
				builder.AppendFormat(" AND p.ID = {0} ", id);
			}
			else
			{
				builder.AppendFormat(" AND ( p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ) ", id, phIds.Replace("'", "''"));
			}
			return builder.ToString();
		}

		private void applyGridColumns(DataTable result)
		{
			if (result == null)
			{
				return;
			}
			// Every existing column is hidden first, so designer columns absent from the table
			// stay hidden. Columns that are not hidden and do exist are shown again, and missing
			// ones are added as read-only, contains-filtered columns.
			TestCasesGridView.BeginUpdate();
			foreach (GridViewColumn column in this.TestCasesGridView.Columns)
			{
				column.Visible = false;
			}
			foreach (DataColumn column in result.Columns)
			{
				string columnName = column.ColumnName;
				if (!_hiddenColumns.Contains(columnName))
				{
					GridViewColumn col = TestCasesGridView.Columns[columnName];
					if (col == null)
					{
						GridViewDataColumn dc = new GridViewDataColumn
						{
							FieldName = columnName,
							Name = columnName,
							ReadOnly = true
						};
						dc.Settings.AutoFilterCondition = AutoFilterCondition.Contains;
						TestCasesGridView.Columns.Add(dc);
					}
					else
					{
						col.Visible = true;
					}
				}
			}
			TestCasesGridView.EndUpdate();
		}

		private void doHandleOnTestCasesCallback(CallbackEventArgs e)
		{
			var json = new JavaScriptSerializer();
			// The parameter is JSON with "command" and "data". DeserializeObject yields
			// dictionaries and object arrays, which is why dynamic indexing is used.
			dynamic arg = json.DeserializeObject(e.Parameter);
			if (arg["command"] == "refreshFieldValue")
			{
				// Only the IsLocked field is handled; any other field leaves e.Result unset.
				var isLocked = arg["data"]["field"] == "IsLocked";
				if (isLocked)
				{
					var rtcvIds = arg["data"]["rtcvIds"];
					if (rtcvIds != null)
					{
						string query = @"SELECT 
										ElementID
									FROM 
										[Locks] 
									WHERE 
										[Type] = 'RunnableTestCaseVariants' 
									AND 
										[ElementID] IN ( {0} )";

						// Each client-sent ID is forced to an int before being joined into the SQL
						// text; an empty array gives "IN ( NULL )", which matches no rows.
						IEnumerable<int> safeIds = ((IEnumerable)rtcvIds).Cast<object>().Select(id => ConvertHelper.ToInt32(id)).ToArray();
						query = string.Format(query, safeIds.Any() ? string.Join(",", safeIds) : "NULL");
						DataTable dataTable = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(query);
						// The reply lists the subset of the sent variant IDs that currently have a
						// lock row.
						var result = dataTable.Rows.Cast<DataRow>().Select(row => row["ElementID"]).ToArray();
						e.Result = json.Serialize(new { command = "refreshFieldValue", data = new { field = "IsLocked", rtcvIds = result } });
					}
				}
			}
			// Checked independently of the first command, and handled only when the command
			// matches.
			if (arg["command"] == "batchFinishTestCases")
			{
				//Batch finish test cases
				foreach (var rtcvID in arg["data"]["rtcvIds"])
				{
					// IDs that convert to 0 or less are skipped.
					var testCaseVariantID = ConvertHelper.ToInt32(rtcvID, 0);
					if (testCaseVariantID > 0)
					{
						PlannedTestCaseVariant testCaseVariant = WebFormsHost.Current.CurrentProject.TestRunManager.GetPlannedTestCaseVariantByID(testCaseVariantID);
						// The lock is held only while one variant is stored. Variants whose guard
						// reports CanEdit false are skipped without any message to the client.
						using (var lockGuard = WebFormsHost.Current.CurrentProject.LockManager.Lock(testCaseVariant))
						{
							if (lockGuard.CanEdit)
							{
								PlannedTestCaseResultItem resultItem = testCaseVariant.ResultItem;
								// A variant without a result item gets a new one, linked to the
								// variant before Store.
								if (DBObjectBase.IsNullOrEmpty(resultItem))
								{
									resultItem = WebFormsHost.Current.CurrentProject.TestRunManager.CreateNewPlannedTestCaseResultItem();
									resultItem.PlannedTestCaseVariant = testCaseVariant;
								}
								// Every selected variant receives the same description and test
								// result ID.
								resultItem.Description = ConvertHelper.ToString(arg["data"]["description"]);
								resultItem.TestResultID = ConvertHelper.ToInt32(arg["data"]["trId"]);
								resultItem.Store();
							}
						}
					}
				}
				//Next, invalidate the cached data source
				CachedData.DataSource = null;
				//Last trigger a client refresh
				e.Result = json.Serialize(new { command = "refreshGrid" });
			}
		}

		private void updateUI()
		{
			// VisibleRowCount counts the rows left after the grid's current filter. Either the
			// grid with its actions panel or the no-item panel is shown.
			bool isResult = TestCasesGridView.VisibleRowCount > 0;
			NoItemPanel.ClientVisible = !isResult;
			TestCasesGridView.ClientVisible = TestCasesFurtherActionsPanel.ClientVisible = isResult;
			if (selectedPackage != null)
			{
				// The first column and the actions panel need both rows and batch finish enabled.
				// The inline-edit and plain result columns are mutually exclusive. When no package
				// is loaded, the visibility set by applyGridColumns stays as it is.
				TestCasesFurtherActionsPanel.ClientVisible = TestCasesGridView.Columns[0].Visible = isResult && _selectedPackage.InheritedEnableBatchFinishTestCases;
				TestCasesGridView.Columns["TestResultNameInlineEdit"].Visible = _selectedPackage.InheritedEnableInlineFinishTestCases;
				TestCasesGridView.Columns["TestResultName"].Visible = !TestCasesGridView.Columns["TestResultNameInlineEdit"].Visible;
			}
		}

		#endregion
	}
}
