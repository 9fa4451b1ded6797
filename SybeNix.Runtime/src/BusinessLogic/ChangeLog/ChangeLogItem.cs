/*
 * Maps one row of the ChangeLog table to an object that holds before and after XML snapshots of a
 * record in another table. Load copies columns into fields, the public Store writes them back
 * through an updater opened on a query by ID, and Delete removes the row by ID. Load and the
 * row-level Store run their base versions first, while Delete and the public Store run theirs
 * last.
 */
using System;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
	public class ChangeLogItem : DBObjectBase
	{
		private DateTime _dateOfOperation;
		private string _newXmlText;
		private string _oldXmlText;
		private ChangeLogOperationType _operationType;
		/// <summary>
		/// ID and name of the table whose record this entry describes; they live in the columns
		/// TableID and TableName, which differ from the property names because TableName already
		/// returns this entry's own table.
		/// </summary>
		private int _referingTableID;
		private string _referingTableName;
		private string _userSamName;
		private string _remarks;

		public override string TableName => "ChangeLog";

		public override string ShortTableName => "CHL";

		public override string UserReadableObjectType =>
			Properties.Resources.SR_ChangeLogItem_UserReadableObjectType;

		public DateTime DateOfOperation
		{
			get => _dateOfOperation;
			set => _dateOfOperation = value;
		}

		public string UserSamName
		{
			get => _userSamName;
			set => _userSamName = value;
		}

		public string Remarks
		{
			get => _remarks;
			set => _remarks = value;
		}

		public ChangeLogOperationType OperationType
		{
			get => _operationType;
			set => _operationType = value;
		}

		public string OldXmlText
		{
			get => _oldXmlText;
			set => _oldXmlText = value;
		}

		public string NewXmlText
		{
			get => _newXmlText;
			set => _newXmlText = value;
		}

		public string ReferingTableName
		{
			get => _referingTableName;
			set => _referingTableName = value;
		}

		public int ReferingTableID
		{
			get => _referingTableID;
			set => _referingTableID = value;
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "ChangeLogItem";

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _dateOfOperation, row[nameof(DateOfOperation)]);
			DBHelper.ReadField(out _userSamName, row[nameof(UserSamName)]);
			DBHelper.ReadField(out _operationType, row[nameof(OperationType)]);
			// The referenced table comes from the TableID and TableName columns rather than from
			// columns named after the properties, and the row-level Store writes to these same
			// names.
			DBHelper.ReadField(out _referingTableID, row["TableID"]);
			DBHelper.ReadField(out _referingTableName, row["TableName"]);
			DBHelper.ReadField(out _remarks, row[nameof(Remarks)]);
			DBHelper.ReadField(out _oldXmlText, row[nameof(OldXmlText)]);
			DBHelper.ReadField(out _newXmlText, row[nameof(NewXmlText)]);
		}

		public override void Delete()
		{
			// Deletes the row directly, with the numeric ID placed into the statement, before
			// base.Delete runs.
			Project.DataQuerier.ExecuteNonQuery(
				$"DELETE FROM [ChangeLog] WHERE [ID]={ID}",
				new DataCacheInformation("ChangeLog"));
			base.Delete();
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			using (var updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(
					new DataCacheInformation("ChangeLog"),
					$"SELECT * FROM [ChangeLog] WHERE [ID]={ID}");
				var row = updater.CheckGetOrAddNewRow();
				Store(row);
				// _id is passed by reference so the updater can write back the key of a newly
				// added row.
				updater.Update(ref _id, "ChangeLog");
			}
			base.Store(storeOptions);
		}

		/// <summary>
		/// Schreibt das Objekt in eine DataRow.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);
			row[nameof(DateOfOperation)] = DBHelper.WriteField(_dateOfOperation);
			row[nameof(UserSamName)] = DBHelper.WriteField(_userSamName);
			// The operation type is written as its name text rather than its numeric value, and
			// Load reads it back through DBHelper.
			row[nameof(OperationType)] = DBHelper.WriteField(_operationType.ToString());
			row["TableID"] = DBHelper.WriteField(_referingTableID);
			row["TableName"] = DBHelper.WriteField(_referingTableName);
			row[nameof(Remarks)] = DBHelper.WriteField(_remarks);
			row[nameof(OldXmlText)] = DBHelper.WriteField(_oldXmlText);
			row[nameof(NewXmlText)] = DBHelper.WriteField(_newXmlText);
		}
	}
}
