/*
 * Persistent mail template with a name, subject and content, stored in the EMailTexts table. The
 * properties turn null into empty strings, while Store, Load and CopyFrom work on the backing
 * fields directly. Store opens an updater on the row with this ID, adds the row when it is
 * missing, writes the fields, updates the table and only then calls the base Store. Delete removes
 * the row before calling the base Delete.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.EMails;

public class EMailText : DBObjectBase, IComparable<EMailText>, IComparable
{
	private string _content;

	private string _name;

	private string _subject;

	public string Name
	{
		get
		{
			return _name ?? string.Empty;
		}
		set
		{
			_name = value ?? string.Empty;
		}
	}

	public string Subject
	{
		get
		{
			return _subject ?? string.Empty;
		}
		set
		{
			_subject = value ?? string.Empty;
		}
	}

	public string Content
	{
		get
		{
			return _content ?? string.Empty;
		}
		set
		{
			_content = value ?? string.Empty;
		}
	}

	public override string TableName => "EMailTexts";

	public override string ShortTableName => "EMT";

	public override string UserReadableObjectType => Resources.SR_EMailText_UserReadableObjectType_EMailText;

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "EMailText";

	public int CompareTo(object obj)
	{
		EMailText emailText = obj as EMailText;
		// Null, or any object that is not an EMailText, compares as equal.
		if (emailText == null)
		{
			return 0;
		}
		return CompareTo(emailText);
	}

	/// <summary>
	/// Orders by name with ordinal comparison, then by ID, then by subject ignoring case; for
	/// example, two texts named "Welcome" with IDs 3 and 5 sort by ID, with 3 first.
	/// </summary>
	public int CompareTo(EMailText other)
	{
		if (Name != other.Name)
		{
			return string.CompareOrdinal(Name, other.Name);
		}
		if (_id != other._id)
		{
			return _id.CompareTo(other._id);
		}
		return string.Compare(_subject, other._subject, StringComparison.OrdinalIgnoreCase);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
	{
		base.Store(row, storeOptions);
		row["Name"] = DBHelper.WriteField(_name);
		row["Subject"] = DBHelper.WriteField(_subject);
		row["Content"] = DBHelper.WriteField(_content);
	}

	public override void Store(DBObjectStoreOptions storeOptions = null)
	{
		using (IAdoNetUpdater adoNetUpdater = Project.DataQuerier.CreateUpdater())
		{
			adoNetUpdater.Open(new DataCacheInformation(TableName), $"SELECT * FROM [{TableName}] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
			DataRow dataRow = adoNetUpdater.CheckGetOrAddNewRow();
			Store(dataRow);
			// _id is passed by reference, so the updater can write back the ID of a newly added
			// row.
			adoNetUpdater.Update(ref _id, TableName);
		}
		base.Store(storeOptions);
	}

	public override void Load(DataRow row)
	{
		base.Load(row);
		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _subject, row["Subject"]);
		DBHelper.ReadField(out _content, row["Content"]);
	}

	public override void Delete()
	{
		Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [{TableName}] WHERE [ID]={ID}", new DataCacheInformation(TableName));
		base.Delete();
	}

	public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
	{
		base.CopyFrom(source, attributeMaterialization);
		// Throws InvalidCastException when source is not an EMailText.
		EMailText eMailText = (EMailText)source;
		_name = eMailText._name;
		_subject = eMailText._subject;
		_content = eMailText._content;
	}

	/// <summary>
	/// Copies into a new instance through CopyFrom with AttributeMaterialization.Leave; unlike
	/// CreateNewEmail, no OwningManager is assigned here.
	/// </summary>
	public object Clone()
	{
		EMailText eMailText = new EMailText();
		eMailText.CopyFrom(this, AttributeMaterialization.Leave);
		return eMailText;
	}
}
