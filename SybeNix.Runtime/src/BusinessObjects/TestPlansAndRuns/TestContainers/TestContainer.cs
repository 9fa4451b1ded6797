/*
 * Models one folder node in a project's tree of test containers and test plans, and maps it to one
 * row of the TestContainers table. Only the parent's ID is held; the parent object, the child
 * containers and the child plans are looked up through the project's managers on every access, so
 * the deep properties walk the tree recursively and query again at each level. Some flags and the
 * web-view column list are inherited by walking up the parent chain, and allowed environments fall
 * back to the parent when nothing is set here. Load, Store and Delete each run a dependency check
 * before and after their work, and hand the context from the first check to the second. Dynamic
 * settings are created on first use for three scopes and are flushed by Store after the row has
 * been written.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestCaseResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers
{
	/// <summary>
	/// Diese Klasse stellt einen Testordner dar, und ist die Container-Klasse für die Datenbank-Tabelle TestContainers.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
	public class TestContainer : DBObjectBase,
		IComparable<TestContainer>,
		IComparable,
		ITestResultAware,
		IHierarchy,
		IPersistentCacheAware,
		ITitle,
		IDynamicSettingsProvider,
		IAttachmentAware,
		ISimpleAttachmentAware,
		IAttributeAware,
		IDescriptionAware,
		IOrderPosition,
		IVisualPathProvider,
		IReportingResultContainerAware,
		IPlannedTestCaseVariantsDeepProvider,
		IAllowedEnvironmentsProvider
	{
		#region      C O M M O N

		#region TestContainerType

		/// <summary>
		/// Combines the two flags. If either IsArchive or IsPackage is set, the result holds
		/// Archive, Package or both. Normal is added only when neither is set. For example,
		/// IsArchive true and IsPackage true give Archive | Package, and both false give Normal.
		/// </summary>
		public TestContainerTypes TestContainerType
		{
			get
			{
				TestContainerTypes result = TestContainerTypes.None;
				if (IsArchive || IsPackage)
				{
					if (IsArchive)
					{
						result |= TestContainerTypes.Archive;
					}
					if (IsPackage)
					{
						result |= TestContainerTypes.Package;
					}
				}
				else
				{
					result |= TestContainerTypes.Normal;
				}
				return result;
			}
		}

		#endregion

		#region ParentPermittableObject

		/// <summary>
		/// A container with no parent takes its permissions from the project; otherwise it takes
		/// them from its parent container, so permissions follow the folder chain up to the
		/// project.
		/// </summary>
		public override IPermittableObject ParentPermittableObject
		{
			get
			{
				TestContainer parent = Parent;
				if (parent == null)
				{
					return Project;
				}
				return parent;
			}
		}

		#endregion

		#region ChildTestPlansDeepFlat

		/// <summary>
		/// Collects depth-first: this container's own plans come first, then for each child
		/// container its whole subtree of plans in turn. Every level fetches its children again
		/// from the managers, so each call walks the whole subtree.
		/// </summary>
		public TestPlanCollection ChildTestPlansDeepFlat
		{
			get
			{
				var childTestPlansDeepFlat = new TestPlanCollection();
				childTestPlansDeepFlat.AddRange(ChildTestPlans);
				foreach (TestContainer childTestContainer in ChildTestContainers)
				{
					childTestPlansDeepFlat.AddRange(childTestContainer.ChildTestPlansDeepFlat);
				}
				return childTestPlansDeepFlat;
			}
		}

		#endregion

		#region ChildTestRunsDeepFlat

		/// <summary>
		/// Built on ChildTestPlansDeepFlat, so the runs come out grouped per plan in the same
		/// depth-first plan order.
		/// </summary>
		public TestRunCollection ChildTestRunsDeepFlat
		{
			get
			{
				TestRunCollection childTestRunsDeepFlat = new TestRunCollection();
				foreach (TestPlan childTestPlanDeepFlat in ChildTestPlansDeepFlat)
				{
					childTestRunsDeepFlat.AddRange(childTestPlanDeepFlat.TestRuns);
				}
				return childTestRunsDeepFlat;
			}
		}

		#endregion

		#region ChildTestContainersDeepFlat

		/// <summary>
		/// Pre-order: each child is added before its own descendants. For children A (with child
		/// A1) and B, the result is A, A1, B.
		/// </summary>
		public TestContainerCollection ChildTestContainersDeepFlat
		{
			get
			{
				TestContainerCollection childTestContainersDeepFlat = new TestContainerCollection();
				foreach (TestContainer childTestContainer in ChildTestContainers)
				{
					childTestContainersDeepFlat.Add(childTestContainer);
					childTestContainersDeepFlat.AddRange(childTestContainer.ChildTestContainersDeepFlat);
				}
				return childTestContainersDeepFlat;
			}
		}

		#endregion

		#region UserReadableObjectType   Overridden

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.SR_TestContainer_UserReadableObjectType_TestContainer;
			}
		}

		#endregion

		#region AllowPermissionEntail   Overridden

		protected override bool AllowPermissionEntail
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region TableName  Overridden

		/// <summary>
		/// Also serves as the Type key for the attachment, attribute and persistent-cache
		/// interfaces, so those records are told apart from other object kinds by this name
		/// together with ID.
		/// </summary>
		public override string TableName
		{
			get
			{
				return "TestContainers";
			}
		}

		#endregion

		#region ShortTableName   Overridden

		/// <summary>
		/// Returned as the HierarchyItemTypeName in the IHierarchy implementation.
		/// </summary>
		public override string ShortTableName
		{
			get
			{
				return "TCN";
			}
		}

		#endregion

		#region RelativeHtmlEditorInlineImagesFolderPath   Overridden

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "TestContainer";
			}
		}

		#endregion

		#region Name

		private string _name;

		public string Name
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

		#endregion

		#region IsActive

		/// <summary>
		/// New containers start active. Load reads this column with true passed as the extra
		/// argument.
		/// </summary>
		private bool _isActive = true;

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		#endregion

		#region IsArchive

		private bool _isArchive;

		public bool IsArchive
		{
			get
			{
				return _isArchive;
			}
			set
			{
				_isArchive = value;
			}
		}

		#endregion

		#region IsPackage

		private bool _isPackage;

		public bool IsPackage
		{
			get
			{
				return _isPackage;
			}
			set
			{
				_isPackage = value;
			}
		}

		#endregion

		#region EnableBatchFinishTestCases

		private bool _enableBatchFinishTestCases;

		public bool EnableBatchFinishTestCases
		{
			get
			{
				return _enableBatchFinishTestCases;
			}
			set
			{
				_enableBatchFinishTestCases = value;
			}
		}

		#endregion

		#region InheritedEnableBatchFinishTestCases

		/// <summary>
		/// True if this container or any ancestor has the flag set. The walk stops at the first
		/// container whose ParentID is not positive.
		/// </summary>
		public bool InheritedEnableBatchFinishTestCases
		{
			get
			{
				return getInheritedEnableBatchFinishTestCases(this);
			}
		}

		#endregion

		#region EnableInlineFinishTestCases

		private bool _enableInlineFinishTestCases;

		public bool EnableInlineFinishTestCases
		{
			get
			{
				return _enableInlineFinishTestCases;
			}
			set
			{
				_enableInlineFinishTestCases = value;
			}
		}

		#endregion

		#region InheritedEnableInlineFinishTestCases

		public bool InheritedEnableInlineFinishTestCases
		{
			get
			{
				return getInheritedEnableInlineFinishTestCases(this);
			}
		}

		#endregion

		#region DisplayOptionalWebViewColumns

		private bool _displayOptionalWebViewColumns;

		public bool DisplayOptionalWebViewColumns
		{
			get
			{
				return _displayOptionalWebViewColumns;
			}
			set
			{
				_displayOptionalWebViewColumns = value;
			}
		}

		#endregion

		#region InheritedDisplayOptionalWebViewColumns

		public bool InheritedDisplayOptionalWebViewColumns
		{
			get
			{
				return getInheritedDisplayOptionalWebViewColumns(this);
			}
		}

		#endregion

		#region WebViewColumnsToDisplay

		/// <summary>
		/// Raw form as loaded from and written to the WebViewColumnsToDisplay column: column names
		/// joined by semicolons.
		/// </summary>
		private string _rawWebViewColumnsToDisplay;

		/// <summary>
		/// The getter splits the raw string on ';' and drops empty pieces; a null or empty raw
		/// value gives an empty array and never null. The setter stores null as an empty string.
		/// For example, setting {"A", "", "B"} stores "A;;B", which reads back as {"A", "B"}.
		/// </summary>
		public string[] WebViewColumnsToDisplay
		{
			get
			{
				if (!string.IsNullOrEmpty(_rawWebViewColumnsToDisplay))
				{
					return _rawWebViewColumnsToDisplay.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				}

				return new string[] { };
			}
			set
			{
				_rawWebViewColumnsToDisplay = value == null ? string.Empty : string.Join(";", value);
			}
		}

		#endregion

		#region EffectiveInheritedWebViewColumnsToDisplay

		/// <summary>
		/// This container's columns come first, followed by those of each ancestor in turn.
		/// Duplicates are kept, so a child {"X"} under a parent {"Y", "X"} yields {"X", "Y", "X"}.
		/// </summary>
		public string[] EffectiveInheritedWebViewColumnsToDisplay
		{
			get
			{
				return getEffectiveInheritedWebViewColumnsToDisplay(this);
			}
		}

		#endregion

		#endregion C O M M O N


		#region Parent

		/// <summary>
		/// A value of 0 marks a top-level container that sits directly under the project.
		/// </summary>
		private int _parentID;

		/// <summary>
		/// The getter resolves the ID through the TestContainerManager on each call. The setter
		/// changes only the in-memory ID, using 0 when IsNullOrEmpty is true for the value; nothing
		/// reaches the database until Store or SetAndStoreNewParent runs.
		/// </summary>
		public TestContainer Parent
		{
			get
			{
				return Project.TestContainerManager.GetTestContainerByID(_parentID);
			}
			set
			{
				_parentID = IsNullOrEmpty(value) ? 0 : value.ID;
			}
		}

		public int ParentID
		{
			get
			{
				return _parentID;
			}
			set
			{
				_parentID = value;
			}
		}

		#endregion

		#region TemplateHighestRootPlannedTestSuitOrderPosition

		/// <summary>
		/// Highest OrderPosition among this container's top-level runnable suites that belong to no
		/// test run (TestRunID and ParentID both NULL). The ID is formatted straight into the SQL,
		/// and the query goes through the data cache entry for RunnableTestSuits.
		/// </summary>
		public int TemplateHighestRootPlannedTestSuitOrderPosition
		{
			get
			{
				return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
					string.Format(@"SELECT MAX([OrderPosition]) 
							FROM [RunnableTestSuits] 
							WHERE [TestRunID] IS NULL AND [ParentID] IS NULL
							AND [TestContainerID]={0}", ID), new DataCacheInformation("RunnableTestSuits")));
			}
		}

		#endregion

		#region ChildTestPlans

		public TestPlanCollection ChildTestPlans
		{
			get
			{
				return Project.TestPlanManager.GetChildTestPlans(this);
			}
		}

		#endregion

		#region ChildTestContainers

		public TestContainerCollection ChildTestContainers
		{
			get
			{
				return Project.TestContainerManager.GetChildTestContainers(this);
			}
		}

		#endregion

		#region ChildPackages

		public TestContainerCollection ChildPackages
		{
			get
			{
				return Project.TestContainerManager.GetChildPackages(this);
			}
		}

		#endregion

		#region ChildPermittableObjects

		/// <summary>
		/// Child containers come before child plans. The same order is used for
		/// ChildAttributeAwares, ChildHierarchyItems and ChildTestResultAwares.
		/// </summary>
		public override IPermittableObject[] ChildPermittableObjects
		{
			get
			{
				List<IPermittableObject> result = new List<IPermittableObject>();
				result.AddRange(ChildTestContainers.ToArray());
				result.AddRange(ChildTestPlans.ToArray());
				return result.ToArray();
			}
		}

		#endregion

		#region HasChildTestContainers

		/// <summary>
		/// Fetches the full child list from the manager just to count it.
		/// </summary>
		public bool HasChildTestContainers
		{
			get
			{
				return ChildTestContainers.Count > 0;
			}
		}

		#endregion

		#region HasChildPackages

		public bool HasChildPackages
		{
			get
			{
				return ChildPackages.Count > 0;
			}
		}

		#endregion

		#region HasChildTestPlans

		public bool HasChildTestPlans
		{
			get
			{
				return ChildTestPlans.Count > 0;
			}
		}

		#endregion

		#region IAllowedEnvironmentsProvider

		/// <summary>
		/// Clearing the setting makes the getter fall back to the parent's list, or at top level to
		/// all of the project's environments.
		/// </summary>
		void IAllowedEnvironmentsProvider.RevertAllowedEnvironmentNamesToParent()
		{
			(this as IAllowedEnvironmentsProvider).AllowedEnvironmentNames = null;
		}

		/// <summary>
		/// Resolution order: if this container has no stored setting, use the parent's effective
		/// list, or at top level all project environment names, trimmed. A stored setting is split
		/// on the "---###---" separator, trimmed, and filtered against the current environment
		/// names in stored order, so names of environments that have since been removed disappear.
		/// For example, stored "Win---###---Linux" with project environments Win and Mac yields
		/// {"Win"}.
		/// </summary>
		string[] IAllowedEnvironmentsProvider.AllowedEnvironmentNames
		{
			get
			{
				List<string> environmentNames = Project.TestEnvironmentManager.GetAllEnvironmentNames().ToList()
					.Trim();
				string allowedEnvironmentNamesRaw = DynamicSettings["AllowedEnvironmentNames"] as string;
				if (string.IsNullOrEmpty(allowedEnvironmentNamesRaw))
				{
					TestContainer parentTestContainer = Parent;
					if (IsNullOrEmpty(parentTestContainer))
					{
						return environmentNames.ToArray();
					}

					return ((IAllowedEnvironmentsProvider)parentTestContainer).AllowedEnvironmentNames;
				}

				var allowedEnvironmentNames = allowedEnvironmentNamesRaw.Split(new[] {"---###---"},
					StringSplitOptions.RemoveEmptyEntries)
					.Trim();
				return allowedEnvironmentNames.Where(en => environmentNames.Contains(en))
					.ToArray();
			}

			// A null or empty array clears the setting. Otherwise unknown names are dropped before
			// the rest are joined. If every given name is unknown, string.Join yields an empty
			// string, which the getter treats as unset, so the container inherits again.
			set
			{
				if (value == null || value.Length <= 0)
				{
					DynamicSettings["AllowedEnvironmentNames"] = null;
				}
				else
				{
					List<string> environmentNames = new List<string>(Project.TestEnvironmentManager.GetAllEnvironmentNames());
					DynamicSettings["AllowedEnvironmentNames"] = string.Join("---###---",
						value.Where(vn => environmentNames.Contains(vn))
							.ToArray());
				}
			}
		}

		#endregion


		#region IAttachmentAware

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments(this);
		}

		/// <summary>
		/// The attachments are computed by the TestPlanManager, not by the AttachmentManager used
		/// for Attachments below.
		/// </summary>
		public AttachmentCollection EffectiveInheritedAttachments
		{
			get
			{
				return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);
			}
		}

		public AttachmentCollection Attachments
		{
			get
			{
				return Project.AttachmentManager.GetAttachmentsForObject(this);
			}
		}

		#endregion

		#region ISimpleAttachmentAware.ID

		int ISimpleAttachmentAware.ID
		{
			get
			{
				return ID;
			}
		}

		#endregion

		#region ISimpleAttachmentAware.Type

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

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get
			{
				return Project.AttributeManager.GetPromotedAttributesForObject(this);
			}
		}

		public AttributeCollection PromotedAttributesDeep
		{
			get
			{
				return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
			}
		}

		/// <summary>
		/// Uses the project's default attribute style for test containers, or 0 when IsNullOrEmpty
		/// is true for that style.
		/// </summary>
		int IAttributeAware.AttributeStyleIDForNewAttributes
		{
			get
			{
				AttributeStyle result = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestContainers;
				if (!IsNullOrEmpty(result))
				{
					return result.ID;
				}

				return 0;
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
		/// A top-level container hands attribute inheritance to the project itself.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get
			{
				TestContainer parent = Parent;
				if (!IsNullOrEmpty(parent))
				{
					return parent;
				}
			
				return Project;
			}
		}

		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				List<IAttributeAware> result = new List<IAttributeAware>();
				result.AddRange(ChildTestContainers.ToArray());
				result.AddRange(ChildTestPlans.ToArray());
				return result.ToArray();
			}
		}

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

		AttributeCollection IAttributeAware.Attributes
		{
			get
			{
				return Project.AttributeManager.GetAttributesForObject(this);
			}
		}

		#endregion

		#region Comparable stuff

		/// <summary>
		/// Orders by OrderPosition, then by ID, then by name ignoring case; the name is reached
		/// only when both IDs are equal. A container always sorts before a TestPlan, and any other
		/// object compares as equal. For example, positions 2 and 5 give a negative result, and
		/// equal positions with IDs 10 and 7 give a positive one.
		/// </summary>
		public int CompareTo(object obj)
		{
			TestContainer other = obj as TestContainer;
			if (other != null)
			{
				// When comparing TestContainers that lie in the same parent, compare by OrderPosition.
				if (_orderPosition == other._orderPosition)
				{
					// Damit die Liste stabil sortiert ist, soll nun nach der ID/dem Namen sortiert werden, falls die OrderPositions gleich sind.
					if (_id == other._id)
					{
						return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
					}
					return _id.CompareTo(other._id);
				}
				return _orderPosition.CompareTo(other._orderPosition);
			}
			if (obj is TestPlan)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Same ordering as the object overload, for typed sorting of container collections.
		/// </summary>
		public int CompareTo(TestContainer other)
		{
			// When comparing TestContainers that lie in the same parent, compare by OrderPosition.
			if (_orderPosition == other._orderPosition)
			{
				// Damit die Liste stabil sortiert ist, soll nun nach der ID/dem Namen sortiert werden, falls die OrderPositions gleich sind.
				if (_id == other._id)
				{
					return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
				}
				return _id.CompareTo(other._id);
			}
			return _orderPosition.CompareTo(other._orderPosition);
		}
		#endregion Comparable stuff


		#region IDescriptionAware

		private string _description;

		/// <summary>
		/// Builds the text from Description, which already has its image placeholders expanded, by
		/// removing the HTML tags and then decoding the entities.
		/// </summary>
		public string GetPlainTextDescription(bool expandImagePaths)
		{
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

		public string EffectiveInheritedDescription
		{
			get
			{
				return GetEffectiveInheritedDescription(true);
			}
		}

		/// <summary>
		/// The inherited description is computed by the TestPlanManager, with expandImagePaths
		/// passed through.
		/// </summary>
		public string GetEffectiveInheritedDescription(bool expandImagePaths)
		{
			return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		public bool IsEffectiveInheritedDescriptionEmpty
		{
			get
			{
				return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
			}
		}

		/// <summary>
		/// The getter always expands image folder placeholders, while the setter stores the value
		/// as given. IsDescriptionEmpty tests the raw stored value, not the expanded one.
		/// </summary>
		public string Description
		{
			get
			{
				return GetDescription(true);
			}
			set
			{
				_description = value;
			}
		}

		public string PlainTextDescription
		{
			get
			{
				return GetPlainTextDescription(true);
			}
		}

		public string GetDescription(bool expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		public bool IsDescriptionEmpty
		{
			get
			{
				return SybeNixHtmlHelper.IsHtmlEmpty(_description);
			}
		}
		#endregion IDescriptionAware

		#region IDynamicSettingsProvider

		/// <summary>
		/// A top-level container uses the project as its parent settings provider.
		/// </summary>
		public IDynamicSettingsProvider ParentDynamicSettingsProvider
		{
			get
			{
				TestContainer parentTestContainer = Parent;
				if (!IsNullOrEmpty(parentTestContainer))
				{
					return parentTestContainer;
				}

				return Project;
			}
		}

		public IDynamicSettingsProvider RootSettingsProvider
		{
			get
			{
				return Project;
			}
		}

		#region DynamicSettings

		/// <summary>
		/// Three lazily created settings stores, one each for the Global, User and Machine modes.
		/// Each is bound to this object and to Project when it is first touched. Store casts all
		/// three to PersistentDynamicSettings and flushes them, which also creates any that were
		/// not yet used.
		/// </summary>
		private ISettingsArrayAccess _dynamicSettings;

		public ISettingsArrayAccess DynamicSettings
		{
			get
			{
				return _dynamicSettings ??
						(_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
			}
		}

		#endregion

		#region DynamicSettingsUser

		private ISettingsArrayAccess _dynamicSettingsUser;

		public ISettingsArrayAccess DynamicSettingsUser
		{
			get
			{
				return _dynamicSettingsUser ??
						(_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));
			}
		}

		#endregion

		#region DynamicSettingsUserMachine

		private ISettingsArrayAccess _dynamicSettingsUserMachine;

		public ISettingsArrayAccess DynamicSettingsUserMachine
		{
			get
			{
				return _dynamicSettingsUserMachine ??
						(_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));
			}
		}

		#endregion

		int IDynamicSettingsProvider.OwnerID
		{
			get
			{
				return ID;
			}
		}

		/// <summary>
		/// Uses the runtime type name, so a derived class would key its settings under its own
		/// class name.
		/// </summary>
		string IDynamicSettingsProvider.OwnerTypeName
		{
			get
			{
				return GetType()
					.Name;
			}
		}

		#endregion IDynamicSettingsProvider

		#region IHierarchy

		/// <summary>
		/// Cached string of ancestor IDs. It is read from the row and replaced only by
		/// RecalculateParentHierarchyIDs or CopyFrom.
		/// </summary>
		private string _parentHierarchyIDs;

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
				return _parentID;
			}
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				List<IHierarchy> result = new List<IHierarchy>();
				result.AddRange(ChildTestContainers.ToArray());
				result.AddRange(ChildTestPlans.ToArray());
				return result.ToArray();
			}
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get
			{
				return Parent;
			}
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get
			{
				return _parentHierarchyIDs;
			}
		}

		/// <summary>
		/// Updates both the field and the database column right away, outside Store, so the stored
		/// value stays current without a full save.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			string allParents = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = allParents;
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestContainers] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", allParents),
					Project.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation("TestContainers"));
		}

		/// <summary>
		/// Writes only the ParentID column. ParentHierarchyIDs is updated separately through
		/// RecalculateParentHierarchyIDs. A null parent makes this a top-level container (ID 0).
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			_parentID = parent == null ? 0 : parent.HierarchyItemID;
			Project.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [TestContainers]
					SET [ParentID]={0} 
					WHERE [ID]={1}", _parentID, ID), new DataCacheInformation("TestContainers"));
		}

		HierarchyRootType IHierarchy.RootType
		{
			get
			{
				return HierarchyRootType.TestPlanSection;
			}
		}

		#endregion IHierarchy


		#region IOrderPosition

		private int _orderPosition;

		public int OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				_orderPosition = value;
			}
		}

		/// <summary>
		/// Writes only the OrderPosition column, from the current field, so OrderPosition must be
		/// set before this call.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			Project.DataQuerier.ExecuteNonQuery(string.Format("UPDATE [TestContainers] SET [OrderPosition]={0} WHERE [ID]={1}", _orderPosition, ID),
				new DataCacheInformation("TestContainers"));
		}

		#endregion IOrderPosition

		#region IPersistentCacheAware

		int IPersistentCacheAware.ID
		{
			get
			{
				return ID;
			}
		}

		string IPersistentCacheAware.Type
		{
			get
			{
				return TableName;
			}
		}

		/// <summary>
		/// Every member of the persistent-cache interface hands this object to the project's
		/// PersistentCacheManager and keeps no local state.
		/// </summary>
		PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
		{
			get
			{
				return Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);
			}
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

		#endregion IPersistentCacheAware

		#region GetAllPlannedTestCaseVariantsDeepFlat

		/// <summary>
		/// Gets every test plan under this container from the manager, using the caller's ad-hoc
		/// cache, then gathers each plan's variants. Before each plan it checks both the caller's
		/// cancelable object and the thread pool, so a cancel stops the loop between plans.
		/// </summary>
		public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
		{
			PlannedTestCaseVariantCollection result = new PlannedTestCaseVariantCollection();
			TestPlanCollection testPlans = OwningManager.Project.TestContainerManager.GetAllTestPlansDeepFlat(this, itemGetInformation.AdHocCache);
			foreach (TestPlan testPlan in testPlans)
			{
				CancelHelper.CheckThrowCancel(itemGetInformation.Cancelable, null);
				ThreadPoolManager.CheckWantCancel();
				result.AddRange(testPlan.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
			}

			return result;
		}

		/// <summary>
		/// The work, including whether untested variants are added, is done by a new
		/// TestResultItemController for this project.
		/// </summary>
		public PlannedTestCaseResultItemCollection
			GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, bool addNotTestedOnesToo)
		{
			TestResultItemController testResultItemController = new TestResultItemController(Project);
			return testResultItemController.GetAllPlannedTestCaseVariantResultItemsDeepFlat(this, itemGetInformation, addNotTestedOnesToo);
		}

		#endregion GetAllPlannedTestCaseVariantsDeepFlat

		#region ProjectName

		public string ProjectName
		{
			get
			{
				return Project.Name;
			}
		}

		#endregion // ProjectName

		#region ElementID   Überschrieben

		public int ElementID
		{
			get
			{
				return ID;
			}
		}

		#endregion  // ElementID  Überschrieben

		#region ElementName  Überschrieben

		public string ElementName
		{
			get
			{
				return Name;
			}
		}

		#endregion // ElementName  Überschrieben

		#region CumulatedName

		/// <summary>
		/// Name of the cumulated result, or null when the cumulation helper reports it as null or
		/// empty.
		/// </summary>
		public string CumulatedResultName
		{
			get
			{
				TestResultCumulationInfo cumulationInfo = (this as ITestResultAware).GetCumulatedTestResult(null);
				if (!TestResultCumulationInfoHelper.IsNullOrEmpty(cumulationInfo))
				{
					return cumulationInfo.TestResult.Name;
				}
				return null;
			}
		}

		#endregion CumulatedName

		#region ITestResultAware

		int ITestResultAware.ParentTestResultID
		{
			get
			{
				return _parentID;
			}
		}

		ITestResultAware ITestResultAware.ParentTestResultAware
		{
			get
			{
				return Parent;
			}
		}

		ITestResultAware[] ITestResultAware.ChildTestResultAwares
		{
			get
			{
				List<ITestResultAware> result = new List<ITestResultAware>();
				result.AddRange(ChildTestContainers.ToArray());
				result.AddRange(ChildTestPlans.ToArray());
				return result.ToArray();
			}
		}

		/// <summary>
		/// A container has no result of its own; its result is computed only from its children.
		/// </summary>
		bool ITestResultAware.HasOwnTestResult
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Goes through the controller, which can use the cached value handled by the Set, Get and
		/// Invalidate members below. GetLiveCalculatedCumulatedTestResult is the uncached recursive
		/// computation.
		/// </summary>
		TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
		{
			return (TestResultController.IntelliGetCumulatedTestResult(this, userState));
		}

		/// <summary>
		/// Returns TestResult.Empty when there are no children. Otherwise it starts from
		/// TestResult.Null, merges every child plan and then every child container, recursing down
		/// the tree and passing each child's IsRelevantForParent to the merge. The result then goes
		/// through CheckTransformNullEmpty.
		/// </summary>
		TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
		{
			TestContainerCollection childTestContainers = ChildTestContainers;
			TestPlanCollection childTestPlans = ChildTestPlans;
			if (childTestContainers.Count <= 0 && childTestPlans.Count <= 0)
			{
				return TestResult.Empty;
			}

			TestResultCumulationInfo result;

			result = new TestResultCumulationInfo
				{ TestResult = TestResult.Null };
			result = childTestPlans.Cast<ITestResultAware>()
				.Aggregate(result, (current, plan) =>
					TestResultMergeController.MergeTestResults(Project, current,
						plan.GetLiveCalculatedCumulatedTestResult(userState), plan.IsRelevantForParent));
			result = childTestContainers.Aggregate(result, (current, container) =>
					TestResultMergeController.MergeTestResults(Project, current,
						((ITestResultAware)container).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)container).IsRelevantForParent));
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
			return (TestResultController.GetCachedCumulatedTestResult(this));
		}

		/// <summary>
		/// Containers always count toward their parent's cumulated result.
		/// </summary>
		bool ITestResultAware.IsRelevantForParent
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region ITitle

		/// <summary>
		/// Title and TitleIntelligent both map to Name.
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

		public string TitleIntelligent
		{
			get
			{
				return Name;
			}
		}

		#endregion

		#region IVisualPathProvider

		/// <summary>
		/// Gets the absolute visual path of this test container, like 'Festival Plannung &gt;&gt; Arbeitsplanung &gt;&gt; Mittelalter'.
		/// </summary>
		/// <value>The full visual path of the test container.</value>
		public string FullVisualPath
		{
			// Built recursively as parent path, separator and Name, joined by single spaces. At
			// top level the project's path is the prefix; with no project both prefix parts are
			// empty and Trim leaves just the name. Only the top-level form is trimmed.
			get
			{
				TestContainer parent = Parent;
				if (parent == null)
				{
					Project project = Project;
					return string.Format("{0} {1} {2}", project == null ? string.Empty : project.FullVisualPath,
						project == null ? string.Empty : TestUnit.VisualPathSeparator, Name).Trim();
				}
				return string.Format("{0} {1} {2}", parent.FullVisualPath, TestUnit.VisualPathSeparator, Name);
			}
		}

		/// <summary>
		/// Gets the absolute visual path of the parent of this test container, like 'Festival Plannung &gt;&gt; Arbeitsplanung' for the parent of the test container indicated
		/// as 'Festival Plannung &gt;&gt; Arbeitsplanung &gt;&gt; Mittelalter'..
		/// </summary>
		/// <value>The full visual path of the parent of the test container.</value>
		public string FullVisualParentPath
		{
			get
			{
				// A top-level container returns the project's path, or an empty string when there
				// is no project.
				TestContainer parent = Parent;
				if (parent == null)
				{
					Project project = Project;
					return project == null ? string.Empty : project.FullVisualPath;
				}
				return parent.FullVisualPath;
			}
		}

		/// <summary>
		/// Same layout as FullVisualPath, but the top-level prefix comes from the project's
		/// NumberedFullVisualPath; this container's part is still the plain Name.
		/// </summary>
		public string NumberedFullVisualPath
		{
			get
			{
				TestContainer parent = Parent;
				if (parent == null)
				{
					Project project = Project;
					return string.Format("{0} {1} {2}", project == null ? string.Empty : project.NumberedFullVisualPath,
						project == null ? string.Empty : TestUnit.VisualPathSeparator, Name).Trim();
				}
				return string.Format("{0} {1} {2}", parent.NumberedFullVisualPath, TestUnit.VisualPathSeparator, Name);
			}
		}

		#endregion


		#region AddToPropertyGrid

		/// <summary>
		/// Adds all properties of the instance of DBObjectBase into the given property table.
		/// </summary>
		/// <param name="grid"></param>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			// The base properties are added first, then the parent ID under its resource key.
			base.AddToPropertyGrid(grid);
			grid[Resources.SR_AddToPropertyGrid_ParentID] = _parentID;
		}

		#endregion


		#region GetAllPlannedTestCasesDeepFlat

		/// <summary>
		/// Filled recursively into one shared list: each container's own plans first, then its
		/// child containers in turn. This is the same depth-first order as ChildTestPlansDeepFlat.
		/// Unlike the variant method, no cancellation is checked here.
		/// </summary>
		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
		{
			PlannedTestCaseCollection result = new PlannedTestCaseCollection();
			doGetAllPlannedTestCasesDeepFlat(itemGetInformation, result, this);
			return result;
		}


		private static void doGetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation, List<PlannedTestCase> result, TestContainer container)
		{
			foreach (TestPlan plan in container.ChildTestPlans)
			{
				result.AddRange(plan.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}

			foreach (TestContainer childTestContainer in container.ChildTestContainers)
			{
				doGetAllPlannedTestCasesDeepFlat(itemGetInformation, result, childTestContainer);
			}
		}

		#endregion

		#region Load (from datarow)   Überschrieben

		/// <summary>
		/// Loads this object from a given DataRow.
		/// </summary>
		/// <param name="row"></param>
		public override void Load(DataRow row)
		{
			// The context returned by the BeforeLoad check is handed to the AfterLoad check at the
			// end, so the two checks form a pair around the field reads. Base fields are read
			// before this class's columns.
			var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.BeforeLoad },
				DependencyCheckContext.Empty);

			base.Load(row);
			DBHelper.ReadField(out _parentID, row["ParentID"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _isActive, row["IsActive"], true);
			DBHelper.ReadField(out _isArchive, row["IsArchive"]);
			DBHelper.ReadField(out _isPackage, row["IsPackage"]);
			DBHelper.ReadField(out _enableBatchFinishTestCases, row["EnableBatchFinishTestCases"]);
			DBHelper.ReadField(out _enableInlineFinishTestCases, row["EnableInlineFinishTestCases"]);
			DBHelper.ReadField(out _displayOptionalWebViewColumns, row["DisplayOptionalWebViewColumns"]);
			DBHelper.ReadField(out _rawWebViewColumnsToDisplay, row["WebViewColumnsToDisplay"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.AfterLoad },
				dependencyCheckContext);
		}

		#endregion

		#region Store (This object to a datarow)   Überschrieben

		/// <summary>
		/// ParentID is written with DBNullOnEmptyString and ParentHierarchyIDs with DBNullOnNull.
		/// The other columns use the default write behaviour.
		/// </summary>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["OrderPosition"] = DBHelper.WriteField(OrderPosition);
			row["ParentID"] = DBHelper.WriteField(_parentID, NullBehaviour.DBNullOnEmptyString);
			row["Name"] = DBHelper.WriteField(_name);
			row["IsActive"] = DBHelper.WriteField(_isActive);
			row["IsArchive"] = DBHelper.WriteField(_isArchive);
			row["IsPackage"] = DBHelper.WriteField(_isPackage);
			row["EnableBatchFinishTestCases"] = DBHelper.WriteField(_enableBatchFinishTestCases);
			row["EnableInlineFinishTestCases"] = DBHelper.WriteField(_enableInlineFinishTestCases);
			row["DisplayOptionalWebViewColumns"] = DBHelper.WriteField(_displayOptionalWebViewColumns);
			row["WebViewColumnsToDisplay"] = DBHelper.WriteField(_rawWebViewColumnsToDisplay);
			row["Description"] = DBHelper.WriteField(_description);

			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBNullOnNull);
		}

		#endregion

		#region Store (Overriden)

		/// <summary>
		/// Stores this test container to the database.
		/// </summary>
		public override void Store()
		{
			// Order matters here: BeforeStore check, row write, base.Store, flush of the three
			// settings stores, then the AfterStore check with the context from the first check.
			var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.BeforeStore },
				DependencyCheckContext.Empty);

			IAdoNetUpdater dataUpdater = Project.DataQuerier.CreateUpdater();
			try
			{
				// Selects this object's row by ID, under the TestContainers cache entry.
				dataUpdater.Open(new DataCacheInformation("TestContainers"),
									 string.Format("SELECT * FROM [TestContainers] WHERE [ID]={0}", ID),
									 Project.DataQuerier.CreateParameterCollection());

				var row = dataUpdater.CheckGetOrAddNewRow();
				Store(row);
				// _id is passed by ref, so the update can assign this object's ID.
				dataUpdater.Update(ref _id, "TestContainers");
			}
			finally
			{
				// The updater is disposed even when the open, row write or update throws.
				if (dataUpdater != null)
				{
					dataUpdater.Dispose();
				}
			}

			base.Store();

			#region Dynamische Eigenschaften speichern

			((PersistentDynamicSettings)DynamicSettings).Flush();
			((PersistentDynamicSettings)DynamicSettingsUser).Flush();
			((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

			#endregion Dynamische Eigenschaften speichern

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.AfterStore },
				dependencyCheckContext);
		}

		#endregion Store (Overriden)

		#region Delete   Überschrieben

		/// <summary>
		/// Deletes this object, with basic dependency check.
		/// </summary>
		public override void Delete()
		{
			// The dependency checks bracket both CoreDelete and base.Delete, and the AfterDelete
			// check gets the context from BeforeDelete.
			var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.BeforeDelete },
				DependencyCheckContext.Empty);

			CoreDelete(true);

			base.Delete();

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation { Item = this, OperationMode = DependencyOperationMode.FullObject, CheckMode = DependencyCheckMode.AfterDelete },
				dependencyCheckContext);
		}

		/// <summary>
		/// Child containers are removed through their full Delete, so each runs its own dependency
		/// checks and recursion. The deep plan list is fetched only afterwards. With
		/// deleteChildTestContainers false, plans anywhere below are still deleted but the
		/// descendant containers remain. The container's own row is deleted last.
		/// </summary>
		public void CoreDelete(bool deleteChildTestContainers)
		{
			if (deleteChildTestContainers)
			{
				foreach (TestContainer container in ChildTestContainers)
				{
					container.Delete();
				}
			}

			foreach (TestPlan testPlan in ChildTestPlansDeepFlat)
			{
				testPlan.Delete();
			}

			Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [TestContainers] WHERE [ID]={0}", ID), new DataCacheInformation("TestContainers"));
		}

		#endregion Delete   Überschrieben

		#region getInheritedEnableBatchFinishTestCases

		/// <summary>
		/// Stops at the first container with the flag set or with a ParentID that is not positive.
		/// For example, a child without the flag under a parent with the flag returns true after
		/// one step up.
		/// </summary>
		private bool getInheritedEnableBatchFinishTestCases(TestContainer container)
		{
			if (container.EnableBatchFinishTestCases)
			{
				return true;
			}

			return container.ParentID > 0 && getInheritedEnableBatchFinishTestCases(container.Parent);
		}

		#endregion

		#region getInheritedEnableInlineFinishTestCases

		private bool getInheritedEnableInlineFinishTestCases(TestContainer container)
		{
			if (container.EnableInlineFinishTestCases)
			{
				return true;
			}

			return container.ParentID > 0 && getInheritedEnableInlineFinishTestCases(container.Parent);
		}

		#endregion

		#region getInheritedDisplayOptionalWebViewColumns

		private bool getInheritedDisplayOptionalWebViewColumns(TestContainer container)
		{
			if (container.DisplayOptionalWebViewColumns)
			{
				return true;
			}

			return container.ParentID > 0 && getInheritedDisplayOptionalWebViewColumns(container.Parent);
		}

		#endregion


		#region getEffectiveInheritedWebViewColumnsToDisplay

		/// <summary>
		/// Recurses while ParentID is positive, appending each ancestor's columns after this
		/// container's own.
		/// </summary>
		private string[] getEffectiveInheritedWebViewColumnsToDisplay(TestContainer container)
		{
			var result = new List<string>();
			if (container.WebViewColumnsToDisplay != null)
			{
				result.AddRange(container.WebViewColumnsToDisplay);
			}

			if (container.ParentID > 0)
			{
				result.AddRange(getEffectiveInheritedWebViewColumnsToDisplay(container.Parent));
			}

			return result.ToArray();
		}

		#endregion


		#region Reload   Überschrieben

		/// <summary>
		/// Reloads this test container from the database.
		/// Doesn't do anything if this object represents the Empty object.
		/// </summary>
		public override void Reload()
		{
			// Reloads the row from the manager by ID and runs the full Load again, including its
			// dependency checks.
			if (!IsEmpty)
			{
				Load(Project.TestContainerManager.GetTestContainerByIDCore(ID));
			}
		}

		#endregion

		#region CopyFrom  Override

		/// <summary>
		/// Casting the source throws if it is not a TestContainer. Parent, order position and
		/// hierarchy IDs are copied too, so the copy sits at the same place in the tree until they
		/// are changed.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			TestContainer s = (TestContainer)source;
			_description = s._description;
			_name = s._name;
			_parentID = s._parentID;
			_orderPosition = s._orderPosition;
			_parentHierarchyIDs = s._parentHierarchyIDs;
			_isActive = s._isActive;
			_isArchive = s._isArchive;
			_isPackage = s._isPackage;
			_enableBatchFinishTestCases = s._enableBatchFinishTestCases;
			_enableInlineFinishTestCases = s._enableInlineFinishTestCases;
			_displayOptionalWebViewColumns = s._displayOptionalWebViewColumns;
			_rawWebViewColumnsToDisplay = s._rawWebViewColumnsToDisplay;
			// The settings accessor instances are not shared with the source; this object creates
			// its own on first use, keyed to its own ID.
			_dynamicSettings = null;
			_dynamicSettingsUser = null;
			_dynamicSettingsUserMachine = null;

			// Runs after _description has been copied, so the inline images it refers to are
			// copied for this object.
			InlineImageCopyController.CopyInlineImages(source, this, _description);
		}

		#endregion
		
		#region GetChildTestContainersAC

		/// <summary>
		/// Keeps a direct child if the user has any permission on it, checked with
		/// ChildCheckMode.Deep, or if the user has the ProjectManager role. The result keeps the
		/// manager's order.
		/// </summary>
		public TestContainerCollection GetChildTestContainersAC(User user)
		{
			TestContainerCollection result = new TestContainerCollection();
			foreach (TestContainer child in ChildTestContainers)
			{
				bool allowed = Project.ObjectPermissionManager.HasUserPermissionOnObject(user, child,
						AllowedObjectPermissions.Any,
						ChildCheckMode.Deep)
							|| UserManager.UserHasRole(user, UserRole.ProjectManager);
				if (allowed)
				{
					result.Add(child);
				}
			}
			return result;
		}

		#endregion

		#region GetChildTestPlansAC

		/// <summary>
		/// Same filter as GetChildTestContainersAC, applied to the direct child plans.
		/// </summary>
		public TestPlanCollection GetChildTestPlansAC(User user)
		{
			TestPlanCollection result = new TestPlanCollection();
			foreach (TestPlan child in ChildTestPlans)
			{
				var allowed = Project.ObjectPermissionManager.HasUserPermissionOnObject(user, child,
						AllowedObjectPermissions.Any,
						ChildCheckMode.Deep)
							|| UserManager.UserHasRole(user, UserRole.ProjectManager);
				if (allowed)
				{
					result.Add(child);
				}
			}

			return result;
		}

		#endregion


		#region GetChildPackagesAC

		/// <summary>
		/// Same filter as GetChildTestContainersAC, applied to the child packages returned by the
		/// manager.
		/// </summary>
		public TestContainerCollection GetChildPackagesAC(User currentUser)
		{
			TestContainerCollection result = new TestContainerCollection();
			foreach (TestContainer testContainer in ChildPackages)
			{
				bool allowed = Project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testContainer, AllowedObjectPermissions.Any,
						ChildCheckMode.Deep)
							|| UserManager.UserHasRole(currentUser, UserRole.ProjectManager);
				if (allowed)
				{
					result.Add(testContainer);
				}
			}
			return result;
		}
		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TestContainer"/> class.
		/// </summary>
		public TestContainer()
			: base()
		{
		}

		#endregion constructors
	}
}
