/*
 * Data access for the PrecalculatedValues table: it creates value objects, deletes rows in bulk or
 * by subtree, and inserts single rows built from PrecalculatedValueLight. Every command passes a
 * DataCacheInformation naming the same table.
 */
using System;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
	internal class PrecalculationManager : DBObjectsManagerBase
	{
		public PrecalculationManager(Project project) : base(project)
		{
		}

		public PrecalculatedValue CreatePrecalculatedValue()
		{
			// Binding OwningManager lets the new object reach this manager and its project.
			return new PrecalculatedValue
			{
				OwningManager = this
			};
		}

		public void ClearAll()
		{
			// Removes every precalculated value in the project, across all areas and hierarchies.
			Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [PrecalculatedValues]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation(@"PrecalculatedValues"));
		}

		/// <summary>
		/// Deletes the rows of one area (Key1) whose HierarchyIDs start with the given prefix. For
		/// example, a prefix of "abc" matches both "abc" and "abcdef", so the item and everything
		/// stored under it goes.
		/// </summary>
		public void ClearTreeByCriteria(string key1, string hierarchyIDs)
		{
			// An empty prefix would turn the LIKE pattern into "%" and wipe the whole area, so it
			// is rejected.
			if (string.IsNullOrEmpty(hierarchyIDs))
			{
				throw new ArgumentNullException(@"hierarchyIDs");
			}

			string wsql = @"DELETE FROM [PrecalculatedValues]
				WHERE [Key1]=@Key1 AND [HierarchyIDs] LIKE @HierarchyIDs";

			Project.DataQuerier.ExecuteNonQuery(wsql, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter(@"@Key1", key1), Project.DataQuerier.CreateParameter(@"@HierarchyIDs", hierarchyIDs + @"%")), new DataCacheInformation(@"PrecalculatedValues"));
		}

		public void AddByCriteria(PrecalculatedValueLight criteria)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException(@"criteria");
			}

			using (IAdoNetUpdater upp = Project.DataQuerier.CreateUpdater())
			{
				// This query only supplies the table's column layout, so AddNewRow can create a
				// row with the right columns.
				upp.Open(new DataCacheInformation(@"PrecalculatedValues"), @"SELECT TOP 1 * FROM [PrecalculatedValues] WHERE [ID]=0");
				DataRow row = upp.AddNewRow();
				row[@"Key1"] = criteria.Key1;
				row[@"Key2"] = criteria.Key2;
				row[@"Key3"] = criteria.Key3;
				row[@"HierarchyIDs"] = criteria.HierarchyIDs;
				row[@"ParentHierarchyIDs"] = criteria.ParentHierarchyIDs;
				row[@"Name"] = criteria.Name;
				row[@"Type"] = criteria.Type;
				row[@"Date"] = criteria.Date;
				row[@"Category"] = criteria.Category;
				row[@"UserReadableName"] = criteria.UserReadableName;
				row[@"Value"] = criteria.Value;
				row[@"ValueMemo"] = criteria.ValueMemo;
				row[@"ValueInt"] = criteria.ValueInteger;
				row[@"ValueDecimal"] = criteria.ValueDecimal;
				// Any value at or below DateTime.MinValue, including the unset default, is written
				// as DBNull.
				row[@"ValueDateTime"] = criteria.ValueDateTime <= DateTime.MinValue ? (object)DBNull.Value : criteria.ValueDateTime;

				row[@"RefersToObjectID"] = criteria.RefersToObjectID;
				row[@"RefersToObjectType"] = criteria.RefersToObjectType;

				// The generated ID is not read back, because callers keep no handle to the
				// inserted row.
				upp.Update(IdentityControl.DontGetIdentity);
			}
		}
	}
}
