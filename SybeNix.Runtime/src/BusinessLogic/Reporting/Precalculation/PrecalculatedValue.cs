/*
 * Maps one row of the PrecalculatedValues table to typed fields and back. Load reads each column
 * into its backing field through DBHelper.ReadField, and the row-level Store writes the same
 * fields back through DBHelper.WriteField. The public Store opens an updater on the row with this
 * object's ID, fills that row through the row-level Store and writes it before the base class
 * stores. The properties only read and write the fields, so a change stays in memory until Store
 * runs.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
	/// <summary>
	/// Database object form of a precalculated value, loaded from and stored to a table row.
	/// </summary>
	public class PrecalculatedValue : DBObjectBase
	{
		#region private members

		/// <summary>
		/// Keys, category, type and names are kept as given; nothing in this class checks or
		/// normalises them.
		/// </summary>
		private string _category;
		private string _hierarchyIDs;
		private string _key1;
		private string _key2;
		private string _key3;
		private string _name;
		private string _parentHierarchyIDs;
		private int _refersToObjectID;
		private string _refersToObjectType;
		private string _type;
		private string _userReadableName;
		/// <summary>
		/// The value has five slots, each with its own column; nothing here keeps Value, ValueMemo,
		/// ValueInteger, ValueDecimal and ValueDateTime in agreement, so callers set the ones they
		/// need.
		/// </summary>
		private string _value;
		private DateTime _valueDateTime;
		private decimal _valueDecimal;
		private int _valueInteger;
		private string _valueMemo;

		#endregion

		#region other properties

		public override string TableName
		{
			get
			{
				// Differs from the "PrecalculatedValues" table that the manager, Delete and Store
				// write to.
				return @"PrecalculatedValue";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return @"Pcv";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.PrecalculatedValue_UserReadableObjectType
				;
			}
		}

		#endregion

		#region public properties

		public string HierarchyIDs
		{
			get
			{
				return _hierarchyIDs;
			}
			set
			{
				_hierarchyIDs = value;
			}
		}
		public string ParentHierarchyIDs
		{
			get
			{
				return _parentHierarchyIDs;
			}
			set
			{
				_parentHierarchyIDs = value;
			}
		}
		public int RefersToObjectID
		{
			get
			{
				return _refersToObjectID;
			}
			set
			{
				_refersToObjectID = value;
			}
		}
		public string RefersToObjectType
		{
			get
			{
				return _refersToObjectType;
			}
			set
			{
				_refersToObjectType = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		public string UserReadableName
		{
			get
			{
				return _userReadableName;
			}
			set
			{
				_userReadableName = value;
			}
		}
		public string Key1
		{
			get
			{
				return _key1;
			}
			set
			{
				_key1 = value;
			}
		}
		public string Key2
		{
			get
			{
				return _key2;
			}
			set
			{
				_key2 = value;
			}
		}
		public string Key3
		{
			get
			{
				return _key3;
			}
			set
			{
				_key3 = value;
			}
		}
		public string Category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
			}
		}
		public string Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}
		/// <summary>
		/// Backed by _date, which is declared at the end of the class with an initializer that runs
		/// at construction.
		/// </summary>
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}

		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
		public string ValueMemo
		{
			get
			{
				return _valueMemo;
			}
			set
			{
				_valueMemo = value;
			}
		}
		public int ValueInteger
		{
			get
			{
				return _valueInteger;
			}
			set
			{
				_valueInteger = value;
			}
		}
		public decimal ValueDecimal
		{
			get
			{
				return _valueDecimal;
			}
			set
			{
				_valueDecimal = value;
			}
		}
		public DateTime ValueDateTime
		{
			get
			{
				return _valueDateTime;
			}
			set
			{
				_valueDateTime = value;
			}
		}
		#region virtual properties
		/// <summary>
		/// Returns the same text as TableName.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "PrecalculatedValue";
			}
		}
		#endregion

		#endregion

		#region public methods

		/// <summary>
		/// Reads back every column written by Store, including "ValueInt" for ValueInteger; both
		/// methods must keep the same column list.
		/// </summary>
		public override void Load(DataRow row)
		{
			// Base columns are read first; every column named below must exist in the row, because
			// the DataRow indexer throws for an unknown column name.
			base.Load(row);
			DBHelper.ReadField(out _name, row[@"Name"]);
			DBHelper.ReadField(out _userReadableName, row[@"UserReadableName"]);
			DBHelper.ReadField(out _key1, row[@"Key1"]);
			DBHelper.ReadField(out _key2, row[@"Key2"]);
			DBHelper.ReadField(out _key3, row[@"Key3"]);
			DBHelper.ReadField(out _category, row[@"Category"]);
			DBHelper.ReadField(out _type, row[@"Type"]);
			DBHelper.ReadField(out _date, row[@"Date"]);
			DBHelper.ReadField(out _value, row[@"Value"]);
			DBHelper.ReadField(out _valueMemo, row[@"ValueMemo"]);
			DBHelper.ReadField(out _valueInteger, row[@"ValueInt"]);
			DBHelper.ReadField(out _valueDecimal, row[@"ValueDecimal"]);
			DBHelper.ReadField(out _valueDateTime, row[@"ValueDateTime"]);

			// The reference columns tie the stored value to the item it describes;
			// RefersToObjectID stays 0 when the row holds 0.
			DBHelper.ReadField(out _refersToObjectID, row[@"RefersToObjectID"]);
			DBHelper.ReadField(out _refersToObjectType, row[@"RefersToObjectType"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row[@"ParentHierarchyIDs"]);
			DBHelper.ReadField(out _hierarchyIDs, row[@"HierarchyIDs"]);
		}

		/// <summary>
		/// Copies the fields into an existing row; the base class writes its own columns first.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

			row[@"Name"] = DBHelper.WriteField(_name);
			row[@"UserReadableName"] = DBHelper.WriteField(_userReadableName);
			row[@"Key1"] = DBHelper.WriteField(_key1);
			row[@"Key2"] = DBHelper.WriteField(_key2);
			row[@"Key3"] = DBHelper.WriteField(_key3);
			row[@"Category"] = DBHelper.WriteField(_category);
			row[@"Type"] = DBHelper.WriteField(_type);
			// _date is written even when it was never set, so a new object stores its construction
			// time.
			row[@"Date"] = DBHelper.WriteField(_date);
			row[@"Value"] = DBHelper.WriteField(_value);
			row[@"ValueMemo"] = DBHelper.WriteField(_valueMemo);
			row[@"ValueInt"] = DBHelper.WriteField(_valueInteger);
			row[@"ValueDecimal"] = DBHelper.WriteField(_valueDecimal);
			row[@"ValueDateTime"] = DBHelper.WriteField(_valueDateTime);
			// A reference ID of 0 is written as 0, the field default, when it was never set.
			row[@"RefersToObjectID"] = DBHelper.WriteField(_refersToObjectID);
			row[@"RefersToObjectType"] = DBHelper.WriteField(_refersToObjectType);
			row[@"ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs);
			row[@"HierarchyIDs"] = DBHelper.WriteField(_hierarchyIDs);
		}

		public override void Delete()
		{
			// The row is removed before the base class deletes, so the base sees an object whose
			// row is already gone.
			Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [PrecalculatedValues] WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter(@"@ID", ID)), new DataCacheInformation(@"PrecalculatedValues"));
			// Delete and both Store methods name the same cache, "PrecalculatedValues", so this
			// path and the store path pass matching cache information.
			base.Delete();
		}

		/// <summary>
		/// Loads the row by ID or adds a new one, fills it and writes it back; Update stores the
		/// generated identity into _id.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// The using block disposes the updater once the row is written, before base.Store
			// runs.
			using (var upp = Project.DataQuerier.CreateUpdater())
			{
				upp.Open(
					new DataCacheInformation(@"PrecalculatedValues"),
					@"SELECT * FROM [PrecalculatedValues] WHERE [ID]=@ID",
					Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter(@"@ID", ID)));
				// For an object whose ID matches no row, the query returns nothing and a new row
				// is added here instead of updating an existing one.
				DataRow row = upp.CheckGetOrAddNewRow();

				// This overload runs with its default options; storeOptions reaches only
				// base.Store below.
				Store(row);
				// Passing _id by ref lets the ID chosen for a new row become this object's ID
				// before base.Store sees it.
				upp.Update(ref _id, @"PrecalculatedValues");
			}

			// Runs after the row has been written and the ID is set, so the base works with the
			// final ID.
			base.Store(storeOptions);
		}

		#endregion

		/// <summary>
		/// Gives a new value the time it was constructed unless a loaded row overwrites it.
		/// </summary>
		private DateTime _date = DateTime.Now;

		/// <summary>
		/// Leaves every field at its type default (null strings, zero numbers, DateTime.MinValue
		/// for ValueDateTime) except _date, which its initializer sets to the current time.
		/// </summary>
		public PrecalculatedValue()
		{
		}
	}
}
