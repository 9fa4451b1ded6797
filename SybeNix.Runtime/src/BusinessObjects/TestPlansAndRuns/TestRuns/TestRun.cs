using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Logging.LogContents;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.Dependencies;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.CommonHelper;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.VoyagerLibraryHelper.Cache;
using SybeNix.Runtime.Code.VoyagerLibraryHelper.Reporting;
using SybeNix.RuntimeBase.Code.Sys;
 using SybeNix.Runtime.Code.BusinessObjects.Attachments;
 using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
 using SybeNix.Runtime.Code.BusinessObjects.Reporting;
 using SybeNix.Runtime.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns
{
    /// <summary>
    /// A <see cref="TestRun">TestRun</see> is a collection of 
    /// <see cref="PlannedTestUnit">PlannedTestUnits</see> and 
    /// <see cref="PlannedTestCase">PlannedTestCases</see> the same way
    /// a <see cref="TestPlan">TestPlan</see> is a collection of
    /// <see cref="TestUnits.TestUnit">TestUnits</see>.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
    public class TestRun : DBObjectBase, IComparable<TestRun>, IComparable, ITestResultAware, IHierarchy,
        IPersistentCacheAware, ITitle, IDynamicSettingsProvider, IAttachmentAware,
        ISimpleAttachmentAware, IDescriptionAware, IAttributeAware, ILockable, IVisualPathProvider,
        IReportingResultContainerAware, IPlannedTestCaseVariantsDeepProvider
    {
        #region private fields

        private DateTime _dateFinished;
        private DateTime _dateStarted;
        private string _description;
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        private TestRunState _initialState;
        private int _lastPerformedPlannedTestCaseVariantID;
        private string _name;
        private string _parentHierarchyIDs;
        private TestRunState _state;
        private int _testEnvironmentID;
        private int _testPlanID;
        private string _userFinishedSamName;
        private string _userLastEditedSamName;
        private string _userStartedSamName;
        private DateTime? _validFrom;
        private DateTime? _validTo;

        #endregion

        #region overridden object base properties

        public override IPermittableObject ParentPermittableObject
        {
            get => TestPlan;
        }

        public override string UserReadableObjectType
        {
            get => Resources.SR_TestRun_UserReadableObjectType_TestRun;
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "TestRun"; }
        }

        #endregion

        #region overridden object base properties

        public override string TableName
        {
            get { return "TestRuns"; }
        }

        public override string ShortTableName
        {
            get { return "TR"; }
        }

        #endregion

        #region properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime DateStarted
        {
            get { return _dateStarted; }
            set { _dateStarted = value; }
        }

        public DateTime DateFinished
        {
            get { return _dateFinished; }
            set { _dateFinished = value; }
        }

        public User UserStarted
        {
            get { return Project.UserManager.GetUserBySamName(_userStartedSamName); }
            // Only the sign-in name is kept; an empty or null user clears it, and the getter
            // resolves the user again on each access.
            set { _userStartedSamName = IsNullOrEmpty(value) ? null : value.SamName; }
        }

        public User UserLastEdited
        {
            get { return Project.UserManager.GetUserBySamName(_userLastEditedSamName); }
            set { _userLastEditedSamName = IsNullOrEmpty(value) ? null : value.SamName; }
        }

        public User UserFinished
        {
            get { return Project.UserManager.GetUserBySamName(_userFinishedSamName); }
            set { _userFinishedSamName = IsNullOrEmpty(value) ? null : value.SamName; }
        }

        public TestRunState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public bool HasChildren
        {
            get
            {
                PlannedTestUnitCollection test = GetRootPlannedTestUnits();
                return (test.Count > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TestRun"/> is the latest
        /// in the <see cref="TestEnvironment"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the test run is the latest; otherwise, <c>false</c>.
        /// </value>
        public bool IsLatest
        {
            get
            {
                // An unsaved run counts as the latest, since it will become the newest once
                // stored.
                if (IsEmpty)
                {
                    return true;
                }

                var environment = TestEnvironment;
                if (environment == null)
                {
                    return false;
                }

                var testRuns = environment.TestRuns;
                if (testRuns == null)
                {
                    return false;
                }

                if (testRuns.Count <= 0)
                {
                    return false;
                }

                // This relies on the environment's TestRuns list being sorted newest first,
                // matching CompareTo, so index 0 is the latest run.
                return testRuns[0].ID == ID;
            }
        }

        public int TestPlanID
        {
            get { return _testPlanID; }
        }

        public int TestEnvironmentID
        {
            get { return _testEnvironmentID; }
        }

        public TestPlan TestPlan
        {
            get { return Project.TestPlanManager.GetTestPlanByID(_testPlanID); }
            // A null plan is stored as ID 0.
            set { _testPlanID = value == null ? 0 : value.ID; }
        }

        public TestEnvironment TestEnvironment
        {
            get { return Project.TestEnvironmentManager.GetTestEnvironmentByID(_testEnvironmentID); }
            set { _testEnvironmentID = value == null ? 0 : value.ID; }
        }

        public PlannedTestCaseVariant LastPerformedPlannedTestCaseVariant
        {
            get
            {
                PlannedTestCaseVariant lastPerformedRunnableTestCaseVariant =
                    Project.TestRunManager.GetPlannedTestCaseVariantByID(_lastPerformedPlannedTestCaseVariantID);
                return lastPerformedRunnableTestCaseVariant;
            }

            set { _lastPerformedPlannedTestCaseVariantID = value == null ? 0 : value.ID; }
        }

        public bool HasRootPlannedTestUnits
        {
            get { return GetRootPlannedTestUnits().Count > 0; }
        }

        /// <summary>
        /// Gets or sets the optional value for the start of the validity range.
        /// </summary>
        /// <value>The valid from.</value>
        public DateTime? ValidFrom
        {
            get { return _validFrom; }
            set { _validFrom = value; }
        }

        /// <summary>
        /// Gets or sets the optional value for the end of the validity range.
        /// </summary>
        /// <value>The valid to.</value>
        public DateTime? ValidTo
        {
            get { return _validTo; }
            set { _validTo = value; }
        }

        #endregion

        #region IAttachmentAware

        /// <summary>
        /// Deletes all attachments.
        /// </summary>
        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }

        #endregion

        #region ISimpleAttachmentAware

        int ISimpleAttachmentAware.ID
        {
            get { return ID; }
        }

        string ISimpleAttachmentAware.Type
        {
            get { return TableName; }
        }

        /// <summary>
        /// Returns all attachments of this object.
        /// </summary>
        /// <returns>a list of attachments</returns>
        public AttachmentCollection Attachments
        {
            get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
        }

        /// <summary>
        /// Gets the effective (inherited) attachments of the <see cref="IDescriptionAware">
        /// does not have its own one</see>.
        /// </summary>
        /// <value>The effective (inherited) ones.</value>
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get { return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
        }

        #endregion

        #region IAttributeAware

        /// <summary>
        /// Deletes all attributes only for this object.
        /// </summary>
        void IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <summary>
        /// Gets the <see cref="AttributeCollection"/> containing all
        /// explicitly set promoted <see cref="Attribute"/>s.
        /// </summary>
        /// <value>The promoted attributes.</value>
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get { return Project.AttributeManager.GetPromotedAttributesForObject(this); }
        }

        /// <summary>
        /// Gets the promoted attributes deep.
        /// </summary>
        /// <value>The promoted attributes deep.</value>
        public AttributeCollection PromotedAttributesDeep
        {
            get { return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this); }
        }

        /// <summary>
        /// Gets the attribute style id for new attributes.
        /// </summary>
        /// <value>The attribute style id for new attributes.</value>
        int IAttributeAware.AttributeStyleIDForNewAttributes
        {
            get
            {
                AttributeStyle attributeStyle = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestRuns;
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

        /// <summary>
        /// Gets the <see cref="Attribute"/> for a special
        /// <see cref="AttributeStyleField"/> only.
        /// </summary>
        /// <param name="field">The attribute style field.</param>
        /// <returns></returns>
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, field);
        }

        /// <summary>
        /// Gets the <see cref="Attribute"/> for a special
        /// attribute name.
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="field">The attribute style field.</param>
        /// <returns></returns>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, field);
        }

        /// <summary>
        /// Gets the <see cref="Attribute"/> for a special
        /// attribute name.
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="inheritedToo"> </param>
        /// <returns></returns>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, inheritedToo);
        }

        /// <summary>
        /// Gets the parent attribute aware.
        /// </summary>
        /// <value>The parent attribute aware.</value>
        IAttributeAware IAttributeAware.ParentAttributeAware
        {
            get { return TestPlan; }
        }

        /// <summary>
        /// Gets the child attributes aware.
        /// </summary>
        /// <value>The child attributes aware.</value>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> childAttributeAwares = new List<IAttributeAware>();
                // Children for attributes are the planned test cases of the root units, while the
                // hierarchy and result children are the root units themselves.
                childAttributeAwares.AddRange(GetRootPlannedTestUnits().PlannedTestCases.ToArray());
                return childAttributeAwares.ToArray();
            }
        }

        /// <summary>
        /// Gets the cumulated effective attributes. This works only if logging is enabled,
        /// because the cumulated effective attributes are logged in that case, while the
        /// test run is being performed.
        /// </summary>
        /// <value>The cumulated effective attributes or null, if logging is not enabled.</value>
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get { return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
        }

        int IAttributeAware.ID
        {
            get { return ID; }
        }

        string IAttributeAware.Type
        {
            get { return TableName; }
        }

        AttributeCollection IAttributeAware.Attributes
        {
            get { return Project.AttributeManager.GetAttributesForObject(this); }
        }

        #endregion

        #region IComparable<TestRun>, IComparable

        /// <summary>
        /// Compares this instance to another object.
        /// </summary>
        /// <param name="obj">The object to compare with this one.</param>
        /// <returns>a number</returns>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="obj" /> is not the same type as this instance. </exception>
        public int CompareTo(object obj)
        {
            // A TestEnvironment always sorts before a run; any other non-TestRun object compares
            // as equal.
            if (!(obj is TestRun otherTestRun))
            {
                if (obj is TestEnvironment)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            return CompareTo(otherTestRun);
        }

        /// <summary>
        /// Compares this instance to another <see cref="TestRun"/> for ordering
        /// reasons.
        /// </summary>
        /// <param name="other">The other <see cref="TestRun"/> to compare this one to.</param>
        public int CompareTo(TestRun other)
        {
            // Runs are ordered by descending ID, newest first; only equal IDs fall back to an
            // ordinal name comparison. Example: IDs 7 and 3 give -1 for the run with ID 7, so it
            // sorts first.
            if (_id.CompareTo(other._id) == 0)
            {
                return String.CompareOrdinal(_name, other._name);
            }

            return _id.CompareTo(other._id) * -1;
        }

        #endregion

        #region IDescriptionAware

        /// <summary>
        /// Gets the plain text description.
        /// </summary>
        /// <value>The plain text description.</value>
        public string PlainTextDescription
        {
            get { return GetPlainTextDescription(true); }
        }

        /// <summary>
        /// Gets the description in its HTML representation,
        /// normally with HTML tags.
        /// </summary>
        /// <param name="expandImagePaths">if set to <c>true</c> [expand image paths].</param>
        /// <value>The description HTML.</value>
        public string GetDescription(bool expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Gets a value indicating whether the description
        /// is empty or not.
        /// </summary>
        /// <value><c>true</c> if this instance is description empty; otherwise,
        ///     <c>false</c>.</value>
        public bool IsDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
        }

        /// <summary>
        /// Gets the description in its HTML representation,
        /// normally with HTML tags and paths expanded.
        /// </summary>
        /// <value>The description HTML.</value>
        public string Description
        {
            get { return GetDescription(true); }
            set { _description = value; }
        }

        /// <summary>
        /// Gets the plain text description.
        /// </summary>
        /// <param name="expandImagePaths">if set to <c>true</c> [expand image paths].</param>
        /// <returns>a description in plain text representation without HTML tags</returns>
        public string GetPlainTextDescription(bool expandImagePaths)
        {
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        /// <summary>
        /// Gets the effective (inherited) description in HTML representation
        /// incl. HTML tags etc., if the test case
        /// <see cref="IDescriptionAware.IsDescriptionEmpty">does not have its own</see>.
        /// </summary>
        /// <value>The effective (inherited) plain text.</value>
        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(true);
            }
        }

        /// <summary>
        /// Gets the effective (inherited) description in plain text representation,
        /// this means without HTML tags if the test case
        /// <see cref="IDescriptionAware.IsDescriptionEmpty">does not have its own</see>.
        /// </summary>
        /// <param name="expandImagePaths">if set to <c>true</c> [expand image paths].</param>
        /// <value>The effective (inherited) plain text.</value>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Gets a value indicating whether the effective (inherited) description
        /// is empty or not.
        /// </summary>
        /// <value><c>true</c> if the effective (inherited) description
        /// is <c>empty</c> in any manner (system wide, etc.); otherwise, <c>false</c>.</value>
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
        }

        #endregion

        #region IDynamicSettingsProvider

        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                var parentEnvironment = TestEnvironment;
                // A run without an environment inherits settings from its test plan instead.
                if (IsNullOrEmpty(parentEnvironment))
                {
                    return TestPlan;
                }

                return parentEnvironment;
            }
        }

        public IDynamicSettingsProvider RootSettingsProvider
        {
            /*
            We have to go up to the root element so that path environments can
            attach, if needed.
             */
            get { return Project; }
        }

        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                // The three settings objects are created lazily on first access and reused
                // afterwards.
                if (_dynamicSettings == null)
                {
                    _dynamicSettings =
                        new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global);
                }

                return _dynamicSettings;
            }
        }

        public ISettingsArrayAccess DynamicSettingsUser
        {
            get
            {
                return (_dynamicSettingsUser ??
                        (_dynamicSettingsUser =
                            new PersistentDynamicSettings(Project, this, true,
                                PersistentDynamicSettings.SettingsModes.User)));
            }
        }

        public ISettingsArrayAccess DynamicSettingsUserMachine
        {
            get
            {
                return (_dynamicSettingsUserMachine ??
                        (_dynamicSettingsUserMachine =
                            new PersistentDynamicSettings(Project, this, true,
                                PersistentDynamicSettings.SettingsModes.Machine)));
            }
        }


        int IDynamicSettingsProvider.OwnerID
        {
            get { return ID; }
        }

        string IDynamicSettingsProvider.OwnerTypeName
        {
            get { return GetType().Name; }
        }

        #endregion

        #region TestEnvironment helper properties

        #region TestEnvironment helper properties for IHierarchy interface

        /// <summary>
        /// Gets identification object that is used as a key in
        /// hierarchy lists.
        /// </summary>
        /// <value>The hierarchy item ID.</value>
        int IHierarchy.HierarchyItemID
        {
            get { return ID; }
        }

        /// <summary>
        /// Gets the type name of the hierarchy item.
        /// </summary>
        /// <value>The name of the hierarchy item type.</value>
        string IHierarchy.HierarchyItemTypeName
        {
            get { return ShortTableName; }
        }

        /// <summary>
        /// Gets the parent hierarchy item.
        /// </summary>
        /// <value>The parent hierarchy item.</value>
        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get { return TestEnvironment; }
        }

        /// <summary>
        /// Gets the parent hierarchy item id.
        /// </summary>
        /// <value>The parent hierarchy item id.</value>
        int IHierarchy.ParentHierarchyItemID
        {
            get { return _testEnvironmentID; }
        }

        /// <summary>
        /// Gets the child hierarchy items, in other words, all root
        /// planned test units.
        /// </summary>
        /// <value>the child hierarchy items or not</value>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                List<IHierarchy> children = new List<IHierarchy>();
                children.AddRange(GetRootPlannedTestUnits().ToArray());
                return children.ToArray();
            }
        }

        /// <summary>
        /// Gets the semicolon separated list of the IDs of 
        /// the parent items in the hierarchy (root to parent).
        /// </summary>
        /// <value>The parent hierarchy ID list.</value>
        string IHierarchy.ParentHierarchyIDs
        {
            get { return _parentHierarchyIDs; }
        }

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            // The field is updated before the database write, and only the ParentHierarchyIDs
            // column is written, so no other pending edits on this instance are persisted here.
            _parentHierarchyIDs = parentHierarchyIDs;

            {
                Project.DataQuerier.ExecuteNonQuery(
                    @"UPDATE [TestRuns] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter(@"@IDs", parentHierarchyIDs),
                        Project.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation("TestRuns"));
            }
        }

        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            // A run's parent is fixed through its environment, so reparenting through the
            // hierarchy interface always throws.
            throw new NotApplicableException();
        }

        HierarchyRootType IHierarchy.RootType
        {
            get { return HierarchyRootType.TestPlanSection; }
        }

        #endregion

        #endregion

        #region IPersistentCacheAware

        int IPersistentCacheAware.ID
        {
            get { return ID; }
        }

        string IPersistentCacheAware.Type
        {
            get { return TableName; }
        }

        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
        {
            get { return Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this); }
        }

        void IPersistentCacheAware.ClearCache()
        {
            Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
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

        decimal IPersistentCacheAware.GetCacheValueDecimal(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
        }

        bool IPersistentCacheAware.GetCacheValueBoolean(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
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

        #endregion

        #region IPlannedTestCaseVariantDeepProvider

        /// <summary>
        /// Gets all planned test case variants deep this means including all
        /// omitted and disabled ones.
        /// </summary>
        /// <returns>a list with all planned test cases variants present in this test run</returns>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(
            ItemGetInformation itemGetInformation)
        {
            // Native builds the list from this run's planned cases; Precalculated is delegated to
            // the container manager. Any other method throws.
            switch (itemGetInformation.ItemGetMethod)
            {
                case ItemGetMethod.Native:
                    return getAllPlannedTestCaseVariantsDeepFlatNative(itemGetInformation);
                case ItemGetMethod.Precalculated:
                    return OwningManager.Project.TestContainerManager.GetGenericAllPlannedTestCaseVariantsDeepFlat(this, itemGetInformation);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets all planned test case result items deep, this means including all
        /// omitted and disabled ones.
        /// </summary>
        /// <param name="itemGetInformation"></param>
        /// <param name="addNotTestedOnesToo">if set to <c>true</c> includes all
        ///                                   not tested ones. It will create instances for them,
        ///                                   though they are not stored.</param>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(
            ItemGetInformation itemGetInformation, bool addNotTestedOnesToo)
        {
            return new TestResultItemController(Project).GetAllPlannedTestCaseVariantResultItemsDeepFlat(
                this, itemGetInformation, addNotTestedOnesToo);
        }

        public string ProjectName
        {
            get { return Project.Name; }
        }

        public int ElementID
        {
            get { return ID; }
        }

        public string ElementName
        {
            get { return Name; }
        }

        public string CumulatedResultName
        {
            get
            {
                var cumulatedTestResult = ((ITestResultAware) this).GetCumulatedTestResult(null);
                return TestResultCumulationInfoHelper.IsNullOrEmpty(cumulatedTestResult) ? null : cumulatedTestResult.TestResult.Name;
            }
        }

        #endregion

        #region ITestResultAware

        /// <summary>
        /// Gets the id of the parent test result.
        /// </summary>
        /// <value>The parent test result id.</value>
        int ITestResultAware.ParentTestResultID
        {
            // This returns the environment ID, matching ParentTestResultAware.
            get { return _testEnvironmentID; }
        }

        /// <summary>
        /// Gets the parent test result.
        /// </summary>
        /// <value>The parent test result.</value>
        ITestResultAware ITestResultAware.ParentTestResultAware
        {
            get { return TestEnvironment; }
        }

        /// <summary>
        /// Gets the child test result aware.
        /// </summary>
        /// <value>The child test result aware.</value>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                List<ITestResultAware> childTestResultAwares = new List<ITestResultAware>();
                childTestResultAwares.AddRange(GetRootPlannedTestUnits().ToArray());
                return childTestResultAwares.ToArray();
            }
        }

        bool ITestResultAware.HasOwnTestResult
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the calculated & cumulated test result for this item, either by real
        /// calculation or from the database.
        /// </summary>
        /// <param name="userState">The user state.</param>
        /// <returns>
        /// a <see cref="TestResultCumulationInfo"/> containing the result and more important info
        /// </returns>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            PlannedTestUnitCollection rootTestSuits = GetRootPlannedTestUnits();
            if (rootTestSuits.Count <= 0)
            {
                // With no root units the result is Empty rather than Null, so a run with no
                // content is told apart from one whose units have no results yet.
                return TestResult.Empty;
            }

            // The fold starts from Null and merges each root unit's live result, honoring whether
            // that unit is relevant for its parent; the final check turns a still-Null or Empty
            // outcome into its canonical form.
            TestResultCumulationInfo result = new TestResultCumulationInfo { TestResult = TestResult.Null};
            result = rootTestSuits.Aggregate(result,
                (current, plannedTestUnit) => TestResultMergeController.MergeTestResults(Project, current,
                    ((ITestResultAware)plannedTestUnit).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)plannedTestUnit).IsRelevantForParent));

            return TestResultController.CheckTransformNullEmpty(result);
        }

        void ITestResultAware.InvalidateCachedCumulatedTestResult()
        {
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
        {
            return TestResultController.GetCachedCumulatedTestResult(this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is relevant for parent.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is relevant for parent; otherwise, <c>false</c>.
        /// </value>
        public bool IsRelevantForParent
        {
            get
            {

                // In both the Latest and All modes every run counts; in both Finished modes only
                // runs in state Finished are counted.
                switch (Project.Settings.TestRunCumulationMode)
                {
                    case TestRunCumulationMode.LatestFinished:
                        //
                        // We only take this one into calculation if the State is finished.
                        // 
                        return _state == TestRunState.Finished;
                    case TestRunCumulationMode.Latest:
                        //
                        // This one is taken always.
                        // 
                        return true;
                    case TestRunCumulationMode.AllFinished:
                        //
                        // We only take this one into calculation if the State is finished.
                        // 
                        return _state == TestRunState.Finished;
                    case TestRunCumulationMode.All:
                        //
                        // This one is taken always.
                        // 
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
        }

        #endregion

        #region Additional TestBase properties

        #region ITitle

        public string Title
        {
            get { return Name; }
            set { Name = value; }
        }

        public string TitleIntelligent
        {
            get
            {
                return string.Format(@"{0}", Name);
            }
        }

        #endregion

        #region IVisuallyOrderedIteratable

        /// <summary>
        /// Gets the full visual path.
        /// </summary>
        /// <value>The full visual path.</value>
        public string FullVisualPath
        {
            get
            {
                TestEnvironment parentTestEnvironment = TestEnvironment;
                // Without an environment the format leaves two leading spaces, and Trim removes
                // them, so the path is just the name.
                return string.Format("{0} {1} {2}",
                    parentTestEnvironment == null ? string.Empty : parentTestEnvironment.FullVisualPath, 
                    parentTestEnvironment == null ? string.Empty : TestUnit.VisualPathSeparator, 
                    Name).Trim();
            }
        }

        public string FullVisualParentPath
        {
            get
            {
                TestEnvironment parentTestEnvironment = TestEnvironment;
                if (parentTestEnvironment != null)
                {
                    return parentTestEnvironment.FullVisualPath;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the full visual path numbered.
        /// </summary>
        /// <value>The full visual path numbered.</value>
        public string NumberedFullVisualPath
        {
            get
            {
                TestEnvironment parentTestEnvironment = TestEnvironment;
                return string.Format("{0} {1} {2}",
                    parentTestEnvironment == null ? string.Empty : parentTestEnvironment.NumberedFullVisualPath,
                    parentTestEnvironment == null ? string.Empty : TestUnit.VisualPathSeparator,
                    Name).Trim();
            }
        }

        #region overridden abstract methods: Load, Store, Delete

        /// <summary>
        /// Loads the fields of this test run from the specified <see cref="DataRow"/>.
        /// </summary>
        /// <param name="row">A row containing the test run.</param>
        public override void Load(DataRow row)
        {
            // The context returned by the BeforeLoad check is passed to the AfterLoad check,
            // pairing the two calls; Store and Delete follow the same pattern.
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject
                }, DependencyCheckContext.Empty);

            base.Load(row);

            DBHelper.ReadField(out _testPlanID, row[@"TestPlanID"]);
            DBHelper.ReadField(out _testEnvironmentID, row[@"TestEnvironmentID"]);

            DBHelper.ReadField(out _name, row[@"Name"]);
            DBHelper.ReadField(out _dateStarted, row[@"DateStarted"]);
            DBHelper.ReadField(out _dateFinished, row[@"DateFinished"]);
            // The state is stored as its invariant enum name; an unreadable or missing value falls
            // back to Unstarted.
            DBHelper.ReadField(out _state, row[@"State"], EnumMode.InvariantString, TestRunState.Unstarted);
            // Snapshot of the loaded state, used by Store to detect the change into Finished.
            _initialState = _state;
            DBHelper.ReadField(out _description, row[@"Description"]);

            DBHelper.ReadField(out _userFinishedSamName, row[@"UserFinishedSamName"]);
            DBHelper.ReadField(out _userLastEditedSamName, row[@"UserLastEditedSamName"]);
            DBHelper.ReadField(out _userStartedSamName, row[@"UserStartedSamName"]);

            // The column keeps the name LastPerformedRunnableTestCaseVariantID while the field
            // refers to a planned test case variant; Store writes the same column.
            DBHelper.ReadField(out _lastPerformedPlannedTestCaseVariantID, row["LastPerformedRunnableTestCaseVariantID"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            DBHelper.ReadField(out _validFrom, row[@"ValidFrom"]);
            DBHelper.ReadField(out _validTo, row[@"ValidTo"]);

            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterLoad,
                    OperationMode = DependencyOperationMode.FullObject
                }, context);
        }

        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            // IsEmpty is checked after base.Store(row) but before updater.Update assigns the new
            // ID, so an unsaved run gets its starting user exactly once, on the first store.
            if (IsEmpty)
            {
                UserStarted = Project.Settings.CurrentUser;
            }

            UserLastEdited = Project.Settings.CurrentUser;

            // UserFinished is stamped only on the transition into Finished since the last Load;
            // _initialState is taken at load time and never changed by Store, so a second Store of
            // the same instance while still Finished stamps it again only if the object was not
            // reloaded in between.
            if (State == TestRunState.Finished && _initialState != TestRunState.Finished)
            {
                UserFinished = Project.Settings.CurrentUser;
            }

            row[@"TestPlanID"] = DBHelper.WriteField(_testPlanID);
            row[@"TestEnvironmentID"] = DBHelper.WriteField(_testEnvironmentID);

            row[@"Name"] = DBHelper.WriteField(_name);
            row[@"DateStarted"] = DBHelper.WriteField(_dateStarted);
            row[@"DateFinished"] = DBHelper.WriteField(_dateFinished);
            row[@"State"] = DBHelper.WriteField(_state.ToString());
            row[@"Description"] = DBHelper.WriteField(_description);

            row[@"UserFinishedSamName"] = DBHelper.WriteField(_userFinishedSamName);
            row[@"UserLastEditedSamName"] = DBHelper.WriteField(_userLastEditedSamName);
            row[@"UserStartedSamName"] = DBHelper.WriteField(_userStartedSamName);

            // An ID of 0 (no variant) is written as DBNull rather than as a dangling key.
            row["LastPerformedRunnableTestCaseVariantID"] =
                DBHelper.WriteField(_lastPerformedPlannedTestCaseVariantID, NullBehaviour.DBNull);
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.Null);

            row["ValidFrom"] = DBHelper.WriteField(_validFrom);
            row["ValidTo"] = DBHelper.WriteField(_validTo);
        }

        #endregion

        #endregion

        #endregion

        #region native Implementations of Interface

        #region nativeGetAllPlannedTestCaseVariantsDeepFlat

        private PlannedTestCaseVariantCollection getAllPlannedTestCaseVariantsDeepFlatNative(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseVariantCollection testCaseVariants;

            #region retrieve (and check) from address to cache

            if (itemGetInformation == null || itemGetInformation.AdHocCache == null)
            {
                testCaseVariants = null;
            }
            else
            {
                // The ad hoc cache key combines a fixed prefix with the run ID, e.g. ID 42 gives
                // "gaptcvdfc-tr-42"; the same key is written below and must stay identical.
                testCaseVariants =(itemGetInformation.AdHocCache.GetValue(@"gaptcvdfc-tr-" + ID) as PlannedTestCaseVariantCollection );
            }

            #endregion

            if (testCaseVariants == null)
            {
                PlannedTestCaseCollection runnableTestCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(this);

                bool useTestVariants = Project.Settings.UseTestVariants;

                testCaseVariants = new PlannedTestCaseVariantCollection();
                foreach (PlannedTestCase runnableTestCase in runnableTestCases)
                {
                    // The cancel check runs once per planned case, so long runs can be stopped
                    // between cases.
                    CancelHelper.CheckThrowCancel(itemGetInformation == null ? null : itemGetInformation.Cancelable);

                    // With variants on, every variant of each case is collected; otherwise only
                    // the primary variant, one per case.
                    if (useTestVariants)
                    {
                        testCaseVariants.AddRange(runnableTestCase.Variants.ToArray());
                    }
                    else
                    {
                        testCaseVariants.Add(runnableTestCase.PrimaryVariant);
                    }
                }

                #region store to address cache

                if (itemGetInformation != null && itemGetInformation.AdHocCache != null)
                {
                    itemGetInformation.AdHocCache.SetValue(
                        @"gaptcvdfc-tr-" + ID, testCaseVariants);
                }

                #endregion
            }

            return testCaseVariants;
        }

        #endregion

        #endregion

        #region GetAllPlannedTestSuits

        /// <summary>
        /// Gets the all planned test suits.
        /// </summary>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat()
        {
            PlannedTestUnitCollection allSuits = new PlannedTestUnitCollection();
            PlannedTestUnitCollection rootTestSuits = GetRootPlannedTestUnits();
            foreach (PlannedTestUnit rootRunnableTestSuit in rootTestSuits)
            {
                allSuits.Add(rootRunnableTestSuit);
                // Each root is added before its descendants, so the result lists a parent ahead of
                // its children.
                PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(
                    rootRunnableTestSuit, allSuits);
            }

            return allSuits;
        }

        #endregion

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            PlannedTestCaseCollection testRunnableTestCases = GetAllPlannedTestCases();
            // Cases are deleted before units. Unlike Delete, this leaves the run row and its last
            // performed variant reference untouched.
            testRunnableTestCases.ForEach(rtc => rtc.Delete());
            PlannedTestUnitCollection testRunnableTestSuits = GetAllPlannedTestUnits();
            testRunnableTestSuits.ForEach(rts => rts.Delete());
        }

        #region overridden object base abstract methods: Store, Delete, Reload

        public override void Store()
        {
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(
                   new DependencyCheckInformation
                   {
                       Item = this,
                       CheckMode = DependencyCheckMode.BeforeStore,
                       OperationMode = DependencyOperationMode.FullObject
                   }, DependencyCheckContext.Empty);

            // The SELECT filters on the current ID; for a new run the ID is not yet assigned, so
            // CheckGetOrAddNewRow finds no row and adds one.
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(
                    new DataCacheInformation("TestRuns"),
                    string.Format(@"SELECT * FROM [TestRuns] WHERE [ID]={0}", ID),
                    Project.DataQuerier.CreateParameterCollection());

                DataRow row = updater.CheckGetOrAddNewRow();

                Store(row);

                // Update writes the generated key back into _id for a new row; everything after
                // this line (base.Store, settings flush, AfterStore checks) must see the real ID,
                // so this order must stay.
                updater.Update(ref _id, "TestRuns");
            }

            // The dynamic settings are flushed after the row is written because they are keyed by
            // OwnerID, which is only valid once the ID exists.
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
                   }, context);
        }

        public override void Delete()
        {
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(
                   new DependencyCheckInformation
                   {
                       Item = this,
                       CheckMode = DependencyCheckMode.BeforeDelete,
                       OperationMode = DependencyOperationMode.FullObject
                   }, DependencyCheckContext.Empty);

            {
                // The reference to the last performed variant is cleared before the planned cases
                // are deleted, so the run row does not point at a variant that is removed below.
                Project.DataQuerier.ExecuteNonQuery(
                    string.Format(@"UPDATE [TestRuns] SET [LastPerformedRunnableTestCaseVariantID] = NULL WHERE [ID]={0}",
                        ID), new DataCacheInformation("TestRuns"));

                // Despite the variable name, this is every planned test unit at any depth, not
                // only the roots.
                PlannedTestUnitCollection rootTestSuits = GetAllPlannedTestUnitsDeepFlat();
                foreach (PlannedTestUnit rootTestSuit in rootTestSuits)
                {
                    rootTestSuit.Delete();
                }

                // Planned test cases are fetched after the units were deleted; whatever the
                // manager still returns here is deleted one by one before the run row itself goes.
                PlannedTestCaseCollection rootTestCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(this);
                foreach (PlannedTestCase rootTestCase in rootTestCases)
                {
                    rootTestCase.Delete();
                }

                // The run row is removed last, after everything that refers to it.
                Project.DataQuerier.ExecuteNonQuery(
                    string.Format(@"DELETE FROM [TestRuns] WHERE [ID]={0}", ID), new DataCacheInformation("TestRuns"));
            }

            base.Delete();

            Project.DependencyManager.CheckDependencies(
                   new DependencyCheckInformation
                   {
                       Item = this,
                       CheckMode = DependencyCheckMode.AfterDelete,
                       OperationMode = DependencyOperationMode.FullObject
                   }, context);
        }

        public override void Reload()
        {
            if (!IsEmpty)
            {
                // An unsaved run has nothing in the database to reload, so it is left unchanged.
                Load(Project.TestRunManager.GetTestRunByIDCore(ID));
            }
        }

        #endregion

        #region direct methods

        #region irregular methods for TestRun tree

        #region TestRunnableTestUnit tree

        /// <summary>
        /// Gets the child test suits of this <see cref="TestRun"/>.
        /// </summary>
        /// <returns>a collection containing all planned test suits</returns>
        public PlannedTestUnitCollection GetRootPlannedTestUnits()
        {
            return Project.TestRunManager.GetRootPlannedTestSuits(this);
        }

        /// <summary>
        /// Gets all test suits of this <see cref="TestRun"/> at any depth level.
        /// </summary>
        /// <returns>a list of all <see cref="PlannedTestUnit">PlannedTestUnits</see>
        /// in this test plan</returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnits()
        {
            return Project.TestRunManager.GetAllPlannedTestSuits(this);
        }

        /// <summary>
        /// Gets all planned test cases in this test run.
        /// </summary>
        /// <returns>
        /// a list of all <see cref="PlannedTestCase">PlannedTestCases</see> in this <see cref="TestRun">TestRun</see>
        /// </returns>
        public PlannedTestCaseCollection GetAllPlannedTestCases()
        {
            return Project.TestRunManager.GetAllPlannedTestCases(this);
        }

        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems()
        {
            return Project.TestRunManager.GetAllPlannedTestCaseResultItems(this);
        }

        #endregion

        #endregion

        #region irregular methods

        public override void CopyFrom(DBObjectBase source,
            AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            TestRun sourceTestRun = (TestRun)source;
            _name = sourceTestRun._name;
            _dateStarted = sourceTestRun._dateStarted;
            _dateFinished = sourceTestRun._dateFinished;
            _state = sourceTestRun._state;
            _initialState = sourceTestRun._initialState;
            _description = sourceTestRun._description;
            _testPlanID = sourceTestRun._testPlanID;
            _testEnvironmentID = sourceTestRun._testEnvironmentID;
            _userStartedSamName = sourceTestRun._userStartedSamName;
            _userLastEditedSamName = sourceTestRun._userLastEditedSamName;
            _userFinishedSamName = sourceTestRun._userFinishedSamName;
            _lastPerformedPlannedTestCaseVariantID = sourceTestRun._lastPerformedPlannedTestCaseVariantID;
            _parentHierarchyIDs = sourceTestRun._parentHierarchyIDs;
            ValidFrom = sourceTestRun.ValidFrom;
            ValidTo = sourceTestRun.ValidTo;

            // The settings objects are not shared with the source; they are re-created lazily
            // for this instance.
            _dynamicSettings = null;
            _dynamicSettingsUser = null;
            _dynamicSettingsUserMachine = null;

            // Inline images referenced by the description are copied as well, so the copied HTML
            // still finds them.
            InlineImageCopyController.CopyInlineImages(source, this, _description);
        }

        #region GetHighesRootRunnableTestSuitOrderPosition

        /// <summary>
        /// Gets the highest root runnable test suits order position.
        /// </summary>
        /// <returns></returns>
        internal int GetHighestRootPlannedTestSuitOrderPosition()
        {
            // Only root units (ParentID is NULL) of this run are considered; the result is the
            // largest order position among them.
            return Project.DataQuerier.ExecuteValue(
                string.Format(@"SELECT MAX([OrderPosition]) 
							FROM [RunnableTestSuits] 
							WHERE [TestRunID]={0} AND [ParentID] IS NULL", ID), new DataCacheInformation("RunnableTestSuits")).ToInt32();
        }

        #endregion

        #region CheckSetEnvironment

        public void CheckSetEnvironment(string environmentName)
        {
            TestEnvironment testEnvironment = TestEnvironment;
            if (!IsNullOrEmpty(testEnvironment))
            {
                // Environment names match case-insensitively; if the current one already matches,
                // nothing changes.
                if (String.Compare(testEnvironment.Name, environmentName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // current environmente ist already the right one
                    return;
                }
            }

            // The lookup is scoped to this run's test plan; when none matches, a new environment
            // is created and stored first so its ID exists before it is assigned.
            TestEnvironment environment = Project.TestEnvironmentManager.GetTestEnvironmentByName(TestPlan, environmentName);
            if (IsNullOrEmpty(environment))
            {
                // we have to create a new environment for this test run

                environment = Project.TestEnvironmentManager.CreateNewTestEnvironment();
                environment.TestPlan = TestPlan;
                environment.Name = environmentName;
                environment.Store();
                // Only the field is set; the run itself is not stored here, so the caller must
                // call Store to persist the new environment.
                _testEnvironmentID = environment.ID;
            }
            else
            {
                _testEnvironmentID = environment.ID;
            }
        }

        #endregion        
        #endregion        

        #endregion
    }
}
