/*
 * Represents one detail record beneath a planned test case result item, kept as a row of the
 * RunnableTestCaseResultItemDetails table and exposed through attribute, attachment, persistent
 * cache, hierarchy, ordering and test result interfaces. Related objects (result item, planned
 * test case, variant, quick row, test result, testing user) are held only as IDs or a SAM name and
 * are resolved through the Project managers on every read. Load fills the fields from a DataRow
 * between BeforeLoad and AfterLoad dependency checks. The public Store saves the whole row through
 * an updater inside a change-log guard, while the parent, hierarchy-ID and order-position paths
 * issue single UPDATE statements. The public Store, Delete and those UPDATE paths first run
 * EnsureVendorResultWritable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
  /// <summary>
  /// Almost every interface member is implemented explicitly, so callers must cast to the interface
  /// to reach it. The detail is a leaf for attributes and test results: it has no child attribute
  /// or test result awares. Its only hierarchy children are its cells.
  /// </summary>
  public class PlannedTestCaseResultItemDetail : DBObjectBase, IComparable<PlannedTestCaseResultItemDetail>, IComparable, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, ITestResultAware, IPersistentCacheAware, IOrderPosition, ICloneable, IHierarchy, IChangeLogProvider, ISimpleResultItem
  {
    /// <summary>
    /// ID of the parent result item, or 0 when there is none. It also serves directly as
    /// ParentHierarchyItemID and ParentTestResultID, with no lookup.
    /// </summary>
    private int _plannedTestCaseResultItemID;
    private int _plannedTestCaseQuickRowID;
    private string _value;
    private int _orderPosition;
    private DateTime _dateFinished;
    /// <summary>
    /// The test result ID as it was last loaded, copied or stored. Store compares it with
    /// _testResultID to decide whether to force the AfterStore dependency check.
    /// </summary>
    private int _initialTestResultID;
    /// <summary>
    /// Set by CopyFrom when the source detail already had an ID above 0. It is passed to
    /// RetestAnalysisService.PrepareEvidenceWrite and TestPrerequisiteEvaluator.ValidateWrite on
    /// every row store.
    /// </summary>
    private bool _prerequisiteHistoryCopy;
    /// <summary>
    /// Read from the row and replaced by RecalculateParentHierarchyIDs. Store writes it as DBNull
    /// when it is empty.
    /// </summary>
    private string _parentHierarchyIDs;
    private int _plannedTestCaseID;
    private int _plannedTestCaseVariantID;
    private int _testResultID;
    /// <summary>
    /// The testing user is kept by SAM name, not by ID. Null means no user, and Store writes an
    /// empty string in that case.
    /// </summary>
    private string _testingUserSamName;
    /// <summary>
    /// The detail has no child elements, so both child default styles read as null and anything
    /// assigned to them is discarded.
    /// </summary>
    AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements { get => null; set { } }
    AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements { get => null; set { } }
    /// <summary>
    /// The effective default style comes from the project settings entry for
    /// PlannedTestCaseResultItems, not from a parent element.
    /// </summary>
    AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement => Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCaseResultItems);
    AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

    void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
    {
    }

    AttributeCollection IAttributeAware.Attributes
    {
      get { return Project.AttributeManager.GetAttributesForObject(this); }
    }

    AttributeCollection IAttributeAware.PromotedAttributes
    {
      get { return Project.AttributeManager.GetPromotedAttributesForObject(this); }
    }

    AttributeCollection IAttributeAware.PromotedAttributesDeep
    {
      get { return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this); }
    }

    AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
    {
      get { return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
    }

    /// <summary>
    /// For attribute inheritance the parent is the owning result item, resolved through ResultItem.
    /// </summary>
    IAttributeAware IAttributeAware.ParentAttributeAware => ResultItem;

    IAttributeAware[] IAttributeAware.ChildAttributeAwares => Array.Empty<IAttributeAware>();

    /// <summary>
    /// Defaults to the time of construction. Load overwrites it, and when storing,
    /// GetDateStartedIntelligent replaces a DateTime.MinValue start.
    /// </summary>
    private DateTime _dateStarted = DateTime.Now;

    public PlannedTestCaseResultItemDetail()
    {
    }

    /// <summary>
    /// Only the user's SAM name is kept. A user for which IsNullOrEmpty holds leaves the name null.
    /// </summary>
    public PlannedTestCaseResultItemDetail(User user)
    {
      TestingUser = user;
    }

    /// <summary>
    /// Fetched from the TestRunManager on each access. ExecutionLog, ChildHierarchyItems and Delete
    /// all go through this property.
    /// </summary>
    public PlannedTestCaseResultItemDetailCellCollection Cells
    {
      get { return Project.TestRunManager.GetPlannedTestCaseResultItemDetailCells(this); }
    }

    /// <summary>
    /// Resolved from the stored ID on each read, and assigning null stores 0. Unlike
    /// SetAndStoreNewParent, this setter leaves PlannedTestCaseID and PlannedTestCaseVariantID
    /// unchanged and writes nothing to the database.
    /// </summary>
    public PlannedTestCaseResultItem ResultItem
    {
      get { return Project.TestRunManager.GetPlannedTestCaseResultItemByID(_plannedTestCaseResultItemID); }
      set { _plannedTestCaseResultItemID = value != null ? value.ID : 0; }
    }

    public PlannedTestCase PlannedTestCase
    {
      get { return Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID); }
      set { _plannedTestCaseID = value != null ? value.ID : 0; }
    }

    public TestResult TestResult
    {
      get { return Project.TestRunManager.GetTestResultByID(_testResultID); }
      set { _testResultID = value != null ? value.ID : 0; }
    }

    /// <summary>The test result's mode, under the name older readers use; Unkown without a test result.</summary>
    public TestResultMode Result => TestResult?.Mode ?? TestResultMode.Unkown;

    /// <summary>The detail's message, under the name older readers use: its value.</summary>
    public string ErrorMessage => Value;

    /// <summary>
    /// The detail's protocol, under the name older readers use: one "field: value" line per cell,
    /// the field's name (else its id) and the raw value (else the formatted one).
    /// </summary>
    public string ExecutionLog => string.Join(Environment.NewLine, Cells.Select(cell =>
      (cell.QuickStyleField?.Name ?? cell.QuickStyleFieldID.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ": " + (cell.ValueRaw ?? cell.Value ?? string.Empty)));

    /// <summary>When the detail was made, under the name older readers use: a new detail starts then.</summary>
    public DateTime CreatedDate => DateStarted;

    /// <summary>
    /// Gives zero until DateFinished is later than DateTime.MinValue, and a finish earlier than the
    /// start also gives zero instead of a negative span. For example, a start of 10:00 and a finish
    /// of 10:05 give 5 minutes, while a finish of 09:55 gives zero.
    /// </summary>
    TimeSpan ISimpleResultItem.Duration
    {
      get
      {
        if (DateFinished > DateTime.MinValue)
        {
          var dt2 = DateFinished - DateStarted;
          if (dt2.Ticks >= 0)
          {
            return dt2;
          }

          return TimeSpan.Zero;
        }

        return TimeSpan.Zero;
      }
    }

    public PlannedTestCaseVariant PlannedTestCaseVariant
    {
      get { return Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID); }
      set { _plannedTestCaseVariantID = value != null ? value.ID : 0; }
    }

    public PlannedTestCaseQuickRow PlannedQuickRow
    {
      get { return Project.TestRunManager.GetPlannedTestCaseQuickRowByID(_plannedTestCaseQuickRowID); }
      set { _plannedTestCaseQuickRowID = value != null ? value.ID : 0; }
    }

    /// <summary>
    /// Looked up by SAM name through the UserManager. The setter keeps only the name, and null when
    /// IsNullOrEmpty holds for the given user.
    /// </summary>
    public User TestingUser
    {
      get { return Project.UserManager.GetUserBySamName(_testingUserSamName); }
      [param: AllowNull]
      set { _testingUserSamName = IsNullOrEmpty(value) ? null : value.SamName; }
    }

    /// <summary>
    /// The raw ID and name accessors below bypass the manager lookups and neither read nor write
    /// the database.
    /// </summary>
    public int PlannedTestCaseResultItemID
    {
      set { _plannedTestCaseResultItemID = value; }
      get { return _plannedTestCaseResultItemID; }
    }
    public int PlannedTestCaseQuickRowID
    {
      get
      {
        return _plannedTestCaseQuickRowID;
      }
      set
      {
        _plannedTestCaseQuickRowID = value;
      }
    }

    public string Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    public DateTime DateFinished
    {
      get
      {
        return _dateFinished;
      }
      set
      {
        _dateFinished = value;
      }
    }
    public DateTime DateStarted
    {
      get
      {
        return _dateStarted;
      }
      set
      {
        _dateStarted = value;
      }
    }
    /// <summary>
    /// For simple-result consumers the real result item is the same parent that ResultItem
    /// resolves.
    /// </summary>
    PlannedTestCaseResultItem ISimpleResultItem.RealResultItem => ResultItem;

    public int PlannedTestCaseID
    {
      set { _plannedTestCaseID = value; }
      get { return _plannedTestCaseID; }
    }

    public int PlannedTestCaseVariantID
    {
      set { _plannedTestCaseVariantID = value; }
      get { return _plannedTestCaseVariantID; }
    }

    /// <summary>
    /// A detail gives no description of its own to simple-result consumers.
    /// </summary>
    string ISimpleResultItem.Description => string.Empty;

    public int TestResultID
    {
      set { _testResultID = value; }
      get { return _testResultID; }
    }

    public string TestingUserSamName
    {
      set { _testingUserSamName = value; }
      get { return _testingUserSamName; }
    }


    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCaseResultItemDetail";

    /// <summary>
    /// The change log identifies the detail by its own ID.
    /// </summary>
    int IChangeLogProvider.TableID => ID;

    /// <summary>
    /// The table and column names use the Runnable prefix, and the SQL statements and row columns
    /// below must match them. ShortTableName also serves as the hierarchy item type name.
    /// </summary>
    public override string TableName => "RunnableTestCaseResultItemDetails";
    public override string ShortTableName => "RTCRID";
    public override string UserReadableObjectType => Properties.Resources.PlannedTestCaseResultItemDetail_UserReadableObjectType;

    /// <summary>
    /// Orders by OrderPosition ascending, and on equal positions the higher ID comes first because
    /// the ID comparison is negated. For example, two details at position 2 with IDs 7 and 9 sort
    /// as 9 then 7.
    /// </summary>
    int IComparable<PlannedTestCaseResultItemDetail>.CompareTo(PlannedTestCaseResultItemDetail other)
    {
      var cmp = ((IOrderPosition)this).OrderPosition.CompareTo(((IOrderPosition)other).OrderPosition);
      if (cmp == 0)
      {
        return ID.CompareTo(other.ID) * -1;
      }

      return cmp;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an argument that is not a
    /// PlannedTestCaseResultItemDetail.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
      return ((IComparable<PlannedTestCaseResultItemDetail>)this).CompareTo((PlannedTestCaseResultItemDetail)obj);
    }

    string ISimpleAttachmentAware.Type => TableName;

    /// <summary>
    /// All persistent cache members forward to the PersistentCacheManager with this object as the
    /// key owner. The cache type name is the table name.
    /// </summary>
    PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

    string IPersistentCacheAware.GetCacheValueString(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);
    }

    int IPersistentCacheAware.GetCacheValueInteger(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);
    }

    long IPersistentCacheAware.GetCacheValueLong(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);
    }

    bool IPersistentCacheAware.GetCacheValueBoolean(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
    }

    decimal IPersistentCacheAware.GetCacheValueDecimal(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
    }

    DateTime IPersistentCacheAware.GetCacheValueDateTime(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);
    }

    void IPersistentCacheAware.SetCacheValueString(string key, string value)
    {
      Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueInteger(string key, int value)
    {
      Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueLong(string key, long value)
    {
      Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueBoolean(string key, bool value)
    {
      Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value)
    {
      Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueDateTime(string key, DateTime value)
    {
      Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);
    }

    string[] IPersistentCacheAware.GetCacheValueStringArray(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
    }

    int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key)
    {
      return Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
    }

    void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
    {
      Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
    }

    void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
    {
      Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
    }

    void IPersistentCacheAware.ClearCache()
    {
      Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
    }

    string IPersistentCacheAware.Type => TableName;

    /// <summary>
    /// The constructor's current user is overwritten by CopyFrom, which copies the source's testing
    /// user name along with every other field. A clone of a stored detail therefore gets
    /// _prerequisiteHistoryCopy set.
    /// </summary>
    object ICloneable.Clone()
    {
      var clone = new PlannedTestCaseResultItemDetail(Project.Context.Host.CurrentUser);
      clone.CopyFrom(this, AttributeMaterialization.Leave);
      return clone;
    }

    int IHierarchy.HierarchyItemID => ID;

    string IHierarchy.HierarchyItemTypeName => ShortTableName;

    IHierarchy IHierarchy.ParentHierarchyItem => ResultItem;

    /// <summary>
    /// Cells are fetched anew and copied into a fresh array on each call.
    /// </summary>
    IHierarchy[] IHierarchy.ChildHierarchyItems => Cells.Cast<IHierarchy>().ToArray();

    string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

    int IHierarchy.ParentHierarchyItemID => _plannedTestCaseResultItemID;

    /// <summary>
    /// Details are rooted under test plan sections and take part in result cumulation.
    /// </summary>
    HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

    bool IHierarchy.DoParticipateInResultCumulation => true;

    /// <summary>
    /// Computes the string with HierarchyHelper, keeps it in the field and writes only that one
    /// column by ID. Other unsaved field changes stay unsaved. The DataCacheInformation names the
    /// table for the data cache.
    /// </summary>
    void IHierarchy.RecalculateParentHierarchyIDs()
    {
      EnsureVendorResultWritable();

      var newParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
      _parentHierarchyIDs = newParentHierarchyIDs;
      Project.DataQuerier.ExecuteNonQuery(
        "UPDATE [RunnableTestCaseResultItemDetails] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
        Project.DataQuerier.CreateParameterCollection(
          Project.DataQuerier.CreateParameter("@IDs", newParentHierarchyIDs),
          Project.DataQuerier.CreateParameter("@ID", ID)),
        new DataCacheInformation("RunnableTestCaseResultItemDetails"));
    }

    void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
    {
      EnsureVendorResultWritable();

      // A null parent maps to 0, which clears the parent link.
      var parentID = parent != null ? parent.HierarchyItemID : 0;
      // The new parent's test run is checked as well as the current one. When no result item
      // matches parentID, the null-conditional chain skips this check.
      Project.TestRunManager.GetPlannedTestCaseResultItemByID(parentID)?.PlannedTestCase?.TestRun
             ?.EnsureNotVendorImported();
      _plannedTestCaseResultItemID = parentID;
      // A result item parent supplies the test case and variant IDs, and a null parent clears
      // them. Any other parent type keeps the old test case and variant IDs while still taking the
      // parent's HierarchyItemID as the result item ID.
      if (parent is PlannedTestCaseResultItem parentResultItem)
      {
        _plannedTestCaseID = parentResultItem.PlannedTestCaseID;
        _plannedTestCaseVariantID = parentResultItem.PlannedTestCaseVariantID;
      }
      else if (parent == null)
      {
        _plannedTestCaseID = 0;
        _plannedTestCaseVariantID = 0;
      }

      // Writes only the three parent columns. Every other in-memory change stays unsaved until
      // Store runs.
      Project.DataQuerier.ExecuteNonQuery(
        @"UPDATE [RunnableTestCaseResultItemDetails]
                    SET [RunnableTestCaseResultItemID]=@ResultItemID,
                        [RunnableTestCaseID]=@TestCaseID,
                        [RunnableTestCaseVariantID]=@VariantID
                    WHERE [ID]=@ID",
        Project.DataQuerier.CreateParameterCollection(
          Project.DataQuerier.CreateParameter("@ResultItemID", _plannedTestCaseResultItemID),
          Project.DataQuerier.CreateParameter("@TestCaseID", _plannedTestCaseID),
          Project.DataQuerier.CreateParameter("@VariantID", _plannedTestCaseVariantID),
          Project.DataQuerier.CreateParameter("@ID", ID)),
        new DataCacheInformation("RunnableTestCaseResultItemDetails"));
    }

    int IOrderPosition.OrderPosition
    {
      get
      {
        return _orderPosition;
      }
      set
      {
        _orderPosition = value;
      }
    }

    void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
    {
      EnsureVendorResultWritable();

      // Writes only the OrderPosition column of this row, using the value already held in the
      // field.
      Project.DataQuerier.ExecuteNonQuery(
        @"UPDATE [RunnableTestCaseResultItemDetails]
                SET [OrderPosition]=@OrderPosition
                WHERE [ID]=@ID",
        Project.DataQuerier.CreateParameterCollection(
          Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
          Project.DataQuerier.CreateParameter("@ID", _id)),
        new DataCacheInformation("RunnableTestCaseResultItemDetails"));
    }

    /// <summary>
    /// Falls back to 0 when the planned test case, or the variant below, cannot be resolved.
    /// </summary>
    int ISimpleResultItem.TestCaseID => PlannedTestCase?.TestCaseID ?? 0;

    int ISimpleResultItem.TestCaseVariantID => PlannedTestCaseVariant?.TestCaseVariantID ?? 0;

    /// <summary>
    /// Cumulation dates a detail by its start, not by its finish.
    /// </summary>
    DateTime ISimpleResultItem.CumulationRelevantDate => _dateStarted;

    Attachments.AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
    {
      get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
    }

    Attachments.AttachmentCollection IAttachmentAware.Attachments { get { return Project.AttachmentManager.GetAttachmentsForObject(this); } }

    void IAttachmentAware.DeleteAllAttachments()
    {
      AttachmentManager.DeleteAllAttachments(this);
    }

    string IAttributeAware.Type => TableName;

    Attributes.Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
    {
      return Project.AttributeManager.GetAttribute(this, field);
    }

    Attributes.Attribute IAttributeAware.GetAttribute(string attributeName, AttributeStyleField field)
    {
      return Project.AttributeManager.GetAttribute(this, attributeName, field);
    }

    Attributes.Attribute IAttributeAware.GetAttribute(string attributeName, bool inheritedToo)
    {
      return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
    }

    void IAttributeAware.DeleteAllAttributes()
    {
      Project.AttributeManager.DeleteAllAttributes(this);
    }

    ITestResultAware ITestResultAware.ParentTestResultAware => ResultItem;

    int ITestResultAware.ParentTestResultID => _plannedTestCaseResultItemID;

    ITestResultAware[] ITestResultAware.ChildTestResultAwares => Array.Empty<ITestResultAware>();

    bool ITestResultAware.HasOwnTestResult => true;

    IsResultToAddRelevantForParent ITestResultAware.IsRelevantForParent => IsResultToAddRelevantForParent.Yes;

    /// <summary>
    /// With no child awares, the cumulated result is just this detail's own TestResult with an
    /// empty child list. The live and cached variants return the same thing, and invalidating or
    /// setting the cache has no effect.
    /// </summary>
    TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
    {
      return TestResultCumulationInfoHelper.Create(TestResult, Array.Empty<SimpleTestResultCumulationInfo>());
    }

    TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
    {
      return TestResultCumulationInfo.Create(TestResult);
    }

    void ITestResultAware.InvalidateCachedCumulatedTestResult()
    {
    }

    TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
    {
      return TestResultCumulationInfoHelper.Create(TestResult, Array.Empty<SimpleTestResultCumulationInfo>());
    }

    void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
    {
    }

    bool ITestResultAware.IsReallyTestResultAware => true;

    public override void Load(DataRow row)
    {
      // The context returned by the BeforeLoad check is handed to the AfterLoad check, so the two
      // checks are paired.
      var oldDependencyCheckContext = Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.BeforeLoad,
        OperationMode = DependencyOperationMode.FullObject
      }, DependencyCheckContext.Empty);

      base.Load(row);

      DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
      DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
      DBHelper.ReadField(out _testingUserSamName, row["TestingUserSamName"]);
      DBHelper.ReadField(out _testResultID, row["TestResultID"]);
      DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
      DBHelper.ReadField(out _dateStarted, row["DateStarted"]);
      DBHelper.ReadField(out _dateFinished, row["DateFinished"]);
      DBHelper.ReadField(out _plannedTestCaseResultItemID, row["RunnableTestCaseResultItemID"]);
      DBHelper.ReadField(out _plannedTestCaseQuickRowID, row["RunnableTestCaseQuickRowID"]);
      DBHelper.ReadField(out _value, row["Value"]);
      DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

      // Captures the loaded result as the baseline that Store uses to detect a changed test
      // result.
      _initialTestResultID = _testResultID;

      Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.AfterLoad,
        OperationMode = DependencyOperationMode.FullObject
      }, oldDependencyCheckContext);
    }

    /// <summary>
    /// Fills the given row without saving it. First, RetestAnalysisService and
    /// TestPrerequisiteEvaluator see the values about to be written, then the base fields and every
    /// column are assigned. The values in setValues reach ValidateWrite only; the row columns are
    /// set separately below.
    /// </summary>
    protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
      RetestAnalysisService.PrepareEvidenceWrite(this,
                                                 row,
                                                 _plannedTestCaseVariantID,
                                                 _prerequisiteHistoryCopy,
                                                 _testResultID,
                                                 _dateStarted,
                                                 _dateFinished);
      var plannedTestCaseVariant = PlannedTestCaseVariant;
      IDictionary<string, object> setValues = new Dictionary<string, object>
      {
        ["RunnableTestCaseID"] = _plannedTestCaseID,
        ["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID, NullBehaviour.ConvertZeroToDBNull),
        ["TestResultID"] = DBHelper.WriteField(_testResultID, NullBehaviour.ConvertZeroToDBNull),
        ["DateStarted"] = DBHelper.WriteField(_dateStarted),
        ["DateFinished"] = DBHelper.WriteField(_dateFinished),
        ["Value"] = DBHelper.WriteField(_value)
      };
      // True only when the current test result's mode is Passed, Failed or Blocked. A missing test
      // result gives a null mode and therefore false.
      var testResultMode = Project.TestRunManager.GetTestResultByID(_testResultID)?.Mode;
      var isForbiddenEditInVendorState =
        testResultMode is TestResultMode.Passed or TestResultMode.Failed or TestResultMode.Blocked;
      TestPrerequisiteEvaluator.ValidateWrite(
        plannedTestCaseVariant,
        row,
        setValues,
        isForbiddenEditInVendorState,
        _prerequisiteHistoryCopy,
        PlannedTestCase);
      base.Store(row, storeOptions);
      // Optional link columns use ConvertZeroToDBNull, whereas RunnableTestCaseID uses the default
      // write behaviour.
      row["RunnableTestCaseID"] = DBHelper.WriteField(_plannedTestCaseID);
      row["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID, NullBehaviour.ConvertZeroToDBNull);
      row["TestingUserSamName"] = _testingUserSamName ?? string.Empty;
      row["TestResultID"] = DBHelper.WriteField(_testResultID, NullBehaviour.ConvertZeroToDBNull);
      row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
      // The row gets the adjusted start date, while setValues above received the raw _dateStarted.
      row["DateStarted"] = DBHelper.WriteField(GetDateStartedIntelligent());
      row["DateFinished"] = DBHelper.WriteField(_dateFinished);
      row["RunnableTestCaseResultItemID"] = DBHelper.WriteField(_plannedTestCaseResultItemID, NullBehaviour.ConvertZeroToDBNull);
      row["RunnableTestCaseQuickRowID"] = DBHelper.WriteField(_plannedTestCaseQuickRowID, NullBehaviour.ConvertZeroToDBNull);
      row["Value"] = DBHelper.WriteField(_value);
      row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
    }

    /// <summary>
    /// Replaces an unset start (DateTime.MinValue) with the current time, but only when
    /// DateModified differs from it. If DateModified is also MinValue, MinValue is returned. The
    /// field itself is never changed here.
    /// </summary>
    private DateTime GetDateStartedIntelligent()
    {
      if (_dateStarted != DateModified && _dateStarted == DateTime.MinValue)
      {
        return DateTime.Now;
      }

      return _dateStarted;
    }

    /// <summary>
    /// Follows every link that can lead to a test run: the result item, the planned test case, the
    /// variant and the quick row. It calls EnsureNotVendorImported on each run it reaches, and a
    /// null link skips its route.
    /// </summary>
    internal void EnsureVendorResultContextWritable()
    {
      ResultItem?.PlannedTestCase?.TestRun?.EnsureNotVendorImported();
      PlannedTestCase?.TestRun?.EnsureNotVendorImported();
      PlannedTestCaseVariant?.PlannedTestCase?.TestRun?.EnsureNotVendorImported();
      PlannedQuickRow?.PlannedVariant?.PlannedTestCase?.TestRun?.EnsureNotVendorImported();
    }

    /// <summary>
    /// Checks the links of this instance and of the instance the TestRunManager returns for the
    /// same ID. When the lookup finds nothing, for example for an unsaved detail, the second check
    /// is skipped.
    /// </summary>
    private void EnsureVendorResultWritable()
    {
      EnsureVendorResultContextWritable();
      Project.TestRunManager.GetPlannedTestCaseResultItemDetailByID(ID)
             ?.EnsureVendorResultContextWritable();
    }

    public override void Store(DBObjectStoreOptions storeOptions = null)
    {
      EnsureVendorResultWritable();

      // The BeforeStore context is kept so the AfterStore check below can continue from it.
      var oldDependencyCheckContext = Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.BeforeStore,
        OperationMode = DependencyOperationMode.FullObject
      }, DependencyCheckContext.Empty);

      using (new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
      {
        using (var updater = Project.DataQuerier.CreateUpdater())
        {
          // Selects this detail's row by ID. CheckGetOrAddNewRow adds a row when none matches, and
          // Update receives _id by ref so that a newly inserted row can give this object its ID.
          updater.Open(new DataCacheInformation("RunnableTestCaseResultItemDetails"),
                       $@"SELECT *
                        FROM [RunnableTestCaseResultItemDetails]
                        WHERE [ID]={ID}",
                       Project.DataQuerier.CreateParameterCollection());
          var row = updater.CheckGetOrAddNewRow();
          Store(row);
          updater.Update(ref _id, "RunnableTestCaseResultItemDetails");
        }
      }

      base.Store(storeOptions);

      // Forces the AfterStore dependency check whenever the test result ID differs from its
      // baseline, for example 0 to 5. The baseline is then reset so a second Store without changes
      // does not force it again.
      oldDependencyCheckContext.Force = !(_initialTestResultID == _testResultID);
      Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.AfterStore,
        OperationMode = DependencyOperationMode.FullObject
      }, oldDependencyCheckContext);
      _initialTestResultID = _testResultID;
    }

    /// <summary>
    /// Checks the runs and records the deletion with the prerequisite evaluator before any
    /// dependency check. Cells are then deleted one by one before the detail row. Only the row
    /// delete and base.Delete sit inside the change-log guard.
    /// </summary>
    public override void Delete()
    {
      EnsureVendorResultWritable();
      TestPrerequisiteEvaluator.RecordExecutionDeletion(PlannedTestCaseVariant);

      var oldDependencyCheckContext = Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.BeforeDelete,
        OperationMode = DependencyOperationMode.FullObject
      }, DependencyCheckContext.Empty);
      Cells.ForEach(c => c.Delete());

      using (new ChangeLogItemGuard(this, ChangeLogOperationType.Delete))
      {
        Project.DataQuerier.ExecuteNonQuery(
          $"DELETE FROM [RunnableTestCaseResultItemDetails] WHERE [ID]={ID}",
          new DataCacheInformation("RunnableTestCaseResultItemDetails"));
        base.Delete();
      }

      Project.DependencyManager.CheckDependencies(new()
      {
        Item = this, CheckMode = DependencyCheckMode.AfterDelete,
        OperationMode = DependencyOperationMode.FullObject
      }, oldDependencyCheckContext);
    }

    /// <summary>
    /// Throws InvalidCastException when item is not a detail. A source with an ID above 0 marks the
    /// copy as prerequisite history. The initial test result ID is copied too, so change detection
    /// in Store carries the source's baseline over.
    /// </summary>
    public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
    {
      base.CopyFrom(item, attributeMaterialization);

      var obj = (PlannedTestCaseResultItemDetail)item;
      _prerequisiteHistoryCopy = obj.ID > 0;

      _dateStarted = obj._dateStarted;
      _dateFinished = obj._dateFinished;
      _plannedTestCaseID = obj._plannedTestCaseID;
      _plannedTestCaseVariantID = obj._plannedTestCaseVariantID;
      _testingUserSamName = obj._testingUserSamName;
      _testResultID = obj._testResultID;
      _initialTestResultID = obj._initialTestResultID;
      _parentHierarchyIDs = obj._parentHierarchyIDs;
      _plannedTestCaseResultItemID = obj._plannedTestCaseResultItemID;
      _plannedTestCaseQuickRowID = obj._plannedTestCaseQuickRowID;
      _value = obj._value;
      _orderPosition = obj._orderPosition;
    }
  }
}
