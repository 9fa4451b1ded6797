using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.AttachmentReferences;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.SelectionStorage;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Constants;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.VisualPath;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments
{
    /// <summary>
    /// Implementation of business object "TestEnvironment".
    /// Layer: Business Logic Layer (BLL)
    /// </summary>
    public class TestEnvironment : DBObjectBase,
        IComparable<TestEnvironment>,
        IComparable,
        ITestResultAware,
        IHierarchy,
        IPersistentCacheAware,
        IDescriptionAware,
        ITitle,
        IDynamicSettingsProvider,
        IOrderPosition,
        IVisualPathProvider,
        ISimpleAttachmentAware,
        IReportingResultContainerAware,
        IPlannedTestCaseVariantsDeepProvider,
        IAttributeAware
    {

        #region general members

        /// <summary>
        /// Returns the vaid parent permittable object for the actual object. This must be overriden / implemented
        /// in all derived classes.
        /// </summary>
        public override IPermittableObject ParentPermittableObject
        {
            // Permissions are inherited from the owning test plan.
            get { return TestPlan; }
        }
        #endregion

        #region data fields

        private string _description;
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        private string _name;
        private int _orderPosition;
        private string _parentHierarchyIDs;
        private int _testPlanID;
        #endregion

        #region references



        /// <summary>
        /// Gets or sets the business object which refers to.
        /// </summary>
        public TestPlan TestPlan
        {
            // The test plan is looked up by ID on every access and is never cached. If no plan has
            // that ID, callers must cope with the result of that lookup.
            get { return Project.TestPlanManager.GetTestPlanByID(_testPlanID); }
            // Assigning null stores ID 0, which the hierarchy and test result parent IDs then
            // report.
            set { _testPlanID = (value == null) ? 0 : value.ID; }
        }
        #endregion

        #region properties

        /// <summary>
        /// Returns the table name which this object represents.
        /// Legacy tables must have a dot (.) at the end.
        /// </summary>
        public override string TableName
        {
            get { return "TestEnvironments"; }
        }

        /// <summary>
        /// Returns the short table name which this object represents.
        /// Legacy tables must have a dot (.) at the end.
        /// </summary>
        public override string ShortTableName
        {
            get { return "TE"; }
        }

        /// <summary>
        /// Gets or sets the name of the business object.
        /// </summary>
        public string Name
        {
            get
            {
                // An empty or null stored name is shown as the standard name. The field itself
                // stays empty, so Store writes back the empty value and not the standard name.
                return (string.IsNullOrEmpty(_name)) ? StandardName : _name;
            }

            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Returns a collection of all test runs which refer to this object.
        /// </summary>
        public TestRunCollection TestRuns
        {
            get
            {
                return Project.TestRunManager.GetAllTestRuns(this);
            }
        }
        #endregion

        #region IAttachmentContainerAware Members

        /// <summary>
        /// Gets the html editor inline images folder path relative to the project's storage folder.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                return "TestEnvironment";
            }
        }

        #endregion

        #region static properties
        /// <summary>
        /// Returns the user readable object type of the business object.
        /// </summary>
        public override string UserReadableObjectType
        {
            get
            {
                return Resources.SR_TestEnvironment_UserReadableObjectType_Environment;
            }
        }
        /// <summary>
        /// returns the standard test environment name.
        /// </summary>
        public static string StandardName
        {
            get
            {
                return Resources.SR_TestEnvironment_StandardName_Standard;
            }
        }
        /// <summary>
        /// Default marker - used to mark test environments as default ones.
        /// </summary>
        private static char defaultMarker
        {
            get
            {
                return '*';
            }
        }
        #endregion

        #region IAttributeAware Members

        /// <summary>
        /// Returns an attribute with a certain attribute style field, if any.
        /// If none, null is returned.
        /// </summary>
        /// <param name="field">Attribute style field.</param>
        /// <returns>Attribute or null.</returns>
        public Attribute GetAttribute(AttributeStyleField field)
        {
            throw new NotApplicableException();
        }

        /// <summary>
        /// Returns a text attribute only and only with a certain attribute style field,
        /// if any. If none, null is returned.
        /// </summary>
        /// <param name="field">Attribute style field.</param>
        /// <returns>Attribute or null.</returns>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            throw new NotApplicableException();
        }

        /// <summary>
        /// Returns the attribute with the specified attribute name.
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="inheritedToo"></param>
        /// <returns></returns>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            throw new NotApplicableException();
        }

        /// <summary>
        /// Returns all (local) attributes of the TestEnvironment.
        /// </summary>
        public AttributeCollection Attributes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a collection of all promoted attributes.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObject(this);
            }
        }

        /// <summary>
        /// Gets a collection of all promoted attributes from this and all parent containers.
        /// </summary>
        public AttributeCollection PromotedAttributesDeep
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
            }
        }

        /// <summary>
        /// Gets a collection of all cumulated effective attributes.
        /// </summary>
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get
            {
                return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
            }
        }

        /// <summary>
        /// Gets the parent test plan, or the project if there is no test plan.
        /// </summary>
        public IAttributeAware ParentAttributeAware
        {
            get
            {
                // When the test plan lookup gives an empty result, attribute inheritance falls
                // back to the project.
                var parentEnvironment = TestPlan;
                if (!IsNullOrEmpty(parentEnvironment))
                    return parentEnvironment;

                return Project;
            }
        }

        /// <summary>
        /// Gets an array of child attribute awares, directly child on level below.
        /// </summary>
        public IAttributeAware[] ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> attributeAwares = new List<IAttributeAware>();

                // Only test runs are children. Environments have no nested environments.
                attributeAwares.AddRange(TestRuns.ToArray());

                return attributeAwares.ToArray();
            }
        }

        /// <summary>
        /// Gets the default attribute style's id for new attributes.
        /// </summary>
        public int AttributeStyleIDForNewAttributes
        {
            get
            {
                // Zero means that no default attribute style for test containers is set.
                var attributeStyle = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestContainers;
                if (!IsNullOrEmpty(attributeStyle))
                    return attributeStyle.ID;

                return 0;
            }
        }

        /// <summary>
        /// Deletes all attributes. Not applicable for test environments.
        /// </summary>
        public void DeleteAllAttributes()
        {
            throw new NotApplicableException();
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares the order position of the actual object with another object.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns>Integer value.</returns>
        public int CompareTo(object obj)
        {
            // Any object that is not an environment compares as equal, except a test run. An
            // environment always sorts after a test run.
            TestEnvironment other = obj as TestEnvironment;

            if (other == null)
            {
                if (obj is TestRun)
                    return 1;

                return 0;
            }

            return CompareTo(other);
        }


        #endregion

        #region IComparable<TestEnvironment> Members

        /// <summary>
        /// Compares the order position of the actual object with another object.
        /// </summary>
        /// <param name="other">Other object.</param>
        /// <returns>Integer value.</returns>
        public int CompareTo(TestEnvironment other)
        {
            int result;

            // Environments sort by order position first and by name only when positions are equal.
            // For example, positions 1 and 2 sort by number, while two at position 3 sort as
            // "beta" before "Gamma", because case is ignored. The raw name field is compared, so
            // an unnamed environment is not compared under its standard name.
            if (_orderPosition == other._orderPosition)
                result = String.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
            else
                result = _orderPosition.CompareTo(other._orderPosition);

            return result;
        }

        #endregion

        #region IDescriptionAware Members
        /// <summary>
        /// The description as a plaintext value.
        /// </summary>
        public string PlainTextDescription
        {
            get
            {
                return GetPlainTextDescription(true);
            }
        }

        /// <summary>
        /// Gets the description with the optional image path being expanded or not.
        /// </summary>
        /// <param name="expandImagePaths">Expand or not.</param>
        /// <returns>Description.</returns>
        public string GetDescription(bool expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Returns a boolean value which indicates whether the description is an empty one.
        /// </summary>
        public bool IsDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(_description);
            }
        }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description
        {
            get
            {
                return GetDescription(true);
            }
            set
            {
                _description = value;
            }
        }
        /// <summary>
        /// The description without the (optional) html tags.
        /// </summary>
        /// <param name="expandImagePaths">True to expand the image paths.
        /// False to return the description as is - including optional image folder placeholders.</param>
        /// <returns></returns>
        public string GetPlainTextDescription(bool expandImagePaths)
        {
            return (SybeNixHtmlHelper.CleanupHtmlEntities(
                    SybeNixHtmlHelper.StripHtmlTags(GetDescription(expandImagePaths))));
        }

        /// <summary>
        /// Effective inherited description.
        /// </summary>
        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(true);
            }
        }

        /// <summary>
        /// Returns the effective inherited description, either the own one
        /// or the one of the parents, if own one is empty.
        /// </summary>
        /// <param name="expandImagePaths">expand or not</param>
        /// <returns>Effective inherited description.</returns>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Returns a boolean value which indicates whether the effective inherited description
        /// is an empty one.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
            }
        }

        #endregion

        #region dynamic settings members
        /// <summary>
        /// Gets the parent's dynamic settings provider.
        /// </summary>
        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                return TestPlan;
            }
        }

        /// <summary>
        /// Gets the dynamic settings provider which is 
        /// in charge (=responsible / root) for all dynamic settings.
        /// Typically this is the project!
        /// </summary>
        public IDynamicSettingsProvider RootSettingsProvider
        {
            get
            {
                return Project;
            }
        }

        /// <summary>
        /// Dynamic settings for global values.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                // Each settings object is created on first access and then reused, so values set
                // before Store are the ones flushed by Store.
                return _dynamicSettings ??
                    (_dynamicSettings = new PersistentDynamicSettings(Project, this, true,
                        PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        /// <summary>
        /// Dynamic settings for user specific values.
        /// </summary>
        public ISettingsArrayAccess DynamicSettingsUser
        {
            get
            {
                return _dynamicSettingsUser ??
                    (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true,
                        PersistentDynamicSettings.SettingsModes.User));
            }
        }

        /// <summary>
        /// Dynamic settings for user and machine specific values.
        /// </summary>
        public ISettingsArrayAccess DynamicSettingsUserMachine
        {
            get
            {
                return _dynamicSettingsUserMachine ??
                    (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true,
                        PersistentDynamicSettings.SettingsModes.Machine));
            }
        }

        #endregion

        #region IDynamicSettingsProvider Members

        int IDynamicSettingsProvider.OwnerID
        {
            get { return ID; }
        }

        string IDynamicSettingsProvider.OwnerTypeName
        {
            get { return GetType().Name; }
        }

        #endregion

        #region IHierarchy members

        #region properties

        /// <summary>
        /// Returns the id of the hierarchy item.
        /// </summary>
        int IHierarchy.HierarchyItemID
        {
            get { return ID; }
        }

        /// <summary>
        /// Returns type name of the hierarchy item.
        /// </summary>
        string IHierarchy.HierarchyItemTypeName
        {
            get { return ShortTableName; }
        }

        /// <summary>
        /// Returns the id of the parent hierarchy item.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID
        {
            get { return _testPlanID; }
        }

        /// <summary>
        /// Gets an array of child hierarchy items, which are children directly on the level below.
        /// If there are no children, it returns and array of length zero.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                List<IHierarchy> hierarchyItems = new List<IHierarchy>();

                hierarchyItems.AddRange(TestRuns.ToArray());

                return hierarchyItems.ToArray();
            }
        }

        /// <summary>
        /// Gets the hierarchy parent of the current item. It returns null in case of no one is found.
        /// </summary>
        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get { return TestPlan; }
        }

        /// <summary>
        /// Gets the parent hierarchy ids in a neat format for searching, e.g. comparting.
        /// </summary>
        string IHierarchy.ParentHierarchyIDs
        {
            get { return _parentHierarchyIDs; }
        }
        #endregion

        #region functions

        /// <summary>
        /// Recalculates and caches the parent hierarchy ids only for this one.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);

            _parentHierarchyIDs = parentHierarchyIDs;

            // The recalculated IDs are cached in the field and written straight to the row,
            // without a full Store. The "TestEnvironments" cache information marks the cached data
            // for this table as affected.
            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestEnvironments] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", parentHierarchyIDs),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                    new DataCacheInformation("TestEnvironments"));
        }

        /// <summary>
        /// Sets a new parent hierarchy item and stores it to the database.
        /// Do not use this method to load an object of this type from the database (in this case, use Load() methods).
        /// This method should be implemented accordingly to be asynchronous parallelizable as well.
        /// </summary>
        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            throw new NotApplicableException();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the root type of the hierarchy item.
        /// </summary>
        HierarchyRootType IHierarchy.RootType
        {
            get { return HierarchyRootType.TestPlanSection; }
        }

        #endregion

        #endregion

        #region IOrderPosition Members

        int IOrderPosition.OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }
        /// <summary>
        /// Writes the order position to the database.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            // Only the order position column is written. Both numbers are formatted with the
            // invariant culture so the SQL stays valid in any locale.
            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestEnvironments] SET [OrderPosition]="+_orderPosition.ToString(CultureInfo.InvariantCulture)
                + " WHERE [ID]=" + ID.ToString(CultureInfo.InvariantCulture), new DataCacheInformation("TestEnvironments"));
        }

        #endregion

        #region IPersistentCacheAware Members

        /// <summary>
        /// Gets the aware object's id.
        /// </summary>
        int IPersistentCacheAware.ID
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Gets the aware object's type name.
        /// </summary>
        string IPersistentCacheAware.Type
        {
            get
            {
                return TableName;
            }
        }

        /// <summary>
        /// Gets access to the persistent cache items.
        /// </summary>
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
        {
            get
            {
                return Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);
            }
        }

        /// <summary>
        /// Clears all cache items.
        /// </summary>
        void IPersistentCacheAware.ClearCache()
        {
            Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
        }

        /// <summary>
        /// Returns a cache value of type string.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        string IPersistentCacheAware.GetCacheValueString(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type integer.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        int IPersistentCacheAware.GetCacheValueInteger(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type long.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        long IPersistentCacheAware.GetCacheValueLong(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type decimal.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        decimal IPersistentCacheAware.GetCacheValueDecimal(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type bool.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        bool IPersistentCacheAware.GetCacheValueBoolean(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type DateTime.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        DateTime IPersistentCacheAware.GetCacheValueDateTime(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);
        }

        /// <summary>
        /// Sets a cache value of type string.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueString(string key, string value)
        {
            Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type integer.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueInteger(string key, int value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type long.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueLong(string key, long value)
        {
            Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type bool.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueBoolean(string key, bool value)
        {
            Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type decimal.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value)
        {
            Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type DateTime.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueDateTime(string key, DateTime value)
        {
            Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);
        }

        /// <summary>
        /// Returns a cache value of type string array.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        string[] IPersistentCacheAware.GetCacheValueStringArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
        }

        /// <summary>
        /// Returns a cache value of type integer array.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <returns>The value.</returns>
        int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
        }

        /// <summary>
        /// Sets a cache value of type string array.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
        {
            Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
        }

        /// <summary>
        /// Sets a cache value of type integer array.
        /// </summary>
        /// <param name="key">The key for the cache item.</param>
        /// <param name="value">The value to store.</param>
        void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
        }

        #endregion

        #region IPlannedTestCaseVariantsDeepProvider Members
        /// <summary>
        /// Returns all planned test case variants within a container (=parent).
        /// </summary>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseVariantCollection plannedTestCaseVariantCollection = new PlannedTestCaseVariantCollection();

            // When cumulation settings are ignored, every run of this environment is used.
            // Otherwise only the runs chosen by GetLatestTestRunsIntelligent count, so the two
            // modes can yield different collections.
            TestRunCollection testRuns =
                      (itemGetInformation.IgnoreTestRunCumulationSettings) ?
                      this.GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache) :
                      Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            foreach (TestRun testRun in testRuns)
            {
                // A cancellation check runs before each run is processed, so a long rollup can
                // stop between runs.
                CancelHelper.CheckThrowCancel(itemGetInformation.Cancelable, null);

                plannedTestCaseVariantCollection.AddRange(
                    testRun.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
            }

            return plannedTestCaseVariantCollection;
        }
        #endregion

        #region IReportingResultContainerAware Members

        /// <summary>
        /// Gets the planned test case results (cumulated) for the container.
        /// </summary>
        /// <param name="itemGetInformation">Item gather information.</param>
        /// <param name="addNotTestedOnesToo">True to add planned test case results which have not been tested yet.
        /// False to not add them to the collection.</param>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(
            ItemGetInformation itemGetInformation, bool addNotTestedOnesToo)
        {
            return new TestResultItemController(Project).GetAllPlannedTestCaseVariantResultItemsDeepFlat(
                this, itemGetInformation, addNotTestedOnesToo);
        }

        /// <summary>
        /// Gets the name of the project to which this container belongs.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return Project.Name;
            }
        }

        /// <summary>
        /// Gets the id of the uderlying element (test unit, test case...).
        /// </summary>
        public int ElementID
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Gets the name of the underlying element (test unit, test case...), can be null.
        /// </summary>
        public string ElementName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Gets the name of the cumulated test result, deep-cumulated from below the tree.
        /// It could be null if no sub-object has been assigned to a test result.
        /// </summary>
        public string CumulatedResultName
        {
            get
            {
                // Null is returned when no sub-object carries a result, for example when the
                // environment has no counted runs.
                TestResultCumulationInfo result = ((ITestResultAware)this).GetCumulatedTestResult(null);
                return
                    (TestResultCumulationInfoHelper.IsNullOrEmpty(result))
                        ? null
                        : result.TestResult.Name
                ;
            }
        }

        /// <summary>
        /// Gets the effective inherited attachments.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get
            {
                return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);
            }
        }

        /// <summary>
        /// Gets the aware type name.
        /// </summary>
        public string Type
        {
            get
            {
                return TableName;
            }
        }

        #endregion

        #region ITestResultAware Members
        /// <summary>
        /// Gets the parent test result id.
        /// </summary>
        int ITestResultAware.ParentTestResultID
        {
            get
            {
                return _testPlanID;
            }
        }
        /// <summary>
        /// Gets the parent test result aware.
        /// </summary>
        ITestResultAware ITestResultAware.ParentTestResultAware
        {
            get
            {
                return TestPlan;
            }
        }

        /// <summary>
        /// Gets the child test result awares.
        /// </summary>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                // Cumulated results come only from the runs that GetLatestTestRunsIntelligent
                // selects, not from every run of the environment.
                var testRunColl = Project.TestRunManager.GetLatestTestRunsIntelligent(this);

                return testRunColl.Cast<ITestResultAware>().ToArray();
            }
        }

        /// <summary>
        /// Gets a boolean value which indicates whether the object has a test result of its own.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult
        {
            get
            {
                // An environment never has its own test result. Its result is always a rollup of
                // its child runs.
                return false;
            }
        }

        /// <summary>
        /// Gets the cumulated test result for the current object.
        /// </summary>
        /// <param name="userState"></param>
        /// <returns>Cumulated test result.</returns>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        /// <summary>
        /// Gets the cumulated test result without making use of the cache, but calculates
        /// the cumulated test result live.
        /// </summary>
        /// <param name="userState"></param>
        /// <returns>Cumulated test result.</returns>
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            var testRunColl=
                Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            return testRunColl.GetLiveCalculatedCumulatedTestResult();
        }

        /// <summary>
        /// Invalidates the cached value for the existing cumulated test result.
        /// </summary>
        public void InvalidateCachedCumulatedTestResult()
        {
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        /// <summary>
        /// Sets the cached value for the existing cumulated test result.
        /// </summary>
        /// <param name="value">Test result cumulation info.</param>
        public void SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        /// <summary>
        /// Gets the cached cumulated test result.
        /// It does not cache or invalidate the test result.
        /// </summary>
        /// <returns>Cumulated test result from cache.</returns>
        public TestResultCumulationInfo GetCachedCumulatedTestResult()
        {
            return TestResultController.GetCachedCumulatedTestResult(this);
        }
        #endregion

        #region IRelevantForParent Members

        /// <summary>
        /// Gets a boolean value which indicates whether the object is relevant to be used for the parent
        /// or whether it is relevant to hide it in that case.
        /// </summary>
        public bool IsRelevantForParent
        {
            get
            {
                // When disabling environments is switched off, every environment counts for its
                // parent. Otherwise only environments allowed in their test plan count.
                return !Project.Settings.AllowDisablingTestEnvironments ||
                    AllowedTestEnvironmentHelper.IsAllowedEnvironment(this, TestPlan);
            }
        }

        #endregion

        #region ITitle Members
        /// <summary>
        /// Gets or sets the title property. This is needed in many situations,
        /// e.g. when entities have to be renamed (project, tasks, test phases, test units, test cases...).
        /// </summary>
        public string Title
        {
            get { return Name; }
            set { Name = value; }
        }
        /// <summary>
        /// Gets the title. It looks like this: [Name-Of-Element] (if fully specified)
        /// or [Primary-Name-Of-Element] [Alternate-Name-Of-Element]
        /// </summary>
        /// <returns>Title.</returns>
        public string TitleIntelligent
        {
            get { return Name; }
        }

        #endregion

        #region IVisualPathProvider

        /// <summary>
        /// Gets the full, visual path but only for the item itself (not including til parent).
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                var testPlan = TestPlan;
                // Without a test plan, both the plan path and the separator are empty, and Trim
                // removes the leftover spaces, so the result is just the name. For example, "Plan
                // A" with a separator gives "Plan A <separator> Name".
                return
                    string.Format("{0} {1} {2}", (testPlan == null) ? string.Empty : testPlan.FullVisualPath,
                        (testPlan == null) ? string.Empty : TestUnit.VisualPathSeparator, Name).Trim();
            }
        }

        /// <summary>
        /// Gets the full, visual path but only for the parent (not including the item itself).
        /// </summary>
        public string FullVisualParentPath
        {
            get
            {
                var testPlan = TestPlan;
                return (testPlan == null) ? string.Empty :
                    testPlan.FullVisualPath;
            }
        }

        /// <summary>
        /// Gets the full ordered visual path (including the number path) of the item.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                var testPlan = TestPlan;
                // The same rule applies as for FullVisualPath, but the numbered path of the test
                // plan is used.
                return
                    string.Format("{0} {1} {2}", (testPlan == null) ? string.Empty : testPlan.NumberedFullVisualPath,
                        (testPlan == null) ? string.Empty : TestUnit.VisualPathSeparator, Name).Trim();
            }
        }

        #endregion
        #region PropertyGrid

        /// <summary>
        /// Adds the object specific informations to the property grid.
        /// </summary>
        /// <param name="grid"></param>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            grid[Resources.SR_AddToPropertyGrid_TestPlanID] = _testPlanID;
        }

        #endregion

        #region Load/Store/Delete

        /// <summary>
        /// Loads the business object from the delivered data row.
        /// </summary>
        /// <param name="row">Data row from the persistent layer.</param>
        public override void Load(DataRow row)
        {
            // Runs the BeforeLoad dependency check first and keeps its context, so the AfterLoad
            // check at the end receives the state gathered before any field was overwritten.
            DependencyCheckContext dependencyCheckContext =
                Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject
                }, DependencyCheckContext.Empty);

            // The base class reads the common columns, such as the ID, before the
            // environment-specific columns below are read.
            base.Load(row);

            DBHelper.ReadField(out _testPlanID, row["TestPlanID"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            // The AfterLoad check runs only after every field is populated, so dependent objects
            // see the fully loaded environment.
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterLoad,
                    OperationMode = DependencyOperationMode.FullObject
                }, dependencyCheckContext);
        }
        /// <summary>
        /// Stores the business object to the delivered data row.
        /// </summary>
        /// <param name="row">Data row from the persistent layer.</param>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            row["TestPlanID"] = DBHelper.WriteField(_testPlanID);
            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            // Only ParentHierarchyIDs is written as DBNull when null. The other fields use the
            // default null handling of WriteField.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBNullIfIsNull);
        }
        /// <summary>
        /// Returns all planned test cases within a container (=parent).
        /// </summary>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseCollection plannedTestCaseCollection = new PlannedTestCaseCollection();

            TestRunCollection testRuns =
                (itemGetInformation.IgnoreTestRunCumulationSettings) ?
                    this.GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache) :
                    Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            // The same run selection rule as in GetAllPlannedTestCaseVariantsDeepFlat applies, but
            // there is no cancellation check between runs.
            foreach (TestRun testRun in testRuns)
                plannedTestCaseCollection.AddRange(TestRunManager.GetAllPlannedTestCasesDeepFlat(testRun));

            return plannedTestCaseCollection;
        }

        /// <summary>
        /// Returns all planned test units within a container (=parent).
        /// </summary>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestUnitCollection plannedTestUnitCollection = new PlannedTestUnitCollection();

            TestRunCollection testRuns =
                (itemGetInformation.IgnoreTestRunCumulationSettings) ?
                    this.GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache) :
                    Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            foreach (TestRun testRun in testRuns)
                plannedTestUnitCollection.AddRange(TestRunManager.GetAllPlannedTestUnitsDeepFlat(testRun));

            return plannedTestUnitCollection;
        }
        /// <summary>
        /// Returns all test runs within a container (=parent).
        /// </summary>
        public TestRunCollection GetAllTestRunsDeepFlat(AdHocBusinessLogicCache adHocCache)
        {
            // The ad hoc cache argument is not used. All runs are read through the test run
            // manager.
            return Project.TestRunManager.GetAllTestRuns(this);
        }

        /// <summary>
        /// Stores the business object to the data source.
        /// </summary>
        public override void Store()
        {
            // The BeforeStore context is passed to the AfterStore check at the end, which pairs
            // the two checks of this store operation.
            DependencyCheckContext dependencyCheckContext =
                Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeStore,
                    OperationMode = DependencyOperationMode.FullObject
                }, DependencyCheckContext.Empty);

            // The updater selects the existing row by ID. If none exists, CheckGetOrAddNewRow adds
            // one, so the same path handles both insert and update.
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("TestEnvironments"),
                    "SELECT * FROM [TestEnvironments] WHERE [ID]=" + ID.ToString(CultureInfo.InvariantCulture),
                    Project.DataQuerier.CreateParameterCollection());

                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // Update receives the ID field by reference, so a newly inserted row can hand its
                // database ID back to this object.
                updater.Update(ref _id, "TestEnvironments");
            }

            // The dynamic settings are flushed only after the row is written. Their owner is
            // identified by this object's ID, which a new object gets only during the update
            // above.
            base.Store();

            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterStore,
                    OperationMode = DependencyOperationMode.FullObject
                }, dependencyCheckContext);
        }

        /// <summary>
        /// Deletes the business object from the data source.
        /// </summary>
        public override void Delete()
        {
            // The BeforeDelete check runs while the row still exists, and its context is handed to
            // the AfterDelete check once the row is gone.
            DependencyCheckContext dependencyCheckContext =
                Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeDelete,
                    OperationMode = DependencyOperationMode.FullObject
                }, DependencyCheckContext.Empty);

            // Only the environment row is removed here. The ID is formatted with the invariant
            // culture, so the SQL text never depends on the current culture.
            Project.DataQuerier.ExecuteNonQuery("DELETE FROM [TestEnvironments] WHERE [ID]=" + ID.ToString(CultureInfo.InvariantCulture),
                new DataCacheInformation("TestEnvironments"));

            base.Delete();

            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterDelete,
                    OperationMode = DependencyOperationMode.FullObject
                }, dependencyCheckContext);
        }

        /// <summary>
        /// Reloads the business object from the data source.
        /// </summary>
        public override void Reload()
        {
            // An empty object has no row to read back, so reloading is skipped for it.
            if (!IsEmpty)
            {
                Load(Project.TestEnvironmentManager.GetTestEnvironmentByIDCore(ID));
            }
        }

        #endregion
        #region utils

        /// <summary>
        /// Returns true if test environment is a default one.
        /// </summary>
        /// <param name="name">Name of test environment.</param>
        /// <returns>True if yes, false if no.</returns>
        public static bool IsDefaultName(string name)
        {
            // A name counts as default when, after trimming, it starts with the marker. For
            // example, " *Win" is default, while null or empty names never are.
            return (!string.IsNullOrEmpty(name)) ?
                (name.Trim().StartsWith(defaultMarker.ToString(CultureInfo.InvariantCulture))) : false;
        }

        /// <summary>
        /// Removes the default marker etc.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <returns>Cleaned up name.</returns>
        public static string CleanupName(string name)
        {
            // Null and empty names are returned unchanged.
            if (string.IsNullOrEmpty(name))
                return name;
            // A name made only of the marker is kept as the marker, so it does not collapse into
            // an empty string.
            if (name.Trim() == defaultMarker.ToString(CultureInfo.InvariantCulture))
                return name.Trim();

            // The name is trimmed, then all leading markers and the spaces after them are removed.
            // For example, " ** Win " becomes "Win".
            return name.Trim().TrimStart(defaultMarker).TrimStart();
        }
        #endregion

        #region utils

        /// <summary>
        /// Returns the number of active test runs this test environment has.
        /// </summary>
        public int GetActiveTestRunCount()
        {
            // Only runs in the Running state are counted. An environment without runs gives zero.
            return TestRuns.Count(
                testRun => (testRun.State == TestRunState.Running));
        }

        /// <summary>
        /// Returns the test runs which the invoking user is allowed to see.
        /// </summary>
        public TestRunCollection GetTestRunsAC(User user)
        {
            TestRunCollection testRunsAC = new TestRunCollection();

            // The filter checks only the user's roles and never looks at the individual run, so
            // either all runs are returned or none.
            testRunsAC.AddRange(TestRuns.Where(
                testRun => (UserManager.UserHasRole(user, UserRole.Administrator,
                    new UserRole[] { UserRole.ProjectManager, UserRole.TestManager, UserRole.Tester }))));

            return testRunsAC;
        }

        #endregion
    }
}
