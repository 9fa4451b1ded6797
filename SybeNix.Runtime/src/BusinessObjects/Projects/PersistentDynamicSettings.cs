/*
 * Stores named settings as rows in a Settings table, filtered by mode (global, per user, per
 * machine or both) and by an optional scope element. With caching on, the constructor loads every
 * matching row into a dictionary. The indexer then reads that dictionary and writes to it, marking
 * changed entries dirty, and Flush or FlushSynchron later writes the dirty entries back through
 * the thread pool. With caching off the dictionary stays null, and each indexer access queries or
 * updates the database directly. Every SQL statement appends the same filter built by
 * getSqlWhereString, so reads and writes always target the same rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using VelbeLio;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
	[System.Diagnostics.DebuggerDisplay("Mode = {_mode}, scope = {_scopeElement}")]
	public class PersistentDynamicSettings : IPersistentPairStorage, ISettingsArrayAccess
	{
		#region inner types

		[System.Diagnostics.DebuggerDisplay("Dirty = {IsDirty}, value = {Value}")]
		private class DirtyStateObject : ICloneable
		{
			public DirtyStateObject( bool isDirty, object value)
			{
				IsDirty = isDirty;
				Value = value;
			}

			public bool IsDirty { get; set; }
			public object Value { get; private set; }

			#region ICloneable Members

			/// <summary>
			/// Creates a new object that is a copy of the current instance.
			/// </summary>
			/// <returns>
			/// A new object that is a copy of this instance.
			/// </returns>
			public object Clone()
			{
				DirtyStateObject clone = new DirtyStateObject( IsDirty, Value );
				return clone;
			}

			#endregion
		}

		/// <summary>
		/// Global is zero and so means neither flag; User | Machine (3) filters on both the
		/// UserName and ComputerName columns.
		/// </summary>
		[Flags]
		public enum SettingsModes
		{
			Global = 0,

			User = 0x01,

			Machine = 0x02,
		}

		#endregion

		#region fields and properties

		#region _dataQuerier field

		private readonly IAdoNetQuerier _dataQuerier;
		#endregion _dataQuerier field

		#region _scopeElement field

		private readonly DBObjectBase _scopeElement;
		#endregion _scopeElement field

		#region _cacheInMemory field

		private bool _cacheInMemory;
		#endregion _cacheInMemory field

		#region _computerName field

		private string _computerName;
		#endregion _computerName field

		#region _inMemoryValues field

		/// <summary>
		/// Null whenever caching is off; each member tests this to choose between the dictionary
		/// and direct database access.
		/// </summary>
		private Dictionary<string, DirtyStateObject> _inMemoryValues;
		#endregion _inMemoryValues field

		#region _mode field

		private SettingsModes _mode;
		#endregion _mode field

		#region _userName field

		private string _userName;
		#endregion _userName field

		#region _thisLock field

		private readonly object _thisLock = new object();
		#endregion _thisLock field

		#endregion

		#region constructor

		#region PersistentDynamicSettings()

		internal PersistentDynamicSettings( Project project, DBObjectBase scopeElement, bool cacheInMemory, SettingsModes mode )
		{
			if ( project == null )
				throw new ArgumentNullException( "project" );

			if ( project.DataQuerier == null )
				throw new ArgumentNullException( "project.DataQuerier" );

			_dataQuerier = project.DataQuerier;
			_scopeElement = scopeElement;
			_mode = mode;
			_computerName = Environment.MachineName;
			_userName = string.Format( @"{0}\{1}", Environment.UserDomainName, Environment.UserName );
			_cacheInMemory = cacheInMemory;

			// Without this call _inMemoryValues stays null, which switches the whole instance to
			// uncached database access.
			if ( cacheInMemory )
				fillFromPersistent();
		}

		#endregion PersistentDynamicSettings()

		#endregion

		public void Flush()
		{
			doFlush( AsynchronousMode.Asynchronous );
		}


		/// <summary>
		/// Uncached, this queries the names; cached, it copies the keys under the lock so the
		/// caller gets a snapshot that later writes cannot change.
		/// </summary>
		public string[] GetAllNames()
		{
			if ( _inMemoryValues == null )
				return DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
					_dataQuerier.ExecuteTable(
						string.Format( @"SELECT [Name] FROM [Settings] 
								WHERE 1=1 {0}", getSqlWhereString() ), new DataCacheInformation( "Settings" ) ) );

			lock ( _thisLock )
				return new List<string>( _inMemoryValues.Keys ).ToArray();
		}

		#region IPersistentPairStorage Members

		public void PersistValue( string name, object value )
		{
			this[ name ] = value;
		}

		public object RetrieveValue( string name, object fallBackValue )
		{
			object value = this[ name ];
			return value ?? fallBackValue;
		}

		public object RetrieveValue( string name )
		{
			return RetrieveValue( name, null );
		}

		public void DeleteValue( string name )
		{
			// Deletion is not supported here; callers always get an exception.
			throw new NotApplicableException();
		}

		#endregion

		public object this[ object name ]
		{
			get
			{
				if ( _inMemoryValues == null )
					return readFromDatabase( name );

				// A missing key yields null, which RetrieveValue turns into the fallback; the key
				// is name.ToString(), so a null name throws.
				lock ( _thisLock )
					return _inMemoryValues.TryGetValue( name.ToString(), out DirtyStateObject dso ) ? dso.Value : null;
			}
			set
			{
				if ( _inMemoryValues == null )
				{
					writeToDatabase( name, value );
					return;
				}

				// Cached writes only replace the entry with a dirty one; nothing reaches the
				// database until a flush.
				lock ( _thisLock )
					_inMemoryValues[ name.ToString() ] = new DirtyStateObject( true, value );
			}
		}


		#region ISettingsArrayAccess Members

		/// <summary>
		/// Returns the cached key/value pairs with their dirty flags dropped.
		/// </summary>
		MyTuple<object, object>[] ISettingsArrayAccess.GetAll()
		{
			lock ( _thisLock )
				return ( from o in _inMemoryValues
						 select new MyTuple<object, object>( o.Key, o.Value.Value ) ).ToArray();
		}

		/// <summary>
		/// A null or empty array does nothing; each pair goes through the indexer, and the indexer
		/// taking the same lock again works because Monitor locks are reentrant.
		/// </summary>
		void ISettingsArrayAccess.SetAll( MyTuple<object, object>[] all )
		{
			if ( ( all == null ) || ( all.Length == 0 ) )
				return;

			lock ( _thisLock )
				foreach ( MyTuple<object, object> pair in all )
					this[ pair.Item1 ] = pair.Item2;
		}

		#endregion


		public void FlushSynchron()
		{
			doFlush( AsynchronousMode.Synchronous );
		}

		private void doFlush( AsynchronousMode asynchronousMode )
		{
			if ( _inMemoryValues == null )
				return;

			// A null scope element leaves the type name and ID empty in the work item description.
			AppHost.Host.Current.ThreadPoolManager.QueueWorkItem( string.Format( "Flushing dyn. settings for '{0}', ID {1}.", _scopeElement?.GetType().Name, _scopeElement?.ID ), asynchronousMode, o =>
			{
				// Holding the lock stops the indexer from replacing entries mid-walk; only IsDirty
				// on existing objects changes, so enumerating Keys stays valid. If a write throws,
				// that key and any later ones stay dirty.
				lock ( _thisLock )
					foreach ( string key in _inMemoryValues.Keys )
						if ( _inMemoryValues[ key ].IsDirty )
						{
							writeToDatabase( key, _inMemoryValues[ key ].Value );
							_inMemoryValues[ key ].IsDirty = false;
						}
			} );
		}

		private string getSqlWhereString()
		{
			string queryString;
			if ( _mode == SettingsModes.Global )
				queryString = @"
						AND ([UserName] IS NULL OR [UserName]='')
						AND ([ComputerName] IS NULL OR [ComputerName]='')";
			else
			{
				string tempQueryString = string.Empty;

				if ( ( _mode & SettingsModes.User ) != 0 )
					tempQueryString += string.Format( @"AND ([UserName]='{0}')", DBHelper.EscapeSql( _userName ) );
				else
					tempQueryString += @"AND ([UserName] IS NULL OR [UserName]='')";

				if ( ( _mode & SettingsModes.Machine ) != 0 )
					tempQueryString += string.Format( @"AND ([ComputerName]='{0}')", DBHelper.EscapeSql( _computerName ) );
				else
					tempQueryString += @"AND ([ComputerName] IS NULL OR [ComputerName]='')";

				queryString = tempQueryString;
			}

			// With a scope element, rows must match both its ID and its runtime type name.
			if ( DBObjectBase.IsNullOrEmpty( _scopeElement ) )
				queryString += @" AND [ScopeElementID] IS NULL
					   AND [Scope] IS NULL";
			else
				queryString += string.Format( @" AND [ScopeElementID] = {0}
					   AND [Scope]= '{1}'", _scopeElement.ID, _scopeElement.GetType().Name );

			return queryString;
		}

		private void fillFromPersistent()
		{
			lock ( _thisLock )
			{
				// Each load starts from a fresh dictionary, so entries that were cached earlier
				// but no longer exist in the table are dropped.
				_inMemoryValues = new Dictionary<string, DirtyStateObject>();

				DataTable table = _dataQuerier.ExecuteTable(
					string.Format( @"SELECT *
						FROM [Settings] 
						WHERE 1=1
						{0}", getSqlWhereString() ), new DataCacheInformation( "Settings" ) );

				if ( table != null )
					foreach ( DataRow row in table.AsEnumerable() )
					{
						string name;
						string value;

						DBHelper.ReadField( out name, row[ "Name" ] );
						DBHelper.ReadField( out value, row[ "Value" ] );

						// Values are read as strings; if two rows share a name, the last one read
						// wins.
						_inMemoryValues[ name ] = new DirtyStateObject( false, value );
					}
			}
		}

		private object readFromDatabase( object name )
		{
			return _dataQuerier.ExecuteValue( string.Format( @"SELECT TOP 1 [Value] 
					FROM [Settings] 
					WHERE [Name]='{0}'
					{1}", DBHelper.EscapeSql( Convert.ToString( name ) ), getSqlWhereString() ), new DataCacheInformation( "Settings" ) );
		}

		private void writeToDatabase( object name, object value)
		{
			using ( IAdoNetUpdater updater = _dataQuerier.CreateUpdater() )
			{
				updater.Open( new DataCacheInformation( "Settings" ), string.Format( @"SELECT TOP 1 * 
						FROM [Settings] 
						WHERE [Name]='{0}'
						{1}
						", DBHelper.EscapeSql( Convert.ToString( name ) ), getSqlWhereString() ) );

				// Acts as an upsert: the first matching row is updated, or a new row is added when
				// none matches.
				DataRow row = ( updater.Row ?? updater.AddNewRow() );
				row[ "Name" ] = DBHelper.WriteField( name );
				row[ "Value" ] = DBHelper.WriteField( value );

				if ( DBObjectBase.IsNullOrEmpty( _scopeElement ) )
				{
					row[ "Scope" ] = DBNull.Value;
					row[ "ScopeElementID" ] = DBNull.Value;
				}
				else
				{
					row[ "Scope" ] = DBHelper.WriteField( _scopeElement.GetType().Name );
					row[ "ScopeElementID" ] = DBHelper.WriteField( _scopeElement.ID );
				}

				// Unset mode flags store NULL, which the filter for a cleared flag accepts, so
				// rows written here match later reads in the same mode.
				row[ "ComputerName" ] = DBHelper.WriteField( ( _mode & SettingsModes.Machine ) != 0 ? _computerName : null );
				row[ "UserName" ] = DBHelper.WriteField( ( _mode & SettingsModes.User ) != 0 ? _userName : null );

				updater.Update( IdentityControl.SelectAfterUpdate );
			}
		}

		/// <summary>
		/// Copies every entry so the clone's dirty flags are independent, though each Value object
		/// itself is shared; a null dictionary stays null.
		/// </summary>
		private static Dictionary<string, PersistentDynamicSettings.DirtyStateObject> cloneDictionary( Dictionary<string, DirtyStateObject> o )
		{
			if ( o == null )
				return null;

			return ( from key in o.Keys
					 select new { key, value = (DirtyStateObject)o[ key ].Clone() } ).ToDictionary( o0 => o0.key, o0 => o0.value );
		}

		/// <summary>
		/// The constructor may first load rows for the new scope, but the initializer then replaces
		/// that cache with a copy of this one. A later flush on the clone therefore writes this
		/// instance's dirty entries under the new scope element.
		/// </summary>
		public PersistentDynamicSettings Clone( Project project, DBObjectBase scopeElement )
		{
			PersistentDynamicSettings clone = new PersistentDynamicSettings( project, scopeElement, _cacheInMemory, _mode )
			                                  {
			                                  	_cacheInMemory = _cacheInMemory,
			                                  	_computerName = _computerName,
			                                  	_inMemoryValues = cloneDictionary( _inMemoryValues ),
			                                  	_mode = _mode,
			                                  	_userName = _userName,
			                                  };

			return clone;
		}
	}
}
