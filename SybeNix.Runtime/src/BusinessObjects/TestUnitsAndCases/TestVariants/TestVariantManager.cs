/*
 * Loads, creates and checks references for one project's test variants, variant values, presets,
 * preset value groups and preset values, running SQL through Project.DataQuerier and passing each
 * query a DataCacheInformation that names the tables it reads. Each single-object lookup is split
 * in two: a public method turns a row into an object with LoadObjectFromRow, and an internal Core
 * method runs the ID query and returns the DataRow. The collection loaders wrap LoadArrayFromTable
 * results in typed collections, while the ID-only variants use LoadSimpleArrayFromTable. The
 * CreateNew methods only attach this manager as OwningManager. The class also serves as a lock
 * target with a fixed identity, and it resolves objects by table name for dynamic lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.Locking;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	/// <summary>
	/// Whenever a query's FROM clause or subselects change, the table list in its
	/// DataCacheInformation should be changed to match, because every query states the tables it
	/// depends on there.
	/// </summary>
	public class TestVariantManager: DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
	{
		#region Konstruktor

		/// <summary>
		/// The project supplies the DataQuerier and Settings that every member reaches through
		/// Project.
		/// </summary>
		public TestVariantManager(Project project)
			: base(project)
		{
		}

		#endregion

		#region Eigenschaften

		public bool HasTestVariants
		{
			get
			{
				// Counts every row in TestVariants. Any count above zero gives true, and an empty
				// table gives false.
				return (ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
							FROM [TestVariants]"
							, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestVariants"))) > 0);
			}
		}

		public TestVariantPreset GlobalDefaultTestVariantPreset
		{
			get
			{
				// The dynamic setting holds only a preset ID, so this getter reloads the preset
				// from the database on each read.
				int testVariantPresetID = ConvertHelper.ToInt32(Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"]);

				// Zero or a negative value means no global default has been set.
				if (testVariantPresetID <= 0)
				{
					return null;
				}

				// The lookup goes through Project.TestVariantManager rather than this instance.
				return Project.TestVariantManager.GetTestVariantPresetByID(testVariantPresetID);
			}
			set
			{
				// A value that DBObjectBase.IsNullOrEmpty treats as empty is stored as 0, which
				// the getter reads back as null.
				if (DBObjectBase.IsNullOrEmpty(value))
				{
					Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"] = 0;
				}
				else
				{
					Project.Settings.DynamicSettings["GlobalDefaultTestVariantPreset"] = value.ID;
				}
			}
		}

		#endregion

		#region Dynamische Objektsuche

		/// <summary>
		/// Compares tableName with the TableName of a freshly built instance of each of the four
		/// types, in order, and loads by ID on the first match. Any other table name returns null.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			if (tableName == new TestVariant().TableName)
			{
				return GetTestVariantByID(id);
			}

			if (tableName == new TestVariantPreset().TableName)
			{
				return GetTestVariantPresetByID(id);
			}

			if (tableName == new TestVariantValue().TableName)
			{
				return GetTestVariantValueByID(id);
			}

			if (tableName == new TestVariantPresetValue().TableName)
			{
				return GetTestVariantPresetValueByID(id);
			}

			return null;
		}

		#endregion

		#region Interface Implementierung

		#region ILockable

		/// <summary>
		/// Each instance reports the same constant ID and type string, so all managers share one
		/// lock identity.
		/// </summary>
		int ILockable.ID
		{
			get { return 1; }
		}
		string ILockable.Type
		{
			get { return "TestVariantManager"; }
		}

		#endregion

		#endregion

		#region Laden (mehrere Elemente)

		/// <summary>
		/// Sorted by OrderPosition, with Name breaking ties between equal positions.
		/// </summary>
		public TestVariantCollection GetAllTestVariants()
		{
			return new TestVariantCollection(LoadArrayFromTable<TestVariant>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariants]
							ORDER BY [OrderPosition], [Name]"
							, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestVariants")
							)));
		}

		/// <summary>
		/// This is the one overload that hands the parent to the collection constructor; the other
		/// value loaders build collections without one. The query has no ORDER BY.
		/// </summary>
		public TestVariantValueCollection GetTestVariantValues(TestVariant parent)
		{
			return new TestVariantValueCollection(parent, LoadArrayFromTable<TestVariantValue>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantValues]
							WHERE [TestVariantID]=@ID"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantValues")
							)));
		}

		/// <summary>
		/// Resolves the link rows in TestCaseVariantValues for this test case variant into full
		/// TestVariantValue rows, which is why the cache information names both tables.
		/// </summary>
		public TestVariantValueCollection GetTestVariantValues(TestCaseVariant parent)
		{
			return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantValues]
							WHERE [ID] IN
							(
								SELECT [TestCaseVariantValues].[TestVariantValueID]
								FROM [TestCaseVariantValues]
								WHERE [TestCaseVariantValues].[TestCaseVariantID] = @ID
							)"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantValues", "TestCaseVariantValues")
							)));
		}

		/// <summary>
		/// Returns only the linked value IDs and loads no objects. They come back in ascending
		/// order, so links stored as 7 and 3 give [3, 7].
		/// </summary>
		public int[] GetTestVariantValueIDs(TestCaseVariant parent)
		{
			return LoadSimpleArrayFromTable<int >(Project.DataQuerier.ExecuteTable(@"SELECT [TestVariantValueID]
						FROM [TestCaseVariantValues]
						WHERE [TestCaseVariantID] = @ID
						ORDER BY [TestVariantValueID]"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
						, new DataCacheInformation("TestCaseVariantValues")
						));
		}

		/// <summary>
		/// Works like the TestCaseVariant overload but reads the RunnableTestCaseVariantValues link
		/// table, keyed by RunnableTestCaseVariantID.
		/// </summary>
		public TestVariantValueCollection GetTestVariantValues(PlannedTestCaseVariant parent)
		{
			return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantValues]
							WHERE [ID] IN
							(
								SELECT [RunnableTestCaseVariantValues].[TestVariantValueID]
								FROM [RunnableTestCaseVariantValues]
								WHERE [RunnableTestCaseVariantValues].[RunnableTestCaseVariantID] = @ID
							)"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantValues", "RunnableTestCaseVariantValues")
							)));
		}

		/// <summary>
		/// ID-only counterpart for planned variants, also in ascending ID order.
		/// </summary>
		public int[] GetTestVariantValueIDs(PlannedTestCaseVariant parent)
		{
			return LoadSimpleArrayFromTable<int >(Project.DataQuerier.ExecuteTable(@"SELECT [TestVariantValueID]
						FROM [RunnableTestCaseVariantValues]
						WHERE [RunnableTestCaseVariantID] = @ID
						ORDER BY [TestVariantValueID]"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
						, new DataCacheInformation("RunnableTestCaseVariantValues")
						));
		}

		/// <summary>
		/// Walks two levels of IN: from the preset to its value groups, from the groups to their
		/// preset values, and from those to the values themselves. Because IN filters instead of
		/// joining, a value linked from several groups is returned only once.
		/// </summary>
		public TestVariantValueCollection GetTestVariantValues(TestVariantPreset parent)
		{
			return new TestVariantValueCollection(LoadArrayFromTable<TestVariantValue>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantValues]
							WHERE [ID] IN
							(
								SELECT [TestVariantPresetValues].[TestVariantValueID]
								FROM [TestVariantPresetValues]
								WHERE [TestVariantPresetValues].[TestVariantPresetValueGroupID] IN
								(
									SELECT [TestVariantPresetValueGroups].[ID]
									FROM [TestVariantPresetValueGroups]
									WHERE [TestVariantPresetValueGroups].[TestVariantPresetID] = @ID
								)
							)"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantValues", "TestVariantPresetValueGroups", "TestVariantPresetValues")
							)));
		}

		/// <summary>
		/// Preset values of one group, ordered by the ID of the test variant value each one points
		/// to.
		/// </summary>
		public TestVariantPresetValueCollection GetTestVariantPresetValues(TestVariantPresetValueGroup parent)
		{
			return new TestVariantPresetValueCollection(LoadArrayFromTable<TestVariantPresetValue>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantPresetValues]
							WHERE [TestVariantPresetValueGroupID] = @ID
							ORDER BY [TestVariantValueID]"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantPresetValues")
							)));
		}

		#endregion

		#region Laden

		/// <summary>
		/// Passes the row from the Core method to LoadObjectFromRow. The same split repeats for
		/// presets, value groups, values and preset values below.
		/// </summary>
		public TestVariant GetTestVariantByID(int id)
		{
			return LoadObjectFromRow<TestVariant>(GetTestVariantByIDCore(id));
		}

		/// <summary>
		/// Internal access to the raw row of the same single-ID query, without building a
		/// TestVariant.
		/// </summary>
		internal DataRow GetTestVariantByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestVariants]
						WHERE [ID]=@ID"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", id))
						, new DataCacheInformation("TestVariants"));
		}

		public TestVariantPreset GetTestVariantPresetByID(int id)
		{
			return LoadObjectFromRow<TestVariantPreset>(GetTestVariantPresetByIDCore(id));
		}

		internal DataRow GetTestVariantPresetByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestVariantPresets]
						WHERE [ID]=@ID"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", id))
						, new DataCacheInformation("TestVariantPresets"));
		}

		public TestVariantPresetValueGroup GetTestVariantPresetValueGroupByID(int id)
		{
			return LoadObjectFromRow<TestVariantPresetValueGroup>(GetTestVariantPresetValueGroupByIDCore(id));
		}

		internal DataRow GetTestVariantPresetValueGroupByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestVariantPresetValueGroups]
						WHERE [ID]=@ID"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", id))
						, new DataCacheInformation("TestVariantPresetValueGroups"));
		}

		public TestVariantValue GetTestVariantValueByID(int id)
		{
			return LoadObjectFromRow<TestVariantValue>(GetTestVariantValueByIDCore(id));
		}

		internal DataRow GetTestVariantValueByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestVariantValues]
						WHERE [ID]=@ID"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", id))
						, new DataCacheInformation("TestVariantValues"));
		}

		public TestVariantPresetValue GetTestVariantPresetValueByID(int id)
		{
			return LoadObjectFromRow<TestVariantPresetValue>(GetTestVariantPresetValueByIDCore(id));
		}

		internal DataRow GetTestVariantPresetValueByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [TestVariantPresetValues]
						WHERE [ID]=@ID"
						, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", id))
						, new DataCacheInformation("TestVariantPresetValues"));
		}

		#endregion

		#region Erstellung

		/// <summary>
		/// Only links the new object to this manager; nothing is written to the database here.
		/// </summary>
		public TestVariant CreateNewTestVariant()
		{
			TestVariant ret = new TestVariant();
			ret.OwningManager = this;
			return ret;
		}

		/// <summary>
		/// Same pattern as CreateNewTestVariant, for a single value.
		/// </summary>
		public TestVariantValue CreateNewTestVariantValue()
		{
			TestVariantValue ret = new TestVariantValue();
			ret.OwningManager = this;
			return ret;
		}

		#endregion

		#region Diverse

		/// <summary>
		/// Unlike the other queries, this one passes no parameter collection because it takes no
		/// parameters. DISTINCT returns each category name once.
		/// </summary>
		public UICategoryNameCollection GetAllDistinctTestVariantPresetCategoryNames()
		{
			return new UICategoryNameCollection(LoadSimpleArrayFromTable<string >(Project.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([UICategoryName])
						FROM [TestVariantPresets]"
						, new DataCacheInformation("TestVariantPresets")
						)));
		}

		/// <summary>
		/// Presets are sorted by Name only.
		/// </summary>
		public TestVariantPresetCollection GetAllTestVariantPresets()
		{
			return new TestVariantPresetCollection(LoadArrayFromTable<TestVariantPreset>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantPresets]
							ORDER BY [Name]"
							, Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestVariantPresets")
							)));
		}

		/// <summary>
		/// Groups are ordered by IsPrimary ascending, so for a bit column the non-primary groups
		/// (0) come before the primary one (1).
		/// </summary>
		public TestVariantPresetValueGroupCollection GetAllTestVariantPresetValueGroups(TestVariantPreset parent)
		{
			return new TestVariantPresetValueGroupCollection(parent, LoadArrayFromTable<TestVariantPresetValueGroup>(Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [TestVariantPresetValueGroups]
							WHERE [TestVariantPresetID]=@ID
							ORDER BY [IsPrimary]"
							, Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", parent.ID))
							, new DataCacheInformation("TestVariantPresetValueGroups")
							)));
		}

		/// <summary>
		/// Same pattern as the other CreateNew methods: only OwningManager is set.
		/// </summary>
		public TestVariantPreset CreateNewTestVariantPreset()
		{
			TestVariantPreset ret = new TestVariantPreset();
			ret.OwningManager = this;
			return ret;
		}

		public TestVariantPresetValueGroup CreateNewTestVariantPresetValueGroup()
		{
			TestVariantPresetValueGroup ret = new TestVariantPresetValueGroup();
			ret.OwningManager = this;
			return ret;
		}

		public TestVariantPresetValue CreateNewTestVariantPresetValue()
		{
			TestVariantPresetValue ret = new TestVariantPresetValue();
			ret.OwningManager = this;
			return ret;
		}

		#endregion

		#region Referenzierungs-Prüfung

		public bool HasElementReferences(TestVariantCollection elements)
		{
			string[] ids = elements.ToIDArrayOfString();
			string[] parameterNames;
			DbParameter[] parameters = CreateIDParameters(ids, out parameterNames);
			return (ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*)
							FROM [TestVariantPresetValues]
							WHERE [TestVariantValueID] IN 
							(
								SELECT [TestVariantValues].[ID]
								FROM [TestVariantValues]
								WHERE [TestVariantValues].[TestVariantID]
								IN ({0})
							)"
							, String.Join(",", parameterNames))
							, Project.DataQuerier.CreateParameterCollection(parameters)
							, new DataCacheInformation("TestVariantPresetValues", "TestVariantValues"))) > 0);
		}

		/// <summary>
		/// Checks the given value IDs directly against TestVariantPresetValues, with no subselect.
		/// Any count above zero means at least one value is still used by a preset.
		/// </summary>
		public bool HasElementReferences(TestVariantValueCollection elements)
		{
			string[] ids = elements.ToIDArrayOfString();
			string[] parameterNames;
			DbParameter[] parameters = CreateIDParameters(ids, out parameterNames);
			return (ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*)
							FROM [TestVariantPresetValues]
							WHERE [TestVariantValueID] IN ({0})"
							, String.Join(",", parameterNames))
							, Project.DataQuerier.CreateParameterCollection(parameters)
							, new DataCacheInformation("TestVariantPresetValues"))) > 0);
		}

		private DbParameter[] CreateIDParameters(string[] ids, out string[] parameterNames)
		{
			List<DbParameter> parameters = new List<DbParameter>();
			parameterNames = new string[ids.Length];

			for (int i = 0; i < ids.Length; i++)
			{
				// The index suffix keeps each parameter name unique within one command.
				parameterNames[i] = @"@ID" + i;
				// The IDs arrive as strings from ToIDArrayOfString and are converted back to int
				// with ConvertHelper.ToInt32 before binding.
				parameters.Add(((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(parameterNames[i], ConvertHelper.ToInt32(ids[i])));
			}

			return parameters.ToArray();
		}

		#endregion
	}
}
