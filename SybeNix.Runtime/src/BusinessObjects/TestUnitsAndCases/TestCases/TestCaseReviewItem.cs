/*
 * One review history entry for a test case: who reviewed it, when, and with what comment, stored
 * in the TestCaseReviewHistory table. Load and Store(DataRow) map the four fields to columns, and
 * Store writes the row through an updater keyed on ID. Items order by test case ID, then newest
 * review first.
 */
#region Using directives

using System.Data;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Requirements;
using SybeNix.Runtime.Code.BusinessObjects.Users;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using System;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	public class TestCaseReviewItem : DBObjectBase, IComparable<TestCaseReviewItem>, IComparable
	{
		/*##################################################################################*/

		private string _reviewComment;

		private DateTime _reviewDate;

		private int _reviewUserID;

		private int _testCaseID;


		/*##################################################################################*/

		#region Public Properties

		public override string TableName
		{
			get { return "TestCaseReviewHistory"; }
		}

		public override string ShortTableName
		{
			get { return "TCRH"; }
		}

		public override string UserReadableObjectType
		{
			get { return Resources.TestCaseReview_UserReadableObjectType_Test_case_review_history_item; }
		}


		public int TestCaseID
		{
			get { return _testCaseID; }
			set { _testCaseID = value; }
		}

		public DateTime ReviewDate
		{
			get { return _reviewDate; }
			set { _reviewDate = value; }
		}

		public int ReviewUserID
		{
			get { return _reviewUserID; }
			set { _reviewUserID = value; }
		}

		public string ReviewComment
		{
			get { return _reviewComment; }
			set { _reviewComment = value; }
		}

		#endregion

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestCaseReviewItem"; }
		}

		#region Implementation of IComparable

		int IComparable.CompareTo(object obj)
		{
			return ((IComparable<TestCaseReviewItem>)this).CompareTo((TestCaseReviewItem)obj);
		}

		/// <summary>
		/// Ascending by TestCaseID, then descending by date, so for the same test case a later
		/// review sorts before an earlier one. A null other throws.
		/// </summary>
		int IComparable<TestCaseReviewItem>.CompareTo(TestCaseReviewItem other)
		{
			int result;

			result = TestCaseID.CompareTo(other.TestCaseID);
			if (result != 0)
			{
				return result;
			}

			return -(ReviewDate.CompareTo(other.ReviewDate));
		}

		#endregion

		/*##################################################################################*/

		/// <summary>Stores this object in the database.</summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// Selects this ID's row and fills it via Store(DataRow). Update assigns the ID
				// through ref _id before base.Store runs.
				updater.Open(new DataCacheInformation("TestCaseReviewHistory"), string.Format("SELECT * FROM [TestCaseReviewHistory] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestCaseReviewHistory");
			}

			base.Store();
		}

		/// <summary>Stores this object into a <see cref="DataRow" />.</summary>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);

			// A zero test case or user ID is written as DB null rather than 0.
			row["TestCaseID"] = DBHelper.WriteField(_testCaseID, NullBehaviour.DbNullIfZero);
			row["ReviewDate"] = DBHelper.WriteField(_reviewDate);
			row["ReviewUserID"] = DBHelper.WriteField(_reviewUserID, NullBehaviour.DbNullIfZero);
			row["ReviewComment"] = DBHelper.WriteField(_reviewComment);
		}

		/// <summary>Loads the object from the specified <see cref="DataRow" />.</summary>
		/// <param name="row">The data row to read the object properties from.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _testCaseID, row["TestCaseID"]);
			// The columns read here must match those written by Store(DataRow).
			DBHelper.ReadField(out _reviewDate, row["ReviewDate"]);
			DBHelper.ReadField(out _reviewUserID, row["ReviewUserID"]);
			DBHelper.ReadField(out _reviewComment, row["ReviewComment"]);
		}

		/*##################################################################################*/
	}
}
