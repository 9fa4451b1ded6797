/*
 * A stored link saying one test case depends on another under a Rule, placed by OrderPosition.
 * Store, StoreOrderPosition and Delete each run inside a version-tracking scope on the depending
 * test case. They complete that scope only after their database work succeeds. Store first
 * validates the dependency, checking the rule, that both cases exist and that the link adds no
 * cycle. It then writes the row under a change-log guard. Load and Store(DataRow) map the four
 * fields to their columns.
 */
using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

[DebuggerDisplay("ID = {ID}; dependency = '{TestCaseID}', '{DependsOnTestCaseID}'")]
public class TestCaseDependency : DBObjectBase, IChangeLogProvider, IOrderPosition, IComparable, IComparable<TestCaseDependency>
{
	#region Private Members
	private int _testCaseID;
	private int _dependsOnTestCaseID;
	private int _orderPosition;
	#endregion

	#region Public Members
	public TestCaseDependencyRule Rule { get; set; }

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestCaseDependency";

	int IChangeLogProvider.TableID => ID;

	public override string TableName => "TestCaseDependencies";

	public override string ShortTableName => "TCD";

	public override string UserReadableObjectType => Resources.SR_TestCaseDependency_UserReadableObjectType_TestCaseDependency;

	public int TestCaseID
	{
		get => _testCaseID;
		set => _testCaseID = value;
	}

	public int DependsOnTestCaseID
	{
		get => _dependsOnTestCaseID;
		set => _dependsOnTestCaseID = value;
	}

	public int OrderPosition
	{
		get => _orderPosition;
		set => _orderPosition = value;
	}

	/// <summary>
	/// Looked up by ID on every access, and null when no test case matches.
	/// </summary>
	public TestCase? DependsOnTestCase => Project.TestCaseManager.GetTestCaseByID(DependsOnTestCaseID);

	public TestCase? TestCase => Project.TestCaseManager.GetTestCaseByID(TestCaseID);
	#endregion

	#region Public Methods

	/// <summary>
	/// Writes only the OrderPosition column. It uses neither the validation nor the change-log
	/// entry that Store uses.
	/// </summary>
	void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
	{
		using (var versionScope = TestCaseVersionService.Track(TestCase!))
		{
			Project.DataQuerier.ExecuteNonQuery(
				@$"UPDATE [TestCaseDependencies]
                    SET [OrderPosition]={OrderPosition}
                    WHERE [ID]={this.ID}",
				new DataCacheInformation("TestCaseDependencies"));
			versionScope?.Complete();
		}
	}

	public override void Load(DataRow row)
	{
		base.Load(row);
		// Rule is kept in the database as its integer value and cast back here.
		Rule = (TestCaseDependencyRule)DBHelper.ReadFieldInteger(row["Rule"]);
		DBHelper.ReadField(out _testCaseID, row["TestCaseID"]);
		DBHelper.ReadField(out _dependsOnTestCaseID, row["DependsOnTestCaseID"]);
		DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
	{
		base.Store(row, storeOptions);
		row["Rule"] = (int)Rule;
		row["TestCaseID"] = DBHelper.WriteField(TestCaseID);
		row["DependsOnTestCaseID"] = DBHelper.WriteField(DependsOnTestCaseID);
		row["OrderPosition"] = DBHelper.WriteField(OrderPosition);
	}

	public override void Store(DBObjectStoreOptions? storeOptions = null)
	{
		using (var versionScope = TestCaseVersionService.Track(TestCase!))
		{
			// Throws before anything is written when the rule is undefined, a case is missing, or
			// the link would close a cycle.
			TestCaseDependencyValidation.Validate(this);
			using (new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
			{
				using (var updater = Project.DataQuerier.CreateUpdater())
				{
					updater.Open(new DataCacheInformation("TestCaseDependencies"), $"SELECT * FROM [TestCaseDependencies] WHERE [ID]={this.ID}", Project.DataQuerier.CreateParameterCollection());
					var row = updater.CheckGetOrAddNewRow();
					Store(row);
					// The ID is passed by reference so a newly inserted row's ID is written back
					// to this object.
					updater.Update(ref _id, "TestCaseDependencies");
				}
			}
			base.Store(storeOptions);
			versionScope?.Complete();
		}
	}

	/// <summary>
	/// Any object that is not a TestCaseDependency compares as equal.
	/// </summary>
	public int CompareTo(object? obj)
	{
		if (!(obj is TestCaseDependency other))
		{
			return 0;
		}

		return CompareTo(other);
	}

	/// <summary>
	/// Orders by position, then by ID. Positions 2 and 5 give a negative result. Equal positions
	/// with IDs 7 and 4 give a positive one.
	/// </summary>
	public int CompareTo(TestCaseDependency? other)
	{
		if (_orderPosition != other!._orderPosition)
		{
			return _orderPosition.CompareTo(other._orderPosition);
		}

		return _id.CompareTo(other._id);
	}

	public override void Delete()
	{
		using (var versionScope = TestCaseVersionService.Track(TestCase!))
		{
			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [TestCaseDependencies] WHERE [ID]={this.ID}",
			new DataCacheInformation("TestCaseDependencies"));
			base.Delete();
			versionScope?.Complete();
		}
	}
	#endregion
}
