/*
 * Holds one canned external tool call, with its name, startup code, finished code and two cancel
 * flags, and moves it between these fields and a row of the CannedExternalToolCalls table. Load
 * reads the five columns after the base class has read its own, and Store(row) writes them in the
 * same order. The public Store opens an updater on the row with this ID, fills it through
 * Store(row), writes it back and then calls the base Store. Clone and CopyFrom use the same field
 * list, so a new column has to be added to Load, Store(row) and CopyFrom together.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools;

public class CannedExternalToolCall : DBObjectBase, ICloneable
{

		private string _name;

		private string _startupCode;

		private string _finishedCode;

		private bool _scriptIsCancellable;

		private bool _killExternalProgramOnCancel;

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "CannedExternalToolCall";
			}
		}

		public override string TableName
		{
			get
			{
				return "CannedExternalToolCalls";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "CETC";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return "Canned external tool call";
			}
		}

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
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

		/// <summary>
		/// Builds a new ExternalToolCallManager on every read and returns whatever
		/// GetAllExternalToolCalls yields for this object; nothing is cached in this class, so each
		/// access repeats the lookup.
		/// </summary>
		public IEnumerable<ExternalToolCall> ExternalToolCalls
		{
			get
			{
				return new ExternalToolCallManager(base.Project).GetAllExternalToolCalls(this);
			}
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out this._name, row["Name"]);
			DBHelper.ReadField(out this._scriptIsCancellable, row["ScriptIsCancellable"]);
			DBHelper.ReadField(out this._killExternalProgramOnCancel, row["KillExternalProgramOnCancel"]);
			DBHelper.ReadField(out this._startupCode, row["StartupCode"]);
			DBHelper.ReadField(out this._finishedCode, row["FinishedCode"]);
		}

		/// <summary>
		/// Column names here must match those read in Load one for one, and base.Store runs first
		/// so the shared columns are written before these five.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);
			row["Name"] = DBHelper.WriteField(this._name);
			row["ScriptIsCancellable"] = DBHelper.WriteField(this._scriptIsCancellable);
			row["KillExternalProgramOnCancel"] = DBHelper.WriteField(this._killExternalProgramOnCancel);
			row["StartupCode"] = DBHelper.WriteField(this._startupCode);
			row["FinishedCode"] = DBHelper.WriteField(this._finishedCode);
		}

		public override void Delete()
		{
			// The row is removed by this object's ID before base.Delete runs, and the cache
			// information names the same table.
			base.Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [CannedExternalToolCalls] WHERE [ID]={this.ID}", new DataCacheInformation("CannedExternalToolCalls"));
			base.Delete();
		}

		/// <summary>
		/// The copy comes from the manager's factory rather than a member-wise clone, and CopyFrom
		/// with AttributeMaterialization.Leave then brings the five fields across, so the result is
		/// a separate object.
		/// </summary>
		public object Clone()
		{
			ExternalToolCallManager externalToolCallManager = new ExternalToolCallManager(base.Project);
			CannedExternalToolCall cannedExternalToolCall = externalToolCallManager.CreateNewCannedExternalToolCall();
			cannedExternalToolCall.CopyFrom(this, AttributeMaterialization.Leave);
			return cannedExternalToolCall;
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// The updater is opened on a SELECT for the single row with this ID, and the row it
			// returns is filled by Store(row). Update takes _id by ref, so the stored ID can be
			// written back into this object, and base.Store runs only after the updater has been
			// disposed.
			using (IAdoNetUpdater adoNetUpdater = base.Project.DataQuerier.CreateUpdater()) {
				DataCacheInformation cacheInformation = new DataCacheInformation("CannedExternalToolCalls");
				var parameters = base.Project.DataQuerier.CreateParameterCollection();
				string updateSql = $"SELECT * FROM [CannedExternalToolCalls] WHERE [ID]={this.ID}";
				adoNetUpdater.Open(cacheInformation, updateSql, parameters);
				DataRow dataRow = adoNetUpdater.CheckGetOrAddNewRow();
				this.Store(dataRow, null);
				adoNetUpdater.Update(ref this._id, "CannedExternalToolCalls");
			}
			base.Store(storeOptions);
		}

		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			// Once base.CopyFrom has returned, a source of any other type throws
			// InvalidCastException here.
			CannedExternalToolCall cannedExternalToolCall = (CannedExternalToolCall)source;
			this._name = cannedExternalToolCall._name;
			this._scriptIsCancellable = cannedExternalToolCall._scriptIsCancellable;
			this._killExternalProgramOnCancel = cannedExternalToolCall._killExternalProgramOnCancel;
			this._startupCode = cannedExternalToolCall._startupCode;
			this._finishedCode = cannedExternalToolCall._finishedCode;
		}
}
