using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Collections;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
	/// <summary>Represents one item from 'TestUnits'. Additionally, a <see cref="TestUnit"/> also acts as bucket for <see cref="TestCase"/>s.</summary> 
	[DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
	public class TestUnit :
		DBObjectBase,
		IComparable,
		IComparable<TestUnit>,
		IOrderPositionExtended,
		IOrderPosition,
		ITitle,
		IAttributeAware,
		IAutoNumbering,
		IHierarchy,
		ISimpleAttachmentAware,
		IDescriptionAware,
		IVisualPathProvider,
		IReportingResultContainerAware,
		IDynamicSettingsProvider,
		IQuickStyleDefaultAware
	{
		#region DBO

		/// <summary>
		/// Returns the name of type of objects represented by this instances represented in a way that is readable by the user.
		///<br/>
		/// <para>Example implementation: <c>"Test suit"</c></para>
		///	</summary>
		public override string UserReadableObjectType => Resources.SR_TestSuit_UserReadableObjectType_TestSuit;

		/// <summary>
		/// Returns the informations about this object which are required by the Undo/Redo-System to manage deleting objects. If your implementation returns <see langword="null" />, deleting of the object is not considered undoable.
		///<br/>
		/// <para>Example implementation:</para>
		/// <code language="C#">
		/// return new DeleteQueryInfos { QuestionToUser = string.Format(Resources.QueryDeleteTestUnit, Title), DeleteButtonCaption = Resources.ButtonDeleteTestUnit };
		///		</code>
		///	</summary>
		public override DeleteQueryInfos GetDeleteQueryInfos()
		{
			return new DeleteQueryInfos
			{
				QuestionToUser = string.Format(Resources.QueryDeleteTestUnit, Title),
				DeleteButtonCaption = Resources.ButtonDeleteTestUnit
			};
		}

		/// <summary>Indicates if the current instance support the entailing of permissions for this object. Only Projects (for a limited number of types), TestUnits and TestCases should return <see langword="true" />, other <see cref="DBObjectBase">DBOs</see> should keep their implementations.</summary> 
		protected override bool AllowPermissionEntail => true;

		/// <summary>Indicates the part of the path below the path which is delivered from the host which is useable for creation and location of inline images for the current object.</summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return @"TestUnit"; }
		}

		#endregion

		#region Usages

		public PlannedTestUnitCollection Usages
		{
			get { return Project.TestRunManager.GetPlannedTestUnitsByTestUnit(this); }
		}

		#endregion

		public override string TableName
		{
			get { return @"TestSuits"; }
		}
		public override string ShortTableName
		{
			get { return @"TS"; }
		}

		#region Parent
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets and sets the parent test suite. The method <see cref="ICommittable.Store()"/> is executed
		/// immediately after setting a new value.
		/// </summary>
		public TestUnit Parent
		{
			get
			{
				return Project.TestUnitManager.GetTestUnitByID(ParentID);
			}
			set
			{
				// A null or empty parent gives ParentID 0, which makes this a root suite. Only the
				// field changes; nothing is written until Store.
				ParentID = IsNullOrEmpty(value) ? 0 : value != null ? value.ID : 0;
			}
		}
		#endregion

		#region ChildTestCasesCountRecursive

		public int ChildTestCasesCountRecursive
		{
			get { return CountChildTestCasesRecursive(this); }
		}

		#endregion

		#region ChildTestUnitsCountRecursive

		public int ChildTestUnitsCountRecursive
		{
			get { return CountChildTestUnitsRecursive(this); }
		}

		#endregion
		#region ChildTestUnits
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns the child TestUnits of the current TestUnit by means of a query to the DB.
		/// </summary>
		public TestUnitCollection ChildTestUnits
		{
			get { return Project.TestUnitManager.GetChildTestUnits(this); }
		}
		#endregion
		#region ChildTestUnitsDeepFlat
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets a flat collection of the child test suites of the current test suite. This includes the
		/// children of the children.
		/// </summary>
		public TestUnitCollection ChildTestUnitsDeepFlat
		{
			get { return Project.TestUnitManager.GetChildTestUnitsDeepFlat(this); }
		}
		#endregion
		#region ChildTestCases
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns the TestCases which are directly contained in the current TestUnit by means of a query to the DB.
		/// </summary>
		public TestCaseCollection ChildTestCases
		{
			get { return Project.TestCaseManager.GetTestCases(this, CheckDependencies, CheckDependenciesTestCaseId); }
		}

		/// <summary>
		/// Iff set, dependencies are checked during the load of test cases.
		/// </summary>
		public bool CheckDependencies { get; set; }

		/// <summary>
		/// The test case ID for which to check dependencies (if <see cref="CheckDependencies"/> is <see langword="true"/>).
		/// </summary>
		public int CheckDependenciesTestCaseId { get; set; }

		#endregion
		#region ChildTestCasesDeepFlat
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets a flat collection of the child test cases of the current test suite. This includes the
		/// children of the children.
		/// </summary>
		public TestCaseCollection ChildTestCasesDeepFlat
		{
			get { return Project.TestCaseManager.GetTestCasesDeepFlat(this); }
		}
		#endregion
		#region ChildTestCaseVariantsDeepFlat
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets a flat collection of the child test cases variants of the current test suite. This includes the
		/// children of the children.
		/// </summary>
		public TestCaseVariantCollection ChildTestCaseVariantsDeepFlat
		{
			get { return Project.TestCaseManager.GetTestCaseVariantsDeepFlat(this); }
		}
		#endregion

		#region Path
		//---------------------------------------------------------------------
		/// <summary>
		/// The path of all parents for the current file. <see cref="VisualPath"/> returns the name of the file itself.
		/// </summary>
		public string VisualParentPath
		{
			get
			{
				var path = new System.Collections.Generic.List<string>();
				for (var parent = Parent; parent != null; parent = parent.Parent)
				{
					path.Add(parent.Title ?? string.Empty);
				}

				path.Reverse();

				return string.Join(" " + VisualPathHelper.VisualPathSeparator + " ", path.ToArray());
			}
		}
		#endregion
		#region VisualPath
		//---------------------------------------------------------------------
		/// <summary>
		/// The file's path including the filenmamer itself. <see cref="VisualParentPath"/> returns the path of the file's parents.
		/// </summary>
		public string VisualPath
		{
			get
			{
				var sb = new System.Text.StringBuilder(VisualParentPath);
				// If the file has visual parents, insert a separator
				if (sb.Length > 0)
				{
					sb.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
				}

				sb.Append(Title);

				return sb.ToString();
			}
		}
		#endregion

		public ITree<TestUnitOrCaseOrVariantHolder> ChildItems
		{
			get
			{
				var result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
				TestUnitController.DoGetTestUnitChildItems(Project, result, null, this);
				return result;
			}
		}

		#region HasChildTestUnits
		//---------------------------------------------------------------------
		/// <summary>
		/// Determines whether there are any child test suites for the current test suite.
		/// </summary>
		/// <returns>True if there are child test suites, false if none.</returns>
		public bool HasChildTestUnits
		{
			get { return Project.TestUnitManager.HasChildTestUnits(this); }
		}
		#endregion

		#region HasChildTestCases
		//---------------------------------------------------------------------
		/// <summary>
		/// Determines, whether there are any child test cases for the current test suite.
		/// </summary>
		/// <returns>True, if there are child test cases, false, if not.</returns>
		public bool HasChildTestCases
		{
			get { return Project.TestCaseManager.HasChildTestCases(this, CheckDependencies, CheckDependenciesTestCaseId); }
		}
		#endregion

		#region HasChildren
		//---------------------------------------------------------------------
		/// <summary>
		/// Determines whether there are any child test units or test cases.
		/// </summary>
		public bool HasChildren
		{
			get { return HasChildTestCases || HasChildTestUnits; }
		}
		#endregion
		#region HasAttachments
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns a value indicating whether the current instance has attachments (even inherited).
		/// </summary>
		public bool HasAttachments
		{
			get
			{
				return EffectiveInheritedAttachments.Count > 0;
			}
		}
		#endregion

		#region EffectiveDefaultTestVariantPreset
		/// <summary>
		/// Returns the <see cref="TestVariantPreset"/> which should be used by default by this
		/// test unit. The logic for the design can be found in
		/// the design specification.
		/// </summary>
		public TestVariantPreset EffectiveDefaultTestVariantPreset
		{
			get
			{
				// my own value
				if (_defaultTestVariantPresetID > 0)
				{
					return DefaultTestVariantPreset;
				}
				// get the parent with a value != null or !_entails 
				// -> which is the global default if parents have no values set
				for (var parent = Parent; parent != null; parent = parent.Parent)
				{
					// Only the nearest ancestor that has a preset counts; if it does not entail
					// downwards, the search stops there instead of looking further up. Example:
					// grandparent has preset 7 entailed, parent has preset 3 not entailed, so this
					// suite gets the global default rather than 7.
					if (parent._defaultTestVariantPresetID > 0)
					{
						if (!parent._entailDefaultTestVariantPreset) // not entailed downwards
							break;
						return parent.DefaultTestVariantPreset;
					}
				}
				// global default if not set upwards or if not entailed
				return Project.TestVariantManager.GlobalDefaultTestVariantPreset;
			}
		}
		#endregion

		/// <summary>
		/// Gets and sets the value for the default function site settings used by this test unit.
		/// </summary>
		public TestVariantPreset DefaultTestVariantPreset
		{
			get
			{
				return Project.TestVariantManager.GetTestVariantPresetByID(_defaultTestVariantPresetID);
			}
			set
			{
				// A null or empty preset is stored as ID 0, which
				// EffectiveDefaultTestVariantPreset treats as not set.
				_defaultTestVariantPresetID = IsNullOrEmpty(value) ? 0 : value.ID;
			}
		}

		private int _defaultTestVariantPresetID;

		/// <summary>
		/// Gets and sets whether <see cref="DefaultTestVariantPreset"/> entails downwards for child test units.
		/// </summary>
		public bool EntailDefaultTestVariantPreset
		{
			get { return _entailDefaultTestVariantPreset; }
			set { _entailDefaultTestVariantPreset = value; }
		}

		private bool _entailDefaultTestVariantPreset;

		#region IRuntimeBase implementation
		/// <summary>
		/// Returns a fake '0' because this object is not directly connected to a <see cref="TestRun"/>.
		/// </summary>
		public int TestRunID
		{
			get { return 0; }
		}
		#endregion

		#region ParentID
		//---------------------------------------------------------------------
		/// <summary>
		/// The ID of the parent of the current test suite, or '0', if the test suite has no
		/// parent test suite. Setting the ParentID does not save the information correctly to the DB,
		/// you have to call the <see cref="ICommittable.Store()"/> method for this purpose.
		/// </summary>
		public int ParentID
		{
			get { return _parentID; }
			set { _parentID = value; }
		}

		private int _parentID;
		#endregion

		private string _headingNumbers;
		private int _orderPosition;
		private string _parentHierarchyIDs;
		private string _parentHierarchyOrderPositions;
		private ISettingsArrayAccess _dynamicSettings;
		private ISettingsArrayAccess _dynamicSettingsUser;
		private ISettingsArrayAccess _dynamicSettingsUserMachine;


		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}

		string IAttributeAware.Type
		{
			get { return TableName; }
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

		AttributeCollection IAttributeAware.Attributes
		{
			get { return Project.AttributeManager.GetAttributesForObject(this); }
		}

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get { return default(AttributeCollection); }
		}

		/// <summary>
		/// Gets the promoted attributes in the current test units and all its sub test units 
		/// including the values of the sub test units.
		/// </summary>
		public AttributeCollection PromotedAttributesDeep { get; private set; }

		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			// Top-level units take inherited attributes from the project.
			get { return (IAttributeAware)Parent ?? Project; }
		}

		IAttributeAware [] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				var list = new List<IAttributeAware>();
				// Child suites are listed before test cases, the same order used for hierarchy and
				// order-position children.
				list.AddRange(ChildTestUnits.ToArray());
				list.AddRange(ChildTestCases.ToArray());
				return list.ToArray();
			}
		}

		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
		{
			get { return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
		}

		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			get
			{
				return
					Project.AttributeManager.GetAttributeStyleByID(
					ConvertHelper.ToInt32(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"]));
			}
			set { ((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0; }
		}

		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get { return default(AttributeStyle); }
			set { }
		}

		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
		{
			get
			{
				return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestUnits);
			}
		}

		AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
		{
			get { return default(AttributeStyle); }
		}

		void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
		{
			((IDynamicSettingsProvider)this).DynamicSettings.Flush();
		}

		#region IComparable-Implementationen
		//---------------------------------------------------------------------
		public int CompareTo(object obj)
		{
			var u = obj as TestUnit;
			if (u == null)
				return obj is TestCase ? -1 : 0;

			return CompareTo(u);
		}

		public int CompareTo(TestUnit other)
		{
			// Ordering is by OrderPosition, then by ID, then by title ignoring case. The title is
			// only compared when both ID and order position are equal.
			if (_orderPosition == other._orderPosition)
			{
				if (_id != other._id)
					return _id.CompareTo(other._id);

				return String.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
			}

			return _orderPosition.CompareTo(other._orderPosition);
		}
		#endregion
		#region Description
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the description (HTML) of the objec. This method uses <see cref="ImageExpandMode.Visible"/>.
		/// </summary>
		public string Description
		{
			get { return GetDescription(ImageExpandMode.Visible); }
			set { _description = value; }
		}

		private string _description;

		public string DescriptionRaw
		{
			get
			{
				// Outside Markdown mode the raw text is ignored and the HTML description is
				// returned.
				if (Project.Settings.TextEditorMode != Projects.Settings.TextEditorMode.Markdown)
					return Description;

				var result = GetDescriptionRaw(ImageExpandMode.Visible);
				// In Markdown mode with no raw text stored, the HTML description is returned
				// instead.
				if (!String.IsNullOrEmpty(result))
					return result;

				return Description;
			}
			set
			{
				_descriptionRaw = value;
				// The raw text is converted to HTML only in Markdown mode; in any other mode the
				// HTML description is set to the same text.
				_description = Project.Settings.TextEditorMode == Projects.Settings.TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
			}
		}
		private string _descriptionRaw;

		/// <summary>
		/// Gets the plain text representation of the description of the object. The plain
		/// text is generated by stripping all HTML tags from the HTML representation of the 
		/// description. This method uses <see cref="ImageExpandMode.Visible"/>.
		/// </summary>
		public string PlainTextDescription
		{
			get { return GetPlainTextDescription(ImageExpandMode.Visible); }
		}

		/// <summary>
		/// Gets the plain text representation of the description of the object. The plain
		/// text is generated by stripping all HTML tags from the HTML representation of the 
		/// description.
		/// </summary>
		public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
		{
			// The argument is not used; the description is always expanded in Visible mode before
			// the tags are stripped.
			var description = SybeNixHtmlHelper.StripHtmlTags(Description);
			description = SybeNixHtmlHelper.CleanupHtmlEntities(description);
			return description;
		}

		/// <summary>
		/// Gets the Description including the effectively inherited Description. Effectiveley inherited means, that
		/// the non-overridden description is getting returned from the parent.
		/// </summary>
		public string EffectiveInheritedDescription
		{
			get { return GetEffectiveInheritedDescription(ImageExpandMode.Visible); }
		}

		/// <summary>
		/// Gets the Description including the effectively inherited Description. Effectiveley inherited means, that
		/// the non-overridden description is getting returned from the parent.
		/// </summary>
		public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
		{
			return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		/// <summary>
		/// Gets whether the effective inherited description is empty.
		/// </summary>
		public bool IsEffectiveInheritedDescriptionEmpty
		{
			get
			{
				return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
			}
		}

		/// <summary>
		/// Gets the not-expanded description of the object. For inline images, a token <see cref="DBObjectBase.FOLDER_PATH_PLACEHOLDER"/> is used as placeholder.
		/// </summary>
		public string GetDescription(ImageExpandMode expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
		}

		/// <summary>
		/// Gets whether the description is empty.
		/// </summary>
		public bool IsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
		}
		#endregion

		#region DynamicSettings

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
		{
			get
			{
				// Each settings store is created on first access and then reused, so values set
				// but not yet flushed stay in that instance until Store flushes them.
				return _dynamicSettings ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global);
			}
		}

		/// <summary>
		/// Gets the dynamic settings on a per-user-basis.
		/// </summary>
		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
		{
			get
			{
				return _dynamicSettingsUser ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User);
			}
		}

		/// <summary>
		/// Gets the dynamic settings on a per-user-per-machine-basis.
		/// </summary>
		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
		{
			get
			{
				return _dynamicSettingsUserMachine ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine);
			}
		}

		/// <summary>
		/// Gets or sets the dynamic settings provider of the parent object of this one.
		/// </summary>
		IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
		{
			get
			{
				TestUnit tu = Parent;
				// Settings not found on this suite are looked up on the parent suite, and on the
				// project for a root suite.
				return !IsNullOrEmpty(tu) ? tu : (IDynamicSettingsProvider)Project;
			}
		}

		/// <summary>
		/// Gets or sets the root-most dynamic settings provider, usually the project.
		/// </summary>
		IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider
		{
			get
			{
				return Project;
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

		#region Hierarchy

		int IHierarchy.HierarchyItemID
		{
			get
			{
				return ID;
			}
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return ShortTableName; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get
			{
				return ((IHierarchy)this).ParentHierarchyItem?.HierarchyItemID ?? 0;
			}
		}


		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				var list = new List<IHierarchy>();
				list.AddRange(ChildTestUnits.ToArray());
				list.AddRange(ChildTestCases.ToArray());
				return list.ToArray();
			}
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get
			{
				return Parent;
			}
		}

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			ParentID = parent?.HierarchyItemID ?? 0;
			// The new parent is written straight to the database, unlike the ParentID setter,
			// which only changes the field. ParentHierarchyIDs are not updated here.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestSuits]
                    SET [ParentID]={ParentID}
                    WHERE [ID]={ID}", new DataCacheInformation(TableName));
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestCaseLibrary; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			get { return true; }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get
			{
				return _parentHierarchyIDs;
			}
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// The recalculated IDs are cached in the field and written only to their own column,
			// leaving the other columns of the row as they are.
			string t = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = t;

			Project.DataQuerier.ExecuteNonQuery(
				"UPDATE [TestSuits] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", t),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation(TableName));
		}

		#endregion

		#region IOrderPosition

		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			// The order position is written directly with an UPDATE, not through Store, and the
			// child hierarchy order positions are then recalculated because they are built from
			// this value.
			Project.DataQuerier.ExecuteNonQuery($@"UPDATE [TestSuits]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new DataCacheInformation(TableName));
			((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(storeInformation.AsynchronousMode);
		}

		#endregion

		#region IOrderPositionExtended

		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				TestUnitCollection children;
				var parent = Parent;
				if (IsNullOrEmpty(parent))
					children = Project.TestUnitManager.GetRootTestUnits();
				else
					children = parent.ChildTestUnits;

				// Get my own index
				var index = 0;
				foreach (var child in children)
				{
					if (child.ID == ID)
						return index;
					index++;
				}

				// -1 means this suite was not found among its siblings, for example when it has
				// not been stored yet.
				return -1;
			}
		}

		#region OrderPosition
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets and sets the OrderPosition of the current test suite. The order position signals where this
		/// test suite is sorted next to his sibling test suites.
		/// </summary>
		public int OrderPosition
		{
			get { return _orderPosition; }
			set
			{
				// Changing the position clears the cached hierarchy order positions and the
				// heading number so they are recalculated from the new value.
				_orderPosition = value;
				_parentHierarchyOrderPositions = null;
				_headingNumbers = null;
			}
		}
		#endregion

		public IOrderPositionExtended[] SiblingOrderPositionItems
		{
			get
			{
				var siblings = new List<IOrderPositionExtended>();

				var parent = Parent;

				// Root suites get only root suites as siblings, while a nested suite also gets the
				// test cases under the same parent.
				if (Parent == null)
				{
					siblings.AddRange(Project.TestUnitManager.GetRootTestUnits().ToArray());
				}
				else
				{
					siblings.AddRange(parent.ChildTestUnits.ToArray());
					siblings.AddRange(parent.ChildTestCases.ToArray());

				}

				return siblings.ToArray();
			}
		}

		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get { return _parentHierarchyOrderPositions; }
			set { _parentHierarchyOrderPositions = value; }
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			get
			{
				return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
			}
		}

		#region HeadingNumber

		public string HeadingNumber
		{
			get
			{
				// The heading number is computed lazily and cached; an empty string counts as not
				// computed and is recalculated on every read.
				if (string.IsNullOrEmpty(_headingNumbers))
				{
					_headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
				}

				return _headingNumbers;
			}
			set { _headingNumbers = value; }
		}

		#endregion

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
			get { return ShortTableName; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTableName
		{
			get { return TableName; }
		}

		#endregion

		#region IOrderPosition

		Project IOrderPositionExtended.Project { get { return Project; } }

		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
		{
			get { return Parent; }
		}


		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			get
			{
				var result = new List<IOrderPositionExtended>();
				result.AddRange(ChildTestUnits.ToArray());
				result.AddRange(ChildTestCases.ToArray());
				return result.ToArray();
			}
		}

		#endregion

		IQuickStyleDefaultAware IQuickStyleDefaultAware.Parent
		{
			// Root suites fall back to the project. This check uses ParentID > 0 rather than
			// resolving the parent.
			get { return ParentID > 0 ? Parent : (IQuickStyleDefaultAware)Project; }
		}

		IQuickStyleDefaultAware[] IQuickStyleDefaultAware.Children
		{
			get { return ChildTestUnits.Cast<IQuickStyleDefaultAware>().ToArray(); }
		}

		public QuickStyle DefaultQuickStyleForNewTestCases
		{
			get => ((IQuickStyleDefaultAware)this).DefaultQuickStyleForNewTestCases;
			set => ((IQuickStyleDefaultAware)this).DefaultQuickStyleForNewTestCases = value;
		}
		public QuickStyle EffectiveDefaultQuickStyleForNewTestCases => ((IQuickStyleDefaultAware)this).EffectiveDefaultQuickStyleForNewTestCases;
		public AttributeStyle DefaultAttributeStyleForChildElements
		{
			get => ((IAttributeAware)this).DefaultAttributeStyleForChildElements;
			set => ((IAttributeAware)this).DefaultAttributeStyleForChildElements = value;
		}

		QuickStyle IQuickStyleDefaultAware.DefaultQuickStyleForNewTestCases
		{
			get
			{
				var settings = ((IDynamicSettingsProvider)this).DynamicSettings;
				return Project.QuickManager.GetQuickStyleByID(ConvertHelper.ToInt32(settings["QuickStyleForNewTestCases"]));
			}
			set
			{
				var settings = ((IDynamicSettingsProvider)this).DynamicSettings;
				settings["QuickStyleForNewTestCases"] = value != null ? value.ID : 0;
			}
		}

		QuickStyle IQuickStyleDefaultAware.EffectiveDefaultQuickStyleForNewTestCases
		{
			get
			{
				var result = ((IQuickStyleDefaultAware)this).DefaultQuickStyleForNewTestCases;
				// With no own quick style, each ancestor is asked in turn up to the project; the
				// result is null if none has one.
				return result ?? (((IQuickStyleDefaultAware)this).Parent?.EffectiveDefaultQuickStyleForNewTestCases);
			}
		}

		void IQuickStyleDefaultAware.StoreDefaultQuickStyleForNewTestCases()
		{
			((IDynamicSettingsProvider)this).DynamicSettings.Flush();
		}

		#region Inline images

		public string ProjectName
		{
			get
			{
				return Project.Name;
			}
		}

		public string LogoImageBase64
		{
			get
			{
				return Project.Settings.ReportSettings.CompanyLogoBase64;
			}
		}

		public int ElementID
		{
			get { return ID; }
		}

		public string ElementName
		{
			get { return Title; }
		}

		public string CumulatedResultName
		{
			get { return default(string); }
		}

		#endregion

		#region IAttachmentAware

		string ISimpleAttachmentAware.Type
		{
			get { return TableName; }
		}

		public AttachmentCollection EffectiveInheritedAttachments
		{
			get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
		}

		#endregion

		/// <summary>
		/// Gets the title of the <see cref="TestUnit"/>.
		/// </summary>
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		private string _title;

		/// <summary>
		/// Gets the intelligent title of the <see cref="TestUnit"/>.
		/// </summary>
		public string TitleIntelligent
		{
			get { return !(Project?.Settings.ShowNumbersInTree ?? false) ? Title : HeadingNumber + " – " + Title; }
		}

		public string FullVisualPath
		{
			get
			{
				var parent = Parent;
				if (parent == null)
				{
					var project = Project;
					// The separator and project path are left out when there is no project, and
					// Trim removes the spaces that are left over.
					return $"{(project == null ? string.Empty : project.FullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
				}
				else
				{
					return $"{parent.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {Title}";
				}
			}
		}

		public string FullVisualParentPath
		{
			get
			{
				var parent = Parent;
				if (parent == null)
				{
					return Project?.FullVisualPath ?? string.Empty;
				}

				return parent.FullVisualPath;
			}
		}

		public string NumberedFullVisualPath
		{
			get
			{
				var parent = Parent;
				if (parent == null)
				{
					var project = Project;
					return $"{(project == null ? string.Empty : project.NumberedFullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
				}
				else
				{
					return $"{parent.NumberedFullVisualPath} {VisualPathHelper.VisualPathSeparator} {Title}";
				}
			}
		}

		#region AddToPropertyGrid
		//---------------------------------------------------------------------
		/// <summary>
		/// Adds special properties of the current instance to a property grid.
		/// </summary>
		/// <param name="grid">The target grid.</param>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);
			grid[Resources.SR_AddToPropertyGrid_ParentID] = ParentID;
		}
		#endregion

		#region Load
		//---------------------------------------------------------------------
		/// <summary>
		/// Loads a record into the current instance.
		/// </summary>
		/// <param name="row">Table row of 'TestSuits'.</param>
		public override void Load(System.Data.DataRow row)
		{
			// Project may be null here, so the BeforeLoad check is skipped and the context stays
			// null; the AfterLoad call further down is skipped the same way.
			var checkContext = Project?.DependencyManager
				.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.BeforeLoad,
					OperationMode = DependencyOperationMode.FullObject,
				}, DependencyCheckContext.Empty);

			// The base fields, including ID, are read before the suite's own columns.
			base.Load(row);

			DBHelper.ReadField(out _parentID, row["ParentID"]);

			DBHelper.ReadField(out _title, row["Title"]);

			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);

			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

			DBHelper.ReadField(out _entailDefaultTestVariantPreset, row["EntailDefaultTestVariantPreset"]);
			DBHelper.ReadField(out _defaultTestVariantPresetID, row["DefaultTestVariantPresetID"]);
			DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			// The cached heading number is taken as stored; the HeadingNumber getter only
			// recalculates it when it is null or empty.
			DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);

			Project?.DependencyManager
				.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterLoad,
					OperationMode = DependencyOperationMode.FullObject,
				}, checkContext);
		}
		#endregion
		#region Store
		//---------------------------------------------------------------------
		/// <summary>
		/// Puts all values from the current instance into the given DataRow. This DataRow
		/// has to fit the database scheme used by 'TestPlanTool'.
		/// </summary>
		/// <param name="row">The target table row.</param>
		protected internal override void Store(System.Data.DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

			// A ParentID of 0 is written as NULL, which marks a root suite.
			row["ParentID"] = DBHelper.WriteField(ParentID, NullBehaviour.PlaceNull);

			row["Title"] = DBHelper.WriteField(_title);

			row["Description"] = DBHelper.WriteField(_description);
			row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);

			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);

			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.UseDefault);
			// A preset ID of 0 is written as NULL, meaning no own default preset.
			row["DefaultTestVariantPresetID"] = DBHelper.WriteField(_defaultTestVariantPresetID, NullBehaviour.PlaceNull);
			row["EntailDefaultTestVariantPreset"] = DBHelper.WriteField(_entailDefaultTestVariantPreset);

			row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions, NullBehaviour.UseDefault);
			row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers, NullBehaviour.UseDefault);
		}
		#endregion

		#region Reload
		//---------------------------------------------------------------------
		/// <summary>
		/// Reloads the object from the db. All values which are not yet stored will be lost. If the object
		/// is empty, nothing will be done.
		/// </summary>
		public override void Reload()
		{
			// An empty object has no row to reload from, so it keeps its in-memory values.
			if (IsEmpty)
				return;

			DataAccessProtector.Protect(
				Project,
				() =>
				{
					var found = Project.TestUnitManager.GetTestUnitByIDCore(ID);
					// If the row is gone, the instance keeps its current values rather than being
					// cleared.
					if (found != null)
						Load(found);
				}); 
		}
		#endregion

		public PlannedTestUnit GetCorrespondingPlannedTestUnit(TestRun testRun)
		{
			return Project.TestUnitManager.GetCorrespondingPlannedTestUnit(testRun, this);
		}

		#region AsTree
		/// <summary>
		/// Gets the TestUnit as Node Tree including all children (whole tree).
		/// </summary>
		public ITree<TestUnitOrCaseOrVariantHolder> AsTree()
		{
			var result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();

			// Myself
			var resultItem = result.AddChild(new TestUnitOrCaseOrVariantHolder(this));

			// Add the child TestUnits
			TestUnitController.DoGetTestUnitChildItems(Project, result, resultItem, this);

			return result;
		}
		#endregion

		#region CopyFrom
		//---------------------------------------------------------------------
		/// <summary>
		/// Copies all data from another test unit object into this object.
		/// </summary>
		/// <param name="item">The other test unit object from which to copy.</param>
		/// <param name="attributeMaterialization">What to do with attributes.</param>
		public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(item, attributeMaterialization);

			var tu = (TestUnit)item;

			// Basic properties
			ParentID = tu.ParentID;
			_title = tu._title;
			_description = tu._description;
			_descriptionRaw = tu._descriptionRaw;
			_orderPosition = tu._orderPosition;
			_parentHierarchyIDs = tu._parentHierarchyIDs;
			_entailDefaultTestVariantPreset = tu._entailDefaultTestVariantPreset;
			_defaultTestVariantPresetID = tu._defaultTestVariantPresetID;
			_parentHierarchyOrderPositions = tu._parentHierarchyOrderPositions;
			_headingNumbers = tu._headingNumbers;

			// Dynamic settings
			_dynamicSettings = (tu._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUser = (tu._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUserMachine = (tu._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

			// Inline images are copied after the fields, and the description is replaced with the
			// version that points at the copies; DescriptionRaw keeps the source's references.
			_description = InlineImageCopyController.CopyInlineImages(item, this, _description);
		}
		#endregion

		#region Permissions
		/// <summary>
		/// Gets the parent permittable object.
		/// </summary>
		public override IPermittableObject ParentPermittableObject
		{
			get { return Parent; }
		}

		/// <summary>
		/// Gets the child permittable objects.
		/// </summary>
		public override IPermittableObject[] ChildPermittableObjects
		{
			get
			{
				var results = new System.Collections.Generic.List<IPermittableObject>();

				// Only child suites are returned as permission children; test cases are not
				// included.
				foreach (IPermittableObject obj in ChildTestUnits)
				{
					results.Add(obj);
				}
				return results.ToArray();
			}
		}
		#endregion

		#region CountChildTestCasesRecursive

		private int CountChildTestCasesRecursive(IHierarchy tu)
		{
			// Descendants at any depth are counted by prefix match on ParentHierarchyIDs, so the
			// count is only right once those strings are up to date.
			return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                                FROM [TestCases]
                                WHERE [ParentHierarchyIDs] LIKE @IDs",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", HierarchyHelper.RecalculateMyHierarchyIDs(tu) + "%")),
				new DataCacheInformation(@"TestCases")));
		}

		#endregion

		#region CountChildTestUnitsRecursive

		private int CountChildTestUnitsRecursive(IHierarchy tu)
		{
			return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                                FROM [TestSuits]
                                WHERE [ParentHierarchyIDs] LIKE @IDs",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", HierarchyHelper.RecalculateMyHierarchyIDs(tu) + "%")),
				new DataCacheInformation(TableName)));
		}

		#endregion

		#region Delete
		/// <summary>
		/// Deletes the test unit with all child test units and cases from the database.
		/// </summary>
		public override void Delete()
		{
			// Both owner checks run before anything is removed, so a refusal leaves the whole
			// subtree intact.
			ReusableTestStepService.CheckCanDeleteOwner(this);
			TestDataSetService.CheckCanDeleteOwner(this);

			// The BeforeDelete context is captured before the children are deleted and handed to
			// the AfterDelete check, pairing the two checks for this object.
			var checkContext = Project.DependencyManager
				.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.BeforeDelete,
					OperationMode = DependencyOperationMode.FullObject,
				}, DependencyCheckContext.Empty);

			// delete all child test units (recursive)
			foreach (TestUnit tu in ChildTestUnits)
			{
				// Child suites are deleted first and each one recurses into its own children and
				// cases, so the tree is removed from the leaves upward before this row goes.
				tu.Delete();
			}

			// delete all child test cases
			foreach (var tc in ChildTestCases)
			{
				tc.Delete();
			}

			// unlink all runnable test suites linked to this
			Project.DataQuerier.ExecuteNonQuery($"UPDATE [RunnableTestSuits] SET [TestSuitID] = NULL WHERE [TestSuitID]={ID}",
				new DataCacheInformation(@"RunnableTestSuits"));

			// Runnable suites are unlinked by setting their reference to NULL, not deleted, and
			// this happens before the suite row is removed so no runnable suite points at a
			// missing ID.
			Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestSuits] WHERE [ID]={ID}",
				new DataCacheInformation(TableName));

			base.Delete();

			Project.DependencyManager
				.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterDelete,
					OperationMode = DependencyOperationMode.FullObject,
				}, checkContext);
		}
		#endregion

		public bool IsArchive
		{
			get { return Convert.ToBoolean(((IDynamicSettingsProvider)this).DynamicSettings["IsArchive"]); }
			set { ((IDynamicSettingsProvider)this).DynamicSettings["IsArchive"] = value; }
		}

		/// <summary>
		/// All edits which affect the basics (title, description) edit fingerprint.
		/// </summary>
		public string BasicsEditFingerprint
		{
			get { return DBObjectEditFingerprint.Create(_title, _description, _descriptionRaw, DateModified); }
		}

		#region Store
		/// <summary>
		/// Saves the DBO into the database. This includes inserting new objects and updating
		/// existing ones.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			DependencyCheckContext checkContext = DependencyCheckContext.Empty;

			using (var ud = Project.DataQuerier.CreateUpdater())
			{
				ud.Open(new DataCacheInformation(TableName), $"SELECT * FROM [{TableName}] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
				var row = ud.CheckGetOrAddNewRow();
				// The fingerprint is checked against the row as read before any field is
				// overwritten, so a concurrent edit since the caller read the object fails the
				// store instead of being silently replaced.
				if (storeOptions?.ExpectedEditFingerprint is string expectedEditFingerprint)
					DBObjectEditFingerprint.Validate(row, expectedEditFingerprint, ud.CommandBuilder);

				checkContext = Project.DependencyManager
					.CheckDependencies(new DependencyCheckInformation
					{
						Item = this,
						CheckMode = DependencyCheckMode.BeforeStore,
						OperationMode = DependencyOperationMode.FullObject,
						AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? AdditionalDependencyOperationMode.None
					}, DependencyCheckContext.Empty);
				// The row is filled only after the BeforeStore dependency check, so a check that
				// throws leaves the row untouched and nothing is updated.
				Store(row, storeOptions);
				// For a new object the ID is passed by reference so the key assigned on insert is
				// written back into this instance; the settings flush and AfterStore check below
				// depend on that ID being set.
				ud.Update(ref _id, TableName);
			}

			// The dynamic settings are flushed after the row is written because they are keyed by
			// this object's ID, which a new object only has once the update has run.
			base.Store(storeOptions);

			((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettings).Flush();
			((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUser).Flush();
			((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();

			Project.DependencyManager
				.CheckDependencies(new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterStore,
					OperationMode = DependencyOperationMode.FullObject,
					AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? AdditionalDependencyOperationMode.None
				}, checkContext);

			// When a fingerprint was supplied, DateModified is reread from the database because it
			// is part of BasicsEditFingerprint; keeping the old value would make the next
			// fingerprinted store fail against this object's own write.
			if (storeOptions?.ExpectedEditFingerprint is not null)
				DateModified = (DateTime)Project.DataQuerier.ExecuteValue($"SELECT [DateModified] FROM [{TableName}] WHERE [ID]={ID}");
		}
		#endregion
	}
}
