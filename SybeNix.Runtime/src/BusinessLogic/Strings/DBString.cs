/*
 * Represents one named text entry with an English and a German value, stored as a row of the
 * Strings table. Load reads the Name, ValueEN and ValueDE columns after the base fields, and the
 * row-level Store writes the same three columns back. The public Store opens an updater on the row
 * matching ID, fills it through the row-level Store, then calls Update. Sorting orders entries by
 * name, then by ID, then by English value.
 */
using System;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Strings;

public class DBString : DBObjectBase, IComparable<DBString>, IComparable
{
	/// <summary>
	/// These fields can be null after a load, but the properties below hide that by returning the
	/// empty string.
	/// </summary>
	private string? _name;
	private string? _valueEN;
	private string? _valueDE;

	public string Name
	{
		get { return _name ?? string.Empty; }
		set { _name = value ?? string.Empty; }
	}

	public string ValueEN
	{
		get { return _valueEN ?? string.Empty; }
		set { _valueEN = value ?? string.Empty; }
	}

	public string ValueDE
	{
		get { return _valueDE ?? string.Empty; }
		set { _valueDE = value ?? string.Empty; }
	}

	public override string TableName
	{
		get { return "Strings"; }
	}

	public override string ShortTableName
	{
		get { return "STR"; }
	}

	public override string UserReadableObjectType
	{
		get { return Resources.SR_DBString_UserReadableObjectType_DBString; }
	}

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath
	{
		get { return @"String"; }
	}

	/// <summary>
	/// Null and any object that is not a DBString compare as equal and return 0. Everything else
	/// goes to the typed overload.
	/// </summary>
	public int CompareTo(object? obj)
	{
		var other = obj as DBString;
		if (other == null)
			return 0;
		return CompareTo(other);
	}

	/// <summary>
	/// Names are compared ordinally first, so "B" sorts before "a". Ties fall back to the ID, then
	/// to a case-insensitive compare of the raw English field.
	/// </summary>
	public int CompareTo(DBString? other)
	{
		if (Name != other.Name)
			return string.CompareOrdinal(Name, other.Name);
		if (_id != other._id)
			return _id.CompareTo(other._id);
		return string.Compare(_valueEN, other._valueEN, StringComparison.OrdinalIgnoreCase);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
	{
		base.Store(row, storeOptions);
		row["Name"] = DBHelper.WriteField(_name);
		row["ValueEN"] = DBHelper.WriteField(_valueEN);
		row["ValueDE"] = DBHelper.WriteField(_valueDE);
	}

	public override void Store(DBObjectStoreOptions? storeOptions = null)
	{
		// The query selects the row with this ID. If there is none, CheckGetOrAddNewRow supplies a
		// new row. Update takes _id by reference, so the ID may be set from the written row.
		using (var qryUpdate = Project.DataQuerier.CreateUpdater())
		{
			qryUpdate.Open(new DataCacheInformation(TableName), $"SELECT * FROM [{TableName}] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
			var row = qryUpdate.CheckGetOrAddNewRow();

			Store(row);

			qryUpdate.Update(ref _id, TableName);
		}

		base.Store(storeOptions);
	}

	public override void Load(DataRow row)
	{
		base.Load(row);
		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _valueEN, row["ValueEN"]);
		DBHelper.ReadField(out _valueDE, row["ValueDE"]);
	}

	public override void Delete()
	{
		Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [{TableName}] WHERE [ID]={ID}", new DataCacheInformation(TableName));
		base.Delete();
	}

	public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
	{
		base.CopyFrom(source, attributeMaterialization);
		var other = (DBString)source;
		_name = other._name;
		_valueEN = other._valueEN;
		_valueDE = other._valueDE;
	}

	/// <summary>
	/// Builds a fresh instance and copies this one's state into it through CopyFrom, using
	/// AttributeMaterialization.Leave.
	/// </summary>
	public object Clone()
	{
		var newItem = new DBString();
		newItem.CopyFrom(this, AttributeMaterialization.Leave);
		return newItem;
	}
}
