/*
 * Holds a test case loaded from and stored to the TestCases table, with fields filled from a
 * DataRow in Load and written back to one in Store(DataRow). Related objects such as the test
 * unit, variants, quick style, attachments, attributes and tags are not kept in fields; each
 * access asks a project manager or helper again, using the stored IDs. Load, Store and Delete are
 * each wrapped in a pair of dependency checks, where the context returned by the "before" check is
 * passed to the matching "after" check. The hierarchy and order-position members place the test
 * case under its test unit and above its variants. Setting OrderPosition clears the cached parent
 * order positions and heading numbers, and HeadingNumber recomputes them on demand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Text;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;

using VelbeLio;

using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Settings.Profiles;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.Tags;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TreeSelection;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	/// <summary>
	///  Represents a test case.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, variant count = '{Variants.Count}', '{TitleIntelligent}'")]
	public class TestCase : DBObjectBase, IComparable<TestCase>, IComparable, IOrderPositionExtended, IAttachmentAware,
		IDescriptionAware, IAttributeAware, IHierarchy, IVisualPathProvider, IReportingResultContainerAware, ITaggable
	{
		#region Variables

		#region Variables from database
		/// <summary>
		///  Description of this test case.
		/// </summary>
		private string _description;
		/// <summary>
		///  Estimated duration in minutes.
		/// </summary>
		private int _estimatedDurationMinutes;
		/// <summary>
		///  The heading numbers for this test case.
		/// </summary>
		private string _headingNumbers;
		/// <summary>
		///  Determines whether this test case is a quick.
		/// </summary>
		private bool _isQuick;
		/// <summary>
		///  The indez of this test case within the test unit.
		/// </summary>
		private int _orderPosition;
		/// <summary>
		///  Contains the hierarchy IDs that are involved while building this object.
		/// </summary>
		private string _parentHierarchyIDs;
		/// <summary>
		///  Contains the hierarchy order positions information that are involved while building this object.
		/// </summary>
		private string _parentHierarchyOrderPositions;
		/// <summary>
		///  ID of the quick style to be used for generating quicks out of this test case.
		/// </summary>
		private int _quickStyleID;
		/// <summary>
		///  Contains the raw unparsed dependsUponTestCaseIDs column.
		/// </summary>
		private string _rawDependsUponTestCaseIDs;
		/// <summary>
		///  Indicates whether this test case is in or out or no review mode.
		/// </summary>
		private TestCaseReviewItemEditState _reviewItemEditState;
		/// <summary>
		///  Contains the most recent comment for this reviewed test case.
		/// </summary>
		private string _reviewMostRecentComment;
		/// <summary>
		///  ID of the review user group.
		/// </summary>
		private int _reviewUserGroupID;
		/// <summary>
		///  ID of the test unit this test case belongs to.
		/// </summary>
		private int _testUnitID;
		/// <summary>
		///  Title of the test case.
		/// </summary>
		private string _title;
		#endregion
		#endregion

		#region Properties
		#region Properties from database
		/// <summary>
		/// Each read asks the test case manager for the variants, because this class keeps no copy.
		/// HasVariants and HasMoreThanOneVariant therefore run a fresh lookup every time they are
		/// read.
		/// </summary>
		public TestCaseVariantCollection Variants
		{
			get
			{
				return Project.TestCaseManager.GetTestCaseVariants(this);
			}
		}

		/// <summary>
		/// Like Variants, but without the primary variant. HasVariantsExcludingPrimary reads its
		/// Count.
		/// </summary>
		public TestCaseVariantCollection VariantsExcludingPrimary
		{
			get
			{
				return Project.TestCaseManager.GetTestCaseVariantsExcludingPrimary(this);
			}
		}

		/// <summary>
		/// Gets the variant flagged as primary for this test case. If no such row yields a variant,
		/// it falls back to the variant with the lowest OrderPosition.
		/// </summary>
		public TestCaseVariant PrimaryVariant
		{
			get
			{
                const string sql = @"SELECT *
							FROM [TestCaseVariants]
							WHERE [IsPrimary]=$(true) 
							AND [TestCaseID]=@ID";
                // Both queries use the "TestCaseVariants" cache information, so they share caching
                // with other variant queries.
                IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ID));
                DataRow dataRow = Project.DataQuerier.ExecuteRow(sql, parameters, new DataCacheInformation("TestCaseVariants"));
                // The row is turned into an object by the test run manager, and IsNullOrEmpty on
                // the result decides whether the fallback query runs.
                TestCaseVariant variant = Project.TestRunManager.LoadObjectFromRow<TestCaseVariant>(dataRow);

                // if the query didn't return anything take the first variant we can find
                if (IsNullOrEmpty(variant))
                {
                    // Fallback: take the first variant by OrderPosition. For example, with
                    // variants at positions 2, 0 and 1, the one at 0 is returned.
                    const string sql1 = @"SELECT TOP 1 *
							FROM [TestCaseVariants]
							WHERE [TestCaseID]=@ID
							ORDER BY [OrderPosition]";
                    IAdoNetParameterCollection parameters1 = Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", ID));
                    DataRow dataRow1 = Project.DataQuerier.ExecuteRow(sql1, parameters1,
                                                                      new DataCacheInformation("TestCaseVariants"));
                    return Project.TestRunManager.LoadObjectFromRow<TestCaseVariant>(dataRow1);
                }
                return variant;
			}
		}
		#endregion

		#region Properties not from database
		/// <summary>
		///  Overridden.
		/// </summary>
		public override IPermittableObject ParentPermittableObject
		{
			// Permission checks for a test case continue at its test unit.
			get
			{
				return TestUnit;
			}
		}

		/// <summary>
		///  Overridden.
		/// </summary>
		public override string UserReadableObjectType
		{
			get
			{
				return Resources.SR_TestCase_UserReadableObjectType_TestCase;
			}
		}

		/// <summary>
		///  Overridden.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "TestCase";
			}
		}

		/// <summary>
		///  Overridden.
		/// </summary>
		public override string TableName
		{
			get
			{
				// This table name also serves as the type key for attachments, attributes, tags
				// and the order-position table name.
				return "TestCases";
			}
		}

		/// <summary>
		///  Overridden.
		/// </summary>
		public override string ShortTableName
		{
			get
			{
				// This short name is the item type name used by both the hierarchy and the
				// order-position code.
				return "TC";
			}
		}

		/// <summary>
		///  The usages this test case is part for.
		/// </summary>
		public PlannedTestCaseVariantCollection Usages
		{
			get
			{
                // Returns the planned test case variants that refer to this test case.
                return this.Project.TestRunManager.GetPlannedTestCaseVariantsByTestCase(this);
			}
		}

		/// <summary>
		///  The usages this test case is part for.
		/// </summary>
		public PlannedTestCaseResultItemCollection UsageResultItems
		{
			get
			{
                // Returns the planned result items that refer to this test case.
                return this.Project.TestRunManager.GetPlannedTestCaseResultItemsByTestCase(this);
			}
		}

		/// <summary>
		///  ID of this test case's test unit.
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

		/// <summary>
		///  Determines whether this test case is a quick.
		/// </summary>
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

		/// <summary>
		///  This test case's test unit.
		/// </summary>
		public TestUnit TestUnit
		{
			get
			{
				// The unit is looked up by ID on every read. The setter only records the ID, and a
				// null or empty unit stores 0.
				return Project.TestUnitManager.GetTestUnitByID(_testUnitID);
			}
			set
			{
				if (IsNullOrEmpty(value))
					_testUnitID = 0;
				else
					_testUnitID = value.ID;
			}
		}

		/// <summary>
		///  This usages estimated duration.
		/// </summary>
		public TimeSpan EstimatedDuration
		{
			get
			{
				// Duration is kept as whole minutes only.
				return TimeSpan.FromMinutes(_estimatedDurationMinutes);
			}
			set
			{
				// The cast drops the fraction. For example, 1 h 30 min 45 s has 90.75 total
				// minutes and is stored as 90.
				_estimatedDurationMinutes = (int)value.TotalMinutes;
			}
		}

		/// <summary>
		///  This test case's quick style.
		/// </summary>
		public QuickStyle QuickStyle
		{
			get
			{
				// Same pattern as TestUnit: the style is looked up by ID on every read, and a null
				// or empty style is stored as ID 0.
				return Project.QuickManager.GetQuickStyleByID(_quickStyleID);
			}
			set
			{
				if (IsNullOrEmpty(value))
					_quickStyleID = 0;
				else
					_quickStyleID = value.ID;
			}
		}

		/// <summary>
		///  Determines whether this test case has more than one variant,
		///  not only the primary one.
		/// </summary>
		public bool HasMoreThanOneVariant
		{
			get
			{
				// The count includes the primary variant, so a test case with only its primary
				// variant returns false.
				return (Variants.Count > 1);
			}
		}

		/// <summary>
		///  Determines whether this test case has variants.
		/// </summary>
		public bool HasVariants
		{
			get
			{
				return (Variants.Count > 0);
			}
		}

		/// <summary>
		///  Determines whether this test case has variants.
		/// </summary>
		public bool HasVariantsExcludingPrimary
		{
			get
			{
				return VariantsExcludingPrimary.Count > 0;
			}
		}
		#endregion

		#region Interface implementations
		#region IVisiualPathProvider
		/// <summary>
		///  All names of the test unit it belongs to.
		/// </summary>
		public string VisualParentPath
		{
			get
			{
				// Returns the test unit's own visual path; the title of this test case is not
				// included.
				return TestUnit.VisualPath;
			}
		}

		/// <summary>
		///  All names of the test unit it belongs to, concatenated with
		///  a backslash.
		/// </summary>
		public string VisualPath
		{
			get
			{
				// Joins the parent path, the separator with a space on each side, and the title.
				// For example, parent "Root", separator S and title "Login" give "Root S Login".
				StringBuilder ret = new StringBuilder(VisualParentPath);
				ret.AppendFormat(" {0} ", TestUnit.VisualPathSeparator);
				ret.Append(Title);
				return ret.ToString();
			}
		}
		#endregion

		#region IAttachmentAware
		void IAttachmentAware.DeleteAllAttachments()
		{
			// Delegates to the attachment manager, which works on the ID and Type members below.
			AttachmentManager.DeleteAllAttachments(this);
		}

		/// <summary>
		///  Attachments associated directly with this test case.
		/// </summary>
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
				// Returns the attachments this test case inherits, as worked out by the test plan
				// manager.
				return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);
			}
		}

		/// <summary>
		/// Together with Type, this identifies the owner of an attachment as the pair ("TestCases",
		/// ID).
		/// </summary>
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
		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}

		/// <summary>
		/// Explicit interface form. It gets the attribute for a style field on this object.
		/// </summary>
		Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, field);
		}

		public Attribute GetAttribute(string attributeName, AttributeStyleField field)
		{
			// Looks up an attribute by name and style field.
			return Project.AttributeManager.GetAttribute(this, attributeName, field);
		}

		public Attribute GetAttribute(string attributeName, bool inheritedToo)
		{
			// With inheritedToo, the manager may also search the attributes inherited through the
			// parent chain.
			return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
		}

		/// <summary>
		/// Attribute inheritance continues upward through the test unit.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get
			{
				return TestUnit;
			}
		}

		/// <summary>
		/// A test case has no child attribute owners; its variants are not returned here.
		/// </summary>
		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				return new IAttributeAware[] {};
			}
		}

		int IAttributeAware.AttributeStyleIDForNewAttributes
		{
			get
			{
				// Uses the project's default attribute style for test cases, or 0 when none is
				// set.
				AttributeStyle ret = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestCases;
				if (!IsNullOrEmpty(ret))
					return ret.ID;
				return 0;
			}
		}

        /// <summary>
        ///  Determines the promoted attributes of all our child objects,
        ///  recursive, with no early bail-out mechanism.
        ///  Internally used for our CheckStateInsideTestPlanSettings --
        ///  for this, we need to know the promoted attributes that are set somewhere inside.
        /// </summary>
        public AttributeCollection PromotedAttributesDeep { get; private set; }

		/// <summary>
		///  Cumulated (overriden, adapted, promoted...) attributes.
		/// </summary>
		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
		{
			get
			{
				// Combines overridden, adapted and promoted attributes, as worked out by the
				// attribute manager.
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

		AttributeCollection IAttributeAware.Attributes
		{
			get
			{
				// Returns the attributes attached directly to this object.
				return Project.AttributeManager.GetAttributesForObject(this);
			}
		}

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get
			{
				// Returns the promoted attributes as the attribute manager reports them.
				return Project.AttributeManager.GetPromotedAttributesForObject(this);
			}
		}
		#endregion
		#endregion

		#region IComparable implementation
		/// <summary>
		///  IComparable implementation.
		/// </summary>
		/// <param name="obj">Object to compare with.</param>
		/// <returns>Comparison flag.</returns>
		public int CompareTo(object obj)
		{
			// When sorting mixed lists, a test case compares greater than a test unit, so units
			// come first. Any other non-test-case object, including null, compares as equal (0).
			var testCase = obj as TestCase;
			if (testCase == null)
			{
                if (obj is TestUnit)
                    return 1;
                return 0;
            }
			else
				return CompareTo(testCase);
		}
		#endregion

		#region IComparable<TestCase> implementation
		/// <summary>
		///  IComparable implementation.
		/// </summary>
		/// <param name="other">Other test case.</param>
		/// <returns>Comparison flag.</returns>
		public int CompareTo(TestCase other)
		{
			// Sort keys are order position, then ID, then the title ignoring case. For example,
			// positions 3 and 5 give a negative result. Equal positions with IDs 10 and 7 give a
			// positive one. The title is only reached when both the position and the ID are equal.
			if (_orderPosition == other._orderPosition)
			{
				if (_id != other._id)
					return _id.CompareTo(other._id);
				return String.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
			}
			return _orderPosition.CompareTo(other._orderPosition);
		}
		#endregion

		#region IDescriptionAware
		/// <summary>
		///  Description of this test case.
		/// </summary>
		public string Description
		{
			get
			{
				// The getter expands the image folder placeholders while the setter stores the raw
				// text, so a value read back may differ from the one that was set.
				return GetDescription(true);
			}
			set
			{
				_description = value;
			}
		}

		/// <summary>
		///  Wie Description, aber im Plainformat - 
		///  das heißt ohne HTML-Code.
		/// </summary>
		public string PlainTextDescription
		{
			get
			{
				return GetPlainTextDescription(true);
			}
		}

		/// <summary>
		///  Wie Description, aber im Plainformat - 
		///  das heißt ohne HTML-Code.
		/// </summary>
		public string GetPlainTextDescription(bool expandImagePaths)
		{
			// Strips the HTML tags from the expanded Description and then cleans up the HTML
			// entities.
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

		public string EffectiveInheritedDescription
		{
			get
			{
				return GetEffectiveInheritedDescription(true);
			}
		}

		public string GetEffectiveInheritedDescription(bool expandImagePaths)
		{
			// The description this test case inherits, as worked out by the test plan manager.
			return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		public bool IsEffectiveInheritedDescriptionEmpty
		{
			get
			{
				// Tests the inherited description, not the stored one, for HTML emptiness.
				return SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware)this).EffectiveInheritedDescription);
			}
		}

		public string GetDescription(bool expandImagePaths)
		{
			// Passes the raw stored description and the flag to the base helper for placeholder
			// expansion.
			return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		public bool IsDescriptionEmpty
		{
			get
			{
				// Tests the raw stored text, before any placeholder expansion.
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

		int IHierarchy.ParentHierarchyItemID
		{
			get
			{
				// This is 0 when the test case has no test unit.
				return _testUnitID;
			}
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				// The hierarchy children are the variants, each cast to IHierarchy.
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

		public string ParentHierarchyIDs
		{
			get
			{
				return _parentHierarchyIDs;
			}
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// The field is updated first, and then only the ParentHierarchyIDs column is written.
			// This does not go through Store, so other pending field changes are not saved.
			string ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = ids;

			Project.DataQuerier.ExecuteNonQuery(
				"UPDATE [TestCases] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", ids),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCases"));
		}

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			// A null parent stores 0. Only the TestSuitID column is updated, and that column holds
			// the test unit ID.
			_testUnitID = (parent == null) ? 0 : parent.HierarchyItemID;

			Project.DataQuerier.ExecuteNonQuery(
				string.Format(@"UPDATE [TestCases]
					SET [TestSuitID]={0} 
					WHERE [ID]={1}", _testUnitID, ID),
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
		void VelbeLio.IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// Writes only the OrderPosition column, then recalculates the order positions of the
			// children (the variants). The child recalculation follows the write.
			Project.DataQuerier.ExecuteNonQuery(
				string.Format(@"UPDATE [TestCases]
					SET [OrderPosition]={0} 
					WHERE [ID]={1}", _orderPosition, ID),
				new DataCacheInformation("TestCases"));
			((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(asynchronousMode);
		}
		#endregion

        #region IOrderPositionExtended Members

        public int OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				// Changing the position makes the cached parent positions and heading numbers
				// stale. HeadingNumber rebuilds them lazily, and if Store runs before that
				// happens, both columns are written as DBNull.
				_orderPosition = value;

				// --- These must be recalculated!
				_parentHierarchyOrderPositions = null;
				_headingNumbers = null;
			}
		}

		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				// Siblings are ordered with all child test units first and then the test cases.
				// For example, with 3 child units and this as the second test case, the result is
				// 3 + 1 = 4. It returns -1 when there is no unit or this ID is not among the
				// unit's test cases.
				TestUnit tu = TestUnit;
				if (tu != null)
				{
					var tcs = tu.ChildTestCases;
					int tusCount = tu.ChildTestUnits.Count;
					int indexTc = 0;
					foreach (TestCase tc in tcs)
					{
						if (tc.ID == ID)
							return tusCount + indexTc;
						++indexTc;
					}
				}
				return -1;
			}
		}

		public IOrderPositionExtended[] SiblingOrderPositionItems
		{
			get
			{
				// Uses the same order as SiblingIndex, units then cases, so an index from one
				// matches a position in the other.
				var ret = new List<IOrderPositionExtended>();
				TestUnit tu = TestUnit;
				if (tu != null)
				{
					ret.AddRange(tu.ChildTestUnits.ToArray());
					ret.AddRange(tu.ChildTestCases.ToArray());
				}
				return ret.ToArray();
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

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			get
			{
				// Built by OrderPositionHelper from this item's own chain of order positions.
				return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
			}
		}

		///<summary>
		///  The heading numbers of myself.
		/// </summary>
		public string HeadingNumber
		{
			get
			{
				// A null or empty value counts as not computed. If the helper returns an empty
				// string, the recomputation runs again on each read.
				if (String.IsNullOrEmpty(_headingNumbers))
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

		void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
		{
			// This member and the three below delegate to OrderPositionHelper, passing this object
			// and the asynchronous mode.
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
                return this.ShortTableName;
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

		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			get
			{
                // The order-position children are the variants, each cast to
                // IOrderPositionExtended.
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
				// Reports use the plain title, not TitleIntelligent.
				return Title;
			}
		}

		string IReportingResultContainerAware.CumulatedResultName
		{
			get
			{
				// A test case supplies no cumulated result name.
				return null;
			}
		}
		#endregion

		#region ITaggable
		string ITaggable.Type
		{
			get { return TableName; }
		}

		TagCollection ITaggable.Tags
		{
			get
			{
				// Collects the tags through TagHelper, which uses Type (the table name) and the
				// object itself.
				return TagHelper.GetAllTags(this);
			}
		}
		#endregion

		#region Properties not from database
		/// <summary>
		///  Title of the test case.
		/// </summary>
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
		///  Title, maybe eventually with the test case ID and/or the 
		///  heading number.
		/// </summary>
		public string TitleIntelligent
		{
			get
			{
				// Picks one of four formats. With heading "1.2", ID 42 and title "Login": both
				// settings on give "1.2 - 42 - Login"; numbers only gives "1.2 - Login"; IDs only
				// gives "42 - Login"; neither gives "Login". Reading HeadingNumber may trigger a
				// recalculation.
				if (Project.Settings.ShowNumbersInTree)
				{
					if (Project.Settings.ShowTestCaseIDs)
						return String.Format("{0} - {1} - {2}", HeadingNumber, ID, Title);
					return String.Format("{0} - {1}", HeadingNumber, Title);
				}
				if (Project.Settings.ShowTestCaseIDs)
					return String.Format("{0} - {1}", ID, Title);
				return Title;
			}
		}

		/// <summary>
		///  All names of the test unit it belongs to, up to the root levels project,
		///  concatenated with a backslash.
		/// </summary>
		public string FullVisualPath
		{
			get
			{
				// The unit is read once into a local variable because each TestUnit access runs a
				// new lookup.
				TestUnit tu = TestUnit;
                if (tu == null)
				{
                    // With no unit, the project path is used instead. When the project is also
                    // null, both leading parts are empty and Trim leaves only the title.
                    Project p = Project;
					return String.Format("{0} {1} {2}",
                        p == null ? String.Empty : p.FullVisualPath,
                        p == null ? String.Empty : TestUnit.VisualPathSeparator,
					    Title).Trim();
				}
				return String.Format("{0} {1} {2}", tu.FullVisualPath, TestUnit.VisualPathSeparator, Title);
			}
		}

		/// <summary>
		///  All names of the test unit it belongs to, up to the 
		///  root levels project,  concatenated with a backslash,
		///  but no title symbol.
		/// </summary>
		public string FullVisualParentPath
		{
			get
			{
				// Falls back to the project's path when there is no unit, and to an empty string
				// when there is no project either.
				TestUnit tu = TestUnit;
				if (tu == null)
				{
                    Project p = Project;
					if (p != null)
						return p.FullVisualPath;
					return String.Empty;
				}
				return tu.FullVisualPath;
			}
		}

		/// <summary>
		///  All names of the test unit it belongs to, up to the root 
		///  levels project,  concatenated with a backslash,
		///  but no title symbol. Heading numbers included.
		/// </summary>
		public string NumberedFullVisualPath
		{
			get
			{
				// Same shape as FullVisualPath, but built from the numbered paths, so heading
				// numbers appear in the result.
				TestUnit tu = TestUnit;
				if (tu == null)
				{
                    Project p = Project;
					return String.Format("{0} {1} {2}",
                        p == null ? String.Empty : p.NumberedFullVisualPath,
                        p == null ? String.Empty : TestUnit.VisualPathSeparator,
					    Title).Trim();
				}
				return String.Format("{0} {1} {2}",
					tu.NumberedFullVisualPath, TestUnit.VisualPathSeparator, Title);
			}
		}

		/// <summary>
		///  ID of the quick style to be used for generating quicks out of this test case.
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

		public TestCaseReviewItemEditState ReviewItemEditState
		{
			get
			{
				return _reviewItemEditState;
			}
			set
			{
				_reviewItemEditState = value;
			}
		}

		public int ReviewUserGroupID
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

		public string ReviewMostRecentComment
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

		public bool DoesDependUponOtherTestCases
		{
			get
			{
				// Checks only the raw column text, not the parsed IDs that DependsUponTestCaseIDs
				// returns.
				return (!String.IsNullOrEmpty(_rawDependsUponTestCaseIDs));
			}
		}

		public int[] DependsUponTestCaseIDs
		{
			get
			{
				// An absent dependency list gives an empty array, never null.
				if (String.IsNullOrEmpty(_rawDependsUponTestCaseIDs))
					return new int[] {};
				// Splits on commas, skipping empty pieces, converts each piece with ToInt32 and
				// keeps only values above zero. For example, "5,,12" becomes {5, 12}.
				var ids = _rawDependsUponTestCaseIDs.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
				return ids.Select(s => s.ToInt32()).Where(i => i > 0).ToArray();
			}
			set
			{
				// A null or empty array clears the raw value, and Store then writes DBNull.
				if (value == null || (value.Length <= 0))
				{
					_rawDependsUponTestCaseIDs = null;
					return;
				}
				// Joins the IDs with the invariant culture so the format does not depend on the
				// locale. For example, {3, 17} becomes "3,17".
				_rawDependsUponTestCaseIDs = String.Join(",", value.Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray());
			}
		}

		public int TestRunID
		{
			get
			{
				// Always 0 for a test case.
				return 0;
			}
		}
		#endregion
		#endregion

		#region Overrides
		/// <summary>
		/// Overridden.
		/// </summary>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);

			// Adds the test unit ID under the TestSuitID resource key, after the base entries.
			grid[Resources.SR_AddToPropertyGrid_TestSuitID] = _testUnitID;
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void Load(DataRow row)
		{
			// The before-load check returns a context that is handed to the after-load check at
			// the end, so the two checks form a pair around the whole load.
			DependencyCheckContext ctx =
				Project.DependencyManager.CheckDependencies(
					new DependencyCheckInformation
					{
						Item = this, 
						CheckMode = DependencyCheckMode.BeforeLoad,
						OperationMode = DependencyOperationMode.FullObject,
					}, DependencyCheckContext.Empty);

			// The base fields are read before this type's columns.
			base.Load(row);

			// The TestSuitID column holds the ID of the test unit.
			DBHelper.ReadField(out _testUnitID, row["TestSuitID"]);
			DBHelper.ReadField(out _title, row["Title"]);
            DBHelper.ReadField(out _isQuick, row["IsQuick"]);
            DBHelper.ReadField(out _quickStyleID, row["QuickStyleID"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _estimatedDurationMinutes, row["EstimatedDurationMinutes"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
			DBHelper.ReadField(out _rawDependsUponTestCaseIDs, row["DependsUponTestCaseIDs"]);

			// The review state is read as a plain integer, which matches the int cast that Store
			// writes.
			DBHelper.ReadField(out _reviewItemEditState, row["ReviewEditState"], EnumMode.IntegerOnly);
			DBHelper.ReadField(out _reviewUserGroupID, row["ReviewUserGroupID"]);
			DBHelper.ReadField(out _reviewMostRecentComment, row["ReviewMostRecentComment"]);

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterLoad,
					OperationMode = DependencyOperationMode.FullObject,
				}, ctx);
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		protected internal override void Store(DataRow row)
		{
			// The base row fields are written first. The nullable text columns below map null to
			// DBNull, while QuickStyleID and ReviewUserGroupID are written with DieOnError.
			base.Store(row);

			row["TestSuitID"] = DBHelper.WriteField(_testUnitID);
            row["IsQuick"] = DBHelper.WriteField(_isQuick);
            row["QuickStyleID"] = DBHelper.WriteField(_quickStyleID, NullBehaviour.DieOnError);
            row["Title"] = DBHelper.WriteField(_title);
            row["Description"] = DBHelper.WriteField(_description);
            row["EstimatedDurationMinutes"] = DBHelper.WriteField(_estimatedDurationMinutes);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            // These hierarchy strings may be null after OrderPosition was set, and are then stored
            // as DBNull.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBNull);
			row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions, NullBehaviour.DBNull);
			row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers, NullBehaviour.DBNull);
			row["DependsUponTestCaseIDs"] = DBHelper.WriteField(_rawDependsUponTestCaseIDs, NullBehaviour.DBNull);

			row["ReviewEditState"] = DBHelper.WriteField((int)_reviewItemEditState);
			row["ReviewUserGroupID"] = DBHelper.WriteField(_reviewUserGroupID, NullBehaviour.DieOnError);
			row["ReviewMostRecentComment"] = DBHelper.WriteField(_reviewMostRecentComment, NullBehaviour.DBNull);
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void Store()
		{
            // Runs the before-store dependency check, then writes the row, runs base.Store and
            // finally the after-store check with the same context.
            DependencyCheckContext ctx =
                Project.DependencyManager.CheckDependencies(
                    new DependencyCheckInformation
                    {
                        Item = this,
                        CheckMode = DependencyCheckMode.BeforeStore,
                        OperationMode = DependencyOperationMode.FullObject,
                    }, DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("TestCases"),
				             String.Format("SELECT * FROM [TestCases] WHERE [ID]={0}", ID),
				             Project.DataQuerier.CreateParameterCollection());

				// Gets the existing row for this ID, or a new one when the query found none.
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);

				// _id is passed by reference, so the updater can set the ID, for example for a
				// newly added row.
				updater.Update(ref _id, "TestCases");
			}

			// The base store runs only after this type's row has been written.
			base.Store();

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterStore,
					OperationMode = DependencyOperationMode.FullObject,
				}, ctx);
        }

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void Delete()
		{
            // Deletion order: the before-delete check, then each variant, then the test plan
            // references to this test case, then its own row, then the base delete, and finally
            // the after-delete check.
            DependencyCheckContext ctx =
                Project.DependencyManager.CheckDependencies(
                    new DependencyCheckInformation
                    {
                        Item = this,
                        CheckMode = DependencyCheckMode.BeforeDelete,
                        OperationMode = DependencyOperationMode.FullObject,
                    }, DependencyCheckContext.Empty);

			// The variants are deleted before this test case's own row.
			foreach (TestCaseVariant tcv in Variants)
			{
				tcv.Delete();
			}

			// --- Usages
			OwningManager.Project.TestCaseManager.NullifyElementOrChildrenTestPlanReferences(this);

			// Removes the test case's own row, after its variants and test plan references have
			// been dealt with.
			Project.DataQuerier.ExecuteNonQuery(
				String.Format("DELETE FROM [TestCases] WHERE [ID]={0}", ID),
				new DataCacheInformation("TestCases"));


			base.Delete();

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterDelete,
					OperationMode = DependencyOperationMode.FullObject,
				}, ctx);
        }

		public override void Reload()
		{
			// An empty object is not reloaded. Otherwise the row is fetched again by ID and passed
			// through the full Load, including its dependency checks.
			if (!IsEmpty)
				Load(Project.TestCaseManager.GetTestCaseByIDCore(ID));
		}

		public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
		{
			// The base copy runs first. The cast below expects item to be a TestCase and throws if
			// it is not.
			base.CopyFrom(item, attributeMaterialization);

			// --- we know we can safely cast
			var tc = (TestCase)item;

			// Copies the stored fields, including the cached hierarchy strings and heading
			// numbers. The three review fields are left as they are.
			_testUnitID = tc._testUnitID;
            _isQuick = tc._isQuick;
            _quickStyleID = tc._quickStyleID;
			_title = tc._title;
			_description = tc._description;
			_estimatedDurationMinutes = tc._estimatedDurationMinutes;
			_orderPosition = tc._orderPosition;
            _parentHierarchyIDs = tc._parentHierarchyIDs;
            _parentHierarchyOrderPositions = tc._parentHierarchyOrderPositions;
			_headingNumbers = tc._headingNumbers;
			_rawDependsUponTestCaseIDs = tc._rawDependsUponTestCaseIDs;

            // Copies the inline images referenced in the description from the source object to
            // this one.
            InlineImageCopyController.CopyInlineImages(item, this, _description);
		}
		#endregion
	}
}
