/*
 * Defines the persisted test case entity, one row of the "TestCases" table, which belongs to a
 * test unit by ID and owns a list of variants. Related data is not kept in fields: variants, the
 * test unit, attachments, attributes, tags and dependencies are fetched from the project's
 * managers on every access. Load copies columns into private fields between a before-load and an
 * after-load dependency check. The public Store opens an updater, optionally validates an edit
 * fingerprint, fills the row through Store(row), flushes three dynamic settings objects and runs
 * the after-store check, all inside a version-tracking scope. Delete removes variants, references
 * and dependency rows before the row itself, and the OrderPosition setter clears the cached
 * ordering strings so they are recomputed on the next read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using AttributeCollection = SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeCollection;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    /// <summary>
    /// Entity whose ID, Project and DateModified come from DBObjectBase. Most interface members are
    /// explicit and simply forward to the ID, TableName, TestUnit or a manager call, so the same
    /// value appears under several interface names.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, variant count = '{Variants.Count}', '{TitleIntelligent}'")]
    public class TestCase
        : DBObjectBase,
        IComparable<TestCase>,
        IComparable,
        IOrderPositionExtended,
        IOrderPosition,
        ITitle,
        IAttachmentAware,
        ISimpleAttachmentAware,
        IDescriptionAware,
        IAttributeAware,
        IAutoNumbering,
        IHierarchy,
        IVisualPathProvider,
        IReportingResultContainerAware,
        ITaggable,
        IChainElement,
        IReviewable,
        IBugTrackerAware,
        IDynamicSettingsProvider,
        IChangeLogProvider
    {
        #region properties

        #region group

        /// <summary>
        /// HTML description as stored in the "Description" column. Readers go through
        /// GetDescription, which passes it through ExpandImageFolderPathPlaceHolders; the internal
        /// accessor returns it untouched.
        /// </summary>
        private string _description;

        /// <summary>
        /// Source text kept in the "DescriptionRaw" column. Only the DescriptionRaw setter derives
        /// _description from it, and only in Markdown editor mode.
        /// </summary>
        private string _descriptionRaw;

        /// <summary>
        /// Loaded, stored, copied and included in the edit fingerprint, but EstimatedDuration reads
        /// only the seconds field.
        /// </summary>
        private int _estimatedDurationMinutes;

        /// <summary>
        /// Whole seconds behind EstimatedDuration; the setter truncates any fraction, so 90.7
        /// seconds is kept as 90.
        /// </summary>
        private int _estimatedDurationSeconds;

        /// <summary>
        /// Cached heading number; null or empty makes the HeadingNumber getter recompute it, and
        /// the OrderPosition setter clears it.
        /// </summary>
        private string _headingNumbers;

        private bool _isQuick;

        /// <summary>
        /// First sort key in CompareTo, written alone to the database by StoreOrderPosition.
        /// </summary>
        private int _orderPosition;

        /// <summary>
        /// Only replaced by Load, CopyFrom and RecalculateParentHierarchyIDs; the last one also
        /// writes it to the database itself.
        /// </summary>
        private string _parentHierarchyIDs;

        /// <summary>
        /// Cached ordering path of the parents, reset to null whenever OrderPosition changes so
        /// that stale values are not reused after a move.
        /// </summary>
        private string _parentHierarchyOrderPositions;

        /// <summary>
        /// Zero means no quick style; Store writes zero as DBNull.
        /// </summary>
        private int _quickStyleID;

        /// <summary>
        /// Carried through Load, Store and CopyFrom only; DependentTestCases queries the dependency
        /// table instead of reading this string.
        /// </summary>
        private string _rawDependsUponTestCaseIDs;

        /// <summary>
        /// Persisted as its integer value in "ReviewEditState".
        /// </summary>
        private ReviewItemState _reviewState;

        /// <summary>
        /// Created lazily by the IDynamicSettingsProvider getters, cloned in CopyFrom and flushed
        /// at the end of the public Store.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;

        /// <summary>
        /// Per-user counterpart of _dynamicSettings with the same lazy creation and flush.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUser;

        /// <summary>
        /// Per-machine counterpart, created with SettingsModes.Machine.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUserMachine;

        private string _reviewMostRecentComment;

        /// <summary>
        /// The three review user IDs use zero for none and are stored as DBNull in that case.
        /// </summary>
        private int _reviewStarterUserID;

        private int _reviewUserID;

        private int _reviewUserGroupID;

        /// <summary>
        /// Maps to the "TestSuitID" column; zero means the case has no parent unit.
        /// </summary>
        private int _testUnitID;

        private string _title;

        #endregion
        #region child element ("slaved") lists

        #region variants

        /// <summary>
        /// Not held in a field: each read asks TestCaseManager for the current variant list, so
        /// callers that need it several times should keep the result.
        /// </summary>
        public TestCaseVariantCollection Variants
        {
            get
            {
                return Project.TestCaseManager.GetTestCaseVariants(this);
            }
        }

        #endregion

        /// <summary>
        /// Same manager lookup as Variants, minus the primary variant.
        /// </summary>
        public TestCaseVariantCollection VariantsExcludingPrimary
        {
            get
            {
                return Project.TestCaseManager.GetTestCaseVariantsExcludingPrimary(this);
            }
        }

        /// <summary>
        /// Resolves the primary variant with up to two single-row queries. The first query looks
        /// for a variant flagged IsPrimary, and the fallback takes the variant with the lowest
        /// OrderPosition.
        /// </summary>
        public TestCaseVariant PrimaryVariant
        {
            get
            {
                var primaryVariant = Project.TestRunManager.LoadObjectFromRow<TestCaseVariant>(
                    Project.DataQuerier.ExecuteRow(
                        @"SELECT *
                            FROM [TestCaseVariants]
                            WHERE [IsPrimary]=$(true)
                            AND [TestCaseID]=@ID",
                        Project.DataQuerier.CreateParameterCollection(
                                Project.DataQuerier.CreateParameter("@ID", ID)),
                        new DataCacheInformation("TestCaseVariants")));

                // Reached when no variant carries the primary flag; the first variant in
                // OrderPosition order stands in for it.
                if (IsNullOrEmpty(primaryVariant))
                {
                    return Project.TestRunManager.LoadObjectFromRow<TestCaseVariant>(
                        Project.DataQuerier.ExecuteRow(
                            @"SELECT TOP 1 *
                            FROM [TestCaseVariants]
                            WHERE [TestCaseID]=@ID
                            ORDER BY [OrderPosition]",
                            Project.DataQuerier.CreateParameterCollection(
                                Project.DataQuerier.CreateParameter("@ID", ID)),
                            new DataCacheInformation("TestCaseVariants")));
                }

                return primaryVariant;
            }
        }

        #endregion
        #region DBObjectBase
        /// <summary>
        /// Permissions follow the owning test unit. The result is null when the case has no unit.
        /// </summary>
        public override IPermittableObject ParentPermittableObject
        {
            get
            {
                return TestUnit;
            }
        }

        public override string UserReadableObjectType
        {
            get
            {
                return Resources.SR_TestCase_UserReadableObjectType_TestCase;
            }
        }

        /// <summary>
        /// Builds the confirmation texts for deletion, inserting the current Title into the
        /// localized question.
        /// </summary>
        public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            var queryInfos = new DeleteQueryInfos();
            queryInfos.QuestionToUser = string.Format(Resources.QueryDeleteTestCase, Title);
            queryInfos.DeleteButtonCaption = Resources.ButtonDeleteTestCase;
            return queryInfos;
        }

        /// <summary>
        /// Folder name under which inline images of test case descriptions are kept, relative to
        /// the editor's image root.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                return "TestCase";
            }
        }

        /// <summary>
        /// Table name used by the hand-written queries, the change log and several interface Type
        /// members.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "TestCases";
            }
        }

        /// <summary>
        /// Short type name reported as both HierarchyItemTypeName and
        /// OrderPositionExtendedItemTypeName.
        /// </summary>
        public override string ShortTableName
        {
            get
            {
                return "TC";
            }
        }

        #endregion
        #region load / save / delete

        #region usages

        /// <summary>
        /// Planned test case variants in test plans that refer to this case, looked up by
        /// TestRunManager on each access.
        /// </summary>
        public PlannedTestCaseVariantCollection Usages
        {
            get
            {
                return Project.TestRunManager.GetPlannedTestCaseVariantsByTestCase(this);
            }
        }

        /// <summary>
        /// Result items of planned usages, again fetched fresh on each read.
        /// </summary>
        public PlannedTestCaseResultItemCollection UsageResultItems
        {
            get
            {
                return Project.TestRunManager.GetPlannedTestCaseResultItemsByTestCase(this);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Raw parent ID with no lookup or validation; the TestUnit setter is the object-based
        /// alternative.
        /// </summary>
        public int TestUnitID
        {
            get
            {
                return _testUnitID;
            }
            set
            {
                _testUnitID = value;
            }
        }

        public bool IsQuick
        {
            get
            {
                return _isQuick;
            }
            set
            {
                _isQuick = value;
            }
        }

        #region properties, complicated, non-derivable

        /// <summary>
        /// Resolves the parent through TestUnitManager; the null-conditional makes it null when the
        /// case has no project. Setting null or an empty unit stores 0.
        /// </summary>
        public TestUnit TestUnit
        {
            get
            {
                return Project?.TestUnitManager.GetTestUnitByID(_testUnitID);
            }
            set
            {
                _testUnitID = (IsNullOrEmpty(value) ? 0 : value.ID);
            }
        }

        /// <summary>
        /// Exposes the seconds field as a TimeSpan, so a stored 150 reads back as 2 minutes 30
        /// seconds.
        /// </summary>
        public TimeSpan EstimatedDuration
        {
            get
            {
                return TimeSpan.FromSeconds(_estimatedDurationSeconds);
            }
            set
            {
                _estimatedDurationSeconds = (int)value.TotalSeconds;
            }
        }

        /// <summary>
        /// Looks the style up by ID through QuickManager; assigning null or an empty style clears
        /// the ID to 0.
        /// </summary>
        public QuickStyle QuickStyle
        {
            get
            {
                return Project?.QuickManager.GetQuickStyleByID(_quickStyleID);
            }
            set
            {
                _quickStyleID = (IsNullOrEmpty(value) ? 0 : value.ID);
            }
        }

        /// <summary>
        /// False whenever the project setting UseTestVariants is off, however many variants exist.
        /// With no project the &amp;&amp; short-circuits before Variants is read.
        /// </summary>
        public bool HasMoreThanOneVariant
        {
            get
            {
                return (Project?.Settings.UseTestVariants ?? false) && Variants.Count > 1;
            }
        }

        /// <summary>
        /// Unlike HasMoreThanOneVariant, this ignores the UseTestVariants setting and counts any
        /// variant.
        /// </summary>
        public bool HasVariants
        {
            get
            {
                return Variants.Count > 0;
            }
        }

        public bool HasVariantsExcludingPrimary
        {
            get
            {
                return VariantsExcludingPrimary.Count > 0;
            }
        }
        #endregion
        #region IVisualPathProvider
        /// <summary>
        /// The owning unit's VisualPath, or an empty string for a case without a unit.
        /// </summary>
        public string VisualParentPath
        {
            get
            {
                var testUnit = TestUnit;

                if (testUnit != null)
                {
                    return testUnit.VisualPath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends the separator and title to the parent path. With parent path "A" and title "B"
        /// the result is "A", a space, the separator, a space and "B". Without a parent, the result
        /// starts with a space followed by the separator.
        /// </summary>
        public string VisualPath
        {
            get
            {
                var sb = new StringBuilder(VisualParentPath);
                sb.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
                sb.Append(Title);
                return sb.ToString();
            }
        }
        #endregion
        #region IReviewable

        /// <summary>
        /// The IReviewable members expose the review fields read and write; the public aliases near
        /// the end of the class give read-only access to some of them.
        /// </summary>
        int IReviewable.ReviewItemID
        {
            get
            {
                return ID;
            }
        }
        string IReviewable.ReviewItemTableName
        {
            get
            {
                return TableName;
            }
        }
        string IReviewable.ReviewItemTemplateFolderName
        {
            get
            {
                return "testcase";
            }
        }

        string IReviewable.ReviewItemName
        {
            get
            {
                return TitleIntelligent;
            }
        }
        string IReviewable.ReviewItemVisualParentPath
        {
            get
            {
                return VisualParentPath;
            }
        }
        string IReviewable.ReviewItemUserReadableType
        {
            get
            {
                return UserReadableObjectType;
            }
        }
        /// <summary>
        /// Turns the current review state into its enum description text via StringHelper.
        /// </summary>
        string IReviewable.UserReadableReviewItemEditState
        {
            get
            {
                return StringHelper.GetEnumDescription(((IReviewable)this).ReviewState, true);
            }
        }
        ReviewItemState IReviewable.ReviewState
        {
            get
            {
                return _reviewState;
            }
            set
            {
                _reviewState = value;
            }
        }
        int IReviewable.ReviewUserGroupID
        {
            get
            {
                return _reviewUserGroupID;
            }
            set
            {
                _reviewUserGroupID = value;
            }
        }
        int IReviewable.ReviewUserID
        {
            get
            {
                return _reviewUserID;
            }
            set
            {
                _reviewUserID = value;
            }
        }
        int IReviewable.ReviewStarterUserID
        {
            get
            {
                return _reviewStarterUserID;
            }
            set
            {
                _reviewStarterUserID = value;
            }
        }
        string IReviewable.ReviewMostRecentComment
        {
            get
            {
                return _reviewMostRecentComment;
            }
            set
            {
                _reviewMostRecentComment = value;
            }
        }
        #endregion
        #region IChainElement
        /// <summary>
        /// True as soon as the dependency query yields one entry; Any stops after the first.
        /// </summary>
        public bool DoesDependUponOtherTestCases
        {
            get
            {
                return DependentTestCases.Any();
            }
        }
        #endregion
        #region IAttachmentAware
        /// <summary>
        /// Test case attachments are not bound to a run, so the run ID is always 0.
        /// </summary>
        public int TestRunID
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Removes every attachment of this object through the static AttachmentManager.
        /// </summary>
        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }
        /// <summary>
        /// Attachments owned directly by this case, queried on each access.
        /// </summary>
        public AttachmentCollection Attachments
        {
            get
            {
                return Project.AttachmentManager.GetAttachmentsForObject(this);
            }
        }

        /// <summary>
        /// Attachments resolved through the inheritance helper, which may include ones coming from
        /// the parents.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get
            {
                return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
            }
        }

        int ISimpleAttachmentAware.ID
        {
            get
            {
                return ID;
            }
        }
        string ISimpleAttachmentAware.Type
        {
            get
            {
                return TableName;
            }
        }
        #endregion
        #region IAttributeAware
        /// <summary>
        /// A test case supplies no default attribute style for its children; the getter returns
        /// null and the setter discards the value.
        /// </summary>
        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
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
        /// Same as above for the alternative default style.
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
        /// Walks up through ParentAttributeAware, starting at the test unit, and returns the first
        /// non-null DefaultAttributeStyleForChildElements. If unit U has none and its parent P has
        /// style S, the result is S. Only when no ancestor defines one does it fall back to the
        /// project's default style for test cases.
        /// </summary>
        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
        {
            get
            {
                for (
                    var element = ((IAttributeAware)this).ParentAttributeAware;
                    element != null;
                    element = element.ParentAttributeAware)
                {
                    var attributeStyle = element.DefaultAttributeStyleForChildElements;
                    if (attributeStyle != null)
                    {
                        return attributeStyle;
                    }
                }
                return
                    Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCases);
            }
        }

        /// <summary>
        /// No alternative style is resolved for test cases.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Persists by flushing the global dynamic settings, creating that settings object first if
        /// it does not exist yet.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
        }
        /// <summary>
        /// Deletes all attributes attached to this object through the project's AttributeManager.
        /// </summary>
        void IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }
        /// <summary>
        /// The explicit member forwards to AttributeManager; the public overload below calls it so
        /// both resolve the same way.
        /// </summary>
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, field);
        }
        public Attribute GetAttribute(AttributeStyleField field) => ((IAttributeAware)this).GetAttribute(field);

        /// <summary>
        /// Looks up a named attribute for a given style field.
        /// </summary>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, field);
        }
        /// <summary>
        /// The inheritedToo flag is passed through to AttributeManager, which decides whether
        /// parent attributes are considered.
        /// </summary>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, inheritedToo);
        }
        /// <summary>
        /// Ends the upward walk used in EffectiveDefaultAttributeStyleForThisElement, because the
        /// parent is the test unit.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware
        {
            get
            {
                return TestUnit;
            }
        }

        /// <summary>
        /// Enumerable.Cast throws InvalidCastException if any variant does not implement
        /// IAttributeAware.
        /// </summary>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                return Variants.Cast<IAttributeAware>().ToArray();
            }
        }

        /// <summary>
        /// Promoted attributes of this object and its descendants, computed by AttributeManager on
        /// every read.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributesDeep
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
            }
        }

        /// <summary>
        /// Effective attributes cumulated by AttributeManager.
        /// </summary>
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get
            {
                return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
            }
        }

        int IAttributeAware.ID
        {
            get
            {
                return ID;
            }
        }

        string IAttributeAware.Type
        {
            get
            {
                return TableName;
            }
        }

        /// <summary>
        /// Own attributes only, fetched per read.
        /// </summary>
        AttributeCollection IAttributeAware.Attributes
        {
            get
            {
                return Project.AttributeManager.GetAttributesForObject(this);
            }
        }

        /// <summary>
        /// Attributes this object promotes, fetched per read.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObject(this);
            }
        }

        #endregion
        #region IComparable

        /// <summary>
        /// Gives mixed lists a defined order. Another TestCase goes to the typed overload, and a
        /// TestUnit compares as smaller, so cases sort after units. Null or any other type compares
        /// as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            var testCase = obj as TestCase;

            if (testCase == null)
            {
                if (obj is TestUnit)
                {
                    return 1;
                }
                else
                {
                    // should never occur
                    return 0;
                }
            }
            return CompareTo(testCase);
        }
        /// <summary>
        /// Orders by order position, then by ID, then by title ignoring case. For A (position 2, ID
        /// 9) and B (position 2, ID 5), the positions tie and 9 &gt; 5, so A sorts after B. Passing
        /// null throws, because other's fields are read directly.
        /// </summary>
        public int CompareTo(TestCase other)
        {
            // be aware this must not even come near ISelfValidateable or DataModified etc.
            // otherwise comparisons would become unstable

            if (_orderPosition != other._orderPosition)
            {
                return _orderPosition.CompareTo(other._orderPosition);
            }

            // compare by ID second
            if (_id != other._id)
            {
                return _id.CompareTo(other._id);
            }

            // Reached only when both order position and ID match, and uses ordinal comparison so
            // the result does not depend on the culture.
            return string.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #region properties

        #region Description
        /// <summary>
        /// Reading expands image placeholders with ExpandBaseURL. Writing replaces only the HTML
        /// and leaves DescriptionRaw unchanged.
        /// </summary>
        public string Description
        {
            get
            {
                return GetDescription(ImageExpandMode.ExpandBaseURL);
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Dependency records this case depends upon, queried fresh; DoesDependUponOtherTestCases
        /// builds on it.
        /// </summary>
        public IEnumerable<TestCaseDependency> DependentTestCases
        {
            get
            {
                return Project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(this);
            }
        }

        /// <summary>
        /// The reverse direction: dependency records of other cases that depend on this one.
        /// </summary>
        public IEnumerable<TestCaseDependency> DependOnThisTestCase
        {
            get
            {
                return Project.TestCaseManager.GetTestCaseDependenciesThatDependOnTheTestCase(this);
            }
        }

        /// <summary>
        /// Internal accessors reach the stored strings without placeholder expansion or Markdown
        /// conversion.
        /// </summary>
        internal string InternalDescriptionRaw
        {
            get
            {
                return _descriptionRaw;
            }
            set
            {
                _descriptionRaw = value;
            }
        }
        internal string InternalDescription
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        /// <summary>
        /// Outside Markdown mode this returns the same expanded HTML as Description. In Markdown
        /// mode it returns the expanded raw text, or Description when the raw text is empty. The
        /// setter always keeps the raw value; in Markdown mode the HTML is converted from it, and
        /// otherwise the HTML is set to the very same text.
        /// </summary>
        public string DescriptionRaw
        {
            get
            {
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                {
                    return Description;
                }

                var raw = GetDescriptionRaw(ImageExpandMode.ExpandBaseURL);
                if (!string.IsNullOrEmpty(raw))
                {
                    return raw;
                }
                return Description;


            }
            set
            {
                _descriptionRaw = value;
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value;
            }
        }
        /// <summary>
        /// Plain text form of the expanded Description.
        /// </summary>
        public string PlainTextDescription
        {
            get
            {
                return GetPlainTextDescription(ImageExpandMode.ExpandBaseURL);
            }
        }
        /// <summary>
        /// Tags are stripped from Description first, and the remaining text is then passed through
        /// CleanupHtmlEntities.
        /// </summary>
        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            return SybeNixHtmlHelper.CleanupHtmlEntities(
                SybeNixHtmlHelper.StripHtmlTags(Description));
        }
        /// <summary>
        /// Description resolved through DescriptionAndAttachmentInheritanceHelper with base-URL
        /// image expansion.
        /// </summary>
        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(ImageExpandMode.ExpandBaseURL);
            }
        }
        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }
        /// <summary>
        /// Tests the inherited description through the IDescriptionAware interface, using
        /// SybeNixHtmlHelper.IsHtmlEmpty.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware)this).EffectiveInheritedDescription);
            }
        }
        /// <summary>
        /// The default mode None still sends the text through ExpandImageFolderPathPlaceHolders;
        /// the mode is left to that helper.
        /// </summary>
        public string GetDescription(ImageExpandMode expandImagePaths = ImageExpandMode.None)
        {
            return this.ExpandImageFolderPathPlaceHolders(
                _description, expandImagePaths);
        }
        /// <summary>
        /// Same expansion applied to the raw description.
        /// </summary>
        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(
                _descriptionRaw, expandImagePaths);
        }
        /// <summary>
        /// Checks the stored HTML without expansion, so it does not depend on the editor mode or on
        /// DescriptionRaw.
        /// </summary>
        public bool IsDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(_description);
            }
        }

        #endregion
        #region IHierarchy

        int IHierarchy.HierarchyItemID
        {
            get
            {
                return ID;
            }
        }
        string IHierarchy.HierarchyItemTypeName
        {
            get
            {
                return ShortTableName;
            }
        }
        /// <summary>
        /// The parent ID is the unit ID, matching ParentHierarchyItem returning TestUnit.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID
        {
            get
            {
                return _testUnitID;
            }
        }
        /// <summary>
        /// Variants become the hierarchy children; the direct cast fails for any variant that is
        /// not IHierarchy.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                return Array.ConvertAll(Variants.ToArray(), x => (IHierarchy)x);
            }
        }
        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get
            {
                return TestUnit;
            }
        }
        /// <summary>
        /// Read-only here; changes come only from Load, CopyFrom or RecalculateParentHierarchyIDs.
        /// </summary>
        public string ParentHierarchyIDs
        {
            get
            {
                return _parentHierarchyIDs;
            }
        }
        bool IHierarchy.DoParticipateInResultCumulation
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Recomputes the parent ID chain through HierarchyHelper. It updates the field and then
        /// writes only that column with a parameterized UPDATE, so no full Store is needed and
        /// other pending field changes are not saved.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            var newParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);

            _parentHierarchyIDs = newParentHierarchyIDs;

            Project.DataQuerier.ExecuteNonQuery(
                "UPDATE [TestCases] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", newParentHierarchyIDs),
                    Project.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("TestCases"));
        }

        /// <summary>
        /// Points the case at a new parent, or at 0 when parent is null, and writes only the
        /// "TestSuitID" column. ParentHierarchyIDs is not recomputed here;
        /// RecalculateParentHierarchyIDs does that separately.
        /// </summary>
        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            _testUnitID = (parent != null ? parent.HierarchyItemID : 0);

            Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [TestCases]
                    SET [TestSuitID]={_testUnitID}
                    WHERE [ID]={ID}",
                    new DataCacheInformation("TestCases"));
        }

        HierarchyRootType IHierarchy.RootType
        {
            get
            {
                return HierarchyRootType.TestCaseLibrary;
            }
        }

        #endregion
        #region IOrderPosition
        /// <summary>
        /// Writes only the OrderPosition column and then recalculates the variants' hierarchy order
        /// positions in the mode carried by storeInformation.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [TestCases]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}",
                    new DataCacheInformation("TestCases"));
            ((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(storeInformation.AsynchronousMode);
        }
        /// <summary>
        /// The setter changes memory only; it clears the cached parent positions and heading number
        /// so they are recomputed, and persistence happens through StoreOrderPosition or Store.
        /// </summary>
        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }
            set
            {
                _orderPosition = value;
                _parentHierarchyOrderPositions = null;
                _headingNumbers = null;
            }
        }
        #endregion
        #region IOrderPositionExtended

        /// <summary>
        /// Position among all siblings, with child units counted before child cases. If the unit
        /// has 3 child units and cases with IDs 7, 12 and 15, the case with ID 12 gets 3 + 1 = 4.
        /// The result is -1 when there is no unit or the ID is not found.
        /// </summary>
        int IOrderPositionExtended.SiblingIndex
        {
            get
            {
                var testUnit = TestUnit;
                if (testUnit != null)
                {
                    var siblingTestCases = testUnit.ChildTestCases;
                    var testUnitsCount = testUnit.ChildTestUnits.Count;

                    var count = 0;
                    foreach (var testCase in siblingTestCases)
                    {
                        if (testCase.ID == ID)
                        {
                            return testUnitsCount + count;
                        }
                        count++;
                    }
                }
                // should not occur
                return -1;
            }
        }

        /// <summary>
        /// Same sibling order as SiblingIndex: units first, then cases. The result is an empty
        /// array when the case has no unit.
        /// </summary>
        IOrderPositionExtended[] IOrderPositionExtended.SiblingOrderPositionItems
        {
            get
            {
                var tempList = new List<IOrderPositionExtended>();
                var testUnit = TestUnit;
                if (testUnit != null)
                {
                    tempList.AddRange(testUnit.ChildTestUnits.ToArray());
                    tempList.AddRange(testUnit.ChildTestCases.ToArray());
                }
                return tempList.ToArray();
            }
        }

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

        /// <summary>
        /// Built by OrderPositionHelper from this element's own position and its cached parent
        /// positions.
        /// </summary>
        string IOrderPositionExtended.FullOwnHierarchyOrderPositions
        {
            get
            {
                return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
            }
        }

        /// <summary>
        /// Computed lazily and cached; an empty result is treated like null, so in that case the
        /// helper runs again on every read.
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
            set
            {
                _headingNumbers = value;
            }
        }

        /// <summary>
        /// The recalculation and store members all delegate to OrderPositionHelper, which works
        /// through the other IOrderPositionExtended members of this class.
        /// </summary>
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
            get
            {
                return ID;
            }
        }

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName
        {
            get
            {
                return ShortTableName;
            }
        }

        string IOrderPositionExtended.OrderPositionExtendedItemTableName
        {
            get
            {
                return TableName;
            }
        }

        Project IOrderPositionExtended.Project
        {
            get
            {
                return Project;
            }
        }

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
        {
            get
            {
                return TestUnit;
            }
        }

        /// <summary>
        /// Variants are the order-position children; the cast fails for any variant that does not
        /// implement IOrderPositionExtended.
        /// </summary>
        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
        {
            get
            {
                return Array.ConvertAll(Variants.ToArray(), x => (IOrderPositionExtended)x);
            }
        }
        #endregion
        #region IReportingResultContainerAware
        string IReportingResultContainerAware.ProjectName
        {
            get
            {
                return Project.Name;
            }
        }

        /// <summary>
        /// Company logo from the project's report settings, the same for every case.
        /// </summary>
        public string LogoImageBase64
        {
            get
            {
                return Project.Settings.ReportSettings.CompanyLogoBase64;
            }
        }

        int IReportingResultContainerAware.ElementID
        {
            get
            {
                return ID;
            }
        }

        string IReportingResultContainerAware.ElementName
        {
            get
            {
                return Title;
            }
        }

        /// <summary>
        /// Test cases report no cumulated result name.
        /// </summary>
        string IReportingResultContainerAware.CumulatedResultName
        {
            get
            {
                return null;
            }
        }
        #endregion
        #region ITaggable

        string ITaggable.Type
        {
            get
            {
                return TableName;
            }
        }

        /// <summary>
        /// Collected by TagHelper on every read; the public Tags alias goes through here.
        /// </summary>
        TagCollection ITaggable.Tags
        {
            get
            {
                return TagHelper.GetAllTags(this);
            }
        }

        #endregion

        #region Title

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        /// <summary>
        /// Display title chosen from two project settings. With numbers and IDs shown, heading
        /// "2.3", ID 41 and title "Login" give "2.3 – 41 – Login". With only numbers the result is
        /// "2.3 – Login", with only IDs it is "41 – Login", and otherwise the plain title. Without
        /// a project the result is the plain title. The inner Project.Settings access is reached
        /// only after the outer check proved Project non-null.
        /// </summary>
        public string TitleIntelligent
        {
            get
            {
                if (Project?.Settings.ShowNumbersInTree ?? false)
                {
                    if (Project.Settings.ShowTestCaseIDs)
                    {
                        return $"{((IOrderPositionExtended)this).HeadingNumber} – {ID} – {Title}";
                    }
                    else
                    {
                        return ((IOrderPositionExtended)this).HeadingNumber + " – " + Title;
                    }
                }
                else
                {
                    if (Project?.Settings.ShowTestCaseIDs ?? false)
                    {
                        return $"{ID} – {Title}";
                    }
                    return Title;
                }
            }
        }
        /// <summary>
        /// Without a unit, the project path is used and Trim removes the padding; with no project
        /// at all, the two empty parts leave two spaces before the title, and Trim reduces the
        /// result to just the title.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                var testUnit = TestUnit;
                if (testUnit == null)
                {
                    var project = Project;
                    return $"{(project == null ? string.Empty : project.FullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
                }
                return $"{testUnit.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {Title}";
            }
        }
        /// <summary>
        /// The unit's full path, or the project's full path for a case without a unit, or empty
        /// without either.
        /// </summary>
        public string FullVisualParentPath
        {
            get
            {
                var testUnit = TestUnit;
                if (testUnit == null)
                {
                    var project = Project;
                    return project == null ? string.Empty : project.FullVisualPath;
                }
                return testUnit.FullVisualPath;
            }
        }

        /// <summary>
        /// Same shape as FullVisualPath but uses the numbered paths of the unit or project.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                var testUnit = TestUnit;
                if (testUnit == null)
                {
                    var project = Project;
                    return $"{(project == null ? string.Empty : project.NumberedFullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
                }
                return $"{testUnit.NumberedFullVisualPath} {VisualPathHelper.VisualPathSeparator} {Title}";
            }
        }
        #endregion
        /// <summary>
        /// Raw style ID; unlike the QuickStyle setter, no lookup is done here.
        /// </summary>
        public int QuickStyleID
        {
            get
            {
                return _quickStyleID;
            }
            set
            {
                _quickStyleID = value;
            }
        }

        #endregion
        #region functionality

        #region IPropertyGridAdapter Member

        /// <summary>
        /// Adds the parent unit ID under a localized key after the base entries.
        /// </summary>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            grid[Resources.SR_AddToPropertyGrid_TestSuitID] = _testUnitID;
        }

        #endregion

        /// <summary>
        /// The before-load check result is kept and passed as context to the after-load check. Each
        /// column read here has a matching write in Store(row) and a copy in CopyFrom, so a new
        /// column needs all three.
        /// </summary>
        public override void Load(DataRow row)
        {
            var dependencyCheckResult = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject,
                    Item = this
                },
                DependencyCheckContext.Empty);

            // Base fields such as ID are loaded before this class's columns.
            base.Load(row);

            DBHelper.ReadField(out _testUnitID, row["TestSuitID"]);
            DBHelper.ReadField(out _title, row["Title"]);
            DBHelper.ReadField(out _isQuick, row["IsQuick"]);
            DBHelper.ReadField(out _quickStyleID, row["QuickStyleID"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _estimatedDurationMinutes, row["EstimatedDurationMinutes"]);
            DBHelper.ReadField(out _estimatedDurationSeconds, row["EstimatedDurationSeconds"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
            DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
            DBHelper.ReadField(out _rawDependsUponTestCaseIDs, row["DependsUponTestCaseIDs"]);

            // Review
            DBHelper.ReadField(out _reviewState, row["ReviewEditState"], EnumMode.Integer);
            // Review columns follow the same pattern; zero IDs are written as DBNull by Store.
            DBHelper.ReadField(out _reviewUserGroupID, row["ReviewUserGroupID"]);
            DBHelper.ReadField(out _reviewUserID, row["ReviewUserID"]);
            DBHelper.ReadField(out _reviewStarterUserID, row["ReviewStarterUserID"]);
            DBHelper.ReadField(out _reviewMostRecentComment, row["ReviewMostRecentComment"]);

            // Runs the after-load check with the context returned by the before-load check.
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    CheckMode = DependencyCheckMode.AfterLoad,
                    OperationMode = DependencyOperationMode.FullObject,
                    Item = this
                },
                dependencyCheckResult);


        }

        /// <summary>
        /// Mirror of Load: base columns first, then every field. Zero IDs and empty strings are
        /// written as DBNull only where a NullBehaviour is given, so "TestSuitID" is written as 0
        /// for a case without a unit.
        /// </summary>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            base.Store(row, storeOptions);

            row["TestSuitID"] = DBHelper.WriteField(_testUnitID);
            row["IsQuick"] = DBHelper.WriteField(_isQuick);
            // A missing quick style is stored as DBNull rather than 0.
            row["QuickStyleID"] = DBHelper.WriteField(_quickStyleID, NullBehaviour.ConvertZeroToDBNull);
            row["Title"] = DBHelper.WriteField(_title);
            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["EstimatedDurationMinutes"] = DBHelper.WriteField(_estimatedDurationMinutes);
            row["EstimatedDurationSeconds"] = DBHelper.WriteField(_estimatedDurationSeconds);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            // Cached hierarchy strings and the dependency ID list become DBNull when empty.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
            row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions, NullBehaviour.ConvertEmptyStringToDBNull);
            row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers, NullBehaviour.ConvertEmptyStringToDBNull);
            row["DependsUponTestCaseIDs"] = DBHelper.WriteField(_rawDependsUponTestCaseIDs, NullBehaviour.ConvertEmptyStringToDBNull);

            // Review
            row["ReviewEditState"] = DBHelper.WriteField((int)_reviewState);
            // Review IDs of 0 are stored as DBNull.
            row["ReviewUserGroupID"] = DBHelper.WriteField(_reviewUserGroupID, NullBehaviour.ConvertZeroToDBNull);
            row["ReviewUserID"] = DBHelper.WriteField(_reviewUserID, NullBehaviour.ConvertZeroToDBNull);
            row["ReviewStarterUserID"] = DBHelper.WriteField(_reviewStarterUserID, NullBehaviour.ConvertZeroToDBNull);
            row["ReviewMostRecentComment"] = DBHelper.WriteField(_reviewMostRecentComment, NullBehaviour.ConvertEmptyStringToDBNull);
        }

        /// <summary>
        /// Deletes in a fixed order: before-delete check, variants, test plan references, chain
        /// references, then the dependency rows and the row itself inside a change-log guard, and
        /// finally the after-delete check. Dependents are removed before the row that they refer
        /// to.
        /// </summary>
        public override void Delete()
        {
            var dependencyCheckResult = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    CheckMode = DependencyCheckMode.BeforeDelete,
                    OperationMode = DependencyOperationMode.FullObject,
                    Item = this
                },
                DependencyCheckContext.Empty);

            // delete variants

            foreach (TestCaseVariant variant in Variants)
            {
                // Each variant runs its own Delete, outside this object's change-log guard.
                variant.Delete();
            }
            // nullify test plans linking to this test case
            OwningManager.Project.TestCaseManager.NullifyElementOrChildrenTestPlanReferences(this);

            // Removes this element from any chains through ChainingManager.
            ChainingManager.DeleteChainReferences(this);

            // The change-log guard wraps the SQL deletes and base.Delete, so they are logged as
            // one delete operation.
            using (var changeLogItemGuard = new ChangeLogItemGuard(this, ChangeLogOperationType.Delete))
            {
                // Removes records in which other cases depend on this one.
                Project.DataQuerier.ExecuteNonQuery(
                    $"DELETE FROM [TestCaseDependencies] WHERE [DependsOnTestCaseID]={ID}",
                        new DataCacheInformation("TestCaseDependencies"));

                // Removes records in which this case depends on others.
                Project.DataQuerier.ExecuteNonQuery(
                    $"DELETE FROM [TestCaseDependencies] WHERE [TestCaseID]={ID}",
                        new DataCacheInformation("TestCaseDependencies"));

                // The row itself is deleted only after both dependency directions are cleared.
                Project.DataQuerier.ExecuteNonQuery(
                    $"DELETE FROM [TestCases] WHERE [ID]={ID}",
                        new DataCacheInformation("TestCases"));

                // Base cleanup runs inside the guard, after the row is gone.
                base.Delete();
            }

            // Runs the after-delete check with the context returned by the before-delete check.
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    CheckMode = DependencyCheckMode.AfterDelete,
                    OperationMode = DependencyOperationMode.FullObject,
                    Item = this
                },
                dependencyCheckResult);

        }

        /// <summary>
        /// Only non-empty objects are reloaded. When the row no longer exists, the in-memory values
        /// stay as they were.
        /// </summary>
        public override void Reload()
        {
            if (!IsEmpty)
            {
                // The fetch and the Load run inside DataAccessProtector.Protect for the project.
                DataAccessProtector.Protect(Project, () =>
                {
                    var row = Project.TestCaseManager.GetTestCaseByIDCore(ID);
                    if (row != null)
                    {
                        Load(row);
                    }
                });
            }
        }
        #endregion
        #region ICopyable Member

        /// <summary>
        /// Copies every persisted field except the review fields, which keep this object's values.
        /// The parent unit and the order position are copied too, so the copy initially sits at the
        /// same place as the source. The cast throws InvalidCastException when item is not a
        /// TestCase.
        /// </summary>
        public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(item, attributeMaterialization);

            var testCase = (TestCase)item;

            _testUnitID = testCase._testUnitID;

            _isQuick = testCase._isQuick;

            _quickStyleID = testCase._quickStyleID;

            _title = testCase._title;
            _description = testCase._description;
            _descriptionRaw = testCase._descriptionRaw;

            _estimatedDurationMinutes = testCase._estimatedDurationMinutes;
            _estimatedDurationSeconds = testCase._estimatedDurationSeconds;

            _orderPosition = testCase._orderPosition;

            _parentHierarchyIDs = testCase._parentHierarchyIDs;

            _parentHierarchyOrderPositions = testCase._parentHierarchyOrderPositions;

            _headingNumbers = testCase._headingNumbers;

            _rawDependsUponTestCaseIDs = testCase._rawDependsUponTestCaseIDs;

            // The dynamic settings objects are not shared with the source; each is a copy bound
            // to this object, unsaved values included.
            _dynamicSettings = (testCase._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUser = (testCase._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUserMachine = (testCase._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

            // Must follow the assignment from the source: the source's inline images are copied
            // for this object and the HTML is replaced by the returned text. DescriptionRaw is not
            // passed through this step.
            _description = InlineImageCopyController.CopyInlineImages(item, this, _description,
                        InlineImageCopyController.RenameKind.Auto);

        }
        #endregion
        #region IChainElement Member
        /// <summary>
        /// Chain membership is stored by ChainingManager, not in this object's fields.
        /// </summary>
        string[] IChainElement.ChainUniqueIDs
        {
            get
            {
                return ChainingManager.GetChainUniqueIDs(this);
            }
            set
            {
                ChainingManager.SetChainUniqueIDs(this, value);
            }
        }

        int IChainElement.ChainItemID
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Chains show the same number and ID decorated title as the tree.
        /// </summary>
        string IChainElement.ChainItemName
        {
            get
            {
                return TitleIntelligent;
            }
        }
        string IChainElement.ChainItemUserReadableType
        {
            get
            {
                return UserReadableObjectType;
            }
        }
        string IChainElement.ChainItemVisualParentPath
        {
            get
            {
                return VisualParentPath;
            }
        }
        void IChainElement.AddChainUniqueID(string chainUniqueID)
        {
            ChainingManager.AddChainUniqueID(this, chainUniqueID);
        }
        void IChainElement.RemoveChainUniqueID(string chainUniqueID)
        {
            ChainingManager.RemoveChainUniqueID(this, chainUniqueID);
        }

        string IChainElement.ChainItemTableName
        {
            get
            {
                return TableName;
            }
        }
        string IChainElement.ChainItemCustomStatus
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Test cases can always be hot-linked.
        /// </summary>
        bool IChainElement.IsHotLinkable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// No alternative open URL exists for test cases.
        /// </summary>
        string IChainElement.GetAlternativeOpenUrl(Project project)
        {
            return null;
        }
        #endregion
        #region Public aliases of interface members
        /// <summary>
        /// Public read-only aliases of explicit interface members; setting the review values still
        /// requires casting to IReviewable.
        /// </summary>
        public string HeadingNumber => ((IOrderPositionExtended)this).HeadingNumber;
        public string FullOwnHierarchyOrderPositions => ((IOrderPositionExtended)this).FullOwnHierarchyOrderPositions;
        public ReviewItemState ReviewState => ((IReviewable)this).ReviewState;
        public int ReviewUserGroupID => ((IReviewable)this).ReviewUserGroupID;
        public string ReviewMostRecentComment => ((IReviewable)this).ReviewMostRecentComment;
        public TagCollection Tags => ((ITaggable)this).Tags;
        public string Type => TableName;
        /// <summary>
        /// Reading this alias creates the global settings object if needed.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => ((IDynamicSettingsProvider)this).DynamicSettings;
        #endregion

        #region IBugTrackerAware

        int IBugTrackerAware.ID
        {
            get
            {
                return ID;
            }
        }
        string IBugTrackerAware.Type
        {
            get
            {
                return TableName;
            }
        }
        Project IBugTrackerAware.Project
        {
            get
            {
                return Project;
            }
        }
        string IBugTrackerAware.VisualPath
        {
            get
            {
                return VisualPath;
            }
        }

        /// <summary>
        /// Created on first read in Global mode and cached. Because Store flushes all three
        /// settings objects through these getters, a Store creates them even when nobody read them
        /// before.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
        {
            get
            {
                return _dynamicSettings ?? (_dynamicSettings =
                    new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        /// <summary>
        /// Per-user settings, created lazily in User mode.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
        {
            get
            {
                return _dynamicSettingsUser ?? (_dynamicSettingsUser =
                    new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));
            }
        }

        /// <summary>
        /// Per-machine settings, created lazily in Machine mode.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
        {
            get
            {
                return _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine =
                    new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));
            }
        }

        /// <summary>
        /// Settings are inherited from the test unit, and the project is the root.
        /// </summary>
        IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
        {
            get
            {
                return TestUnit;
            }
        }

        IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider
        {
            get
            {
                return Project;
            }
        }

        int IDynamicSettingsProvider.OwnerID
        {
            get
            {
                return ID;
            }
        }

        /// <summary>
        /// Uses the runtime type name, so a derived type would report its own name.
        /// </summary>
        string IDynamicSettingsProvider.OwnerTypeName
        {
            get
            {
                return GetType().Name;
            }
        }

        /// <summary>
        /// The case serves as its own description and attribute source for the bug tracker.
        /// </summary>
        public IDescriptionAware AssociatedDescriptionAware
        {
            get
            {
                return this;
            }
        }

        IAttributeAware IBugTrackerAware.AssociatedAttributeAware
        {
            get
            {
                return this;
            }
        }

        #endregion
        #region IChangelogProvider

        int IChangeLogProvider.TableID
        {
            get
            {
                return ID;
            }
        }

        string IChangeLogProvider.TableName
        {
            get
            {
                return TableName;
            }
        }

        Project IChangeLogProvider.Project
        {
            get
            {
                return Project;
            }
        }

        #endregion
        #region IBugTrackerAware
        /// <summary>
        /// The summary is the decorated title. The description is the expanded HTML with tags
        /// stripped, then passed through CleanupHtmlEntities and trimmed; a null or empty result is
        /// left as it is.
        /// </summary>
        void IBugTrackerAware.GetInformation(out string summary, out string description)
        {
            summary = ((ITitle)this).TitleIntelligent;
            description = SybeNixHtmlHelper.CleanupHtmlEntities(
                SybeNixHtmlHelper.StripHtmlTags(
                    ((IDescriptionAware)this).GetDescription(ImageExpandMode.ExpandBaseURL)));
            if (!string.IsNullOrEmpty(description))
            {
                description = description.Trim();
            }
        }

        /// <summary>
        /// Wraps this case in a TestCasePropertyGridProvider for the given module.
        /// </summary>
        public BugTrackerPropertyGridProviderBase CreatePropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
        {
            return new TestCasePropertyGridProvider(bugTrackerModuleBase, this);
        }

        /// <summary>
        /// Test cases supply no child provider.
        /// </summary>
        BugTrackerPropertyGridProviderBase IBugTrackerAware.CreateChildPropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
        {
            return null;
        }

        /// <summary>
        /// Runs the full public Store with default options, including change log, versioning and
        /// dependency checks.
        /// </summary>
        void IBugTrackerAware.Store()
        {
            Store();
        }
        #endregion

        #region IEditFingerprintProvider

        /// <summary>
        /// Combines the title, both description forms, DateModified and both duration fields.
        /// Changing other fields, such as order position or review state, does not change the
        /// fingerprint.
        /// </summary>
        public string BasicsEditFingerprint
        {
            get
            {
                return DBObjectEditFingerprint.Create(
                    _title,
                    _description,
                    _descriptionRaw,
                    DateModified,
                    _estimatedDurationMinutes,
                    _estimatedDurationSeconds
                );
            }
        }

        /// <summary>
        /// Runs the whole save inside the version-tracking scope. Completion is called last, so an
        /// exception before it leaves the scope uncompleted.
        /// </summary>
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            using (var versionScope = TestCaseVersionService.Track(this))
            {
                var dependencyCheckResult = DependencyCheckContext.Empty;
                DataRow row;
                // The updater selects this ID's row; CheckGetOrAddNewRow supplies the row that
                // Store(row) then fills.
                using (var updater = Project.DataQuerier.CreateUpdater())
                {
                    updater.Open(new DataCacheInformation("TestCases"),
                            $"SELECT * FROM [TestCases] WHERE [ID]={ID}",
                            Project.DataQuerier.CreateParameterCollection());

                    row = updater.CheckGetOrAddNewRow();

                    // When the caller passes an expected fingerprint, it is checked against the
                    // row just read, before any field is overwritten.
                    var expectedEditFingerprint = storeOptions?.ExpectedEditFingerprint;
                    if (expectedEditFingerprint != null)
                    {
                        DBObjectEditFingerprint.Validate(row, expectedEditFingerprint, updater.CommandBuilder);
                    }

                    // The before-store check runs after the row is obtained and carries the
                    // caller's additional operation mode; its result feeds the after-store check.
                    dependencyCheckResult = Project.DependencyManager.CheckDependencies(
                            new DependencyCheckInformation()
                            {
                                CheckMode = DependencyCheckMode.BeforeStore,
                                OperationMode = DependencyOperationMode.FullObject,
                                Item = this,
                                AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? default(AdditionalDependencyOperationMode)
                            },
                            DependencyCheckContext.Empty);

                    // Writing the row and updating the table happen inside the change-log guard.
                    // On failure the guard is cancelled before the exception is rethrown.
                    using (var changeLogItemGuard = new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
                    {
                        try
                        {
                            Store(row, storeOptions);
                            // Passed by ref so the updater can set _id, for example when a new row
                            // was added.
                            updater.Update(ref _id, "TestCases");
                        }
                        catch
                        {
                            changeLogItemGuard.Cancel();
                            throw;
                        }
                    }
                }

                // Base storing runs after the updater is disposed, followed by the flushes of all
                // three dynamic settings objects.
                base.Store(storeOptions);

                ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettings).Flush();
                ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUser).Flush();
                ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();

                // Runs the after-store check with the context returned by the before-store check.
                Project.DependencyManager.CheckDependencies(
                    new DependencyCheckInformation()
                    {
                        CheckMode = DependencyCheckMode.AfterStore,
                        OperationMode = DependencyOperationMode.FullObject,
                        Item = this,
                        AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? default(AdditionalDependencyOperationMode)
                    }, dependencyCheckResult);

                // After a fingerprint-checked save, DateModified is re-read from the database so
                // that the next fingerprint is built from the stored value.
                if (storeOptions?.ExpectedEditFingerprint != null)
                {
                    DateModified = (DateTime)Project.DataQuerier.ExecuteValue(
                        $"SELECT [DateModified] FROM [{TableName}] WHERE [ID]={ID}");
                }

                // The null-conditional allows Track to return no scope.
                versionScope?.Complete();
            }
        }

        #endregion
        #endregion
    }
}
