/*
 * A database record of one review step on another object, kept in the ReviewHistory table. It
 * holds the object ID and type, the reviewer, the date, the states before and after, and a
 * comment. Store and Delete place the row write or delete between before and after dependency
 * checks that share one context. They also keep the source test case revision ID and hash in
 * TestCaseRevisionOriginStore under this table name and ID. Sorting groups items by object and
 * puts the newest first.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews;

public class ReviewItem : DBObjectBase, IComparable<ReviewItem>, IComparable
{
	private ReviewItemState _reviewState;

	private ReviewItemState _previousReviewState;

	private string _reviewComment;

	private DateTime _reviewDate;

	private int _reviewUserID;

	private int _objectID;

	private string _objectType;

	public override string TableName => "ReviewHistory";

	public override string ShortTableName => "RH";

	public override string UserReadableObjectType => Resources.ReviewItem_UserReadableObjectType;

	public ReviewItemState ReviewState
	{
		get
		{
			return _reviewState;
		}
		set
		{
			_reviewState = value;
		}
	}

	public ReviewItemState PreviousReviewState
	{
		get
		{
			return _previousReviewState;
		}
		set
		{
			_previousReviewState = value;
		}
	}

	public int ObjectID
	{
		get
		{
			return _objectID;
		}
		set
		{
			_objectID = value;
		}
	}

	public string ObjectType
	{
		get
		{
			return _objectType;
		}
		set
		{
			_objectType = value;
		}
	}

	public DateTime ReviewDate
	{
		get
		{
			return _reviewDate;
		}
		set
		{
			_reviewDate = value;
		}
	}

	public int ReviewUserID
	{
		get
		{
			return _reviewUserID;
		}
		set
		{
			_reviewUserID = value;
		}
	}

	public string ReviewComment
	{
		get
		{
			return _reviewComment;
		}
		set
		{
			_reviewComment = value;
		}
	}

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "ReviewItem";

	public string SourceTestCaseRevisionID { get; set; }

	public string SourceTestCaseRevisionHash { get; set; }

	/// <summary>
	/// Delegates to the generic comparison, so the argument must be a ReviewItem or the cast
	/// throws.
	/// </summary>
	int IComparable.CompareTo(object obj)
	{
		return ((IComparable<ReviewItem>)this).CompareTo((ReviewItem)obj);
	}

	int IComparable<ReviewItem>.CompareTo(ReviewItem other)
	{
		// Orders by ObjectID ascending, then by the negated date comparison so later dates come
		// first. For example, two items of object 5 dated Monday and Tuesday sort with Tuesday
		// first.
		int num = ObjectID.CompareTo(other.ObjectID);
		if (num != 0)
		{
			return num;
		}
		return -ReviewDate.CompareTo(other.ReviewDate);
	}

	public override void Store(DBObjectStoreOptions storeOptions = null)
	{
		ReviewRevisionGuard.Bind(this);
		// The context returned by the before-store check is passed to the after-store check so the
		// two phases are paired.
		DependencyCheckContext context = base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeStore,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);
		using (IAdoNetUpdater adoNetUpdater = base.Project.DataQuerier.CreateUpdater())
		{
			// Update takes _id by ref, so a new item can receive its ID here. StoreRevision
			// therefore runs only afterwards, because it keys the revision entry by ID.
			adoNetUpdater.Open(new DataCacheInformation("ReviewHistory"), $"SELECT * FROM [ReviewHistory] WHERE [ID]={ID}", base.Project.DataQuerier.CreateParameterCollection());
			DataRow row = adoNetUpdater.CheckGetOrAddNewRow();
			Store(row);
			adoNetUpdater.Update(ref _id, "ReviewHistory");
		}
		StoreRevision();
		base.Store(storeOptions);
		base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterStore,
			OperationMode = DependencyOperationMode.FullObject
		}, context);
	}

	public override void Delete()
	{
		DependencyCheckContext context = base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);
		// Removes the row, then clears the revision origin entry by storing a null ID and hash for
		// this table and ID.
		base.Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [ReviewHistory] WHERE [ID]={ID}", new DataCacheInformation("ReviewHistory"));
		TestCaseRevisionOriginStore.Store(base.Project, TableName, ID, null, null);
		base.Delete();
		base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, context);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
	{
		base.Store(row, storeOptions);
		// The ConvertDefaultValueToDBNull option is applied to ObjectID and ReviewUserID. Both
		// states are stored as their int values.
		row["ObjectID"] = DBHelper.WriteField(_objectID, NullBehaviour.ConvertDefaultValueToDBNull);
		row["ObjectType"] = DBHelper.WriteField(_objectType);
		row["ReviewDate"] = DBHelper.WriteField(_reviewDate);
		row["ReviewUserID"] = DBHelper.WriteField(_reviewUserID, NullBehaviour.ConvertDefaultValueToDBNull);
		row["ReviewState"] = DBHelper.WriteField((int)_reviewState);
		row["PreviousReviewState"] = DBHelper.WriteField((int)_previousReviewState);
		row["ReviewComment"] = DBHelper.WriteField(_reviewComment);
	}

	public override void Load(DataRow row)
	{
		base.Load(row);
		// LoadRevision looks the revision up by this item's ID in its own store and does not read
		// it from the row.
		LoadRevision(row);
		DBHelper.ReadField(out _objectID, row["ObjectID"]);
		DBHelper.ReadField(out _objectType, row["ObjectType"]);
		DBHelper.ReadField(out _reviewDate, row["ReviewDate"]);
		DBHelper.ReadField(out _reviewUserID, row["ReviewUserID"]);
		DBHelper.ReadField<ReviewItemState>(out _reviewState, row["ReviewState"], EnumMode.AssumeValidity);
		DBHelper.ReadField<ReviewItemState>(out _previousReviewState, row["PreviousReviewState"], EnumMode.AssumeValidity);
		DBHelper.ReadField(out _reviewComment, row["ReviewComment"]);
	}

	public void BindExpectedRevision(string fingerprint)
	{
		// Null or empty input leaves the revision properties unchanged. Otherwise the text before
		// the first colon becomes the ID and the rest becomes the hash, so "12:ab:cd" gives "12"
		// and "ab:cd". A missing colon or a leading colon throws ArgumentException.
		if (string.IsNullOrEmpty(fingerprint))
		{
			return;
		}
		int num = fingerprint.IndexOf(':');
		if (num <= 0)
		{
			throw new ArgumentException("fingerprint");
		}
		SourceTestCaseRevisionID = fingerprint.Substring(0, num);
		SourceTestCaseRevisionHash = fingerprint.Substring(num + 1);
	}

	private void LoadRevision(DataRow row)
	{
		var (id, hash) = TestCaseRevisionOriginStore.Load(base.Project, TableName, ID);
		SourceTestCaseRevisionID = id;
		SourceTestCaseRevisionHash = hash;
	}

	private void StoreRevision()
	{
		TestCaseRevisionOriginStore.Store(base.Project, TableName, ID, SourceTestCaseRevisionID, SourceTestCaseRevisionHash);
	}
}
