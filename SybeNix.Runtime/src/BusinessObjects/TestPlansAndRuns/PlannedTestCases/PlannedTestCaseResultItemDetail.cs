/*
 * Persists one detail row of a planned test case result item in the
 * RunnableTestCaseResultItemDetails table, and exposes it to attribute, attachment, cache,
 * hierarchy, test-result and ordering code through explicit interface members. The object holds
 * only integer IDs and a user sam name for its related objects, and the properties resolve these
 * through the project's managers on every access rather than keeping references. Load fills the
 * fields from a DataRow, and Store() writes them back through an updater via Store(DataRow). Load,
 * Store() and Delete each wrap their work in a Before/After pair of dependency checks that share
 * one context. In the hierarchy the detail sits under its result item, its cells are its children,
 * and it is a leaf carrying its own test result.
 */
#region Using directives

using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.ChangeLog;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.ExtractHelper;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
	{
	/// <summary>
	/// One stored result detail; its parent is the PlannedTestCaseResultItem named by
	/// _plannedTestCaseResultItemID, and its cells come from the TestRunManager.
	/// </summary>
	public class PlannedTestCaseResultItemDetail : DBObjectBase,
	                                               IComparable<PlannedTestCaseResultItemDetail>,
	                                               IComparable,
	                                               IAttachmentAware,
	                                               ISimpleAttachmentAware,
	                                               IAttributeAware,
	                                               ITestResultAware,
	                                               IPersistentCacheAware,
	                                               IOrderPosition,
	                                               ICloneable,
	                                               IHierarchy,
	                                               IChangeLogProvider,
	                                               ISimpleResultItem
		{
		#region Variables

		/// <summary>
		/// Foreign key to the planned test case, stored in the RunnableTestCaseID column; 0 means
		/// no test case is set.
		/// </summary>
		private int _plannedTestCaseID;

		/// <summary>
		/// Parent result item ID; also returned as ParentTestResultID and ParentHierarchyItemID, so
		/// the result, hierarchy and attribute parents are all this one item.
		/// </summary>
		private int _plannedTestCaseResultItemID;
		private int _plannedTestCaseQuickRowID;
		private int _plannedTestCaseVariantID;
		private string _value;
		private int _orderPosition;

		/// <summary>
		/// Starts as the construction time so a fresh detail has a start date before it is saved;
		/// Load and CopyFrom overwrite it.
		/// </summary>
		private DateTime _dateStarted = DateTime.Now;
		/// <summary>
		/// Stays at default(DateTime) until set or loaded, so Duration on an unfinished detail is
		/// DateTime.MinValue minus the start time, a large negative span.
		/// </summary>
		private DateTime _dateFinished;

		private int _testResultID;
		/// <summary>
		/// Set from _testResultID after Load and after every Store(); Store() compares the two to
		/// decide whether to force the AfterStore dependency check.
		/// </summary>
		private int _initialTestResultID; // for de- and increasing the number of TestResults in the TestResults-class
		/// <summary>
		/// Ancestor ID string produced by HierarchyHelper; it changes only through
		/// RecalculateParentHierarchyIDs, Load or CopyFrom.
		/// </summary>
		private string _parentHierarchyIDs;

		/// <summary>
		/// The testing user is kept as a sam name, not a User object, and resolved through the
		/// UserManager on each read of TestingUser.
		/// </summary>
		private string _testingUserSamName;

		#endregion

		#region Construction

		/// <summary>
		/// Needs Host.Current.CurrentProject to be set; a new detail is owned by the current user
		/// until TestingUser, TestingUserSamName, Load or CopyFrom replaces it.
		/// </summary>
		public PlannedTestCaseResultItemDetail()
			{
			TestingUser = Host.Current.CurrentProject.Settings.CurrentUser;
			}

		#endregion // Construction

		#region Properties

		/// <summary>
		/// Fetched anew from the TestRunManager on every get, so Delete and ChildHierarchyItems see
		/// the current cell set.
		/// </summary>
		public PlannedTestCaseResultItemDetailCellCollection Cells
			{
			get { return Project.TestRunManager.GetPlannedTestCaseResultItemDetailCells(this); }
			}

		/// <summary>
		/// The getter looks up the stored ID on each call; the setter keeps only the ID, storing 0
		/// for null.
		/// </summary>
		public PlannedTestCaseResultItem ResultItem
			{
			get { return Project.TestRunManager.GetPlannedTestCaseResultItemByID(_plannedTestCaseResultItemID); }
			set { _plannedTestCaseResultItemID = value == null ? 0 : value.ID; }
			}

		public PlannedTestCase PlannedTestCase
			{
			get { return Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID); }
			set { _plannedTestCaseID = value == null ? 0 : value.ID; }
			}

		public TestResult TestResult
			{
			get { return Project.TestRunManager.GetTestResultByID(_testResultID); }
			set { _testResultID = value == null ? 0 : value.ID; }
			}

		/// <summary>
		/// Derived from the two dates; for example a start at 10:00:00 and a finish at 10:02:30
		/// give 2 minutes 30 seconds.
		/// </summary>
		TimeSpan ISimpleResultItem.Duration
			{
			get { return DateFinished - DateStarted; }
			}

		public PlannedTestCaseVariant PlannedTestCaseVariant
			{
			get { return Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID); }
			set { _plannedTestCaseVariantID = value == null ? 0 : value.ID; }
			}

		public PlannedTestCaseQuickRow PlannedQuickRow
			{
			get { return Project.TestRunManager.GetPlannedTestCaseQuickRowByID(_plannedTestCaseQuickRowID); }
			set { _plannedTestCaseQuickRowID = value == null ? 0 : value.ID; }
			}

		/// <summary>
		/// The setter stores null for a null or empty user, otherwise only the user's SamName.
		/// </summary>
		public User TestingUser
			{
			get { return Project.UserManager.GetUserBySamName(_testingUserSamName); }
			set { _testingUserSamName = IsNullOrEmpty(value) ? null : value.SamName; }
			}

		public int PlannedTestCaseResultItemID
			{
			get { return _plannedTestCaseResultItemID; }
			set { _plannedTestCaseResultItemID = value; }
			}

		public int PlannedTestCaseQuickRowID
			{
			get { return _plannedTestCaseQuickRowID; }
			set { _plannedTestCaseQuickRowID = value; }
			}

		public string Value
			{
			get { return _value; }
			set { _value = value; }
			}

		public DateTime DateFinished
			{
			get { return _dateFinished; }
			set { _dateFinished = value; }
			}

		public DateTime DateStarted
			{
			get { return _dateStarted; }
			set { _dateStarted = value; }
			}

		PlannedTestCaseResultItem ISimpleResultItem.RealResultItem
			{
			get { return ResultItem; }
			}

		public int PlannedTestCaseID
			{
			get { return _plannedTestCaseID; }
			set { _plannedTestCaseID = value; }
			}

		public int PlannedTestCaseVariantID
			{
			get { return _plannedTestCaseVariantID; }
			set { _plannedTestCaseVariantID = value; }
			}

		/// <summary>
		/// Details carry no description of their own, so this is the empty string.
		/// </summary>
		string ISimpleResultItem.Description
			{
			get { return string.Empty; }
			}

		public int TestResultID
			{
			get { return _testResultID; }
			set { _testResultID = value; }
			}

		public string TestingUserSamName
			{
			get { return _testingUserSamName; }
			set { _testingUserSamName = value; }
			}

		/// <summary>
		/// Subfolder name used for this type's inline HTML editor images.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
			{
			get { return "PlannedTestCaseResultItemDetail"; }
			}

		#endregion

		#region Implementation of IChangeLogProvider

		/// <summary>
		/// The change log identifies the record by this object's own ID.
		/// </summary>
		int IChangeLogProvider.TableID
			{
			get { return ID; }
			}

		/// <summary>
		/// The database table keeps the older RunnableTestCase naming; this name is also used in
		/// the SQL, cache information and every Type member below.
		/// </summary>
		public override string TableName
			{
			get { return "RunnableTestCaseResultItemDetails"; }
			}

		public override string ShortTableName
			{
			// Also serves as HierarchyItemTypeName.
			get { return "RTCRID"; }
			}

		public override string UserReadableObjectType
			{
			get { return Resources.PlannedTestCaseResultItemDetail_UserReadableObjectType; }
			}

		/// <summary>
		/// Sorts by OrderPosition ascending and breaks ties by ID descending: with equal positions
		/// and IDs 5 and 8, 5.CompareTo(8) is -1, negated to 1, so ID 8 sorts before ID 5.
		/// </summary>
		int IComparable<PlannedTestCaseResultItemDetail>.CompareTo(PlannedTestCaseResultItemDetail other)
			{
			int result = ((IOrderPosition)this).OrderPosition.CompareTo(((IOrderPosition)other).OrderPosition);
			if (result == 0)
				{
				return ID.CompareTo(other.ID)*- 1;
				}
			return result;
			}

		/// <summary>
		/// Casts obj directly, so passing an object of another type throws InvalidCastException.
		/// </summary>
		int IComparable.CompareTo(object obj)
			{
			return ((IComparable<PlannedTestCaseResultItemDetail>)this).CompareTo((PlannedTestCaseResultItemDetail)obj);
			}

		#endregion

		#region Implementation of ISimpleAttachmentAware

		string ISimpleAttachmentAware.Type
			{
			get { return TableName; }
			}

		#endregion

		#region IPersistentCacheAware Members

		/// <summary>
		/// Every IPersistentCacheAware member below hands this object and its arguments to the
		/// project's PersistentCacheManager, which keys the stored values by the object.
		/// </summary>
		PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
			{
			get { return Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this); }
			}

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

		#endregion

		#region Implementation of IAttributeAware

		/// <summary>
		/// Attribute storage and lookup are delegated to the AttributeManager with this object as
		/// owner.
		/// </summary>
		AttributeCollection IAttributeAware.Attributes
			{
			get { return Project.AttributeManager.GetAttributesForObject(this); }
			}

		AttributeCollection IAttributeAware.PromotedAttributes
			{
			get { return Project.AttributeManager.GetPromotedAttributesForObject(this); }
			}

		/// <summary>
		/// A detail has no attribute-aware children, so the deep set is the same as the promoted
		/// set.
		/// </summary>
		AttributeCollection IAttributeAware.PromotedAttributesDeep
			{
			get { return ((IAttributeAware)this).PromotedAttributes; }
			}

		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
			{
			get { return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
			}

		/// <summary>
		/// Attribute inheritance goes up to the parent result item.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
			{
			get { return ResultItem; }
			}

		IAttributeAware[] IAttributeAware.ChildAttributeAwares
			{
			// Leaf in the attribute tree, so a new empty array is returned.
			get { return new IAttributeAware[0]; }
			}

		/// <summary>
		/// New attributes use the project's default style for planned test case result items, or 0
		/// when that setting is null or empty.
		/// </summary>
		int IAttributeAware.AttributeStyleIDForNewAttributes
			{
			get
				{
				AttributeStyle attributeStyle = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForPlannedTestCaseResultItems;
				if (!IsNullOrEmpty(attributeStyle))
					return attributeStyle.ID;
				return 0;
				}
			}

		Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
			{
			return Project.AttributeManager.GetAttribute(this, field);
			}

		Attribute IAttributeAware.GetAttribute(string attributeName, AttributeStyleField field)
			{
			return Project.AttributeManager.GetAttribute(this, attributeName, field);
			}

		Attribute IAttributeAware.GetAttribute(string attributeName, bool inheritedToo)
			{
			return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
			}

		void IAttributeAware.DeleteAllAttributes()
			{
			Project.AttributeManager.DeleteAllAttributes(this);
			}

		#endregion

		#region Implementation of IAttachmentAware

		/// <summary>
		/// Inherited attachments are worked out by the TestPlanManager rather than the
		/// AttachmentManager.
		/// </summary>
		AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
			{
			get { return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
			}

		AttachmentCollection IAttachmentAware.Attachments
			{
			get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
			}

		void IAttachmentAware.DeleteAllAttachments()
			{
			AttachmentManager.DeleteAllAttachments(this);
			}

		/// <summary>
		/// Same TableName value as the other Type members, so attributes, attachments and cache
		/// entries share one type key.
		/// </summary>
		string IAttributeAware.Type
			{
			get { return TableName; }
			}

		#endregion

		#region Implementation of ITestResultAware

		/// <summary>
		/// Test results roll up to the parent result item; this detail has no children of its own.
		/// </summary>
		ITestResultAware ITestResultAware.ParentTestResultAware
			{
			get { return ResultItem; }
			}

		int ITestResultAware.ParentTestResultID
			{
			get { return _plannedTestCaseResultItemID; }
			}

		ITestResultAware[] ITestResultAware.ChildTestResultAwares
			{
			get { return new ITestResultAware[0]; }
			}

		/// <summary>
		/// The detail holds its result directly in TestResultID, and that result counts toward the
		/// parent.
		/// </summary>
		bool ITestResultAware.HasOwnTestResult
			{
			get { return true; }
			}

		bool ITestResultAware.IsRelevantForParent
			{
			get { return true; }
			}

		/// <summary>
		/// No cumulation is needed for a leaf: the live, cumulated and cached getters all wrap the
		/// single TestResult currently referenced.
		/// </summary>
		TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
			{
			return TestResultCumulationInfoHelper.Create(TestResult);
			}

		TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
			{
			return TestResultCumulationInfoHelper.Create(TestResult);
			}

		/// <summary>
		/// Nothing is cached here because every getter reads TestResult anew.
		/// </summary>
		void ITestResultAware.InvalidateCachedCumulatedTestResult()
			{
			// nothing to do
			}

		TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
			{
			return TestResultCumulationInfoHelper.Create(TestResult);
			}

		/// <summary>
		/// A value handed in is discarded, since GetCachedCumulatedTestResult builds its result
		/// from TestResult each time.
		/// </summary>
		void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
			{
			// do nothing
			}

		#endregion

		#region Implementation of ICloneable

		/// <summary>
		/// Cache entries for this object use TableName as their type key.
		/// </summary>
		string IPersistentCacheAware.Type
			{
			get { return TableName; }
			}

		/// <summary>
		/// The constructor first sets the testing user to the current user, then CopyFrom
		/// overwrites every field with the source's values, including the sam name and the test
		/// result snapshot.
		/// </summary>
		object ICloneable.Clone()
			{
			PlannedTestCaseResultItemDetail result = new PlannedTestCaseResultItemDetail();
			result.CopyFrom(this, AttributeMaterialization.Leave);
			return result;
			}

		#endregion

		#region Implementation of IHierarchyItem

		/// <summary>
		/// Hierarchy nodes are identified by row ID together with ShortTableName.
		/// </summary>
		int IHierarchy.HierarchyItemID
			{
			get { return ID; }
			}

		string IHierarchy.HierarchyItemTypeName
			{
			get { return ShortTableName; }
			}

		IHierarchy IHierarchy.ParentHierarchyItem
			{
			get { return ResultItem; }
			}

		IHierarchy[] IHierarchy.ChildHierarchyItems
			{
			// The cells are this node's children; the collection is fetched and copied into an
			// array on each get.
			get { return Cells.Cast<IHierarchy>().ToArray(); }
			}

		string IHierarchy.ParentHierarchyIDs
			{
			get { return _parentHierarchyIDs; }
			}

		/// <summary>
		/// Reads the stored ID, so unlike ParentHierarchyItem it needs no lookup.
		/// </summary>
		int IHierarchy.ParentHierarchyItemID
			{
			get { return _plannedTestCaseResultItemID; }
			}

		HierarchyRootType IHierarchy.RootType
			{
			// Details are placed in the hierarchy rooted at the test plan section.
			get { return HierarchyRootType.TestPlanSection; }
			}

		#region RecalculateParentHierarchyIDs

		/// <summary>
		/// Computes the ancestor string from the current parent chain, keeps it in memory, then
		/// writes only the ParentHierarchyIDs column for this row with a parameterized UPDATE, so
		/// other unsaved field changes are not written.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
			{
			string i_NewParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = i_NewParentHierarchyIDs;
			Project.DataQuerier.ExecuteNonQuery("UPDATE [RunnableTestCaseResultItemDetails] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
			                                Project.DataQuerier.CreateParameterCollection(
			                                	Project.DataQuerier.CreateParameter("@IDs", i_NewParentHierarchyIDs),
			                                	Project.DataQuerier.CreateParameter("@ID", ID)),
			                                new DataCacheInformation(TableName));
			}

		#endregion RecalculateParentHierarchyIDs

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
			{
			throw new NotImplementedException();
			}

		#endregion

		#region Overrides of DBObjectBase

		/// <summary>
		/// The context returned by the BeforeLoad check is passed to the AfterLoad check so both
		/// belong to one operation.
		/// </summary>
		public override void Load( DataRow row )
			{
			DependencyCheckContext i_DependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			                                                                                              	{
			                                                                                              		Item = this,
			                                                                                              		CheckMode = DependencyCheckMode.BeforeLoad,
			                                                                                              		OperationMode = DependencyOperationMode.FullObject,
			                                                                                              	}, DependencyCheckContext.Empty);

			base.Load( row );

			// Columns named RunnableTestCase... map to the PlannedTestCase... fields.
			DBHelper.ReadField( out _plannedTestCaseID, row[ "RunnableTestCaseID" ] );
			DBHelper.ReadField( out _plannedTestCaseVariantID, row[ "RunnableTestCaseVariantID" ] );
			DBHelper.ReadField( out _testingUserSamName, row[ "TestingUserSamName" ] );
			DBHelper.ReadField( out _testResultID, row[ "TestResultID" ] );
			DBHelper.ReadField( out _parentHierarchyIDs, row[ "ParentHierarchyIDs" ] );
			DBHelper.ReadField( out _dateStarted, row[ "DateStarted" ] );
			DBHelper.ReadField( out _dateFinished, row[ "DateFinished" ] );
			DBHelper.ReadField( out _plannedTestCaseResultItemID, row[ "RunnableTestCaseResultItemID" ] );
			DBHelper.ReadField( out _plannedTestCaseQuickRowID, row[ "RunnableTestCaseQuickRowID" ] );
			DBHelper.ReadField( out _value, row[ "Value" ] );
			DBHelper.ReadField( out _orderPosition, row[ "OrderPosition" ] );

			// The loaded result becomes the baseline that Store() compares against.
			_initialTestResultID = _testResultID;

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			                                            	{
			                                            		Item = this,
			                                            		CheckMode = DependencyCheckMode.AfterLoad,
			                                            		OperationMode = DependencyOperationMode.FullObject,
			                                            	}, i_DependencyCheckContext);
			}

		/// <summary>
		/// Writes every field into the row; the optional references (variant, test result, result
		/// item, quick row) are written with NullBehaviour.DBNull, while ParentHierarchyIDs uses
		/// NullBehaviour.EmptyForeignKey.
		/// </summary>
		protected internal override void Store( DataRow row )
			{
			base.Store( row );
			row[ "RunnableTestCaseID" ] = DBHelper.WriteField( _plannedTestCaseID );
			row[ "RunnableTestCaseVariantID" ] = DBHelper.WriteField( _plannedTestCaseVariantID, NullBehaviour.DBNull );
			row[ "TestingUserSamName" ] = DBHelper.WriteField( _testingUserSamName );
			row[ "TestResultID" ] = DBHelper.WriteField( _testResultID, NullBehaviour.DBNull );
			row[ "ParentHierarchyIDs" ] = DBHelper.WriteField( _parentHierarchyIDs, NullBehaviour.EmptyForeignKey );
			row[ "DateStarted" ] = DBHelper.WriteField( _dateStarted );
			row[ "DateFinished" ] = DBHelper.WriteField( _dateFinished );
			row[ "RunnableTestCaseResultItemID" ] = DBHelper.WriteField( _plannedTestCaseResultItemID, NullBehaviour.DBNull );
			row[ "RunnableTestCaseQuickRowID" ] = DBHelper.WriteField( _plannedTestCaseQuickRowID, NullBehaviour.DBNull );
			row[ "Value" ] = DBHelper.WriteField( _value );
			row[ "OrderPosition" ] = DBHelper.WriteField( _orderPosition );
			}

		/// <summary>
		/// Stores all data into the database. Creates a new entry if necessary.
		/// </summary>
		public override void Store()
			{
			// Start of the store sequence; this context is handed to the AfterStore check once the
			// row has been written.
			DependencyCheckContext i_DependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
																										  {
																											  Item = this,
																											  CheckMode = DependencyCheckMode.BeforeStore,
																											  OperationMode = DependencyOperationMode.FullObject,
																										  }, DependencyCheckContext.Empty);
			IAdoNetUpdater i_Updater;
			DataRow i_Row;
			// The change log guard encloses the whole write, so the CreateOrUpdate entry covers
			// only the updater's work.
			using (new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
				{
				using (i_Updater = Project.DataQuerier.CreateUpdater())
					{
					// Selects the row with this ID; the ID is concatenated into the SQL as an
					// integer.
					i_Updater.Open(new DataCacheInformation("RunnableTestCaseResultItemDetails"),
														   "SELECT * \r\n\t\t\t\t\t\tFROM [RunnableTestCaseResultItemDetails] \r\n\t\t\t\t\t\tWHERE [ID]=" + ID.ToString(),
																			Project.DataQuerier.CreateParameterCollection());
					// Gets the selected row, or adds a new one when none matched, such as for an
					// object not yet saved.
					i_Row = i_Updater.CheckGetOrAddNewRow();
					Store(i_Row);
					// Passing _id by reference lets the updater write back the ID of a newly
					// inserted row before base.Store and the dependency check run.
					i_Updater.Update(ref _id, "RunnableTestCaseResultItemDetails");
					}
				}

			base.Store();

			// The AfterStore dependency check is forced only when the test result differs from the
			// last loaded or stored value; for example a change from result 2 to result 4 forces
			// it, while saving with 2 again does not.
			i_DependencyCheckContext.Force = _initialTestResultID != _testResultID;

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			                                            	{
			                                            		Item = this,
			                                            		CheckMode = DependencyCheckMode.AfterStore,
			                                            		OperationMode = DependencyOperationMode.FullObject,
			                                            	}, i_DependencyCheckContext);
			// Resets the baseline so that the next Store() forces the check only for a later
			// change of the result.
			_initialTestResultID = _testResultID;
			}

		/// <summary>
		/// Runs the BeforeDelete check before anything is removed and shares its context with the
		/// AfterDelete check at the end.
		/// </summary>
		public override void Delete()
			{
			DependencyCheckContext i_DependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			                                                                                              	{
			                                                                                              		Item = this,
			                                                                                              		CheckMode = DependencyCheckMode.BeforeDelete,
			                                                                                              		OperationMode = DependencyOperationMode.FullObject,
			                                                                                              	}, DependencyCheckContext.Empty);

			// Cells are deleted before the detail row, so children go before their parent.
			Cells.ForEach(c => c.Delete());

			using (new ChangeLogItemGuard(this, ChangeLogOperationType.Delete))
				{
				// Removes this row by ID, with ID concatenated into the SQL as an integer.
				Project.DataQuerier.ExecuteNonQuery(
					"DELETE FROM [RunnableTestCaseResultItemDetails] WHERE [ID]=" + ID,
					new DataCacheInformation("RunnableTestCaseResultItemDetails")
					);
				base.Delete();
				}

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			                                            	{
			                                            		Item = this,
			                                            		CheckMode = DependencyCheckMode.AfterDelete,
			                                            		OperationMode = DependencyOperationMode.FullObject,
			                                            	}, i_DependencyCheckContext);
			}

		/// <summary>
		/// The source must be a PlannedTestCaseResultItemDetail or the cast throws; every field is
		/// copied after the base fields, including the test result snapshot.
		/// </summary>
		public override void CopyFrom( DBObjectBase item, AttributeMaterialization attributeMaterialization )
			{
			base.CopyFrom(item, attributeMaterialization);

			PlannedTestCaseResultItemDetail source = (PlannedTestCaseResultItemDetail) item;
			_dateStarted = source._dateStarted;
			_dateFinished = source._dateFinished;
			_plannedTestCaseID = source._plannedTestCaseID;
			_plannedTestCaseVariantID = source._plannedTestCaseVariantID;
			_testingUserSamName = source._testingUserSamName;
			_testResultID = source._testResultID;
			_initialTestResultID = source._initialTestResultID;
			_parentHierarchyIDs = source._parentHierarchyIDs;
			_plannedTestCaseResultItemID = source._plannedTestCaseResultItemID;
			_plannedTestCaseQuickRowID = source._plannedTestCaseQuickRowID;
			_value = source._value;
			_orderPosition = source._orderPosition;
			}

		#endregion

		#region IOrderPosition Members

		/// <summary>
		/// Exposed only through IOrderPosition; CompareTo reads it through the same interface.
		/// </summary>
		int IOrderPosition.OrderPosition
			{
			get { return _orderPosition; }
			set { _orderPosition = value; }
			}

		/// <summary>
		/// Issues one parameterized UPDATE of just the OrderPosition column for this ID, writing
		/// the in-memory _orderPosition.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
			{
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [RunnableTestCaseResultItemDetails]
				SET [OrderPosition]=@OrderPosition
				WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
					Project.DataQuerier.CreateParameter("@ID", _id)
				),
				new DataCacheInformation("RunnableTestCaseResultItemDetails"));
			}

		#endregion

		/// <summary>
		/// Resolves PlannedTestCase through the TestRunManager once for the null check and once for
		/// the value, and gives 0 when no test case is found.
		/// </summary>
		int ISimpleResultItem.TestCaseID
			{
			get { return PlannedTestCase == null ? 0 : PlannedTestCase.TestCaseID; }
			}

		/// <summary>
		/// Same pattern for the variant: 0 when the variant lookup returns null.
		/// </summary>
		int ISimpleResultItem.TestCaseVariantID
			{
			get { return PlannedTestCaseVariant == null ? 0 : PlannedTestCaseVariant.TestCaseVariantID; }
			}

		/// <summary>
		/// Result cumulation dates this detail by when it was started, not when it finished.
		/// </summary>
		DateTime ISimpleResultItem.CumulationRelevantDate
			{
			get { return _dateStarted; }
			}
		}
	}
