/*
 * Keeps one recorded result of running a planned test case variant: who tested it, when it started
 * and finished, how long it took, which test result was chosen, and three HTML texts. The item
 * loads from and stores to a row of the RunnableTestCaseResultItems table, with dependency checks
 * around each load, store and delete. Related data such as details, attachments, attributes, cache
 * values and the chosen test result are not held here but fetched through the project's managers,
 * by this item's ID or stored foreign IDs. Its hierarchy and test result parent is the planned
 * test case variant, and its children are its detail items.
 */
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Common;
using Dependency = SybeNix.Runtime.Code.BusinessLogic.Dependencies;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    /// The planned test case and variant are kept only as IDs, with 0 meaning none, and resolved
    /// through the test run manager each time the object properties are read.
    /// </summary>
    public class PlannedTestCaseResultItem : DBObjectBase,
        IComparable<PlannedTestCaseResultItem>,
        IComparable,
        Projects.IDynamicSettingsProvider,
        Attachments.IAttachmentAware,
        Attachments.ISimpleAttachmentAware,
        Sys.IDescriptionAware,
        Attributes.IAttributeAware,
        TestResults.ITestResultAware,
        PersistentCaching.IPersistentCacheAware,
        ICloneable,
        IHierarchy,
        ChangeLog.IChangeLogProvider,
        ISimpleResultItem
    {
        /// <summary>
        /// ID of the parent variant, stored in the RunnableTestCaseVariantID column; it also serves
        /// as the hierarchy and test result parent ID.
        /// </summary>
        private int _plannedTestCaseVariantID;
        /// <summary>
        /// ID of the planned test case, stored in the RunnableTestCaseID column.
        /// </summary>
        private int _plannedTestCaseID;
        private DateTime _dateFinished;

        /// <summary>
        /// The testing user is kept by SAM name only; the User object is looked up again on every
        /// read of TestingUser.
        /// </summary>
        private string _testingUserSamName;
        private TimeSpan _duration;
        private string _description;
        private string _plainTextDescription;
        private string _resultsObtainedDescription;
        private string _resultNotesDescription;
        /// <summary>
        /// Test result ID as of the last Load or Store; Store compares it with the current ID to
        /// decide whether the after-store dependency check is forced.
        /// </summary>
        private int _initialTestResultID;
        /// <summary>
        /// Stored hierarchy path text, produced by HierarchyHelper and written by
        /// RecalculateParentHierarchyIDs and Store.
        /// </summary>
        private string _parentHierarchyIDs;
        /// <summary>
        /// The three settings objects are created lazily by their getters, one per settings mode,
        /// and flushed by Store.
        /// </summary>
        private Projects.ISettingsArrayAccess _dynamicSettings;
        private Projects.ISettingsArrayAccess _dynamicSettingsUser;
        private Projects.ISettingsArrayAccess _dynamicSettingsUserMachine;
        private int _testResultID;
        /// <summary>
        /// A new item starts at the moment of construction; Load and CopyFrom overwrite this.
        /// </summary>
        private DateTime _dateStarted = System.DateTime.Now;

        /// <summary>
        /// Holds the TestResult looked up for _testResultID; every path that changes that ID resets
        /// it to null.
        /// </summary>
        private TestResults.TestResult _cacheForTestResult;

        public PlannedTestCaseResultItem()
        {
            // A new item is assigned to the current user of the current project, so callers that
            // create results for someone else must set TestingUser afterwards.
            TestingUser = AppHost.Host.Current.CurrentProject.Settings.CurrentUser;
        }

        /// <summary>
        /// Fetched from the test run manager on each access rather than kept, so every call,
        /// including those made by Delete and the hierarchy members, sees the manager's current
        /// set.
        /// </summary>
        public PlannedTestCaseResultItemDetailCollection Details =>
            Project.TestRunManager.GetPlannedTestCaseResultItemDetails(this);

        public override string UserReadableObjectType =>
            Properties.Resources.SR_PlannedTestCaseResultItem_UserReadableObjectType_PlannedTestCaseResultItem;

        public UserManagement.User TestingUser
        {
            // Returns whatever the user manager yields for the stored name, which is looked up
            // again on each call.
            get { return Project.UserManager.GetUserBySamName(_testingUserSamName); }

            // An empty user clears the name to null instead of storing an empty string.
            set { _testingUserSamName = IsNullOrEmpty(value) ? null : value.SamName; }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath =>
            "PlannedTestCaseResultItem";

        public override string TableName => "RunnableTestCaseResultItems";

        public override string ShortTableName => "RTCRI";

        public string ResultNotesDescription
        {
            // The getter expands image folder placeholders, while the setter stores the given text
            // unchanged.
            get { return ExpandImageFolderPathPlaceHolders(_resultNotesDescription, true); }
            set { _resultNotesDescription = value; }
        }

        public string ResultsObtainedDescription
        {
            get { return ExpandImageFolderPathPlaceHolders(_resultsObtainedDescription, true); }
            set { _resultsObtainedDescription = value; }
        }

        public int TestResultID
        {
            get { return _testResultID; }
            // Changing the ID drops the cached result so the next TestResult read fetches the
            // matching object.
            set { _testResultID = value; _cacheForTestResult = null; }
        }

        public TestResults.TestResult TestResult
        {
            get
            {
                // The result is loaded once and then cached. Setting TestResult or TestResultID
                // clears the cache.
                return _cacheForTestResult ??
                       (_cacheForTestResult = Project.TestRunManager.GetTestResultByID(_testResultID));
            }

            set
            {
                _cacheForTestResult = null;
                // A null or empty result is stored as ID 0.
                _testResultID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        public string TestingUserSamName
        {
            get { return _testingUserSamName; }
            set { _testingUserSamName = value; }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public DateTime DateFinished
        {
            get { return _dateFinished; }
            set { _dateFinished = value; }
        }

        /// <summary>
        /// Results are cumulated by their start date, not by their finish date.
        /// </summary>
        DateTime ISimpleResultItem.CumulationRelevantDate => _dateStarted;

        PlannedTestCaseResultItem ISimpleResultItem.RealResultItem => this;

        public DateTime DateStarted
        {
            get { return _dateStarted; }
            set { _dateStarted = value; }
        }

        public PlannedTestCase PlannedTestCase
        {
            get { return Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID); }
            // Only the test case ID is set here; the variant ID keeps its old value.
            set { _plannedTestCaseID = IsNullOrEmpty(value) ? 0 : value.ID; }
        }

        public PlannedTestCaseVariant PlannedTestCaseVariant
        {
            get { return Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID); }

            set
            {
                // Setting the variant also sets the test case ID from the variant, so both IDs
                // stay matched; an empty variant clears both to 0.
                if (IsNullOrEmpty(value))
                {
                    _plannedTestCaseID = 0;
                    _plannedTestCaseVariantID = 0;
                }
                else
                {
                    _plannedTestCaseID = value.PlannedTestCaseID;
                    _plannedTestCaseVariantID = value.ID;
                }
            }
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

        #region IAttachmentAware Members

        void Attachments.IAttachmentAware.DeleteAllAttachments()
        {
            // Goes through the static AttachmentManager, while reading attachments goes through
            // the project's instance.
            BusinessObjects.Attachments.AttachmentManager.DeleteAllAttachments(this);
        }

        public Attachments.AttachmentCollection Attachments => Project.AttachmentManager.GetAttachmentsForObject(this);

        /// <summary>
        /// Inherited attachments are worked out by the test plan manager, not by the attachment
        /// manager.
        /// </summary>
        public Attachments.AttachmentCollection EffectiveInheritedAttachments =>
            Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);

        /// <summary>
        /// Attachments and attributes identify this item by its ID together with the table name,
        /// which serves as the type key.
        /// </summary>
        int Attachments.ISimpleAttachmentAware.ID => ID;
        string Attachments.ISimpleAttachmentAware.Type => TableName;


        #endregion

        #region IAttributeAware Members

        int Attributes.IAttributeAware.ID => ID;
        string Attributes.IAttributeAware.Type => TableName;

        public Attributes.Attribute GetAttribute(string attributeName, Attributes.AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        public Attributes.Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        Attributes.AttributeCollection Attributes.IAttributeAware.Attributes =>
            Project.AttributeManager.GetAttributesForObject(this);

        void Attributes.IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        Attributes.AttributeCollection Attributes.IAttributeAware.PromotedAttributes =>
            Project.AttributeManager.GetPromotedAttributesForObject(this);

        /// <summary>
        /// Returns the same promoted attributes as PromotedAttributes, with no extra search of
        /// children.
        /// </summary>
        Attributes.AttributeCollection Attributes.IAttributeAware.PromotedAttributesDeep =>
            ((Attributes.IAttributeAware)this).PromotedAttributes;

        /// <summary>
        /// Falls back to 0 when the project settings define no default attribute style for these
        /// items.
        /// </summary>
        int Attributes.IAttributeAware.AttributeStyleIDForNewAttributes
        {
            get
            {
                Attributes.AttributeStyle attributeStyle =
                    Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForPlannedTestCaseResultItems;
                if (!IsNullOrEmpty(attributeStyle))
                {
                    return attributeStyle.ID;
                }
                else
                {
                    return 0;
                }
            }
        }

        Attributes.Attribute Attributes.IAttributeAware.GetAttribute(Attributes.AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, field);
        }

        /// <summary>
        /// Attributes are inherited from the planned test case, not from the variant that is the
        /// hierarchy parent.
        /// </summary>
        Attributes.IAttributeAware Attributes.IAttributeAware.ParentAttributeAware => PlannedTestCase;

        Attributes.IAttributeAware[] Attributes.IAttributeAware.ChildAttributeAwares =>
            Details.Cast<Attributes.IAttributeAware>().ToArray();

        Attributes.AttributeCollection Attributes.IAttributeAware.CumulatedEffectiveAttributes =>
            Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

        #endregion

        #region IChangeLogProvider Members

        int ChangeLog.IChangeLogProvider.TableID => ID;

        string ChangeLog.IChangeLogProvider.TableName => TableName;

        Projects.Project ChangeLog.IChangeLogProvider.Project => Project;

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The clone is created by the test run manager and then filled by CopyFrom with
            // attribute materialization set to Leave; dynamic settings are not part of CopyFrom
            // and are copied by CopyDynamicSettingsFrom.
            var clone = Project.TestRunManager.CreateNewPlannedTestCaseResultItem();
            clone.CopyFrom(this, Attributes.AttributeMaterialization.Leave);
            return clone;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// The argument must be a PlannedTestCaseResultItem; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var plannedTestCaseResultItem = (PlannedTestCaseResultItem)obj;
            return CompareTo(plannedTestCaseResultItem);
        }

        #endregion

        #region IComparable implementation

        public int CompareTo(PlannedTestCaseResultItem other)
        {
            // Negating the ID comparison sorts newest IDs first: with IDs 5 and 9, 5.CompareTo(9)
            // is -1, negated to 1, so item 5 comes after item 9.
            return ID.CompareTo(other.ID) * -1;
        }

        #endregion

        #region Sys.IDescriptionAware Members

        public string Description
        {
            // Read through GetDescription with image paths expanded.
            get { return GetDescription(true); }

            set
            {
                _description = value;
                // The plain text copy is refreshed by this setter. Store writes the plain text
                // built from the current description.
                _plainTextDescription = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(value));
            }
        }

        /// <summary>
        /// Built from the expanded Description on each read, not from the _plainTextDescription
        /// field set in the Description setter.
        /// </summary>
        public string PlainTextDescription => GetPlainTextDescription(true);

        public string GetDescription(bool expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        public bool IsDescriptionEmpty
        {
            // Checks the raw stored HTML, so text with only tags or whitespace can count as empty.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_description);}
        }

        public string GetPlainTextDescription(bool expandImagePaths)
        {
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        #endregion

        #region Effective inherited description

        public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(true);

        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            // The test plan manager works out which description takes effect for this item,
            // passing on whether image paths are expanded.
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty =>
            SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

        #endregion

        #region Projects.IDynamicSettingsProvider Members

        /// <summary>
        /// Settings inherit from the test run reached through the planned test case, so reading
        /// this needs PlannedTestCase to resolve to an item.
        /// </summary>
        public Projects.IDynamicSettingsProvider ParentDynamicSettingsProvider =>
            PlannedTestCase.TestRun;

        public Projects.IDynamicSettingsProvider RootSettingsProvider => Project;

        public Projects.ISettingsArrayAccess DynamicSettings
        {
            get
            {
                // Created on first access, bound to this item and the project, in Global mode; the
                // User and Machine variants below follow the same pattern.
                if (ReferenceEquals(_dynamicSettings, null))
                {
                    _dynamicSettings = new Projects.PersistentDynamicSettings(Project, this, true,
                        Projects.PersistentDynamicSettings.SettingsModes.Global);
                }

                return _dynamicSettings;
            }
        }

        public Projects.ISettingsArrayAccess DynamicSettingsUser
        {
            get
            {
                if (ReferenceEquals(_dynamicSettingsUser, null))
                {
                    _dynamicSettingsUser = new Projects.PersistentDynamicSettings(Project, this, true,
                        Projects.PersistentDynamicSettings.SettingsModes.User);
                }

                return _dynamicSettingsUser;
            }
        }

        public Projects.ISettingsArrayAccess DynamicSettingsUserMachine
        {
            get
            {
                if (ReferenceEquals(_dynamicSettingsUserMachine, null))
                {
                    _dynamicSettingsUserMachine = new Projects.PersistentDynamicSettings(Project, this, true,
                        Projects.PersistentDynamicSettings.SettingsModes.Machine);
                }

                return _dynamicSettingsUserMachine;
            }
        }

        int Projects.IDynamicSettingsProvider.OwnerID => ID;
        string Projects.IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

        #endregion

        #region IHierarchy Members

        int IHierarchy.HierarchyItemID => ID;
        string IHierarchy.HierarchyItemTypeName => ShortTableName;
        /// <summary>
        /// The hierarchy parent is the variant, by its stored ID, not the planned test case.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID => _plannedTestCaseVariantID;

        IHierarchy[] IHierarchy.ChildHierarchyItems => Details.Cast<IHierarchy>().ToArray();

        IHierarchy IHierarchy.ParentHierarchyItem => PlannedTestCaseVariant;

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        /// <summary>
        /// Updates the in-memory path first, then writes only that column with a parameterized
        /// UPDATE, so other unsaved changes on this item are not written by this call.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            string newParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = newParentHierarchyIDs;
            var cmd = Project.DataQuerier;
            var cmdText = @"UPDATE [RunnableTestCaseResultItems] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID";
            var parameters = Project.DataQuerier.CreateParameterCollection(
                Project.DataQuerier.CreateParameter("@IDs", newParentHierarchyIDs),
                Project.DataQuerier.CreateParameter("@ID", ID)
            );
            // The table name passed as cache information names the cached data this write affects.
            cmd.ExecuteNonQuery(cmdText, parameters,
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "RunnableTestCaseResultItems" }));
        }

        public void SetAndStoreNewParent(IHierarchy parent, VelbeLio.AsynchronousMode asynchronousMode)
        {
            // This item cannot be moved to another parent through the hierarchy interface; the
            // call always throws NotApplicableException.
            throw new SybeNix.RuntimeBase.Code.Sys.NotApplicableException();
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion

        #region IPersistentCacheAware implementation

        int PersistentCaching.IPersistentCacheAware.ID => ID;

        string PersistentCaching.IPersistentCacheAware.Type => TableName;

        /// <summary>
        /// Every persistent cache member below hands this item to the persistent cache manager,
        /// which keys values by its ID and table name.
        /// </summary>
        PersistentCaching.PersistentCacheItemCollection PersistentCaching.IPersistentCacheAware.PersistentCacheItems =>
            Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

        void PersistentCaching.IPersistentCacheAware.ClearCache()
        {
            Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
        }

        string PersistentCaching.IPersistentCacheAware.GetCacheValueString(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);
        }

        int PersistentCaching.IPersistentCacheAware.GetCacheValueInteger(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);
        }

        long PersistentCaching.IPersistentCacheAware.GetCacheValueLong(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);
        }

        decimal PersistentCaching.IPersistentCacheAware.GetCacheValueDecimal(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
        }

        bool PersistentCaching.IPersistentCacheAware.GetCacheValueBoolean(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
        }

        System.DateTime PersistentCaching.IPersistentCacheAware.GetCacheValueDateTime(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueString(string key, string value)
        {
            Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueInteger(string key, int value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueLong(string key, long value)
        {
            Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueBoolean(string key, bool value)
        {
            Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value)
        {
            Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueDateTime(string key, System.DateTime value)
        {
            Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);
        }

        string[] PersistentCaching.IPersistentCacheAware.GetCacheValueStringArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
        }

        int[] PersistentCaching.IPersistentCacheAware.GetCacheValueIntegerArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
        {
            Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
        }

        void PersistentCaching.IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
        }

        #endregion

        #region ITestResultAware Members

        int TestResults.ITestResultAware.ParentTestResultID => _plannedTestCaseVariantID;

        TestResults.ITestResultAware TestResults.ITestResultAware.ParentTestResultAware => PlannedTestCaseVariant;

        TestResults.ITestResultAware[] TestResults.ITestResultAware.ChildTestResultAwares =>
            Details.Cast<TestResults.ITestResultAware>().ToArray();

        /// <summary>
        /// Each result item carries its own result, so cumulation ends here and the cumulated value
        /// is simply TestResult.
        /// </summary>
        bool TestResults.ITestResultAware.HasOwnTestResult => true;

        TestResults.TestResultCumulationInfo TestResults.ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResult;
        }

        TestResults.TestResultCumulationInfo TestResults.ITestResultAware.GetLiveCalculatedCumulatedTestResult(
            object userState)
        {
            return TestResult;
        }

        /// <summary>
        /// No cumulated value is kept by this class, so invalidating and setting it do nothing; the
        /// getters always read TestResult.
        /// </summary>
        void TestResults.ITestResultAware.InvalidateCachedCumulatedTestResult()
        {
        }

        void TestResults.ITestResultAware.SetCachedCumulatedTestResult(
            TestResults.TestResultCumulationInfo value)
        {
        }

        TestResults.TestResultCumulationInfo TestResults.ITestResultAware.GetCachedCumulatedTestResult()
        {
            return TestResult;
        }

        #endregion

        public bool IsRelevantForParent => true;

        /// <summary>
        /// Runs a before-load dependency check, fills the fields from the row, then runs the
        /// after-load check with the context returned by the first check, so both checks see one
        /// operation.
        /// </summary>
        public override void Load(System.Data.DataRow row)
        {
            var depInfoOriginal = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.BeforeLoad,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            var dependencyCheckContextOriginal = Project.DependencyManager.CheckDependencies(depInfoOriginal,
                Dependency.DependencyCheckContext.Empty);

            base.Load(row);

            // The ID columns keep the Runnable prefix, so planned test case fields map to
            // RunnableTestCase columns.
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _plannedTestCaseVariantID,
                row["RunnableTestCaseVariantID"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _dateStarted, row["DateStarted"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _dateFinished, row["DateFinished"]);
            // Duration is held in whole minutes in the DurationMinutes column, read back in
            // minutes mode.
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _duration, row["DurationMinutes"],
                Ralvenor.VoyagerLibrary.Data.TimeSpanMode.Minutes);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _testingUserSamName, row["TestingUserSamName"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _testResultID, row["TestResultID"]);
            // A new test result ID may have been read, so any earlier cached result is dropped.
            _cacheForTestResult = null;
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _description, row["Description"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _resultsObtainedDescription,
                row["ResultsObtainedDescription"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _resultNotesDescription, row["ResultNotesDescription"]);
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            // Marks the loaded test result as the baseline that Store compares against.
            _initialTestResultID = _testResultID;

            var depInfoFinal = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.AfterLoad,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            Project.DependencyManager.CheckDependencies(depInfoFinal, dependencyCheckContextOriginal);
        }

        /// <summary>
        /// Writes every persisted field into the given row; it does not save the row, which is done
        /// by the parameterless Store.
        /// </summary>
        protected internal override void Store(System.Data.DataRow row)
        {
            base.Store(row);

            row["RunnableTestCaseID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_plannedTestCaseID);
            // An ID of 0 means none for the variant and the test result, and these two columns are
            // written with the ReplaceWithDBNull0 behaviour.
            row["RunnableTestCaseVariantID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_plannedTestCaseVariantID,
                Ralvenor.VoyagerLibrary.Data.NullBehaviour.ReplaceWithDBNull0);
            row["DateStarted"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_dateStarted);
            row["DateFinished"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_dateFinished);
            // Partial minutes are rounded up before storing, so a duration of 90 seconds is
            // written as 2 and later loads as 2 minutes.
            row["DurationMinutes"] =
                Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(RoundMinutes(_duration));
            row["TestingUserSamName"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_testingUserSamName);
            row["TestResultID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_testResultID,
                Ralvenor.VoyagerLibrary.Data.NullBehaviour.ReplaceWithDBNull0);
            row["Description"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_description);
            row["ResultsObtainedDescription"] =
                Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_resultsObtainedDescription);
            row["ResultNotesDescription"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_resultNotesDescription);
            row["ParentHierarchyIDs"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_parentHierarchyIDs,
                Ralvenor.VoyagerLibrary.Data.NullBehaviour.ReplaceWithDBNull);
            // The plain text column is rebuilt from the raw description on every store: tags are
            // stripped and HTML entities cleaned.
            row["PlainTextDescription"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(
                SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(_description)));
        }

        /// <summary>
        /// Rounds up toward positive infinity: 1.5 minutes gives 2, 0 gives 0, and -1.5 gives -1.
        /// </summary>
        private static int RoundMinutes(TimeSpan duration)
        {
            return (int)Math.Ceiling(duration.TotalMinutes);
        }

        /// <summary>
        /// Saves the item in a fixed order: before-store check, row write under a change-log guard,
        /// base store, settings flush, then the after-store check with the context from the first
        /// check.
        /// </summary>
        public override void Store()
        {
            var depInfoInitial = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.BeforeStore,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            var dependencyCheckContextInitial = Project.DependencyManager.CheckDependencies(depInfoInitial,
                Dependency.DependencyCheckContext.Empty);

            // The row write sits inside a create-or-update change-log guard, disposed once the
            // updater has finished.
            using (var logItemGuard = new ChangeLog.ChangeLogItemGuard(this, ChangeLog.ChangeLogOperationType.CreateOrUpdate))
            {
                using (var updater = Project.DataQuerier.CreateUpdater())
                {
                    // Selects the row by this item's ID; the ID is an integer, formatted straight
                    // into the SQL text.
                    updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "RunnableTestCaseResultItems" }),
                            string.Format(@"SELECT * 
						FROM [RunnableTestCaseResultItems] 
						WHERE [ID]={0}",
                                ID), Project.DataQuerier.CreateParameterCollection());

                    // Gets the selected row, or adds a new one when none exists, before the fields
                    // are written into it.
                    System.Data.DataRow row = updater.CheckGetOrAddNewRow();
                    Store(row);
                    // _id is passed by reference so the updater can set it, for example to the ID
                    // of a newly added row.
                    updater.Update(ref _id, "RunnableTestCaseResultItems");
                }
            }

            base.Store();

            // Store Settings
            ((Projects.PersistentDynamicSettings)DynamicSettings).Flush();
            ((Projects.PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((Projects.PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            var depInfoFinal = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.AfterStore,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            // The after-store check is forced only when the test result changed since the last
            // load or store; the baseline is then moved to the stored value.
            dependencyCheckContextInitial.Force = _initialTestResultID != _testResultID;
            Project.DependencyManager.CheckDependencies(depInfoFinal, dependencyCheckContextInitial);
            _initialTestResultID = _testResultID;
        }

        /// <summary>
        /// Deletes in a fixed order: before-delete check, each detail item, this row and base data
        /// under a delete change-log guard, then the after-delete check with the context from the
        /// first check.
        /// </summary>
        public override void Delete()
        {
            var depInfoInitial = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.BeforeDelete,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            var dependencyCheckContextInitial = Project.DependencyManager.CheckDependencies(depInfoInitial,
                Dependency.DependencyCheckContext.Empty);

            // Detail items go first, so none is left pointing at a deleted result item.
            Details.ForEach(d => d.Delete());
            using (new ChangeLog.ChangeLogItemGuard(this, ChangeLog.ChangeLogOperationType.Delete))
            {
                Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [RunnableTestCaseResultItems] WHERE [ID]={0}", ID),
                    new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "RunnableTestCaseResultItems" }));
                base.Delete();
            }

            var depInfoFinal = new Dependency.DependencyCheckInformation
            {
                Item = this,
                CheckMode = Dependency.DependencyCheckMode.AfterDelete,
                OperationMode = Dependency.DependencyOperationMode.FullObject,
            };
            Project.DependencyManager.CheckDependencies(depInfoFinal, dependencyCheckContextInitial);
        }

        public override void Reload()
        {
            // An empty item has no stored row, so nothing is reloaded; otherwise the row fetched
            // by ID goes through Load with its dependency checks.
            if (!IsEmpty)
            {
                Load(Project.TestRunManager.GetPlannedTestCaseResultItemByIDCore(ID));
            }
        }

        public override void CopyFrom(DBObjectBase item, Attributes.AttributeMaterialization attributeMaterialization)
        {
            // The argument must be a PlannedTestCaseResultItem, as it is cast after the base copy.
            base.CopyFrom(item, attributeMaterialization);

            var plannedTestCaseResultItem = (PlannedTestCaseResultItem)item;
            // Private fields are copied directly, skipping the setters, so the ID pairs, user name
            // and raw descriptions are taken exactly as stored in the source.
            _plannedTestCaseID = plannedTestCaseResultItem._plannedTestCaseID;
            _plannedTestCaseVariantID = plannedTestCaseResultItem._plannedTestCaseVariantID;
            _dateStarted = plannedTestCaseResultItem._dateStarted;
            _dateFinished = plannedTestCaseResultItem._dateFinished;
            _duration = plannedTestCaseResultItem._duration;
            _testingUserSamName = plannedTestCaseResultItem._testingUserSamName;
            _testResultID = plannedTestCaseResultItem._testResultID;
            // The baseline test result is copied too, so a later Store compares against the
            // source's last loaded or stored result.
            _initialTestResultID = plannedTestCaseResultItem._initialTestResultID;
            _description = plannedTestCaseResultItem._description;
            _resultsObtainedDescription = plannedTestCaseResultItem._resultsObtainedDescription;
            _resultNotesDescription = plannedTestCaseResultItem._resultNotesDescription;
            _parentHierarchyIDs = plannedTestCaseResultItem._parentHierarchyIDs;
        }

        /// <summary>
        /// Gets the description excerpt of the specified length.
        /// </summary>
        /// <param name="maxChars">The maximum amount of chars to appear in the excerpt.</param>
        /// <returns>The excerpt, which is only as long as specified.</returns>
        public string GetDescriptionExcerpt(int maxChars)
        {
            // Works on the raw description, without expanding image placeholders, and replaces
            // line breaks in the excerpt.
            return this._description.GetHtmlExcerpt(maxChars, BusinessObjects.Sys.HtmlExcerptOptions.ReplaceLineBreaks);
        }

        /// <summary>
        /// Replaces the first item's three settings objects with clones of the second item's, each
        /// rebound to the first item and its project; reading the source getters creates any of its
        /// settings not yet made.
        /// </summary>
        public static void CopyDynamicSettingsFrom(PlannedTestCaseResultItem plannedTestCaseResultItem, PlannedTestCaseResultItem other)
        {
            plannedTestCaseResultItem._dynamicSettings = ((Projects.PersistentDynamicSettings)other.DynamicSettings).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
            plannedTestCaseResultItem._dynamicSettingsUser = ((Projects.PersistentDynamicSettings)other.DynamicSettingsUser).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
            plannedTestCaseResultItem._dynamicSettingsUserMachine = ((Projects.PersistentDynamicSettings)other.DynamicSettingsUserMachine).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
        }

        #region Test case references

        /// <summary>
        /// Returns 0 when the planned test case ID resolves to no item, for example when it is 0.
        /// </summary>
        public int TestCaseID
        {
            get
            {
                PlannedTestCase item = PlannedTestCase;
                if (ReferenceEquals(item, null)) return 0;
                return item.TestCaseID;
            }
        }

        /// <summary>
        /// Returns 0 when the variant ID resolves to no item; otherwise the variant supplies its
        /// own test case variant ID.
        /// </summary>
        public int TestCaseVariantID
        {
            get
            {
                PlannedTestCaseVariant item = PlannedTestCaseVariant;
                if (ReferenceEquals(item, null)) return 0;
                return item.TestCaseVariantID;
            }
        }

        #endregion
    }
}
