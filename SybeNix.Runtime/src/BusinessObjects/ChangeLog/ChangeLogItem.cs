/*
 * Maps a single change-log record onto the ChangeLog table. The record holds when an operation
 * happened, a user SAM name, the operation kind, the affected table's name and row ID, and XML
 * text from before and after the change. Load reads the base class's columns first and then copies
 * this item's columns into private fields. Store(DataRow) writes the same columns back. Store()
 * opens an updater on the row with the current ID, fills it through Store(DataRow) and hands _id
 * to the updater by reference. Delete runs a direct DELETE by ID instead.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.ChangeLog
{
    /// <summary>
    /// Refers to one ChangeLog item
    /// </summary>
    public class ChangeLogItem : DBObjectBase
    {

        /// <summary>
        /// Delete and Store repeat the literal "ChangeLog" in their SQL and cache information
        /// rather than reading this property, so a rename must change those strings too.
        /// </summary>
        public override string TableName 
        {
            get { return "ChangeLog"; }
        }

        public override string ShortTableName
        {
            get { return "CHL"; }
        }

        public override string UserReadableObjectType
        {
            get { return Resources.SR_ChangeLogItem_UserReadableObjectType; }
        }


        private DateTime _dateOfOperation;
        public DateTime DateOfOperation
        {
            get { return _dateOfOperation; }
            set { _dateOfOperation = value; }
        }


        private string _userSamName;
        public string UserSamName
        {
            get { return _userSamName; }
            set { _userSamName = value; }
        }


        /// <summary>
        /// Kept in the database as the enum member's name, not its number.
        /// </summary>
        private ChangeLogOperationType _operationType;
        public ChangeLogOperationType OperationType
        {
            get { return _operationType; }
            set { _operationType = value; }
        }


        private string _oldXmlText;
        public string OldXmlText
        {
            get { return _oldXmlText; }
            set { _oldXmlText = value; }
        }


        private string _newXmlText;
        public string NewXmlText
        {
            get { return _newXmlText; }
            set { _newXmlText = value; }
        }


        /// <summary>
        /// Mapped to the column "TableName", which holds the affected table's name and differs from
        /// this object's own TableName property.
        /// </summary>
        private string _referingTableName;
        public string ReferingTableName
        {
            get { return _referingTableName; }
            set { _referingTableName = value; }
        }


        /// <summary>
        /// Mapped to the column "TableID" and holds the row ID in the table named by
        /// ReferingTableName.
        /// </summary>
        private int _referingTableID;
        public int ReferingTableID
        {
            get { return _referingTableID; }
            set { _referingTableID = value; }
        }


        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return @"ChangeLogItem"; }
        }


        /// <summary>
        /// Load_ a project entry from a database
        /// </summary>
        /// <param name="row">datarow containing project entry</param>
        public override void Load(DataRow row)
        {
            // Base class
            base.Load(row);

            // Load_
            DBHelper.ReadField(out _dateOfOperation, row["DateOfOperation"]);
            DBHelper.ReadField(out _userSamName, row["UserSamName"]);
            // EnumMode.Name matches the ToString() write in Store(DataRow), so renaming an enum
            // member stops older rows from mapping back to it.
            DBHelper.ReadField(out _operationType, row["OperationType"], EnumMode.Name);
            DBHelper.ReadField(out _referingTableID, row["TableID"]);
            DBHelper.ReadField(out _referingTableName, row["TableName"]);
            DBHelper.ReadField(out _oldXmlText, row["OldXmlText"]);
            DBHelper.ReadField(out _newXmlText, row["NewXmlText"]);
        }


        /// <summary>
        /// Delete object from Database
        /// </summary>
        public override void Delete()
        {
            // Delete -> only id is important
            Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [ChangeLog] WHERE [ID]={0}", ID), new DataCacheInformation(new[] { "ChangeLog" }));

            // Clear object
            base.Delete();
        }

        /// <summary>
        /// Store_ a project object to database
        /// </summary>
        public override void Store()
        {
            // Insert
            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                // Restricts the updater to this item's row by ID; the cache information names
                // ChangeLog, as Delete does.
                updater.Open(new DataCacheInformation(new[] { "ChangeLog" }), string.Format("SELECT * FROM [ChangeLog] WHERE [ID]={0}", ID));

                var row = updater.CheckGetOrAddNewRow();
                // Base columns are written first, then the change-log columns below.
                Store(row);

                // _id is passed by reference, so Update can assign the item's ID after the write.
                updater.Update(ref _id, "ChangeLog");
            }

            // Base class stuff
            base.Store();
        }
        /// <summary>
        /// Store_ a project object to database
        /// </summary>
        protected internal override void Store(DataRow row)
        {
            // Base class
            base.Store(row);

            // Store_
            row["DateOfOperation"] = DBHelper.WriteField(_dateOfOperation);
            row["UserSamName"] = DBHelper.WriteField(_userSamName);
            // Written as the member name so that Load can read it back with EnumMode.Name.
            row["OperationType"] = DBHelper.WriteField(_operationType.ToString());
            row["TableID"] = DBHelper.WriteField(_referingTableID);
            row["TableName"] = DBHelper.WriteField(_referingTableName);
            // The old and new XML texts are stored as plain strings and are not parsed here.
            row["OldXmlText"] = DBHelper.WriteField(_oldXmlText);
            row["NewXmlText"] = DBHelper.WriteField(_newXmlText);
        }
    }
}
