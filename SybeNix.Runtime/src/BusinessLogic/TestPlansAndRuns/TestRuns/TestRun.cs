/*
 * Represents one persisted test run of a test plan within a test environment and maps it to and
 * from a row of the TestRuns table. Related objects such as the plan, environment, users and last
 * performed variant are kept only as IDs or names and are looked up through the project's managers
 * each time they are read. Attachments, attributes, persistent cache, dynamic settings, hierarchy
 * and result cumulation are handled by passing this run to project-level managers and controllers,
 * with the root planned test units as its children. A run sealed by a vendor import carries a
 * VendorImportSource and is refused by Store, Delete, Clear and hierarchy recalculation. Store
 * also detects the first save that moves a run into Finished and notifies the host, deferring the
 * notice while a release review transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using DevExpress.XtraRichEdit.Model;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Sys;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using NotApplicableException = SybeNix.RuntimeBase.Code.Sys.NotApplicableException;
using StringComparer = System.StringComparer;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    /// <summary>
    /// Most properties below re-query a manager on every access instead of caching the related
    /// object, so repeated reads in a loop cost one lookup each and always reflect the manager's
    /// current data.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
    public class TestRun : DBObjectBase, IComparable<TestRun>, IComparable, ITestResultAware, IHierarchy, IPersistentCacheAware,
                           ITitle, IDynamicSettingsProvider, IAttachmentAware, ISimpleAttachmentAware, IDescriptionAware, IAttributeAware,
                           ILockable, IVisualPathProvider, IReportingResultContainerAware, IPlannedTestCaseVariantsDeepProvider
    {
        #region own naming definition overrides

        #region TestResultControllableObject

        /// <summary>
        /// Opts the run into test result handling even though it has no result of its own; its
        /// result is cumulated from its planned test units.
        /// </summary>
        bool ITestResultAware.IsReallyTestResultAware => true;

        #endregion















        /// <summary>
        /// Permissions follow the test plan, while the hierarchy and result parents below are the
        /// test environment, so these two parent chains differ.
        /// </summary>
        public override IPermittableObject ParentPermittableObject
        {
            get
            {
                return TestPlan;
            }
        }

        /// <summary>
        /// Localized type name shown to users, for example in messages that name the kind of
        /// object.
        /// </summary>
        public override string UserReadableObjectType
        {
            get
            {
                return Resources.SR_TestRun_UserReadableObjectType_TestRun;
            }
        }

        /// <summary>
        /// Builds the confirmation prompt for deleting this run, inserting the run's Name into the
        /// resource text.
        /// </summary>
        public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            return new DeleteQueryInfos
            {
                QuestionToUser = string.Format(Resources.QueryDeleteTestRun, Name),
                DeleteButtonCaption = Resources.ButtonDeleteTestRun
            };
        }

        /// <summary>
        /// Sub-folder name under which inline images of this run's description are stored; used
        /// when expanding image folder placeholders.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestRun";



        #endregion

        private DateTime _dateFinished;
        private DateTime _dateStarted;
        private string _description;
        private string _descriptionRaw;
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        /// <summary>
        /// Snapshot of State taken in Load and copied in CopyFrom; Store(DataRow) compares against
        /// it to decide whether to stamp UserFinished. Nothing else in this class updates it, so
        /// until the run is reloaded every Store of a run that was loaded unfinished and is now
        /// Finished stamps UserFinished again.
        /// </summary>
        private TestRunState _initialState;
        /// <summary>
        /// Zero means no variant; Store writes zero or a negative value as DBNull, and Load reads
        /// DBNull back as the field default.
        /// </summary>
        private int _lastPerformedPlannedTestCaseVariantID;
        private string _name;
        /// <summary>
        /// Cached result of HierarchyHelper.RecalculateParentHierarchyIDs; it is exposed through
        /// IHierarchy and written back only by RecalculateParentHierarchyIDs and Store.
        /// </summary>
        private string _parentHierarchyIDs;
        private TestRunState _state;
        private int _testEnvironmentID;
        private int _testPlanID;
        /// <summary>
        /// The three user fields hold SamName strings rather than User objects; the matching
        /// properties resolve them through UserManager when read.
        /// </summary>
        private string _userFinishedSamName;
        private string _userLastEditedSamName;
        private string _userStartedSamName;

        private DateTime? _validFrom;
        private DateTime? _validTo;

        /// <summary>
        /// Also used as the object type key for attachments, attributes and the persistent cache,
        /// so changing it would detach those records from existing runs.
        /// </summary>
        public override string TableName => "TestRuns";

        /// <summary>
        /// Used as the hierarchy type name of a run.
        /// </summary>
        public override string ShortTableName => "TR";

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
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

        /// <summary>
        /// Each read asks UserManager for the user by stored SamName; the setter stores null for a
        /// null or empty user, so assigning an empty user clears the stored name.
        /// </summary>
        public User UserStarted
        {
            get
            {
                return Project.UserManager.GetUserBySamName(_userStartedSamName);
            }
            set
            {
                _userStartedSamName = IsNullOrEmpty(value) ? null : value.SamName;
            }
        }

        public User UserLastEdited
        {
            get
            {
                return Project.UserManager.GetUserBySamName(_userLastEditedSamName);
            }
            set
            {
                _userLastEditedSamName = IsNullOrEmpty(value) ? null : value.SamName;
            }
        }

        public User UserFinished
        {
            get
            {
                return Project.UserManager.GetUserBySamName(_userFinishedSamName);
            }
            set
            {
                _userFinishedSamName = IsNullOrEmpty(value) ? null : value.SamName;
            }
        }

        public TestRunState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Runs the root planned test unit query on every read; it gives the same answer as
        /// HasRootPlannedTestUnits.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return GetRootPlannedTestUnits().Count > 0;
            }
        }

        /// <summary>
        ///     determines, if the test run is the latest of it's environment
        /// </summary>
        public bool IsLatest
        {
            // An unsaved run counts as latest. Otherwise the run is latest only when it is the
            // first entry of its environment's TestRuns; CompareTo orders runs by descending ID,
            // so a collection sorted with it holds the highest ID first. A missing environment or
            // an empty list yields false.
            get
            {
                if (IsEmpty)
                {
                    return true;
                }
                TestEnvironment testEnvironment = TestEnvironment;
                if (testEnvironment == null)
                {
                    return false;
                }
                TestRunCollection testRuns = testEnvironment.TestRuns;
                if (testRuns == null)
                {
                    return false;
                }
                if (testRuns.Count <= 0)
                {
                    return false;
                }
                return testRuns[0].ID == ID;
            }
        }

        /// <summary>
        /// just for performance
        /// </summary>
        public int TestPlanID
        {
            // Returns the stored ID without loading the plan, unlike the TestPlan property.
            get
            {
                return _testPlanID;
            }
        }

        /// <summary>
        /// just for performance
        /// </summary>
        public int TestEnvironmentID
        {
            // Returns the stored ID without loading the environment, unlike the TestEnvironment
            // property.
            get
            {
                return _testEnvironmentID;
            }
        }

        public TestPlan TestPlan
        {
            get
            {
                return Project.TestPlanManager.GetTestPlanByID(_testPlanID);
            }
            // A null plan stores 0, which the getter's lookup then resolves to whatever the
            // manager returns for ID 0.
            set
            {
                _testPlanID = value?.ID ?? 0;
            }
        }

        public TestEnvironment TestEnvironment
        {
            get
            {
                return Project.TestEnvironmentManager.GetTestEnvironmentByID(_testEnvironmentID);
            }
            // A null environment stores 0; ParentDynamicSettingsProvider then falls back to the
            // test plan.
            set
            {
                _testEnvironmentID = value?.ID ?? 0;
            }
        }

        public PredefinedTestEnvironment.PredefinedTestEnvironment PredefinedTestEnvironment
        {
            get
            {
                // Matches the predefined environment by the current environment's name; with no
                // environment the name passed is null.
                return Project.TestEnvironmentManager.GetPredefinedTestEnvironmentByName(TestEnvironment?.Name);
            }
        }


        public PlannedTestCaseVariant LastPerformedPlannedTestCaseVariant
        {
            get
            {
                // Resolved through TestRunManager on each read from the stored variant ID.
                return Project.TestRunManager.GetPlannedTestCaseVariantByID(_lastPerformedPlannedTestCaseVariantID);
            }
            set
            {
                // A null variant stores 0, which Store writes as DBNull.
                _lastPerformedPlannedTestCaseVariantID = value?.ID ?? 0;
            }
        }

        public bool HasRootPlannedTestUnits
        {
            get
            {
                return GetRootPlannedTestUnits().Count > 0;
            }
        }

        public DateTime? ValidFrom
        {
            get
            {
                return _validFrom;
            }
            set
            {
                _validFrom = value;
            }
        }

        public DateTime? ValidTo
        {
            get
            {
                return _validTo;
            }
            set
            {
                _validTo = value;
            }
        }

        #region IAttachmentAware implementation

        /// <summary>
        /// Removes every attachment of this run through the static AttachmentManager, keyed by this
        /// object.
        /// </summary>
        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }

        int ISimpleAttachmentAware.ID
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Attachments are keyed by ID plus TableName, so the type reported here is the table name
        /// "TestRuns".
        /// </summary>
        string ISimpleAttachmentAware.Type
        {
            get
            {
                return TableName;
            }
        }

        public AttachmentCollection Attachments
        {
            get
            {
                return Project.AttachmentManager.GetAttachmentsForObject(this);
            }
        }

        public AttachmentCollection EffectiveInheritedAttachments
        {
            get
            {
                // Combines this run's attachments with those inherited from its parents, as
                // computed by the shared inheritance helper.
                return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
            }
        }

        #endregion

        #region IAttributeAware implementation

        /// <summary>
        /// The default style for child elements is kept in the global dynamic settings under a
        /// fixed key as the style ID; it is read back by ID on each access.
        /// </summary>
        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
        {
            get
            {
                return Project.AttributeManager.GetAttributeStyleByID(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"].ToInt32());
            }
            // A null style stores 0. The value stays in the settings object until
            // StoreDefaultAttributeStyleForChildElements or Store flushes it.
            set
            {
                ((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value?.ID ?? 0;
            }
        }

        /// <summary>
        /// Runs have no alternative default style: the getter always returns null and the setter
        /// discards the value.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// The effective default for a run comes from the project-wide attribute style settings for
        /// TestRuns, not from the child-element setting stored on this run.
        /// </summary>
        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
        {
            get
            {
                return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestRuns);
            }
        }

        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Persists the global dynamic settings, which include the child-element default style
        /// written by the setter above.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
        }

        void IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObject(this);
            }
        }

        /// <summary>
        /// Includes promoted attributes found deeper below this run, as computed by
        /// AttributeManager.
        /// </summary>
        public AttributeCollection PromotedAttributesDeep
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
            }
        }

        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, field);
        }

        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        /// <summary>
        /// Attributes inherit from the test plan, matching the permission parent rather than the
        /// hierarchy parent.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware => TestPlan;

        /// <summary>
        /// Children are the planned test cases exposed by the root planned test units collection;
        /// the units themselves are not listed here.
        /// </summary>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> children = new List<IAttributeAware>();
                children.AddRange(GetRootPlannedTestUnits().PlannedTestCases.ToArray());
                return children.ToArray();
            }
        }

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get
            {
                return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
            }
        }

        int IAttributeAware.ID => ID;

        string IAttributeAware.Type => TableName;

        AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);

        #endregion


        #region IComparable implementation

        /// <summary>
        /// A non-run argument sorts this run after a TestEnvironment (returns 1) and compares equal
        /// to anything else, including null.
        /// </summary>
        public int CompareTo(object obj)
        {
            TestRun testRun = obj as TestRun;
            if (testRun == null)
            {
                if (obj is TestEnvironment)
                {
                    return 1;
                }
                return 0;
            }
            return CompareTo(testRun);
        }

        /// <summary>
        /// Orders by descending ID, then by ordinal name for equal IDs. Example: this run has ID 5
        /// and other has ID 9; 5.CompareTo(9) is -1, times -1 gives 1, so run 5 sorts after run 9.
        /// </summary>
        public int CompareTo(TestRun other)
        {
            if (_id.CompareTo(other._id) == 0)
            {
                return string.CompareOrdinal(_name, other._name);
            }
            return _id.CompareTo(other._id) * -1;
        }

        #endregion

        #region IDescriptionAware implementation

        /// <summary>
        /// Plain text form of the HTML description, with image paths expanded.
        /// </summary>
        public String PlainTextDescription
        {
            get
            {
                return GetPlainTextDescription(ImageExpandMode.Expand);
            }
        }

        /// <summary>
        /// Returns the stored HTML description with image folder placeholders replaced according to
        /// expandImagePaths.
        /// </summary>
        public String GetDescription(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Same expansion as GetDescription but on the stored raw text, which holds Markdown source
        /// when Markdown mode was active at assignment.
        /// </summary>
        public String GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
        }

        /// <summary>
        /// Checks the stored HTML directly, without placeholder expansion.
        /// </summary>
        public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

        public String Description
        {
            get
            {
                return GetDescription(ImageExpandMode.Expand);
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// In Markdown mode this returns the stored source text, falling back to the HTML
        /// Description when the source is null or empty, for example for text saved before Markdown
        /// mode was switched on. In any other mode it returns the HTML Description.
        /// </summary>
        public String DescriptionRaw
        {
            get
            {
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                {
                    return Description;
                }
                string raw = GetDescriptionRaw(ImageExpandMode.Expand);
                if (!string.IsNullOrEmpty(raw))
                {
                    return raw;
                }
                return Description;
            }
            // Always stores the raw value; in Markdown mode the HTML description is produced by
            // converting it, otherwise both fields receive the same text. The conversion uses the
            // mode current at assignment time.
            set
            {
                _descriptionRaw = value;
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        /// <summary>
        /// Takes the expanded HTML Description, strips tags and then decodes HTML entities.
        /// </summary>
        public String GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }



        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(ImageExpandMode.Expand);
            }
        }

        /// <summary>
        /// Delegates to the shared inheritance helper, which combines this run's description with
        /// those of its parents.
        /// </summary>
        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Builds the full inherited description first, then tests whether the resulting HTML is
        /// empty.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); 

        #endregion

        /// <summary>
        /// Finds the planned test case in this run that belongs to the given test case, through
        /// TestRunManager.
        /// </summary>
        public PlannedTestCase GetPlannedTestCaseForTestCase(TestCase testCase)
        {
            return OwningManager.Project.TestRunManager.GetPlannedTestCaseForTestCase(this, testCase);
        }

        #region IDynamicSettingsProvider implementation

        /// <summary>
        /// Settings resolution climbs to the environment when one is set, otherwise to the test
        /// plan, and ends at the project as root.
        /// </summary>
        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                TestEnvironment testEnvironment = TestEnvironment;
                if (IsNullOrEmpty(testEnvironment))
                {
                    return TestPlan;
                }
                return testEnvironment;
            }
        }

        public IDynamicSettingsProvider RootSettingsProvider
        {
            get
            {
                return Project;
            }
        }

        /// <summary>
        /// Each of the three settings scopes (global, user, machine) is created on first access and
        /// kept for the life of this object; Store flushes all three, creating any that were never
        /// read.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

        public ISettingsArrayAccess DynamicSettingsUser => _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));

        public ISettingsArrayAccess DynamicSettingsUserMachine => _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));

        int IDynamicSettingsProvider.OwnerID => ID;

        /// <summary>
        /// Uses the runtime type name, so a subclass would store its settings under its own type
        /// name.
        /// </summary>
        string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

        #endregion

        #region IPersistentCacheAware implementation

        int IPersistentCacheAware.ID => ID;

        string IPersistentCacheAware.Type => TableName;

        /// <summary>
        /// Cache items are stored per object by ID and TableName; every getter and setter below
        /// forwards to PersistentCacheManager with this run as owner.
        /// </summary>
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

        /// <summary>
        /// Removes all persistent cache entries owned by this run.
        /// </summary>
        void IPersistentCacheAware.ClearCache()
        {
            Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
        }

        // get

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

        // set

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

        // get

        string[] IPersistentCacheAware.GetCacheValueStringArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
        }

        int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
        }

        // set
        void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
        {
            Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
        }

        #endregion

        #region IPlannedTestCaseVariantsDeepProvider implementation

        /// <summary>
        /// this is required for the interface implementation<br/>
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            // Native builds the variant list here from the database; Precalculated asks
            // TestContainerManager for its generic result and gives an empty collection when the
            // run has no owning manager. Any other method value throws.
            switch (itemGetInformation.ItemGetMethod)
            {
                case ItemGetMethod.Native:
                    return getAllPlannedTestCaseVariantsDeepFlatNative(itemGetInformation);
                case ItemGetMethod.Precalculated:
                    return OwningManager?.Project.TestContainerManager.GetGenericAllPlannedTestCaseVariantsDeepFlat(this, itemGetInformation) ?? new PlannedTestCaseVariantCollection();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// this is required for the interface implementation<br/>
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            // Builds the result items for this run's variants through a new controller;
            // addNotTestedOnesToo controls whether untested variants appear.
            return new TestResultItemController(Project).GetAllPlannedTestCaseVariantResultItemsDeepFlat(this, itemGetInformation, addNotTestedOnesToo);
        }

        /// <summary>
        /// ProjectName, LogoImageBase64, ElementID and ElementName supply header data for reports
        /// built from this run.
        /// </summary>
        public string ProjectName
        {
            get { return Project.Name; }
        }

        public string LogoImageBase64
        {
            get { return Project.Settings.ReportSettings.CompanyLogoBase64; }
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
                // Uses the possibly cached cumulated result with no user state; a null or empty
                // cumulation gives a null name, as does a cumulation without a result.
                TestResultCumulationInfo cumulation = ((ITestResultAware) this).GetCumulatedTestResult(null);
                return TestResultCumulationInfoHelper.IsNullOrEmpty(cumulation)
                           ? null
                           : cumulation.TestResult?.Name;
            }
        }

        #endregion

        #region ITestResultAware implementation

        /// <summary>
        /// Results roll up to the test environment, so the parent result ID is the environment ID.
        /// </summary>
        int ITestResultAware.ParentTestResultID
        {
            get
            {
                return _testEnvironmentID;
            }
        }

        ITestResultAware ITestResultAware.ParentTestResultAware
        {
            get
            {
                return TestEnvironment;
            }
        }

        /// <summary>
        /// Result children are the root planned test units; deeper units are reached through their
        /// own children.
        /// </summary>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                List<ITestResultAware> children = new List<ITestResultAware>();
                children.AddRange(GetRootPlannedTestUnits().ToArray());
                return children.ToArray();
            }
        }

        /// <summary>
        /// A run never carries a result of its own; only cumulation from its units counts.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;
        /// <summary>
        /// Lets TestResultController decide whether a cached cumulation can be used or a live
        /// calculation is needed.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        /// <summary>
        ///     regularly worst, cascades to all children
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            // With no root units the result is the Empty result. Otherwise the fold starts from
            // the Null result and merges each unit's live cumulation, passing the unit's relevance
            // so irrelevant units can be skipped by the merge; the message names this run for
            // logging. The final check converts a remaining Null or Empty outcome as
            // TestResultController decides.
            PlannedTestUnitCollection rootPlannedTestUnits = GetRootPlannedTestUnits();
            if (rootPlannedTestUnits.Count <= 0)
            {
                return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
            }
            TestResultCumulationInfo cumulation = TestResultCumulationInfo.Create(TestResult.GetNull(Project));
            cumulation = rootPlannedTestUnits.Aggregate(cumulation,
                                                        (current, unit) =>
                                                        TestResultMergeController.MergeTestResults(Project, current,
                                                                                                   ((ITestResultAware)unit).
                                                                                                       GetLiveCalculatedCumulatedTestResult(userState
                                                                                                                               ),
                                                                                                   ((ITestResultAware)unit).IsRelevantForParent,
                                                                                                   $"Test run {ID} '{Name}'."));
            return TestResultController.CheckTransformNullEmpty(Project, cumulation);
        }

        /// <summary>
        /// Cache handling of the cumulated result is kept by TestResultController, keyed by this
        /// run.
        /// </summary>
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
        ///     result can be cached, this is also used for the rollup - so be careful with optimizations here!
        /// </summary>
        public IsResultToAddRelevantForParent IsRelevantForParent
        {
            // LatestFinished and AllFinished count only a run whose State is Finished; Latest, All
            // and AllAllowDuplicates count every run. Example: in AllFinished mode a run still in
            // Unstarted returns No. An unknown mode throws.
            get
            {
                switch (Project.Settings.TestRunCumulationMode)
                {
                    case TestRunCumulationMode.LatestFinished:
                        return _state == TestRunState.Finished ? IsResultToAddRelevantForParent.Yes : IsResultToAddRelevantForParent.No;
                    case TestRunCumulationMode.Latest:
                        return IsResultToAddRelevantForParent.Yes;
                    case TestRunCumulationMode.AllFinished:
                        return _state == TestRunState.Finished ? IsResultToAddRelevantForParent.Yes : IsResultToAddRelevantForParent.No;
                    case TestRunCumulationMode.All:
                        return IsResultToAddRelevantForParent.Yes;
                    case TestRunCumulationMode.AllAllowDuplicates:
                        return IsResultToAddRelevantForParent.Yes;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region ITitle and IVisualPathProvider implementation

        /// <summary>
        /// Title is another name for Name in both directions.
        /// </summary>
        public string Title
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// Never null, so it is usable directly in display strings.
        /// </summary>
        public string TitleIntelligent => Name ?? "";

        /// <summary>
        /// Builds "environment path, separator, name" and trims the ends. Example: with no
        /// environment the text is two spaces followed by Name, which Trim reduces to Name alone.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                TestEnvironment testEnvironment = TestEnvironment;
                return $"{(testEnvironment == null ? string.Empty : testEnvironment.FullVisualPath)} {(testEnvironment == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        /// <summary>
        /// Only the environment's path, or an empty string when no environment is set.
        /// </summary>
        public string FullVisualParentPath
        {
            get
            {
                TestEnvironment testEnvironment = TestEnvironment;
                if (testEnvironment != null)
                {
                    return testEnvironment.FullVisualPath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same shape as FullVisualPath but uses the environment's numbered path.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                TestEnvironment testEnvironment = TestEnvironment;
                return $"{(testEnvironment == null ? string.Empty : testEnvironment.NumberedFullVisualPath)} {(testEnvironment == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        #endregion

        #region IHierarchy implementation

        /// <summary>
        /// Hierarchy identity is the run ID with type "TR".
        /// </summary>
        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        /// <summary>
        /// The hierarchy parent is the test environment, read both as an object and as the raw ID.
        /// </summary>
        IHierarchy IHierarchy.ParentHierarchyItem => TestEnvironment;

        int IHierarchy.ParentHierarchyItemID => _testEnvironmentID;

        /// <summary>
        /// Hierarchy children are only the root planned test units.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                var childHierarchyItems = new List<IHierarchy>();
                childHierarchyItems.AddRange(GetRootPlannedTestUnits().ToArray());
                return childHierarchyItems.ToArray();
            }
        }

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        /// <summary>
        /// Refuses sealed runs, recomputes the parent chain, keeps it in the field and writes only
        /// that column with a parameterized UPDATE. It does not go through Store, so other unsaved
        /// changes on this object are not written and no user stamping or dependency checks run.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            EnsurePersistedRunNotVendorImported();
            string hierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = hierarchyIDs;
            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestRuns] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                                                 Project.DataQuerier.CreateParameterCollection(
                                                     ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@IDs",
                                                         hierarchyIDs),
                                                     ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)),
                                                 new DataCacheInformation("TestRuns"));
        }


        /// <summary>
        /// Runs cannot be moved to another parent through the hierarchy interface; any call throws.
        /// </summary>
        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            throw new NotApplicableException();
        }

        /// <summary>
        /// Runs report the test plan section as their hierarchy root.
        /// </summary>
        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion

        #region operations

        /// <summary>
        /// The before-load dependency check returns a context that is passed to the after-load
        /// check, so the pair acts as one bracketed operation around reading the row.
        /// </summary>
        public override void Load(DataRow row)
        {
            // hook available dependencies here
            var readInfo = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);
            // hook done

            base.Load(row);

            // Read before the other fields; it becomes null when the table has no
            // VendorImportSource column or the value is DBNull.
            VendorImportSource = ReadVendorImportSource(row);
            DBHelper.ReadField(out _testPlanID, row["TestPlanID"]);
            DBHelper.ReadField(out _testEnvironmentID, row["TestEnvironmentID"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _dateStarted, row["DateStarted"]);
            DBHelper.ReadField(out _dateFinished, row["DateFinished"]);
            // State is stored by enum name; a missing or unreadable value becomes Unstarted.
            DBHelper.ReadField(out _state, row["State"], EnumMode.Name, TestRunState.Unstarted);
            // Records the loaded state so Store(DataRow) can see whether the run becomes Finished
            // during this object's life.
            _initialState = _state;
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _userFinishedSamName, row["UserFinishedSamName"]);
            DBHelper.ReadField(out _userLastEditedSamName, row["UserLastEditedSamName"]);
            DBHelper.ReadField(out _userStartedSamName, row["UserStartedSamName"]);
            // The column uses the "Runnable" naming that the database applies to what this code
            // calls planned objects.
            DBHelper.ReadField(out _lastPerformedPlannedTestCaseVariantID, row["LastPerformedRunnableTestCaseVariantID"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _validFrom, row["ValidFrom"]);
            DBHelper.ReadField(out _validTo, row["ValidTo"]);

            // hook available dependencies here
            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, readInfo);
            // hook done
        }

        /// <summary>
        /// Writes this object's fields into the given row. A row that already carries a
        /// VendorImportSource is refused before anything is written. The user stamps are set before
        /// the field writes so that they reach the row in this same call.
        /// </summary>
        protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
        {
            // Checks the row as read from the database, so a run sealed after this object was
            // loaded is still refused.
            if (ReadVendorImportSource(row) != null)
                throw VendorImportReadOnly();
            base.Store(row, storeOptions);
            if (IsEmpty)
            {
                // Only a run that has never been saved gets its starting user stamped.
                UserStarted = Project.Context.Host.CurrentUser;
            }
            UserLastEdited = Project.Context.Host.CurrentUser;
            // UserFinished is stamped only when the run is Finished now but was not Finished when
            // loaded or copied.
            if (State == TestRunState.Finished && _initialState != TestRunState.Finished)
            {
                UserFinished = Project.Context.Host.CurrentUser;
            }
            row["TestPlanID"] = DBHelper.WriteField(_testPlanID);
            row["TestEnvironmentID"] = DBHelper.WriteField(_testEnvironmentID);
            row["Name"] = DBHelper.WriteField(_name);
            row["DateStarted"] = DBHelper.WriteField(_dateStarted);
            row["DateFinished"] = DBHelper.WriteField(_dateFinished);
            // Written by declared name, matching how Load reads it with EnumMode.Name.
            row["State"] = DBHelper.WriteField(_state.DeclaredName());
            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["UserFinishedSamName"] = DBHelper.WriteField(_userFinishedSamName);
            row["UserLastEditedSamName"] = DBHelper.WriteField(_userLastEditedSamName);
            row["UserStartedSamName"] = DBHelper.WriteField(_userStartedSamName);
            // Zero or negative IDs become DBNull rather than a reference to a missing variant.
            row["LastPerformedRunnableTestCaseVariantID"] = DBHelper.WriteField(_lastPerformedPlannedTestCaseVariantID, NullBehaviour.DBNullForZeroOrZeroizedOrNegativeForInteger);
            // A null hierarchy ID string is written as an empty value instead of DBNull.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBEmptyForNull);
            row["ValidFrom"] = DBHelper.WriteField(_validFrom);
            row["ValidTo"] = DBHelper.WriteField(_validTo);
        }

        /// <summary>
        /// Saves the run and its three settings scopes, bracketed by before-store and after-store
        /// dependency checks. The completion check reads the old State from the database row before
        /// Store(row) overwrites it, so this order must be kept. Any notification goes out last,
        /// after everything is saved.
        /// </summary>
        public override void Store(DBObjectStoreOptions? storeOptions = null)
        {
            // Checks only the in-memory flag here; Store(DataRow) checks the database value as
            // well.
            EnsureNotVendorImported();
            // hook available dependencies here
            var storeInfo = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);
            // hook done

            var completion = Project.Context.Host as ITestRunCompletionNotification;
            // Becomes true only when this save moves a persisted run into Finished and the host
            // can be notified.
            bool completed = false;
            // The updater opens the row with this ID; CheckGetOrAddNewRow gives that row, or adds
            // a new one for an unsaved run.
            using (IAdoNetUpdater adoNetCommandTarget = Project.DataQuerier.CreateUpdater())
            {
                adoNetCommandTarget.Open(
                    new DataCacheInformation("TestRuns"),
                    $"SELECT * FROM [TestRuns] WHERE [ID]={ID}");
                DataRow row = adoNetCommandTarget.CheckGetOrAddNewRow();
                // A completion is possible only when the host implements the notification
                // interface, the run already exists, the row came from the database rather than
                // being newly added, and State is Finished.
                bool isStateTransitionFinished = completion != null &&
                    !IsEmpty &&
                    row.RowState != DataRowState.Detached &&
                    row.RowState != DataRowState.Added &&
                    State == TestRunState.Finished;
                if (isStateTransitionFinished)
                {
                    TestRunState previousState;
                    // Example: the stored row holds Unstarted and State is now Finished, so
                    // completed becomes true; if the row already holds Finished, re-saving does
                    // not notify again.
                    DBHelper.ReadField(out previousState, row["State"], EnumMode.Name, TestRunState.Unstarted);
                    completed = previousState != TestRunState.Finished;
                }
                Store(row);
                // _id is passed by reference so the updater can assign the ID of a newly inserted
                // row.
                adoNetCommandTarget.Update(ref _id, "TestRuns");
            }
            // The settings are flushed after the row update, when ID holds the stored row's ID
            // that the settings report as OwnerID.
            base.Store(storeOptions);
            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();
            // hook available dependencies here
            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject
            }, storeInfo);
            // hook done
            if (!completed || completion == null)
            {
                // No notification without a first transition to Finished or without a host that
                // accepts it.
                return;
            }
            // While a release review transaction is open, the notice waits until that transaction
            // has committed and closed; otherwise it goes out at once.
            var releaseTransaction = ReleaseReviewTransaction.Current(Project);
            if (releaseTransaction == null)
            {
                completion.NotifyRunCompleted(this);
                return;
            }
            releaseTransaction.OnCommittedAfterClose(() => completion.NotifyRunCompleted(this));
        }

        /// <summary>
        /// An unsaved run has nothing to reload. If the row is no longer in the database, the
        /// object keeps its current values.
        /// </summary>
        public override void Reload()
        {
            if (IsEmpty)
            {
                return;
            }
            DataAccessProtector.Protect(
                Project,
                () =>
                {
                    DataRow row = Project.TestRunManager.GetTestRunByIDCore(ID);
                    if (row != null)
                    {
                        Load(row);
                    }
                });
        }

        /// <summary>
        /// result can be cached
        /// </summary>
        /// <returns></returns>
        private PlannedTestCaseVariantCollection getAllPlannedTestCaseVariantsDeepFlatNative(ItemGetInformation itemGetInformation)
        {
            // Builds the flat list of this run's variants and applies the filter on every call.
            // The unfiltered expansion is cached in the optional ad hoc cache under a key made of
            // this run's ID and the filter text, so different filters use different entries.
            // Timing for the lookup, the expansion, the filter and the total is logged.
            var total = Stopwatch.StartNew();
            string cacheKey = $"gaptcvdfc-tr-{ID}{itemGetInformation.Filter}";
            var cachedCollection = itemGetInformation.AdHocCache?.GetValue(cacheKey) as PlannedTestCaseVariantCollection;
            bool cacheHit = cachedCollection != null;
            if (cachedCollection == null)
            {
                var deepLookup = Stopwatch.StartNew();
                // Loads every planned test case under this run, at any depth.
                var plannedTestCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(this);
                deepLookup.Stop();
                bool useTestVariants = Project.Settings.UseTestVariants;
                cachedCollection = new PlannedTestCaseVariantCollection();
                var variantExpansion = Stopwatch.StartNew();
                // One query fetches all variants of the run, ordered by OrderPosition then ID, and
                // groups them by planned test case. A case with no variants yields an empty group
                // from the lookup.
                var variants = Project.TestRunManager.GetPlannedTestCaseVariants(
                        "SELECT v.* FROM [RunnableTestCaseVariants] v INNER JOIN [RunnableTestCases] c ON c.[ID]=v.[RunnableTestCaseID] WHERE c.[TestRunID]=" + ID +
                        " ORDER BY v.[OrderPosition], v.[ID]")
                    .ToLookup(variant => variant.PlannedTestCaseID);
                foreach (PlannedTestCase plannedTestCase in plannedTestCases)
                {
                    // Cancellation is checked once per planned test case, so long expansions can
                    // be stopped between cases.
                    CancelHelper.CheckThrowCancel(itemGetInformation.Cancelable);
                    // With test variants enabled, every variant of each case is added in query
                    // order.
                    if (useTestVariants)
                    {
                        cachedCollection.AddRange(variants[plannedTestCase.ID]);
                    }
                    else
                    {
                        // Without test variants only the relevant variants are kept. If any
                        // variant has execution data, the primary variant plus every variant with
                        // data are added. Example: A is primary without data, B has data, C has
                        // neither; A and B are added. Otherwise a single primary is added alone,
                        // and any other case goes to the helper.
                        var tused = variants[plannedTestCase.ID].ToArray();
                        var vs = tused.Where(variant => variant.IsPrimary).ToArray();
                        if (tused.Any(variant => variant.HasExecutionDataRow))
                        {
                            // The primary is the first variant flagged IsPrimary, else the case's
                            // PrimaryVariant; when neither exists the ID is null and only variants
                            // with execution data are added.
                            int? primaryId = (vs.FirstOrDefault() ?? plannedTestCase.PrimaryVariant)?.ID;
                            cachedCollection.AddRange(tused.Where(variant => variant.ID == primaryId || variant.HasExecutionDataRow));
                        }
                        else if (vs.Length == 1)
                        {
                            cachedCollection.Add(vs[0]);
                        }
                        else
                        {
                            // as we are not allowed to produce an empty list of variants
                            // we need to treat this as a special case - for now we add all items and let the filter do its job
                            TestRunPrimaryVariantCollectionHelper.Add(cachedCollection, plannedTestCase, this);
                        }
                    }
                }
                // Only the cache-miss path reaches here, so the expansion timing and the cache
                // write happen once per key.
                variantExpansion.Stop();
                itemGetInformation.AdHocCache?.SetValue(cacheKey, cachedCollection);
                LogCentral.Current.LogInfo($"[ReportTiming] {nameof(TestRun)}.{nameof(getAllPlannedTestCaseVariantsDeepFlatNative)} loaded {plannedTestCases.Count} planned test cases for TestRunID='{ID}' in '{deepLookup.Elapsed}' ({deepLookup.ElapsedMilliseconds} ms) and expanded them to {cachedCollection.Count} variants in '{variantExpansion.Elapsed}' ({variantExpansion.ElapsedMilliseconds} ms).");
            }
            var filterProcessingTime = Stopwatch.StartNew();
            // Applied on cache hits as well as misses, to the same collection object that was
            // cached.
            TestRunFilterHelper.CheckApplyFilter(cachedCollection, itemGetInformation.Filter);
            filterProcessingTime.Stop();
            total.Stop();
            LogCentral.Current.LogInfo($"[ReportTiming] {nameof(TestRun)}.{nameof(getAllPlannedTestCaseVariantsDeepFlatNative)} finished for TestRunID='{ID}' in '{total.Elapsed}' ({total.ElapsedMilliseconds} ms). CacheHit={cacheHit}, ResultCount={cachedCollection.Count}, Filter='{itemGetInformation.Filter}', FilterTime='{filterProcessingTime.Elapsed}' ({filterProcessingTime.ElapsedMilliseconds} ms).");
            return cachedCollection;
        }

        #endregion

        #region own methods

        /// <summary>
        /// evaluates the highest position number of all toplevel planned test suites of this test run
        /// </summary>
        /// <returns></returns>
        internal int GetHighestRootPlannedTestSuitOrderPosition()
        {
            // Takes the highest OrderPosition among suites of this run whose ParentID is NULL,
            // that is, the top-level suites.
            int position =
                ConvertHelper.ToInt32(
                Project.DataQuerier.ExecuteValue(
                    @"SELECT MAX([OrderPosition])
                            FROM [RunnableTestSuits]
                            WHERE [TestRunID]=" + ID + @" AND [ParentID] IS NULL",
                    new DataCacheInformation("RunnableTestSuits")));
            return position;
        }

        /// <summary>
        /// Points the run at the named environment of its test plan, creating the environment from
        /// the predefined template of that name when the plan has none. A blank name means the
        /// project's default predefined environment name. Only the environment ID changes; the run
        /// itself is not stored here.
        /// </summary>
        public void CheckSetEnvironment(string environmentName)
        {
            environmentName = string.IsNullOrWhiteSpace(environmentName)
                ? Project.TestEnvironmentManager.GetDefaultPredefinedEnvironmentName()
                : environmentName.Trim();
            var environment = TestEnvironment;
            // Names compare case-insensitively after trimming. Example: the current environment is
            // "QA" and the argument is " qa "; it trims to "qa", which matches, so nothing
            // changes.
            if (IsNullOrEmpty(environment) || string.Compare(environment.Name, environmentName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                var foundEnvironment = Project.TestEnvironmentManager.GetTestEnvironmentByName(TestPlan, environmentName);
                if (IsNullOrEmpty(foundEnvironment))
                {
                    // The new environment is stored right away so it has an ID before the run
                    // refers to it.
                    foundEnvironment = Project.TestEnvironmentManager.CreateNewTestEnvironment();
                    foundEnvironment.TestPlan = TestPlan;
                    Project.TestEnvironmentManager.FillFromPredefined(foundEnvironment, environmentName);
                    foundEnvironment.Store();
                    _testEnvironmentID = foundEnvironment.ID;
                }
                else
                {
                    _testEnvironmentID = foundEnvironment.ID;
                }
            }
        }

        /// <summary>
        /// Deletes the run together with its planned test cases and units and the related retest
        /// records, bracketed by before-delete and after-delete dependency checks that share one
        /// context.
        /// </summary>
        public override void Delete()
        {
            EnsurePersistedRunNotVendorImported();
            // hook available dependencies here
            var deleteInfo = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);
            // hook done

            Project.DataQuerier.ExecuteNonQuery(
                @"UPDATE [TestRuns] SET [LastPerformedRunnableTestCaseVariantID] = NULL WHERE [ID]=" + ID,
                new DataCacheInformation("TestRuns"));

            // Planned test cases are deleted before the planned test units that contain them.
            foreach (PlannedTestCase plannedTestCase in TestRunManager.GetAllPlannedTestCasesDeepFlat(this))
            {
                plannedTestCase.Delete();
            }
            foreach (PlannedTestUnit plannedTestUnit in GetAllPlannedTestUnitsDeepFlat())
            {
                plannedTestUnit.Delete();
            }
            // The run row is removed only after all its planned children are gone.
            Project.DataQuerier.ExecuteNonQuery("DELETE FROM [TestRuns] WHERE [ID]=" + ID,
                                                 new DataCacheInformation("TestRuns"));
            // Retest bookkeeping rows keyed by this run are removed after the run row.
            Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [RetestCreations] WHERE [TestRunID]=" + ID);
            Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [RetestRunProvenance] WHERE [TestRunID]=" + ID);
            base.Delete();

            // hook dependencies for after delete here
            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, deleteInfo);
            // hook done
        }

        /// <summary>
        /// Empties the run by deleting all planned test cases and then all planned test units,
        /// while keeping the run itself.
        /// </summary>
        public void Clear()
        {
            EnsurePersistedRunNotVendorImported();
            GetAllPlannedTestCases().ForEach(rtc => rtc.Delete());
            GetAllPlannedTestUnits().ForEach(rts => rts.Delete());
        }

        /// <summary>
        /// The GetAll methods below forward to TestRunManager with this run.
        /// </summary>
        public PlannedTestUnitCollection GetRootPlannedTestUnits()
        {
            return Project.TestRunManager.GetRootPlannedTestUnits(this);
        }

        public PlannedTestUnitCollection GetAllPlannedTestUnits()
        {
            return Project.TestRunManager.GetAllPlannedTestUnits(this);
        }

        public PlannedTestCaseCollection GetAllPlannedTestCases()
        {
            return Project.TestRunManager.GetAllPlannedTestCases(this);
        }

        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems()
        {
            return Project.TestRunManager.GetAllPlannedTestCaseResultItems(this);
        }

        /// <summary>
        /// Collects units depth-first: each root unit is added before its descendants, which the
        /// controller appends below it.
        /// </summary>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat()
        {
            PlannedTestUnitCollection units = new PlannedTestUnitCollection();
            foreach (PlannedTestUnit plannedSuit in GetRootPlannedTestUnits())
            {
                units.Add(plannedSuit);
                PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(plannedSuit, units);
            }
            return units;
        }

        /// <summary>
        /// Copies every persisted field including the initial state. The dynamic settings objects
        /// are copies bound to this run, not shared with the source, and inline images in the description are
        /// copied and their references rewritten for this object.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            // The cast throws InvalidCastException when source is not a TestRun.
            base.CopyFrom(source, attributeMaterialization);
            var src = (TestRun)source;
            _name = src._name;
            _dateStarted = src._dateStarted;
            _dateFinished = src._dateFinished;
            _state = src._state;
            // Copying the initial state makes Store treat a later Finished state of the copy the
            // same way it would for the source.
            _initialState = src._initialState;
            _description = src._description;
            _descriptionRaw = src._descriptionRaw;
            _testPlanID = src._testPlanID;
            _testEnvironmentID = src._testEnvironmentID;
            _userStartedSamName = src._userStartedSamName;
            _userLastEditedSamName = src._userLastEditedSamName;
            _userFinishedSamName = src._userFinishedSamName;
            _lastPerformedPlannedTestCaseVariantID = src._lastPerformedPlannedTestCaseVariantID;
            _parentHierarchyIDs = src._parentHierarchyIDs;
            ValidFrom = src.ValidFrom;
            ValidTo = src.ValidTo;

            // A settings scope is cloned only if the source had created it; otherwise the field
            // stays null and the scope is created on first access. After the clones, inline images
            // of the HTML description are copied and its references rewritten; the raw text is
            // left as copied.
            _dynamicSettings = (src._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUser = (src._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUserMachine = (src._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

            // inline images
            _description = InlineImageCopyController.CopyInlineImages(source, this, _description, InlineImageCopyController.RenameKind.Auto);
        }

        /// <summary>
        /// Set only from the row in Load; a non-null value marks the run as read-only.
        /// </summary>
        public string VendorImportSource { get; private set; }

        /// <summary>
        /// Marks a finished, already stored run as vendor-imported inside the current release
        /// review transaction. The source must be non-blank, at most 200 characters and free of
        /// control characters, and the transaction must be the project's current one. The state is
        /// then read again inside the transaction.
        /// </summary>
        internal void SealVendorImport(ReleaseReviewTransaction transaction, string source)
        {
            if (ID <= 0 ||
                State != TestRunState.Finished ||
                !ReferenceEquals(transaction, ReleaseReviewTransaction.Current(Project)) ||
                string.IsNullOrWhiteSpace(source) ||
                source.Length > 200 ||
                source.Any(char.IsControl))
                throw new Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException("InvalidVendorResultRun");
            // The query also requires VendorImportSource to be NULL, so an already sealed or
            // missing row gives a null value, which Convert.ToString turns into an empty string
            // and the check below rejects.
            var state = Convert.ToString(transaction.Value("SELECT [State] FROM [TestRuns] WHERE [ID]=@Id AND [VendorImportSource] IS NULL", ("@Id", ID)));
            if (!string.Equals(state, "Finished", StringComparison.Ordinal))
                throw new Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException("InvalidVendorResultRun");
            // Seal the canonical run directly: actor names are meaningless foreign
            // history and the ordinary run observers must not fire accept starts.
            transaction.Execute(
                "UPDATE [TestRuns] SET [VendorImportSource]=@Source, [UserStartedSamName]=NULL, [UserFinishedSamName]=NULL WHERE [ID]=@Id",
                ("@Source", source), ("@Id", ID));
            // Cached data is refreshed only once the transaction has completed, not here. This
            // object's own VendorImportSource is not changed by this method.
            transaction.InvalidateAfterCompletion(Project.DataQuerier);
        }

        /// <summary>
        /// Opens a new release review transaction for a deletion only when none is open and the
        /// TestRuns table has the VendorImportSource column; otherwise returns null, and the caller
        /// owns any transaction returned.
        /// </summary>
        internal static ReleaseReviewTransaction BeginDeletionWithImportGuard(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            if (ReleaseReviewTransaction.Current(project) != null || !project.DataQuerier.ContainsTableColumn("TestRuns", "VendorImportSource"))
                return null;
            return new ReleaseReviewTransaction(project);
        }

        /// <summary>
        /// Refuses metadata changes whose owner is, or belongs to, a sealed run. When the stored
        /// row is given and names a different owner, that previous owner is checked too, so
        /// metadata can be moved neither onto nor away from a sealed run.
        /// </summary>
        internal static void EnsureMetadataOwnerWritable(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int ownerId, string ownerType, DataRow stored = null)
        {
            CheckMetadataOwner(project.TestRunManager, ownerId, ownerType);
            // The second check runs only when the stored ObjectID is a boxed int and ObjectType a
            // string, and either differs from the new owner.
            if (stored?["ObjectID"] is int storedOwnerId && stored["ObjectType"] is string storedOwnerType &&
                (ownerId != storedOwnerId || !string.Equals(ownerType, storedOwnerType, StringComparison.OrdinalIgnoreCase)))
                CheckMetadataOwner(project.TestRunManager, storedOwnerId, storedOwnerType);
        }

        /// <summary>
        /// Finds the run that owns the given object and refuses it if sealed. IDs of zero or less
        /// and unknown or null types are not checked.
        /// </summary>
        private static void CheckMetadataOwner(TestRunManager manager, int id, string ownerType)
        {
            if (id <= 0) return;
            // The type name is trimmed at the end and upper-cased, so "RunnableTestCases " maps to
            // "RUNNABLETESTCASES". Each case walks from the object up to its run; a missing link
            // at any step gives null.
            TestRun run = ownerType?.TrimEnd().ToUpperInvariant() switch
            {
                "TESTRUNS" => manager.GetTestRunByID(id),
                "RUNNABLETESTSUITS" => manager.GetPlannedTestUnitByID(id)?.TestRun,
                "RUNNABLETESTCASES" => manager.GetPlannedTestCaseByID(id)?.TestRun,
                "RUNNABLETESTCASEVARIANTS" => manager.GetPlannedTestCaseVariantByID(id)?.PlannedTestCase?.TestRun,
                "RUNNABLETESTCASERESULTITEMS" => manager.GetPlannedTestCaseResultItemByID(id)?.PlannedTestCase?.TestRun,
                "RUNNABLETESTCASERESULTITEMDETAILS" => manager.GetPlannedTestCaseResultItemDetailByID(id)?.ResultItem?.PlannedTestCase?.TestRun,
                _ => null
            };
            run?.EnsureNotVendorImported();
        }

        /// <summary>
        /// Checks only the value loaded into this object.
        /// </summary>
        internal void EnsureNotVendorImported()
        {
            if (VendorImportSource != null)
                throw VendorImportReadOnly();
        }

        /// <summary>
        /// Adds a database check to the in-memory one, so a run sealed after this object was loaded
        /// is still refused; unsaved runs skip the database read.
        /// </summary>
        private void EnsurePersistedRunNotVendorImported()
        {
            EnsureNotVendorImported();
            if (ID <= 0)
                return;
            var stored = Project.TestRunManager.GetTestRunByIDCore(ID);
            if (stored != null && ReadVendorImportSource(stored) != null)
                throw VendorImportReadOnly();
        }

        /// <summary>
        /// One shared error code for every attempt to change a sealed run.
        /// </summary>
        private static SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException VendorImportReadOnly() =>
            new("VendorResultRunReadOnly");

        /// <summary>
        /// Returns null when the row's table lacks the column, and also for DBNull, since that is
        /// not a string.
        /// </summary>
        private static string ReadVendorImportSource(DataRow row) =>
            row.Table.Columns.Contains("VendorImportSource") ? row["VendorImportSource"] as string : null;

        #endregion
    }
}
