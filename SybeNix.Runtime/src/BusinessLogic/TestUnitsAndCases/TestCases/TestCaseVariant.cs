/*
 * Represents one variant of a test case as a database-backed object. It loads and stores its row
 * in the TestCaseVariants table and exposes its steps, prerequisites and expected results in HTML
 * and raw form. Its "effective" texts fall back to the primary variant of the same test case when
 * its own text is empty. Hierarchy, order-position, attribute and change-log work is delegated to
 * project managers and helpers. Reusable managed step sections are tracked through counters plus a
 * pending copy of sections and images, which Store writes in a transaction and then commits or
 * discards. Test data bindings are kept as JSON, rebased when copied, and used to redact bound
 * values from texts.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using BugTrackerApi;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

#nullable enable

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	/// <summary>
	///     TestCase in a specific variant.
	/// </summary>
	public class TestCaseVariant : DBObjectBase, ITitle, IComparable<TestCaseVariant>, IComparable,
		IHierarchy,
		IOrderPositionExtended,
		ITestCaseVariantInformation,
		IVisualPathProvider,
		IAttributeAware,
		ITaggable,
		IChangeLogProvider
	{
		#region Fields

		private string? _prerequisitesDescription;
		private string? _prerequisitesDescriptionRaw;
		/// <summary>
		/// Each description is held twice, as HTML and as Raw; in Markdown editor mode the Raw
		/// setters keep the Markdown source here and derive the HTML field from it.
		/// </summary>
		private string? _testStepsDescription;
		private string? _testStepsDescriptionRaw;
		private string? _expectedResultsDescription;
		private string? _expectedResultsDescriptionRaw;
		/// <summary>
		/// Cached heading number; cleared whenever the order position changes and rebuilt lazily by
		/// the HeadingNumber getter.
		/// </summary>
		private string? _headingNumbers;
		private bool _isPrimary;
		private int _orderPosition;
		private int _testCaseID;
		private string? _parentHierarchyIDs;
		private string? _parentHierarchyOrderPositions;
		/// <summary>
		/// Dash-delimited list built by RecalculateVariantValueIDs, e.g. value IDs 3 and 7 give
		/// "-3-7-"; null when the variant has no values.
		/// </summary>
		private string? _testVariantValueIDs;
		/// <summary>
		/// Backing field for the shared Empty instance, created on first access.
		/// </summary>
		private static TestCaseVariant? _empty;
		/// <summary>
		/// Managed-steps state: a positive value means own managed sections, 0 means none
		/// (inheritance from the primary variant is possible), and -1, set by CopyReusableSteps,
		/// means not managed and not inherited.
		/// </summary>
		private int _managedTestSteps;
		private int _managedExpectedResults;
		/// <summary>
		/// Pending copied sections; while non-null, Store takes the transactional path and writes
		/// them; an empty array still forces that path.
		/// </summary>
		private ReusableTestStepSection[]? _copiedReusableSections;
		/// <summary>
		/// Pending images from a reusable-step copy; committed after a successful transactional
		/// Store, disposed on failure or when a row is loaded.
		/// </summary>
		private ReusableTestStepImages? _copiedReusableImages;
		#endregion Fields

		#region AttributeStyle

		/// <summary>
		/// Variants define no default attribute style for children: the getter returns null and the
		/// setter ignores the value.
		/// </summary>
		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			get => null;
			set { }
		}

		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get => null;
			set { }
		}

		/// <summary>
		/// The element's effective default style comes from the project's settings for test case
		/// variants.
		/// </summary>
		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
			=> Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCaseVariants);

		AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

		/// <summary>
		/// Nothing to store, because no child default is kept on a variant.
		/// </summary>
		void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
		{
		}

		int IAttributeAware.ID => ID;

		string IAttributeAware.Type => TableName;

		AttributeCollection IAttributeAware.Attributes
			=> Project.AttributeManager.GetAttributesForObject(this);

		AttributeCollection IAttributeAware.PromotedAttributes
			=> Project.AttributeManager.GetPromotedAttributesForObject(this);

		AttributeCollection IAttributeAware.PromotedAttributesDeep
			=> Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
			=> Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

		/// <summary>
		/// Attribute inheritance goes up to the owning test case and down to the quick rows.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware => TestCase;

		IAttributeAware[] IAttributeAware.ChildAttributeAwares => QuickRows.Cast<IAttributeAware>().ToArray();

		/// <summary>
		/// Change-log entries are keyed by this object's ID and table name.
		/// </summary>
		int IChangeLogProvider.TableID => ID;

		string IChangeLogProvider.TableName => TableName;

		Project IChangeLogProvider.Project => Project;

		Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
			=> Project.AttributeManager.GetAttribute((IAttributeAware)this, field);

		public Attribute GetAttribute(string attributeName, AttributeStyleField field)
			=> Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, field);

		public Attribute GetAttribute(string attributeName, bool inheritedToo)
			=> Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, inheritedToo);

		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}
		#endregion

		#region Attributes
		// ReSharper disable once MemberHidesStaticFromOuterClass
		public static TestCaseVariant Empty => _empty ?? (_empty = new TestCaseVariant());

		/// <summary>
		/// Fetched from the test case manager on every access; nothing is cached on this object.
		/// </summary>
		public TestCaseQuickRowCollection QuickRows
			=> Project.TestCaseManager.GetTestCaseQuickRows(this);

		public TestVariantValueCollection TestVariantValues
			=> Project.TestVariantManager.GetTestVariantValues(this);

		public int[] TestVariantValueIDs
			=> Project.TestVariantManager.GetTestVariantValueIDs(this);

		public TestCaseVariantValueCollection TestCaseVariantValues
			=> Project.TestCaseManager.GetTestCaseVariantValues(this);

		/// <summary>
		/// Changing the flag on a stored variant moves managed reusable content so that no variant
		/// loses text it inherited.
		/// </summary>
		public bool IsPrimary
		{
			get => _isPrimary;
			set
			{
				// Only a real change on an already stored object (ID > 0) has side effects; new
				// objects just take the value.
				if (value != _isPrimary && ID > 0)
				{
					// Both calls must run before the flag flips. PreserveManagedInheritance acts
					// only while IsPrimary is true, and HasManaged* can report inheritance only
					// while IsPrimary is false. A losing primary hands copies to inheriting
					// siblings; a new primary turns its inherited content into its own.
					if (_isPrimary)
						PreserveManagedInheritance();
					else
						MaterializeManagedInheritance();
				}
				_isPrimary = value;
			}
		}


		public override string TableName => "TestCaseVariants";

		public override string ShortTableName => "TCV";

		public override string UserReadableObjectType => Resources.SR_TestCaseVariant_UserReadableObjectType_TestCaseVariant;

		public TestCase TestCase
		{
			get => Project.TestCaseManager.GetTestCaseByID(_testCaseID);

			// A null or Empty test case is stored as ID 0; the getter looks the test case up by
			// this ID on every call.
			set => _testCaseID = IsNullOrEmpty(value) ? 0 : value?.ID ?? 0;
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath =>
			@"TestCase";

		/// <summary>
		/// The getter expands image folder placeholders; the setter writes only the HTML field and
		/// leaves the raw field untouched.
		/// </summary>
		public string TestStepsDescription
		{
			get => GetTestStepsDescription(ImageExpandMode.Expand);

			set => _testStepsDescription = value;
		}

		/// <summary>
		/// Outside Markdown mode this returns the HTML text. In Markdown mode it returns the raw
		/// source, falling back to HTML when the raw text is empty.
		/// </summary>
		public string TestStepsDescriptionRaw
		{
			get
			{
				if (Project.Settings.TextEditorMode != Projects.Settings.TextEditorMode.Markdown)
					return TestStepsDescription;

				var raw = GetTestStepsDescriptionRaw(ImageExpandMode.Expand);
				return !string.IsNullOrEmpty(raw) ? raw : TestStepsDescription;
			}

			// Keeps both fields in step: in Markdown mode the HTML is converted from the Markdown
			// value, otherwise the same value is stored twice.
			set
			{
				_testStepsDescriptionRaw = value;
				_testStepsDescription = Project.Settings.TextEditorMode ==
				                        Projects.Settings.TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
			}
		}

		/// <summary>
		/// Prerequisites and expected results below follow the same HTML/Raw pattern as the test
		/// steps.
		/// </summary>
		public string PrerequisitesDescription
		{
			get => GetPrerequisitesDescription(ImageExpandMode.Expand);

			set => _prerequisitesDescription = value;
		}

		public string PrerequisitesDescriptionRaw
		{
			get
			{
				if (Project.Settings.TextEditorMode != Projects.Settings.TextEditorMode.Markdown)
					return PrerequisitesDescription;

				var raw = GetPrerequisitesDescriptionRaw(ImageExpandMode.Expand);
				return !string.IsNullOrEmpty(raw) ? raw : PrerequisitesDescription;
			}

			set
			{
				_prerequisitesDescriptionRaw = value;
				_prerequisitesDescription = Project.Settings.TextEditorMode ==
				                            Projects.Settings.TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
			}
		}

		public string ExpectedResultsDescription
		{
			get => GetExpectedResultsDescription(ImageExpandMode.Expand);

			set => _expectedResultsDescription = value;
		}

		public string ExpectedResultsDescriptionRaw
		{
			get
			{
				if (Project.Settings.TextEditorMode != Projects.Settings.TextEditorMode.Markdown)
					return ExpectedResultsDescription;

				var raw = GetExpectedResultsDescriptionRaw(ImageExpandMode.Expand);
				return !string.IsNullOrEmpty(raw) ? raw : ExpectedResultsDescription;
			}

			set
			{
				_expectedResultsDescriptionRaw = value;
				_expectedResultsDescription = Project.Settings.TextEditorMode ==
				                              Projects.Settings.TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
			}
		}

		/// <summary>
		/// Returns the stored delimited string as last loaded or computed; it changes only through
		/// Load, CopyFrom or RecalculateVariantValueIDs.
		/// </summary>
		public string RawTestVariantValueIDs => _testVariantValueIDs;

		/// <summary>
		/// The Effective* properties expand image paths, while the underlying GetEffective* methods
		/// default to DontExpand.
		/// </summary>
		public string EffectiveTestStepsDescription
			=> GetEffectiveTestStepsDescription(ImageExpandMode.Expand);

		public string EffectiveTestStepsDescriptionRaw
			=> GetEffectiveTestStepsDescriptionRaw(ImageExpandMode.Expand);

		public string EffectivePrerequisitesDescription
			=> GetEffectivePrerequisitesDescription(ImageExpandMode.Expand);

		public string EffectivePrerequisitesDescriptionRaw
			=> GetEffectivePrerequisitesDescriptionRaw(ImageExpandMode.Expand);

		public string EffectiveExpectedResultsDescription
			=> GetEffectiveExpectedResultsDescription(ImageExpandMode.Expand);

		public string EffectiveExpectedResultsDescriptionRaw
			=> GetEffectiveExpectedResultsDescriptionRaw(ImageExpandMode.Expand);

		/// <summary>
		/// These checks look at the stored HTML field only, without fallback to the primary
		/// variant; the IsEffective* checks below test the inherited text.
		/// </summary>
		public bool IsTestStepsDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(_testStepsDescription);

		public bool IsPrerequisitesDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(_prerequisitesDescription);

		public bool IsExpectedResultsDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(_expectedResultsDescription);

		public bool IsEffectiveTestStepsDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(EffectiveTestStepsDescription);

		public bool IsEffectivePrerequisitesDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(EffectivePrerequisitesDescription);

		public bool IsEffectiveExpectedResultsDescriptionEmpty
			=> SybeNixHtmlHelper.IsHtmlEmpty(EffectiveExpectedResultsDescription);

		public string TitleLong => getTitle(@", ", longFormat: true);

		/// <summary>
		/// Rebuilds the delimited ID string from the current variant values, enclosing every ID in
		/// dashes: [3, 7] becomes "-3-7-", and no IDs gives null. The Empty-object check leaves
		/// such instances unchanged.
		/// </summary>
		public void RecalculateVariantValueIDs()
		{
			if (!IsEmpty)
			{
				var rowIDs = TestVariantValueIDs;
				if (rowIDs.Length > 0)
				{
					var sb = new StringBuilder();
					sb.Append('-');
					foreach (var rowID in rowIDs)
					{
						sb.Append(rowID);
						sb.Append('-');
					}

					_testVariantValueIDs = sb.ToString();
				}
				else
					_testVariantValueIDs = null;
			}
		}

		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);
			// Adds the primary flag to the generic property grid after the base entries.
			grid[Resources.SR_AddToPropertyGrid_IsPrimary] = _isPrimary;
		}
		#endregion Attributes

		#region Title

		public string GetTitleWithOptions(string separator, bool longFormat)
			=> getTitle(separator, longFormat);

		/// <summary>
		/// Builds the title from the variant values, ordered by their test variants with
		/// CompareIntelligent. The long format prefixes each value with its variant name, so
		/// variant "OS" with value "Linux" yields "OS: Linux"; the short format yields "Linux".
		/// </summary>
		private string getTitle(string separator, bool longFormat)
		{
			var variantValues = TestVariantValues;
			variantValues.Sort((x, y) => TestCaseVariantController.CompareIntelligent(x.TestVariant,
				y.TestVariant));
			var title = string.Empty;
			foreach (var vv in variantValues)
			{
				// The separator goes only between entries, never before the first one.
				if (!string.IsNullOrEmpty(title))
					title += separator;
				if (longFormat)
					title += ((vv.TestVariant?.Name ?? string.Empty) + @": " + vv.Name).Trim(':');
				else
					title += vv.Name;
			}

			return title;
		}
		#endregion Title

		#region IComparable<TestCaseVariant> Members

		public int CompareTo(object? obj) => CompareTo(obj as TestCaseVariant);

		/// <summary>
		/// Orders variants by order position. On a tie the primary variant comes first, because the
		/// comparison of the flags is negated (true sorts before false), and after that the lower
		/// ID comes first.
		/// </summary>
		public int CompareTo(TestCaseVariant? other)
		{
			var result = _orderPosition.CompareTo(other._orderPosition);
			if (result == 0)
			{
				var isPrimsResult = -_isPrimary.CompareTo(other._isPrimary);
				if (isPrimsResult != 0)
					return isPrimsResult;
				return _id.CompareTo(other._id);
			}

			return result;
		}
		#endregion IComparable<TestCaseVariant> Members

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID => ID;

		string IHierarchy.HierarchyItemTypeName => ShortTableName;

		/// <summary>
		/// The hierarchy parent is the owning test case, referenced by its stored ID.
		/// </summary>
		int IHierarchy.ParentHierarchyItemID => _testCaseID;

		IHierarchy[] IHierarchy.ChildHierarchyItems =>
			Array.ConvertAll(QuickRows.ToArray(), delegate(TestCaseQuickRow x) { return (IHierarchy)x; });

		IHierarchy IHierarchy.ParentHierarchyItem => TestCase;

		string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

		bool IHierarchy.DoParticipateInResultCumulation => true;

		/// <summary>
		/// Computes the ID path through HierarchyHelper, updates the field, and writes only that
		/// one column with a parameterized UPDATE. The DataCacheInformation marks TestCaseVariants
		/// cache data as affected.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			var newParentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = newParentHierarchyIDs;
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [TestCaseVariants] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@IDs", newParentHierarchyIDs),
					((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter(@"@ID", ID)
				  ),
				new DataCacheInformation("TestCaseVariants")
			);
		}

		/// <summary>
		/// A variant cannot be moved to another parent through the hierarchy interface; this always
		/// throws.
		/// </summary>
		public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
			=> throw new NotApplicableException();

		HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestCaseLibrary;
		#endregion IHierarchy Members

		#region IOrderPosition Members

		/// <summary>
		/// Routes through the explicit interface implementation so that public writes also clear
		/// the cached order data.
		/// </summary>
		public int OrderPosition
		{
			get => ((IOrderPosition)this).OrderPosition;
			set => ((IOrderPosition)this).OrderPosition = value;
		}

		int IOrderPosition.OrderPosition
		{
			get => _orderPosition;

			// A new position invalidates the cached parent order positions and heading number; the
			// heading number is recomputed on next read.
			set
			{
				_orderPosition = value;
				_parentHierarchyOrderPositions = null;
				_headingNumbers = null;
			}
		}

		/// <summary>
		/// Writes only the OrderPosition column, then asks the helper to recalculate child
		/// hierarchy order positions.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestCaseVariants]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new DataCacheInformation("TestCaseVariants"));
			((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(storeInformation
				.AsynchronousMode);
		}

		/// <summary>
		/// Siblings are all variants of the same test case, this one included.
		/// </summary>
		public IOrderPositionExtended[] SiblingOrderPositionItems =>
			Array.ConvertAll(TestCase.Variants.ToArray(),
				delegate(TestCaseVariant x) { return (IOrderPositionExtended)x; });

		string? IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get => _parentHierarchyOrderPositions;
			set => _parentHierarchyOrderPositions = value;
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
			=> OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);

		string IOrderPositionExtended.HeadingNumber
		{
			get
			{
				// Recomputed lazily when empty, so clearing it in the order-position setter is
				// enough to refresh it.
				if (string.IsNullOrEmpty(_headingNumbers))
					_headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
				return _headingNumbers;
			}

			set => _headingNumbers = value;
		}

		public string HeadingNumber => ((IOrderPositionExtended)this).HeadingNumber;

		/// <summary>
		/// Zero-based position of this variant, matched by ID, among its test case's variants.
		/// Without a parent an empty collection is searched, and a missing match yields -1.
		/// </summary>
		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				var parent = TestCase;
				var children = IsNullOrEmpty(parent)
					? new TestCaseVariantCollection()
					: parent.Variants;
				var number = 0;
				foreach (var child in children)
				{
					if (child.ID == ID)
						return number;
					number++;
				}

				return -1;
			}
		}

		/// <summary>
		/// These order-position operations all delegate to OrderPositionHelper with this variant as
		/// the item.
		/// </summary>
		void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(
			AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(
			AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode,
			Action successfullyFinished)
		{
			OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode,
				successfullyFinished);
		}

		void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(
			AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this,
				asynchronousMode);
		}


		int IOrderPositionExtended.OrderPositionExtendedItemID => ID;

		string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ShortTableName;

		string IOrderPositionExtended.OrderPositionExtendedItemTableName => TableName;
		#endregion IOrderPosition Members

		#region ITestCaseVariantInformation

		public string? Type { get; private set; }
		Project IOrderPositionExtended.Project => Project;

		public TagCollection Tags { get; private set; }

		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => TestCase;
		/// <summary>
		/// Variants are leaves in the order-position tree; quick rows are not treated as
		/// order-position children.
		/// </summary>
		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => Array.Empty<IOrderPositionExtended>();


		// ITestCaseVariantInformation
		string ITestCaseVariantInformation.TitleLong => getTitle(@", ", longFormat: true);
		/// <summary>
		/// The short title lists value names only; the long one adds variant names.
		/// </summary>
		string ITestCaseVariantInformation.TitleShort => getTitle(@", ", longFormat: false);

		#endregion

		#region ITitle Members

		/// <summary>
		/// The title is always derived from the variant values; setting it throws.
		/// </summary>
		public string Title
		{
			get => getTitle(@", ", longFormat: false);

			set => throw new NotApplicableException();
		}

		public string TitleIntelligent => Title;
		#endregion ITitle Members

		#region IVisualPathProvider Members

		/// <summary>
		/// Parent path, separator and title, trimmed. Test case path "Lib &gt; TC1" and title
		/// "Windows" give "Lib &gt; TC1 &gt; Windows"; without a test case only the title remains.
		/// </summary>
		public string FullVisualPath
			=> $@"{TestCase?.FullVisualPath ?? string.Empty} {(TestCase == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();

		public string FullVisualParentPath => TestCase?.FullVisualPath ?? string.Empty;

		public string NumberedFullVisualPath
			=> $@"{TestCase?.NumberedFullVisualPath ?? string.Empty} {(TestCase == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {TitleIntelligent}".Trim();
		#endregion IVisualPathProvider Members

		#region DBObjectBase Members

		///<summary>
		///     Reloads the current object from storage. Everything otherwise unsaved will be lost.
		///</summary>
		public override void Reload()
		{
			// Empty objects have no row to reload; if no row is found, the current state is kept.
			if (IsEmpty)
				return;
			DataAccessProtector.Protect(Project, delegate
			{
				var row = Project.TestCaseManager.GetTestCaseVariantByIDCore(ID);
				if (row != null)
					Load(row);
			});
		}

		/// <summary>
		/// Base fields load first. LoadReusableSteps also drops any pending copied sections and
		/// images, so a reload discards an unfinished copy.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);
			LoadReusableSteps(row);
			LoadDataBinding(row);
			DBHelper.ReadField(out _testCaseID, row["TestCaseID"]);
			DBHelper.ReadField(out _testStepsDescription, row["TestStepsDescription"]);
			DBHelper.ReadField(out _testStepsDescriptionRaw, row["TestStepsDescriptionRaw"]);
			DBHelper.ReadField(out _prerequisitesDescription, row["PrerequisitesDescription"]);
			DBHelper.ReadField(out _prerequisitesDescriptionRaw, row["PrerequisitesDescriptionRaw"]);
			DBHelper.ReadField(out _expectedResultsDescription, row["ExpectedResultsDescription"]);
			DBHelper.ReadField(out _expectedResultsDescriptionRaw, row["ExpectedResultsDescriptionRaw"]);
			DBHelper.ReadField(out _testVariantValueIDs, row["VariantValueIDs"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _isPrimary, row["IsPrimary"]);
			// IOrderPosition.OrderPosition:
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			// cached subsets
			DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
		}

		/// <summary>
		/// Mirrors Load column by column; the delimited and cached string columns are written with
		/// ConvertEmptyStringToDBNull.
		/// </summary>
		protected internal override void Store(DataRow row,
			DBObjectStoreOptions? storeOptions = null)
		{
			base.Store(row, storeOptions);
			StoreReusableSteps(row);
			StoreDataBinding(row);
			row["TestCaseID"] = DBHelper.WriteField(_testCaseID);
			row["TestStepsDescription"] = DBHelper.WriteField(_testStepsDescription);
			row["TestStepsDescriptionRaw"] = DBHelper.WriteField(_testStepsDescriptionRaw);
			row["PrerequisitesDescription"] = DBHelper.WriteField(_prerequisitesDescription);
			row["PrerequisitesDescriptionRaw"] = DBHelper.WriteField(_prerequisitesDescriptionRaw);
			row["ExpectedResultsDescription"] = DBHelper.WriteField(_expectedResultsDescription);
			row["ExpectedResultsDescriptionRaw"] = DBHelper.WriteField(_expectedResultsDescriptionRaw);
			row["VariantValueIDs"] = DBHelper.WriteField(_testVariantValueIDs, NullBehaviour.ConvertEmptyStringToDBNull);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
			row["IsPrimary"] = DBHelper.WriteField(_isPrimary);
			// IOrderPosition.OrderPosition:
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions, NullBehaviour.ConvertEmptyStringToDBNull);
			// cached subsets
			row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers, NullBehaviour.ConvertEmptyStringToDBNull);
		}

		/// <summary>
		/// Persists the variant. Validation runs first; then, under a change-log guard, the row is
		/// written either transactionally together with pending reusable sections or through the
		/// plain updater. The base store follows, and the version scope is completed only after
		/// everything has succeeded.
		/// </summary>
		public override void Store(DBObjectStoreOptions? storeOptions = null)
		{
			// The version scope is completed only at the end of the success path; on any exception
			// it is disposed without completion.
			using var versionScope = TestCaseVersionService.Track(TestCase);

			try
			{
				// Runs before anything is written, so invalid reusable-step content stops the
				// store with the database untouched.
				ValidateReusableStepWrite();
				// On a failed write the guard is cancelled so that no change-log entry is
				// recorded; the exception is then rethrown.
				using (var guard = new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
				{
					try
					{
						// The delimited value IDs are refreshed so the written row matches the
						// current variant values.
						RecalculateVariantValueIDs();
						// Pending sections are written in one transaction with both tables locked.
						// StoreVariant writes the row through the Store(row) callback and returns
						// the ID (new for an insert). Sections are then keyed by that ID before
						// the commit.
						if (_copiedReusableSections != null)
						{
							using (var transaction = new ReleaseReviewTransaction(Project))
							{
								transaction.TryLockVistaTable("TestCaseVariants");
								transaction.TryLockVistaTable("ReusableTestStepSections");
								ReusableTestStepService.ValidateCopiedSections(transaction,
									_copiedReusableSections);
								_id = ReusableTestStepService.StoreVariant(transaction,
									"TestCaseVariants", ID,
									row => Store(row));
								ReusableTestStepService.WriteSections(transaction,
									"TestCaseVariantID", ID, _copiedReusableSections);
								transaction.Commit();
							}
							// Images are committed only after the transaction has committed. The
							// pending state is then cleared and the whole data cache is
							// invalidated.
							FinishCopiedReusableImages(true);
							_copiedReusableSections = null;
							Project.DataQuerier.CacheManager.InvalidateData();
						}
						else
						{
							// Plain path: opens the row by ID, or adds a new one, fills it with
							// Store(row), and Update writes it back and sets _id.
							using (var adu =
							       Project.DataQuerier.CreateUpdater())
							{
								adu.Open(new DataCacheInformation("TestCaseVariants"),
									$@"SELECT * FROM [TestCaseVariants] WHERE [ID]={ID}");
								Store(adu.CheckGetOrAddNewRow());
								adu.Update(ref _id, "TestCaseVariants");
							}
						}
					}
					catch
					{
						guard.Cancel();
						throw;
					}
				}

				base.Store(storeOptions);
				versionScope?.Complete();
			}
			catch (Exception ex)
			{
				// Any failure discards pending copied images. If that cleanup also throws, both
				// exceptions are combined in an AggregateException; otherwise the original
				// exception is rethrown unchanged.
				try
				{
					FinishCopiedReusableImages(false);
				}
				catch (Exception cleanupException)
				{
					throw new AggregateException(
						"Reusable step storage and image cleanup failed.",
						ex, cleanupException);
				}
				throw;
			}
		}

		///<summary>
		///     Deletes the current object from storage.
		///</summary>
		public override void Delete()
		{
			// Deletion order: siblings inheriting managed steps get their own copies and this
			// variant's sections are removed, then its variant values, quick rows and test plan
			// references go, and finally the row itself under a change-log guard.
			using var versionScope = TestCaseVersionService.Track(TestCase);
			ReusableTestStepsDelete();

			Project.DataQuerier.ExecuteNonQuery(
				$@"DELETE FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]={ID}",
				new DataCacheInformation("TestCaseVariantValues"));
			QuickRows?.ForEach(delegate(TestCaseQuickRow q) { q.Delete(); });
			OwningManager.Project.TestCaseManager.NullifyElementOrChildrenTestPlanReferences(this);
			using (new ChangeLogItemGuard(this, ChangeLogOperationType.Delete))
			{
				Project.DataQuerier.ExecuteNonQuery(
					$@"DELETE FROM [TestCaseVariants] WHERE [ID]={ID}",
					new DataCacheInformation("TestCaseVariants"));
				base.Delete();
				versionScope?.Complete();
			}
		}
		#endregion DBObjectBase Members

		#region ICopyableFrom<DBObjectBase> Members

		/// <summary>
		/// The description texts are run through ExpandAttributes against the source's test case,
		/// using the given materialization mode, so that inherited attributes can be copied instead
		/// of referenced.
		/// </summary>
		public override void CopyFrom(DBObjectBase source,
			AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			var copyFrom = (TestCaseVariant)source;
			DataTextMaterialized = copyFrom.DataTextMaterialized;
			// A JSON round trip gives the copy its own snapshot object instead of sharing the
			// source's.
			DataBinding = Newtonsoft.Json.JsonConvert.DeserializeObject<TestDataBindingSnapshot>(
				Newtonsoft.Json.JsonConvert.SerializeObject(copyFrom.DataBinding));
			// special: expand all attributes if they are 'inherited' (copy instead of reference them)
			var cont = copyFrom.TestCase;
			_testStepsDescription = AttributeRenderer.ExpandAttributes(
				copyFrom._testStepsDescription, cont, attributeMaterialization);
			_testStepsDescriptionRaw = AttributeRenderer.ExpandAttributes(
				copyFrom._testStepsDescriptionRaw, cont, attributeMaterialization);
			_prerequisitesDescription = AttributeRenderer.ExpandAttributes(
				copyFrom._prerequisitesDescription, cont, attributeMaterialization);
			_prerequisitesDescriptionRaw = AttributeRenderer.ExpandAttributes(
				copyFrom._prerequisitesDescriptionRaw, cont, attributeMaterialization);
			_expectedResultsDescription = AttributeRenderer.ExpandAttributes(
				copyFrom._expectedResultsDescription, cont, attributeMaterialization);
			_expectedResultsDescriptionRaw = AttributeRenderer.ExpandAttributes(
				copyFrom._expectedResultsDescriptionRaw, cont, attributeMaterialization);
			_testVariantValueIDs = copyFrom._testVariantValueIDs;
			_parentHierarchyIDs = copyFrom._parentHierarchyIDs;
			_isPrimary = copyFrom._isPrimary;
			_orderPosition = copyFrom._orderPosition;
			_parentHierarchyOrderPositions = copyFrom._parentHierarchyOrderPositions;
			_headingNumbers = copyFrom._headingNumbers;
			// Runs after the texts are copied, because any managed steps or expected results
			// overwrite them with materialized content.
			CopyReusableSteps(copyFrom, attributeMaterialization);

			// When either part is managed, the step and expected texts come from
			// ReusableTestStepService.CreateCopy, whose images travel in the pending image set, so
			// only unmanaged texts get their inline images copied here.
			if (!HasManagedTestSteps && !HasManagedExpectedResults)
				_testStepsDescription = InlineImageCopyController.CopyInlineImages(source, this,
					_testStepsDescription, InlineImageCopyController.RenameKind.Auto);
			_prerequisitesDescription = InlineImageCopyController.CopyInlineImages(source, this,
				_prerequisitesDescription, InlineImageCopyController.RenameKind.Auto);
			if (!HasManagedTestSteps && !HasManagedExpectedResults)
				_expectedResultsDescription = InlineImageCopyController.CopyInlineImages(source, this,
					_expectedResultsDescription, InlineImageCopyController.RenameKind.Auto);
			// Runs last so that the rebase sees the final copied texts.
			RebaseDataBinding();
		}
		#endregion ICopyableFrom<DBObjectBase> Members

		#region Reusable steps

		public bool HasOwnManagedTestSteps => _managedTestSteps > 0;
		public bool HasOwnManagedExpectedResults => _managedExpectedResults > 0;

		/// <summary>
		/// True when the variant has its own managed steps, or when it inherits them. Inheriting
		/// requires a counter of exactly 0 (not -1), a non-primary variant, empty own HTML, and a
		/// primary variant with its own managed steps. For example, counter 0 with empty HTML and a
		/// primary counter of 2 gives true.
		/// </summary>
		public bool HasManagedTestSteps =>
			HasOwnManagedTestSteps || _managedTestSteps == 0 && !IsPrimary &&
			SybeNixHtmlHelper.IsHtmlEmpty(_testStepsDescription) &&
			(TestCase?.PrimaryVariant?.HasOwnManagedTestSteps ?? false);

		public bool HasManagedExpectedResults =>
			HasOwnManagedExpectedResults || _managedExpectedResults == 0 && !IsPrimary &&
			SybeNixHtmlHelper.IsHtmlEmpty(_expectedResultsDescription) &&
			(TestCase?.PrimaryVariant?.HasOwnManagedExpectedResults ?? false);

		/// <summary>
		/// Any pending copy state is discarded because the loaded row replaces it. Tables without
		/// the managed columns give counters of 0.
		/// </summary>
		private void LoadReusableSteps(DataRow row)
		{
			FinishCopiedReusableImages(commit: false);
			_copiedReusableSections = null;
			_managedTestSteps = row.Table.Columns.Contains("ManagedTestSteps")
				? DBHelper.ReadFieldInteger(row["ManagedTestSteps"])
				: 0;
			_managedExpectedResults = row.Table.Columns.Contains("ManagedExpectedResults")
				? DBHelper.ReadFieldInteger(row["ManagedExpectedResults"])
				: 0;
		}

		/// <summary>
		/// Counters are written only if the row's table has these columns, matching the tolerance
		/// in LoadReusableSteps.
		/// </summary>
		private void StoreReusableSteps(DataRow row)
		{
			if (row.Table.Columns.Contains("ManagedTestSteps"))
				row["ManagedTestSteps"] = _managedTestSteps;
			if (row.Table.Columns.Contains("ManagedExpectedResults"))
				row["ManagedExpectedResults"] = _managedExpectedResults;
		}

		/// <summary>
		/// The service is told whether a pending section copy exists in addition to the current
		/// texts and counters.
		/// </summary>
		private void ValidateReusableStepWrite()
		{
			ReusableTestStepService.ValidateWrite(this, _testStepsDescription,
				_testStepsDescriptionRaw, _expectedResultsDescription,
				_expectedResultsDescriptionRaw, _managedTestSteps, _managedExpectedResults,
				_copiedReusableSections != null);
		}

		/// <summary>
		/// Inheriting siblings are given their own copies before this variant's sections are
		/// deleted.
		/// </summary>
		private void ReusableTestStepsDelete()
		{
			PreserveManagedInheritance();
			ReusableTestStepService.DeleteSections(Project, "TestCaseVariantID", ID);
		}

		/// <summary>
		/// Applies only to a stored primary variant with a test case. Each sibling that inherits
		/// managed content without having its own gets a materialized copy and is stored
		/// immediately, a full Store call per sibling.
		/// </summary>
		private void PreserveManagedInheritance()
		{
			if (ID <= 0 || !IsPrimary || TestCase == null) return;
			foreach (var variant in TestCase.Variants)
				if (variant.ID != ID && !variant.HasOwnManagedTestSteps &&
				    !variant.HasOwnManagedExpectedResults &&
				    (variant.HasManagedTestSteps || variant.HasManagedExpectedResults))
				{
					variant.MaterializeManagedInheritance();
					variant.Store();
				}
		}

		/// <summary>
		/// Copies from itself, so inherited managed content becomes this variant's own pending
		/// sections, leaving attributes as they are.
		/// </summary>
		private void MaterializeManagedInheritance()
		{
			if (HasManagedTestSteps || HasManagedExpectedResults)
				CopyReusableSteps(this, AttributeMaterialization.Leave);
		}

		/// <summary>
		/// Copies managed steps and expected results from the source. If the source has managed
		/// steps only, this gives _managedTestSteps = 1 and _managedExpectedResults = -1, with the
		/// texts replaced by the materialized content. If neither part is managed, the counters are
		/// copied, pending images are discarded, and an empty section list keeps Store on the
		/// transactional path.
		/// </summary>
		private void CopyReusableSteps(TestCaseVariant source,
			AttributeMaterialization materialization)
		{
			var copyStep = source.HasManagedTestSteps;
			var copyExpected = source.HasManagedExpectedResults;
			var materializedSteps = copyStep || copyExpected
				? ReusableTestStepService.CreateCopy(source, this, materialization)
				: default;
			_managedTestSteps = copyStep ? 1 : source._managedTestSteps;
			_managedExpectedResults = copyExpected ? 1 : source._managedExpectedResults;
			if (!copyStep && !copyExpected)
			{
				FinishCopiedReusableImages(commit: false);
				_copiedReusableSections = [];
			}
			else
			{
				// Any earlier pending image set is disposed before it is replaced.
				_copiedReusableImages?.Dispose();
				_copiedReusableImages = materializedSteps.images;
				_copiedReusableSections = materializedSteps.sections;
				_testStepsDescription = materializedSteps.content.StepsHtml;
				_testStepsDescriptionRaw = materializedSteps.content.StepsRaw;
				_expectedResultsDescription = materializedSteps.content.ExpectedHtml;
				_expectedResultsDescriptionRaw = materializedSteps.content.ExpectedRaw;
				// -1 marks the uncopied part as explicitly unmanaged, so it neither counts as own
				// nor inherits from the primary variant, since inheritance and fallbacks need
				// exactly 0.
				if (!copyStep)
					_managedTestSteps = -1;
				if (!copyExpected)
					_managedExpectedResults = -1;
			}
		}

		/// <summary>
		/// Commits only when asked, then always disposes and clears the pending images; with
		/// nothing pending it does nothing.
		/// </summary>
		private void FinishCopiedReusableImages(bool commit)
		{
			if (commit)
				_copiedReusableImages?.Commit();
			_copiedReusableImages?.Dispose();
			_copiedReusableImages = null;
		}
		#endregion Reusable steps

		#region Data binding

		internal TestDataBindingSnapshot? DataBinding { get; set; }
		internal bool DataTextMaterialized { get; set; }

		/// <summary>
		/// The materialized flag is false when the column is missing or DBNull. A missing or empty
		/// JSON payload leaves no binding.
		/// </summary>
		private void LoadDataBinding(DataRow row)
		{
			DataTextMaterialized = row.Table.Columns.Contains("DataTextMaterialized") &&
			                       row["DataTextMaterialized"] is not DBNull &&
			                       Convert.ToBoolean(row["DataTextMaterialized"]);
			var payload = row.Table.Columns.Contains("DataBindingPayload")
				? row["DataBindingPayload"] as string
				: null;
			DataBinding = string.IsNullOrEmpty(payload)
				? null
				: Newtonsoft.Json.JsonConvert.DeserializeObject<TestDataBindingSnapshot>(payload);
		}

		/// <summary>
		/// Skipped entirely if the table has no payload column. Otherwise the flag, the set and row
		/// IDs and the JSON payload are written, with DBNull when there is no binding.
		/// </summary>
		private void StoreDataBinding(DataRow row)
		{
			if (!row.Table.Columns.Contains("DataBindingPayload"))
				return;
			row["DataTextMaterialized"] = DataTextMaterialized ? 1 : 0;
			row["DataBindingSetID"] = DataBinding != null
				? DataBinding.DataSetId.ToString("D")
				: DBNull.Value;
			row["DataBindingRowID"] = DataBinding != null ? DataBinding.RowId.ToString("D") : DBNull.Value;
			row["DataBindingPayload"] = DataBinding != null
				? Newtonsoft.Json.JsonConvert.SerializeObject(DataBinding)
				: DBNull.Value;
		}

		/// <summary>
		/// Rebases the binding on the current effective texts of the three fields, using unexpanded
		/// image paths and "" for null. If the rebase returns no binding, the raw texts stay
		/// unchanged; otherwise each raw text is replaced with CopiedRaw's result for that field.
		/// </summary>
		internal void RebaseDataBinding()
		{
			if (DataBinding == null)
				return;
			var previous = DataBinding;
			DataBinding = TestDataBindingCopy.Rebase(DataBinding,
			[
				new TestDataText
				{
					Field = "Prerequisites",
					Raw = GetEffectivePrerequisitesDescriptionRaw(ImageExpandMode.DontExpand) ?? "",
					Html = GetEffectivePrerequisitesDescription(ImageExpandMode.DontExpand) ?? ""
				},
				new TestDataText
				{
					Field = "Steps",
					Raw = GetEffectiveTestStepsDescriptionRaw(ImageExpandMode.DontExpand) ?? "",
					Html = GetEffectiveTestStepsDescription(ImageExpandMode.DontExpand) ?? ""
				},
				new TestDataText
				{
					Field = "Expected",
					Raw = GetEffectiveExpectedResultsDescriptionRaw(ImageExpandMode.DontExpand) ?? "",
					Html = GetEffectiveExpectedResultsDescription(ImageExpandMode.DontExpand) ?? ""
				}
			]);
			if (DataBinding == null)
				return;
			_prerequisitesDescriptionRaw = TestDataBindingCopy.CopiedRaw(previous, DataBinding,
				"Prerequisites",
				_prerequisitesDescriptionRaw);
			_testStepsDescriptionRaw = TestDataBindingCopy.CopiedRaw(previous, DataBinding, "Steps",
				_testStepsDescriptionRaw);
			_expectedResultsDescriptionRaw = TestDataBindingCopy.CopiedRaw(previous, DataBinding,
				"Expected",
				_expectedResultsDescriptionRaw);
		}

		/// <summary>
		/// Replaces bound test data values in each text with "[TEST_DATA]". A non-primary variant
		/// also uses the primary variant's values.
		/// </summary>
		public string[] RedactBoundTestData(params string[] texts)
		{
			var selectionValues = IsPrimary
				? null
				: TestCase?.PrimaryVariant?.DataBinding?.Values;
			// Blank values and values containing NUL are dropped, since NUL is the placeholder
			// used below. Each value is added again with CR/LF turned into spaces, duplicates are
			// removed, and the longest values come first so they are matched before their
			// substrings.
			var values = (DataBinding?.Values ?? Array.Empty<string>())
				.Concat(selectionValues ?? Array.Empty<string>())
				.Where(value => !string.IsNullOrWhiteSpace(value) && !value.Contains('\0'))
				.SelectMany(value => new[]
					{ value, value.Replace('\r', ' ').Replace('\n', ' ') })
				.Distinct(StringComparer.Ordinal)
				.OrderByDescending(value => value.Length).ToArray();
			// Without values the input array is returned as is. Matches first become NUL, so later
			// values cannot match inside redacted text. With "abc" and "ab", "xabcx" becomes
			// "x\0x" and then "x[TEST_DATA]x".
			return values.Length == 0
				? texts
				: texts.Select(text =>
				{
					foreach (var value in values)
						text = text.Replace(value, "\0", StringComparison.Ordinal);
					return text.Replace("\0", "[TEST_DATA]", StringComparison.Ordinal);
				}).ToArray();
		}
		#endregion Data binding

		#region getter

		/// <summary>
		/// The plain getters return the stored text with image folder placeholders handled
		/// according to the mode; the HTML getters default to None.
		/// </summary>
		public string GetTestStepsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.None) =>
			this.ExpandImageFolderPathPlaceHolders(_testStepsDescription, expandImagePaths);

		public string GetTestStepsDescriptionRaw(ImageExpandMode expandImagePaths) =>
			this.ExpandImageFolderPathPlaceHolders(_testStepsDescriptionRaw, expandImagePaths);

		public string GetPrerequisitesDescription(ImageExpandMode expandImagePaths = ImageExpandMode.None) =>
			this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescription, expandImagePaths);

		public string GetPrerequisitesDescriptionRaw(ImageExpandMode expandImagePaths) =>
			this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescriptionRaw, expandImagePaths);

		public string GetExpectedResultsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.None) =>
			this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescription, expandImagePaths);

		public string GetExpectedResultsDescriptionRaw(ImageExpandMode expandImagePaths) =>
			this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescriptionRaw, expandImagePaths);


		/// <summary>
		/// Empty gives null. A non-primary variant with counter 0 and empty HTML returns the
		/// primary variant's own steps, for example its "&lt;p&gt;Login&lt;/p&gt;". That is the
		/// primary's stored text, not its effective one, so there is no chain. Without a primary
		/// variant the own empty text is returned.
		/// </summary>
		public string GetEffectiveTestStepsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (_managedTestSteps == 0 && SybeNixHtmlHelper.IsHtmlEmpty(_testStepsDescription))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_testStepsDescription,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetTestStepsDescription(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_testStepsDescription, expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_testStepsDescription, expandImagePaths);
		}

		/// <summary>
		/// Same rule as the HTML version, but emptiness is checked on the raw text and the
		/// primary's raw text is returned.
		/// </summary>
		public string GetEffectiveTestStepsDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (_managedTestSteps == 0 &&
			    SybeNixHtmlHelper.IsHtmlEmpty(_testStepsDescriptionRaw))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_testStepsDescriptionRaw,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetTestStepsDescriptionRaw(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_testStepsDescriptionRaw,
					expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_testStepsDescriptionRaw,
				expandImagePaths);
		}

		/// <summary>
		/// Prerequisites are gated by DataTextMaterialized instead of a managed counter: once data
		/// text is materialized, empty prerequisites stay empty instead of inheriting.
		/// </summary>
		public string GetEffectivePrerequisitesDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (!DataTextMaterialized && SybeNixHtmlHelper.IsHtmlEmpty(_prerequisitesDescription))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescription,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetPrerequisitesDescription(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescription,
					expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescription, expandImagePaths);
		}

		/// <summary>
		/// Raw counterpart of the prerequisites fallback, with the same DataTextMaterialized gate.
		/// </summary>
		public string GetEffectivePrerequisitesDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (!DataTextMaterialized &&
			    SybeNixHtmlHelper.IsHtmlEmpty(_prerequisitesDescriptionRaw))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescriptionRaw,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetPrerequisitesDescriptionRaw(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescriptionRaw,
					expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_prerequisitesDescriptionRaw,
				expandImagePaths);
		}

		/// <summary>
		/// Expected results fall back to the primary variant only while _managedExpectedResults is
		/// exactly 0 and the own HTML is empty.
		/// </summary>
		public string GetEffectiveExpectedResultsDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (_managedExpectedResults == 0 &&
			    SybeNixHtmlHelper.IsHtmlEmpty(_expectedResultsDescription))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescription,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetExpectedResultsDescription(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescription,
					expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescription,
				expandImagePaths);
		}

		/// <summary>
		/// Raw counterpart: emptiness is tested on the raw expected results text, and the primary's
		/// raw text is returned.
		/// </summary>
		public string GetEffectiveExpectedResultsDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
		{
			if (ReferenceEquals(this, Empty))
				return null;
			if (_managedExpectedResults == 0 &&
			    SybeNixHtmlHelper.IsHtmlEmpty(_expectedResultsDescriptionRaw))
			{
				if (_isPrimary)
					return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescriptionRaw,
						expandImagePaths);
				var primeVar = TestCase.PrimaryVariant;
				if (!IsNullOrEmpty(primeVar))
					return primeVar.GetExpectedResultsDescriptionRaw(expandImagePaths);
				return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescriptionRaw,
					expandImagePaths);
			}

			return this.ExpandImageFolderPathPlaceHolders(_expectedResultsDescriptionRaw,
				expandImagePaths);
		}
		#endregion
	}
}
