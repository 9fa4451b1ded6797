#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using BugTrackerApi;

#endregion

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    /// <summary>
    ///     Represents a test environment in SybeNix. A test environment is a distinct (set of) features, platforms, etc.
    ///     being tested.
    ///     For example: AccountingSoftware will have the test environments EN, FR and IT, each being a specific language
    ///     setting of the software.
    ///     Each test environment can contain multiple test runs in order to take measurements from different test runs in the
    ///     same testing iteration (and to be able to compare those).
    /// </summary>
    public class TestEnvironment
        : DBObjectBase,
            IComparable<TestEnvironment>,
            IComparable,
            ITestResultAware, /* TestRun - TestEnvironment hierarchy (latest test run is used for cumulation). */
            IHierarchy, /* TestRun - TestPlan - hierarchy plus this points to workflow in the tree then. */
            IPersistentCacheAware, /* cache per test environment is available. */
            IDescriptionAware, /* for descriptions of steps. */
            ITitle, /* for disambiguation of element names. */
            IDynamicSettingsProvider, /* It has individual settings. */
            IOrderPosition, /* We can be ordered inside test plan. */
            IVisualPathProvider, /* To know where we are. */
            ISimpleAttachmentAware, /* We can store attachments. */
            IReportingResultContainerAware, /* We are a base entity for reporting purposes. */
            IPlannedTestCaseVariantsDeepProvider, /* For counting of planned test case variants. */
            IAttributeAware
    {
        #region Fields (19)

        private string _description;
        private string _descriptionRaw;
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        private string _name;
        private int _orderPosition;
        private string _parentHierarchyIDs;
        private int _testPlanID;

        #endregion Fields

        #region Methods - Public (27)

        public Code.BusinessLogic.Attributes.Attribute GetAttribute(AttributeStyleField field)
        {
            throw new NotApplicableException();
        }

        public Code.BusinessLogic.Attributes.Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            throw new NotApplicableException();
        }

        public Code.BusinessLogic.Attributes.Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            throw new NotApplicableException();
        }

        /// <summary>
        ///     Gets the attributes of this test environment.
        /// </summary>
        public AttributeCollection Attributes => Project.AttributeManager.GetAttributesForObject(this);

        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
        {
            // The style ID is kept in the global dynamic settings. A missing value converts to an
            // ID of zero before the lookup.
            get => Project.AttributeManager.GetAttributeStyleByID(
                ConvertHelper.ToInt32(DynamicSettings["DefaultAttributeStyleForChildElements"]));
            // Clearing the style stores zero. The value is only written on the next flush, see
            // StoreDefaultAttributeStyleForChildElements.
            set => DynamicSettings["DefaultAttributeStyleForChildElements"] = value?.ID ?? 0;
        }

        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
        {
            get => null;
            set { }
        }

        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement =>
            Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestEnvironments);

        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            // Writes the pending global settings, including the child attribute style, without a
            // full store of the object.
            DynamicSettings.Flush();
        }

        AttributeCollection IAttributeAware.PromotedAttributes =>
            Project.AttributeManager.GetPromotedAttributesForObject(this);

        public AttributeCollection PromotedAttributesDeep =>
            Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes =>
            Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

        //test plan, or the project if there is none
        public IAttributeAware ParentAttributeAware
        {
            get
            {
                TestPlan testPlan = TestPlan;

                // With no test plan, attributes are inherited from the project.
                if (!IsNullOrEmpty(testPlan))
                {
                    return testPlan;
                }

                return Project;
            }
        }

        //all test runs of this environment
        public IAttributeAware[] ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> childAttributeAwares = new List<IAttributeAware>();

                childAttributeAwares.AddRange(TestRuns);

                return childAttributeAwares.ToArray();
            }
        }

        /// <summary>
        ///     Deletes all attributes of this test environment.
        /// </summary>
        public void DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <summary>
        ///     Copies the values of another test environment into this one.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);

            // The cast throws if the source is another type. The test plan, settings and hierarchy
            // IDs are not copied here.
            var other = (TestEnvironment)source;

            _name = other._name;
            _orderPosition = other._orderPosition;
            _description = other._description;
            _descriptionRaw = other._descriptionRaw;
        }

        public override IPermittableObject ParentPermittableObject => TestPlan;

        /// <summary>
        ///     Relative path to test environment inline images directory.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => @"TestEnvironment";

        /// <summary>
        ///     Gets a user readable name of the object type.
        /// </summary>
        public override string UserReadableObjectType => Resources.SR_TestEnvironment_UserReadableObjectType_Environment;

        /// <summary>
        ///     Gets the texts to ask the user before deleting.
        /// </summary>
        public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            return new DeleteQueryInfos
            {
                QuestionToUser = string.Format(Resources.QueryDeleteTestEnvironment, Name),
                DeleteButtonCaption = Resources.ButtonDeleteTestEnvironment
            };
        }

        /// <summary>
        ///     Gets the plain text description.
        /// </summary>
        public string PlainTextDescription => GetPlainTextDescription(ImageExpandMode.InPlaces);

        /// <summary>
        ///     Gets the description.
        /// </summary>
        /// <param name="expandImagePaths">How to expand <see cref="RelativeHtmlEditorInlineImagesFolderPath"/> based image paths.</param>
        /// <returns>
        ///     The (cleaned) description of the element (if any).
        /// </returns>
        public string GetDescription(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Gets the raw markdown description, with image paths expanded.
        /// </summary>
        /// <param name="expandImagePaths">How to expand <see cref="RelativeHtmlEditorInlineImagesFolderPath"/> based image paths.</param>
        /// <returns>The markdown description, or empty string if none.</returns>
        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
        }

        public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        public string Description
        {
            get => GetDescription(ImageExpandMode.InPlaces);
            // This setter only changes the HTML field, so in Markdown mode the raw field can fall
            // out of step with it.
            set => _description = value;
        }

        /// <summary>
        /// Gets or sets the raw markdown description. Setting this also updates <see cref="Description"/> by converting markdown to HTML.
        /// </summary>
        public string DescriptionRaw
        {
            get
            {
                // Outside Markdown mode the raw text is ignored and the HTML description is
                // returned.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                    return Description;

                string raw = GetDescriptionRaw(ImageExpandMode.InPlaces);

                // An empty raw value falls back to the HTML description. Data stored before
                // Markdown was enabled still shows this way.
                return !string.IsNullOrEmpty(raw) ? raw : Description;
            }
            set
            {
                _descriptionRaw = value;

                // In Markdown mode the HTML copy is regenerated from the raw text on each set.
                // Otherwise both fields hold the same value.
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            // The expand mode argument is not used; the description is always taken with images
            // expanded in place before tags are stripped.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        /// <summary>
        ///     Gets the effective inherited description.
        /// </summary>
        public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.InPlaces);

        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty =>
            SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

        /// <summary>
        /// Created once on first use and then reused. Store casts this to PersistentDynamicSettings
        /// to flush it.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => _dynamicSettings ??
                                                       (_dynamicSettings =
                                                           new PersistentDynamicSettings(Project,
                                                               this, true, PersistentDynamicSettings.SettingsModes.Global));

        public ISettingsArrayAccess DynamicSettingsUser => _dynamicSettingsUser ??
                                                           (_dynamicSettingsUser =
                                                               new PersistentDynamicSettings(
                                                                   Project, this, true,
                                                                   PersistentDynamicSettings.SettingsModes.User));

        public ISettingsArrayAccess DynamicSettingsUserMachine => _dynamicSettingsUserMachine ??
                                                                  (_dynamicSettingsUserMachine =
                                                                      new PersistentDynamicSettings(
                                                                          Project, this, true,
                                                                          PersistentDynamicSettings
                                                                              .SettingsModes.Machine));

        //test plan
        public IDynamicSettingsProvider ParentDynamicSettingsProvider => TestPlan;

        //project/setup
        public IDynamicSettingsProvider RootSettingsProvider => Project;

        int IDynamicSettingsProvider.OwnerID => ID;

        string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        /// <summary>
        /// Same value as the test plan ID, so an environment with no plan has parent ID zero.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID => _testPlanID;

        //all test runs of this environment
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                List<IHierarchy> childHierarchys = new List<IHierarchy>();

                childHierarchys.AddRange(TestRuns);

                return childHierarchys.ToArray();
            }
        }

        IHierarchy IHierarchy.ParentHierarchyItem => TestPlan;

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            // The recalculated IDs are set in memory and written straight to the row, without a
            // full store.
            string id = HierarchyHelper.RecalculateParentHierarchyIDs(this);

            _parentHierarchyIDs = id;

            Project.DataQuerier.ExecuteNonQuery(
                @"UPDATE [TestEnvironments] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", id),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("TestEnvironments"));
        }

        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            throw new NotApplicableException();
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        int IOrderPosition.OrderPosition
        {
            get => _orderPosition;
            set => _orderPosition = value;
        }

        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            // Only the order position column is written. Storing other changed fields needs Store.
            Project.DataQuerier.ExecuteNonQuery(
                @"UPDATE [TestEnvironments] SET [OrderPosition]=@OrderPosition WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("TestEnvironments"));
        }

        int IPersistentCacheAware.ID => ID;

        string IPersistentCacheAware.Type => TableName;

        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems =>
            Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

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

        /// <summary>
        ///     Gets all planned test case variants of all sub-elements.
        /// </summary>
        /// <param name="itemGetInformation">
        ///     Explicit information about how to retrieve items (bypass default test run cumulation
        ///     strategies, etc.).
        /// </param>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            var result = new PlannedTestCaseVariantCollection();

            // With IgnoreTestRunCumulationSettings set, every run of the environment is taken.
            // Otherwise only the runs the manager picks as latest are used, and the same choice
            // feeds result cumulation.
            TestRunCollection testRuns =
                itemGetInformation.IgnoreTestRunCumulationSettings
                    ? GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache)
                    : Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            // Runs are sorted by descending ID, so variants from the newest run come first in the
            // result. Callers that take the first match per case depend on this order.
            testRuns.Sort((x, y) => y.ID.CompareTo(x.ID));

            foreach (TestRun testRun in testRuns)
            {
                // The cancel check runs once per test run, so a long run finishes its own variants
                // before cancellation takes effect.
                CancelHelper.CheckThrowCancel(itemGetInformation.Cancelable);
                result.AddRange(testRun.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
            }

            return result;
        }

        /// <summary>
        ///     Gets all planned test case result items of all sub-elements.
        /// </summary>
        /// <param name="itemGetInformation">
        ///     Additional options to query the items (e.g. cancel the operation) -
        ///     can be NULL.
        /// </param>
        /// <param name="addNotTestedOnesToo">Optional parameter; and: yes - the non-tested ones are added too (which would indicate no results so far and they are counted as failed).</param>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            return new TestResultItemController(Project).GetAllPlannedTestCaseVariantResultItemsDeepFlat(this,
                itemGetInformation, addNotTestedOnesToo);
        }

        public string ProjectName => Project.Name;

        public string LogoImageBase64 => Project.Settings.ReportSettings.CompanyLogoBase64;

        public int ElementID => ID;

        public string ElementName => Name;

        /// <summary>
        ///     The name of the cumulated test result or, if no cumulated result is available, the name of the
        ///     own test result or null if there is no own test result available and none can be cumulated, ...
        ///     E.g. no child test results are available so the cumulative one cannot be built.
        /// </summary>
        public string CumulatedResultName
        {
            get
            {
                // A null user state is passed, and the cached result may be used through
                // IntelliGetCumulatedTestResult instead of a fresh merge.
                TestResultCumulationInfo result = ((ITestResultAware)this).GetCumulatedTestResult(null);

                if (!TestResultCumulationInfoHelper.IsNullOrEmpty(result))
                {
                    return result.TestResult.Name;
                }

                return null;
            }
        }

        public AttachmentCollection EffectiveInheritedAttachments
        {
            get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
            }
        }

        public string Type => TableName;

        #endregion Methods - Public

        #region IPlannedTestCaseVariantsDeepProvider

        /// <summary>
        ///     Gets all planned test cases deep recursively from environment to test run to planned test case.
        /// </summary>
        /// <param name="itemGetInformation">
        ///     Explicit information about how to retrieve items (bypass default test run cumulation
        ///     strategies, etc.).
        /// </param>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
        {
            var result = new PlannedTestCaseCollection();

            // Same run selection as GetAllPlannedTestCaseVariantsDeepFlat, but no sort is applied,
            // so the output follows the manager's order.
            foreach (TestRun testRun in itemGetInformation.IgnoreTestRunCumulationSettings
                ? GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache)
                : Project.TestRunManager.GetLatestTestRunsIntelligent(this))
                result.AddRange(testRun.GetAllPlannedTestCases());

            return result;
        }

        /// <summary>
        ///     Gets all planned test unit deep recursively from environment to test run to planned test unit (no further
        ///     differentiation).
        /// </summary>
        /// <param name="itemGetInformation">
        ///     Explicit information about how to retrieve items (bypass default test run cumulation
        ///     strategies, etc.).
        /// </param>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(ItemGetInformation itemGetInformation)
        {
            var result = new PlannedTestUnitCollection();

            // Same run selection as the planned test case query. The order follows whatever the
            // manager returns.
            foreach (TestRun testRun in itemGetInformation.IgnoreTestRunCumulationSettings
                ? GetAllTestRunsDeepFlat(itemGetInformation.AdHocCache)
                : Project.TestRunManager.GetLatestTestRunsIntelligent(this))
                result.AddRange(testRun.GetAllPlannedTestUnitsDeepFlat());

            return result;
        }

        #endregion

        /// <summary>
        ///     Gets all test runs of this test environment.
        /// </summary>
        /// <param name="adHocCache">Optional ad hoc cache, or null.</param>
        public TestRunCollection GetAllTestRunsDeepFlat(AdHocBusinessLogicCache adHocCache)
        {
            // The ad hoc cache argument is not used here, and every call goes to the manager.
            return Project.TestRunManager.GetAllTestRuns(this);
        }

        #region Properties (21)

        /// <summary>
        ///     Gets or sets the name of this test environment.
        /// </summary>
        public string Name
        {
            get
            {
                // An empty or null stored name shows as the standard name. The field itself stays
                // empty, so Store writes the empty value back.
                if (!string.IsNullOrEmpty(_name))
                {
                    return _name;
                }
                return StandardName;
            }
            set => _name = value;
        }

        /// <summary>
        ///     Test runs.
        /// </summary>
        public TestRunCollection TestRuns => Project.TestRunManager.GetAllTestRuns(this);

        /// <summary>
        ///     Gets the standard name of a test environment.
        /// </summary>
        public static string StandardName => Resources.SR_TestEnvironment_StandardName_Standard;

        #endregion Properties

        #region IComparable<TestEnvironment>

        /// <summary>
        /// The default marker.
        /// </summary>
        private static char defaultMarker => '*';

        public int CompareTo(object obj)
        {
            var other = obj as TestEnvironment;

            // A non-TestEnvironment argument never throws. A TestRun sorts before this
            // environment, and anything else, including null, compares as equal.
            if (other == null)
            {
                // test environment is always less so if other is less then us we are greater...
                if (obj is TestRun)
                {
                    return 1;
                }
                return 0;
            }

            return CompareTo(other);
        }

        public int CompareTo(TestEnvironment other)
        {
            // Order position is the main sort key inside a test plan, so reordering through
            // IOrderPosition changes how these objects sort.
            if (_orderPosition == other._orderPosition)
            {
                // Ties on order position fall back to the stored name, compared case-insensitively
                // and ordinally. It uses the field, not Name, so an unnamed environment compares
                // as null rather than as the standard name.
                return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
            }

            return _orderPosition.CompareTo(other._orderPosition);
        }

        #endregion IComparable<TestEnvironment>

        #region Methods - Others

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            grid[Resources.SR_AddToPropertyGrid_TestPlanID] = _testPlanID;
        }

        #endregion Methods - Others

        #region Loading and Storing

        public override void Load(DataRow row)
        {
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject
            });

            // First attributes then description etc.
            base.Load(row);

            DBHelper.ReadField(out _testPlanID, row["TestPlanID"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, context);
        }

        /// <summary>
        /// Writes data to the specified row.
        /// </summary>
        /// <param name="row">The row to write to.</param>
        /// <param name="storeOptions">Store operation configuration.</param>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            // First attributes then description etc.
            base.Store(row, storeOptions);

            row["TestPlanID"] = DBHelper.WriteField(_testPlanID);
            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);

            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            // A null hierarchy ID string is written as a void value instead of DBNull, so the
            // column is never stored as null from here.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.SetVoidOnNull);
        }

        /// <summary>
        ///     Stores this object in the database.
        /// </summary>
        /// <param name="storeOptions">Store operation configuration.</param>
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            // The before-store context is handed to the after-store check at the end, so both
            // checks form one pair.
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject
            });

            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // Selecting by ID finds the existing row. For a new object no row matches, and
                // CheckGetOrAddNewRow adds one.
                updater.Open(new DataCacheInformation("TestEnvironments"), @"SELECT * FROM [TestEnvironments] WHERE [ID]=@ID",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", ID)));

                DataRow row = updater.CheckGetOrAddNewRow();

                Store(row);

                // The update passes _id by reference so a newly inserted row hands back its
                // generated ID. Everything after this line, including settings flushes, relies on
                // that ID.
                updater.Update(ref _id, "TestEnvironments");
            }

            // The base store and the settings flushes run after the row is written, because they
            // use the ID of this object as their owner.
            base.Store(storeOptions);

            ((PersistentDynamicSettings)DynamicSettings).Flush();

            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();

            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject
            }, context);
        }

        /// <summary>
        ///     Reloads the object from the database.
        /// </summary>
        public override void Reload()
        {
            // An empty object has no row to read, so reload does nothing.
            if (IsEmpty)
            {
                return;
            }

            DataAccessProtector.Protect(Project, delegate
            {
                DataRow row = Project.TestEnvironmentManager.GetTestEnvironmentByIDCore(ID);
                // If the row no longer exists, the in-memory values stay as they are instead of
                // being cleared.
                if (row != null)
                {
                    Load(row);
                }
            });
        }

        #endregion Loading and Storing

        /// <summary>
        ///     Determines whether the test environment has the name of the standard.
        /// </summary>
        /// <param name="name">The test environment name.</param>
        /// <returns>Yes or no.</returns>
        public static bool IsDefaultName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Leading whitespace is ignored: " *EN" counts as a default name, "EN*" does not.
                return name.Trim().StartsWith(defaultMarker.ToString(CultureInfo.InvariantCulture));
            }
            return false;
        }

        /// <summary>
        ///     Cleans up test environment names (e.g. in autocompletes).
        /// </summary>
        /// <param name="name">The test environment name.</param>
        /// <returns>A name without leading * markers.</returns>
        public static string CleanupName(string name)
        {
            // Null and empty pass through unchanged.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // A name that is only the marker is kept as "*" rather than being cut down to an empty
            // string.
            if (name.Trim() == defaultMarker.ToString(CultureInfo.InvariantCulture))
            {
                return name.Trim();
            }

            // Removes every leading marker and the whitespace after it. For example, "  ** EN "
            // becomes "EN".
            return name.Trim().TrimStart(defaultMarker).TrimStart();
        }

        /// <summary>
        ///     Gets the number of active test runs.
        /// </summary>
        public int GetActiveTestRunCount()
        {
            // Counts only runs in the Running state. It reloads all runs through the manager on
            // each call.
            return TestRuns.Count(testRun => testRun.State == TestRunState.Running);
        }

        /// <summary>
        ///     Deletes this test environment from the database.
        /// </summary>
        public override void Delete()
        {
            using ReleaseReviewTransaction testPlansAndRunsTransaction = TestRun.BeginDeletionWithImportGuard(Project);

            // Deletion is refused if any run came from a vendor import. This happens before any
            // dependency check or SQL runs.
            TestRuns.EnsureNoneVendorImported();

            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject
            });

            // The row is removed before the base delete, since the base still needs the attributes
            // loaded to remove them.
            Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [TestEnvironments] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("TestEnvironments"));

            // call base class delete after the SQL delete as the attributes are loaded!!!
            base.Delete();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, context);

            // The transaction can be null, in which case there is nothing to commit.
            testPlansAndRunsTransaction?.Commit();
        }

        #region ITitle

        public string Title
        {
            get => Name;
            set => Name = value;
        }

        public string TitleIntelligent => Name;

        #endregion

        #region IVisualPathProvider

        /// <summary>
        ///     Full hierarchical path. For example Top/Project/Test Plan/Environment.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                TestPlan parent = TestPlan;
                // Empty parts are trimmed only at the ends: with no test plan the string is "
                // Name" and Trim leaves just the name. With a parent of "Top/Plan" and a separator
                // "/", the result is "Top/Plan / Name", with spaces around the separator.
                return $"{(parent == null ? string.Empty : parent.FullVisualPath)} {(parent == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        /// <summary>
        /// Full hierarchical path without this path provides element at the end. For example Top/Project/Test Plan/.. (Test Plan is the elements name, but is not added).
        /// </summary>
        public string FullVisualParentPath
        {
            get
            {
                TestPlan parent = TestPlan;
                return parent?.FullVisualPath ?? string.Empty;
            }
        }

        /// <summary>
        ///     Full numbered hierarchical path. For example 1 - Top/1 - Project/1.1 - Test Plan/1.1.1 - Environment.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                TestPlan parent = TestPlan;
                // Same layout as FullVisualPath, but it builds on the parent's numbered path. With
                // no test plan only the name remains after Trim.
                return $"{(parent == null ? string.Empty : parent.NumberedFullVisualPath)} {(parent == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        #endregion

        #region IReportingResultContainerAware

        /// <summary>
        /// Gets or sets the test plan this test environment belongs to.
        /// </summary>
        public TestPlan TestPlan
        {
            get => Project.TestPlanManager.GetTestPlanByID(_testPlanID);
            // Setting null makes the plan ID zero, which detaches the environment from any plan.
            set => _testPlanID = value?.ID ?? 0;
        }

        public override string TableName => "TestEnvironments";

        public override string ShortTableName => "TE";

        #endregion

        #region ITestResultAware

        int ITestResultAware.ParentTestResultID => _testPlanID;

        ITestResultAware ITestResultAware.ParentTestResultAware => TestPlan;

        /// <summary>
        /// Only the latest runs count as children for result cumulation, not all runs. This keeps
        /// it in line with GetLiveCalculatedCumulatedTestResult.
        /// </summary>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares =>
            Project.TestRunManager.GetLatestTestRunsIntelligent(this).Cast<ITestResultAware>().ToArray();

        /// <summary>
        /// An environment has no result of its own. Its result only exists as the cumulation of its
        /// runs, so CumulatedResultName is null when no run yields a result.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;

        bool ITestResultAware.IsReallyTestResultAware => true;

        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            // Results are merged from the same latest-run selection that ChildTestResultAwares
            // uses. The text argument labels this environment by ID and name for the merge.
            TestRunCollection testRuns = Project.TestRunManager.GetLatestTestRunsIntelligent(this);

            return TestResultMergeController.MergeTestEnvironmentTestResults(Project, testRuns,
                $"Test environment {ID} '{Name}'.");
        }

        public void InvalidateCachedCumulatedTestResult()
        {
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        /// <summary>
        /// Sets or changes the cumulated result if already existing (hint: only call if you really know what you are doing!).
        /// </summary>
        /// <param name="value">
        /// The new <see cref="TestResultCumulationInfo" /> instance.
        /// </param>
        /// <exception cref="System.ArgumentException">Thrown if the given result is not assigned to this instance.</exception>
        public void SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        /// <summary>
        /// Gets the cached cumulated test result (if already existing) or null otherwise.
        /// </summary>
        /// <returns>The cumulated result or null if one is not yet existing or invalidated.</returns>
        public TestResultCumulationInfo GetCachedCumulatedTestResult()
        {
            return TestResultController.GetCachedCumulatedTestResult(this);
        }

        public IsResultToAddRelevantForParent IsRelevantForParent
        {
            get
            {
                // Exclusion only applies when the project allows disabling environments. With that
                // off, every environment reports Yes even if the plan does not allow it.
                if (Project.Settings.AllowDisablingTestEnvironments &&
                    !AllowedTestEnvironmentHelper.IsAllowedEnvironment(this, TestPlan))
                {
                    return IsResultToAddRelevantForParent.No;
                }

                return IsResultToAddRelevantForParent.Yes;
            }
        }

        #endregion
    }
}
