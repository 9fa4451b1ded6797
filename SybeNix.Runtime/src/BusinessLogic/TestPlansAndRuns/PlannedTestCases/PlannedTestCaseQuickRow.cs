/*
 * Represents one stored row of a planned test case variant in the RunnableTestCaseQuickRows table,
 * linked by ID to its parent variant and to the test case quick row it was planned from. Related
 * objects such as the variant, the template row, the cells and the detail result are looked up
 * through the project managers on each access; the object keeps only their IDs. Every write path
 * (Store, Delete, order and hierarchy updates) first runs EnsureVendorResultWritable, which checks
 * the owning test run and, when the row is being moved, the run it leaves. For result cumulation
 * the row is a leaf whose result always comes from its detail result item.
 */
using System;
using System.Data;
using System.Data.Common;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

/// <summary>
/// Sorted by order position and then by ID, and placed in the hierarchy under a planned variant
/// with planned cells as children.
/// </summary>
public class PlannedTestCaseQuickRow : DBObjectBase, IComparable<PlannedTestCaseQuickRow>, IComparable, IOrderPosition, ITestResultAware,
	IHierarchy, IVisualPathProvider
{
	private int _orderPosition;
	private string? _parentHierarchyIDs;
	private int _plannedTestCaseVariantID;
	private int _testCaseQuickRowID;

	public PlannedTestCaseVariant? PlannedVariant
	{
		// Resolved through the manager on every read, so a later change to the variant ID is
		// picked up at once.
		get => Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID);
		// Assigning null, or a value IsNullOrEmpty accepts, stores ID 0; nothing is written to the
		// database until Store.
		set => _plannedTestCaseVariantID =
			IsNullOrEmpty(value) ? 0 : value?.ID ?? 0;
	}

	public TestCaseQuickRow? QuickRow
	{
		// Same lookup-by-ID pattern as PlannedVariant, through the test case manager.
		get => Project.TestCaseManager.GetTestCaseQuickRowByID(_testCaseQuickRowID);
		set => _testCaseQuickRowID =
			IsNullOrEmpty(value) ? 0 : value?.ID ?? 0;
	}

	public int TestCaseQuickRowID
	{
		get => _testCaseQuickRowID;
		set => _testCaseQuickRowID = value;
	}

	public PlannedTestCaseQuickCellCollection PlannedCells => Project.TestRunManager.GetPlannedTestQuickCells(this);

	public PlannedTestCaseResultItemDetail? DetailResultItem =>
		Project.TestRunManager.GetPlannedTestCaseResultItemDetailByQuickRow(this);

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCaseQuickRow";

	public override string TableName => "RunnableTestCaseQuickRows";
	public override string ShortTableName => "RTCQR";
	public override string UserReadableObjectType => Resources.PlannedTestCaseQuickRow_UserReadableObjectType;

	public bool HasReferringElements =>
		Project.TestRunManager.GetPlannedTestCaseResultItemDetailByQuickRow(this) != null;

	/// <summary>
	/// A non-null argument of any other type throws InvalidCastException from the cast.
	/// </summary>
	int IComparable.CompareTo(object obj)
	{
		return ((IComparable<PlannedTestCaseQuickRow>)this).CompareTo((PlannedTestCaseQuickRow)obj);
	}

	/// <summary>
	/// Other must not be null. Example: two rows both at position 3, with IDs 10 and 12, order as
	/// 10 then 12.
	/// </summary>
	int IComparable<PlannedTestCaseQuickRow>.CompareTo(PlannedTestCaseQuickRow? other)
	{
		var c = _orderPosition.CompareTo(other!._orderPosition);
		return c == 0 ? _id.CompareTo(other._id) : c;
	}

	void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
	{
		// Writes only the OrderPosition column from the in-memory value; both values are ints, so
		// the interpolated SQL carries no text.
		EnsureVendorResultWritable();
		Project.DataQuerier.ExecuteNonQuery(
			@$"UPDATE [RunnableTestCaseQuickRows]
                    SET [OrderPosition]={_orderPosition} 
                    WHERE [ID]={ID}", new DataCacheInformation(new[] { "RunnableTestCaseQuickRows" }));
	}

	/// <summary>
	/// Setting this changes only memory; call StoreOrderPosition or Store to persist it.
	/// </summary>
	public int OrderPosition
	{
		get => ((IOrderPosition)this).OrderPosition;
		set => ((IOrderPosition)this).OrderPosition = value;
	}

	int IOrderPosition.OrderPosition
	{
		get => _orderPosition;
		set => _orderPosition = value;
	}

	string IVisualPathProvider.FullVisualPath
	{
		get
		{
			IVisualPathProvider? variant = PlannedVariant;
			// With a variant path P the result is P, the separator and the ID; without a variant
			// the blanks are trimmed and only the ID remains, e.g. "42".
			return $"{variant?.FullVisualPath ?? string.Empty} {(variant != null ? VisualPathHelper.VisualPathSeparator : string.Empty)} {_id}"
				.Trim();
		}
	}

	string IVisualPathProvider.FullVisualParentPath
	{
		get
		{
			IVisualPathProvider? variant = PlannedVariant;
			return variant != null ? variant.FullVisualPath : string.Empty;
		}
	}

	string IVisualPathProvider.NumberedFullVisualPath
	{
		get
		{
			IVisualPathProvider? variant = PlannedVariant;
			return
				$"{variant?.NumberedFullVisualPath ?? string.Empty} {(variant != null ? VisualPathHelper.VisualPathSeparator : string.Empty)} {_id}"
					.Trim();
		}
	}

	public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
	{
		// The source must be a PlannedTestCaseQuickRow, or the cast below throws
		// InvalidCastException.
		base.CopyFrom(source, attributeMaterialization);
		var sourceQuickRow = (PlannedTestCaseQuickRow)source;

		_orderPosition = sourceQuickRow._orderPosition;
		_parentHierarchyIDs = sourceQuickRow._parentHierarchyIDs;
		_plannedTestCaseVariantID = sourceQuickRow._plannedTestCaseVariantID;
		_testCaseQuickRowID = sourceQuickRow._testCaseQuickRowID;
	}

	/// <summary>
	/// Takes the order position and the template link from a test case row; the parent variant and
	/// hierarchy IDs stay as they were and nothing is stored.
	/// </summary>
	public void CopyFrom(TestCaseQuickRow testCaseQuickRow)
	{
		((IOrderPosition)this).OrderPosition = ((IOrderPosition)testCaseQuickRow).OrderPosition;
		QuickRow = testCaseQuickRow;
	}

	internal void EnsureVendorResultContextWritable()
	{
		// Checks the test run that owns the current variant; a null anywhere in the chain skips
		// the check.
		PlannedVariant?.PlannedTestCase?.TestRun?.EnsureNotVendorImported();
	}

	private void EnsureVendorResultWritable()
	{
		EnsureVendorResultContextWritable();

		// Compares against the stored copy: if the variant ID differs, the row is being moved, so
		// the run it leaves is checked as well as the run it joins.
		var oldQuickRow = Project.TestRunManager.GetPlannedTestCaseQuickRowByID(ID);
		if (oldQuickRow != null && oldQuickRow._plannedTestCaseVariantID != _plannedTestCaseVariantID)
			oldQuickRow.EnsureVendorResultContextWritable();
	}

	public override void Delete()
	{
		// The check and the prerequisite record run before anything is deleted, while
		// PlannedVariant can still be resolved.
		EnsureVendorResultWritable();
		TestPrerequisiteEvaluator.RecordExecutionDeletion(PlannedVariant);

		// Dependent cells and detail rows are removed before the row they point to, and
		// base.Delete runs last.
		foreach (var plannedCell in PlannedCells)
			plannedCell.Delete();

		Project.DataQuerier.ExecuteNonQuery(
			$"DELETE FROM [RunnableTestCaseResultItemDetails] WHERE [RunnableTestCaseQuickRowID]={ID}",
			new DataCacheInformation(new[] { "RunnableTestCaseResultItemDetails" }));
		Project.DataQuerier.ExecuteNonQuery(
			$"DELETE FROM [RunnableTestCaseQuickRows] WHERE [ID]={ID}",
			new DataCacheInformation(new[] { "RunnableTestCaseQuickRows" }));

		base.Delete();
	}

	public override void Store(DBObjectStoreOptions? storeOptions = null)
	{
		EnsureVendorResultWritable();
		var dataCacheInformation = new DataCacheInformation(new[] { "RunnableTestCaseQuickRows" });
		using (var dataUpdater = Project.DataQuerier.CreateUpdater())
		{
			// Selects the row by ID; CheckGetOrAddNewRow then yields the existing row, or a new
			// one if none matches.
			dataUpdater.Open(dataCacheInformation, $"SELECT * FROM [RunnableTestCaseQuickRows] WHERE [ID]={ID}",
				Project.DataQuerier.CreateParameterCollection());
			var row = dataUpdater.CheckGetOrAddNewRow();

			Store(row);

			// _id is passed by ref so the updater can write back the ID of a newly inserted row.
			dataUpdater.Update(ref _id, "RunnableTestCaseQuickRows");
		}
		base.Store(storeOptions);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
	{
		base.Store(row, storeOptions);

		// The four columns mirror those read in Load; the template row ID and the parent IDs use
		// the null behaviours given.
		row["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID);
		row["TestCaseQuickRowID"] = DBHelper.WriteField(_testCaseQuickRowID, NullBehaviour.DBNull);
		row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBEmpty);
	}

	public override void Load(DataRow row)
	{
		base.Load(row);

		// Reads the same four columns that Store(DataRow) writes.
		DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
		DBHelper.ReadField(out _testCaseQuickRowID, row["TestCaseQuickRowID"]);
		DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
		DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
	}

	int IHierarchy.HierarchyItemID => ID;

	string IHierarchy.HierarchyItemTypeName => ShortTableName;
	IHierarchy? IHierarchy.ParentHierarchyItem => PlannedVariant;

	IHierarchy[] IHierarchy.ChildHierarchyItems => Array.ConvertAll(PlannedCells.ToArray(), x => (IHierarchy)x);

	string? IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;
	/// <summary>
	/// Returns the stored ID directly, without resolving the variant.
	/// </summary>
	int IHierarchy.ParentHierarchyItemID => _plannedTestCaseVariantID;
	HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

	bool IHierarchy.DoParticipateInResultCumulation => true;

	void IHierarchy.RecalculateParentHierarchyIDs()
	{
		EnsureVendorResultWritable();
		// The in-memory value is updated before the parameterized write of that single column.
		var newParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
		_parentHierarchyIDs = newParentHierarchyIDs;

		Project.DataQuerier.ExecuteNonQuery(
			"UPDATE [RunnableTestCaseQuickRows] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
			Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@IDs", newParentHierarchyIDs),
				Project.DataQuerier.CreateParameter("@ID", ID)),
			new DataCacheInformation(new[] { "RunnableTestCaseQuickRows" }));
	}

	void IHierarchy.SetAndStoreNewParent(IHierarchy? parent, AsynchronousMode asynchronousMode)
	{
		EnsureVendorResultWritable();
		// A null parent yields variant ID 0. The new parent's run is checked in addition to the
		// current context before the change is applied and persisted.
		var parentVariantID = parent?.HierarchyItemID ?? 0;
		Project.TestRunManager.GetPlannedTestCaseVariantByID(parentVariantID)?.PlannedTestCase?.TestRun
			?.EnsureNotVendorImported();
		_plannedTestCaseVariantID = parentVariantID;

		Project.DataQuerier.ExecuteNonQuery(
			@"UPDATE [RunnableTestCaseQuickRows]
				SET [RunnableTestCaseVariantID]=@VariantID
				WHERE [ID]=@ID",
			Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@VariantID", _plannedTestCaseVariantID),
				Project.DataQuerier.CreateParameter("@ID", ID)),
			new DataCacheInformation(new[] { "RunnableTestCaseQuickRows" }));
	}

	/// <summary>
	/// A leaf for result cumulation: no children, its own result, and always relevant to its
	/// parent.
	/// </summary>
	bool ITestResultAware.IsReallyTestResultAware => true;

	ITestResultAware? ITestResultAware.ParentTestResultAware => PlannedVariant;

	int ITestResultAware.ParentTestResultID => _plannedTestCaseVariantID;

	ITestResultAware[] ITestResultAware.ChildTestResultAwares => [];

	bool ITestResultAware.HasOwnTestResult => true;

	IsResultToAddRelevantForParent ITestResultAware.IsRelevantForParent => IsResultToAddRelevantForParent.Yes;

	TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object? userState)
	{
		return GetQuickRowCumulatedTestResult();
	}

	TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object? userState)
	{
		return GetQuickRowCumulatedTestResult();
	}

	void ITestResultAware.InvalidateCachedCumulatedTestResult()
	{
		// No cached cumulation state needs to be stored for a quick row.
	}

	TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
	{
		// Recomputed on every call, just like the live result.
		return GetQuickRowCumulatedTestResult();
	}

	void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
	{
		// The cumulation is intentionally always recalculated from the actual detail item.
	}

	private TestResultCumulationInfo GetQuickRowCumulatedTestResult()
	{
		// If there is no detail item or it has no result, an empty project result is used, so the
		// method never returns a result built from null.
		var detailResultItem = DetailResultItem;
		var testResult = detailResultItem?.TestResult ?? TestResult.GetEmpty(Project);
		return TestResultCumulationInfo.Create(testResult);
	}
}
