/*
 * Represents a row of the BugTrackerItems table that links a planned test case result item to an
 * issue ID, an optional alternative issue ID and the creating user's SAM name. Load,
 * Store(DataRow) and CopyFrom each call the base class first and then handle these four fields.
 * Store() opens an updater on the row with the current ID, fills it and writes it back before
 * calling the base Store(). Read-only helpers derive display text from the stored values and look
 * up the linked result item through the current project.
 */
using System;
using System.Data;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Data;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker
{
	public class BugTrackerItem : DBObjectBase, ICloneable
	{

		#region Implementation of ICloneable

		public object Clone()
		{
			var result = new BugTrackerItem();
			result.CopyFrom(this, AttributeMaterialization.Leave);
			return result;
		}

		#endregion

		#region Additional Properties

		public int PlannedTestCaseResultItemID { get; set; }
		public int IssueID { get; set; }
		public string AlternativeIssueID { get; set; }
		/// <summary>
		/// Prefers the alternative ID and falls back to the numeric one. For example, IssueID 42
		/// with an empty alternative ID gives "42".
		/// </summary>
		public string AlternativeIssueIDIntelligent
		{
			get
			{
				var result = AlternativeIssueID;
				return !string.IsNullOrEmpty(result) ? result : IssueID.ToString(CultureInfo.InvariantCulture);
			}
		}

		public string UserSamNameCreated { get; set; }

		/// <summary>
		/// Returns the raw SAM name when it is empty, when no owning manager, project or user
		/// manager is available, or when no user matches. Otherwise it returns the user's
		/// NameIntelli.
		/// </summary>
		public string UserSamNameCreatedIntelligent
		{
			get
			{
				if (string.IsNullOrEmpty(UserSamNameCreated) || OwningManager == null || OwningManager.Project == null || OwningManager.Project.UserManager == null)
					return UserSamNameCreated;
				var user = OwningManager.Project.UserManager.GetUserBySamName(UserSamNameCreated);
				return user != null ? user.NameIntelli : UserSamNameCreated;
			}
		}

		#endregion

		#region Overrides of DBObjectBase

		public override string TableName
		{
			get
			{
				return "BugTrackerItems";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "BT";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.SR_Attachment_UserReadableObjectType_BugTrackerItem;
			}
		}

		private PlannedTestCaseResultItem _plannedTestCaseResultItem;
		/// <summary>
		/// The first non-null lookup from Host.Current.CurrentProject is cached in the field, so a
		/// later change to PlannedTestCaseResultItemID does not refresh it. A null result is not
		/// cached and is looked up again on the next read.
		/// </summary>
		public PlannedTestCaseResultItem PlannedTestCaseResultItem
		{
			get { return _plannedTestCaseResultItem ?? (_plannedTestCaseResultItem = Host.Current.CurrentProject.TestRunManager.GetPlannedTestCaseResultItemByID(PlannedTestCaseResultItemID)); }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "BugTrackerItem"; }
		}

		/// <summary>
		/// Missing or null columns fall back to 0 for the IDs and to an empty string for the
		/// alternative ID.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);
			PlannedTestCaseResultItemID = DBHelper.ReadField(row["PlannedTestCaseResultItemID"], 0);
			IssueID = DBHelper.ReadField(row["IssueID"], 0);
			AlternativeIssueID = DBHelper.ReadField(row["AlternativeIssueID"], string.Empty);
			UserSamNameCreated = DBHelper.ReadFieldString(row["UserSamNameCreated"]);
		}

		/// <summary>
		/// Uses the current project's querier rather than the owning manager's. The row for ID is
		/// selected, filled by Store(row) and then written.
		/// </summary>
		public override void Store()
		{
			var querier = Host.Current.CurrentProject.DataQuerier;
			using (var updater = querier.CreateUpdater())
			{
				updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(this.TableName), "SELECT * FROM [BugTrackerItems] WHERE [ID]=@ID",
				             querier.CreateParameterCollection(querier.CreateParameter("@ID", ID)));
				var row = updater.CheckGetOrAddNewRow();
				Store(row);
				// _id is passed by reference, so the updater can assign the ID of a newly added
				// row before base.Store() runs.
				updater.Update(ref _id, TableName);
			}
			base.Store();
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["PlannedTestCaseResultItemID"] = DBHelper.WriteField(PlannedTestCaseResultItemID);
			row["IssueID"] = DBHelper.WriteField(IssueID);
			row["AlternativeIssueID"] = DBHelper.WriteField(AlternativeIssueID);
			row["UserSamNameCreated"] = DBHelper.WriteField(UserSamNameCreated);
			// DateModified is stamped with local time on every store, overwriting whatever the
			// base class wrote.
			row["DateModified"] = DBHelper.WriteField(DateTime.Now);
		}

		public override string ToString()
		{
			return UserReadableObjectType;
		}

		/// <summary>
		/// The cast throws InvalidCastException when item is any other DBObjectBase type. The
		/// cached PlannedTestCaseResultItem is not copied, only its ID.
		/// </summary>
		public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(item, attributeMaterialization);
			var foreignItem = (BugTrackerItem) item;

			PlannedTestCaseResultItemID = foreignItem.PlannedTestCaseResultItemID;
			IssueID = foreignItem.IssueID;
			AlternativeIssueID = foreignItem.AlternativeIssueID;
			UserSamNameCreated = foreignItem.UserSamNameCreated;

		}

		#endregion
	}
}
