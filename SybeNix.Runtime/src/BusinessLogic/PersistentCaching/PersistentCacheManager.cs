#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Tools;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;

#endregion

namespace SybeNix.Runtime.Code.BusinessLogic.PersistentCaching
{
	#region PersistentCacheManager
	/// <summary>
	/// Manager to persist a cache inside the database.
	/// </summary>
	public class PersistentCacheManager : DBObjectsManagerBase
	{
		/// <summary>
		/// A single lock for each manager instance serializes every read, write and clear. This
		/// stops the read-then-update steps in the set methods from interleaving on this instance.
		/// It does not coordinate other instances or other processes.
		/// </summary>
		private readonly System.Threading.Lock _thisLock = new System.Threading.Lock();

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="project"></param>
		public PersistentCacheManager( Project project )
			: base( project )
		{
		}
		#endregion

		#region CreateCacheItem
		/// <summary>
		/// Creates a new persistent cache item.
		/// </summary>
		/// <returns></returns>
		public PersistentCacheItem CreateCacheItem()
		{
			// The item is only created in memory and tied to this manager; nothing is written to
			// the database here.
			return new PersistentCacheItem()
			{
				OwningManager = this
			};
		}
		#endregion

		#region GetPersistentCacheItemsForObject
		/// <summary>
		/// Gets all persistent cache items for an object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public PersistentCacheItemCollection GetPersistentCacheItemsForObject( IPersistentCacheAware obj )
		{
			lock( _thisLock )
			{
				// All rows for the object are returned, single values and array elements alike.
				return new PersistentCacheItemCollection(
						LoadArrayFromTable<PersistentCacheItem>(
							Project?.DataQuerier?.ExecuteTable( @"SELECT *
								FROM [PersistentCache] 
								WHERE [ObjectID]=@ID
								AND [ObjectType]=@Type
								ORDER BY [ObjectID]",
									Project?.DataQuerier?.CreateParameterCollection(
										Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
										Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ) ),
										new DataCacheInformation( "PersistentCache" ) ) ) );
			}
		}
		#endregion

		#region ClearAll
		/// <summary>
		/// Clears the whole cache (for all objects!).
		/// </summary>
		public void ClearAll()
		{
			lock( _thisLock )
			{
				// This removes rows for every object and every type, not only for the current
				// project's objects.
				Project?.DataQuerier?.ExecuteNonQuery( @"DELETE
					FROM [PersistentCache]", Project?.DataQuerier?.CreateParameterCollection(),
						new DataCacheInformation( "PersistentCache" ) );
			}
		}
		#endregion

		#region ClearPersistentCacheItemsForObject
		/// <summary>
		/// Clears the cache for an object.
		/// </summary>
		/// <param name="obj"></param>
		public void ClearPersistentCacheItemsForObject( IPersistentCacheAware obj )
		{
			lock( _thisLock )
			{
				// Single values and array elements of the object are all removed, because both are
				// keyed only by ObjectID and ObjectType.
				Project?.DataQuerier?.ExecuteNonQuery( @"DELETE
					FROM [PersistentCache] 
					WHERE [ObjectID]=@ID
					AND [ObjectType]=@Type",
						Project?.DataQuerier?.CreateParameterCollection(
							Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
							Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ) ),
					new DataCacheInformation( "PersistentCache" ) );
			}
		}
		#endregion

		#region Get-Methods

		#region GetCacheValue
		/// <summary>
		/// Gets the cache value for a key (as string).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public string GetCacheValueStringForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueForObject<string>( obj, key, "String" );
		}

		/// <summary>
		/// Gets the cache value for a key (as int).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public int GetCacheValueIntegerForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueForObject<int>( obj, key, "Integer" );
		}

		/// <summary>
		/// Gets the cache value for a key (as long).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public long GetCacheValueLongForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueForObject<long>( obj, key, "Long" );
		}

		/// <summary>
		/// Gets the cache value for a key (as decimal).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public decimal GetCacheValueDecimalForObject( IPersistentCacheAware obj, string key )
		{
			return  doGetCacheValueForObject<decimal>( obj, key, "Decimal" );
		}

		/// <summary>
		/// Gets the cache value for a key (as bool).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool GetCacheValueBooleanForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueForObject<bool>( obj, key, "Boolean" );
		}

		/// <summary>
		/// Gets the cache value for a key (as DateTime).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public DateTime GetCacheValueDateTimeForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueForObject<DateTime>( obj, key, "DateTime" );
		}

		/// <summary>
		/// Implementation of GetCacheValue... methods.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="fieldSuffix"></param>
		/// <returns></returns>
		private T doGetCacheValueForObject<T>( IPersistentCacheAware obj, string key,
				string fieldSuffix )
		{
			lock( _thisLock )
			{
				// If no data querier is available, the read returns default(T) without touching
				// the database.
				if( Project?.DataQuerier == null )
					return default( T );

				// Only the column name is built from fieldSuffix, and every suffix passed in is a
				// fixed literal from the typed wrappers. The object identity and the key always go
				// in as parameters.
				object? val = Project?.DataQuerier?.ExecuteValue( @"SELECT [Value" + fieldSuffix + @"]
							FROM [PersistentCache] 
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Name]=@Name
							ORDER BY [ObjectID]",
								Project?.DataQuerier?.CreateParameterCollection(
									Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
									Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ),
									Project?.DataQuerier?.CreateParameter( "@Name", key ) ),
						new DataCacheInformation( "PersistentCache" ) );

				// A missing row gives null here, and a stored default (written as NULL) gives DBNull;
				// both return default(T), for example 0, false or DateTime.MinValue. The direct cast
				// requires that the column type matches T exactly.
				return val != null && val != DBNull.Value ? (T)val : default( T );
			}
		}

		/// <summary>
		/// Implementation of GetCacheValue... array methods.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="fieldSuffix"></param>
		/// <returns></returns>
		private T[] doGetCacheValueArrayForObject<T>( IPersistentCacheAware obj, string key,
				string fieldSuffix )
		{
			lock( _thisLock )
			{
				// If no data querier is available, the read returns an empty array instead of
				// null. Callers can enumerate the result without checking it.
				if( Project?.DataQuerier == null )
					return Array.Empty<T>();

				// Array elements are stored as separate rows that share Group = key. They are read
				// in Name order, which matches the order they were written in.
				DataTable? table = Project?.DataQuerier?.ExecuteTable( @"SELECT [Value" + fieldSuffix + @"]
							FROM [PersistentCache] 
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Group] = @Name
							ORDER BY [Name]",
									Project?.DataQuerier?.CreateParameterCollection(
										Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
										Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ),
										Project?.DataQuerier?.CreateParameter( "@Name", key ) ),
							new DataCacheInformation( "PersistentCache" ) );

				if( table == null )
					return Array.Empty<T>();

				// Each cell is converted with default(T) as the fallback and null results are
				// dropped. This means a stored null string disappears from the returned array
				// instead of leaving a gap.
				return table.AsEnumerable().Select(
					row => ( T )DBHelper.ReadFieldObject( row[0], ( T )default(T)! ) ).Where( o => o != null ).Select( o => o ).ToArray();
			}
		}
		#endregion

		#endregion

		#region Set-Methods

		/// <summary>
		/// Sets a string value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueStringForObject( IPersistentCacheAware obj, string key,
				string value )
		{
			doSetCacheValueForObject( obj, key, value, "String" );
		}

		/// <summary>
		/// Sets an int value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueIntegerForObject( IPersistentCacheAware obj, string key, int value )
		{
			doSetCacheValueForObject( obj, key, value, "Integer" );
		}

		/// <summary>
		/// Sets a long value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueLongForObject( IPersistentCacheAware obj, string key, long value )
		{
			doSetCacheValueForObject( obj, key, value, "Long" );
		}

		/// <summary>
		/// Sets a bool value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueBooleanForObject( IPersistentCacheAware obj, string key,
				bool value )
		{
			doSetCacheValueForObject( obj, key, value, "Boolean" );
		}

		/// <summary>
		/// Sets a decimal value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueDecimalForObject( IPersistentCacheAware obj, string key,
				decimal value )
		{
			doSetCacheValueForObject( obj, key, value, "Decimal" );
		}

		/// <summary>
		/// Sets a DateTime value in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueDateTimeForObject( IPersistentCacheAware obj, string key,
				DateTime value )
		{
			doSetCacheValueForObject( obj, key, value, "DateTime" );
		}

		/// <summary>
		/// Sets the values of an array of strings in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueStringArrayForObject( IPersistentCacheAware obj, string key,
				string[] value )
		{
			doSetCacheValueForObjectArray( obj, key, value, "String" );
		}

		/// <summary>
		/// Sets the values of an array of ints in the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetCacheValueIntegerArrayForObject( IPersistentCacheAware obj, string key,
				int[] value )
		{
			doSetCacheValueForObjectArray( obj, key, value, "Integer" );
		}
		#endregion

		#region Read-Methods

		/// <summary>
		/// Gets the values of an array of strings from the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		public string[] GetCacheValueStringArrayForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueArrayForObject<string>( obj, key, "String" );
		}

		/// <summary>
		/// Gets the values of an array of ints from the cache.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		public int[] GetCacheValueIntegerArrayForObject( IPersistentCacheAware obj, string key )
		{
			return doGetCacheValueArrayForObject<int>( obj, key, "Integer" );
		}
		#endregion

		#region Private Methods

		#region doSetCacheValueForObject
		/// <summary>
		/// Implementaiton of SetCacheValue... methods.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="fieldSuffix"></param>
		private void doSetCacheValueForObject<T>( IPersistentCacheAware obj, string key,
				T value, string fieldSuffix )
		{
			lock( _thisLock )
			{
				// The updater is created inside the lock and always disposed in the finally block,
				// including the early return when no updater is available.
				IAdoNetUpdater? updater = Project?.DataQuerier?.CreateUpdater();

				try
				{
					// With no data querier, the write is skipped silently and no exception is
					// raised.
					if( updater == null )
						return;

					updater.Open( new DataCacheInformation( "PersistentCache" ),
							@"SELECT * 
						FROM [PersistentCache]
						WHERE [ObjectID]=@ID
						AND [ObjectType]=@Type
						AND [Name]=@Name",
								Project?.DataQuerier?.CreateParameterCollection(
									Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
									Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ),
									Project?.DataQuerier?.CreateParameter( "@Name", key ) ) );

					// HasRow has to be read before CheckGetOrAddNewRow, because after that call a
					// row always exists.
					bool rowExisted = updater.HasRow;

					DataRow row = updater.CheckGetOrAddNewRow();

					// The identity columns are set only on a new row. An existing row already
					// matches them through the query filter.
					if( !rowExisted )
					{
						row["ObjectID"] = DBHelper.WriteField( obj.ID );
						row["ObjectType"] = DBHelper.WriteField( obj.Type );
						row["Name"] = DBHelper.WriteField( key );
					}

					// Only the column for this type is written. Columns for the other types in an
					// existing row keep their earlier values.
					row["Value" + fieldSuffix] = DBHelper.WriteField( value, NullBehaviour.UseDBNull );
					// Group is written as the key for single values too. A single value and an
					// array with the same key therefore share a Group, and an array read of that
					// key also picks up the single-value row.
					row["Group"] = DBHelper.WriteField( key );
					// The modification time is local time, not UTC.
					row["DateModified"] = DBHelper.WriteField( DateTime.Now );

					updater.Update();
				}
				finally
				{
					updater?.Dispose();
				}
			}
		}
		#endregion

		#region doSetCacheValueForObjectArray
		/// <summary>
		/// Implementation of SetCacheValue... array methods.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="fieldSuffix"></param>
		private void doSetCacheValueForObjectArray<T>( IPersistentCacheAware obj,
				string key, ICollection<T> value, string fieldSuffix )
		{
			lock( _thisLock )
			{
				IAdoNetUpdater? updater = Project?.DataQuerier?.CreateUpdater();

				try
				{
					if( updater == null )
						return;

					updater.Open( new DataCacheInformation( "PersistentCache" ),
							@"SELECT * 
							FROM [PersistentCache]
							WHERE [ObjectID]=@ID
							AND [ObjectType]=@Type
							AND [Group]=@Name
							ORDER BY [Name]",
								Project?.DataQuerier?.CreateParameterCollection(
									Project?.DataQuerier?.CreateParameter( "@ID", obj.ID ),
									Project?.DataQuerier?.CreateParameter( "@Type", obj.Type ),
									Project?.DataQuerier?.CreateParameter( "@Name", key ) ) );

					for( int n = 0; n < value.Count; n++ )
					{
						// Rows come back ordered by Name, and Name is built as key plus "_" plus a
						// three-digit index, so row n lines up with element n for an array written
						// here. Rows beyond the current count are appended; existing rows are
						// overwritten in place and keep their Name.
						bool rowExisted = n < updater.Rows.Count;
					
						DataRow row = !rowExisted ? updater.AddNewRow() : updater.Rows[n];

						if( !rowExisted )
						{
							row["ObjectID"] = DBHelper.WriteField( obj.ID );
							row["ObjectType"] = DBHelper.WriteField( obj.Type );
							// The index is padded to three digits so that sorting Name as text
							// keeps numeric order: "key_002" sorts before "key_010". From index
							// 1000 on the width grows, and that text order no longer matches the
							// element order.
							row["Name"] = DBHelper.WriteField( key + "_" + n.ToString( "000" ) );
						}

						row["Value" + fieldSuffix] = DBHelper.WriteField( value.ElementAt( n ), NullBehaviour.UseDBNull );
						row["Group"] = DBHelper.WriteField( key );
						row["DateModified"] = DBHelper.WriteField( DateTime.Now );
					}

					// Lösche nicht mehr benötigte Zeilen:
					for( int n = value.Count; n < updater.Rows.Count; n++ )
					{
						updater.Rows[n].Delete();
					}

					updater.Update();
				}
				finally
				{
					updater?.Dispose();
				}
			}
		}
		#endregion

		#endregion

	}
	#endregion
}
