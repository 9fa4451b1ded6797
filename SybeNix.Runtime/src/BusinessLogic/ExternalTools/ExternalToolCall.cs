/*
 * Holds one external tool call that belongs to a test case and may be linked to a canned call, and
 * maps it to a row of the ExternalToolCalls table. It keeps its own copies of the cancel flags and
 * of the startup and finished code rather than reading them through the linked canned call, plus
 * an Edited flag. The TestCase and CannedExternalToolCall properties store only IDs and resolve
 * the objects again on each read. Load, Store(row) and CopyFrom each handle the same seven fields,
 * and Store(options) writes through an updater and then calls the base Store.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools;

public class ExternalToolCall : DBObjectBase, ICloneable
{

		private int _testCaseID;

		private int _cannedExternalToolCallID;

		private bool _edited;

		private bool _scriptIsCancellable;

		private bool _killExternalProgramOnCancel;

		private string _startupCode;

		private string _finishedCode;

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "ExternalToolCall";
			}
		}

		public override string TableName
		{
			get
			{
				return "ExternalToolCalls";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "ETC";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return "External tool call";
			}
		}

		public int TestCaseID
		{
			get
			{
				return this._testCaseID;
			}
			set
			{
				this._testCaseID = value;
			}
		}

		/// <summary>
		/// Each read asks the project's TestCaseManager for the case with the stored ID, and
		/// setting null stores 0, so TestCaseID and this property share one field.
		/// </summary>
		public TestCase TestCase
		{
			get
			{
				return base.Project.TestCaseManager.GetTestCaseByID(this._testCaseID);
			}
			set
			{
				this._testCaseID = ((value != null) ? value.ID : 0);
			}
		}

		/// <summary>
		/// Each read creates a new ExternalToolCallManager and looks the canned call up by ID, and
		/// setting null stores 0 in the same field that CannedExternalToolCallID exposes.
		/// </summary>
		public CannedExternalToolCall CannedExternalToolCall
		{
			get
			{
				return new ExternalToolCallManager(base.Project).GetCannedExternalToolCall(this._cannedExternalToolCallID);
			}
			set
			{
				this._cannedExternalToolCallID = ((value != null) ? value.ID : 0);
			}
		}

		public int CannedExternalToolCallID
		{
			get
			{
				return this._cannedExternalToolCallID;
			}
			set
			{
				this._cannedExternalToolCallID = value;
			}
		}

		public bool Edited
		{
			get
			{
				return this._edited;
			}
			set
			{
				this._edited = value;
			}
		}

		public bool ScriptIsCancellable
		{
			get
			{
				return this._scriptIsCancellable;
			}
			set
			{
				this._scriptIsCancellable = value;
			}
		}

		public bool KillExternalProgramOnCancel
		{
			get
			{
				return this._killExternalProgramOnCancel;
			}
			set
			{
				this._killExternalProgramOnCancel = value;
			}
		}

		/// <summary>
		/// The getter returns this call's own field and does not consult the linked canned call.
		/// </summary>
		public string StartupCode
		{
			get
			{
				return this._startupCode;
			}
			set
			{
				this._startupCode = value;
			}
		}

		public string FinishedCode
		{
			get
			{
				return this._finishedCode;
			}
			set
			{
				this._finishedCode = value;
			}
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out this._testCaseID, row["TestCaseID"]);
			DBHelper.ReadField(out this._cannedExternalToolCallID, row["CannedExternalToolCallID"]);
			DBHelper.ReadField(out this._edited, row["Edited"]);
			DBHelper.ReadField(out this._scriptIsCancellable, row["ScriptIsCancellable"]);
			DBHelper.ReadField(out this._killExternalProgramOnCancel, row["KillExternalProgramOnCancel"]);
			DBHelper.ReadField(out this._startupCode, row["StartupCode"]);
			DBHelper.ReadField(out this._finishedCode, row["FinishedCode"]);
		}

		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);
			row["TestCaseID"] = DBHelper.WriteField(this._testCaseID);
			// Unlike TestCaseID, the canned call ID is written with
			// NullBehaviour.ConvertDefaultValueToNull, and 0 is the value the
			// CannedExternalToolCall setter stores for no canned call.
			row["CannedExternalToolCallID"] = DBHelper.WriteField(this._cannedExternalToolCallID, NullBehaviour.ConvertDefaultValueToNull);
			row["Edited"] = DBHelper.WriteField(this._edited);
			row["ScriptIsCancellable"] = DBHelper.WriteField(this._scriptIsCancellable);
			row["KillExternalProgramOnCancel"] = DBHelper.WriteField(this._killExternalProgramOnCancel);
			row["StartupCode"] = DBHelper.WriteField(this._startupCode);
			row["FinishedCode"] = DBHelper.WriteField(this._finishedCode);
		}

		public override void Delete()
		{
			// The row is deleted by ID before base.Delete runs.
			base.Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [ExternalToolCalls] WHERE [ID]={this.ID}", new DataCacheInformation("ExternalToolCalls"));
			base.Delete();
		}

		/// <summary>
		/// Because it is implemented explicitly, this Clone is reachable only through an ICloneable
		/// reference, unlike the public Clone on CannedExternalToolCall. The copy comes from the
		/// manager's factory and receives all seven fields through CopyFrom.
		/// </summary>
		object ICloneable.Clone()
		{
			ExternalToolCallManager externalToolCallManager = new ExternalToolCallManager(base.Project);
			ExternalToolCall externalToolCall = externalToolCallManager.CreateNewExternalToolCall();
			externalToolCall.CopyFrom(this, AttributeMaterialization.Leave);
			return externalToolCall;
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// Same flow as the canned class: select the row with this ID, fill it through
			// Store(row), let Update write the ID back through the ref argument, and only then
			// call base.Store.
			using (IAdoNetUpdater adoNetUpdater = base.Project.DataQuerier.CreateUpdater()) {
				DataCacheInformation cacheInformation = new DataCacheInformation("ExternalToolCalls");
				var parameters = base.Project.DataQuerier.CreateParameterCollection();
				string updateSql = $"SELECT * FROM [ExternalToolCalls] WHERE [ID]={this.ID}";
				adoNetUpdater.Open(cacheInformation, updateSql, parameters);
				DataRow dataRow = adoNetUpdater.CheckGetOrAddNewRow();
				this.Store(dataRow, null);
				adoNetUpdater.Update(ref this._id, "ExternalToolCalls");
			}
			base.Store(storeOptions);
		}

		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			// Once base.CopyFrom has returned, a source of any other type throws
			// InvalidCastException here.
			ExternalToolCall externalToolCall = (ExternalToolCall)source;
			this._testCaseID = externalToolCall._testCaseID;
			this._cannedExternalToolCallID = externalToolCall._cannedExternalToolCallID;
			this._edited = externalToolCall._edited;
			this._scriptIsCancellable = externalToolCall._scriptIsCancellable;
			this._killExternalProgramOnCancel = externalToolCall._killExternalProgramOnCancel;
			this._startupCode = externalToolCall._startupCode;
			this._finishedCode = externalToolCall._finishedCode;
		}
}
