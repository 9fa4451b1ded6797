/*
 * Maps one row of the PersistentCache table onto an object with an object ID and type, a name, and
 * a value held in several typed columns. Load copies each column of a DataRow into its field, and
 * the DataRow overload of Store copies the fields back. The public Store opens an updater on the
 * row selected by this item's ID, fills the fetched or newly added row through that overload, and
 * saves it. Delete removes the row with a direct SQL statement before calling the base class.
 */
using System;
using System.Data;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;

using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.PersistentCaching
{
	public class PersistentCacheItem : DBObjectBase
	{
		#region Calculated fields from database

		public override string TableName
		{
			get
			{
				return "PersistentCache";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "PC";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.SR_PersistentCacheItem_UserReadableObjectType_CacheItem;
			}
		}

		#endregion

		#region Fields from database

		/// <summary>
		/// There is one backing field per column, and Load and Store both handle all ten, so a new
		/// column needs a line in each method.
		/// </summary>
		private int _objectID;
		private string _objectType;
		private string _name;
		private string _value;
		private string _valueString;
		private int _valueInteger;
		private long _valueLong;
		private bool _valueBoolean;
		private decimal _valueDecimal;
		private DateTime _valueDateTime;

		public int ObjectID { get { return _objectID; } set { _objectID = value; } }
		public string ObjectType { get { return _objectType; } set { _objectType = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string Value { get { return _value; } set { _value = value; } }
		public string ValueString { get { return _valueString; } set { _valueString = value; } }

		public int ValueInteger { get { return _valueInteger; } set { _valueInteger = value; } }

		public long ValueLong { get { return _valueLong; } set { _valueLong = value; } }

		public bool ValueBoolean { get { return _valueBoolean; } set { _valueBoolean = value; } }

		public decimal ValueDecimal { get { return _valueDecimal; } set { _valueDecimal = value; } }

		public DateTime ValueDateTime { get { return _valueDateTime; } set { _valueDateTime = value; } }

		#endregion

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return @"PersistentCacheItem";
			}
		}

		#region Base overrides

		public override void Load(DataRow row)
		{
			// The base class reads its part of the row before this type's columns are read.
			base.Load(row);

			DBHelper.ReadField(out _objectID, row["ObjectID"]);
			DBHelper.ReadField(out _objectType, row["ObjectType"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _value, row["Value"]);
			DBHelper.ReadField(out _valueString, row["ValueString"]);
			DBHelper.ReadField(out _valueInteger, row["ValueInteger"]);
			DBHelper.ReadField(out _valueLong, row["ValueLong"]);
			DBHelper.ReadField(out _valueBoolean, row["ValueBoolean"]);
			DBHelper.ReadField(out _valueDecimal, row["ValueDecimal"]);
			DBHelper.ReadField(out _valueDateTime, row["ValueDateTime"]);
		}

		protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
		{
			// Base columns are written first, then every field of this type, so the row carries
			// the item's full current state.
			base.Store(row, storeOptions);

			row["ObjectID"] = DBHelper.WriteField(_objectID);
			row["ObjectType"] = DBHelper.WriteField(_objectType);
			row["Name"] = DBHelper.WriteField(_name);
			row["Value"] = DBHelper.WriteField(_value);
			row["ValueString"] = DBHelper.WriteField(_valueString);
			row["ValueInteger"] = DBHelper.WriteField(_valueInteger);
			row["ValueLong"] = DBHelper.WriteField(_valueLong);
			row["ValueBoolean"] = DBHelper.WriteField(_valueBoolean);
			row["ValueDecimal"] = DBHelper.WriteField(_valueDecimal);
			row["ValueDateTime"] = DBHelper.WriteField(_valueDateTime);
		}

		public override void Delete()
		{
			// The row is deleted by ID, with the cache information naming the table, and
			// base.Delete runs only after the statement returns.
			Project.DataQuerier.ExecuteNonQuery(
				"DELETE FROM [PersistentCache] WHERE [ID]=" + this.ID,
				new DataCacheInformation("PersistentCache"));

			base.Delete();
		}

		/// <summary>
		/// If the select returns no row, a new one is added and filled. Update receives _id by
		/// reference so it can write back the row's key, and base.Store runs only after the updater
		/// is disposed.
		/// </summary>
		public override void Store(DBObjectStoreOptions? storeOptions = null)
		{
			// Create the updater
			using (var updater = Project.DataQuerier.CreateUpdater())
			{
				// Open
				updater.Open(
					new DataCacheInformation("PersistentCache"),
					"SELECT * FROM [PersistentCache] WHERE [ID]=" + this.ID,
					Project.DataQuerier.CreateParameterCollection());

				// Get the first row in the resultset, or add a new one
				var row = updater.CheckGetOrAddNewRow();

				// Store it
				this.Store(row);

				// Update
				updater.Update(ref _id, "PersistentCache");
			}

			base.Store(storeOptions);
		}

		#endregion
	}
}
