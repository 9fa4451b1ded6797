using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.PersistentCaching {
	#region PersistentCacheManager

	/// <summary>
	/// Reads and writes the [PersistentCache] table for one project. All access goes through one
	/// lock per manager instance, so calls on the same instance run one at a time.
	/// </summary>
	public class PersistentCacheManager : DBObjectsManagerBase {
		private readonly object _thisLock = new object();

		public PersistentCacheManager(Project project)
			: base(project) {
		}

		/// <summary>
		/// create a new cache item, not yet stored
		/// </summary>
		public PersistentCacheItem CreateCacheItem() {
			// The item only knows its manager; nothing is written until it is stored.
			return new PersistentCacheItem {
				OwningManager = this
			};
		}

		/// <summary>
		/// returns all record for this business object
		/// </summary>
		/// <param name="obj">any object with a unique ID</param>
		public PersistentCacheItemCollection GetPersistentCacheItemsForObject(IPersistentCacheAware obj) {
			lock(_thisLock) {
				// Returns every row for the object, single values and list elements alike.
				List<PersistentCacheItem> lst = LoadArrayFromTable<PersistentCacheItem>(Project.DataQuerier.ExecuteTable
					(@"SELECT *
								FROM [PersistentCache] 
								WHERE [ObjectID]=@ID
								AND [ObjectType]=@Type
								ORDER BY [ObjectID]",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", obj.ID),
						Project.DataQuerier.CreateParameter("@Type", obj.Type)
					), new DataCacheInformation("PersistentCache")
				));
				var retCol = new PersistentCacheItemCollection(lst);
				return retCol;
			}
		}

		/// <summary>
		/// Clear all persistent cache items for whole project
		/// </summary>
		public void ClearAll() {
			lock(_thisLock) {
				// Removes rows of every object and type in the table, not only one object.
				Project.DataQuerier.ExecuteNonQuery
					(@"DELETE
					FROM [PersistentCache]",
					Project.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation("PersistentCache")
				);
			}
		}

		/// <summary>
		/// Clear all persistent cache items for specific record
		/// </summary>
		/// <param name="obj">any object with a unique ID</param>
		public void ClearPersistentCacheItemsForObject(IPersistentCacheAware obj) {
			lock(_thisLock) {
				Project.DataQuerier.ExecuteNonQuery
					(@"DELETE
					FROM [PersistentCache] 
					WHERE [ObjectID]=@ID
					AND [ObjectType]=@Type",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", obj.ID),
						Project.DataQuerier.CreateParameter("@Type", obj.Type)
					),
					new DataCacheInformation("PersistentCache")
				);
			}
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public string GetCacheValueStringForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<string>(obj, key, "String");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public int GetCacheValueIntegerForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<int>(obj, key, "Integer");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public long GetCacheValueLongForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<long>(obj, key, "Long");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public decimal GetCacheValueDecimalForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<decimal>(obj, key, "Decimal");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public bool GetCacheValueBooleanForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<bool>(obj, key, "Boolean");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public DateTime GetCacheValueDateTimeForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueForObject<DateTime>(obj, key, "DateTime");
		}

		/// <summary>
		/// Reads one typed column of one row. The fieldSuffix picks the column (e.g. "Integer"
		/// reads [ValueInteger]), so it must name an existing Value column; it is formatted into
		/// the SQL, not passed as a parameter.
		/// </summary>
		private T doGetCacheValueForObject<T>(IPersistentCacheAware obj, string key, string fieldSuffix) {
			lock(_thisLock) {
				object ret = Project.DataQuerier.ExecuteValue
					(string.Format(
					@"SELECT [Value{0}]
							FROM [PersistentCache] 
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Name]=@Name
							ORDER BY [ObjectID]", fieldSuffix),
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", obj.ID),
						Project.DataQuerier.CreateParameter("@Type", obj.Type),
						Project.DataQuerier.CreateParameter("@Name", key)
					),
					new DataCacheInformation("PersistentCache")
				);
				// A missing row (null) and a stored NULL (DBNull) both give default(T): 0 for
				// numbers, false for bool, null for string, DateTime.MinValue for dates. The cast
				// to T throws if the column's type differs from T.
				return ret != null && ret != DBNull.Value ? (T)ret : default(T);
			}
		}

		/// <summary>
		/// Reads a list written by doSetCacheValueForObjectArray: all rows whose [Group] equals
		/// key, ordered by [Name] so the zero-padded suffixes give the original element order.
		/// </summary>
		private T[] doGetCacheValueArrayForObject<T>(IPersistentCacheAware obj, string key, string fieldSuffix) {
			lock(_thisLock) {
				DataTable rows = Project.DataQuerier.ExecuteTable
					(string.Format(
					@"SELECT [Value{0}]
							FROM [PersistentCache] 
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Group] = @Name
							ORDER BY [Name]", fieldSuffix),
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ID", obj.ID),
						Project.DataQuerier.CreateParameter("@Type", obj.Type),
						Project.DataQuerier.CreateParameter("@Name", key)
					),
					new DataCacheInformation("PersistentCache")
				);
				// A null table gives an empty array; a NULL cell is read back as default(T).
				return rows != null ? rows.AsEnumerable().Select(row => (T)DBHelper.ReadFieldObject(row[0], default(T))).ToArray() : new T[] { };
			}
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueStringForObject(IPersistentCacheAware obj, string key, string value) {
			doSetCacheValueForObject(obj, key, value, "String");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueIntegerForObject(IPersistentCacheAware obj, string key, int value) {
			doSetCacheValueForObject(obj, key, value, "Integer");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueLongForObject(IPersistentCacheAware obj, string key, long value) {
			doSetCacheValueForObject(obj, key, value, "Long");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueBooleanForObject(IPersistentCacheAware obj, string key, bool value) {
			doSetCacheValueForObject(obj, key, value, "Boolean");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueDecimalForObject(IPersistentCacheAware obj, string key, decimal value) {
			doSetCacheValueForObject(obj, key, value, "Decimal");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueDateTimeForObject(IPersistentCacheAware obj, string key, DateTime value) {
			doSetCacheValueForObject(obj, key, value, "DateTime");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueStringArrayForObject(IPersistentCacheAware obj, string key, string[] value) {
			doSetCacheValueForObjectArray(obj, key, value, "String");
		}

		/// <summary>
		/// writes a cache value for an object
		/// </summary>
		public void SetCacheValueIntegerArrayForObject(IPersistentCacheAware obj, string key, int[] value) {
			doSetCacheValueForObjectArray(obj, key, value, "Integer");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public string[] GetCacheValueStringArrayForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueArrayForObject<string>(obj, key, "String");
		}

		/// <summary>
		/// reads a cache value for an object
		/// </summary>
		public int[] GetCacheValueIntegerArrayForObject(IPersistentCacheAware obj, string key) {
			return doGetCacheValueArrayForObject<int>(obj, key, "Integer");
		}

		/// <summary>
		/// Upsert of a single value keyed by (ObjectID, ObjectType, Name). Keys and columns are
		/// only written when the row is new; an existing row keeps them and only its value, group
		/// and date change.
		/// </summary>
		private void doSetCacheValueForObject<T>(IPersistentCacheAware obj, string key, T value, string fieldSuffix) {
			lock(_thisLock) {
				using(var updater = Project.DataQuerier.CreateUpdater()) {
					updater.Open(
						new DataCacheInformation("PersistentCache"),
						@"SELECT * 
						FROM [PersistentCache]
						WHERE [ObjectID]=@ID
						AND [ObjectType]=@Type
						AND [Name]=@Name",
						Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ID", obj.ID),
							Project.DataQuerier.CreateParameter("@Type", obj.Type),
							Project.DataQuerier.CreateParameter("@Name", key)
						)
					);
					// HasRow is read before CheckGetOrAddNewRow, which may add a row, so the flag
					// reflects whether the row already existed.
					bool hasRow = updater.HasRow;
					DataRow row = updater.CheckGetOrAddNewRow();
					if (!hasRow) {
						row["ObjectID"] = DBHelper.WriteField(obj.ID);
						row["ObjectType"] = DBHelper.WriteField(obj.Type);
						row["Name"] = DBHelper.WriteField(key);
					}
					// A null value is stored as DB NULL, which the getters turn back into
					// default(T).
					row["Value" + fieldSuffix] = DBHelper.WriteField(value, NullBehaviour.DBNull);
					// Group is set to the key for single values too, so the array reader would
					// also find such a row under the same key.
					row["Group"] = DBHelper.WriteField(key);
					row["DateModified"] = DBHelper.WriteField(DateTime.Now);
					updater.Update(IdentityControl.DontCheck);
				}
			}
		}

		/// <summary>
		/// Stores a list as one row per element, all sharing [Group]=key. Existing rows are reused
		/// in order, new ones appended, surplus ones deleted, so writing 2 items over 5 stored
		/// leaves 2 rows.
		/// </summary>
		private void doSetCacheValueForObjectArray<T>(IPersistentCacheAware obj, string key, ICollection<T> value, string fieldSuffix) {
			lock(_thisLock) {
				using(var updater = Project.DataQuerier.CreateUpdater()) {
					updater.Open(
						new DataCacheInformation("PersistentCache"),
						@"SELECT * 
							FROM [PersistentCache]
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Group]=@Name
							ORDER BY [Name]",
						Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ID", obj.ID),
							Project.DataQuerier.CreateParameter("@Type", obj.Type),
							Project.DataQuerier.CreateParameter("@Name", key)
						)
					);
					for(int i = 0; i < value.Count; i++) {
						bool hasRow = (i < updater.Rows.Count);
						DataRow row = hasRow ? updater.Rows[i] : updater.AddNewRow();
						if (!hasRow) {
							row["ObjectID"] = DBHelper.WriteField(obj.ID);
							row["ObjectType"] = DBHelper.WriteField(obj.Type);
							// Element names are key plus a three-digit index, e.g. "tags_007" for
							// i=7, so ordering by Name matches element order up to index 999.
							row["Name"] = DBHelper.WriteField(string.Format("{0}_{1:000}", key, i));
						}
						// ElementAt on a non-list collection walks from the start each time.
						row["Value" + fieldSuffix] = DBHelper.WriteField(value.ElementAt(i), NullBehaviour.DBNull);
						row["Group"] = DBHelper.WriteField(key);
						row["DateModified"] = DBHelper.WriteField(DateTime.Now);
					}
					// Rows beyond the new count are marked deleted; an empty collection deletes
					// every row of the group.
					for(int i = value.Count; i < updater.Rows.Count; i++)
						updater.Rows[i].Delete();
					updater.Update(IdentityControl.DontCheck);
				}
			}
		}

	}
	#endregion
}
