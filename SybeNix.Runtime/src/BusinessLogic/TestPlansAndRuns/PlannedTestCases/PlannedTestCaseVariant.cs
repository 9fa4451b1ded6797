/*
 * Represents one persisted planned test case variant, a row of RunnableTestCaseVariants that
 * belongs to a planned test case. It keeps its own prerequisites, test steps and expected results
 * text, each as rendered HTML and as raw source. The effective getters fall back to the parent's
 * primary variant when the variant's own text is empty and not pinned by a managed-step flag or by
 * materialized data-row text. Load and Store map the fields to a DataRow. Store(options) uses a
 * locked transaction when copied reusable step sections are pending and a plain updater otherwise,
 * then records the retest origin. Most interface members delegate to project managers, helper
 * controllers or the parent planned test case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaHtmlEditControl.Code.Html;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.Runtime.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    /// The debugger shows the ID, test case ID and test case variant ID string built by
    /// DumpForDebuggerDisplay instead of the type name.
    /// </summary>
    [DebuggerDisplay("{DumpForDebuggerDisplay}")]
    public class PlannedTestCaseVariant : DBObjectBase, IHierarchy, ITestResultAware, IComparable<PlannedTestCaseVariant>, IComparable, IPlannedTestDescriptions, ITitle, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, ICloneable, ITaggable, IOrderPositionExtended, IOrderPosition, IPersistentCacheAware, IVisualPathProvider, IReportingResultContainerAware, ITestCaseVariantInformation
    {
        // explicitly implement the IAttributeAware as DefaultAttributeStyle makes no sense here because objects are created later
        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements { get => null; set { } }
        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements { get => null; set { } }
        /// <summary>
        /// Whatever the parent holds, the effective default style comes only from the project-wide
        /// setting for planned test case variants.
        /// </summary>
        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement => Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCasesVariants);
        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;
        /// <summary>
        /// Intentionally empty, because the child-style properties above keep no value and there is
        /// nothing to persist.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
        }

        /// <summary>
        /// Attribute and tag rows are keyed by the table name "RunnableTestCaseVariants" plus this
        /// ID, not by the class name.
        /// </summary>
        int IAttributeAware.ID => ID;
        string ITaggable.Type => TableName;
        string IAttributeAware.Type => TableName;
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            // The cast to IAttributeAware picks the attribute manager's overload for
            // attribute-aware owners; the two public overloads below do the same with a name
            // filter.
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, field);
        }

        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, field);
        }

        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, inheritedToo);
        }

        /// <summary>
        /// Each of these collections is fetched from the attribute manager on every access; nothing
        /// is cached on the variant.
        /// </summary>
        AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);
        AttributeCollection IAttributeAware.PromotedAttributes => Project.AttributeManager.GetPromotedAttributesForObject(this);
        public AttributeCollection PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes => Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
        /// <summary>
        /// In the attribute chain the parent is the planned test case, and the only possible child
        /// is the result item.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware => PlannedTestCase;
        /// <summary>
        /// The child list is empty when no result item exists yet, and otherwise holds exactly that
        /// single item.
        /// </summary>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares => ResultItem == null ? System.Array.Empty<IAttributeAware>() : [ResultItem];

        /// <summary>
        /// Attributes can be stored only when both the parent planned test case and this variant
        /// can be stored.
        /// </summary>
        bool IAttributeAware.CanStore => ((IAttributeAware)PlannedTestCase).CanStore && CanStore;

        void IAttributeAware.StoreIfEmpty(DBObjectStoreOptions storeOptions)
        {
            ((IAttributeAware)PlannedTestCase).StoreIfEmpty(storeOptions);
            // The parent is stored first and this variant second. The caller's storeOptions reach
            // only the parent; this object is stored with null options.
            StoreIfEmpty(null);
        }

        void IAttributeAware.DeleteAllAttributes()
        {
            // Deletes every attribute the manager holds for this variant's table and ID;
            // attributes of the parent are left alone.
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <summary>
        /// The persistent cache uses the same table-name-and-ID key as attributes and tags.
        /// </summary>
        int IPersistentCacheAware.ID => ID;
        string IPersistentCacheAware.Type => TableName;
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);
        /// <summary>
        /// Every persistent-cache member below forwards to the project's PersistentCacheManager
        /// with this variant as owner, so values live with that manager and not in fields here.
        /// </summary>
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

        /// <summary>
        /// Array values go through the same manager, with separate calls for string and integer
        /// arrays.
        /// </summary>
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
        /// Copies another planned variant onto this one. The order matters: fields first, then
        /// reusable steps, then inline images, then the data binding rebase.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            // The cast throws InvalidCastException if the source is any other DBObjectBase type.
            PlannedTestCaseVariant src2 = (PlannedTestCaseVariant)source;
            DataTextMaterialized = src2.DataTextMaterialized;
            // A JSON round trip gives this copy its own snapshot instance, so the rebase below
            // never changes the source's binding. A null binding serializes to "null" and comes
            // back as null.
            DataBinding = JsonConvert.DeserializeObject<TestDataBindingSnapshot>(JsonConvert.SerializeObject(src2.DataBinding));
            // A copy taken from a template-context variant remembers the template's ID as its
            // origin. A copy of a non-template variant inherits that variant's origin instead.
            // Example: template variant 17 copied gives origin 17, and copying that copy again
            // keeps 17. Reading src2.OriginTemplateVariantID may run a query on
            // RetestVariantOrigins.
            OriginTemplateVariantID = (src2.PlannedTestCase?.IsTemplateContext ?? false) ? src2.ID : src2.OriginTemplateVariantID;
            // Raw fields are copied directly. The three description texts are adjusted again by
            // the steps below.
            _parentHierarchyIDs = src2._parentHierarchyIDs;
            _parentHierarchyOrderPositions = src2._parentHierarchyOrderPositions;
            _plannedTestCaseID = src2._plannedTestCaseID;
            _testCaseExpectedResultsDescription = src2._testCaseExpectedResultsDescription;
            _testCaseExpectedResultsDescriptionRaw = src2._testCaseExpectedResultsDescriptionRaw;
            _testCasePrerequisitesDescription = src2._testCasePrerequisitesDescription;
            _testCasePrerequisitesDescriptionRaw = src2._testCasePrerequisitesDescriptionRaw;
            _testCaseTestStepsDescription = src2._testCaseTestStepsDescription;
            _testCaseTestStepsDescriptionRaw = src2._testCaseTestStepsDescriptionRaw;
            _testCaseVariantID = src2._testCaseVariantID;
            _testVariantValueIDs = src2._testVariantValueIDs;
            _orderPosition = src2._orderPosition;
            _isPrimary = src2._isPrimary;
            _headingNumbers = src2._headingNumbers;
            // This must run before the image copies, because it sets the managed flags and may
            // replace the steps and expected-results text with the copied reusable content that
            // HasManagedTestSteps and HasManagedExpectedResults then inspect.
            CopyReusableSteps(src2, attributeMaterialization);
            // When steps or expected results are managed, their text came from the
            // reusable-section copy, so only unmanaged text gets its inline images copied here.
            // Prerequisites are always copied.
            if (!HasManagedTestSteps && !HasManagedExpectedResults)
            {
                _testCaseExpectedResultsDescription = InlineImageCopyController.CopyInlineImages(source, this, _testCaseExpectedResultsDescription, InlineImageCopyController.RenameKind.Auto);
            }
            _testCasePrerequisitesDescription = InlineImageCopyController.CopyInlineImages(source, this, _testCasePrerequisitesDescription, InlineImageCopyController.RenameKind.Auto);
            if (!HasManagedTestSteps && !HasManagedExpectedResults)
            {
                _testCaseTestStepsDescription = InlineImageCopyController.CopyInlineImages(source, this, _testCaseTestStepsDescription, InlineImageCopyController.RenameKind.Auto);
            }
            // The rebase runs last so the binding is aligned with the final copied texts,
            // including renamed inline images.
            RebaseDataBinding();
        }

        public PlannedTestCaseQuickRowCollection PlannedQuickRows
        {
            // Quick rows are looked up through the test run manager on every access.
            get { return Project.TestRunManager.GetPlannedTestCaseQuickRows(this); }
        }

        /// <summary>
        /// The deep flat list for a variant is just a new collection holding this single variant.
        /// </summary>
        public PlannedTestCaseVariantCollection AllPlannedTestCaseVariantsDeepFlat => [this];

        public bool IsPrimary
        {
            get { return _isPrimary; }
            set { _isPrimary = value; }
        }

        private string DumpForDebuggerDisplay
        {
            get
            {
                // Test case ID is read through the navigation chain with null-conditionals, so a
                // missing variant or test case shows as empty instead of failing in the debugger.
                List<string> lst =
                [
                    $"ID = {ID}",
                    $"Test case ID = {TestCaseVariant?.TestCase?.ID}",
                    $"Test case variant ID = {TestCaseVariantID}"
                ];
                return string.Join(", ", lst).Trim();
            }
        }

        public TestVariantValueCollection TestVariantValues
        {
            get
            {
                // Resolved through the test variant manager on each access; getTitle sorts the
                // returned collection before joining names.
                return Project.TestVariantManager.GetTestVariantValues(this);
            }
        }

        public int[] TestVariantValueIDs
        {
            get
            {
                // These are the live IDs from the manager. RecalculateVariantValueIDs turns them
                // into the stored dash-joined string in RawTestVariantValueIDs.
                return Project.TestVariantManager.GetTestVariantValueIDs(this);
            }
        }

        public PlannedTestCaseVariantValueCollection PlannedTestCaseVariantValues
        {
            get
            {
                // The variant value link rows; Delete removes each of them one by one before
                // deleting the variant row.
                return Project.TestRunManager.GetPlannedTestCaseVariantValues(this);
            }
        }

        /// <summary>
        /// The storage table is named RunnableTestCaseVariants, and the SQL in this class,
        /// hierarchy and ordering all use that name.
        /// </summary>
        public override string TableName => "RunnableTestCaseVariants";

        /// <summary>
        /// The short name serves as the type name in hierarchy and order-position keys.
        /// </summary>
        public override string ShortTableName => "RTCV";

        public override string UserReadableObjectType
        {
            get
            {
                return Resources.SR_PlannedTestCaseVariant_UserReadableObjectType_TestCaseVariant;
            }
        }

        public PlannedTestCase PlannedTestCase
        {
            // The parent is not held as an object: every get resolves the stored ID through the
            // test run manager. A setter call with a null or empty value stores 0.
            get { return Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID); }
            set { _plannedTestCaseID = IsNullOrEmpty(value) ? 0 : value?.ID ?? 0; }
        }

        public TestCaseVariant TestCaseVariant
        {
            // Resolved by ID on every access, like PlannedTestCase. The setter stores 0 for a null
            // or empty variant, and Store writes 0 as DBNull.
            get { return Project.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID); }
            set { _testCaseVariantID = IsNullOrEmpty(value) ? 0 : value?.ID ?? 0; }
        }

        public int TestCaseVariantID
        {
            get { return _testCaseVariantID; }
        }

        /// <summary>
        /// Holds the stored dash-delimited form, such as "-4-9-". RecalculateVariantValueIDs
        /// overwrites it on each Store.
        /// </summary>
        public string RawTestVariantValueIDs
        {
            get { return _testVariantValueIDs; }
            set { _testVariantValueIDs = value; }
        }

        public bool IsTestCaseTestStepsDescriptionEmpty
        {
            // These three checks look only at this variant's own HTML. The IsEffective... versions
            // further down include the fallback to the primary variant.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_testCaseTestStepsDescription); }
        }

        public bool IsTestCasePrerequisitesDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_testCasePrerequisitesDescription); }
        }

        public bool IsTestCaseExpectedResultsDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_testCaseExpectedResultsDescription); }
        }

        public string TitleLong
        {
            // Long format labels each value with its variant name, for example "OS: Win, Browser:
            // Chrome".
            get { return getTitle(", ", true); }
        }

        /// <summary>
        /// Inline images of this variant's HTML are resolved relative to the "PlannedTestCase"
        /// folder.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCase";


        /// <summary>
        /// Each description is stored twice: the Description field holds the HTML that is shown,
        /// and the Raw field holds the editor source, which is Markdown in Markdown mode.
        /// </summary>
        private string _testCasePrerequisitesDescription;
        private string _testCasePrerequisitesDescriptionRaw;


        private string _testCaseTestStepsDescription;
        private string _testCaseTestStepsDescriptionRaw;


        private string _testCaseExpectedResultsDescription;
        private string _testCaseExpectedResultsDescriptionRaw;

        /// <summary>
        /// The heading numbers: 2.3.1.
        /// </summary>
        private string _headingNumbers;


        /// <summary>
        /// Whether this test case variant should be the default one which is
        /// shown for e.g. reporting.
        /// </summary>
        private bool _isPrimary;

        /// <summary>
        /// Sort key among sibling variants. Setting it through IOrderPosition clears the cached
        /// parent positions and heading numbers.
        /// </summary>
        private int _orderPosition;


        /// <summary>
        /// Ancestor ID path, written by RecalculateParentHierarchyIDs and stored as DBNull when
        /// empty.
        /// </summary>
        private string _parentHierarchyIDs;


        private string _parentHierarchyOrderPositions;


        /// <summary>
        /// Foreign key to RunnableTestCaseID. A value of 0 means no parent is set.
        /// </summary>
        private int _plannedTestCaseID;


        /// <summary>
        /// Source test case variant ID. A value of 0 means none and is written as DBNull.
        /// </summary>
        private int _testCaseVariantID;


        /// <summary>
        /// Dash-joined value IDs, for example "-4-9-", or null when the variant has no values.
        /// </summary>
        private string _testVariantValueIDs;
        /// <summary>
        /// A null value means the origin has not been read yet; OriginTemplateVariantID loads it
        /// lazily from RetestVariantOrigins.
        /// </summary>
        private int? _originTemplateVariantID;
        /// <summary>
        /// Managed flags: a value above 0 means this variant owns managed reusable content. A value
        /// of 0 lets a non-primary variant with empty text inherit managed state from the primary.
        /// A value of -1, set by copying from a source without managed content, blocks that
        /// inheritance but still keeps the own text authoritative.
        /// </summary>
        private int _managedTestSteps;
        private int _managedExpectedResults;
        /// <summary>
        /// Reusable sections waiting for the next Store. A null value means nothing is pending. An
        /// empty array still sends Store down the transactional path.
        /// </summary>
        private ReusableTestStepSection[] _copiedReusableSections;
        /// <summary>
        /// Images that belong to the pending copy. FinishCopiedReusableImages commits them after a
        /// successful Store, or disposes them on load or failure.
        /// </summary>
        private ReusableTestStepImages _copiedReusableImages;

        internal TestDataBindingSnapshot DataBinding { get; set; }
        internal bool DataTextMaterialized { get; set; }

        private void LoadDataBinding(DataRow row)
        {
            // The flag is optional: a missing column, a DBNull or a false value all give false.
            DataTextMaterialized = row.Table.Columns.Contains("DataTextMaterialized") &&
                !(row["DataTextMaterialized"] is DBNull) && Convert.ToBoolean(row["DataTextMaterialized"]);
            // A missing payload column, a non-string value or an empty string all clear the
            // binding, so a variant without data binding has DataBinding null.
            if (!row.Table.Columns.Contains("DataBindingPayload") ||
                !(row["DataBindingPayload"] is string payload) ||
                string.IsNullOrEmpty(payload))
            {
                DataBinding = null;
                return;
            }
            DataBinding = JsonConvert.DeserializeObject<TestDataBindingSnapshot>(payload);
        }

        private void StoreDataBinding(DataRow row)
        {
            // The payload column is the only one checked. When it exists, the other three binding
            // columns are written as well.
            if (!row.Table.Columns.Contains("DataBindingPayload")) return;
            row["DataTextMaterialized"] = DataTextMaterialized ? 1 : 0;
            // With no binding, all three binding columns become DBNull. Otherwise the IDs are
            // written in "D" format and the whole snapshot as JSON.
            row["DataBindingSetID"] = DataBinding == null ? DBNull.Value : DataBinding.DataSetId.ToString("D");
            row["DataBindingRowID"] = DataBinding == null ? DBNull.Value : DataBinding.RowId.ToString("D");
            row["DataBindingPayload"] = DataBinding == null ? DBNull.Value : JsonConvert.SerializeObject(DataBinding);
        }

        /// <summary>
        /// Re-aligns the data binding with the current texts, for example after CopyFrom. Nothing
        /// happens when there is no binding.
        /// </summary>
        internal void RebaseDataBinding()
        {
            if (DataBinding == null) return;
            // The snapshot from before the rebase is kept so that CopiedRaw can compare the old
            // binding with the rebased one for each field.
            TestDataBindingSnapshot source = DataBinding;
            // The effective texts include the fallback to the primary variant and are passed
            // without image expansion. Null texts become "" so that Rebase always gets strings. If
            // the own text is empty and not pinned, the fallback reads
            // PlannedTestCase.PrimaryVariant, so the parent must be set.
            DataBinding = TestDataBindingCopy.Rebase(DataBinding, new TestDataText
            {
                Field = "Prerequisites",
                Raw = GetEffectiveTestCasePrerequisitesDescriptionRaw(ImageExpandMode.None) ?? "",
                Html = GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode.None) ?? ""
            }, new TestDataText
            {
                Field = "Steps",
                Raw = GetEffectiveTestCaseTestStepsDescriptionRaw(ImageExpandMode.None) ?? "",
                Html = GetEffectiveTestCaseTestStepsDescription(ImageExpandMode.None) ?? ""
            }, new TestDataText
            {
                Field = "Expected",
                Raw = GetEffectiveTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.None) ?? "",
                Html = GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode.None) ?? ""
            });
            // If Rebase returns no binding, the raw texts are left unchanged.
            if (DataBinding == null) return;
            // Only the raw fields are replaced here; the HTML fields keep their current values.
            _testCasePrerequisitesDescriptionRaw = TestDataBindingCopy.CopiedRaw(source, DataBinding, "Prerequisites", _testCasePrerequisitesDescriptionRaw);
            _testCaseTestStepsDescriptionRaw = TestDataBindingCopy.CopiedRaw(source, DataBinding, "Steps", _testCaseTestStepsDescriptionRaw);
            _testCaseExpectedResultsDescriptionRaw = TestDataBindingCopy.CopiedRaw(source, DataBinding, "Expected", _testCaseExpectedResultsDescriptionRaw);
        }

        public string TestCasePrerequisitesDescription
        {
            // Reads own text only, with image placeholders expanded to full paths. The setter
            // stores HTML and leaves the raw field unchanged.
            get { return GetTestCasePrerequisitesDescription(ImageExpandMode.FullPath); }
            set
            {
                _testCasePrerequisitesDescription = value;
            }
        }

        public string TestCasePrerequisitesDescriptionRaw
        {
            get
            {
                // Outside Markdown mode the raw view is the HTML itself. In Markdown mode an empty
                // raw value also falls back to the HTML, so older HTML-only rows still show
                // content.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown) return TestCasePrerequisitesDescription;
                string raw = GetTestCasePrerequisitesDescriptionRaw(ImageExpandMode.FullPath);
                return string.IsNullOrEmpty(raw) ? TestCasePrerequisitesDescription : raw;
            }
            set
            {
                // Setting the raw text also rebuilds the HTML: it is converted from Markdown in
                // Markdown mode and copied verbatim otherwise. Example: "**Login**" becomes bold
                // HTML only in Markdown mode.
                _testCasePrerequisitesDescriptionRaw = value;
                _testCasePrerequisitesDescription = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        public string TestCaseTestStepsDescription
        {
            get { return GetTestCaseTestStepsDescription(ImageExpandMode.FullPath); }
            set
            {
                _testCaseTestStepsDescription = value;
            }
        }

        public string TestCaseTestStepsDescriptionRaw
        {
            get
            {
                // Same raw-versus-HTML rule as the prerequisites raw property.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown) return TestCaseTestStepsDescription;
                string raw = GetTestCaseTestStepsDescriptionRaw(ImageExpandMode.FullPath);
                return string.IsNullOrEmpty(raw) ? TestCaseTestStepsDescription : raw;
            }
            set
            {
                // Same as the prerequisites setter: the raw value is stored and the HTML is
                // derived from it.
                _testCaseTestStepsDescriptionRaw = value;
                _testCaseTestStepsDescription = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        public string TestCaseExpectedResultsDescription
        {
            get { return GetTestCaseExpectedResultsDescription(ImageExpandMode.FullPath); }
            set
            {
                _testCaseExpectedResultsDescription = value;
            }
        }

        public string TestCaseExpectedResultsDescriptionRaw
        {
            get
            {
                // Same raw-versus-HTML rule as the prerequisites raw property.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown) return TestCaseExpectedResultsDescription;
                string raw = GetTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.FullPath);
                return string.IsNullOrEmpty(raw) ? TestCaseExpectedResultsDescription : raw;
            }
            set
            {
                // Same as the prerequisites setter: the raw value is stored and the HTML is
                // derived from it.
                _testCaseExpectedResultsDescriptionRaw = value;
                _testCaseExpectedResultsDescription = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        public string EffectiveTestCaseDescription
        {
            // The overall test case description exists only on the parent planned test case; see
            // GetEffectiveTestCaseDescription.
            get { return GetEffectiveTestCaseDescription(ImageExpandMode.FullPath); }
        }

        public string EffectiveTestCaseDescriptionRaw
        {
            get { return GetEffectiveTestCaseDescriptionRaw(ImageExpandMode.FullPath); }
        }

        public string EffectiveTestCaseTestStepsDescription
        {
            get { return GetEffectiveTestCaseTestStepsDescription(ImageExpandMode.FullPath); }
        }

        public string EffectiveTestCaseTestStepsDescriptionRaw
        {
            get { return GetEffectiveTestCaseTestStepsDescriptionRaw(ImageExpandMode.FullPath); }
        }

        /// <summary>
        /// Expands the placeholders contained within the overridden test case prerequisites description.
        /// If no overridden one is present it will use the description of the primary variant.
        /// </summary>
        public string GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode expandImagePaths)
        {
            return GetEffectiveTestCasePrerequisitesDescription(expandImagePaths, null);
        }

        internal string GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode expandImagePaths, PlannedTestCaseVariant primary)
        {
            // Own text wins when data-row text has been materialized, even if that text is empty,
            // or when the own HTML is not empty. Otherwise the text of the given primary, or else
            // the parent's primary variant, is used. The fallback reads the primary's own text and
            // not its effective text, so it never chains further.
            return DataTextMaterialized || !SybeNixHtmlHelper.IsHtmlEmpty(_testCasePrerequisitesDescription)
                ? ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescription, expandImagePaths)
                : (primary ?? PlannedTestCase.PrimaryVariant).GetTestCasePrerequisitesDescription(expandImagePaths);
        }

        public string GetEffectiveTestCasePrerequisitesDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            // Raw version of the same rule, with IsHtmlEmpty applied to the raw text. The fallback
            // always looks up the parent's primary variant.
            return DataTextMaterialized || !SybeNixHtmlHelper.IsHtmlEmpty(_testCasePrerequisitesDescriptionRaw)
                ? ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescriptionRaw, expandImagePaths)
                : PlannedTestCase.PrimaryVariant.GetTestCasePrerequisitesDescriptionRaw(expandImagePaths);
        }

        public string EffectiveTestCasePrerequisitesDescription
        {
            get { return GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode.FullPath); }
        }

        public string EffectiveTestCasePrerequisitesDescriptionRaw
        {
            get { return GetEffectiveTestCasePrerequisitesDescriptionRaw(ImageExpandMode.FullPath); }
        }

        public string GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
        {
            // The public overload passes no primary, so the parent's primary variant is looked up
            // when needed.
            return GetEffectiveTestCaseExpectedResultsDescription(expandImagePaths, null);
        }

        internal string GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode expandImagePaths, PlannedTestCaseVariant primary)
        {
            // For expected results, a non-zero managed flag (1 or -1) keeps the own text even when
            // it is empty. Data-row materialization is not checked here, unlike for prerequisites.
            return _managedExpectedResults != 0 ||
                !SybeNixHtmlHelper.IsHtmlEmpty(_testCaseExpectedResultsDescription)
                    ? ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescription, expandImagePaths)
                    : (primary ?? PlannedTestCase.PrimaryVariant).GetTestCaseExpectedResultsDescription(expandImagePaths);
        }

        public string GetEffectiveTestCaseExpectedResultsDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
        {
            // The fallback reads the primary's public Raw property. That property always expands
            // with FullPath, whatever expandImagePaths is, and outside Markdown mode it returns
            // the HTML.
            return _managedExpectedResults != 0 ||
                !SybeNixHtmlHelper.IsHtmlEmpty(_testCaseExpectedResultsDescriptionRaw)
                    ? ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescriptionRaw, expandImagePaths)
                    : PlannedTestCase.PrimaryVariant.TestCaseExpectedResultsDescriptionRaw;
        }

        public string EffectiveTestCaseExpectedResultsDescription
        {
            get { return GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode.FullPath); }
        }

        public string EffectiveTestCaseExpectedResultsDescriptionRaw
        {
            get { return GetEffectiveTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.FullPath); }
        }

        public string GetEffectiveTestCaseDescription(ImageExpandMode expandImagePaths)
        {
            // The variant has no description of its own; the parent's text is expanded with this
            // variant's image folder settings.
            return ExpandImageFolderPathPlaceHolders(PlannedTestCase.TestCaseDescription, expandImagePaths);
        }

        public string GetEffectiveTestCaseDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(PlannedTestCase.TestCaseDescriptionRaw, expandImagePaths);
        }

        public string GetEffectiveTestCaseTestStepsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
        {
            return GetEffectiveTestCaseTestStepsDescription(expandImagePaths, null);
        }

        internal string GetEffectiveTestCaseTestStepsDescription(ImageExpandMode expandImagePaths, PlannedTestCaseVariant primary)
        {
            // Same pinning rule as expected results: a non-zero managed-steps flag keeps the own
            // steps text.
            return _managedTestSteps != 0 ||
                !SybeNixHtmlHelper.IsHtmlEmpty(_testCaseTestStepsDescription)
                    ? ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescription, expandImagePaths)
                    : (primary ?? PlannedTestCase.PrimaryVariant).GetTestCaseTestStepsDescription(expandImagePaths);
        }

        public string GetEffectiveTestCaseTestStepsDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
        {
            // Same as the expected-results raw version: the fallback reads the primary's FullPath
            // Raw property.
            return _managedTestSteps != 0 ||
                !SybeNixHtmlHelper.IsHtmlEmpty(_testCaseTestStepsDescriptionRaw)
                    ? ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescriptionRaw, expandImagePaths)
                    : PlannedTestCase.PrimaryVariant.TestCaseTestStepsDescriptionRaw;
        }

        public bool IsEffectiveTestCaseDescriptionEmpty
        {
            // These checks use the full-path effective text, so they include the fallback to the
            // primary.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveTestCaseDescription); }
        }

        public bool IsEffectiveTestCaseTestStepsDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveTestCaseTestStepsDescription); }
        }

        public bool IsEffectiveTestCasePrerequisitesDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveTestCasePrerequisitesDescription); }
        }

        public bool IsEffectiveTestCaseExpectedResultsDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveTestCaseExpectedResultsDescription); }
        }

        public TimeSpan EffectiveTestCaseEstimatedDuration
        {
            // The estimated duration is always the parent planned test case's value.
            get { return PlannedTestCase.TestCaseEstimatedDuration; }
        }

        public string GetTestCasePrerequisitesDescription(ImageExpandMode expandImagePaths)
        {
            // The six Get...Description methods below return only this variant's stored text, with
            // no fallback, and expand placeholders according to the given mode.
            return ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescription, expandImagePaths);
        }

        public string GetTestCasePrerequisitesDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescriptionRaw, expandImagePaths);
        }

        public string GetTestCaseTestStepsDescription(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescription, expandImagePaths);
        }

        public string GetTestCaseTestStepsDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescriptionRaw, expandImagePaths);
        }

        public string GetTestCaseExpectedResultsDescription(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescription, expandImagePaths);
        }

        public string GetTestCaseExpectedResultsDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescriptionRaw, expandImagePaths);
        }

        #region ITestResultAware Members

        /// <summary>
        /// Variants under a template-context planned test case take no results. A missing parent
        /// counts as result-aware.
        /// </summary>
        bool ITestResultAware.IsReallyTestResultAware => !(PlannedTestCase?.IsTemplateContext ?? false);

        #endregion
        public PlannedTestCaseResultItem ResultItem
        {
            // Looked up through the test run manager on every access, and may be null before any
            // result exists.
            get { return Project.TestRunManager.GetPlannedTestCaseResultItem(this); }
        }

        public int PlannedTestCaseID
        {
            get { return _plannedTestCaseID; }
        }

        public bool HasReferringElements
        {
            get
            {
                // checks which elements are connected to this one
                return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue($@"SELECT COUNT(*)
                                FROM [PlannedTestCaseResultItems]
                                WHERE [RunnableTestCaseVariantID]={_id}", new DataCacheInformation(new[] { "PlannedTestCaseResultItems" }))) > 0;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones this planned test case variant, but doesn't
        /// clone its children elements.
        /// </summary>
        public object Clone()
        {
            // A new instance filled through CopyFrom with AttributeMaterialization.Leave, so
            // reusable-step copies and binding rebasing happen exactly as in CopyFrom.
            PlannedTestCaseVariant ptcv = new();
            ptcv.CopyFrom(this, AttributeMaterialization.Leave);
            return ptcv;
        }

        #endregion

        public string PlannedTestUnitVisualPath => PlannedTestCase.PlannedTestUnit.VisualPath;

        /// <summary>
        /// Null when the parent's unit has no test run or the run has no environment. The parent
        /// and its unit must be present.
        /// </summary>
        public string Environment => PlannedTestCase.PlannedTestUnit.TestRun?.TestEnvironment?.Name;

        public string Title
        {
            get { return getTitle(", ", false); }
            // The title is derived from variant values or from the parent and cannot be set.
            set { throw new NotApplicableException(); }
        }

        /// <summary>
        /// The title which is used in execution and the like.
        /// The variant value only name is not unique enough (usually because
        /// the value names are so simple).
        /// </summary>
        public string TitleIntelligent
        {
            get
            {
                // Without test variants, the variant has no distinct name, so the parent's
                // intelligent title is used with the data-row label appended.
                if (!Project.Settings.UseTestVariants)
                    return WithExecutionDataRowLabel(PlannedTestCase?.TitleIntelligent);
                // Title already carries any data-row label. Example: parent "Login", separator
                // "/", title "Chrome · Logins · #3" gives "Login / Chrome · Logins · #3". With a
                // null parent the leading separator remains before the title.
                return $"{PlannedTestCase?.TitleIntelligent} {VisualPathHelper.VisualPathSeparator} {Title}".Trim();
            }
        }

        public string FullVisualPath => VisualPathHelper.Append(PlannedTestCase?.FullVisualPath, Title);

        public string FullVisualParentPath
        {
            get
            {
                PlannedTestCase plannedTestCase = PlannedTestCase;
                // An empty string when no parent is found, rather than null.
                return plannedTestCase != null ? plannedTestCase.FullVisualPath : string.Empty;
            }
        }

        public string NumberedFullVisualPath
        {
            get
            {
                PlannedTestCase plannedTestCase = PlannedTestCase;
                // With no parent, the separator is also omitted and Trim removes the surrounding
                // spaces, leaving just TitleIntelligent.
                return $"{(plannedTestCase == null ? string.Empty : plannedTestCase.NumberedFullVisualPath)} {(plannedTestCase == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {TitleIntelligent}".Trim();
            }
        }

        public override void ClearRelatedDatabaseCaches()
        {
            // Besides this table's caches, a throwaway result item is created only to clear the
            // caches of the result-item table; it is not stored.
            base.ClearRelatedDatabaseCaches();
            {
                PlannedTestCaseResultItem item = Project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
                item.ClearRelatedDatabaseCaches();
            }
        }

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            // Adds the primary flag to what the base class lists.
            grid[Resources.SR_AddToPropertyGrid_IsPrimary] = _isPrimary;
        }

        /// <summary>
        /// Gets the title with options.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="longFormat">if set to <c>true</c> [long format].</param>
        public string GetTitleWithOptions(string separator, bool longFormat)
        {
            return getTitle(separator, longFormat);
        }

        private string getTitle(string separator, bool longFormat)
        {
            // In variant mode the title is built from the variant values; otherwise it is the
            // parent's title, which requires the parent to be set.
            if (Project.Settings.UseTestVariants)
            {
                TestVariantValueCollection values = TestVariantValues;
                // Values are ordered first by their variant, using the intelligent name
                // comparison, then by value name ordinally, so the title does not depend on the
                // manager's order.
                values.Sort((x, y) =>
                {
                    int result = TestCaseVariantController.CompareNameIntelligent(x.TestVariant, y.TestVariant);
                    if (result != 0) return result;
                    return string.CompareOrdinal(x.Name, y.Name);
                });

                string ret = string.Empty;
                foreach (TestVariantValue q in values)
                {
                    // The separator goes between entries only. Example: values Chrome and Win in
                    // short format give "Chrome, Win".
                    if (!string.IsNullOrEmpty(ret)) ret += separator;

                    if (longFormat)
                        ret += (q.TestVariant?.Name + ": " + q.Name).Trim(':');
                    else
                        ret += q.Name;
                }
                // Appends the execution data-row label, if any, to the joined values.
                return WithExecutionDataRowLabel(ret);
            }
            else
                return WithExecutionDataRowLabel(PlannedTestCase.Title);
        }

        public int CompareTo(object obj)
        {
            // Any object that is not a planned variant becomes null before delegating.
            PlannedTestCaseVariant other = obj as PlannedTestCaseVariant;
            return CompareTo(other);
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        public int CompareTo(PlannedTestCaseVariant other)
        {
            // Orders by OrderPosition, then by ID as a tie-breaker. Example: both at position 2
            // with IDs 5 and 8 gives a negative result, so ID 5 sorts first.
            var ret = _orderPosition.CompareTo(other._orderPosition);
            if (ret != 0) return ret;
            ret = _id.CompareTo(other._id);

            return ret;
        }

        #region IHierarchy Members

        int IHierarchy.HierarchyItemID => ID;
        string IHierarchy.HierarchyItemTypeName => ShortTableName;
        IHierarchy IHierarchy.ParentHierarchyItem => PlannedTestCase;
        /// <summary>
        /// Variants are leaves: they have no hierarchy children.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems => [];
        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;
        /// <summary>
        /// The parent ID is read from the stored field without loading the parent.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID => _plannedTestCaseID;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        /// <summary>
        /// Refuses the change unless the owning metadata is writable. It then recomputes the path,
        /// updates the field and writes only ParentHierarchyIDs through a parameterized UPDATE,
        /// without a full Store.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName);
            string ret = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = ret;

            Project.DataQuerier.ExecuteNonQuery("UPDATE [RunnableTestCaseVariants] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(new DbParameter[] { ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@IDs", ret),
                                               ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID) }),
                                                                new DataCacheInformation(new[] { "RunnableTestCaseVariants" }));
        }

        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            // A variant cannot be moved to a different parent.
            throw new NotApplicableException();
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion
        #region IOrderPosition Members

        public int OrderPosition
        {
            // The public property routes through the explicit implementation, so that setting it
            // also clears the cached order data.
            get => ((IOrderPosition)this).OrderPosition;
            set => ((IOrderPosition)this).OrderPosition = value;
        }

        int IOrderPosition.OrderPosition
        {
            get { return _orderPosition; }
            set
            {
                // Changing the position clears the cached parent positions and heading numbers.
                // HeadingNumber then recomputes on the next read.
                _orderPosition = value;
                _parentHierarchyOrderPositions = null;
                _headingNumbers = null;
            }
        }

        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            // Only the OrderPosition column is updated, after the writability check. The helper
            // then recalculates dependent child positions.
            TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName);
            Project.DataQuerier.ExecuteNonQuery($@"UPDATE [RunnableTestCaseVariants]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new DataCacheInformation(new[] { "RunnableTestCaseVariants" }));
            OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, storeInformation.AsynchronousMode);
        }

        public IOrderPositionExtended[] SiblingOrderPositionItems
            => new List<PlannedTestCaseVariant>(PlannedTestCase.Variants)
                .ConvertAll<IOrderPositionExtended>(x => x).ToArray();


        #endregion
        #region IOrderPositionExtended Members


        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get
            {
                return _parentHierarchyOrderPositions;
            }
            set
            {
                _parentHierarchyOrderPositions = value;
            }
        }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions
        {
            get
            {
                return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
            }
        }

        string IOrderPositionExtended.HeadingNumber
        {
            get
            {
                // Both null and "" trigger a recompute, which is then cached in the field until
                // the order position changes.
                if (string.IsNullOrEmpty(_headingNumbers))
                    _headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
                return _headingNumbers;
            }
            set
            {
                _headingNumbers = value;
            }
        }

        int IOrderPositionExtended.SiblingIndex
        {
            get
            {
                PlannedTestCase plannedTestCase = PlannedTestCase;
                // A missing or empty parent yields no siblings.
                PlannedTestCaseVariantCollection siblings = IsNullOrEmpty(plannedTestCase) ? [] : plannedTestCase.Variants;
                int counter = 0;
                // The index is the variant's position in the parent's Variants order, matched by
                // ID. Example: if this is the third entry the result is 2, and if it is not found
                // the result is -1.
                foreach (PlannedTestCaseVariant q in siblings)
                {
                    if (q.ID == ID)
                        return counter;
                    counter++;
                }
                return -1;
            }
        }

        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
        {
            OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode, successfullyFinished);
        }


        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
        }

        int IOrderPositionExtended.OrderPositionExtendedItemID
        {
            get { return ID; }
        }

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName
            => ShortTableName;

        string IOrderPositionExtended.OrderPositionExtendedItemTableName
            => TableName;

        Project IOrderPositionExtended.Project => Project;

        /// <summary>
        /// Tags are resolved by the tag helper from the table name and ID.
        /// </summary>
        TagCollection ITaggable.Tags => TagHelper.GetAllTags(this);

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => PlannedTestCase;
        /// <summary>
        /// No child order-position items, matching the empty hierarchy children.
        /// </summary>
        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => [];
        #endregion

        public override void Reload()
        {
            // Objects that are empty (not yet saved) are not reloaded. A missing row leaves the
            // current fields untouched.
            if (!IsEmpty)
            {
                // The row is read and applied inside the project's data access protector.
                DataAccessProtector.Protect(Project, () =>
                {
                    DataRow row = Project.TestRunManager.GetPlannedTestCaseVariantByIDCore(ID);
                    if (row != null)
                    {
                        Load(row);
                    }
                });
            }
        }

        public void RecalculateVariantValueIDs()
        {
            // Nothing happens for an empty object, so an unsaved variant keeps its raw string.
            if (IsEmpty) return;

            int[] ids = TestVariantValueIDs;
            if (ids.Length != 0)
            {
                // Example: IDs [4, 9] become "-4-9-", with a dash before, between and after each
                // ID. No IDs give null, which Store writes as DBNull.
                StringBuilder sb = new StringBuilder();
                sb.Append('-');
                foreach (int id in ids)
                {
                    sb.Append(id);
                    sb.Append('-');
                }
                RawTestVariantValueIDs = sb.ToString();
            }
            else
            {
                RawTestVariantValueIDs = null;
            }
        }

        /// <summary>
        /// Loads this instance from a simple <see cref="DataRow"/> object.
        /// </summary>
        /// <param name="row">The row.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);
            // LoadReusableSteps runs first after base, and it discards any pending copied sections
            // and images because the loaded row replaces them. Binding columns are optional, but
            // the columns read below are required.
            LoadReusableSteps(row);
            LoadDataBinding(row);
            DBHelper.ReadField(out _testCaseVariantID, row["TestCaseVariantID"]);
            DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
            DBHelper.ReadField(out _testCaseTestStepsDescription, row["TestCaseTestStepsDescription"]);
            DBHelper.ReadField(out _testCaseTestStepsDescriptionRaw, row["TestCaseTestStepsDescriptionRaw"]);
            DBHelper.ReadField(out _testCasePrerequisitesDescription, row["TestCasePrerequisitesDescription"]);
            DBHelper.ReadField(out _testCasePrerequisitesDescriptionRaw, row["TestCasePrerequisitesDescriptionRaw"]);
            DBHelper.ReadField(out _testCaseExpectedResultsDescription, row["TestCaseExpectedResultsDescription"]);
            DBHelper.ReadField(out _testCaseExpectedResultsDescriptionRaw, row["TestCaseExpectedResultsDescriptionRaw"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
            DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
            DBHelper.ReadField(out _testVariantValueIDs, row["VariantValueIDs"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _isPrimary, row["IsPrimary"]);
        }

        /// <summary>
        /// Stores an instance into an data row.
        /// </summary>
        /// <param name="row">The row.</param>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            // The vendor-import check covers the current parent's run and, when the row still
            // points at another planned test case, that previous parent's run too. This keeps a
            // variant from moving out of a protected run.
            PlannedTestCase?.TestRun?.EnsureNotVendorImported();
            if (row["RunnableTestCaseID"] is int rowPlanned && rowPlanned != _plannedTestCaseID)
                Project.TestRunManager.GetPlannedTestCaseByID(rowPlanned)?.TestRun?.EnsureNotVendorImported();
            // The base fields are written first, then the reusable-step flags and binding columns,
            // then this class's own columns.
            base.Store(row, storeOptions);
            StoreReusableSteps(row);
            StoreDataBinding(row);
            // A test case variant ID of 0 is written as DBNull, while the planned test case ID is
            // written as is.
            row["TestCaseVariantID"] = _testCaseVariantID.WriteField(NullBehaviour.DBNullOnIntegerZero);
            row["RunnableTestCaseID"] = _plannedTestCaseID.WriteField();
            row["TestCaseTestStepsDescription"] = _testCaseTestStepsDescription.WriteField();
            row["TestCaseTestStepsDescriptionRaw"] = _testCaseTestStepsDescriptionRaw.WriteField();
            row["TestCasePrerequisitesDescription"] = _testCasePrerequisitesDescription.WriteField();
            row["TestCasePrerequisitesDescriptionRaw"] = _testCasePrerequisitesDescriptionRaw.WriteField();
            row["TestCaseExpectedResultsDescription"] = _testCaseExpectedResultsDescription.WriteField();
            row["TestCaseExpectedResultsDescriptionRaw"] = _testCaseExpectedResultsDescriptionRaw.WriteField();

            // Empty cached strings are written as DBNull, so they come back as null and are
            // recomputed lazily.
            row["ParentHierarchyIDs"] = _parentHierarchyIDs.WriteField(NullBehaviour.DBNullOnStringEmpty);
            row["ParentHierarchyOrderPositions"] = _parentHierarchyOrderPositions.WriteField(NullBehaviour.DBNullOnStringEmpty);
            row["HeadingNumbers"] = _headingNumbers.WriteField(NullBehaviour.DBNullOnStringEmpty);
            row["VariantValueIDs"] = _testVariantValueIDs.WriteField(NullBehaviour.DBNullOnStringEmpty);
            row["OrderPosition"] = _orderPosition.WriteField();
            row["IsPrimary"] = _isPrimary.WriteField();
        }

        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            try
            {
                // Validation and the value-ID string are handled before any write, so a rejected
                // state stops the Store before the database is touched.
                ValidateReusableStepWrite();
                RecalculateVariantValueIDs();
                // Pending copied sections require writing the variant row and its sections
                // together, so both tables are locked in one transaction.
                if (_copiedReusableSections != null)
                {
                    using (var transaction = new ReleaseReviewTransaction(Project))
                    {
                        transaction.TryLockVistaTable("RunnableTestCaseVariants");
                        transaction.TryLockVistaTable("ReusableTestStepSections");
                        ReusableTestStepService.ValidateCopiedSections(transaction, _copiedReusableSections);
                        // The variant row is written through the row-level Store callback. _id
                        // receives the resulting ID so that WriteSections can key the sections to
                        // the new variant.
                        _id = ReusableTestStepService.StoreVariant(transaction, "RunnableTestCaseVariants", ID, row => Store(row));
                        ReusableTestStepService.WriteSections(transaction, "RunnableTestCaseVariantID", ID, _copiedReusableSections);
                        transaction.Commit();
                    }
                    // Only after the commit are the copied images committed. The pending sections
                    // are then cleared and all data caches are dropped.
                    FinishCopiedReusableImages(true);
                    _copiedReusableSections = null;
                    Project.DataQuerier.CacheManager.InvalidateData();
                }
                else
                {
                    // Without pending sections a plain updater loads or adds the row by ID, fills
                    // it and updates it. Update assigns _id for a new row.
                    using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
                    {
                        updater.Open(new DataCacheInformation(new[] { "RunnableTestCaseVariants" }), $"SELECT * FROM [RunnableTestCaseVariants] WHERE [ID]={ID}");
                        Store(updater.CheckGetOrAddNewRow());
                        updater.Update(ref _id, TableName);
                    }
                }
                // The retest origin needs the final ID, so it is stored after the row, and the
                // base Store runs last.
                StoreRetestOrigin();
                base.Store(storeOptions);
            }
            catch (Exception exception)
            {
                // On any failure, pending copied images are discarded and the original exception
                // is rethrown. If discarding also fails, both exceptions are wrapped in an
                // AggregateException.
                try { FinishCopiedReusableImages(false); } catch (Exception imageException) { throw new AggregateException("Reusable step storage and image cleanup failed.", exception, imageException); }
                throw;
            }
        }

        public override void Delete()
        {
            void ReusableTestStepsDelete() => ReusableTestStepService.DeleteSections(Project, "RunnableTestCaseVariantID", ID);
            // The vendor-import check uses the parent ID stored in the database row, not the
            // in-memory field.
            if (Project.TestRunManager.GetPlannedTestCaseVariantByIDCore(ID)?["RunnableTestCaseID"] is int plannedTestCaseId)
                Project.TestRunManager.GetPlannedTestCaseByID(plannedTestCaseId)?.TestRun?.EnsureNotVendorImported();
            // Dependents go first: reusable sections, variant value links and quick rows are
            // deleted before the variant row, and retest origins after it.
            ReusableTestStepsDelete();
            PlannedTestCaseVariantValueCollection ptcvvCol = PlannedTestCaseVariantValues;
            if (ptcvvCol != null)
            {
                foreach (PlannedTestCaseVariantValue q in ptcvvCol)
                {
                    q.Delete();
                }
            }

            PlannedTestCaseQuickRowCollection ptcqrCol = PlannedQuickRows;
            if (ptcqrCol != null)
            {
                foreach (PlannedTestCaseQuickRow q in ptcqrCol)
                {
                    q.Delete();
                }
            }

            Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RunnableTestCaseVariants] WHERE [ID]={ID}", new DataCacheInformation(new[] { "RunnableTestCaseVariants" }));
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [RetestVariantOrigins] WHERE [RunnableTestCaseVariantID]={ID}");
            base.Delete();
        }

        /// <summary>
        /// Attachments are not stored on the variant. Every attachment member forwards to the
        /// parent planned test case, and the ID is 0 when there is no parent.
        /// </summary>
        int ISimpleAttachmentAware.ID => ((ISimpleAttachmentAware)PlannedTestCase)?.ID ?? 0;
        string ISimpleAttachmentAware.Type => ((ISimpleAttachmentAware)PlannedTestCase).Type;

        public AttachmentCollection Attachments
        {
            get { return ((IAttachmentAware)PlannedTestCase).Attachments; }
        }

        public AttachmentCollection EffectiveInheritedAttachments
        {
            // Inherited attachments are gathered by the description and attachment inheritance
            // helper, starting from this variant.
            get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
        }

        bool IAttachmentAware.CanStore => ((IAttachmentAware)PlannedTestCase).CanStore;

        void IAttachmentAware.StoreIfEmpty(DBObjectStoreOptions storeOptions)
        {
            ((IAttachmentAware)PlannedTestCase).StoreIfEmpty(storeOptions);
        }

        void IAttachmentAware.DeleteAllAttachments()
        {
            ((IAttachmentAware)PlannedTestCase).DeleteAllAttachments();
        }

        #region IReportingResultContainerAware Members (only transfer data here)

        public string ProjectName => Project.Name;

        /// <summary>
        /// Report data comes from project settings and this variant's own values; nothing is stored
        /// for it.
        /// </summary>
        public string LogoImageBase64 => Project.Settings.ReportSettings.CompanyLogoBase64;

        public int ElementID => ID;

        public string ElementName => this.Title;

        public string CumulatedResultName
        {
            get
            {
                PlannedTestCaseResultItem item = ResultItem;
                // Null when no result item exists yet, otherwise the name of the item's test
                // result.
                return IsNullOrEmpty(item) ? null : item.TestResult.Name;
            }
        }

        /// <summary>
        /// The same long and short titles as TitleLong and Title.
        /// </summary>
        string ITestCaseVariantInformation.TitleLong
          => getTitle(", ", true);


        string ITestCaseVariantInformation.TitleShort
            => getTitle(", ", false);

        #endregion
        #region ITestResultAware Members

        ITestResultAware ITestResultAware.ParentTestResultAware => this.PlannedTestCase;
        int ITestResultAware.ParentTestResultID => _plannedTestCaseID;
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                // Template-context variants report no result children. Otherwise the only possible
                // child is the result item. Unlike IsReallyTestResultAware, this reads the parent
                // without a null check.
                if (this.PlannedTestCase.IsTemplateContext) return System.Array.Empty<ITestResultAware>();
                var item = ResultItem;
                return item == null ? System.Array.Empty<ITestResultAware>() : [item];
            }
        }

        /// <summary>
        /// The variant never has its own result; its result comes from the child result item.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;

        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(Object userState)
        {
            // Cumulation, caching and invalidation are all handled by TestResultController for
            // this variant.
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(Object userState)
        {
            PlannedTestCase plannedTestCase = PlannedTestCase;
            // The live result is null without a parent or under a template context. It is the
            // item's result, or the project's empty result when no item exists.
            if (IsNullOrEmpty(plannedTestCase) || plannedTestCase.IsTemplateContext) return null;
            PlannedTestCaseResultItem item = ResultItem;
            return TestResultCumulationInfo.Create(item == null ? TestResult.GetEmpty(Project) : item.TestResult);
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

        public IsResultToAddRelevantForParent IsRelevantForParent
        {
            // Every variant's result counts toward its parent.
            get { return IsResultToAddRelevantForParent.Yes; }
        }

        #endregion

        public int OriginTemplateVariantID
        {
            get
            {
                // A lazy read. An unsaved variant (ID <= 0) gets 0 without a query. Otherwise the
                // origin ID is read from RetestVariantOrigins, and a missing row yields 0. The
                // private setter is used by CopyFrom.
                int value = _originTemplateVariantID ?? (_originTemplateVariantID = ID <= 0 ? 0
                    : Project.DataQuerier.ExecuteValue($"SELECT [OriginID] FROM [RetestVariantOrigins] WHERE [RunnableTestCaseVariantID]={ID}").ReadFieldInteger()) ?? 0;
                return value;
            }
            private set { _originTemplateVariantID = value; }
        }

        private void StoreRetestOrigin()
        {
            // Only a positive origin is written. Null and 0 mean there is no origin, so nothing is
            // stored.
            if (_originTemplateVariantID is > 0)
                RetestAnalysisService.StoreOrigin(Project, "RetestVariantOrigins", "RunnableTestCaseVariantID", ID, _originTemplateVariantID.Value);
        }

        #region Reusable steps on a planned variant
        /// <summary>
        /// "Own" means this variant's flag is positive, whatever the primary variant has.
        /// </summary>
        public bool HasOwnManagedTestSteps => _managedTestSteps > 0;

        public bool HasOwnManagedExpectedResults => _managedExpectedResults > 0;

        /// <summary>
        /// A non-primary variant inherits managed steps only when its flag is 0, its own steps HTML
        /// is empty and the primary has its own managed steps. Example: flag 0 with empty steps
        /// under a managed primary gives true, while flag -1 gives false.
        /// </summary>
        public bool HasManagedTestSteps => HasOwnManagedTestSteps ||
            (_managedTestSteps == 0 && !IsPrimary &&
            SybeNixHtmlHelper.IsHtmlEmpty(_testCaseTestStepsDescription) &&
            (PlannedTestCase?.PrimaryVariant?.HasOwnManagedTestSteps ?? false));

        /// <summary>
        /// Same inheritance rule as for steps, applied to expected results.
        /// </summary>
        public bool HasManagedExpectedResults => HasOwnManagedExpectedResults ||
            (_managedExpectedResults == 0 && !IsPrimary &&
            SybeNixHtmlHelper.IsHtmlEmpty(_testCaseExpectedResultsDescription) &&
            (PlannedTestCase?.PrimaryVariant?.HasOwnManagedExpectedResults ?? false));

        private void LoadReusableSteps(DataRow row)
        {
            // A freshly loaded row replaces any unsaved copy, so pending images are disposed
            // without commit. Missing flag columns read as 0.
            FinishCopiedReusableImages(false);
            _copiedReusableSections = null;
            _managedTestSteps = row.Table.Columns.Contains("ManagedTestSteps") ? row["ManagedTestSteps"].ReadFieldInteger() : 0;
            _managedExpectedResults = row.Table.Columns.Contains("ManagedExpectedResults") ? row["ManagedExpectedResults"].ReadFieldInteger() : 0;
        }
        private void StoreReusableSteps(DataRow row)
        {
            // The flags are written only when the row's table has those columns.
            if (row.Table.Columns.Contains("ManagedTestSteps"))
            {
                row["ManagedTestSteps"] = _managedTestSteps;
            }
            if (row.Table.Columns.Contains("ManagedExpectedResults"))
            {
                row["ManagedExpectedResults"] = _managedExpectedResults;
            }
        }
        private void ValidateReusableStepWrite()
        {
            // Hands the current texts, flags and whether a section copy is pending to the
            // reusable-step service before the row is written.
            ReusableTestStepService.ValidateWrite(this, _testCaseTestStepsDescription,
                _testCaseTestStepsDescriptionRaw, _testCaseExpectedResultsDescription,
                _testCaseExpectedResultsDescriptionRaw, _managedTestSteps,
                _managedExpectedResults, _copiedReusableSections != null);
        }
        /// <summary>
        /// Copying from a test case variant: a source with managed steps or expected results sets
        /// both flags to 1 and stages a full section copy. Otherwise both flags become -1 and the
        /// pending sections become an empty array.
        /// </summary>
        internal void CopyReusableSteps(TestCaseVariant source, AttributeMaterialization materialization)
        {
            bool copy = source.HasManagedTestSteps || source.HasManagedExpectedResults;
            _managedTestSteps = copy ? 1 : -1;
            _managedExpectedResults = copy ? 1 : -1;
            if (!copy)
            {
                FinishCopiedReusableImages(false);
                _copiedReusableSections = [];
                return;
            }
            // The service returns the combined text, the sections and the images, which are staged
            // until the next Store.
            var (content, sections, images) = ReusableTestStepService.CreateCopy(source, (DBObjectBase)this, materialization);
            SetCopiedReusableContent(content, sections, images);
        }
        private void CopyReusableSteps(PlannedTestCaseVariant source, AttributeMaterialization materialization)
        {
            bool copy = source.HasManagedTestSteps || source.HasManagedExpectedResults;
            // When the planned source has no managed content, its flags are kept as they are
            // rather than forced to -1.
            _managedTestSteps = copy ? 1 : source._managedTestSteps;
            _managedExpectedResults = copy ? 1 : source._managedExpectedResults;
            if (!copy)
            {
                FinishCopiedReusableImages(false);
                _copiedReusableSections = [];
                return;
            }
            var (content, sections, images) = ReusableTestStepService.CreateCopy(source, (DBObjectBase)this, materialization);
            SetCopiedReusableContent(content, sections, images);
        }
        private void SetCopiedReusableContent(ReusableTestStepSection content, ReusableTestStepSection[] sections, ReusableTestStepImages images)
        {
            // Previously staged images are disposed before being replaced. The steps and
            // expected-results HTML and raw text are then overwritten with the copied content.
            _copiedReusableImages?.Dispose();
            _copiedReusableImages = images;
            _copiedReusableSections = sections;
            _testCaseTestStepsDescription = content.StepsHtml;
            _testCaseTestStepsDescriptionRaw = content.StepsRaw;
            _testCaseExpectedResultsDescription = content.ExpectedHtml;
            _testCaseExpectedResultsDescriptionRaw = content.ExpectedRaw;
        }
        private void FinishCopiedReusableImages(bool commit)
        {
            // Images are committed only on success. They are always disposed and cleared, so
            // calling this twice does no harm.
            if (commit) _copiedReusableImages?.Commit();
            _copiedReusableImages?.Dispose();
            _copiedReusableImages = null;
        }
        #endregion
        #region Execution data rows
        /// <summary>
        /// A data row counts only when the binding has a row ordinal above 0.
        /// </summary>
        public bool HasExecutionDataRow { get { var b = DataBinding; return b != null && b.ExecutionRowOrdinal > 0; } }
        /// <summary>
        /// Example: data set "Logins" and ordinal 3 give "Logins · #3". No binding or an ordinal of
        /// 0 or less gives null.
        /// </summary>
        public string ExecutionDataRowLabel { get { var b = DataBinding; return b == null || b.ExecutionRowOrdinal <= 0 ? null : $"{b.DataSetName} · #{b.ExecutionRowOrdinal}"; } }
        public IEnumerable<(string Name, string Value)> ReadExecutionDataValues()
        {
            var b = DataBinding;
            // Column names are paired with values by position. Zip stops at the shorter of the two
            // arrays.
            return b == null || b.ExecutionRowOrdinal <= 0 ? [] : b.Columns.Zip(b.Values);
        }
        public bool MatchesExecutionDataParameter(string name, string value)
        {
            var b = DataBinding;
            if (b == null || b.ExecutionRowOrdinal <= 0) return false;
            // Column names match case-insensitively, but values must match exactly. The first
            // matching column is used, and its index must also lie inside Values.
            int i = Array.FindIndex(b.Columns, column => string.Equals(column, name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i < b.Values.Length && string.Equals(b.Values[i], value, StringComparison.Ordinal);
        }
        private string WithExecutionDataRowLabel(string title)
        {
            string label = ExecutionDataRowLabel;
            // Example: title "Chrome" with label "Logins · #3" gives "Chrome · Logins · #3". An
            // empty title gives just the label, and a null label returns the title unchanged.
            return label == null ? title : string.IsNullOrEmpty(title) ? label : $"{title} · {label}";
        }
        internal void ApplyExecutionDataRow(PlannedTestCaseVariant source, TestDataBindingSnapshot prepared)
        {
            // Turns this variant's texts into one data row's texts. The prepared snapshot is
            // deep-copied so that renaming images does not change the caller's object.
            var binding = JsonConvert.DeserializeObject<TestDataBindingSnapshot>(JsonConvert.SerializeObject(prepared));

            TestDataText MaterializeText(string field, string copiedHtml)
            {
                // Single requires exactly one text entry per field name, and throws otherwise.
                TestDataText t = binding.Texts.Single(item => item.Field == field);
                // If this variant has no copied HTML for the field, the template HTML is used
                // after copying its inline images from the source. The text's image references are
                // then renamed to match that HTML.
                string html = string.IsNullOrEmpty(copiedHtml)
                    ? InlineImageCopyController.CopyInlineImages(source, this, t.TemplateHtml, InlineImageCopyController.RenameKind.Auto)
                    : copiedHtml;
                TestDataBindingCopy.RenameImages(t, t.TemplateHtml, html);
                return t;
            }

            // Each pending section must have a "SectionSteps:" text in the binding. Example: two
            // sections need exactly two such entries, for indices 0 and 1. Any mismatch raises a
            // Conflict error.
            var sections = _copiedReusableSections ?? [];
            if (binding.Texts.Count(text => text.Field.StartsWith("SectionSteps:", StringComparison.Ordinal)) != sections.Length)
                throw TestDataSetService.Error("Conflict");
            // The three main texts are materialized before any field is assigned, so a missing
            // field throws while all texts are still unchanged.
            var prerequisites = MaterializeText("Prerequisites", _testCasePrerequisitesDescription);
            var steps = MaterializeText("Steps", _testCaseTestStepsDescription);
            var expected = MaterializeText("Expected", _testCaseExpectedResultsDescription);
            _testCasePrerequisitesDescriptionRaw = prerequisites.Raw;
            _testCasePrerequisitesDescription = prerequisites.Html;
            _testCaseTestStepsDescriptionRaw = steps.Raw;
            _testCaseTestStepsDescription = steps.Html;
            _testCaseExpectedResultsDescriptionRaw = expected.Raw;
            _testCaseExpectedResultsDescription = expected.Html;
            // Section texts are keyed by index, so section i uses "SectionSteps:i" and
            // "SectionExpected:i", and the pending sections are updated in place.
            for (int i = 0; i < sections.Length; i++)
            {
                var section = sections[i];
                var sectionSteps = MaterializeText($"SectionSteps:{i}", section.StepsHtml);
                var sectionExpected = MaterializeText($"SectionExpected:{i}", section.ExpectedHtml);
                section.StepsRaw = sectionSteps.Raw;
                section.StepsHtml = sectionSteps.Html;
                section.ExpectedRaw = sectionExpected.Raw;
                section.ExpectedHtml = sectionExpected.Html;
            }
            // The binding is replaced last. Setting DataTextMaterialized pins the prerequisites to
            // this variant's own text, even when that text is empty.
            DataBinding = binding;
            DataTextMaterialized = true;
        }
        #endregion
    }
}
