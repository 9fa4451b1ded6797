/*
 * Base for managers that turn DataTable rows into DBObjectBase instances. Every object loader
 * creates the instance, sets its OwningManager, calls Load on the row and throws away objects that
 * report IsEmpty. LoadSimpleArrayFromTable instead takes raw values from the first column.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Data;
using System;
using Ralvenor.VoyagerLibrary.Data.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
	public abstract class DBObjectsManagerBase
	{
		protected DBObjectsManagerBase(Project project)
		{
			this.Project = project;
		}
		
		// project is readonly
		public Project Project { get; private set; }

		/// <summary>
		/// Returns null, not an empty array, for a null table, a table with no rows, or one whose
		/// rows all load as empty, so callers must check for null. The owning manager may be null.
		/// </summary>
		public static T[] LoadArrayFromTable<T>(DBObjectsManagerBase owningManager, DataTable table)
			where T : DBObjectBase, new()
		{
			if (table == null || table.Rows.Count <= 0)
			{
				return null;
			}

			List<T> result = new List<T>();
			
			T item;
			foreach (DataRow row in table.AsEnumerable())
			{
				item = new T();
				item.OwningManager = owningManager;
				
				item.Load(row);
				
				if (!item.IsEmpty)
				{
					result.Add(item);
				}
			}
			
			if (result.Count > 0)
			{
				return result.ToArray();
			}
			else
			{
				return null;
			}
		}
		
		public T[] LoadArrayFromTable<T>(DataTable table)
			where T : DBObjectBase, new()
		{
			return LoadArrayFromTable<T>(this, table);
		}

        /// <summary>
        /// Returns null both for a null row and for a row that loads as empty.
        /// </summary>
        public T LoadObjectFromRow<T>(DataRow row)
            where T : DBObjectBase, new()
        {
            if (row == null)
            {
                return null;
            }

            T result;
            result = new T();
            result.OwningManager = this;

            result.Load(row);

            if (!result.IsEmpty)
            {
                return result;
            }
            else
            {
                return null;
            }
        }

		/// <summary>
		/// Unlike LoadArrayFromTable, returns an empty array instead of null, and skips DBNull
		/// values in the first column.
		/// </summary>
		public static T[] LoadSimpleArrayFromTable<T>(DataTable table)
		{
			if (table == null || table.Rows.Count <= 0)
			{
				return new T[0];
			}

			List<T> result = new List<T>();
			
			T item;
			foreach (DataRow row in table.AsEnumerable())
			{
				if (row[0] != global::System.DBNull.Value)
				{
					// This is a direct cast, so T must be exactly the stored type. For example, an
					// int column read as long throws InvalidCastException.
					item = (T) row[0];
					result.Add(item);
				}
			}

			if (result.Count > 0)
			{
				return result.ToArray();
			}
			else
			{
				return new T[0];
			}
		}
	}
}
