/*
 * Holds one planned test case row of RunnableTestCases, either a template case that belongs to a
 * plan but has no run, or a case inside a run. It is filled from a library TestCase or copied from
 * another planned test case; both paths also capture a source revision, and copying between
 * planned cases carries over the template origin. Plan, run, library case, quick style and parent
 * unit are kept only as IDs and are looked up through the project's managers on each property
 * read. Load and Store map fields to columns between dependency checks. Store writes the row
 * first, so that a new object has its ID before the revision, retest origin and settings are
 * written. Results are never held here; they roll up from the case's variants.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	/// <summary>
	/// Most interface members delegate to a project-level manager with this object as the key, and
	/// TableName serves as the type string for attachments, attributes, caches, tags, chains and
	/// the bug tracker, so renaming the table changes every one of those lookups.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
	public class PlannedTestCase : DBObjectBase, IComparable<PlannedTestCase>, IComparable, IOrderPositionExtended, ITestResultAware, IHierarchy, IPersistentCacheAware, IAttributeAware, IAutoNumbering, ITitle, IAttachmentAware, ISimpleAttachmentAware, IDescriptionAware, IVisualPathProvider, IReportingResultContainerAware, ITaggable, IChainElement, IBugTrackerAware, IDynamicSettingsProvider
	{
		/// <summary>
		/// The three settings layers are created lazily by their properties. CopyFrom replaces them
		/// with clones bound to this object. A layer left null is created fresh on the next read.
		/// </summary>
		private ISettingsArrayAccess _dynamicSettings;
		private ISettingsArrayAccess _dynamicSettingsUser;
		private ISettingsArrayAccess _dynamicSettingsUserMachine;
		/// <summary>
		/// Cached heading text that is rebuilt on demand. Setting OrderPosition resets it to null,
		/// and the HeadingNumber getter fills it again.
		/// </summary>
		private string _headingNumbers;
		private bool _isQuick;
		private int _orderPosition;
		/// <summary>
		/// Derived list of ancestor IDs. It is rewritten in memory and in the database by
		/// RecalculateParentHierarchyIDs, and otherwise only loaded, copied and stored.
		/// </summary>
		private string _parentHierarchyIDs;
		/// <summary>
		/// Cached ancestor order positions. They are cleared when OrderPosition changes and
		/// persisted as DBNull when empty.
		/// </summary>
		private string _parentHierarchyOrderPositions;
		/// <summary>
		/// ID of the parent planned test unit. It is read from and written to the
		/// RunnableTestSuitID column, and 0 means no parent.
		/// </summary>
		private int _plannedTestUnitID;
		private int _quickStyleID;
		private string _testCaseDescription;
		private string _testCaseDescriptionRaw;
		/// <summary>
		/// The minutes value is loaded, copied and stored as it is. TestCaseEstimatedDuration reads
		/// and writes only the seconds field below.
		/// </summary>
		private int _testCaseEstimatedDurationMinutes;
		private int _testCaseEstimatedDurationSeconds;
		/// <summary>
		/// ID of the library test case. A value of 0 means none and is stored as DBNull.
		/// </summary>
		private int _testCaseID;
		private int _testCaseOrderPosition;
		private string _testCaseTitle;
		/// <summary>
		/// Together with _testRunID, this decides the context. A positive plan ID with no run ID is
		/// a template case, as IsTemplateContext shows.
		/// </summary>
		private int _testPlanID;
		private int _testRunID;

		/// <summary>
		/// The base copy runs first, then the type-specific fields follow. The cast throws
		/// InvalidCastException when item is not a PlannedTestCase.
		/// </summary>
		public override void CopyFrom(DBObjectBase item, Attributes.AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(item, attributeMaterialization);

			PlannedTestCase source = (PlannedTestCase) item;
			CopyFrom(source);
		}

		/// <summary>
		/// Plan, run, library case and parent unit IDs are copied verbatim, so the copy lands in
		/// the same place as the source unless the caller reassigns them before storing.
		/// </summary>
		public void CopyFrom(PlannedTestCase source)
		{
			// The revision is copied first. It is cleared when the two objects belong to different
			// projects.
			CopySourceRevision(source);
			PrerequisiteSnapshot = source.PrerequisiteSnapshot;
			// A copy taken from a template case points back to that template's ID. A copy of a run
			// case inherits the run case's own origin, so chains of copies keep pointing at the
			// first template.
			OriginTemplateCaseID = source.IsTemplateContext ? source.ID : source.OriginTemplateCaseID;
			_testPlanID = source._testPlanID;
			_testRunID = source._testRunID;
			_testCaseID = source._testCaseID;
			_quickStyleID = source._quickStyleID;
			_plannedTestUnitID = source._plannedTestUnitID;
			_isQuick = source._isQuick;
			_orderPosition = source._orderPosition;
			_testCaseTitle = source._testCaseTitle;
			_testCaseDescription = source._testCaseDescription;
			_testCaseDescriptionRaw = source._testCaseDescriptionRaw;
			_testCaseEstimatedDurationMinutes = source._testCaseEstimatedDurationMinutes;
			_testCaseEstimatedDurationSeconds = source._testCaseEstimatedDurationSeconds;
			_testCaseOrderPosition = source._testCaseOrderPosition;
			_parentHierarchyIDs = source._parentHierarchyIDs;
			_parentHierarchyOrderPositions = source._parentHierarchyOrderPositions;
			_headingNumbers = source._headingNumbers;
			// A layer is cloned only when the source's layer is a PersistentDynamicSettings, with
			// this object as the new owner. Otherwise the field becomes null and the lazy getter
			// later creates an empty layer.
			_dynamicSettings = (source._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUser = (source._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUserMachine = (source._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);
			// Inline images are copied for this object, and the description is rewritten to the
			// new image names. This must run after the plain field copy above, because it replaces
			// the description just taken from the source.
			_testCaseDescription = InlineImageCopyController.CopyInlineImages(source, this, _testCaseDescription, InlineImageCopyController.RenameKind.Auto);
		}

		/// <summary>
		/// Refreshes this case's copy of library content from testCase, except for a frozen stored
		/// run case, which returns at once with nothing changed, not even the revision.
		/// </summary>
		public void CopyFrom(TestCase testCase)
		{
			// Once the definition is frozen, a stored run case keeps the library content it was
			// executed against. Later library edits are not pulled in.
			if (HasFrozenLibraryDefinition) {
				return;
			}
			// The revision is captured before any field changes, so it describes the library case
			// content being copied below.
			CaptureSourceRevision(testCase);
			// A prerequisite snapshot is taken only for unsaved objects or template cases. Stored
			// run cases keep the snapshot they were created with.
			if (ID <= 0 || TestRunID <= 0) {
				PrerequisiteSnapshot = TestPrerequisiteEvaluator.CreateSnapshot(testCase);
			}

			// The OrderPosition setter also resets the cached hierarchy positions and heading
			// numbers.
			OrderPosition = testCase.OrderPosition;
			// Description and TestCaseDescription both write _testCaseDescription. The value set
			// here and on the next description line is replaced again at the end of the method by
			// the version with copied images.
			Description = testCase.GetDescription(ImageExpandMode.None);

			// Only the ID of testCase is kept. Reads of TestCase look it up again.
			TestCase = testCase;
			TestCaseDescription = testCase.GetDescription(ImageExpandMode.None);
			// The raw description is taken without copying images, so only the HTML description is
			// rewritten to this object's image names.
			TestCaseDescriptionRaw = testCase.GetDescriptionRaw(ImageExpandMode.None);
			// Fractions of a second are dropped when the duration is stored.
			TestCaseEstimatedDuration = testCase.EstimatedDuration;
			TestCaseOrderPosition = testCase.OrderPosition;
			TestCaseTitle = testCase.Title;
			QuickStyleID = testCase.QuickStyleID;
			IsQuick = testCase.IsQuick;
			// This assigns the rewritten description to this object, not to the library test
			// case.
			TestCaseDescription = InlineImageCopyController.CopyInlineImages(testCase, this, testCase.GetDescription(ImageExpandMode.None), InlineImageCopyController.RenameKind.Auto);
		}

		/// <summary>
		/// Template cases report that they do not take part in results, which matches the null
		/// returned by both cumulation methods below.
		/// </summary>
		bool ITestResultAware.IsReallyTestResultAware
		{
			get { return !IsTemplateContext; }
		}

		/// <summary>
		/// Permissions are inherited from the parent planned test unit.
		/// </summary>
		public override IPermittableObject ParentPermittableObject
		{
			get { return PlannedTestUnit; }
		}

		public override string UserReadableObjectType
		{
			get
			{
				if (!IsTemplateContext) {
					return Resources.SR_PlannedTestCase_UserReadableObjectType_PlannedTestCase;
				}
				return Resources.SR_PlannedTestCase_UserReadableObjectType_PlannedTestCaseTemplate;
			}
		}

		/// <summary>
		/// The question shown before deletion names this case by its Title.
		/// </summary>
		public override DeleteQueryInfos GetDeleteQueryInfos()
		{
			return new DeleteQueryInfos
				{
					QuestionToUser = string.Format(Resources.QueryDeletePlannedTestCase, Title),
					DeleteButtonCaption = Resources.ButtonDeletePlannedTestCase
				};
		}

		/// <summary>
		/// Subfolder used for the inline images of planned test cases. InlineImageCopyController
		/// and the placeholder expansion in GetDescription rely on it.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "PlannedTestCase"; }
		}

		public bool IsQuick
		{
			get { return _isQuick; }
			set { _isQuick = value; }
		}

		public PlannedTestCaseVariant PrimaryVariant
		{
			get
			{
				// The primary variant is preferred. If none is flagged, the variant with the
				// lowest order position is used. The result can still be empty when the case has
				// no variants.
				const string fullVariantQuery = @"SELECT *
                            FROM [RunnableTestCaseVariants]
                            WHERE [IsPrimary]=$(true)
                            AND [RunnableTestCaseID]=@ID";

				// The variant rows are read through a cache tagged RunnableTestCaseVariants, the
				// same tag that RemoveAllVariants and Delete pass when they change those rows.
				DataRow row = Project.DataQuerier.ExecuteRow(fullVariantQuery,
				                                             Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)),
				                                             new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants"));
				PlannedTestCaseVariant plannedTestCaseVariant = Project.TestRunManager.LoadObjectFromRow<PlannedTestCaseVariant>(row);

				// The fallback query runs when the first query found no variant flagged as
				// primary.
				if (IsNullOrEmpty(plannedTestCaseVariant)) {
					const string queryWhenThereIsNoPrimaryVariant = @"SELECT TOP 1 *
                            FROM [RunnableTestCaseVariants]
                            WHERE [RunnableTestCaseID]=@ID
                            ORDER BY [OrderPosition]";

					row = Project.DataQuerier.ExecuteRow(queryWhenThereIsNoPrimaryVariant,
					                                     Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)),
					                                     new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants"));
					plannedTestCaseVariant = Project.TestRunManager.LoadObjectFromRow<PlannedTestCaseVariant>(row);
				}
				return plannedTestCaseVariant;
			}
		}

		/// <summary>
		/// Name of the table this object is stored in. The SQL in Store, Delete and the order and
		/// hierarchy updates names the same table directly.
		/// </summary>
		public override string TableName
		{
			get { return "RunnableTestCases"; }
		}

		public override string ShortTableName
		{
			// Short form used as the type name in hierarchy and order-position helpers.
			get { return "RTC"; }
		}

		/// <summary>
		/// Each read looks the run up by ID again, so a template case, whose run ID is 0, gets
		/// whatever the manager returns for 0.
		/// </summary>
		public TestRun TestRun
		{
			get { return Project.TestRunManager.GetTestRunByID(_testRunID); }

			// Null or empty maps to 0. Store then writes 0 as DBNull.
			set { _testRunID = IsNullOrEmpty(value) ? 0 : (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Reached through the plan. The result is null when the plan is null or empty.
		/// </summary>
		public TestContainer TestContainer
		{
			get
			{
				TestPlan testPlan = TestPlan;
				if (!IsNullOrEmpty(testPlan)) {
					return testPlan.TestContainer;
				}
				return null;
			}
		}

		/// <summary>
		/// Assigning null or an empty plan stores 0.
		/// </summary>
		public TestPlan TestPlan
		{
			get { return Project.TestPlanManager.GetTestPlanByID(_testPlanID); }

			set { _testPlanID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// Only the ID is stored, and null or an empty case maps to 0. The getter looks the case up
		/// again on every read.
		/// </summary>
		public TestCase TestCase
		{
			get { return Project.TestCaseManager.GetTestCaseByID(_testCaseID); }
			set { _testCaseID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// Same ID-only pattern as TestCase. The ID is stored as DBNull when it is 0.
		/// </summary>
		public QuickStyle QuickStyle
		{
			get { return Project.QuickManager.GetQuickStyleByID(_quickStyleID); }
			set { _quickStyleID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// Backing store for Title and ITitle.Title.
		/// </summary>
		public string TestCaseTitle
		{
			get { return _testCaseTitle; }
			set { _testCaseTitle = value; }
		}

		/// <summary>
		/// Holds the description with image placeholders. GetDescription expands them on read.
		/// </summary>
		public string TestCaseDescription
		{
			get { return _testCaseDescription; }
			set { _testCaseDescription = value; }
		}

		public string TestCaseDescriptionRaw
		{
			get { return _testCaseDescriptionRaw; }
			set { _testCaseDescriptionRaw = value; }
		}

		public TimeSpan TestCaseEstimatedDuration
		{
			// Only the seconds field feeds the duration. A value of 90 seconds reads as 00:01:30,
			// and fractional seconds are truncated on set.
			get { return TimeSpan.FromSeconds((int) _testCaseEstimatedDurationSeconds); }
			set { _testCaseEstimatedDurationSeconds = (int) value.TotalSeconds; }
		}

		public int TestCaseOrderPosition
		{
			get { return _testCaseOrderPosition; }
			set { _testCaseOrderPosition = value; }
		}

		/// <summary>
		/// Checks the stored HTML as it is, without expanding image placeholders.
		/// </summary>
		public bool IsTestCaseDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_testCaseDescription); }
		}

		/// <summary>
		/// Null when the parent unit cannot be found.
		/// </summary>
		public string PlannedTestUnitNumberedFullVisualPath
		{
			get
			{
				PlannedTestUnit plannedTestUnit = PlannedTestUnit;
				return plannedTestUnit?.NumberedFullVisualPath;
			}
		}

		/// <summary>
		/// Null or empty maps to 0, which leaves the case without a parent.
		/// </summary>
		public PlannedTestUnit PlannedTestUnit
		{
			get { return Project.TestRunManager.GetPlannedTestUnitByID(_plannedTestUnitID); }
			set { _plannedTestUnitID = IsNullOrEmpty(value) ? 0 : (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Read-only here. It changes through the PlannedTestUnit setter, SetAndStoreNewParent or
		/// Load.
		/// </summary>
		public int PlannedTestUnitID
		{
			get { return _plannedTestUnitID; }
		}

		public bool IsTemplateContext
		{
			// A template case belongs to a plan but not yet to a run. Results, child result nodes
			// and the displayed type all depend on this.
			get { return _testPlanID > 0 && _testRunID <= 0; }
		}

		/// <summary>
		/// Same value as TestCaseTitle. ITitle and the sort in CompareTo both use it.
		/// </summary>
		public string Title
		{
			get { return TestCaseTitle; }
			set { TestCaseTitle = value; }
		}

		public int TestPlanID
		{
			get { return _testPlanID; }
		}

		/// <summary>
		/// Lists the run cases that belong to this template. What counts as associated is decided
		/// by TestRunManager.
		/// </summary>
		public PlannedTestCaseCollection TemplateAllAssociatedTestRunPlannedTestCases
		{
			get { return Project.TestRunManager.GetAllTemplateAssociatedTestRunPlannedTestCases(this); }
		}

		public int TestCaseID
		{
			get { return _testCaseID; }
		}

		/// <summary>
		/// A case has no child cases, so the deep list holds only this case itself.
		/// </summary>
		public PlannedTestCaseCollection AllPlannedTestCasesDeepFlat
		{
			get { return new PlannedTestCaseCollection {this}; }
		}

		public PlannedTestCaseVariantCollection AllPlannedTestCaseVariantsDeepFlat
		{
			get { return Variants; }
		}

		public int AllPlannedTestCaseVariantsCountDeepFlat
		{
			get { return VariantsCount; }
		}

		/// <summary>
		/// Each read asks TestRunManager again. Callers that need the list several times keep it in
		/// a local, as GetLiveCalculatedCumulatedTestResult does.
		/// </summary>
		public PlannedTestCaseVariantCollection Variants
		{
			get { return Project.TestRunManager.GetPlannedTestCaseVariants(this); }
		}

		public int VariantsCount
		{
			get { return Project.TestRunManager.GetPlannedTestCaseVariantsCount(this); }
		}

		public PlannedTestCaseVariantCollection VariantsExcludingPrimary
		{
			get { return Project.TestRunManager.GetPlannedTestCaseVariantsExcludingPrimary(this); }
		}

		/// <summary>
		/// Empty when there is no parent unit, so VisualPath then begins with the separator.
		/// </summary>
		public string VisualParentPath
		{
			get
			{
				PlannedTestUnit plannedTestUnit = PlannedTestUnit;
				if (plannedTestUnit != null) {
					return plannedTestUnit.VisualPath;
				}
				return string.Empty;
			}
		}

		#region IVisualPathProvider Members

		/// <summary>
		/// Joins the parent path, the separator with a space on each side, and the title. Nothing
		/// is trimmed, unlike NumberedFullVisualPath.
		/// </summary>
		public string VisualPath
		{
			get
			{
				StringBuilder visualPath = new StringBuilder(VisualParentPath);
				visualPath.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
				visualPath.Append(Title);
				return visualPath.ToString();
			}
		}

		#endregion

		#region IDescriptionAware Members

		/// <summary>
		/// The bug tracker reads description and attributes from this case itself.
		/// </summary>
		IDescriptionAware IBugTrackerAware.AssociatedDescriptionAware
		{
			get { return this; }
		}

		#endregion

		#region IAttributeAware Members

		IAttributeAware IBugTrackerAware.AssociatedAttributeAware
		{
			get { return this; }
		}

		#endregion

		/// <summary>
		/// This ignores the UseTestVariants setting, while HasMoreThanOneVariant also requires it.
		/// </summary>
		public bool HasVariants
		{
			get { return Variants.Count > 0; }
		}

		public bool HasMoreThanOneVariant
		{
			get { return Project.Settings.UseTestVariants && Variants.Count > 1; }
		}

		public bool HasVariantsExcludingPrimary
		{
			get { return VariantsExcludingPrimary.Count > 0; }
		}

		public int TestRunID
		{
			get { return _testRunID; }
		}

		/// <summary>
		/// Taken from the live library case, not from the stored TestCaseEstimatedDuration. It is
		/// zero when no library case is found.
		/// </summary>
		public TimeSpan EstimatedDuration
		{
			get { return TestCase?.EstimatedDuration ?? TimeSpan.Zero; }
		}

		#region IAttachmentAware Members

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments(this);
		}

		/// <summary>
		/// Attachments are keyed by this object through ISimpleAttachmentAware, that is, by ID and
		/// TableName.
		/// </summary>
		public AttachmentCollection Attachments
		{
			get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
		}

		public AttachmentCollection EffectiveInheritedAttachments
		{
			get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
		}

		int ISimpleAttachmentAware.ID
		{
			get { return ID; }
		}

		string ISimpleAttachmentAware.Type
		{
			get { return TableName; }
		}

		#endregion

		/// <summary>
		/// The child-style members return fixed values and drop any assigned value, so nothing set
		/// through them is kept.
		/// </summary>
		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			get { return null; }
			set { }
		}

		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Always the project-wide default style for planned test cases. No per-case style is kept.
		/// </summary>
		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
		{
			get { return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCases); }
		}

		AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
		{
			get { return null; }
		}

		/// <summary>
		/// Flushes only the global settings layer. The user and machine layers are not written
		/// here.
		/// </summary>
		void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
		{
			((IDynamicSettingsProvider) this).DynamicSettings.Flush();
		}

		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get { return Project.AttributeManager.GetPromotedAttributesForObject(this); }
		}

		public AttributeCollection PromotedAttributesDeep
		{
			get { return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this); }
		}

		Attributes.Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, field);
		}

		public Attributes.Attribute GetAttribute(string attributeName, AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, field);
		}

		public Attributes.Attribute GetAttribute(string attributeName, bool inheritedToo)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
		}

		/// <summary>
		/// The attribute parent is the run, not the planned test unit used as the hierarchy and
		/// result parent.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get { return TestRun; }
		}

		/// <summary>
		/// The attribute children are the variants, in the order TestRunManager returns them.
		/// </summary>
		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				List<IAttributeAware> options = new List<IAttributeAware>();

				options.AddRange(Variants.ToArray());

				return options.ToArray();
			}
		}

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

		#region IComparable Members

		/// <summary>
		/// Null, a planned test unit or any other object each take a different path. Null fails the
		/// cast and is not a PlannedTestUnit, so it throws as well.
		/// </summary>
		public int CompareTo(object obj)
		{
			PlannedTestCase other = obj as PlannedTestCase;
			if (other == null) {
				// Planned test units always sort before planned test cases. Any other type throws.
				if (obj is PlannedTestUnit) {
					return 1;
				}
				else {
					throw new Exception("Other type to compare with is unexpected.");
				}
			}
			else {
				return CompareTo(other);
			}
		}

		public int CompareTo(PlannedTestCase other)
		{
			// Ordering is by order position, then by ID, then by title ignoring case. This keeps
			// the sort order stable when positions are equal.
			if (((IOrderPosition) this).OrderPosition == ((IOrderPosition) other).OrderPosition) {
				if (_id != other._id) {
					return _id.CompareTo(other._id);
				}
				else {
					// This is reached only when both positions and IDs are equal. Two unsaved
					// objects are one such case.
					return string.Compare(_testCaseTitle, other._testCaseTitle, StringComparison.OrdinalIgnoreCase);
				}
			}
			else {
				return ((IOrderPosition) this).OrderPosition.CompareTo(((IOrderPosition) other).OrderPosition);
			}
		}

		#endregion

		#region IDescriptionAware Members

		/// <summary>
		/// The setter writes only the HTML field and leaves the raw text unchanged. Use
		/// DescriptionRaw to keep both in step.
		/// </summary>
		public string Description
		{
			get { return GetDescription(ImageExpandMode.Absolute); }
			set { _testCaseDescription = value; }
		}

		public string DescriptionRaw
		{
			get
			{
				// Outside Markdown mode, the raw text is not used, and the HTML description is
				// returned instead.
				if (Project.Settings.TextEditorMode != TextEditorMode.Markdown) {
					return Description;
				}

				// In Markdown mode, an empty raw text falls back to the HTML description.
				string raw = GetDescriptionRaw(ImageExpandMode.Absolute);
				if (!string.IsNullOrEmpty(raw)) {
					return raw;
				}

				return Description;
			}
			set
			{
				_testCaseDescriptionRaw = value;
				// In Markdown mode, the raw text is the source and the HTML is derived from it. In
				// any other mode, both fields hold the same text.
				_testCaseDescription = Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value;
			}
		}

		public string PlainTextDescription
		{
			get { return GetPlainTextDescription(ImageExpandMode.Absolute); }
		}

		/// <summary>
		/// The expandImagePaths argument is not used. The text always comes from Description, which
		/// expands with Absolute.
		/// </summary>
		public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
		{
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

		public string EffectiveInheritedDescription
		{
			get { return GetEffectiveInheritedDescription(ImageExpandMode.Absolute); }
		}

		public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
		{
			return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		public bool IsEffectiveInheritedDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware) this).EffectiveInheritedDescription); }
		}

		/// <summary>
		/// Replaces image folder placeholders according to the mode.
		/// GetDescription(ImageExpandMode.None) keeps them unchanged.
		/// </summary>
		public string GetDescription(ImageExpandMode expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_testCaseDescription, expandImagePaths);
		}

		public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_testCaseDescriptionRaw, expandImagePaths);
		}


		public bool IsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(Description); }
		}

		/// <summary>
		/// Settings inherit from the plan when it is present, otherwise straight from the project.
		/// </summary>
		public IDynamicSettingsProvider ParentDynamicSettingsProvider
		{
			get
			{
				TestPlan testPlan = TestPlan;
				if (!IsNullOrEmpty(testPlan)) {
					return testPlan;
				}
				return Project;
			}
		}

		public IDynamicSettingsProvider RootSettingsProvider
		{
			get { return Project; }
		}

		/// <summary>
		/// Created with Global mode on first read. The user and machine layers below differ only in
		/// their mode.
		/// </summary>
		public ISettingsArrayAccess DynamicSettings
		{
			get { return _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global)); }
		}

		public ISettingsArrayAccess DynamicSettingsUser
		{
			get { return _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User)); }
		}

		public ISettingsArrayAccess DynamicSettingsUserMachine
		{
			get { return _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine)); }
		}

		/// <summary>
		/// For an unsaved object this is its current non-positive ID.
		/// </summary>
		int IDynamicSettingsProvider.OwnerID
		{
			get { return ID; }
		}

		/// <summary>
		/// The runtime class name is used, so a subclass stores its settings under its own name.
		/// </summary>
		string IDynamicSettingsProvider.OwnerTypeName
		{
			get { return GetType().Name; }
		}

		#endregion

		#region IPersistentCacheAware Members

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
			// Every cache member below passes this object to PersistentCacheManager, which keys it
			// by ID and TableName.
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

		public string ProjectName
		{
			get { return Project.Name; }
		}

		/// <summary>
		/// Exposed so that reports on a single case can show the project logo.
		/// </summary>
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
			get { return Title; }
		}

		/// <summary>
		/// Null when the cumulation yields nothing, which includes every template case.
		/// </summary>
		public string CumulatedResultName
		{
			get
			{
				TestResultCumulationInfo cumulationResult = ((ITestResultAware) this).GetCumulatedTestResult(null);

				if (!cumulationResult.IsNullOrEmpty()) {
					return cumulationResult.TestResult.Name;
				}
				else {
					return null;
				}
			}
		}

		public TestResult CumulatedResult
		{
			get
			{
				TestResultCumulationInfo cumulationResult = ((ITestResultAware) this).GetCumulatedTestResult(null);

				if (!cumulationResult.IsNullOrEmpty()) {
					return cumulationResult.TestResult;
				}
				else {
					return null;
				}
			}
		}

		#region ITaggable Members

		string ITaggable.Type
		{
			get { return TableName; }
		}

		SybeNix.Runtime.Code.BusinessLogic.Tags.TagCollection ITaggable.Tags
		{
			get { return TagHelper.GetAllTags(this); }
		}

		#endregion

		#region ITestResultAware Members

		/// <summary>
		/// The result parent is the planned test unit, the same parent used for the hierarchy.
		/// </summary>
		int ITestResultAware.ParentTestResultID
		{
			get { return _plannedTestUnitID; }
		}

		ITestResultAware ITestResultAware.ParentTestResultAware
		{
			get { return PlannedTestUnit; }
		}

		ITestResultAware[] ITestResultAware.ChildTestResultAwares
		{
			get
			{
				// Template cases have no result children, so the rollup always stops here.
				if (IsTemplateContext) {
					return Array.Empty<ITestResultAware>();
				}
				List<ITestResultAware> variants = new List<ITestResultAware>();
				variants.AddRange(Variants.ToArray());
				return variants.ToArray();
			}
		}

		/// <summary>
		/// A case never holds its own result. Its result is always derived from its variants.
		/// </summary>
		bool ITestResultAware.HasOwnTestResult
		{
			get { return false; }
		}

		/// <summary>
		/// Goes through TestResultController, which may serve a cached value.
		/// GetLiveCalculatedCumulatedTestResult always recalculates.
		/// </summary>
		TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
		{
			if (!IsTemplateContext) {
				return TestResultController.IntelliGetCumulatedTestResult(this, userState);
			}
			return null;
		}

		TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
		{
			if (IsTemplateContext) {
				return null;
			}
			PlannedTestCaseVariantCollection variants = Variants;

			// With no variants the result is Empty rather than Null. This separates "nothing to
			// run" from "no result yet".
			if (variants.Count <= 0) {
				return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
			}

			// The merge starts from a Null result, so the first variant's result becomes the
			// running value.
			TestResultCumulationInfo resultFromVariants = TestResultCumulationInfoHelper.Create(TestResult.GetNull(Project));

			List<SimpleTestResultCumulationInfo> childResults = new List<SimpleTestResultCumulationInfo>();

			foreach (PlannedTestCaseVariant variant in variants) {
				// Each variant's live result is merged in turn. A variant that is not relevant for
				// its parent can still be listed among the related items.
				resultFromVariants = TestResultMergeController.MergeTestResults(Project, resultFromVariants, ((ITestResultAware) variant).GetLiveCalculatedCumulatedTestResult(userState), variant.IsRelevantForParent, string.Format("Planned test case {0} '{1}'.", ID, TestCaseTitle));
				// Every variant is listed, whether or not its result counted toward the merge.
				childResults.Add(new SimpleTestResultCumulationInfo(variant.ResultItem));
			}

			// The Null seed used for merging is transformed so that callers do not receive the raw
			// seed value when no variant contributed.
			TestResultCumulationInfo result = TestResultController.CheckTransformNullEmpty(Project, resultFromVariants);
			result.RelatedResultItems = childResults;
			return result;
		}

		/// <summary>
		/// Clears only this case's cached result. Reading it afterwards recalculates through the
		/// controller.
		/// </summary>
		public void InvalidateCachedCumulatedTestResult()
		{
			TestResultController.ClearCachedCumulatedTestResult(this);
		}

		public void SetCachedCumulatedTestResult(TestResultCumulationInfo value)
		{
			TestResultController.SetCachedCumulatedTestResult(this, value);
		}

		public TestResultCumulationInfo GetCachedCumulatedTestResult()
		{
			return TestResultController.GetCachedCumulatedTestResult(this);
		}

		public IsResultToAddRelevantForParent IsRelevantForParent
		{
			get { return IsResultToAddRelevantForParent.Yes; }
		}

		/// <summary>
		/// The four formats depend on two project settings. With heading "2.3", library ID 15 and
		/// title "Login", both settings give "2.3 – 15 – Login", numbers only give "2.3 – Login",
		/// and IDs only give "15 – Login".
		/// </summary>
		public string TitleIntelligent
		{
			get
			{
				if (Project.Settings.ShowNumbersInTree) {
					if (!Project.Settings.ShowTestCaseIDs) {
						return ((IOrderPositionExtended) this).HeadingNumber + " – " + Title;
					}
					else {
						return string.Format("{0} – {1} – {2}", ((IOrderPositionExtended) this).HeadingNumber, TestCaseID, Title);
					}
				}
				else {
					if (!Project.Settings.ShowTestCaseIDs) {
						return Title;
					}
					else {
						return string.Format("{0} – {1}", TestCaseID, Title);
					}
				}
			}
		}

		#endregion

		#region ITitle Member

		string ITitle.Title
		{
			get { return Title; }
			set { Title = value; }
		}

		#endregion

		/// <summary>
		/// VisualPathHelper.Append receives null when there is no parent unit.
		/// </summary>
		public string FullVisualPath
		{
			get { return VisualPathHelper.Append(PlannedTestUnit?.FullVisualPath, Title); }
		}

		public string FullVisualParentPath
		{
			get
			{
				PlannedTestUnit plannedTestUnit = PlannedTestUnit;
				if (plannedTestUnit != null) {
					return plannedTestUnit.FullVisualPath;
				}
				return string.Empty;
			}
		}

		public string NumberedFullVisualPath
		{
			get
			{
				PlannedTestUnit plannedTestUnit = PlannedTestUnit;
				// Without a parent unit, both the path and the separator are empty. Trim then
				// removes the leftover spaces around the title.
				return string.Format("{0} {1} {2}",
				                     plannedTestUnit == null ? string.Empty : plannedTestUnit.NumberedFullVisualPath,
				                     plannedTestUnit == null ? string.Empty : VisualPathHelper.VisualPathSeparator,
				                     ((ITitle) this).TitleIntelligent
					).Trim();
			}
		}

		public int QuickStyleID
		{
			get { return _quickStyleID; }
			set { _quickStyleID = value; }
		}

		/// <summary>
		/// Raw IDs are shown as stored in memory. A template case shows a run ID of 0.
		/// </summary>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);

			grid[Resources.SR_AddToPropertyGrid_ParentID] = _plannedTestUnitID;
			grid[Resources.SR_AddToPropertyGrid_TestPlanID] = _testPlanID;
			grid[Resources.SR_AddToPropertyGrid_TestRunID] = _testRunID;
			grid[Resources.SR_AddToPropertyGrid_TestCaseID] = _testCaseID;
			grid[Resources.SR_AddToPropertyGrid_QuickStyleID] = _quickStyleID;
		}

		/// <summary>
		/// Clears run references, then variant values, then variant rows. Values are found through
		/// the variant rows, so deleting the variants first would leave their values behind. The
		/// case row itself stays.
		/// </summary>
		public void RemoveAllVariants()
		{
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestRuns] SET [LastPerformedRunnableTestCaseVariantID] = NULL
                        FROM [RunnableTestCaseVariants]
                        JOIN [TestRuns]
                            ON [TestRuns].[LastPerformedRunnableTestCaseVariantID] = [RunnableTestCaseVariants].[ID]
                        WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)), new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("TestRuns", "RunnableTestCaseVariants"));

			Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [RunnableTestCaseVariantValues]
                    WHERE [RunnableTestCaseVariantID] IN
                    (
                        SELECT [RunnableTestCaseVariants].[ID]
                        FROM [RunnableTestCaseVariants]
                        WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]=@ID
                    )", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)), new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCaseVariantValues"));

			// The ID is placed into this SQL directly, while the two statements above pass it as a
			// parameter.
			Project.DataQuerier.ExecuteNonQuery($@"DELETE
                    FROM [RunnableTestCaseVariants]
                    WHERE [RunnableTestCaseID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants"));
		}

		#region IChainElement Members

		string[] IChainElement.ChainUniqueIDs
		{
			get { return ChainingManager.GetChainUniqueIDs(this); }
			set { ChainingManager.SetChainUniqueIDs(this, value); }
		}

		int IChainElement.ChainItemID
		{
			get { return ID; }
		}

		string IChainElement.ChainItemName
		{
			// The chain name follows the tree display settings, because TitleIntelligent does.
			get { return TitleIntelligent; }
		}

		string IChainElement.ChainItemUserReadableType
		{
			get { return UserReadableObjectType; }
		}

		string IChainElement.ChainItemVisualParentPath
		{
			get { return VisualParentPath; }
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
			get { return TableName; }
		}

		string IChainElement.ChainItemCustomStatus
		{
			// Shows the cumulated result name, which is null for template cases.
			get { return CumulatedResultName; }
		}

		bool IChainElement.IsHotLinkable
		{
			get { return true; }
		}

		/// <summary>
		/// Returning null means no alternative URL is offered.
		/// </summary>
		public string GetAlternativeOpenUrl(Project project)
		{
			return null;
		}

		#endregion

		#region IBugTrackerAware Members

		int IBugTrackerAware.ID
		{
			get { return ID; }
		}

		string IBugTrackerAware.Type
		{
			get { return TableName; }
		}

		SybeNix.Runtime.Code.BusinessLogic.Projects.Project IBugTrackerAware.Project
		{
			get { return Project; }
		}

		string IBugTrackerAware.VisualPath
		{
			get { return VisualPath; }
		}

		/// <summary>
		/// The summary follows the display settings. The description is the absolute-expanded HTML
		/// reduced to plain text and trimmed.
		/// </summary>
		void IBugTrackerAware.GetInformation(out string summary, out string description)
		{
			summary = ((ITitle) this).TitleIntelligent;
			description = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(((IDescriptionAware) this).GetDescription(ImageExpandMode.Absolute)));
			if (!string.IsNullOrEmpty(description)) {
				description = description.Trim();
			}
		}

		/// <summary>
		/// Reuses the test case property grid provider for planned test cases.
		/// </summary>
		public BugTrackerPropertyGridProviderBase CreatePropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
		{
			return new TestCasePropertyGridProvider(bugTrackerModuleBase, this);
		}

		/// <summary>
		/// A case offers no child provider, so null is returned.
		/// </summary>
		BugTrackerPropertyGridProviderBase IBugTrackerAware.CreateChildPropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase)
		{
			return null;
		}

		void IBugTrackerAware.Store()
		{
			Store();
		}

		#endregion

		#region Source Code

		public IEnumerable<PlannedTestCaseDependency> DependentPlannedTestCases
		{
			// Dependencies come from TestRunManager, keyed by this planned test case rather than
			// by its library case.
			get { return Project.TestRunManager.GetPlannedTestCaseDependenciesThePlannedTestCaseDependsUpon(this); }
		}

		public IEnumerable<PlannedTestCaseDependency> DependOnThisPlannedTestCase
		{
			get { return Project.TestRunManager.GetPlannedTestCaseDependenciesThatDependOnThePlannedTestCase(this); }
		}

		#endregion

		#region IHierarchyItem Members

		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return ShortTableName; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _plannedTestUnitID; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			// The hierarchy children are the variants, the same list the result and order-position
			// members use.
			get { return Array.ConvertAll(Variants.ToArray(), x => (IHierarchy) x); }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return PlannedTestUnit; }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentHierarchyIDs; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			get { return true; }
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// The row must be writable before the derived hierarchy IDs are persisted.
			SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName, null);

			// The new value is kept in the field and written to the row, so memory and database
			// agree without a reload.
			string newValue = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = newValue;
			Project.DataQuerier.ExecuteNonQuery("UPDATE [RunnableTestCases] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
			                                    Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@IDs", newValue),
			                                                                                  Project.DataQuerier.CreateParameter("@ID", ID)),
			                                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"));
		}

		/// <summary>
		/// Planned test cases always sit under the test plan section root.
		/// </summary>
		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestPlanSection; }
		}

		#endregion

		#region IOrderPosition Members

		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName, null);

			// Only the order position is written here. Child hierarchy positions are recalculated
			// afterwards, because they are derived from it.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [RunnableTestCases]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"));

			((IOrderPositionExtended) this).RecalculateChildHierarchyOrderPositions(storeInformation.AsynchronousMode);
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			set
			{
				_orderPosition = value;
				// Cached hierarchy positions and heading numbers depend on the order position, so
				// both are reset here. They are rebuilt lazily on the next read.
				_parentHierarchyOrderPositions = null;
				_headingNumbers = null;
			}
		}

		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				PlannedTestUnit plannedTestUnit = PlannedTestUnit;
				if (plannedTestUnit != null) {
					PlannedTestCaseCollection plannedTestCasesOfPlannedTestUnit = plannedTestUnit.GetChildPlannedTestCases(false);
					int plannedTestUnitsOfPlannedTestUnitCount = plannedTestUnit.GetChildPlannedTestUnits(false).Count;

					int index = 0;
					foreach (PlannedTestCase ptc in plannedTestCasesOfPlannedTestUnit) {
						if (ptc.ID == ID) {
							// Child units are ordered before child cases, so this case's index is
							// offset by the number of sibling units. For example, with 2 units,
							// the third case gets index 4. The result is -1 when there is no
							// parent or the case is not found.
							return plannedTestUnitsOfPlannedTestUnitCount + index;
						}
						++index;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Units come before cases, the same order that SiblingIndex uses for its offset.
		/// </summary>
		public IOrderPositionExtended[] SiblingOrderPositionItems
		{
			get
			{
				List<IOrderPositionExtended> orderPositionExtendedList = new List<IOrderPositionExtended>();

				PlannedTestUnit topSectionPlannedTestUnit = PlannedTestUnit;
				if (topSectionPlannedTestUnit != null) {
					orderPositionExtendedList.AddRange(topSectionPlannedTestUnit.GetChildPlannedTestUnits(false).ToArray());

					orderPositionExtendedList.AddRange(topSectionPlannedTestUnit.GetChildPlannedTestCases(false).ToArray());
				}
				return orderPositionExtendedList.ToArray();
			}
		}

		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get { return _parentHierarchyOrderPositions; }
			set { _parentHierarchyOrderPositions = value; }
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			// Computed on every read and not cached.
			get { return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this); }
		}

		string IOrderPositionExtended.HeadingNumber
		{
			get
			{
				// An empty or null value counts as not yet computed. It is recalculated on every
				// read until the calculation yields text.
				if (string.IsNullOrEmpty(_headingNumbers)) {
					_headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
				}
				return _headingNumbers;
			}
			set { _headingNumbers = value; }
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
		{
			get { return ShortTableName; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTableName
		{
			get { return TableName; }
		}

		Project IOrderPositionExtended.Project
		{
			get { return Project; }
		}

		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
		{
			get { return PlannedTestUnit; }
		}

		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			get { return Array.ConvertAll(Variants.ToArray(), x => (IOrderPositionExtended) x); }
		}

		#endregion

		#region Load / Store / Delete

		/// <summary>
		/// The context returned by the before-load check is passed to the after-load check, so the
		/// two checks form one pair around the field reads.
		/// </summary>
		public override void Load(DataRow row)
		{
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.BeforeLoad,
					OperationMode = DependencyOperationMode.FullObject
				}, DependencyCheckContext.Empty);

			base.Load(row);

			// LoadSourceRevision captures the current ID for its deferred query, so it runs after
			// base.Load, once the row has been read.
			LoadSourceRevision(row);
			// A DBNull snapshot loads as null, and Store writes it back through WriteField.
			PrerequisiteSnapshot = row["PrerequisiteSnapshot"] is DBNull ? null : DBHelper.ReadFieldString(row["PrerequisiteSnapshot"]);
			DBHelper.ReadField(out _testPlanID, row["TestPlanID"]);
			DBHelper.ReadField(out _testRunID, row["TestRunID"]);
			DBHelper.ReadField(out _testCaseID, row["TestCaseID"]);
			DBHelper.ReadField(out _quickStyleID, row["QuickStyleID"]);
			// This column holds the parent planned test unit despite its name. Store and
			// SetAndStoreNewParent use the same column.
			DBHelper.ReadField(out _plannedTestUnitID, row["RunnableTestSuitID"]);
			DBHelper.ReadField(out _isQuick, row["IsQuick"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _testCaseTitle, row["TestCaseTitle"]);
			DBHelper.ReadField(out _testCaseDescription, row["TestCaseDescription"]);
			DBHelper.ReadField(out _testCaseDescriptionRaw, row["TestCaseDescriptionRaw"]);
			DBHelper.ReadField(out _testCaseEstimatedDurationMinutes, row["TestCaseEstimatedDurationMinutes"]);
			DBHelper.ReadField(out _testCaseEstimatedDurationSeconds, row["TestCaseEstimatedDurationSeconds"]);
			DBHelper.ReadField(out _testCaseOrderPosition, row["TestCaseOrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterLoad,
					OperationMode = DependencyOperationMode.FullObject
				}, context);
		}

		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			TestRun?.EnsureNotVendorImported();
			PlannedTestUnit?.TestRun?.EnsureNotVendorImported();

			// The row still holds the stored TestRunID before it is overwritten below. If the run
			// changes, the target run is checked as well as the current one.
			object obj = row["TestRunID"];
			if (obj is int newTestRunID) {
				if (newTestRunID != _testRunID) {
					Project.TestRunManager.GetTestRunByID(newTestRunID)?.EnsureNotVendorImported();
				}
			}

			// The base columns are written before this type's columns.
			base.Store(row, storeOptions);

			row["PrerequisiteSnapshot"] = PrerequisiteSnapshot.WriteField();
			row["TestPlanID"] = _testPlanID.WriteField();
			// A zero run ID is written as DBNull. Together with a positive TestPlanID, that marks
			// the row as a template case (see IsTemplateContext).
			row["TestRunID"] = _testRunID.WriteField(NullBehaviour.DBNullIfValueIsZero);
			// A library case ID or quick style ID of 0 becomes DBNull. The parent ID below is
			// written even when it is 0.
			row["TestCaseID"] = _testCaseID.WriteField(NullBehaviour.DBNullIfValueIsZero);
			row["QuickStyleID"] = _quickStyleID.WriteField(NullBehaviour.DBNullIfValueIsZero);
			row["RunnableTestSuitID"] = _plannedTestUnitID.WriteField();
			row["IsQuick"] = _isQuick.WriteField();
			row["OrderPosition"] = _orderPosition.WriteField();
			row["TestCaseTitle"] = _testCaseTitle.WriteField();
			row["TestCaseDescription"] = _testCaseDescription.WriteField();
			row["TestCaseDescriptionRaw"] = _testCaseDescriptionRaw.WriteField();
			row["TestCaseEstimatedDurationMinutes"] = _testCaseEstimatedDurationMinutes.WriteField();
			row["TestCaseEstimatedDurationSeconds"] = _testCaseEstimatedDurationSeconds.WriteField();
			row["TestCaseOrderPosition"] = _testCaseOrderPosition.WriteField();
			// Empty cached strings are stored as DBNull. Because an empty heading counts as not
			// computed, it is recalculated on the next read after loading.
			row["ParentHierarchyIDs"] = _parentHierarchyIDs.WriteField(NullBehaviour.DBNullIfValueIsNullOrEmpty);
			row["ParentHierarchyOrderPositions"] = _parentHierarchyOrderPositions.WriteField(NullBehaviour.DBNullIfValueIsNullOrEmpty);
			row["HeadingNumbers"] = _headingNumbers.WriteField(NullBehaviour.DBNullIfValueIsNullOrEmpty);
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// The manager is read once, so the before-store and after-store checks use the same
			// instance.
			DependencyManager dependencyManager = Project.DependencyManager;
			DependencyCheckContext dependencyCheckContextBefore = dependencyManager.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.BeforeStore,
					OperationMode = DependencyOperationMode.FullObject,
					AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? default(AdditionalDependencyOperationMode)
				},
			                                                                      DependencyCheckContext.Empty);

			// CheckGetOrAddNewRow adds a row when no row matches the ID, for example on first
			// store. Update then writes the generated ID back into _id.
			using (Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater()) {
				updater.Open(new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"), $"SELECT * FROM [RunnableTestCases] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());

				DataRow row = updater.CheckGetOrAddNewRow();

				Store(row);

				// Writes the row and, for a new object, places the generated ID into _id.
				updater.Update(ref _id, "RunnableTestCases");
			}

			// Revision and retest origin are stored after the row update, because a new object has
			// no valid ID until Update has run.
			StoreSourceRevision();
			StoreRetestOrigin();

			// After the base store, the three settings layers are flushed. Reading each property
			// creates any layer that does not exist yet, so each flush has an instance to write.
			base.Store(storeOptions);

			((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettings).Flush();
			((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettingsUser).Flush();
			((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettingsUserMachine).Flush();

			// The after-store check receives the context from the before-store check.
			dependencyManager.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterStore,
					OperationMode = DependencyOperationMode.FullObject,
					AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? default(AdditionalDependencyOperationMode)
				}, dependencyCheckContextBefore);
		}

		public override void Delete()
		{
			// The run ID is read from the stored row rather than from the in-memory field, so the
			// check applies to the run the row actually belongs to.
			object obj = Project.TestRunManager.GetPlannedTestCaseByIDCore(ID)?["TestRunID"];
			if (obj is int testRunID) {
				Project.TestRunManager.GetTestRunByID(testRunID)?.EnsureNotVendorImported();
			}

			// The dependency check runs after the vendor-import check, so a blocked delete does
			// not start the check pair.
			DependencyCheckContext dependencyCheckContextBefore = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
				                                                                                               {
					                                                                                               Item = this,
					                                                                                               CheckMode = DependencyCheckMode.BeforeDelete,
					                                                                                               OperationMode = DependencyOperationMode.FullObject
				                                                                                               },
			                                                                                                  DependencyCheckContext.Empty);

			// References from TestRuns to this case's variants are cleared before the variants are
			// deleted, so no run is left pointing at a removed variant.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestRuns] SET [LastPerformedRunnableTestCaseVariantID] = NULL
                        FROM [RunnableTestCaseVariants]
                        JOIN [TestRuns]
                            ON [TestRuns].[LastPerformedRunnableTestCaseVariantID] = [RunnableTestCaseVariants].[ID]
                        WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("TestRuns", "RunnableTestCaseVariants"));

			// Variant values go first, because they are found through the variant rows deleted in
			// the next step.
			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RunnableTestCaseVariantValues]
                    WHERE [RunnableTestCaseVariantID] IN
                    (
                        SELECT [RunnableTestCaseVariants].[ID]
                        FROM [RunnableTestCaseVariants]
                        WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]={ID}
                    )", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCaseVariantValues"));

			// The variant rows are deleted only after their values are gone and no run points at
			// them.
			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RunnableTestCaseVariants]
                    WHERE [RunnableTestCaseID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCaseVariants"));

			// Runs that point at this case itself are cleared before the case row is deleted.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestRuns]
                    SET [LastPerformedRunnableTestCaseID] = NULL
                    WHERE [LastPerformedRunnableTestCaseID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("TestRuns"));

			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RunnableTestCases] WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"));

			// Chain references are removed after the row is gone. They are keyed by this object,
			// not by the row.
			ChainingManager.DeleteChainReferences(this);

			// The retest origin row for this ID is deleted here. The in-memory cached origin is
			// not reset.
			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [RetestCaseOrigins] WHERE [RunnableTestCaseID]={ID}");

			// Storing nulls clears the revision origin recorded for this ID.
			TestCaseRevisionOriginStore.Store(Project, TableName, ID, null, null);

			base.Delete();

			// The after-delete check receives the context from the before-delete check.
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
				                                            {
					                                            Item = this,
					                                            CheckMode = DependencyCheckMode.AfterDelete,
					                                            OperationMode = DependencyOperationMode.FullObject
				                                            }, dependencyCheckContextBefore);
		}

		/// <summary>
		/// An empty object is skipped. When the row is no longer found, the object keeps its
		/// current state instead of being cleared.
		/// </summary>
		public override void Reload()
		{
			if (!IsEmpty) {
				DataAccessProtector.Protect(Project, delegate
					{
						DataRow row = Project.TestRunManager.GetPlannedTestCaseByIDCore(ID);
						if (row != null) {
							Load(row);
						}
					});
			}
		}

		public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			TestRunManager testRunManager = Project.TestRunManager;

			// Both the stored parent and run and the in-memory ones are checked. If either side
			// belongs to a vendor-imported run, the move is blocked.
			DataRow row = testRunManager.GetPlannedTestCaseByIDCore(ID);

			TestRun?.EnsureNotVendorImported();
			PlannedTestUnit?.TestRun?.EnsureNotVendorImported();

			object obj = row?["TestRunID"];
			if (obj is int testRunID) {
				testRunManager.GetTestRunByID(testRunID)?.EnsureNotVendorImported();
			}

			obj = row?["RunnableTestSuitID"];
			if (obj is int rtsID) {
				testRunManager.GetPlannedTestUnitByID(rtsID)?.TestRun?.EnsureNotVendorImported();
			}

			// A null parent gives 0, which detaches the case from any planned test unit.
			int newParentID = parent?.HierarchyItemID ?? 0;
			// The run of the new parent unit is checked as well, so a case cannot be moved into a
			// vendor-imported run.
			testRunManager.GetPlannedTestUnitByID(newParentID)?.TestRun?.EnsureNotVendorImported();

			// The field changes before the update, so memory and row match once the statement
			// succeeds.
			_plannedTestUnitID = newParentID;

			// Only the parent column is updated. Hierarchy IDs and order positions are not
			// recalculated by this method.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [RunnableTestCases]
                    SET [RunnableTestSuitID]={_plannedTestUnitID}
                    WHERE [ID]={ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"));
		}

		/// <summary>
		/// Set by Load, by both CopyFrom overloads and by SynchronizePrerequisitesFrom. It is
		/// persisted only through Store.
		/// </summary>
		public string PrerequisiteSnapshot { get; private set; }

		/// <summary>
		/// Unlike CopyFrom(TestCase), this replaces the snapshot whatever the ID or run. The new
		/// value is not written until Store is called.
		/// </summary>
		internal void SynchronizePrerequisitesFrom(TestCase testCase)
		{
			PrerequisiteSnapshot = TestPrerequisiteEvaluator.CreateSnapshot(testCase);
		}

		#endregion

		#region Retest origin link

		/// <summary>
		/// Null means the origin has not been read or set yet. 0 means there is none.
		/// </summary>
		private int? _originTemplateCaseID;

		/// <summary>
		///     Id of the template case this planned test case was copied from, or 0
		///     when there is none.
		/// </summary>
		public int OriginTemplateCaseID
		{
			get
			{
				if (_originTemplateCaseID != null) {
					return _originTemplateCaseID.Value;
				}
				// The origin ID is read once from RetestCaseOrigins and cached, so later reads
				// issue no query. An unsaved object (ID <= 0) never queries and caches 0.
				int originID = ID <= 0
					? 0
					: Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(Project.DataQuerier.ExecuteValue($@"SELECT [OriginID] FROM [RetestCaseOrigins] WHERE [RunnableTestCaseID]={ID}"));
				_originTemplateCaseID = originID;
				return originID;
			}
			// CopyFrom sets this, so a copy's origin is written by StoreRetestOrigin on the next
			// Store.
			private set => _originTemplateCaseID = value;
		}

		private void StoreRetestOrigin()
		{
			// A null or non-positive origin writes nothing, so an existing origin row for this ID
			// is left as it is.
			if (_originTemplateCaseID != null && _originTemplateCaseID.Value > 0) {
				SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestAnalysisService.StoreOrigin(
				                                                                                                 Project,
				                                                                                                 "RetestCaseOrigins",
				                                                                                                 "RunnableTestCaseID",
				                                                                                                 ID,
				                                                                                                 _originTemplateCaseID.Value);
			}
		}

		#endregion

		#region Source Revision

		/// <summary>
		/// Null until Load, CopyFrom or CaptureSourceRevision sets it. Until then both revision
		/// properties return null.
		/// </summary>
		private Lazy<(string, string)> sourceRevision;

		public string SourceTestCaseRevisionID
		{
			get
			{
				return sourceRevision?.Value.Item1;
			}
		}

		public string SourceTestCaseRevisionHash
		{
			get
			{
				return sourceRevision?.Value.Item2;
			}
		}

		public bool HasFrozenLibraryDefinition
		{
			get
			{
				// Only a stored case inside a run can be frozen. A quick case counts as frozen
				// only after at least one variant has materialized its data text.
				if (ID > 0 && TestRunID > 0) {
					if (IsQuick) {
						return Variants.Any(v => v.DataTextMaterialized);
					}
					return true;
				}
				return false;
			}
		}

		private void LoadSourceRevision(DataRow row)
		{
			Project project = Project;
			string type = TableName;
			int id = ID;
			// Locals are captured so that the deferred load uses the project, table and ID as they
			// are at load time. The revision store is queried only on first access.
			sourceRevision = new Lazy<(string, string)>(() => TestCaseRevisionOriginStore.Load(project, type, id));
		}

		/// <summary>
		/// Wraps fixed values, so nothing is read from the revision store for them.
		/// </summary>
		private void SetSourceRevision(string id, string hash)
		{
			sourceRevision = new Lazy<(string, string)>(() => (id, hash));
		}

		/// <summary>
		/// Writes the current pair. When no revision was loaded or set, both values are null, and
		/// as in Delete, storing nulls clears any revision origin recorded for this ID.
		/// </summary>
		private void StoreSourceRevision()
		{
			TestCaseRevisionOriginStore.Store(Project, TableName, ID, SourceTestCaseRevisionID, SourceTestCaseRevisionHash);
		}

		private void CopySourceRevision(PlannedTestCase source)
		{
			// Revision IDs are meaningful only within one project. Copying across projects
			// therefore clears the revision instead of carrying a foreign ID.
			bool sameProject = Project.UniqueID == source.Project.UniqueID;
			SetSourceRevision(
				sameProject ? source.SourceTestCaseRevisionID : null,
				sameProject ? source.SourceTestCaseRevisionHash : null);
		}

		private void CaptureSourceRevision(TestCase source)
		{
			TestCaseRevision origin = null;
			// A baseline is recorded only for non-quick cases from the same project, and only when
			// the revision schema exists.
			if (!source.IsQuick && Project.UniqueID == source.Project.UniqueID
					&& TestCaseVersionService.HasSchema(source.Project, "TestCaseRevisions")) {
				origin = TestCaseVersionService.EnsureBaselineCore(source, 0);
				// A baseline that no longer matches the live content is dropped, so a stale
				// revision is never recorded as the source.
				if (origin != null && !TestCaseVersionService.MatchesLiveContent(source, origin)) {
					origin = null;
				}
			}
			// When no baseline was found or it was dropped, both values are null. Storing this
			// object then clears the recorded revision.
			SetSourceRevision(origin?.ID, origin?.ContentHash);
		}

		#endregion
	}
}
