/*
 * Represents one variant row of a planned test case, stored in the RunnableTestCaseVariants table.
 * Load copies a DataRow into private fields, and Store writes them back through an updater after
 * rebuilding the variant-value ID string. Attributes, attachments and the test case description
 * come from the parent PlannedTestCase. Results, variant values, quick rows and cache entries come
 * from the project's manager objects. Order-position changes clear the cached hierarchy strings,
 * which the HeadingNumber getter later rebuilds through OrderPositionHelper. Step, prerequisite
 * and expected-result texts fall back to the primary variant's texts when this variant's own are
 * empty.
 */
#region Using Directives

using System;
using System.Data;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.Controller.Database;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
    public class PlannedTestCaseVariant : DBObjectBase, IHierarchy, ITestResultAware, IComparable<PlannedTestCaseVariant>, IComparable, IPlannedTestDescriptions, ITitle, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, ICloneable, IOrderPositionExtended, IOrderPosition, IPersistentCacheAware, IVisualPathProvider, IReportingResultContainerAware, ITestCaseVariantInformation
    {
        #region Public Properties

        /// <summary>
        /// Fetched from TestRunManager on every read. Delete walks this collection and deletes each
        /// quick row.
        /// </summary>
        public PlannedTestCaseQuickRowCollection PlannedQuickRows => Project.TestRunManager.GetPlannedTestCaseQuickRows(this);

        /// <summary>
        /// A variant has no child variants, so the deep flat list is a new collection holding only
        /// this object.
        /// </summary>
        public PlannedTestCaseVariantCollection AllPlannedTestCaseVariantsDeepFlat => new PlannedTestCaseVariantCollection() {this};

        /// <summary>
        /// The primary flag changes behaviour elsewhere. getTitle returns the configured primary
        /// name, and PlannedTestCaseVariantValues returns null for the primary variant.
        /// </summary>
        public bool IsPrimary
        {
            get { return _isPrimary; }
            set { _isPrimary = value; }
        }

        public TestVariantValueCollection TestVariantValues => Project.TestVariantManager.GetTestVariantValues(this);

        public int[] TestVariantValueIDs => Project.TestVariantManager.GetTestVariantValueIDs(this);

        /// <summary>
        /// Null for the primary variant, so callers such as Delete must test for null before
        /// iterating.
        /// </summary>
        public PlannedTestCaseVariantValueCollection PlannedTestCaseVariantValues => IsPrimary ? null : Project.TestRunManager.GetPlannedTestCaseVariantValues(this);

        /// <summary>
        /// The table name does not match the class name. The SQL in this class hard-codes the same
        /// name, and it also serves as the persistent-cache type and the order-position table name,
        /// so all of these must change together.
        /// </summary>
        public override string TableName => "RunnableTestCaseVariants";

        /// <summary>
        /// Also used as the hierarchy type name and the order-position type name.
        /// </summary>
        public override string ShortTableName => "RTCV";

        public override string UserReadableObjectType => Resources.SR_PlannedTestCaseVariant_UserReadableObjectType_TestCaseVariant;

        /// <summary>
        /// Returns the PlannedTestCase this PlannedTestCaseVariant belongs to.
        /// </summary>
        /// <value>The PlannedTestCase object.</value>
        public PlannedTestCase PlannedTestCase
        {
            get { return Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID); }
            // A null or empty value stores ID 0. The getter then asks the manager for ID 0.
            set { _plannedTestCaseID = IsNullOrEmpty(value) ? 0 : value.ID; }
        }

        /// <summary>
        /// Returns the TestCaseVariant, this PlannedTestCaseVariant is built from.
        /// </summary>
        /// <value>The TestCaseVariant object.</value>
        public TestCaseVariant TestCaseVariant
        {
            get { return Project.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID); }
            // Assigning null stores 0, which Store writes to the database as DBNull because of
            // StoreAsDBNullIfZero.
            set { _testCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID; }
        }
        public int TestCaseVariantID => _testCaseVariantID;

        public string TestCaseTestStepsDescription
        {
            // The getter returns only this variant's own text, with image placeholders expanded
            // and no fallback to the primary variant. The setter stores the raw text, so a read
            // after a write can differ from the written string.
            get { return GetTestCaseTestStepsDescription(true); }
            set { _testCaseTestStepsDescription = value; }
        }

        public string TestCasePrerequisitesDescription
        {
            get { return GetTestCasePrerequisitesDescription(true); }
            set { _testCasePrerequisitesDescription = value; }
        }

        public string TestCaseExpectedResultsDescription
        {
            get { return GetTestCaseExpectedResultsDescription(true); }
            set { _testCaseExpectedResultsDescription = value; }
        }

        /// <summary>
        /// Store calls RecalculateVariantValueIDs before writing, so a value assigned here is
        /// replaced on the next Store of a non-empty object.
        /// </summary>
        public string RawTestVariantValueIDs
        {
            get { return _testVariantValueIDs; }
            set { _testVariantValueIDs = value; }
        }

        /// <summary>
        /// Checks the stored field only. The IsEffective… properties check the text after the
        /// primary-variant fallback.
        /// </summary>
        public bool IsTestCaseTestStepsDescriptionEmpty
        {
            get
            {
                return _testCaseTestStepsDescription.IsHtmlEmpty();
            }
        }

        public bool IsTestCasePrerequisitesDescriptionEmpty
        {
            get
            {
                return _testCasePrerequisitesDescription.IsHtmlEmpty();
            }
        }

        public bool IsTestCaseExpectedResultsDescriptionEmpty
        {
            get
            {
                return _testCaseExpectedResultsDescription.IsHtmlEmpty();
            }
        }

        #endregion

        #region Public Helper Properties

        /// <summary>
        /// Returns the TestCaseVariant's Title in a long format, with information about the test variant on the variant value.
        /// Used e.g. in the test run nodes representing a test case variant.
        /// </summary>
        public string TitleLong => getTitle(", ", true);

        #endregion
        
        #region Private Helper Properties

        /// <summary>
        /// Relative folder name that the base class uses for this object's inline editor images.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCase";

        #endregion

        #region Public Helper Methods

        /// <summary>
        /// Returns the actual test result item for this PlannedTestCaseVariant.
        /// (Called "result" item, because this PlannedTestCaseVariant is a test CASE variant, and there might be different test VARIANT result items.)
        /// </summary>
        /// <value>The PlannedTestCaseResultItem object.</value>
        public PlannedTestCaseResultItem ResultItem => Project.TestRunManager.GetPlannedTestCaseResultItem(this);

        public int PlannedTestCaseID => _plannedTestCaseID;

        /// <summary>
        /// Counts the result items whose RunnableTestCaseVariantID equals this ID and returns true
        /// when there is at least one. The query result is cached under the
        /// PlannedTestCaseResultItems table.
        /// </summary>
        public bool HasReferringElements => Project.DataQuerier.ExecuteValue($@"SELECT COUNT(*)
								FROM [PlannedTestCaseResultItems] 
								WHERE [RunnableTestCaseVariantID]={_id}", new DataCacheInformation("PlannedTestCaseResultItems")).ToInt32() > 0;

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// The attribute identity, type and hash are the parent's. Attributes reached through
        /// IAttributeAware therefore belong to the planned test case, not to this variant.
        /// </summary>
        int IAttributeAware.ID => ((IAttributeAware)PlannedTestCase).ID;

        string IAttributeAware.Type => ((IAttributeAware)PlannedTestCase).Type;

        int IAttributeAware.Hash => ((IAttributeAware)PlannedTestCase).Hash;

        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return ((IAttributeAware)PlannedTestCase).GetAttribute(field);
        }

        /// <summary>Returns a specific attribute, referring to one attribute style only.
        /// If the attribute can't be found for this, then the function uses the upper attributes (if available).</summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="field">The requested field.</param>
        /// <returns></returns>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            // Unlike the explicit IAttributeAware members, both public overloads pass this variant
            // itself to AttributeManager.
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        /// <summary>Returns a specific attribute, referring to one attribute style only.
        /// If the attribute can't be found for this, then a null reference or an inherited attribute is returned, dependent on parameter inheritedToo.</summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="inheritedToo">If no attribute is found for this entity, return an inherited attribute.</param>
        /// <returns></returns>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        AttributeCollection IAttributeAware.Attributes => ((IAttributeAware)PlannedTestCase).Attributes;

        AttributeCollection IAttributeAware.PromotedAttributes => ((IAttributeAware)PlannedTestCase).PromotedAttributes;

        /// <summary>
        /// Returns the collection of all promoted Attributes, including the inherited ones from all lower levels (down to following child nodes).
        /// </summary>
        /// <value>the collection of all Attributes.</value>
        public AttributeCollection PromotedAttributesDeep { get; private set; }

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes => ((IAttributeAware)PlannedTestCase).CumulatedEffectiveAttributes;

        IAttributeAware IAttributeAware.ParentAttributeAware => ((IAttributeAware)PlannedTestCase).ParentAttributeAware;

        /// <summary>Returns the child elements (IAttributeAware) that the StatusController should take account.
        /// (For planned test cases, this is the test result item, because this prevents recursions!)</summary>
        /// <value>The child IAttributeAware objects.</value>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares => ResultItem == null ? new IAttributeAware[0] : new IAttributeAware[]{ResultItem};

        int IAttributeAware.AttributeStyleIDForNewAttributes => ((IAttributeAware)PlannedTestCase).AttributeStyleIDForNewAttributes;

        bool IAttributeAware.CanStore => ((IAttributeAware)PlannedTestCase).CanStore;

        /// <summary>
        /// Stores the parent planned test case first, then this variant.
        /// </summary>
        void IAttributeAware.StoreIfEmpty()
        {
            ((IAttributeAware)PlannedTestCase).StoreIfEmpty();
            StoreIfEmpty();
        }

        void IAttributeAware.DeleteAllAttributes()
        {
            ((IAttributeAware)PlannedTestCase).DeleteAllAttributes();
        }

        #endregion

        /// <summary>
        /// Fields are copied through CopyFrom, so cloning also runs the inline-image copies done
        /// there.
        /// </summary>
        public object Clone()
        {
            PlannedTestCaseVariant retval = new PlannedTestCaseVariant();
            retval.CopyFrom(this, AttributeMaterialization.Leave);
            return retval;
        }

        #endregion

        #region Custom Functions

        /// <summary>
        /// Casts with as and defers to the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            PlannedTestCaseVariant ptcv = obj as PlannedTestCaseVariant;
            return CompareTo(ptcv);
        }

        /// <summary>
        /// Sorts by order position, then by ID. For example, positions 2 and 2 with IDs 10 and 7
        /// put ID 7 first, while positions 1 and 2 put position 1 first whatever the IDs are.
        /// </summary>
        public int CompareTo(PlannedTestCaseVariant other)
        {
            int retval = _orderPosition.CompareTo(other._orderPosition);
            if (retval == 0)
            {
                return _id.CompareTo(other._id);
            }
            return retval;
        }

        #region ExplicitInterfaceImplementations

        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        IHierarchy IHierarchy.ParentHierarchyItem => PlannedTestCase;

        /// <summary>
        /// Variants are leaves in the hierarchy.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems => new IHierarchy[0];

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        int IHierarchy.ParentHierarchyItemID => _plannedTestCaseID;

        /// <summary>
        /// Rebuilds the parent-ID chain through HierarchyHelper and caches it in the field. A
        /// parameterised update then writes only the ParentHierarchyIDs column, without a full
        /// Store.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            string ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = ids;
            Project.DataQuerier.ExecuteNonQuery(
                @"UPDATE [RunnableTestCaseVariants] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", ids),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("RunnableTestCaseVariants"));
        }

        /// <summary>
        /// A variant cannot be moved to another parent through this method; it always throws.
        /// </summary>
        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            throw new NotApplicableException();
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// The setter changes memory only; StoreOrderPosition persists the value. Clearing the two
        /// cached strings forces HeadingNumber to recompute on its next read.
        /// </summary>
        int IOrderPosition.OrderPosition
        {
            get { return _orderPosition; }
            set
            {
                _orderPosition = value;
                // invalidate other cached properties
                _parentHierarchyOrderPositions = null;
                _headingNumbers = null;
            }
        }

        /// <summary>
        /// Writes only the OrderPosition column, synchronously through ExecuteNonQuery.
        /// asynchronousMode is passed on to the child order-position recalculation.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [RunnableTestCaseVariants]
					SET [OrderPosition]={_orderPosition} 
					WHERE [ID]={ID}", new DataCacheInformation("RunnableTestCaseVariants"));
            ((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(asynchronousMode);
        }

        /// <summary>
        /// Every variant of the parent planned test case, this one included.
        /// </summary>
        public IOrderPositionExtended[] SiblingOrderPositionItems => Array.ConvertAll(
            PlannedTestCase.Variants.ToArray(),
            x => (IOrderPositionExtended)x);

        /// <summary>
        /// The value loaded from the ParentHierarchyOrderPositions column. The OrderPosition setter
        /// sets it to null.
        /// </summary>
        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get { return _parentHierarchyOrderPositions; }
            set { _parentHierarchyOrderPositions = value; }
        }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions => OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);

        /// <summary>
        /// Computed lazily. A null or empty field triggers OrderPositionHelper and the result is
        /// cached, so an empty heading is recomputed on every read.
        /// </summary>
        string IOrderPositionExtended.HeadingNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_headingNumbers))
                {
                    _headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
                }
                return _headingNumbers;
            }
            set { _headingNumbers = value; }
        }

        /// <summary>
        /// Linear scan that compares IDs and returns the zero-based position. For example, with
        /// sibling IDs [5, 9, 12] and this ID 9 it returns 1. It returns -1 when there is no parent
        /// or no match.
        /// </summary>
        int IOrderPositionExtended.SiblingIndex
        {
            get
            {
                PlannedTestCase plannedTestCase = this.PlannedTestCase;
                PlannedTestCaseVariantCollection variants = IsNullOrEmpty(plannedTestCase) ? new PlannedTestCaseVariantCollection() : plannedTestCase.Variants;
                int siblingIndex = 0;
                foreach (PlannedTestCaseVariant variant in variants)
                {
                    if (variant.ID == ID)
                    {
                        return siblingIndex;
                    }
                    siblingIndex++;
                }
                return -1;
            }
        }

        /// <summary>
        /// The recalculation and store operations below all hand this object to
        /// OrderPositionHelper.
        /// </summary>
        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode);
        }

        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
        }

        int IOrderPositionExtended.OrderPositionExtendedItemID => ID;

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ShortTableName;

        string IOrderPositionExtended.OrderPositionExtendedItemTableName => TableName;

        Projects.Project IOrderPositionExtended.Project => Project;

        /// <summary>
        /// In the order-position tree the planned test case is the parent, and the variant has no
        /// children.
        /// </summary>
        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => PlannedTestCase;

        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => new IOrderPositionExtended[0];

        #endregion

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// Persistent cache entries are keyed by this ID together with TableName.
        /// </summary>
        int IPersistentCacheAware.ID => ID;

        string IPersistentCacheAware.Type => TableName;

        /// <summary>
        /// Every cache getter and setter below hands this object to PersistentCacheManager, which
        /// stores values per object and key.
        /// </summary>
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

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

        /// <summary>
        /// Returns the VisualPath for this PlannedTestCaseVariant's test unit.
        /// </summary>
        public string PlannedTestUnitVisualPath => this.PlannedTestCase.PlannedTestUnit.VisualPath;

        /// <summary>
        /// No per-variant description field exists, so the effective description is always the
        /// parent's TestCaseDescription.
        /// </summary>
        public string EffectiveTestCaseDescription => GetEffectiveTestCaseDescription(true);

        public string EffectiveTestCaseTestStepsDescription => GetEffectiveTestCaseTestStepsDescription(true);

        /// <summary>
        /// Returns the effective prerequisites description for this test CASE variant, expanding the image folder paths.
        /// If the description of this test CASE variant is not specified, the test CASE's description is returned.
        /// </summary>
        /// <param name="expandImagePaths">If set to <c>true</c>, expand image paths.</param>
        /// <returns></returns>
        public string GetEffectiveTestCasePrerequisitesDescription(bool expandImagePaths)
        {
            return _testCasePrerequisitesDescription.IsHtmlEmpty() ?
                    this.PlannedTestCase.PrimaryVariant.GetTestCasePrerequisitesDescription(expandImagePaths) :
                    this.ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescription, expandImagePaths);
        }

        public string EffectiveTestCasePrerequisitesDescription => GetEffectiveTestCasePrerequisitesDescription(true);

        /// <summary>
        /// Returns the effective expected results description for this test CASE variant, expanding the image folder paths.
        /// If the description of this test CASE variant is not specified, the test CASE's description is returned.
        /// </summary>
        /// <param name="expandImagePaths">If set to <c>true</c>, expand image paths.</param>
        /// <returns></returns>
        public string GetEffectiveTestCaseExpectedResultsDescription(bool expandImagePaths)
        {
            // Same fallback rule as the prerequisites, applied to the expected results.
            return _testCaseExpectedResultsDescription.IsHtmlEmpty() ? this.PlannedTestCase.PrimaryVariant.GetTestCaseExpectedResultsDescription(expandImagePaths) : this.ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescription, expandImagePaths);
        }

        public string EffectiveTestCaseExpectedResultsDescription => GetEffectiveTestCaseExpectedResultsDescription(true);

        public string GetEffectiveTestCaseDescription(bool expandImagePaths)
        {
            // Expands the image placeholders of the parent's description with this variant as the
            // context.
            return this.ExpandImageFolderPathPlaceHolders(this.PlannedTestCase.TestCaseDescription, expandImagePaths);
        }

        public string GetEffectiveTestCaseTestStepsDescription(bool expandImagePaths)
        {
            // Same fallback rule as the prerequisites, applied to the test steps.
            return _testCaseTestStepsDescription.IsHtmlEmpty() ? this.PlannedTestCase.PrimaryVariant.GetTestCaseTestStepsDescription(expandImagePaths) : this.ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescription, expandImagePaths);
        }

        /// <summary>
        /// These checks run after the fallback and placeholder expansion, unlike the
        /// IsTestCase…Empty properties.
        /// </summary>
        public bool IsEffectiveTestCaseDescriptionEmpty
        {
            get
            {
                return EffectiveTestCaseDescription.IsHtmlEmpty();
            }
        }

        public bool IsEffectiveTestCaseTestStepsDescriptionEmpty
        {
            get
            {
                return EffectiveTestCaseTestStepsDescription.IsHtmlEmpty();
            }
        }

        public bool IsEffectiveTestCasePrerequisitesDescriptionEmpty
        {
            get
            {
                return EffectiveTestCasePrerequisitesDescription.IsHtmlEmpty();
            }
        }

        public bool IsEffectiveTestCaseExpectedResultsDescriptionEmpty
        {
            get
            {
                return EffectiveTestCaseExpectedResultsDescription.IsHtmlEmpty();
            }
        }

        /// <summary>
        /// The duration comes from the planned test case; variants have no own duration.
        /// </summary>
        public TimeSpan EffectiveTestCaseEstimatedDuration => this.PlannedTestCase.TestCaseEstimatedDuration;

        /// <summary>
        /// Read-only through getTitle; the setter always throws.
        /// </summary>
        public string Title
        {
            get { return getTitle(", ", false); }
            set
            {
                throw new NotApplicableException();
            }
        }

        /// <summary>
        /// With test variants enabled the result is "parent TitleIntelligent, separator, Title",
        /// with outer spaces trimmed. Otherwise it is just the parent's TitleIntelligent.
        /// </summary>
        public string TitleIntelligent => Project.Settings.UseTestVariants ? string.Format("{0} {1} {2}", this.PlannedTestCase.TitleIntelligent, TestUnit.VisualPathSeparator, Title).Trim() : this.PlannedTestCase.TitleIntelligent;

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// Attachment identity and storage belong to the parent, so variants share its attachments.
        /// </summary>
        int ISimpleAttachmentAware.ID => ((ISimpleAttachmentAware)PlannedTestCase).ID;

        string ISimpleAttachmentAware.Type => ((ISimpleAttachmentAware)PlannedTestCase).Type;

        public AttachmentCollection Attachments => ((IAttachmentAware)PlannedTestCase).Attachments;

        /// <summary>
        /// Inheritance is resolved by TestPlanManager starting from this variant.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments => Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);

        bool IAttachmentAware.CanStore => ((IAttachmentAware)PlannedTestCase).CanStore;

        void IAttachmentAware.StoreIfEmpty()
        {
            ((IAttachmentAware)PlannedTestCase).StoreIfEmpty();
        }

        void IAttachmentAware.DeleteAllAttachments()
        {
            ((IAttachmentAware)PlannedTestCase).DeleteAllAttachments();
        }

        #endregion

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// Reporting container values: the project name, this ID, and Title as the element name.
        /// </summary>
        public string ProjectName => Project.Name;

        public int ElementID => ID;

        public string ElementName => Title;

        /// <summary>
        /// Null when there is no result item. Otherwise it is the name of that item's TestResult.
        /// </summary>
        public string CumulatedResultName
        {
            get
            {
                PlannedTestCaseResultItem resultItem = ResultItem;
                return IsNullOrEmpty(resultItem) ? null : resultItem.TestResult.Name;
            }
        }

        #endregion

        #region ExplicitInterfaceImplementations

        /// <summary>
        /// These titles join values with "," without a space, unlike Title and TitleLong, which use
        /// ", ".
        /// </summary>
        string ITestCaseVariantInformation.TitleLong => getTitle(",", true);

        string ITestCaseVariantInformation.TitleShort => getTitle(",", false);

        #endregion

        #region ExplicitInterfaceImplementations

        ITestResultAware ITestResultAware.ParentTestResultAware => PlannedTestCase;

        int ITestResultAware.ParentTestResultID => _plannedTestCaseID;

        /// <summary>
        /// In a template context the variant reports no children. Otherwise its only child is the
        /// result item, if one exists.
        /// </summary>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                if (this.PlannedTestCase.IsTemplateContext)
                    return new ITestResultAware[0];
                PlannedTestCaseResultItem resultItem = this.ResultItem;
                return resultItem != null ? new ITestResultAware[]{resultItem} : new ITestResultAware[0];
            }
        }

        /// <summary>
        /// The variant holds no result of its own; the result lives in the child result item.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;

        /// <summary>
        /// Returns the cumulated test result information.
        /// </summary>
        /// <returns></returns>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        /// <summary>
        /// Returns null without a parent or in a template context, TestResult.Empty without a
        /// result item, and otherwise the result item's TestResult cast to the cumulation type.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            PlannedTestCase plannedTestCase = this.PlannedTestCase;
            if (IsNullOrEmpty(plannedTestCase) || plannedTestCase.IsTemplateContext)
                return null;
            PlannedTestCaseResultItem result = ResultItem;
            return (TestResultCumulationInfo)(result == null ? TestResult.Empty : result.TestResult);
        }

        /// <summary>
        /// Caching of the cumulated result is left entirely to TestResultController.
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

        #endregion

        #region Virtual Path

        public bool IsRelevantForParent => true;

        /// <summary>
        /// Joins the parent's full path, the separator and Title. Without a parent both leading
        /// parts are empty, and Trim leaves only Title.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                PlannedTestCase plannedTestCase = PlannedTestCase;
                return string.Format("{0} {1} {2}", plannedTestCase == null ? string.Empty : plannedTestCase.FullVisualPath, plannedTestCase == null ? string.Empty : TestUnit.VisualPathSeparator, Title).Trim();
            }
        }

        public string FullVisualParentPath
        {
            get
            {
                PlannedTestCase plannedTestCase = PlannedTestCase;
                return plannedTestCase != null ? plannedTestCase.FullVisualPath : string.Empty;
            }
        }

        /// <summary>
        /// Uses TitleIntelligent, which already begins with the parent's TitleIntelligent when test
        /// variants are enabled.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                PlannedTestCase plannedTestCase = this.PlannedTestCase;
                return string.Format("{0} {1} {2}", plannedTestCase == null ? string.Empty : plannedTestCase.NumberedFullVisualPath, plannedTestCase == null ? string.Empty : TestUnit.VisualPathSeparator, this.TitleIntelligent).Trim();
            }
        }

        #endregion
        
        #region Overrides and IDisposable

        /// <summary>
        /// Creates a new result item only to call its cache-clearing method, so the result-item
        /// caches are cleared together with this variant's caches.
        /// </summary>
        public override void ClearRelatedDatabaseCaches()
        {
            base.ClearRelatedDatabaseCaches();
            Project.TestRunManager.CreateNewPlannedTestCaseResultItem().ClearRelatedDatabaseCaches();
        }

        #region Used for PropertyGrid

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            // Adds the primary flag to the entries the base class puts in the grid.
            grid[Resources.SR_AddToPropertyGrid_IsPrimary] = _isPrimary;
        }

        #endregion

        /// <summary>
        /// Reloads the item from the database.
        /// </summary>
        public override void Reload()
        {
            // An empty object has nothing to reload. Otherwise the row is fetched again by ID and
            // passed to Load.
            if (!IsEmpty)
                Load(Project.TestRunManager.GetPlannedTestCaseVariantByIDCore(ID));
        }

        /// <summary>
        /// Builds a dash-delimited string with a dash on both sides of every ID. For example, IDs
        /// [3, 7] give "-3-7-", so the substring "-3-" occurs for ID 3 but not for 13 or 31. No IDs
        /// gives null, which Store writes as DBNull.
        /// </summary>
        public void RecalculateVariantValueIDs()
        {
            if (!IsEmpty)
            {
                int[] variantValueIDs = this.TestVariantValueIDs;
                if (variantValueIDs.Length > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append('-');
                    foreach (int variantValueID in variantValueIDs)
                    {
                        stringBuilder.Append(variantValueID);
                        stringBuilder.Append('-');
                    }
                    RawTestVariantValueIDs = stringBuilder.ToString();
                }
                else
                    RawTestVariantValueIDs = null;
            }
        }

        /// <summary>
        /// Some column names differ from field names: RunnableTestCaseID fills _plannedTestCaseID
        /// and VariantValueIDs fills _testVariantValueIDs.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _testCaseVariantID, row["TestCaseVariantID"]);
            DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
            DBHelper.ReadField(out _testCaseTestStepsDescription, row["TestCaseTestStepsDescription"]);
            DBHelper.ReadField(out _testCasePrerequisitesDescription, row["TestCasePrerequisitesDescription"]);
            DBHelper.ReadField(out _testCaseExpectedResultsDescription, row["TestCaseExpectedResultsDescription"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
            DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
            DBHelper.ReadField(out _testVariantValueIDs, row["VariantValueIDs"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _isPrimary, row["IsPrimary"]);
        }

        /// <summary>
        /// A variant ID of 0 and empty hierarchy or variant-ID strings are written as DBNull. The
        /// planned test case ID and the description texts are written without those rules.
        /// </summary>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);
            row["TestCaseVariantID"] = _testCaseVariantID.WriteField<int>(NullBehaviour.StoreAsDBNullIfZero);
            row["RunnableTestCaseID"] = _plannedTestCaseID.WriteField<int>();
            row["TestCaseTestStepsDescription"] = _testCaseTestStepsDescription.WriteField<string>();
            row["TestCasePrerequisitesDescription"] = _testCasePrerequisitesDescription.WriteField<string>();
            row["TestCaseExpectedResultsDescription"] = _testCaseExpectedResultsDescription.WriteField<string>();
            row["ParentHierarchyIDs"] = _parentHierarchyIDs.WriteField<string>(NullBehaviour.StoreAsDBNullIfEmpty);
            row["ParentHierarchyOrderPositions"] = _parentHierarchyOrderPositions.WriteField<string>(NullBehaviour.StoreAsDBNullIfEmpty);
            row["HeadingNumbers"] = _headingNumbers.WriteField<string>(NullBehaviour.StoreAsDBNullIfEmpty);
            row["VariantValueIDs"] = _testVariantValueIDs.WriteField(NullBehaviour.StoreAsDBNullIfEmpty);
            row["OrderPosition"] = _orderPosition.WriteField();
            row["IsPrimary"] = _isPrimary.WriteField();
        }

        public override void Store()
        {
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // Selects the row with the current ID. CheckGetOrAddNewRow either takes that row
                // or adds a new one.
                updater.Open(new DataCacheInformation("RunnableTestCaseVariants"), $"SELECT * FROM [RunnableTestCaseVariants] WHERE [ID]={ID}");
                // Refreshes the variant-value string so the stored column matches the current
                // values.
                RecalculateVariantValueIDs();
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // _id is passed by reference so the updater can write the row's ID back into this
                // object.
                updater.Update(ref _id, "RunnableTestCaseVariants");
            }
            base.Store();
        }

        /// <summary>
        /// Deletes dependents before the variant row: first the variant values (null for the
        /// primary variant), then the quick rows, then the row itself, then base.Delete.
        /// </summary>
        public override void Delete()
        {
            PlannedTestCaseVariantValueCollection plannedTestCaseVariantValues = PlannedTestCaseVariantValues;
            if (plannedTestCaseVariantValues != null)
                foreach (PlannedTestCaseVariantValue item in plannedTestCaseVariantValues)
                    item.Delete();

            PlannedTestCaseQuickRowCollection quickRowCollection = PlannedQuickRows;
            if (quickRowCollection != null)
                foreach (PlannedTestCaseQuickRow quickRow in quickRowCollection)
                    quickRow.Delete();

            Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE FROM [RunnableTestCaseVariants] WHERE [ID]={ID}",
                new DataCacheInformation("RunnableTestCaseVariants"));
            base.Delete();
        }

        /// <summary>
        /// These three getters return the own text with placeholders expanded, without the
        /// primary-variant fallback.
        /// </summary>
        public string GetTestCaseTestStepsDescription(bool expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_testCaseTestStepsDescription, expandImagePaths);
        }

        public string GetTestCasePrerequisitesDescription(bool expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_testCasePrerequisitesDescription, expandImagePaths);
        }

        public string GetTestCaseExpectedResultsDescription(bool expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_testCaseExpectedResultsDescription, expandImagePaths);
        }

        public string GetTitleWithOptions(string separator, bool longFormat)
        {
            return getTitle(separator, longFormat);
        }

        /// <summary>
        /// With test variants disabled this returns the parent's title, and the primary variant
        /// returns the configured primary name. Otherwise the values are sorted by test variant,
        /// then by value name ordinally, and joined with the separator. For example, the long
        /// format gives "Color: Red, OS: Linux" and the short format gives "Red, Linux".
        /// </summary>
        private string getTitle(string separator, bool longFormat)
        {
            if (Project.Settings.UseTestVariants)
            {
                if (IsPrimary)
                    return Project.Settings.GetPrimaryTestCaseVariantName();
                TestVariantValueCollection testVariantValues = this.TestVariantValues;
                testVariantValues.Sort(
                    (x, y) =>
                    {
                        int compareNameIntelligent = TestCaseVariantController.CompareNameIntelligent(x.TestVariant, y.TestVariant);
                        return compareNameIntelligent != 0 ? compareNameIntelligent : string.CompareOrdinal(x.Name, y.Name);
                    });
                string retval = string.Empty;
                foreach (TestVariantValue testVariantValue in testVariantValues)
                {
                    if (!string.IsNullOrEmpty(retval))
                        retval += separator;
                    if (longFormat)
                    {
                        TestVariant _testVariant = testVariantValue.TestVariant;
                        // Trim(':') strips colon characters at either end, which matters when the
                        // test variant is missing and the name part is empty.
                        retval += string.Format("{0}: {1}", _testVariant == null ? string.Empty : _testVariant.Name, testVariantValue.Name).Trim(':');
                    }
                    else
                        retval += testVariantValue.Name;
                }
                return retval;
            }
            return this.PlannedTestCase.Title;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when the source is not a
        /// PlannedTestCaseVariant. After the field copy, inline images referenced in each of the
        /// three description texts are copied from the source to this object.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            PlannedTestCaseVariant ptcv = (PlannedTestCaseVariant)source;
            _parentHierarchyIDs = ptcv._parentHierarchyIDs;
            _parentHierarchyOrderPositions = ptcv._parentHierarchyOrderPositions;
            _plannedTestCaseID = ptcv._plannedTestCaseID;
            _testCaseExpectedResultsDescription = ptcv._testCaseExpectedResultsDescription;
            _testCasePrerequisitesDescription = ptcv._testCasePrerequisitesDescription;
            _testCaseTestStepsDescription = ptcv._testCaseTestStepsDescription;
            _testCaseVariantID = ptcv._testCaseVariantID;
            _testVariantValueIDs = ptcv._testVariantValueIDs;
            _orderPosition = ptcv._orderPosition;
            _isPrimary = ptcv._isPrimary;
            _headingNumbers = ptcv._headingNumbers;
            InlineImageCopyController.CopyInlineImages(source, this, _testCaseExpectedResultsDescription);
            InlineImageCopyController.CopyInlineImages(source, this, _testCasePrerequisitesDescription);
            InlineImageCopyController.CopyInlineImages(source, this, _testCaseTestStepsDescription);
        }

        #endregion

        #endregion

        #region Member Vars.

        /// <summary>
        /// Lazily built heading number cache, cleared when the order position changes.
        /// </summary>
        private string _headingNumbers;
        private bool _isPrimary;
        private int _orderPosition;
        /// <summary>
        /// Cached chain of parent IDs, rebuilt by RecalculateParentHierarchyIDs.
        /// </summary>
        private string _parentHierarchyIDs;
        private string _parentHierarchyOrderPositions;
        private int _plannedTestCaseID;
        private string _testCaseExpectedResultsDescription;
        private string _testCasePrerequisitesDescription;
        private string _testCaseTestStepsDescription;
        private int _testCaseVariantID;

        /// <summary>
        /// Dash-delimited variant value IDs such as "-3-7-", or null when there are none.
        /// </summary>
        private string _testVariantValueIDs;

        #endregion
    }
}
